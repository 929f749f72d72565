/*
 * Tests the writers that need no hardware by running each one, capturing the single text file it
 * creates in the data folder and comparing its lines with the expected log. The constructor loads
 * the test settings before each test. The LED test instead checks the shared LED state of
 * WMIAcpiPlatform and depends on RecordingCounter's count.
 */
using System;
using System.IO;
using System.Linq;
using LcdWriter.NoDisplay;
using LcdWriter.SDK;
using LcdWriter.Shared;
using ROOT.WMI;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The writers that need no hardware, driven the way VacuumFluorescentDisplay drives them.
    /// </summary>
    public class WriterTests
    {
        public WriterTests()
        {
            TestSettings.Load();
        }

        /// <summary>
        /// Runs the writer and returns the lines of the file it made in the data folder.
        /// </summary>
        private static string[] OutputOf(Func<ILcdWriter> create, Action<ILcdWriter> run)
        {
            // Taking a snapshot first lets files left from earlier runs be ignored.
            string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
            using (ILcdWriter writer = create())
                run(writer);
            // Single fails the test if the writer made no new file or more than one.
            string file = Directory.GetFiles(BaseSettings.DataPath, "*.txt").Except(before).Single();
            return File.ReadAllLines(file);
        }

        /// <summary>
        /// Sets both rows as static text, with no scrolling, separator or repeats, then renders
        /// twice.
        /// </summary>
        private static void Show(ILcdWriter writer, string lineOne, string lineTwo)
        {
            writer.SetString(0, lineOne, false, string.Empty, 0, 0);
            writer.SetString(1, lineTwo, false, string.Empty, 0, 0);
            writer.Render();
            writer.Render();
        }

        [Fact]
        public void FileBased_writes_each_row_padded_with_the_leading_icon_as_a_custom_character()
        {
            string[] lines = OutputOf(() => new FileBased(), w => Show(w, "Intro - Band", "$ 00:42/03:10"));

            // The leading "$" becomes a custom Play character that takes one column, so the rest
            // of the row is padded to 19 characters rather than 20.
            Assert.Equal(new[] { "SetRow: 0", "Intro - Band        ", "SetRow: 1", "WriteCustomChar: Play", " 00:42/03:10       " }, lines);
        }

        [Fact]
        public void A_scrolling_row_moves_one_column_a_render_through_line_and_separator_repeats_then_stops_at_the_start()
        {
            const string text = "ABCDEFGHIJKLMNOPQRSTUVWXY";
            string[] lines = OutputOf(() => new FileBased(), w =>
            {
                // one repeat, which the static second row, redrawn at every render, does not use up
                w.SetString(0, text, true, " * ", 0, 1);
                w.SetString(1, "x", false, string.Empty, 0, 0);
                for (int i = 0; i < 70; i++)
                    w.Render();
            });

            string[] rowOne = lines.Where((l, i) => i > 0 && lines[i - 1] == "SetRow: 0").ToArray();
            // The text and separator form a 28-column cycle, and scroll covers every 20-column
            // window in it.
            string scroll = text + " * " + text;
            // The 56 renders are two passes of 28, first through the line and then its one repeat;
            // for example, pos 30 starts at index 2, "CDEF…".
            for (int pos = 0; pos < 56; pos++)
                Assert.Equal(scroll.Substring(pos % 28, 20), rowOne[pos]);
            // The remaining 14 renders stay at the first 20 characters.
            Assert.All(rowOne.Skip(56), l => Assert.Equal(text.Substring(0, 20), l));
        }

        [Fact]
        public void Fake320B_logs_the_second_row_without_its_icon_centred_with_the_date_before_the_time()
        {
            string[] lines = OutputOf(() => new Fake320B(), w =>
            {
                w.Init();
                Show(w, "Intro - Band", "$ 00:42/03:10");
                Show(w, "Media Center", "1:27 PM 12/18/26");
            });

            // Rows are 14 wide: "00:42/03:10" (11 characters) gets one space before it and two
            // after, and "12/18 1:27 PM" (13 characters) gets one space after.
            Assert.Equal(new[]
            {
                "Commands.Find", "Commands.WriteData", "              ", "Commands.EOL",
                "Commands.WriteData", " 00:42/03:10  ", "Commands.EOL",
                "Commands.WriteData", "12/18 1:27 PM ", "Commands.EOL",
            }, lines);
        }

        [Fact]
        public void RecLed_lights_the_led_while_a_recording_is_counted()
        {
            // RecLed is internal: the service creates it by name, as here.
            ILcdWriter led = (ILcdWriter)typeof(FileBased).Assembly.CreateInstance("LcdWriter.NoDisplay.RecLed");
            // Turning the LED on first lets the test show that Init turns it off.
            WMIAcpiPlatform.GetInstances()[0].SetLEDState(1);
            led.Init();
            Assert.Equal(0u, WMIAcpiPlatform.LedState);

            RecordingCounter.Increment();
            // The finally block restores the count even when the assertion throws.
            try
            {
                Show(led, "Ch:7 News", "@ 13:27 12/18/26");
                Assert.Equal(1u, WMIAcpiPlatform.LedState);
            }
            finally
            {
                RecordingCounter.Decrement();
            }
            // With the count back down, the next render turns the LED off.
            Show(led, "Media Center", "13:28 12/18/26");
            Assert.Equal(0u, WMIAcpiPlatform.LedState);
            led.Dispose();
        }
    }
}
