/*
 * Keeps one shared, lock-guarded list of open display sessions. Each session has an id and is
 * bound to a session definition, a priority and display text loaded from the registry.
 * Source-specific methods (TV, music, DVD, phone, disc writing and others) get or create the
 * session for their id and store two preformatted text lines in it, and CloseSession removes it.
 * GetDisplayText walks a snapshot of the list from its end and takes the first non-empty line one
 * and line two it finds. For stale stopped sessions it falls back to the home or "Global"
 * session's text and a clock. Sessions take their definition from the table that LoadSettings
 * fills, and errors go to the Windows event log and a file log.
 */
using System;
using System.Collections.Generic;
using LcdWriter.SDK;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections;
using System.Text.RegularExpressions;

namespace LcdWriter.Shared
{
    /// <summary>
    /// Service for tracking generalized LCD states across multiple sessions/display types
    /// </summary>
    public class SessionTracker : MarshalByRefObject, IFrontPanelDisplay
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE. Each subkey of its "Session" key is one session
        /// definition, read from its "Priority" and "Display" values.
        /// </summary>
        public const string BASE_KEY = @"SOFTWARE\zaltaNia\LcdWriter";
        public const string SESSION_KEY = "Session";

        // Collection of the currently open generic sessions
        private static SessionPriorityCollection openSessions = new SessionPriorityCollection();
        /// <summary>
        /// Filled by LoadSettings and keyed by registry subkey name. A reload assigns by key, so an
        /// existing name is overwritten rather than duplicated.
        /// </summary>
        private static SessionDefinitionCollection sessionNames = new SessionDefinitionCollection();
        /// <summary>
        /// Guards openSessions and the whole of LoadSettings. Monitor locks are reentrant, so
        /// LoadSettings can call newSession, which locks again on the same thread, without
        /// deadlocking.
        /// </summary>
        private static object _objLock = new object();

        /// <summary>
        /// Id of the session last reported through GlobalSession. GetDisplayText prefers this
        /// session and falls back to "Global" while no open session has this id, including before
        /// GlobalSession is first called.
        /// </summary>
        public static string homeId = String.Empty;

        /// <summary>
        /// Checks whether the connection to the server has been lost.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                // No connection is checked; the getter reports true on every call.
                return true;
            }
        }

        /// <summary>
        /// Load settings from the registry for info about User Sessions and Display Names
        /// </summary>
        public static void LoadSettings()
        {
            RegistryKey rootKey = null;
            RegistryKey sessionKey = null;
            // The lock is held through both the registry load and the re-binding of open sessions.
            // Other callers that take the lock therefore wait until both phases finish.
            lock (_objLock)
            {
                try
                {
                    //Confirm the existence of an LCD Writer entry in the base sytem registry
                    rootKey = Registry.LocalMachine.OpenSubKey(BASE_KEY);

                    if (rootKey != null)
                    {
                        sessionKey = rootKey.OpenSubKey(SESSION_KEY);

                        if (sessionKey != null)
                        {
                            // Traverse the subkeys underneath the lcdWriter key and add them all to the sessionNames dictionary
                            foreach (string keyName in sessionKey.GetSubKeyNames())
                            {
                                RegistryKey key = null;

                                try
                                {
                                    key = sessionKey.OpenSubKey(keyName);

                                    if (key != null)
                                    {
                                        // Missing values still yield a definition: Convert.ToInt32
                                        // of null gives 0, and Convert.ToString of null gives an
                                        // empty string.
                                        SessionDefinition sessionDef = new SessionDefinition(keyName, Convert.ToInt32(key.GetValue("Priority")), Convert.ToString(key.GetValue("Display")));

                                        sessionNames[keyName] = sessionDef;
                                    }
                                    else
                                    {
                                        throw new ApplicationException(String.Format(@"Couldn't open {0}\{1}\{2}", BASE_KEY, SESSION_KEY, keyName));
                                    }
                                }
                                catch (Exception ke)
                                {
                                    // A failure on any one subkey stops the whole load. It is
                                    // wrapped and logged here, then logged again by the outer
                                    // catch, which rethrows it to the caller.
                                    ApplicationException ae = new ApplicationException(String.Format(@"Couldn't open: {0}", keyName), ke);
                                    SessionTracker.WriteError(ae);
                                    throw ae;
                                }
                                finally
                                {
                                    if (key != null)
                                        key.Close();
                                }
                            }
                        }
                        else
                        {
                            // A missing Session key or base key loads nothing and surfaces to the
                            // caller as a logged exception.
                            throw new ApplicationException(String.Format(@"Couldn't open {0}\{1}", BASE_KEY, SESSION_KEY));
                        }
                    }
                    else
                    {
                        throw new ApplicationException(String.Format(@"Couldn't open {0}", BASE_KEY));
                    }
                }
                catch (Exception e)
                {
                    SessionTracker.WriteError(e);
                    throw e;
                }
                finally
                {
                    // Both keys are closed whether the load succeeded or failed, child before
                    // parent.
                    if (sessionKey != null)
                        sessionKey.Close();
                    if (rootKey != null)
                        rootKey.Close();
                }

                // Now we have a session dictionary initialized, we should re-initialize the sessiontypes that are in 
                //    an openSessions array
                try
                {
                    if (openSessions == null)
                    {
                        FileLogger.Log(FileLoggerLevel.Verbose, "openSessions is null");
                    }
                    if (sessionNames == null)
                    {
                        FileLogger.Log(FileLoggerLevel.Verbose, "sessionNames is null");
                    }

                    // Sessions opened before a reload still point at the old definition objects,
                    // so each one whose definition name is in the new table is re-bound to it. A
                    // session whose name is no longer present keeps its old definition.
                    if (openSessions.Count > 0)
                    {
                        foreach (SessionPriority sp in openSessions)
                        {
                            if (sp.SessionType == null)
                            {
                                FileLogger.Log(FileLoggerLevel.Verbose, "sp.SessionType is null");
                            }

                            if (sessionNames.ContainsKey(sp.SessionType.SessionName))
                            {
                                SessionDefinition sDef = sessionNames[sp.SessionType.SessionName];

                                if (sDef != null)
                                {
                                    sp.SessionType = sDef;
                                    //Set the global state display text
                                    if (sp.Id == "Global")
                                    {
                                        // Only the "Global" session gets new text here: its
                                        // definition's display value as line one and the reload
                                        // time as line two.
                                        sp.SetState(sDef.DisplayValue, DateTime.Now.ToShortTimeString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When nothing is open yet, a "Global" session is created as the fallback
                        // GetDisplayText relies on. Its text comes from the Display value of the
                        // "Global" subkey.
                        SessionPriority s = newSession("Global", "Global");
                        s.SetState(sessionNames["Global"].DisplayValue, DateTime.Now.ToShortTimeString());
                    }
                }
                catch (Exception e)
                {
                    // Failures in this phase are wrapped, logged and rethrown; leaving the lock
                    // statement still releases the lock.
                    ApplicationException ae = new ApplicationException("LoadSettings openSessions error", e);
                    SessionTracker.WriteError(ae);
                    throw ae;
                }
            }
        }

        /// <summary>
        /// Provides LCD write updates with text for each line of the display
        /// </summary>
        /// <returns>
        /// A list of text strings indexed by line number.
        /// </returns>
        public static List<string> GetDisplayText()
        {
            // Always returns exactly two entries: index 0 is line one and index 1 is line two.
            List<string> displayText = new List<string>();
            string lineOne = String.Empty;
            string lineTwo = String.Empty;
            bool homeState = false;

            //Always check to see if we have a home screen, otherwise we default to general display.
            SessionPriority sp = getSession(homeId);
            // sp is the home session when one with homeId is open, otherwise "Global". Its LineOne
            // and SetTime are the fallback and the cut-off used for stale stopped sessions below;
            // with neither open, sp is null and stopped sessions show their own text.
            if (sp == null)
            {
                sp = getSession("Global");
            }
            
            //Get a snaphot of the currently open sessions for thread safety.
            ArrayList openSessSnapshot = null;

            lock (_objLock)
            {
                // Copying under the lock lets the walk below run without holding it. Sessions
                // added or removed meanwhile do not disturb the iteration.
                openSessSnapshot = (ArrayList)openSessions.Clone();
            }
            
            // Set only if a "Recording" session is reached before the loop stops. A recording
            // session that sits behind two already-filled lines adds no marker.
            bool recordingState = false;
            
            //Go through our list of sessions backwards, since we always insert at top of the list.
            
            for (int i = 1; i <= openSessSnapshot.Count; i++)
            {
                // i runs from 1 to Count, so the index goes from Count-1 down to 0. With three
                // sessions, the order is 2, 1, 0: the list's last entry is read first.
                SessionPriority thisSess = (SessionPriority)openSessSnapshot[openSessSnapshot.Count - i];

                if (string.Equals(thisSess.Name, "Recording", StringComparison.OrdinalIgnoreCase))
                {
                    recordingState = true;
                }
                // A session whose LineOne is empty leaves lineOne empty, so the next session down
                // the list is tried for it. A session stopped before the home session was last set
                // shows the home text instead.
                if (lineOne == String.Empty)
                {
                    //If the state of the session is "stopped" and it was set before Home was set, use the Default Line for LineOne
                    if ((thisSess.CurrentState == Transport.Stop) && (sp != null) && (thisSess.SetTime < sp.SetTime))
                    {
                        lineOne = sp.LineOne;
                    }
                    else
                    {
                        lineOne = thisSess.LineOne;
                    }
                }
                if (lineTwo == String.Empty)
                {
                    //If the session is global, or the state of the session is "stopped" and the session was set before Home was set, use the Default Line for LineTwo
                    if ((thisSess.Id == "Global") || ((thisSess.CurrentState == Transport.Stop) && (sp != null) && (thisSess.SetTime < sp.SetTime)))
                    {
                        // Clock line: the short time, then the short date with every run of four
                        // digits cut to its last two, so a four-digit year shows as two digits.
                        // homeState records that this fallback filled line two, not a session's
                        // own text.
                        lineTwo = String.Format("{1} {0}", 
                            Regex.Replace(DateTime.Now.ToShortDateString(), @"\d{2}(\d{2})", "$1"),
                            DateTime.Now.ToShortTimeString());

                        homeState = true;
                    }
                    else
                    {
                        lineTwo = thisSess.LineTwo;
                    }
                }
                
                //Once we've found both lines, we're done.
                if ((lineOne != String.Empty) && (lineTwo != String.Empty))
                {
                    break;
                }
            }

            // if we are recording then display an @ to denote
            if (recordingState)
            {
                // The "@ " recording marker is added only to the clock line, never to a session's
                // own second line.
                if (homeState)
                {
                    lineTwo = "@ " + lineTwo;
                }
            }
            displayText.Add(lineOne);
            displayText.Add(lineTwo);
            return displayText;
        }

        /// <summary>
        /// Linear search by Id under the lock. It returns null when no open session has the id,
        /// which includes an empty homeId.
        /// </summary>
        private static SessionPriority getSession(string id)
        {
            lock (_objLock)
            {
                foreach (SessionPriority s in openSessions)
                {
                    if (s.Id == id)
                    {
                        return s;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get-or-create. An existing session with this id is returned as it is, even if it was
        /// made for another definition, so newSession("TV", "x") after newSession("Music", "x")
        /// gives back the Music session. Only a new id gets a session built from the definition
        /// named SessionName.
        /// </summary>
        private static SessionPriority newSession(string SessionName, string id)
        {
            SessionPriority s = null;

            // The lookup and the insert hold one lock, so two callers with the same new id add
            // one session.
            lock (_objLock)
            {
                s = getSession(id);

                if (s == null)
                {
                    s = new SessionPriority(sessionNames[SessionName], id);
                    openSessions.Add(s);
                }
            }

            return s;
        }

        /// <summary>
        /// Removes the first session with the given id, and an unknown id does nothing. Closing a
        /// "Recording" session also decrements RecordingCounter.
        /// </summary>
        private static void RemoveSession(string id)
        {
            lock (_objLock)
            {
                foreach (SessionPriority s in openSessions)
                {
                    if (s.Id == id)
                    {
                        if (string.Equals(s.Name, "Recording", StringComparison.OrdinalIgnoreCase))
                        {
                            RecordingCounter.Decrement();
                        }
                        openSessions.Remove(s);
                        // Returning straight after Remove means the foreach never advances over
                        // the changed collection.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Write to the event viewer an error
        /// </summary>
        /// <param name="Message"></param>
        public static void WriteError(string Message)
        {
            WriteEvent(Message, EventLogEntryType.Error);
        }

        /// <summary>
        /// Write to the event viewer an error
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteError(Exception ex)
        {
            WriteEvent(ex.ToString(), EventLogEntryType.Error);
        }

        /// <summary>
        /// Write info to the event viewer
        /// </summary>
        /// <param name="Message"></param>
        public static void WriteInfo(string Message)
        {
            WriteEvent(Message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Write to the event viewer
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="eType"></param>
        public static void WriteEvent(string Message, EventLogEntryType eType)
        {
            // Only errors reach the Windows event log, under source "LcdWriter". Errors and
            // warnings go to the file log at Error level, and every other type goes at Verbose
            // level.
            if (eType == EventLogEntryType.Error)
                EventLog.WriteEntry("LcdWriter", Message, eType);

            if ((eType == EventLogEntryType.Error) || (eType == EventLogEntryType.Warning))
                FileLogger.Log(FileLoggerLevel.Error, "WriteEvent: {0} - {1}", eType, Message);
            else
                FileLogger.Log(FileLoggerLevel.Verbose, "WriteEvent: {0} - {1}", eType, Message);
        }

        #region Utility methods

        /// <summary>
        /// Draws the Transport State text block. Converts from the TransportState to display text.
        /// </summary>
        /// <param name="currentTransport"></param>
        /// <returns></returns>
        private string DrawTransportState(Transport currentTransport)
        {
            // find state
            switch (currentTransport)
            {
                // Maps each transport value to a one-character code, with several values sharing a
                // code. A value not listed yields null, which String.Format writes as nothing,
                // leaving just the leading space.
                case Transport.Play:
                    return "$";
                case Transport.Pause:
                    return "|";
                case Transport.Rewind1:
                case Transport.Rewind2:
                case Transport.Rewind3:
                    return "<";
                case Transport.FastForward1:
                case Transport.FastForward2:
                case Transport.FastForward3:
                    return ">";
                case Transport.Prev:
                    return "$";
                case Transport.Next:
                    return "$";
                case Transport.Stop:
                    return "+";
                case Transport.SlowMotion1:
                case Transport.SlowMotion2:
                case Transport.SlowMotion3:
                case Transport.NextFrame:
                    return "}";
                case Transport.PrevFrame:
                    return "{";
            }
            return null;
        }

        #endregion

        #region IFrontPanelDisplay Members

        /// <summary>
        /// Initializes display.
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// The session with this id becomes the home session through homeId. Its line one is the
        /// Display value of the definition named after the enum value. When that lookup yields null
        /// or an empty display, it uses the "Home" definition, and if neither gives text, an empty
        /// string.
        /// </summary>
        public void GlobalSession(GlobalSessionState currentGlobalSession, bool mute, int volume, bool ejecting, bool guideLoaded, bool error, string id)
        {
            string st = String.Empty;
            // Enum.GetName gives null for a value that has no name in GlobalSessionState.
            string gsName = Enum.GetName(typeof(GlobalSessionState), currentGlobalSession);

            SessionPriority s = newSession("Home", id);
            homeId = id;

            SessionDefinition sDisp;
            sDisp = sessionNames[gsName];
            if (sDisp != null)
            {
                st = sDisp.DisplayValue;
            }

            //If the StateName doesn't exist, just ignore and use default
            if (st == String.Empty)
            {
                sDisp = sessionNames["Home"];
                if (sDisp != null)
                {
                    st = sDisp.DisplayValue;
                }
            }

            // Line two is cleared, so GetDisplayText takes it from a session further down the list
            // or from the clock.
            s.SetState(st, String.Empty);
        }

        public void TVSession(Transport currentTransport, int channelNumber, string tvShowName, DateTime tvShowTime,
            DateTime elapsedTime, string parentalAdvisoryRating, bool recording, string id)
        {
            SessionPriority s = newSession("TV", id);
            string lineOne = String.Empty;

            // A channel number of 0 is left out: "News" instead of "News Ch:7".
            if (channelNumber != 0)
            {
                lineOne = String.Format("{0} Ch:{1}", tvShowName, channelNumber);
            }
            else
            {
                lineOne = String.Format("{0}", tvShowName);
            }
            string lineTwo = String.Empty;

            // Near the show's end only the elapsed time is shown. For example, elapsed 0:59:57
            // plus 5 s reaches 1:00:02, which is past a 1:00:00 show time, so the "/total" part is
            // dropped.
            if (elapsedTime.AddSeconds(5.0) >= tvShowTime)
            {
                lineTwo = String.Format("{0} {1}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime));
            }
            else
            {
                lineTwo = String.Format("{0} {1}/{2}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime), Utilities.ToDateTimeString(tvShowTime));
            }

            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void OtherSession(string sessionName, string lineOne, string lineTwo, string id)
        {
            SessionPriority s = newSession(sessionName, id);
            s.SetState(lineOne, lineTwo);
        }

        public void RecordingSession(string channelNumber, string tvShowName, string id)
        {
            SessionPriority s = newSession("Recording", id);
            string lineOne = String.Empty;

            if (!string.IsNullOrEmpty(channelNumber))
            {
                // The channel goes first here, e.g. "Ch:7 News". Line two is empty, so a lower
                // session or the clock fills it, and the clock then gets the "@ " marker.
                lineOne = String.Format("Ch:{1} {0}", tvShowName, channelNumber);
            }
            else
            {
                lineOne = String.Format("{0}", tvShowName);
            }

            s.SetState(lineOne, String.Empty);
        }

        public void RecordedTVSession(Transport currentTransport, string recordedShowName, DateTime recordedShowTime,
            DateTime elapsedTime, string parentalAdvisoryRating, string id)
        {
            SessionPriority s = newSession("RecordedShows", id);
            string lineOne = recordedShowName;
            string lineTwo = String.Empty;

            // Same five-second rule as TVSession, checked against the recording's length.
            if (elapsedTime.AddSeconds(5.0) >= recordedShowTime)
            {
                lineTwo = String.Format("{0} {1}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime));
            }
            else
            {
                lineTwo = String.Format("{0} {1}/{2}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime), Utilities.ToDateTimeString(recordedShowTime));
            }

            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void MusicSession(Transport currentTransport, int trackNumber, int totalTracks, DateTime trackDuration,
            DateTime elapsedTime, string artistName, string albumName, string trackName, bool shuffle, bool repeat,
            bool visualization, string id)
        {
            SessionPriority s = newSession("Music", id);
            string lineOne = String.Format("{0} - {1}", trackName, artistName);
            // With empty track and artist names the format yields " - ". Clearing it lets
            // GetDisplayText take line one from the next session instead.
            if (lineOne == " - ")
            {
                lineOne = String.Empty;
            }
            string lineTwo = String.Format("{0} {1}/{2}", DrawTransportState(currentTransport),
                Utilities.ToDateTimeString(elapsedTime), Utilities.ToDateTimeString(trackDuration));
            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void CDSession(Transport currentTransport, int trackNumber, int totalTracks, DateTime trackDuration,
            DateTime elapsedTime, string artistName, string albumName, string trackName, bool shuffle, bool repeat,
            bool visualization, string id)
        {
            SessionPriority s = newSession("CD", id);
            string lineOne = String.Format("{0} - {1}", trackName, artistName);
            // Same rule as MusicSession: empty names clear line one.
            if (lineOne == " - ")
            {
                lineOne = String.Empty;
            }
            string lineTwo = String.Format("{0} {1}/{2}",
                DrawTransportState(currentTransport),
                Utilities.ToDateTimeString(elapsedTime),
                Utilities.ToDateTimeString(trackDuration));
            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void VideoSession(Transport currentTransport, string videoName, DateTime videoDuration,
            DateTime elapsedTime, string id)
        {
            SessionPriority s = newSession("Videos", id);
            string lineOne = videoName;
            string lineTwo = String.Format("{0} {1}/{2}", DrawTransportState(currentTransport),
                Utilities.ToDateTimeString(elapsedTime), Utilities.ToDateTimeString(videoDuration));
            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void DvdSession(Transport currentTransport, int chapterNumber, int totalChapters, DateTime dvdTime,
            DateTime trackDuration, DateTime elapsedTime, int titleNumber, string dvdName, string trackName, string id)
        {
            SessionPriority s = newSession("DVD", id);
            string lineOne = String.Empty;

            // Line one is "3: Chapter (Disc)" when a track name exists, the disc name alone when
            // either chapter count is negative, and otherwise "3: Disc".
            if (trackName != String.Empty)
            {
                lineOne = String.Format("{0}: {1} ({2})", chapterNumber, trackName, dvdName);
            }
            else if (chapterNumber < 0 || totalChapters < 0)
            {
                lineOne = dvdName;
            }
            else
            {
                lineOne = String.Format("{0}: {1}", chapterNumber, dvdName);
            }
            string lineTwo = String.Empty;

            // The total disc time is shown only while the elapsed time is below it; after that,
            // only the elapsed time.
            if (elapsedTime < dvdTime)
            {
                lineTwo = String.Format("{0} {1}/{2}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime), Utilities.ToDateTimeString(dvdTime));
            }
            else
            {
                lineTwo = String.Format("{0} {1}", DrawTransportState(currentTransport),
                    Utilities.ToDateTimeString(elapsedTime));
            }
            s.SetState(lineOne, lineTwo, currentTransport);
        }

        public void PicturesSession(Transport currentTransport, DateTime transitionTime, string currentPicture, string id)
        {
            SessionPriority s = newSession("Photo", id);
            string lineOne = String.Format("{0}", currentPicture);
            string lineTwo = String.Format("{0} Seconds", transitionTime.Second.ToString());
            // Only the picture name is displayed; line two is set empty.
            s.SetState(lineOne, String.Empty, currentTransport);
        }

        public void RadioSession(Transport currentTransport, string radioFrequency, string id)
        {
            SessionPriority s = newSession("Radio", id);
            // The frequency text goes on line one, and line two is left empty for lower sessions
            // or the clock.
            s.SetState(radioFrequency, String.Empty, currentTransport);
        }

        public void PhoneSession(string callingPartyName, int callingPartyNumber, string id)
        {
            SessionPriority s = newSession("PhoneCall", id);
            // The number is shown as plain decimal text; an int keeps no leading zeros.
            s.SetState(callingPartyName, callingPartyNumber.ToString());
        }

        public void DiscWriterSession(DiscFormat format, int progressTime, int progressPct, string id)
        {
            SessionPriority s = newSession("DiscWriter", id);
            string lineOne = String.Empty;
            string lineTwo = String.Empty;

            // Each format family gets a short label, e.g. "Writing DVD" over "Progress: 42%". A
            // value not listed leaves the label empty, giving "Writing ".
            switch (format)
            {
                case DiscFormat.AudioCD:
                case DiscFormat.DataCD:
                case DiscFormat.VideoCD:
                    lineOne = "CD";
                    break;
                case DiscFormat.DataDVD:
                case DiscFormat.VideoDVD:
                    lineOne = "DVD";
                    break;
                case DiscFormat.HighMat:
                    lineOne = "HighMat";
                    break;
                case DiscFormat.SlideshowDVD:
                case DiscFormat.SlideshowVCD:
                    lineOne = "Slideshow";
                    break;
                case DiscFormat.Unknown:
                    lineOne = "Disc";
                    break;
            }
            s.SetState(String.Format("Writing {0}", lineOne), String.Format("Progress: {0}%", progressPct));
        }

        public void DebugString(string lineOne, string lineTwo)
        {
        }

        public void CloseSession(String id)
        {
            // The display stops showing the session once it is removed; a "Recording" session also
            // lowers the recording count.
            RemoveSession(id);
        }

        public void RecordingIncrement()
        {
            try
            {
                // Exceptions are logged with their message only and are not rethrown, so callers
                // never see a counter failure.
                RecordingCounter.Increment();
            }
            catch (Exception e)
            {
                FileLogger.Log(FileLoggerLevel.Error, "RecordingIncrement Error: {0}", e.Message);
            }
        }

        public void RecordingDecrement()
        {
            try
            {
                // Same handling as RecordingIncrement: failures are logged and swallowed.
                RecordingCounter.Decrement();
            }
            catch (Exception e)
            {
                FileLogger.Log(FileLoggerLevel.Error, "RecordingDecrement Error: {0}", e.Message);
            }
        }
        #endregion
    }
}
