/*
 * Runs the SageLcdWriter tray program end to end and reaches the rules inside SageInfo,
 * SageInfoForm and the key map editors through reflection. The end-to-end tests write the tray's
 * settings into the registry and write the status and recordings files whose paths the launched
 * sagetv and SageWebServer.exe processes are given. They then start the tray under mono and poll
 * the FileBased output file until its last rendered rows match. SageRuleTests and SageForms find
 * private members by name at run time, so renaming those members breaks the tests only when they
 * run. Modal dialogs are driven by arming a WinForms timer before the click that opens them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LcdWriter.SDK;
using LcdWriter.Shared;
using SageLcdWriter;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The SageLcdWriter tray program, started as its users start it (mono SageLcdWriter.exe under
    /// an X display) beside the service and the SageTV stand-ins.
    /// </summary>
    public class SageLcdWriterTests
    {
        /// <summary>
        /// Subkey under the settings root that TestSettings.Set writes the tray program's own
        /// settings to when passed as its third argument.
        /// </summary>
        private const string Sage = "SageWriterSettings";
        /// <summary>
        /// Written by Playing and rewritten directly by the first test; the sagetv process receives
        /// this path on its command line.
        /// </summary>
        private readonly string statusFile = Path.Combine(BaseSettings.DataPath, "sage-status.txt");
        private readonly string recordingsFile = Path.Combine(BaseSettings.DataPath, "sage-recordings.xml");

        public SageLcdWriterTests()
        {
            TestSettings.Load();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port; the listener is stopped
        /// at once so a child process can bind the same number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The working directory is the test output folder, so relative names such as
        /// SageLcdWriter.exe in mono's arguments resolve there. UseShellExecute false starts the
        /// program directly.
        /// </summary>
        internal static Process Start(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = TestSettings.Bin, UseShellExecute = false });
        }

        /// <summary>
        /// Kills only a process still running, then waits so it has ended before the next step; the
        /// first test calls this twice on sagetv, which the HasExited check allows.
        /// </summary>
        private static void Stop(Process process)
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        /// <summary>
        /// A missing file reads as an empty string, so wait conditions can compare against ""
        /// before the tray has written anything; trimming ignores a trailing newline.
        /// </summary>
        private static string Read(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
        }

        /// <summary>
        /// Milliseconds from 1970-01-01 with no time-zone conversion, e.g. 1970-01-01 00:00:42
        /// gives 42000, the form ConvertSageTime reads back.
        /// </summary>
        private static long Ms(DateTime time)
        {
            return (long)(time - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// Writes the status file as "key: value" lines, the first with the
        /// SAGETV_PROCESS_LOCAL_UI_ prefix that ParseStateString strips. Start is now, currpos is
        /// start plus position seconds and endtime start plus length seconds, so position 42 and
        /// length 190 render as 00:42/03:10.
        /// </summary>
        private void Playing(string type, string show, string episode, string artist, string state, int position, int length)
        {
            long start = Ms(DateTime.Now);
            File.WriteAllText(statusFile, string.Format(
                "SAGETV_PROCESS_LOCAL_UI_now_playing_type: {0}\nnow_playing_show: {1}\nnow_playing_episode: {2}\nnow_playing_artist: {3}\n" +
                "now_playing_state: {4}\nnow_playing_starttime: {5}\nnow_playing_currpos: {6}\nnow_playing_endtime: {7}\n",
                type, show, episode, artist, state, start, start + position * 1000, start + length * 1000));
        }

        [Fact]
        public void Tray_program_publishes_what_SageTV_plays_and_records_to_the_service()
        {
            // statusPort goes to both the sagetv process and the tray's Port setting, webPort to
            // both SageWebServer.exe and the tray's Webserver URL, so each pair meets on the same
            // port.
            int statusPort = FreePort(), webPort = FreePort();
            TestSettings.Set("UseSage", "true", Sage);
            TestSettings.Set("PublishStatus", "true", Sage);
            TestSettings.Set("HostWriterInForm", "false", Sage);
            TestSettings.Set("Port", statusPort.ToString(), Sage);
            TestSettings.Set("Webserver", "http://127.0.0.1:" + webPort, Sage);
            TestSettings.Set("PollInterval", "500", Sage);
            TestSettings.Set("WebserverPollInterval", "1000", Sage);
            // Music at 42 of 190 seconds is the first state the tray must publish, checked at the
            // first WaitFor below.
            Playing("music", "Album", "Intro", "Band", "play", 42, 190);
            // An empty show list means nothing is recording when the tray starts.
            File.WriteAllText(recordingsFile, "<sageShowInfo><showList/></sageShowInfo>");

            // What the kernel32 and user32 stand-ins keep of the away mode and the shutdown block.
            const string awayMode = "/tmp/kernel32.executionstate", shutdownBlock = "/tmp/user32.shutdownblock";
            // Both files are deleted so Read returns "" until the tray writes them, and the later
            // checks see only values written in this run.
            File.Delete(awayMode);
            File.Delete(shutdownBlock);

            // Snapshot of existing txt files, so FileBasedShows can pick out the single file the
            // service creates.
            string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
            ServiceTests.WithService("LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay", () =>
            {
                // sagetv gets the status port and file; SageWebServer.exe gets the web port, the
                // recordings file and two more arguments passed as they stand.
                Process sagetv = Start(Path.Combine(TestSettings.Bin, "sagetv"), statusPort + " " + statusFile);
                Process web = Start("mono", string.Format("SageWebServer.exe {0} {1} sage frey", webPort, recordingsFile));
                Process tray = Start("mono", "SageLcdWriter.exe");
                try
                {
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Intro - Band", "WriteCustomChar: Play| 00:42/03:10"));

                    // A tv item with an empty episode shows just the show name; 10 of 1800 seconds
                    // renders as 00:10/30:00 with the Pause character.
                    Playing("tv", "The Show", "", "", "paused", 10, 1800);
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "The Show", "WriteCustomChar: Pause| 00:10/30:00"));
                    // Same times with the state changed, so only the custom character changes, to
                    // Stop.
                    Playing("tv", "The Show", "", "", "stopped", 10, 1800);
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "The Show", "WriteCustomChar: Stop| 00:10/30:00"));

                    // A type of nothing, without the prefix line, clears playback; row one falls
                    // back to the Home text with an empty row two.
                    File.WriteAllText(statusFile, "now_playing_type: nothing\n");
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Home", ""));
                    // The airing's channelId 12 is matched in channelList to channel number 7, so
                    // the recording appears as "Ch:7 News" with the Record character.
                    File.WriteAllText(recordingsFile, "<sageShowInfo><channelList><channel channelId=\"12\"><channelNumber>7</channelNumber></channel></channelList>" +
                        "<showList><show epgId=\"EP1\"><title>News</title><airing channelId=\"12\"/></show></showList></sageShowInfo>");
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Ch:7 News", "WriteCustomChar: Record| "));
                    // Waits until the tray has written both files while recording: the execution
                    // state value is compared as it stands and the shutdown block line ends with
                    // the recording reason.
                    ServiceTests.WaitFor(() => Read(awayMode) == "80000040" && Read(shutdownBlock).EndsWith(" SageTV is currently recording"));
                    // Emptying the show list ends the recording; the display and both files must
                    // return to their idle values.
                    File.WriteAllText(recordingsFile, "<sageShowInfo><showList/></sageShowInfo>");
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Home", ""));
                    ServiceTests.WaitFor(() => Read(awayMode) == "80000000" && Read(shutdownBlock) == "");

                    // SageTV ends: its sessions close.
                    Stop(sagetv);
                    // Once sagetv has ended its sessions close and row one shows the default
                    // "Media Center" text; the tray must still be running afterwards.
                    ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Media Center", ""));
                    Assert.False(tray.HasExited);
                }
                finally
                {
                    // Runs even when an assertion fails, so no child process outlives the test;
                    // Stop tolerates sagetv having already ended.
                    Stop(tray);
                    Stop(web);
                    Stop(sagetv);
                }
            });
        }

        [Fact]
        public void Tray_program_hosts_the_display_in_one_copy_and_copies_the_default_key_map()
        {
            // With UseSage off and HostWriterInForm on, the tray hosts the writer itself, using
            // the writer named in the root key, with no service started.
            TestSettings.Set("UseSage", "false", Sage);
            TestSettings.Set("HostWriterInForm", "true", Sage);
            TestSettings.Set("writer", "LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay");

            // Deleting default.xml first makes the assertion below show that this tray start
            // copied it.
            string defaultMap = Path.Combine(SageForms.KeyFilePath, "default.xml");
            File.Delete(defaultMap);

            string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
            Process tray = Start("mono", "SageLcdWriter.exe");
            try
            {
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Media Center", ""));
                // The client reaches the display the tray hosts; FPWriter is polled because the
                // tray needs time to start serving.
                var client = new LcdWriterClient();
                ServiceTests.WaitFor(() => client.FPWriter != null);
                // DataDVD renders as "Writing DVD" and progress 42 as "Progress: 42%".
                client.FPWriter.DiscWriterSession(DiscFormat.DataDVD, 10, 42, "disc");
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Writing DVD", "Progress: 42%"));
                Assert.True(File.Exists(defaultMap));

                // A second copy does not start: it hosts no second display.
                string[] hosted = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
                // The four-second pause gives the second copy time to open a display if it were
                // going to; an unchanged txt file list shows it created none.
                Process second = Start("mono", "SageLcdWriter.exe");
                Thread.Sleep(4000);
                Assert.Equal(hosted, Directory.GetFiles(BaseSettings.DataPath, "*.txt"));
                Stop(second);
            }
            finally
            {
                Stop(tray);
            }
        }
    }

    /// <summary>
    /// The rules SageInfo and SageInfoForm rest on, reached through their private members.
    /// </summary>
    public class SageRuleTests
    {
        /// <summary>
        /// PublishStatus is turned off before any SageInfo is built in these tests.
        /// </summary>
        public SageRuleTests()
        {
            TestSettings.Load();
            TestSettings.Set("PublishStatus", "false", "SageWriterSettings");
        }

        /// <summary>
        /// Finds a non-public instance method by name and invokes it; a missing name fails with a
        /// null reference. Unwrapping TargetInvocationException lets the method's own exception
        /// reach the test.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void ParseStateString_keeps_now_playing_lines_without_the_prefix_and_drops_the_unfinished_last_line()
        {
            // Traced: the prefix is stripped from the first key and "\r" trimmed;
            // "now_playing_show:Album " needs no space after the colon and loses its trailing
            // space; other_key and the colon-less line are dropped; the last line, with no newline
            // after it, is discarded.
            var state = (Dictionary<string, string>)Call(new SageInfo(), "ParseStateString",
                "SAGETV_PROCESS_LOCAL_UI_now_playing_type: music\r\nnow_playing_show:Album \nother_key: x\nno colon\nnow_playing_state: pla");

            Assert.Equal(new Dictionary<string, string> { { "now_playing_type", "music" }, { "now_playing_show", "Album" } }, state);
        }

        [Fact]
        public void ConvertSageTime_reads_milliseconds_since_1970_and_gives_MinValue_for_none_or_bad_text()
        {
            var info = new SageInfo();
            // 42000 ms after 1970-01-01 is 00:00:42; empty and non-numeric text both give
            // DateTime.MinValue.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 42), Call(info, "ConvertSageTime", "42000"));
            Assert.Equal(DateTime.MinValue, Call(info, "ConvertSageTime", ""));
            Assert.Equal(DateTime.MinValue, Call(info, "ConvertSageTime", "soon"));
        }

        [Fact]
        public void The_state_translation_tracks_one_playing_session_with_times_from_the_start()
        {
            var info = new SageInfo();
            // Adds the global session, which the last assertion shows is keyed SessionState.None.
            Call(info, "AddGlobalSession");
            // Times are measured from starttime: currpos 66000 minus 1000 gives 65 seconds,
            // endtime 7201000 minus 1000 gives 7200 seconds.
            Call(info, "TranslateSageStateToMCState", new Dictionary<string, string>
            {
                { "now_playing_type", "dvd" }, { "now_playing_show", "Film" }, { "now_playing_state", "paused" },
                { "now_playing_starttime", "1000" }, { "now_playing_currpos", "66000" }, { "now_playing_endtime", "7201000" },
            });
            // Reads the private sessTracker field to see which sessions the translation keeps.
            var trackers = (SafeDictionary<SessionState, SessionStatusTracker>)typeof(SageInfo)
                .GetField("sessTracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(info);
            SessionStatusTracker dvd = trackers[SessionState.DVD];
            Assert.Equal("Film", dvd.MediaName);
            Assert.Equal(Transport.Pause, dvd.CurrentTransport);
            Assert.Equal(Utilities.ToDateTime(65), dvd.MediaTime);
            Assert.Equal(Utilities.ToDateTime(7200), dvd.MediaDuration);

            // Another kind replaces it; the global (browsing) session stays.
            Call(info, "TranslateSageStateToMCState", new Dictionary<string, string> { { "now_playing_type", "music" } });
            // Keys are sorted by enum value so the check does not depend on dictionary order.
            Assert.Equal(new[] { SessionState.StreamingContentAudio, SessionState.None }, trackers.Keys.OrderBy(k => k).ToArray());
            Call(info, "TranslateSageStateToMCState", new Dictionary<string, string> { { "now_playing_type", "nothing" } });
            Assert.Equal(new[] { SessionState.None }, trackers.Keys.ToArray());
        }

        [Fact]
        public void GetNextTap_steps_through_a_digits_letters_and_back_to_the_digit()
        {
            using (var form = new SageInfoForm())
            {
                // Tapping D2 five times cycles D2, A, B, C and back to D2; after a sixth D2 tap, a
                // different key restarts at its own digit, D3.
                Func<Keys, object> tap = key => Call(form, "GetNextTap", key);
                Assert.Equal(new object[] { Keys.D2, Keys.A, Keys.B, Keys.C, Keys.D2 }, Enumerable.Range(0, 5).Select(i => tap(Keys.D2)));
                tap(Keys.D2);
                Assert.Equal(Keys.D3, tap(Keys.D3));
            }
        }

        [Fact]
        public void A_program_without_its_own_key_map_gets_the_default_map_once_that_is_loaded()
        {
            // A key map for testplayer is saved before the form loads maps and deleted in finally.
            string own = Path.Combine(SageForms.KeyFilePath, "testplayer.xml");
            BaseSettings.SerializeXml(own, new ProcessKeyMap { ProcessName = "testplayer" });
            try
            {
                using (var form = new SageInfoForm())
                {
                    // The default map is the one the program copies from its folder.
                    Environment.CurrentDirectory = TestSettings.Bin;
                    // Copying the maps does not load the default: the unknown program still gets
                    // null just after.
                    Call(form, "CopyKeyMaps");
                    Assert.Null(Call(form, "GetKeyMap", "otherplayer"));
                    Assert.Equal("testplayer", ((ProcessKeyMap)Call(form, "GetKeyMap", "testplayer")).ProcessName);

                    // Once the default map is requested it becomes the fallback, returned as the
                    // same instance for any program without its own map.
                    ProcessKeyMap fallback = (ProcessKeyMap)Call(form, "GetKeyMap", "default");
                    Assert.Equal(Keys.Enter, fallback.Actions[RemoteKeys.OK].PressKey);
                    Assert.Same(fallback, Call(form, "GetKeyMap", "otherplayer"));
                }
            }
            finally
            {
                File.Delete(own);
            }
        }
    }

    /// <summary>
    /// The key map editors, opened under the X display the tests run with.
    /// </summary>
    public class SageForms
    {
        /// <summary>
        /// Private static property of SageInfoForm, also used by the tray test to find default.xml.
        /// </summary>
        public static string KeyFilePath
        {
            get { return (string)typeof(SageInfoForm).GetProperty("KeyFilePath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>
        /// Reads a private instance field by name; a missing name fails with a null reference.
        /// </summary>
        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Runs the action on the form of the given kind once it is open (a modal dialog's loop runs
        /// the timer).
        /// </summary>
        private static void WhenOpen(Func<Form, bool> kind, Action<Form> action)
        {
            // A WinForms timer ticks on the UI message loop, so it keeps firing while a modal
            // dialog's own loop runs.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Takes the most recently opened matching form and waits until it is visible
                // before acting.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(kind);
                if (form != null && form.Visible)
                {
                    // Disposed before the action so it fires once, even if the action closes the
                    // form or blocks.
                    timer.Dispose();
                    action(form);
                }
            };
            timer.Start();
        }

        [Fact]
        public void A_map_saved_in_EditProcessMap_is_listed_and_reloaded_and_Edit_Map_needs_a_selection()
        {
            TestSettings.Load();
            string saved = Path.Combine(KeyFilePath, "mapplayer.xml");
            // Removed first so the list is known not to contain mapplayer at the start.
            File.Delete(saved);
            try
            {
                using (var maps = new EditProcessMaps())
                {
                    // Shown non-modally so its list is filled while the test keeps control.
                    maps.Show();
                    var list = Field<ListBox>(maps, "lbProcessMaps");
                    Assert.DoesNotContain("mapplayer", list.Items.Cast<string>());

                    // Armed before the click because PerformClick on btnNew does not return until
                    // the modal editor closes; the action fills the name, binds Play to Space and
                    // clicks OK.
                    WhenOpen(f => f is EditProcessMap, dialog =>
                    {
                        Field<TextBox>(dialog, "txtProcessName").Text = "mapplayer";
                        Field<ListBox>(dialog, "lbKeys").SelectedItem = RemoteKeys.Play;
                        ((KeyAction)Field<PropertyGrid>(dialog, "pgAction").SelectedObject).PressKey = Keys.Space;
                        Field<Button>(dialog, "btnOK").PerformClick();
                    });
                    Field<Button>(maps, "btnNew").PerformClick();

                    // After the editor closes the list shows the new map and its saved file holds
                    // the Space binding.
                    Assert.Contains("mapplayer", list.Items.Cast<string>());
                    var map = (ProcessKeyMap)BaseSettings.DeserializeXml(saved, typeof(ProcessKeyMap));
                    Assert.Equal(Keys.Space, map.Actions[RemoteKeys.Play].PressKey);

                    // Edit Map with nothing selected asks for a selection instead of opening the map.
                    list.ClearSelected();
                    string prompt = null;
                    // Any form besides the maps window is either the editor, recorded as "editor",
                    // or the message form, whose private msgbox_text field is read; closing it
                    // lets the click return.
                    WhenOpen(f => f != maps, f => { prompt = f is EditProcessMap ? "editor" : Field<string>(f, "msgbox_text"); f.Close(); });
                    Field<Button>(maps, "btnEditMap").PerformClick();
                    Assert.Equal("Please select a map", prompt);
                }
            }
            finally
            {
                // Deleted even on failure so later runs start without mapplayer.
                File.Delete(saved);
            }
        }
    }
}
