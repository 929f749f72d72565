/*
 * Drives the display writers end to end: ServiceTests.WithService starts the service with a chosen
 * writer type, a music session is fed in through LcdWriterClient, and the screen files the drivers
 * write are read back to check rows, custom characters and backlight. Other tests create writers
 * directly, by reflection or by type, and call Init, SetString, Render and Standby themselves. The
 * constructor loads the test settings and points LcdSmartieDll at the driver in the test bin
 * folder, so every test starts with that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LcdWriter.SDK;
using LcdWriter.Shared;
using Xunit;
using HD44780Writer = LcdWriter.HD44780.HD44780;
using LcdSmartieWriter = LcdWriter.HD44780.LcdSmartie;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The HD44780 writer on the parallel port stand-in and the LCD Smartie writer on the stand-in
    /// driver; the serial writers without a serial port.
    /// </summary>
    public class DisplayWriterTests
    {
        private const string PortScreen = "/tmp/inpout32.screen";
        private const string SmartieScreen = "/tmp/LcdSmartieDisplay.screen";
        /// <summary>
        /// Hex rows of the Play custom character as the screen files write them; the parallel port
        /// holds it in slot 7 and LCD Smartie in slot 8.
        /// </summary>
        private const string PlayBitmap = "10 18 1c 1e 1c 18 10 00";

        public DisplayWriterTests()
        {
            TestSettings.Load();
            TestSettings.Set("LcdSmartieDll", Path.Combine(TestSettings.Bin, "LcdSmartieDisplay.so"));
        }

        private static Dictionary<string, string> Port()
        {
            return TestSettings.Screen(PortScreen);
        }

        private static Dictionary<string, string> Smartie()
        {
            return TestSettings.Screen(SmartieScreen);
        }

        private static void Music(string track)
        {
            var client = new LcdWriterClient();
            ServiceTests.WaitFor(() => client.FPWriter != null);
            // Track time 42 s shows as 00:42 and duration 190 s as 03:10; the wait first makes
            // sure the client has a writer to call.
            client.FPWriter.MusicSession(Transport.Play, 1, 10, Utilities.ToDateTime(190), Utilities.ToDateTime(42),
                "Band", "Album", track, false, false, false, "music");
        }

        [Fact]
        public void Service_with_the_default_writer_drives_the_HD44780_on_the_parallel_port()
        {
            File.Delete(PortScreen);
            ServiceTests.WithService(null, () =>
            {
                ServiceTests.WaitFor(() => Port().ContainsKey("row 0") && Port()["row 0"].StartsWith("Media Center    "));
                // The eight custom characters loaded at start, slots 0 to 7, with Play last.
                Assert.Equal(new[] { "00 1f 1f 1f 1f 1f 00 00", "11 19 1d 19 11 00 00 00", "11 13 17 13 11 00 00 00",
                    "14 0a 05 0a 14 00 00 00", "05 0a 14 0a 05 00 00 00", "1b 1b 1b 1b 1b 1b 00 00",
                    "00 0e 1f 1f 1f 0e 00 00", PlayBitmap }, new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.Select(n => Port()["char " + n]));

                Music("Intro");
                // \7 is custom slot 7, the Play character; the escape takes two characters in the
                // file but one column, so this 17-character prefix spans 16 columns.
                ServiceTests.WaitFor(() => Port()["row 0"].StartsWith("Intro - Band    ") && Port()["row 1"].StartsWith(@"\7 00:42/03:10   "));

                // A first line longer than the 16 columns scrolls.
                Music("A rather long introduction");
                ServiceTests.WaitFor(() => Port()["row 0"].StartsWith("A rather long in"));
                // The text moves left; this view is two characters on from the first.
                ServiceTests.WaitFor(() => Port()["row 0"].StartsWith("rather long intr"));
            });
            // Once WithService returns, the port log must contain display off and row 0 must be 20
            // blanks.
            Assert.Contains("display off", File.ReadAllText(PortScreen));
            Assert.Equal(new string(' ', 20), Port()["row 0"]);
        }

        [Fact]
        public void Service_with_the_LcdSmartie_writer_drives_the_display_driver()
        {
            File.Delete(SmartieScreen);
            ServiceTests.WithService("LcdWriter.HD44780.LcdSmartie, HD44780", () =>
            {
                // LCD Smartie rows are numbered from 1 and kept at the full 20 columns of its 20x2
                // size.
                ServiceTests.WaitFor(() => Smartie().ContainsKey("row 1") && Smartie()["row 1"] == "Media Center        ");
                Assert.Equal("20x2", Smartie()["size"]);
                Assert.Equal("on", Smartie()["backlight"]);
                Assert.Equal(PlayBitmap, Smartie()["char 8"]);

                Music("Intro");
                // Play is in slot 8 here, so the row starts with \8 instead of the parallel port's
                // \7.
                ServiceTests.WaitFor(() => Smartie()["row 1"] == "Intro - Band        " && Smartie()["row 2"] == @"\8 00:42/03:10       ");
            });
            // After WithService returns, the driver shows backlight off, done set to 1 and row 1
            // blank.
            Assert.Equal("off", Smartie()["backlight"]);
            Assert.Equal("1", Smartie()["done"]);
            Assert.Equal(new string(' ', 20), Smartie()["row 1"]);
        }

        [Theory]
        [InlineData("LcdWriter.COMPort.M320BDisplay, LcdWriterCOMPort")]
        [InlineData("LcdWriter.COMPort.VlsLisMCE, LcdWriterCOMPort")]
        public void Service_keeps_running_with_a_serial_writer_whose_port_does_not_open(string writer)
        {
            ServiceTests.WithService(writer, () =>
            {
                Music("Intro");
                // Sending a session after a port that failed to open must not stop the service;
                // 1.5 seconds later a new client still finds a writer.
                Thread.Sleep(1500);
                Assert.NotNull(new LcdWriterClient().FPWriter);
            });
        }

        [Theory]
        [InlineData("LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay")]
        [InlineData("LcdWriter.NoDisplay.Fake320B, LcdWriterNoDisplay")]
        [InlineData("LcdWriter.HD44780.HD44780, HD44780")]
        [InlineData("LcdWriter.COMPort.M320BDisplay, LcdWriterCOMPort")]
        [InlineData("LcdWriter.COMPort.VlsLisMCE, LcdWriterCOMPort")]
        public void A_scrolling_row_shorter_than_the_display_is_set_and_a_scrolling_row_revised_with_text_of_its_length(string writer)
        {
            // Type.GetType with true throws when the type cannot be loaded, so a misnamed writer
            // fails the test instead of yielding null; otherwise the test passes when none of the
            // calls throws.
            using (var lcd = (ILcdWriter)Activator.CreateInstance(Type.GetType(writer, true)))
            {
                lcd.SetString(0, "Intro", true, " * ", 0, 0);
                lcd.SetString(1, "A rather long introduction", true, " * ", 0, 0);
                lcd.ReviseString(1, "A rather long conclusions");
                lcd.Render();
                lcd.Render();
            }
        }

        [Theory]
        [InlineData("LcdWriter.COMPort.M320BDisplay, LcdWriterCOMPort")]
        [InlineData("LcdWriter.COMPort.VlsLisMCE, LcdWriterCOMPort")]
        public void A_serial_writer_whose_port_did_not_open_opens_it_again_at_the_next_Init(string writer)
        {
            // The setting is cleared again in the finally block along with restoring the console,
            // so other tests are unaffected even if Init throws.
            TestSettings.Set("CleanupOnStandby", "false");
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            // Console output goes to a StringWriter so the frames can be counted: splitting on the
            // SerialPort.Open frame yields one piece more than its occurrences, so two attempts
            // give three pieces.
            Console.SetOut(printed);
            try
            {
                using (var lcd = (ILcdWriter)Activator.CreateInstance(Type.GetType(writer, true)))
                {
                    lcd.Init();
                    lcd.Init();
                }
            }
            finally
            {
                Console.SetOut(console);
                TestSettings.Set("CleanupOnStandby", null);
            }
            // each Init prints the error of its own attempt to open the port
            Assert.Equal(2, printed.ToString().Split(new[] { "at System.IO.Ports.SerialPort.Open ()" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void HD44780_rows_take_icon_characters_and_padding_and_a_long_row_scrolls_then_rests_at_its_start()
        {
            using (var lcd = new HD44780Writer())
            {
                lcd.Init();
                lcd.SetString(0, "><}{$@|+ icons", false, string.Empty, 0, 0);
                lcd.SetString(1, "ABCDEFGHIJKLMNOPQRS", true, " * ", 0, 0);
                lcd.Render();
                lcd.Render();
                // Each of ><}{$@|+ maps to a custom slot (> to 3, < to 4, } to 1, { to 2, $ to 7,
                // @ to 6, | to 5, + to 0); the eight escapes take 16 characters of the file, so 24
                // characters cover 16 columns.
                Assert.Equal(@"\3\4\1\2\7\6\5\0 icons  ", Port()["row 0"].Substring(0, 24));
                Assert.Equal("ABCDEFGHIJKLMNOP", Port()["row 1"].Substring(0, 16));

                lcd.Render();
                // The third Render shifts the 19-letter row by one.
                Assert.Equal("BCDEFGHIJKLMNOPQ", Port()["row 1"].Substring(0, 16));
                for (int i = 0; i < 30; i++)
                    lcd.Render();
                // Thirty more renders bring it back to its start.
                Assert.Equal("ABCDEFGHIJKLMNOP", Port()["row 1"].Substring(0, 16));

                // Standby blanks the row across all 20 characters.
                lcd.Standby();
                Assert.Equal(new string(' ', 20), Port()["row 1"]);
            }
        }

        [Fact]
        public void LcdSmartie_needs_its_driver_and_standby_clears_the_screen()
        {
            TestSettings.Set("LcdSmartieDll", "/nonexistent/display.so");
            // The driver file is needed at construction: a missing path throws
            // FileNotFoundException from the constructor.
            Assert.Throws<FileNotFoundException>(() => new LcdSmartieWriter());

            TestSettings.Set("LcdSmartieDll", Path.Combine(TestSettings.Bin, "LcdSmartieDisplay.so"));
            using (var lcd = new LcdSmartieWriter())
            {
                lcd.Init();
                lcd.SetString(0, "Media Center", false, string.Empty, 0, 0);
                lcd.Render();
                lcd.Render();
                // A non-scrolling row is padded with blanks to 20 columns.
                Assert.Equal("Media Center        ", Smartie()["row 1"]);
                lcd.Standby();
                Assert.Equal(new string(' ', 20), Smartie()["row 1"]);
            }
        }
    }
}
