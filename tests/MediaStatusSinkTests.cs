/*
 * Tests the status sink by playing the Media Center host inside the test process: Sink initializes
 * one static SessionAggregator per process and waits until its static client has a writer, and
 * Send opens a session and passes tags and values in one MediaStatusChange. The first class runs
 * the service with a chosen writer and reads its output back, from the FileBased text files, the
 * REC LED state file of WMIAcpiPlatform, or the log and standard error of installutil.
 * TagTranslationTests shares one NullWriter service through an xUnit class fixture and inspects
 * MceSession state directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LcdWriter.SDK;
using LcdWriter.Shared;
using ROOT.WMI;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The Media Center status sink, with this process doing the host's part: SessionAggregator,
    /// Initialize, CreateSession, MediaStatusChange and Close, against the running service.
    /// </summary>
    public class MediaStatusSinkTests
    {
        public MediaStatusSinkTests()
        {
            TestSettings.Load();
        }

        /// <summary>
        /// Takes alternating tag, value arguments; the count is halved, so an odd trailing argument
        /// is dropped (seven arguments give three pairs). Every call opens a new session, sends all
        /// pairs in a single change and returns it for further changes and Close.
        /// </summary>
        internal static MceSession Send(SessionAggregator sink, params object[] tagsAndValues)
        {
            var tags = new MEDIASTATUSPROPERTYTAG[tagsAndValues.Length / 2];
            var values = new object[tags.Length];
            for (int i = 0; i < tags.Length; i++)
            {
                tags[i] = (MEDIASTATUSPROPERTYTAG)tagsAndValues[2 * i];
                values[i] = tagsAndValues[2 * i + 1];
            }
            var session = (MceSession)sink.CreateSession();
            session.MediaStatusChange(tags, values);
            return session;
        }

        /// <summary>
        /// The host makes one sink per process: session ids count up in it.
        /// </summary>
        private static readonly SessionAggregator sink = new SessionAggregator();

        internal static SessionAggregator Sink()
        {
            // Initialize is called each time the shared sink is fetched, and the method returns
            // only once the static Client has a writer.
            sink.Initialize();
            ServiceTests.WaitFor(() => SessionAggregator.Client.FPWriter != null);
            return sink;
        }

        [Fact]
        public void Sink_sessions_reach_the_display_and_closing_returns_to_the_Global_text()
        {
            // The .txt files present before the service starts are handed to every FileBasedShows
            // check together with the two expected lines.
            string[] before = Directory.GetFiles(BaseSettings.DataPath, "*.txt");
            ServiceTests.WithService("LcdWriter.NoDisplay.FileBased, LcdWriterNoDisplay", () =>
            {
                SessionAggregator sink = Sink();
                MceSession music = Send(sink, MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentAudio, true,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_Play, true, MEDIASTATUSPROPERTYTAG.MSPROPTAG_ArtistName, "Band",
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackName, "Intro", MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackTime, 42,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackDuration, 190);
                // TrackTime 42 and TrackDuration 190 become 00:42/03:10 after the Play character.
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Intro - Band", "WriteCustomChar: Play| 00:42/03:10"));
                music.Close();
                // With no session left the display goes back to Media Center and an empty second
                // line.
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Media Center", ""));

                MceSession dvd = Send(sink, MEDIASTATUSPROPERTYTAG.MSPROPTAG_DVD, true, MEDIASTATUSPROPERTYTAG.MSPROPTAG_Pause, true,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackNumber, 3, MEDIASTATUSPROPERTYTAG.MSPROPTAG_TotalTracks, 12,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TitleNumber, 1, MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaName, "Film",
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackName, "Opening", MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaTime, 7200,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackTime, 65);
                // Track 3 and Opening (Film) form the first line; TrackTime 65 gives 01:05 and
                // MediaTime 7200, two hours, gives 02:00:00, after the Pause character.
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "3: Opening (Film)", "WriteCustomChar: Pause| 01:05/02:00:00"));
                dvd.Close();

                // FS_Music makes this the global session, shown as Music with an empty second
                // line.
                MceSession home = Send(sink, MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Music, true, MEDIASTATUSPROPERTYTAG.MSPROPTAG_Mute, true);
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Music", ""));

                MceSession recording = Send(sink, MEDIASTATUSPROPERTYTAG.MSPROPTAG_Recording, true,
                    MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaName, "News", MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackNumber, 7);
                // The recording shows over the global session: TrackNumber 7 becomes Ch:7 before
                // MediaName, and nothing follows the Record character.
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Ch:7 News", "WriteCustomChar: Record| "));
                recording.Close();
                home.Close();
                // Closing the recording and then the global session returns to Media Center.
                ServiceTests.WaitFor(() => ServiceTests.FileBasedShows(before, "Media Center", ""));
            });
        }

        [Fact]
        public void Each_sink_recording_lights_the_REC_LED_until_it_closes()
        {
            ServiceTests.WithService("LcdWriter.NoDisplay.RecLed, LcdWriterNoDisplay", () =>
            {
                SessionAggregator sink = Sink();
                // Two rounds check that the LED lights again after it went off.
                for (int i = 0; i < 2; i++)
                {
                    MceSession recording = Send(sink, MEDIASTATUSPROPERTYTAG.MSPROPTAG_Recording, true, MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaName, "News");
                    ServiceTests.WaitFor(() => File.ReadAllText(WMIAcpiPlatform.LedStateFile) == "1");
                    // the host sends the tag again for the same recording: it is still one
                    recording.MediaStatusChange(new[] { MEDIASTATUSPROPERTYTAG.MSPROPTAG_Recording }, new object[] { true });
                    recording.Close();
                    // A single Close must bring the file back to 0.
                    ServiceTests.WaitFor(() => File.ReadAllText(WMIAcpiPlatform.LedStateFile) == "0");
                }
            });
        }

        /// <summary>
        /// Runs installutil on the sink with the given data folder; returns its process id and what
        /// it wrote to standard error, or null when it did not end.
        /// </summary>
        private static string Installutil(string dataFolder, out int id)
        {
            // Mono's installutil is run on the sink assembly from the test bin folder.
            var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe LcdWriter.MediaStatusSink.dll")
            {
                WorkingDirectory = TestSettings.Bin, UseShellExecute = false, RedirectStandardError = true
            };
            // Only the child sees the given folder, through its PUBLIC variable.
            start.EnvironmentVariables["PUBLIC"] = dataFolder;
            using (Process install = Process.Start(start))
            {
                id = install.Id;
                // Standard error is read asynchronously before waiting, so a child that writes
                // much to it cannot stall on a full pipe; after 20 seconds the child is killed and
                // null returned.
                var error = install.StandardError.ReadToEndAsync();
                if (!install.WaitForExit(20000))
                {
                    install.Kill();
                    return null;
                }
                // Result completes once the exited child's standard error reaches its end.
                return error.Result;
            }
        }

        [Fact]
        public void Installutil_runs_MyInstaller_up_to_the_COM_registration_logs_it_and_reports_the_failure()
        {
            int id;
            // Runs with the test process's own PUBLIC value.
            string error = Installutil(Environment.GetEnvironmentVariable("PUBLIC"), out id);
            // The log is found by the installer's process id in its name; Single fails if there is
            // none or more than one.
            string log = File.ReadAllText(Directory.GetFiles(BaseSettings.DataPath, "*_" + id + ".log").Single());
            Assert.Contains(" : Start", log);
            // Mono has no COM registration: the step the installer reached is logged with its error,
            // and the install does not pass for a success.
            Assert.Contains("RegistrationServices.RegisterAssembly", log);
            Assert.Contains("at LcdWriter.MyInstaller.OnCommitted", log);
            // Non-empty standard error is how installutil reports the failure.
            Assert.NotEqual(string.Empty, error);

            // A log that cannot be written (its folder is a file) does not keep the installer waiting.
            string blocked = Path.Combine(BaseSettings.DataPath, "blocked");
            Directory.CreateDirectory(blocked);
            // An empty file takes the LcdWriter name inside the given folder.
            File.WriteAllText(Path.Combine(blocked, "LcdWriter"), string.Empty);
            // Non-null means installutil ended within the 20-second limit.
            Assert.NotNull(Installutil(blocked, out id));
        }

        [Fact]
        public void AsyncProcess_the_installers_runner_reads_a_child_that_fills_its_other_stream()
        {
            // The shell writes 100000 zero bytes to standard error before printing done on
            // standard output, so the runner must drain standard error while it waits for the
            // output.
            var process = new AsyncProcess("/bin/sh", "-c \"head -c 100000 /dev/zero >&2; echo done\"");
            object result = null;
            var complete = new ManualResetEvent(false);
            process.ProcessComplete += (sender, e) => { result = e.Result; complete.Set(); };
            process.RunAsync();
            Assert.True(complete.WaitOne(20000), "the child was blocked");
            // Result carries the standard output; Trim drops the newline echo adds.
            Assert.Equal("done", Convert.ToString(result).Trim());
        }
    }
}

namespace LcdWriter.Tests
{
    /// <summary>
    /// Class fixture that hands RunningService the NullWriter writer type; xUnit creates it once
    /// and shares it across the TagTranslationTests tests.
    /// </summary>
    public class NullWriterService : RunningService
    {
        public NullWriterService()
            : base("LcdWriter.NoDisplay.NullWriter, LcdWriterNoDisplay")
        {
        }
    }

    /// <summary>
    /// How MceSession turns the tags the host sends into its state.
    /// </summary>
    public class TagTranslationTests : IClassFixture<NullWriterService>
    {
        /// <summary>
        /// xUnit builds a new test class instance per test, so Sink, with its Initialize and wait,
        /// runs before each test; the sink itself is the one static instance.
        /// </summary>
        private readonly SessionAggregator sink = MediaStatusSinkTests.Sink();

        private MceSession Send(params object[] tagsAndValues)
        {
            return MediaStatusSinkTests.Send(sink, tagsAndValues);
        }

        [Theory]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Play, Transport.Play)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Pause, Transport.Pause)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Stop, Transport.Stop)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Record, Transport.Record)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Next, Transport.Next)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Prev, Transport.Prev)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF1, Transport.FastForward1)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF2, Transport.FastForward2)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF3, Transport.FastForward3)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Rewind1, Transport.Rewind1)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Rewind2, Transport.Rewind2)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_SlowMotion1, Transport.SlowMotion1)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_SlideShowOn, Transport.SlideShowOn)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_VideoStabOn, Transport.VideoStabOn)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_VideoStabOff, Transport.VideoStabOff)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Zoom, Transport.Zoom)]
        public void Each_transport_tag_sets_its_transport(MEDIASTATUSPROPERTYTAG tag, Transport transport)
        {
            // Each tag is sent alone with true, on a fresh session.
            Assert.Equal(transport, Send(tag, true).CurrentTransport);
        }

        [Theory]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentAudio, SessionState.StreamingContentAudio)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_CD, SessionState.CD)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_DVD, SessionState.DVD)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentVideo, SessionState.StreamingContentVideo)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Photos, SessionState.Photos)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Radio, SessionState.Radio)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_PhoneCall, SessionState.PhoneCall)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_TVTuner, SessionState.TVTuner)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_PVR, SessionState.PVR)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_Start, SessionState.DiscWriter)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_Stop, SessionState.None)]
        public void Each_session_kind_tag_sets_its_session_kind(MEDIASTATUSPROPERTYTAG tag, SessionState state)
        {
            MceSession session = Send(tag, true);
            // DiscWriter_Stop leaves the session kind at None rather than a kind of its own.
            Assert.Equal(state, session.CurrentSession);
            // None of these tags makes the session global.
            Assert.False(session.IsGlobalSession);
        }

        [Theory]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Music, GlobalSessionState.Music, SessionState.StreamingContentAudio)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_DVD, GlobalSessionState.DVD, SessionState.DVD)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_CD, GlobalSessionState.CDSession, SessionState.Unknown)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Videos, GlobalSessionState.Videos, SessionState.StreamingContentVideo)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Photos, GlobalSessionState.Photos, SessionState.Photos)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Radio, GlobalSessionState.Radio, SessionState.Radio)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_TV, GlobalSessionState.TV, SessionState.PVR)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_RecordedShows, GlobalSessionState.RecordedShows, SessionState.Unknown)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_PhoneCall, GlobalSessionState.PhoneSession, SessionState.Unknown)]
        [InlineData(MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_RecordingInProgress, GlobalSessionState.RecordingInProgress, SessionState.TVTuner)]
        public void Each_global_tag_makes_the_session_the_global_one(MEDIASTATUSPROPERTYTAG tag, GlobalSessionState global, SessionState state)
        {
            MceSession session = Send(tag, true);
            Assert.True(session.IsGlobalSession);
            Assert.Equal(global, session.CurrentGlobalSession);
            // Global tags also set a session kind: FS_TV gives PVR, FS_RecordingInProgress gives
            // TVTuner, and FS_CD, FS_RecordedShows and FS_PhoneCall give Unknown.
            Assert.Equal(state, session.CurrentSession);
            // The static Sessions table holds the global session under GlobalSessionId.
            Assert.Same(session, SessionAggregator.Sessions[SessionAggregator.GlobalSessionId]);

            session.Close();
            // Closing it empties GlobalSessionId.
            Assert.Equal(string.Empty, SessionAggregator.GlobalSessionId);
        }

        [Fact]
        public void Without_a_client_as_when_the_host_runs_remotely_a_session_takes_its_tags_and_closes()
        {
            LcdWriterClient client = SessionAggregator.Client;
            // Client is static, so it is restored in finally to keep the other tests reaching the
            // service.
            SessionAggregator.Client = null;
            try
            {
                MceSession session = Send(MEDIASTATUSPROPERTYTAG.MSPROPTAG_Recording, true, MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaName, "News");
                Assert.Equal(SessionState.Recording, session.CurrentSession);
                session.Close();
                // Close removes the session from Sessions even with no client.
                Assert.False(SessionAggregator.Sessions.ContainsValue(session));
            }
            finally
            {
                SessionAggregator.Client = client;
            }
        }

        [Fact]
        public void A_recorded_TV_session_takes_the_missing_details_of_the_last_one_closed()
        {
            MceSession first = Send(MEDIASTATUSPROPERTYTAG.MSPROPTAG_PVR, true,
                MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaTime, 3600, MEDIASTATUSPROPERTYTAG.MSPROPTAG_ParentalAdvisoryRating, "PG");
            first.Close();

            MceSession next = Send(MEDIASTATUSPROPERTYTAG.MSPROPTAG_PVR, true);
            // The new PVR session, sent without details, takes MediaTime 3600, as
            // ToDateTime(3600), and the PG rating from the closed one.
            Assert.Equal(Utilities.ToDateTime(3600), next.MediaTime);
            Assert.Equal("PG", next.ParentalAdvisoryRating);

            MceSession music = Send(MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentAudio, true);
            // An audio session takes nothing over: its MediaTime stays DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, music.MediaTime);
        }
    }
}
