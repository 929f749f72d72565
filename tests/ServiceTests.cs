/*
 * Runs LcdWriterService under mono-service with a chosen writer and checks what it renders for
 * sessions this process sends through LcdWriterClient. RunningService starts the service, waits
 * until its lock file holds a process id and a client connects, and kills that process on Dispose;
 * WithService wraps a test body in it. FileBasedShows reads the newest rendered rows from the one
 * new txt file, and WaitFor polls such checks for up to 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LcdWriter.SDK;
using LcdWriter.Shared;
using Microsoft.Win32;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// LcdWriterService run as its users run it, under mono-service, with another process (this one)
    /// sending sessions through LcdWriterClient.
    /// </summary>
    public class ServiceTests
    {
        public ServiceTests()
        {
            TestSettings.Load();
        }

        /// <summary>
        /// Checks the condition before the deadline, so a condition already true returns at once;
        /// otherwise it polls every 100 ms and fails with "timed out" after 20 seconds.
        /// </summary>
        internal static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Starts the service with the given writer, runs the body and stops the service.
        /// </summary>
        internal static void WithService(string writer, Action body)
        {
            using (new RunningService(writer))
                body();
        }

        /// <summary>
        /// Tells whether the FileBased file the service started after <paramref name="before"/> was
        /// listed last rendered row one as <paramref name="one"/> and row two starting with
        /// <paramref name="two"/> (a custom character as "WriteCustomChar: Name|").
        /// </summary>
        internal static bool FileBasedShows(string[] before, string one, string two)
        {
            // Null while the service has not yet created its file; SingleOrDefault throws if more
            // than one new file appeared.
            string file = Directory.GetFiles(BaseSettings.DataPath, "*.txt").Except(before).SingleOrDefault();
            if (file == null)
                return false;
            string[] lines;
            // FileShare.ReadWrite lets the file be read while the service still has it open for
            // writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                lines = reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            int row = Array.LastIndexOf(lines, "SetRow: 0");
            return row >= 0 && row + 4 < lines.Length && lines[row + 1].TrimEnd() == one
                && string.Join("|", lines, row + 2, 3).TrimEnd().StartsWith("SetRow: 1|" + two);
        }

        [Fact]
        public void Service_shows_the_sessions_another_process_sends_in_the_FileBased_file()
        {
            string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
            WithService("LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay", () =>
            {
                WaitFor(() => FileBasedShows(before, "Media Center", ""));

                var client = new LcdWriterClient();
                WaitFor(() => client.FPWriter != null);
                // Length 190 and position 42 render as 03:10 and 00:42 on row two.
                client.FPWriter.MusicSession(Transport.Play, 1, 10, Utilities.ToDateTime(190), Utilities.ToDateTime(42),
                    "Band", "Album", "Intro", false, false, false, "music");
                WaitFor(() => FileBasedShows(before, "Intro - Band", "WriteCustomChar: Play| 00:42/03:10"));

                // Closing the only session returns the display to the global text.
                client.FPWriter.CloseSession("music");
                WaitFor(() => FileBasedShows(before, "Media Center", ""));
            });
        }

        [Fact]
        public void Service_shows_the_sessions_without_icon_settings()
        {
            // The icon values are saved, the key is deleted so the service starts without it, and
            // finally writes every saved value back as binary.
            string iconKey = SessionTracker.BASE_KEY + "\\" + VacuumFluorescentDisplay.ICON_KEY;
            var icons = new Dictionary<string, object>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(iconKey))
                foreach (string name in key.GetValueNames())
                    icons[name] = key.GetValue(name);
            Registry.LocalMachine.DeleteSubKeyTree(iconKey);
            try
            {
                string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
                WithService("LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay", () => WaitFor(() => FileBasedShows(before, "Media Center", "")));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(iconKey))
                {
                    foreach (KeyValuePair<string, object> icon in icons)
                        key.SetValue(icon.Key, icon.Value, RegistryValueKind.Binary);
                    key.Flush();
                }
            }
        }
    }

    /// <summary>
    /// LcdWriterService started under mono-service with the given writer, stopped on Dispose.
    /// </summary>
    public class RunningService : IDisposable
    {
        /// <summary>
        /// mono-service writes the service's process id here; Dispose passes it to kill.
        /// </summary>
        private readonly string lockFile = Path.Combine(Path.GetTempPath(), "LcdWriterService.tests.lock");

        public RunningService(string writer)
        {
            TestSettings.Load();
            TestSettings.Set("writer", writer);
            // Deleted so the wait below can only see a lock file from this start.
            File.Delete(lockFile);
            // WaitForExit waits only for the mono-service command; whether the service is ready is
            // judged by the two waits that follow.
            using (Process start = Process.Start(new ProcessStartInfo("mono-service", string.Format("-l:{0} -d:{1} LcdWriterService.exe", lockFile, TestSettings.Bin)) { UseShellExecute = false }))
                start.WaitForExit();
            ServiceTests.WaitFor(() => File.Exists(lockFile) && File.ReadAllText(lockFile).Trim().Length > 0);
            ServiceTests.WaitFor(() => new LcdWriterClient().FPWriter != null);
        }

        public void Dispose()
        {
            // Kills the process id read from the lock file, then waits for the lock file to
            // disappear as the sign that the service stopped.
            using (Process stop = Process.Start("kill", File.ReadAllText(lockFile).Trim()))
                stop.WaitForExit();
            ServiceTests.WaitFor(() => !File.Exists(lockFile));
        }
    }
}
