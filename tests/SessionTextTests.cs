/*
 * Checks the two display lines SessionTracker.GetDisplayText composes from the open sessions, with
 * a tracker running in this process. GetDisplayText is static and the recording count is shared,
 * so each test opens sessions through Id, which records the id, and Dispose closes any still open
 * so one test's sessions cannot change the next test's text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LcdWriter.SDK;
using LcdWriter.Shared;
using Xunit;

namespace LcdWriter.Tests
{
    /// <summary>
    /// The two lines SessionTracker composes from the open sessions, with the shipped settings.
    /// </summary>
    public class SessionTextTests : IDisposable
    {
        /// <summary>
        /// One or two hour digits, a colon, two minute digits, an optional suffix with no spaces, a
        /// space and one more word.
        /// </summary>
        private const string Clock = @"^\d{1,2}:\d\d\S* \S+$";
        private readonly SessionTracker tracker = new SessionTracker();
        private readonly List<string> opened = new List<string>();

        public SessionTextTests()
        {
            TestSettings.Load();
            SessionTracker.LoadSettings();
        }

        public void Dispose()
        {
            foreach (string id in opened)
                tracker.CloseSession(id);
        }

        private string Id(string id)
        {
            opened.Add(id);
            return id;
        }

        private static DateTime T(int seconds)
        {
            return Utilities.ToDateTime(seconds);
        }

        private static List<string> Text()
        {
            return SessionTracker.GetDisplayText();
        }

        [Fact]
        public void Settings_give_the_Global_text_and_the_clock_when_nothing_is_open()
        {
            Assert.Equal("Media Center", Text()[0]);
            Assert.Matches(Clock, Text()[1]);
        }

        [Fact]
        public void Music_shows_track_and_artist_and_an_empty_music_session_leaves_line_one_below()
        {
            // Play is shown as "$"; length 190 and position 42 give 00:42/03:10.
            tracker.MusicSession(Transport.Play, 1, 10, T(190), T(42), "Band", "Album", "Intro", false, false, false, Id("m1"));
            Assert.Equal(new[] { "Intro - Band", "$ 00:42/03:10" }, Text());

            // An empty paused music session sits below the first, so line one still shows the
            // first track.
            tracker.MusicSession(Transport.Pause, 2, 10, T(200), T(5), "", "", "", false, false, false, Id("m2"));
            Assert.Equal("Intro - Band", Text()[0]);

            // With only the empty session left, line one falls back to the global text while line
            // two keeps its paused time, 5 of 200 seconds.
            tracker.CloseSession("m1");
            Assert.Equal(new[] { "Media Center", "| 00:05/03:20" }, Text());

            tracker.CloseSession("m2");
            Assert.Equal("Media Center", Text()[0]);
            Assert.Matches(Clock, Text()[1]);
        }

        [Fact]
        public void TV_shows_the_channel_and_drops_the_total_in_the_last_five_seconds()
        {
            // Channel 7 is appended to the name and a length of an hour or more adds an hours
            // field: 60 of 3600 gives 01:00/01:00:00.
            tracker.TVSession(Transport.FastForward2, 7, "News", T(3600), T(60), "", false, Id("tv"));
            Assert.Equal(new[] { "News Ch:7", "> 01:00/01:00:00" }, Text());

            // Channel 0 is left out, and 3596 of 3600 is inside the last five seconds, so only the
            // position, 59:56, is shown.
            tracker.TVSession(Transport.Rewind1, 0, "News", T(3600), T(3596), "", false, "tv");
            Assert.Equal(new[] { "News", "< 59:56" }, Text());
        }

        [Fact]
        public void Dvd_shows_chapter_track_and_disc_and_the_disc_time_while_below_it()
        {
            // Chapter 3 prefixes the title; 65 of 7200 seconds gives 01:05/02:00:00.
            tracker.DvdSession(Transport.Play, 3, 12, T(7200), T(300), T(65), 1, "Film", "", Id("dvd"));
            Assert.Equal(new[] { "3: Film", "$ 01:05/02:00:00" }, Text());

            // A chapter name shows with the title in brackets, and a position equal to the length
            // leaves only 02:00:00.
            tracker.DvdSession(Transport.NextFrame, 3, 12, T(7200), T(300), T(7200), 1, "Film", "Opening", "dvd");
            Assert.Equal(new[] { "3: Opening (Film)", "} 02:00:00" }, Text());

            // Chapter -1 drops the chapter prefix.
            tracker.DvdSession(Transport.PrevFrame, -1, 12, T(7200), T(300), T(10), 1, "Film", "", "dvd");
            Assert.Equal(new[] { "Film", "{ 00:10/02:00:00" }, Text());
        }

        [Fact]
        public void DiscWriter_names_the_format_family_and_the_progress()
        {
            // DataDVD names the DVD family; the combined AudioCD and DataCD flags name none,
            // leaving "Writing " with its trailing space.
            tracker.DiscWriterSession(DiscFormat.DataDVD, 30, 42, Id("disc"));
            Assert.Equal(new[] { "Writing DVD", "Progress: 42%" }, Text());

            tracker.DiscWriterSession(DiscFormat.AudioCD | DiscFormat.DataCD, 30, 7, "disc");
            Assert.Equal(new[] { "Writing ", "Progress: 7%" }, Text());
        }

        [Fact]
        public void Recording_marks_the_clock_until_closed_and_closing_lowers_the_count()
        {
            // The shared count is read first because other sessions may already have raised it;
            // the session plus RecordingIncrement adds one, and line two gets "@ " before the
            // clock.
            int count = RecordingCounter.Current;
            tracker.RecordingSession("7", "News", Id("rec"));
            tracker.RecordingIncrement();
            Assert.Equal(count + 1, RecordingCounter.Current);
            Assert.Equal("Ch:7 News", Text()[0]);
            Assert.StartsWith("@ ", Text()[1]);
            Assert.Matches(Clock, Text()[1].Substring(2));

            // A session that fills both lines above the recording hides the mark.
            tracker.PhoneSession("Mum", 5551234, Id("call"));
            Assert.Equal(new[] { "Mum", "5551234" }, Text());
            tracker.CloseSession("call");

            // Closing the recording lowers the count back and removes the mark.
            tracker.CloseSession("rec");
            Assert.Equal(count, RecordingCounter.Current);
            Assert.Equal("Media Center", Text()[0]);
            Assert.DoesNotContain("@", Text()[1]);
        }

        [Fact]
        public void A_session_stopped_before_the_home_session_was_set_shows_the_home_text()
        {
            // A stopped video shows "+" with 10 of 100 seconds as 00:10/01:40.
            tracker.VideoSession(Transport.Stop, "Clip", T(100), T(10), Id("video"));
            Assert.Equal(new[] { "Clip", "+ 00:10/01:40" }, Text());

            // The short sleep makes the home session set strictly after the stop, so its text
            // replaces the stopped video until playback resumes.
            Thread.Sleep(20);
            tracker.GlobalSession(GlobalSessionState.Music, false, 10, false, false, false, Id("home"));
            Assert.Equal("Music", Text()[0]);
            Assert.Matches(Clock, Text()[1]);

            tracker.VideoSession(Transport.Play, "Clip", T(100), T(11), "video");
            Assert.Equal(new[] { "Clip", "$ 00:11/01:40" }, Text());
        }
    }
}
