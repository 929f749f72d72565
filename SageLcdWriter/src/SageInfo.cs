/*
 * Runs a single-instance form and, through SageInfo, mirrors a watched process's playback and
 * recording state to an LCD writer client. Run starts three sources: a process watcher whose
 * Started and Terminated events switch a TCP poll timer on and off, a web-server poll timer that
 * tracks current recordings, and optionally a background thread that holds away mode while any
 * recording is tracked. The TCP poll parses now_playing_ lines into one tracker per media type in
 * sessTracker and publishes each tracker. The web poll keeps recTracker keyed by epgId. NextId
 * gives each tracker a distinct id across threads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LcdWriter;

using LcdWriter.SDK;
using LcdWriter.Shared;
using Win32Process;

namespace SageLcdWriter
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // The SingleInstance object stays alive for the whole message loop and is disposed
                // only after the main form closes.
                using (SingleInstance instance = new SingleInstance())
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new SageInfoForm());
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        internal static void ShowError(Exception ex)
        {
            MessageBox.Show(string.Format("Error: {0}", ex.Message));
        }
    }

    public class SageInfo : IDisposable
    {
        /// <summary>
        /// Raised from the away-mode thread, so handlers run on that background thread and not on
        /// the UI thread.
        /// </summary>
        public EventHandler<RecordingEventArg> SystemRecording;

        /// <summary>
        /// Only created when PublishStatus is set; the web poll checks it for null before use.
        /// </summary>
        LcdWriterClient Client;
        System.Threading.Timer pollTimer;
        ProcessInfo sageWatcher;
        int _sessCount;

        /// <summary>
        /// Settings are read from this one instance for the object's lifetime.
        /// </summary>
        SageWriterSettings ss = new SageWriterSettings();

        /// <summary>
        /// Holds at most one tracker per SessionState: the None entry is the global session, and
        /// the others are media types reported by the TCP poll.
        /// </summary>
        SafeDictionary<SessionState, SessionStatusTracker> sessTracker = new SafeDictionary<SessionState, SessionStatusTracker>();
        /// <summary>
        /// Keyed by the epgId of each airing currently being recorded. AwayModeSpin reads only its
        /// count.
        /// </summary>
        SafeDictionary<string, SessionStatusTracker> recTracker = new SafeDictionary<string, SessionStatusTracker>();
        System.Threading.Timer wsPollTimer;

        #region Private Properties
        /// <summary>
        /// Interlocked keeps ids distinct when both timer callbacks create trackers at once; the
        /// first id handed out is 1.
        /// </summary>
        private int NextId
        {
            get
            {
                return Interlocked.Increment(ref _sessCount);
            }
        }
        #endregion

        #region Public Methods
        public void Run()
        {

            using (Process myProc = Process.GetCurrentProcess())
            {
                try
                {
                    // Values are in bytes.
                    myProc.MinWorkingSet = (IntPtr)500000;
                    myProc.MaxWorkingSet = (IntPtr)800000;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // the working set is only a hint; Mono cannot set it
                }
            }
            try
            {
                if (ss.PublishStatus)
                {
                    Client = new LcdWriterClient();
                }

                // Created disabled (both periods Infinite); SageStarted or the check below starts
                // it.
                pollTimer = new System.Threading.Timer(PollSage, null, Timeout.Infinite, Timeout.Infinite);

                Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ss.WatchedExe));
                // The process is already running, so its Started event may not fire. This branch
                // sets up the global session and starts polling 100 ms later, then every
                // PollInterval ms.
                if (processes.Length > 0)
                {
                    AddGlobalSession();
                    if (ss.PollClient)
                    {
                        pollTimer.Change(100, ss.PollInterval);
                    }
                    foreach (Process p in processes)
                    {
                        // The Process objects are only needed for the count, so they are released
                        // at once.
                        p.Dispose();
                    }
                }

                sageWatcher = new ProcessInfo(ss.WatchedExe);
                sageWatcher.Started += new ProcessInfo.StartedEventHandler(SageStarted);
                sageWatcher.Terminated += new ProcessInfo.TerminatedEventHandler(SageTerminated);
                // Runs whether or not the watched process is up: first call after 1000 ms, then
                // every WebserverPollInterval ms.
                wsPollTimer = new System.Threading.Timer(PollSageWs, null, 1000, ss.WebserverPollInterval);
                if (ss.AwayModeWhenRecording)
                {
                    awayThread = new System.Threading.Thread(AwayModeSpin);
                    // Background, so this endless loop does not keep the application alive after
                    // the form closes.
                    awayThread.IsBackground = true;
                    awayThread.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error starting: {0}", ex.Message));
            }
        }

        Thread awayThread;
        bool _sageRunning = false;
        bool _shutDownPrevented = false;

        /// <summary>
        /// Checks every 5 seconds. The local flag tracks the away-mode request and the field tracks
        /// which event was last raised, so each is sent only on a change. Example: recTracker goes
        /// from 0 to 2 entries, giving one RecordingStart; it then drops back to 0, giving one
        /// RecordingEnd.
        /// </summary>
        void AwayModeSpin()
        {
            bool prevented = false;

            do
            {
                Thread.Sleep(5000);
                if (recTracker.Count > 0)
                {
                    //start prevention ability
                    if (!prevented)
                    {
                        BaseSettings.SetAwayModeRequred(); //prevents system shut down
                        prevented = true;
                    }
                    if (!_shutDownPrevented)
                    {
                        // Copying the delegate first means an unsubscribe between the null check
                        // and the call cannot leave a null to invoke.
                        EventHandler<RecordingEventArg> handler = SystemRecording;
                        if (handler != null) handler(this, new RecordingEventArg(RecordingState.RecordingStart));
                        _shutDownPrevented = true;
                    }
                }
                else if (recTracker.Count == 0)
                {
                    //remove prevention ability 
                    if (prevented)
                    {
                        BaseSettings.ClearSystemRequred(); //allows system shut down again
                        prevented = false;
                    }
                    if (_shutDownPrevented)
                    {
                        EventHandler<RecordingEventArg> handler = SystemRecording;
                        if (handler != null) handler(this, new RecordingEventArg(RecordingState.RecordingEnd));
                        _shutDownPrevented = false;
                    }
                }
            }
            while (true);
        }
        #endregion

        #region Private Methods

        protected void Dispose(bool disposing)
        {
            // The disposed flag turns repeat calls into no-ops.
            if (disposing && !this.disposed)
            {
                if (sageWatcher != null)
                {
                    sageWatcher.Dispose();
                }
                if (pollTimer != null)
                    pollTimer.Dispose();
                if (wsPollTimer != null)
                    wsPollTimer.Dispose();
                if (Client != null)
                    Client.Dispose();
                disposed = true;
            }
        }

        #endregion
        #region Event Handlers
        object _wsLock = new object();

        private void PollSageWs(object notUsed)
        {

            // If the previous web poll still holds the lock after one second, this tick is skipped
            // rather than run alongside it.
            if (Monitor.TryEnter(_wsLock, 1000))
            {
                try
                {

                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs or entities named in the response are not
                    // fetched.
                    xmlDoc.XmlResolver = null;

                    using (DtbWebClient wClient = new DtbWebClient(ss.Username, ss.Password))
                    {
                        byte[] response = wClient.DownloadData(string.Format("{0}/sage/Home?xml=currrecording", ss.Webserver));

                        // An empty response leaves the document without children, so the block
                        // below is skipped and the tracked recordings stay as they were. A failed
                        // download lands in the catch and has the same result.
                        if (response.Length > 0)
                        {
                            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(response))
                            {
                                xmlDoc.Load(ms);
                            }
                        }
                    }


                    if (xmlDoc != null && xmlDoc.HasChildNodes)
                    {
                        XmlNodeList channelNodes = xmlDoc.SelectNodes("/sageShowInfo/showList/show/airing");

                        List<string> activeIds = new List<string>();

                        if (channelNodes != null)
                        {
                            foreach (XmlNode node in channelNodes)
                            {
                                string chanId = string.Empty;
                                // Scans the airing's attributes for channelId; chanId stays empty
                                // when there is none.
                                for (int i = 0; i < node.Attributes.Count; i++)
                                {
                                    switch (node.Attributes[i].Name)
                                    {
                                        case "channelId":
                                            chanId = node.Attributes[i].Value;
                                            break;
                                        default: break;
                                    }
                                }

                                XmlNode show = node.ParentNode;

                                string epgId = show.Attributes["epgId"].Value;
                                activeIds.Add(epgId);
                                // Only unseen epgIds create a tracker, so each recording is
                                // announced to FPWriter once, with one RecordingSession and one
                                // RecordingIncrement.
                                if (!recTracker.ContainsKey(epgId))
                                {
                                    //add new Tracker
                                    SessionStatusTracker tracker = new SessionStatusTracker(NextId, SessionState.Recording);
                                    XmlNode title = show["title"];
                                    if (title != null)
                                        tracker.MediaName = title.InnerText;

                                    XmlNode episode = show["episode"];
                                    if (episode != null)
                                        tracker.SubtitleName = episode.InnerText;

                                    // Looks up the channel number by id in the same document. For
                                    // example, chanId 1234 selects
                                    // channel[@channelId=1234]/channelNumber; with no match,
                                    // ChannelName is left unset.
                                    if (chanId != string.Empty)
                                    {
                                        //find chanNo
                                        XmlNode chanNumNode = xmlDoc.SelectSingleNode(string.Format("/sageShowInfo/channelList/channel[@channelId={0}]/channelNumber", chanId));
                                        if (chanNumNode != null)
                                            tracker.ChannelName = chanNumNode.InnerText;
                                    }

                                    recTracker.Add(epgId, tracker);
                                    if (Client != null && Client.FPWriter != null)
                                    {
                                        Client.FPWriter.RecordingSession(tracker.ChannelName, tracker.MediaName, tracker.Id);
                                        Client.FPWriter.RecordingIncrement();
                                    }
                                }
                            }

                            // Ids are collected first and removed in a second pass, so recTracker
                            // is not changed while its keys are being enumerated.
                            var del = new List<string>();
                            //lets see if any of the recordings have stopped
                            foreach (string epgId in recTracker.Keys)
                            {
                                if (!activeIds.Contains(epgId))
                                {
                                    del.Add(epgId);
                                }
                            }
                            foreach (string epgId in del)
                            {
                                // The id is read before Remove so the FPWriter session can still
                                // be closed after the entry is gone.
                                string sessId = recTracker[epgId].Id;
                                recTracker.Remove(epgId);
                                if (Client != null && Client.FPWriter != null)
                                {
                                    Client.FPWriter.CloseSession(sessId);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.Log(FileLoggerLevel.Error, "Error polling SageWebserver:{0}", ex.Message);
                }
                finally
                {
                    Monitor.Exit(_wsLock);
                }
            }
        }

        object _pollLock = new object();

        private void PollSage(object notUsed)
        {
            StringBuilder sSageStat = new StringBuilder();

            // A poll that cannot get the lock within one second is dropped, so slow reads never
            // stack up.
            if (Monitor.TryEnter(_pollLock, 1000))
            {
                try
                {
                    //grab the data from Sage
                    using (TcpClient tcpClient = new TcpClient())
                    {
                        tcpClient.ReceiveTimeout = ss.timeout;
                        tcpClient.Connect(ss.ipAddress, ss.Port);
                        using (NetworkStream nwStream = tcpClient.GetStream())
                        {
                            // let the data load
                            Thread.Sleep(tcpClient.ReceiveTimeout);

                            byte[] buffer = new byte[tcpClient.ReceiveBufferSize];

                            while (nwStream.CanRead && nwStream.DataAvailable)
                            {
                                int read = nwStream.Read(buffer, 0, tcpClient.ReceiveBufferSize);
                                // Bytes are decoded as ASCII and appended, so a status split
                                // across reads is joined back together.
                                sSageStat.Append(Encoding.ASCII.GetString(buffer, 0, read));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.Log(FileLoggerLevel.Error, ex.Message);
                }

                try
                {
                    // A failed connect leaves the text empty. That yields an empty dictionary, so
                    // nothing is updated or published for this tick.
                    Dictionary<string, string> dCurrentState = ParseStateString(sSageStat.ToString());

                    if (dCurrentState.Count > 0)
                    {
                        if (ss.KeepDisplayActive)
                            BaseSettings.ResetDisplayTimer();

                        TranslateSageStateToMCState(dCurrentState);

                        if (ss.PublishStatus)
                        {
                            // Each tracker, including the global None entry, is republished on
                            // every successful poll, with the FPWriter call matching its state.
                            foreach (SessionStatusTracker tracker in sessTracker.Values)
                            {
                                switch (tracker.State)
                                {
                                    case LcdWriter.SDK.SessionState.PVR:
                                        //Recorded TV Playing
                                        Client.FPWriter.RecordedTVSession(tracker.CurrentTransport, tracker.MediaName, tracker.MediaDuration, tracker.MediaTime, string.Empty, tracker.Id);
                                        break;
                                    case LcdWriter.SDK.SessionState.StreamingContentAudio:
                                        //musicSession
                                        Client.FPWriter.MusicSession(tracker.CurrentTransport, 0, 0, tracker.MediaDuration, tracker.MediaTime, tracker.ArtistName, tracker.MediaName, tracker.SubtitleName, false, false, false, tracker.Id);
                                        break;
                                    case LcdWriter.SDK.SessionState.StreamingContentVideo:
                                        //Video Playing
                                        Client.FPWriter.VideoSession(tracker.CurrentTransport, tracker.MediaName, tracker.MediaDuration, tracker.MediaTime, tracker.Id);
                                        break;
                                    case LcdWriter.SDK.SessionState.DVD:
                                        //dvdSession
                                        if (string.IsNullOrEmpty(tracker.SubtitleName))
                                            tracker.SubtitleName = "DVD";

                                        Client.FPWriter.DvdSession(tracker.CurrentTransport, -1, -1, tracker.MediaTime, tracker.MediaDuration, tracker.MediaTime, 0, tracker.SubtitleName, string.Empty, tracker.Id);
                                        break;
                                    case LcdWriter.SDK.SessionState.Photos:
                                        //PicturesSession
                                        Client.FPWriter.PicturesSession(tracker.CurrentTransport, tracker.MediaTime, tracker.MediaName, tracker.Id);
                                        break;
                                    case SessionState.None:
                                        //GlobalSession
                                        Client.FPWriter.GlobalSession(GlobalSessionState.Home, false, 0, false, false, false, tracker.Id);
                                        break;
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    FileLogger.Log(FileLoggerLevel.Error, ex.Message);
                }
                finally
                {
                    Monitor.Exit(_pollLock);
                }
            }
        }

        #endregion
        #region Helper Methods

        /// <summary>
        /// Splits the raw status on newlines and keeps lines that match now_playing_ keys,
        /// optionally prefixed with SAGETV_PROCESS_LOCAL_UI_. A later line with the same key
        /// overwrites an earlier one. Example: "SAGETV_PROCESS_LOCAL_UI_now_playing_state:
        /// paused\r" gives key now_playing_state and value paused.
        /// </summary>
        private Dictionary<string, string> ParseStateString(string sCurrentState)
        {
            Dictionary<string, string> dCurrentState = new Dictionary<string, string>();

            string[] lines = sCurrentState.Split('\n');
            // Blanks the text after the last newline. It is empty when the data ends in a newline;
            // otherwise it is a partial line and is dropped.
            lines[lines.GetUpperBound(0)] = string.Empty;

            try
            {
                foreach (string sState in lines)
                {
                    if (!string.IsNullOrEmpty(sState) && sState.IndexOf(":") > -1 && sState != "\r")
                    {
                        Match match = Regex.Match(sState.Trim(), @"^(?:SAGETV_PROCESS_LOCAL_UI_)?(?<key>now_playing_\w+):\s?(?<value>.*)", RegexOptions.Compiled);
                        if (match.Success)
                        {
                            string key = match.Groups["key"].Value.Trim();
                            string value = match.Groups["value"].Value.Trim();

                            // A key over 64 characters is cut to its first 63.
                            if (key.Length > 64)
                                key = key.Substring(0, 63); //key cannot be more that 64 chars

                            dCurrentState[key] = value;
                        }
                    }
                }
            }
            catch { }
            return dCurrentState;
        }

        /// <summary>
        /// Reads the text as a count of milliseconds, converts it to ticks and adds a fixed tick
        /// offset. Example: "1500" adds 15,000,000 ticks. Empty or non-numeric text gives
        /// DateTime.MinValue, so a missing start and end give a zero duration.
        /// </summary>
        private DateTime ConvertSageTime(string sTime)
        {
            if (!string.IsNullOrEmpty(sTime))
            {
                try
                {
                    Int64 tick = Convert.ToInt64(sTime);
                    return new DateTime(621355968000000000 + tick * TimeSpan.TicksPerMillisecond);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
            else
                return DateTime.MinValue;
        }

        /// <summary>
        /// Maps the parsed now_playing_ values onto the tracker for the reported media type, then
        /// drops trackers for other media types. Any type other than tv, music, dvd or video,
        /// including nothing, leaves playerType Unknown, so no tracker is updated.
        /// </summary>
        private void TranslateSageStateToMCState(Dictionary<string, string> aCurrentState)
        {
            SessionStatusTracker tracker = null;
            SessionState playerType = SessionState.Unknown;
            string sType = string.Empty;
            string sShow = string.Empty;
            string sEpisode = string.Empty;
            string sArtist = string.Empty;
            string sChan = string.Empty;
            string sPos = string.Empty;
            string sStart = string.Empty;
            string sEnd = string.Empty;
            string sState = string.Empty;

            //first determine Sage-TV's media type
            if (aCurrentState.ContainsKey("now_playing_type"))
                sType = aCurrentState["now_playing_type"];
            if (aCurrentState.ContainsKey("now_playing_show"))
                sShow = aCurrentState["now_playing_show"];
            if (aCurrentState.ContainsKey("now_playing_episode"))
                sEpisode = aCurrentState["now_playing_episode"];
            if (aCurrentState.ContainsKey("now_playing_artist"))//music only
                sArtist = aCurrentState["now_playing_artist"];
            if (aCurrentState.ContainsKey("now_playing_channel"))
                sChan = aCurrentState["now_playing_channel"];
            if (aCurrentState.ContainsKey("now_playing_currpos"))
                sPos = aCurrentState["now_playing_currpos"];
            if (aCurrentState.ContainsKey("now_playing_starttime"))
                sStart = aCurrentState["now_playing_starttime"];
            if (aCurrentState.ContainsKey("now_playing_endtime"))
                sEnd = aCurrentState["now_playing_endtime"];
            if (aCurrentState.ContainsKey("now_playing_state"))
                sState = aCurrentState["now_playing_state"];

            switch (sType)
            {
                case "nothing":
                    break;
                case "tv":
                    playerType = SessionState.PVR;
                    break;
                case "music":
                    playerType = SessionState.StreamingContentAudio;
                    break;
                case "dvd":
                    playerType = SessionState.DVD;
                    break;
                case "video":
                    playerType = SessionState.StreamingContentVideo;
                    break;
            }

            if (playerType != SessionState.Unknown)
            {
                // The tracker for a media type is reused across polls, so its Id and the FPWriter
                // session keyed by it stay stable while that type keeps playing.
                if (sessTracker.ContainsKey(playerType))
                {
                    tracker = sessTracker[playerType];
                }
                else
                {
                    tracker = new SessionStatusTracker(NextId, playerType);
                    sessTracker.Add(playerType, tracker);
                }

                DateTime xEnd = ConvertSageTime(sEnd);
                DateTime xStart = ConvertSageTime(sStart);
                // Example: start 1000000, end 4600000 and position 1900000 give a duration of 3600
                // seconds and a position of 900 seconds.
                TimeSpan Duration = xEnd - xStart;

                DateTime xPos = ConvertSageTime(sPos);
                TimeSpan CurrentPos = xPos - xStart;

                tracker.MediaName = sShow;
                tracker.SubtitleName = sEpisode;
                tracker.ArtistName = sArtist;
                tracker.ChannelName = sChan;
                tracker.MediaDuration = Utilities.ToDateTime(Duration.TotalSeconds);
                tracker.MediaTime = Utilities.ToDateTime(CurrentPos.TotalSeconds);
                // Any other state text leaves the previous transport value unchanged.
                switch (sState)
                {
                    case "play":
                        tracker.CurrentTransport = Transport.Play;
                        break;
                    case "paused":
                        tracker.CurrentTransport = Transport.Pause;
                        break;
                    case "stopped":
                        tracker.CurrentTransport = Transport.Stop;
                        break;
                }
            }

            //remove stale ones
            if (sessTracker.Count > 1)
            {
                List<SessionState> aDel = new List<SessionState>();
                foreach (SessionState playType in sessTracker.Keys)
                {
                    if (playType != playerType && playType != SessionState.None)
                    {
                        aDel.Add(playType);
                        if (ss.PublishStatus)
                            Client.FPWriter.CloseSession(sessTracker[playType].Id);
                    }
                }
                foreach (SessionState key in aDel)
                    sessTracker.Remove(key);
            }
        }

        /// <summary>
        /// Adds the global None tracker once; later calls leave the existing one and its id in
        /// place.
        /// </summary>
        private void AddGlobalSession()
        {
            if (!sessTracker.ContainsKey(SessionState.None))
            {
                sessTracker.Add(SessionState.None, new SessionStatusTracker(NextId, SessionState.None));
            }
        }
        #endregion
        #region Event Handlers
        object _objLock = new object();

        /// <summary>
        /// Serialised with SageTerminated through _objLock. The _sageRunning flag makes repeated
        /// Started events no-ops. Run's already-running path leaves that flag false, so the first
        /// Started event still enters this block.
        /// </summary>
        private void SageStarted(object sender, EventArgs e)
        {
            lock (_objLock)
            {
                if (!_sageRunning)
                {
                    if (!sessTracker.ContainsKey(SessionState.None))
                    {
                        AddGlobalSession();
                    }
                    if (ss.DisableAreo)
                        BaseSettings.EnableAero(AeroMode.DISABLECOMPOSITION);
                    if (ss.PollClient)
                    {
                        // First poll comes one PollInterval after start, then every PollInterval
                        // ms.
                        pollTimer.Change(ss.PollInterval, ss.PollInterval);
                    }
                    _sageRunning = true;
                }
                
            }
        }

        private void SageTerminated(object sender, EventArgs e)
        {
            lock (_objLock)
            {
                // Stops polling before trackers are cleared. A poll already in progress can still
                // finish.
                pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _sageRunning = false;
                if (ss.DisableAreo)
                    BaseSettings.EnableAero(AeroMode.ENABLECOMPOSITION);
                // Close failures are swallowed so the Clear below always runs, which empties the
                // table including the global entry. recTracker is left untouched and the web poll
                // continues.
                try
                {
                    if (ss.PublishStatus)
                        foreach (SessionStatusTracker tracker in sessTracker.Values)
                        {
                            Client.FPWriter.CloseSession(tracker.Id);
                        }
                }
                catch
                { }
                sessTracker.Clear();
            }
        }

        #endregion
        #region Windows Imports
        private IntPtr _windowHandle = IntPtr.Zero;
        #endregion
        #region IDisposable Members

        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Carries the RecordingState that AwayModeSpin reports through SystemRecording; the value is
    /// set only by the constructor.
    /// </summary>
    public class RecordingEventArg : EventArgs
    {
        public RecordingState CurrentState { get; private set; }
        public RecordingEventArg(RecordingState state)
        { this.CurrentState = state; }
    }


}
