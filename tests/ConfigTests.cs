using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LcdWriter.Shared;
using LcdWriterConfig;
using Microsoft.Win32;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The LcdWriterConfig controls and their example, under the X display the tests run with.
    /// </summary>
    public class ConfigTests
    {
        private const string IconKey = SessionTracker.BASE_KEY + "\\" + VacuumFluorescentDisplay.ICON_KEY;

        public ConfigTests()
        {
            TestSettings.Load();
        }

        private static T Field<T>(object control, string name)
        {
            return (T)control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void IconComplete_keeps_eight_rows_paints_their_bits_and_a_click_toggles_one()
        {
            var icon = new IconComplete();
            byte[] play = { 0x10, 0x18, 0x1C, 0x1E, 0x1C, 0x18, 0x10, 0x00 };
            icon.Value = play;
            Assert.Equal(play, icon.Value);

            IconLine top = Field<IconLine>(icon, "iconLine0");
            Assert.Equal(Color.Black, Field<PictureBox>(top, "pb16").BackColor);
            Assert.Equal(Color.White, Field<PictureBox>(top, "pb01").BackColor);

            Click(Field<PictureBox>(top, "pb01"));
            Assert.Equal(0x11, icon.Value[0]);
            Click(Field<PictureBox>(top, "pb16"));
            Assert.Equal(new byte[] { 0x01, 0x18, 0x1C, 0x1E, 0x1C, 0x18, 0x10, 0x00 }, icon.Value);

            Assert.Throws<ArgumentException>(() => icon.Value = new byte[7]);
        }

        [Fact]
        public void SessionSort_puts_the_highest_priority_first()
        {
            var sessions = new[] { new SessionSort("home", "Home", 1), new SessionSort("phonecall", "Phone Call", 9), new SessionSort("music", "Music", 6) }.ToList();
            sessions.Sort();
            Assert.Equal(new[] { "phonecall", "music", "home" }, sessions.Select(s => s.ToString()));
            Assert.Throws<ArgumentException>(() => sessions[0].CompareTo("music"));
        }

        [Fact]
        public void Example_edits_the_Play_icon_of_the_settings_and_lists_the_sessions_by_priority()
        {
            byte[] original;
            using (RegistryKey icons = Registry.LocalMachine.OpenSubKey(IconKey))
                original = (byte[])icons.GetValue("Play");
            try
            {
                using (var form = new ConfigExampleForm())
                {
                    form.Show();
                    Assert.Equal(original, form.IconEditor.Value);
                    Assert.Equal("phonecall", form.Sessions.Items[0].ToString());
                    Assert.Equal("global", form.Sessions.Items[form.Sessions.Items.Count - 1].ToString());

                    Click(Field<PictureBox>(Field<IconLine>(form.IconEditor, "iconLine7"), "pb01"));
                    Click(Field<Button>(form, "save"));
                }
                using (RegistryKey icons = Registry.LocalMachine.OpenSubKey(IconKey))
                    Assert.Equal(0x01, ((byte[])icons.GetValue("Play"))[7]);
            }
            finally
            {
                using (RegistryKey icons = Registry.LocalMachine.CreateSubKey(IconKey))
                    icons.SetValue("Play", original);
            }
        }
    }
}
