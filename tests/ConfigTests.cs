/*
 * Checks the LcdWriterConfig controls after loading the test settings: IconComplete must keep an
 * eight-row bitmap, paint each bit and toggle a bit on a click, and SessionSort must sort by
 * descending priority. Field reads a non-public instance field by name and Click invokes the
 * protected Control.OnClick, so the tests reach a row's picture boxes and press them without a
 * mouse.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LcdWriterConfig;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The LcdWriterConfig controls, under the X display the tests run with.
    /// </summary>
    public class ConfigTests
    {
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
            // A set bit paints black and a clear one white: 0x10 sets pb16 and leaves pb01 clear.
            Assert.Equal(Color.Black, Field<PictureBox>(top, "pb16").BackColor);
            Assert.Equal(Color.White, Field<PictureBox>(top, "pb01").BackColor);

            // Clicking flips one bit of row 0: pb01 turns 0x10 into 0x11, then pb16 turns 0x11
            // into 0x01.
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
            // Comparing with a string instead of another SessionSort throws.
            Assert.Throws<ArgumentException>(() => sessions[0].CompareTo("music"));
        }
    }
}
