/*
 * Holds the last known media status for one host session and turns each batch of status tags into
 * a front-panel update. MediaStatusChange applies the tags in array order through the property
 * setters, then calls SetMediaState once, which picks one FPWriter call from the global-session
 * flag or the current SessionState. Two setters have side effects: MediaName also fills tvShow or
 * albumName depending on the current session, and switching to PVR copies missing details from the
 * last closed PVR session kept in SessionAggregator.RemovedSessions. The static SessionAggregator
 * fields Client, GlobalSessionId and RemovedSessions are shared with every other session.
 */
using System;
using LcdWriter.SDK;
using LcdWriter.Shared;

namespace LcdWriter
{
    /// <summary>
    /// Fields start at their defaults and fill in only as tags arrive, so a front-panel call can
    /// carry default values for anything not yet reported.
    /// </summary>
    public class MceSession : Session
    {

        #region Variables
		/// <summary>
		/// Last transport tag seen; it stays until another transport tag replaces it.
		/// </summary>
		private Transport currentTransport;
        /// <summary>
        /// Raw media name as last reported; tvShow and albumName are copies made from it by the
        /// MediaName setter.
        /// </summary>
        private string mediaName = "";
        /// <summary>
        /// DateTime.MinValue, the default, counts as unknown; LoadFromRemovedSession tests for it
        /// before copying a value from a closed PVR session.
        /// </summary>
        private DateTime mediaTime;
        private string artistName = "";
        private int titleNumber;
        private string trackName = "";
        private DateTime trackTime;
        private DateTime trackDuration;
        /// <summary>
        /// Clear does not reset these; a new TrackNumber tag only replaces trackNumber.
        /// </summary>
        private int trackNumber, totalTracks;
        private string callingPartyName;
        private int callingPartyNumber;
        private bool shuffle;
        private bool repeat;
        private bool visualization;
        private DateTime transitionTime;
        private string parentalAdvisoryRating;
        private string radioFrequency;
        private string currentPicture;
        /// <summary>
        /// Also gates the recording counter: only a Recording tag that arrives while this is false
        /// increments it.
        /// </summary>
        private bool recording = false; // by default, we're not recording
		/// <summary>
		/// Filled by the MediaName setter, and tvShow also by LoadFromRemovedSession; TV and PVR
		/// output reads tvShow, CD output reads albumName.
		/// </summary>
		private string tvShow, albumName;
		/// <summary>
		/// Set by casting an integer tag value to the enum; the cast keeps values that match no
		/// defined member.
		/// </summary>
		private DiscFormat format;
		private int progressTime;
		private int progressPct;
		private bool mute;
		private int volume;
		private bool guideLoaded;
		private bool ejecting;
        #endregion

		#region Disc Inserted

		public DiscFormat Format
		{
			get { return format; }
			set { format = value; }
		}

		public int ProgressTime
		{
			get { return progressTime; }
			set { progressTime = value; }
		}

		public int ProgressPct
		{
			get { return progressPct; }
			set { progressPct = value; }
		}
        #endregion

        #region Transport/Media Status
        public Transport CurrentTransport
		{
			get { return currentTransport; }
			set { currentTransport = value; }
		}

        public string MediaName
        {
            get { return mediaName; }
            set 
			{ 
				mediaName = value;
				// The split depends on the session state at the moment of assignment, so tag order
				// in one batch matters: [TVTuner, MediaName "X"] puts "X" in tvShow, while
				// [MediaName "X", TVTuner] after a CD session puts it in albumName and leaves
				// tvShow unchanged.
				if (CurrentSession == SessionState.TVTuner ||
					CurrentSession == SessionState.PVR)
					tvShow = value;
				else
					albumName = value; 
			}
        }

        public DateTime MediaTime
        {
            get { return mediaTime; }
            set { mediaTime = value; }
        }

        public string ArtistName
        {
            get { return artistName; }
            set { artistName = value; }
        }

        public int TitleNumber
        {
            get { return titleNumber; }
            set { titleNumber = value; }
        }

        public string TrackName
        {
            get { return trackName; }
            set { trackName = value; }
        }

        public DateTime TrackTime
        {
            get { return trackTime; }
            set { trackTime = value; }
        }

        public DateTime TrackDuration
        {
            get { return trackDuration; }
            set { trackDuration = value; }
        }

        public int TrackNumber
        {
            get { return trackNumber; }
            set { trackNumber = value; }
        }

        public int TotalTracks
        {
            get { return totalTracks; }
            set { totalTracks = value; }
        }

        public string CallingPartyName
        {
            get { return callingPartyName; }
            set { callingPartyName = value; }
        }

        public int CallingPartyNumber
        {
            get { return callingPartyNumber; }
            set { callingPartyNumber = value; }
        }

        public bool Shuffle
        {
            get { return shuffle; }
            set { shuffle = value; }
        }

        public bool Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }

        public bool Visualization
        {
            get { return visualization; }
            set { visualization = value; }
        }

        public DateTime TransitionTime
        {
            get { return transitionTime; }
            set { transitionTime = value; }
        }

        public string ParentalAdvisoryRating
        {
            get { return parentalAdvisoryRating; }
            set { parentalAdvisoryRating = value; }
        }

        public string RadioFrequency
        {
            get { return radioFrequency; }
            set { radioFrequency = value; }
        }

        public string CurrentPicture
        {
            get { return currentPicture; }
            set { currentPicture = value; }
        }

		public bool Recording
		{
			get { return recording; }
			set { recording = value; }
		}

		/// <summary>
		/// Any value other than Unknown makes IsGlobalSession true, which routes SetMediaState to
		/// the global-session call; no tag handled in this class sets it back to Unknown.
		/// </summary>
		public GlobalSessionState CurrentGlobalSession
		{
			get { return currentGlobalSession; }
			set { currentGlobalSession = value; }
		}

		public bool Mute
		{
			get { return mute; }
			set { mute = value; }
		}

		public int Volume
		{
			get { return volume; }
			set { volume = value; }
		}

		public bool GuideLoaded
		{
			get { return guideLoaded; }
			set { guideLoaded = value; }
		}

		public bool Ejecting
		{
			get { return ejecting; }
			set { ejecting = value; }
		}

		public SessionState CurrentSession
		{
			get { return currentSession; }
			set 
			{ 
				currentSession = value;
				// Runs on every assignment of PVR, repeats included, but LoadFromRemovedSession
				// only fills fields that are still empty, so a repeat keeps what is already set.
				if (currentSession == SessionState.PVR)
					LoadFromRemovedSession();
			}
		}

		/// <summary>
		/// Copies mediaTime, parentalAdvisoryRating and tvShow from the session stored under the
		/// current state in RemovedSessions, each only when this session has no value yet.
		/// Session.Close is what stores a closing PVR session there. A Hashtable returns null for a
		/// missing key, so with no earlier PVR session nothing changes.
		/// </summary>
		private void LoadFromRemovedSession()
		{
			// Get last media state (RecordedTVSession, etc.)
			MceSession removedSession = (MceSession)SessionAggregator.RemovedSessions[currentSession];
			if (removedSession != null)
			{
				// Load missing info
				if (mediaTime == DateTime.MinValue)
					mediaTime = removedSession.mediaTime;
				if (parentalAdvisoryRating == null || parentalAdvisoryRating == "")
					parentalAdvisoryRating = removedSession.parentalAdvisoryRating;
				if (tvShow == null || tvShow == "")
					tvShow = removedSession.tvShow;
			}
		}
        #endregion

		#region Constructors
		public MceSession(string id)
            : base(id)
		{
			// Set through the property; Unknown is not PVR, so nothing is loaded from a removed
			// session.
			CurrentSession = SessionState.Unknown;
		}
		#endregion

		#region IMediaStatusSession Members
		/// <summary>
		/// Sends the current fields to the front panel in one call. A global session reports only
		/// mute, volume, eject and guide state; otherwise the case for CurrentSession decides which
		/// fields go out, and Unknown, None or any state without a case sends nothing. Callers must
		/// make sure Client and FPWriter exist, as MediaStatusChange does.
		/// </summary>
		internal override void SetMediaState()
        {
			if (IsGlobalSession)
				SessionAggregator.Client.FPWriter.GlobalSession(CurrentGlobalSession,
					Mute, Volume, Ejecting, GuideLoaded, false, id);
			else
			{
				switch (CurrentSession)
				{ 
					case SessionState.StreamingContentAudio:
						// Passes MediaName, the raw value, rather than albumName.
						SessionAggregator.Client.FPWriter.MusicSession(CurrentTransport, 
							TrackNumber, TotalTracks, TrackDuration, TrackTime,
							ArtistName, MediaName, TrackName, Shuffle,
							Repeat, Visualization, id);
						break;
					case SessionState.CD:
						// CD output uses albumName, which only a MediaName set outside the TVTuner
						// and PVR states fills.
						SessionAggregator.Client.FPWriter.CDSession(CurrentTransport, 
							TrackNumber, TotalTracks, TrackDuration, TrackTime,
							ArtistName, albumName, TrackName, Shuffle,
							Repeat, Visualization, id);
						break;
					case SessionState.StreamingContentVideo:
						SessionAggregator.Client.FPWriter.VideoSession(CurrentTransport,
							MediaName, MediaTime, TrackTime, id);
						break;
					case SessionState.DVD:
						SessionAggregator.Client.FPWriter.DvdSession(CurrentTransport, 
							TrackNumber, TotalTracks, MediaTime, TrackDuration,
							TrackTime, TitleNumber, MediaName, TrackName, id);
						break;
					case SessionState.Photos:
                        SessionAggregator.Client.FPWriter.PicturesSession(CurrentTransport, TransitionTime,
                            CurrentPicture, id);
						break;
					case SessionState.Radio:
						SessionAggregator.Client.FPWriter.RadioSession(CurrentTransport,
							RadioFrequency, id);
						break;
					case SessionState.PhoneCall:
						SessionAggregator.Client.FPWriter.PhoneSession(CallingPartyName,
							CallingPartyNumber, id);
						break;
					case SessionState.TVTuner:
						// Uses tvShow, so the show name must have arrived while the state was
						// TVTuner or PVR.
						SessionAggregator.Client.FPWriter.TVSession(CurrentTransport,
							TrackNumber, tvShow, MediaTime, TrackTime,
							ParentalAdvisoryRating, Recording, id);
						break;
					case SessionState.PVR:
						SessionAggregator.Client.FPWriter.RecordedTVSession(CurrentTransport,
							tvShow, MediaTime, TrackTime, ParentalAdvisoryRating, id);
						break;
					case SessionState.Recording:
						// The track number goes out as its decimal text.
						SessionAggregator.Client.FPWriter.RecordingSession(
							Convert.ToString(TrackNumber), mediaName, id);
						break;
					case SessionState.DiscWriter:
						SessionAggregator.Client.FPWriter.DiscWriterSession(Format, ProgressTime,
							ProgressPct, id);
						break;
				}
			}
		}

        /// <summary>
        /// Resets per-track text and duration when a new track number arrives in an audio session,
        /// so values from the previous track are not shown with the new number. It runs before the
        /// number is stored, so a name or duration that came earlier in the same batch is erased as
        /// well; in other session states nothing is reset.
        /// </summary>
        private void Clear()
		{
			if (CurrentSession == SessionState.StreamingContentAudio)
			{
                mediaName = string.Empty;
                trackDuration = DateTime.MinValue;
                trackName = string.Empty;
                artistName = string.Empty;
			}
		}

		/// <summary>
		/// Tags and properties are parallel arrays: properties[i] is the value for tags[i], so
		/// properties needs at least as many entries as tags. Tags without a case are ignored, and
		/// the state is pushed once after the loop rather than per tag. Example: [FS_TV, MediaName
		/// "News"] sets the TV global state, switches to PVR and loads from any removed PVR
		/// session, stores "News" in tvShow, and since the session is now global sends only the
		/// GlobalSession call.
		/// </summary>
		public override void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] tags, object[] properties)
		{
			FileLogger.Log(FileLoggerLevel.Everything, "MediaStatusChange: {0} - {1}", tags.Length, properties.Length);

			for (int i = 0; i < tags.Length; i++)
			{
				MEDIASTATUSPROPERTYTAG tag = tags[i];
				object propertyValue = properties[i];
                
				switch (tag)
				{
					// Seek and progress tags leave state untouched; continue only moves to the
					// next tag, and the push after the loop still happens.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_ExternalSeek: continue;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Progress: continue;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_ProgressTime: continue;

					// Transport tags carry no value; the tag alone selects the transport state.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Play: CurrentTransport = Transport.Play; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Pause: CurrentTransport = Transport.Pause; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Stop: CurrentTransport = Transport.Stop; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Record: CurrentTransport = Transport.Record; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Next: CurrentTransport = Transport.Next; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Prev: CurrentTransport = Transport.Prev; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF1: CurrentTransport = Transport.FastForward1; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Rewind1: CurrentTransport = Transport.Rewind1; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_SlideShowOn: CurrentTransport = Transport.SlideShowOn; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_VideoStabOn: CurrentTransport = Transport.VideoStabOn; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Zoom: CurrentTransport = Transport.Zoom; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_SlowMotion1: CurrentTransport = Transport.SlowMotion1; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_VideoStabOff: CurrentTransport = Transport.VideoStabOff; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF2: CurrentTransport = Transport.FastForward2; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FF3: CurrentTransport = Transport.FastForward3; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Rewind2: CurrentTransport = Transport.Rewind2; break;

					// Full-screen tags publish this session's id as the global one and set the
					// global state; the CD, recorded-shows and phone-call variants leave
					// CurrentSession as it was, and FS_TV selects PVR, which triggers the load
					// from a removed session.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Music: CurrentGlobalSession = GlobalSessionState.Music; CurrentSession = SessionState.StreamingContentAudio; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_DVD: CurrentGlobalSession = GlobalSessionState.DVD; CurrentSession = SessionState.DVD; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_CD: CurrentGlobalSession = GlobalSessionState.CDSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Videos: CurrentGlobalSession = GlobalSessionState.Videos; CurrentSession = SessionState.StreamingContentVideo; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Photos: CurrentGlobalSession = GlobalSessionState.Photos; CurrentSession = SessionState.Photos; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_Radio: CurrentGlobalSession = GlobalSessionState.Radio; CurrentSession = SessionState.Radio; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_TV: CurrentGlobalSession = GlobalSessionState.TV; CurrentSession = SessionState.PVR; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_RecordedShows: CurrentGlobalSession = GlobalSessionState.RecordedShows; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_PhoneCall: CurrentGlobalSession = GlobalSessionState.PhoneSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_FS_RecordingInProgress: CurrentGlobalSession = GlobalSessionState.RecordingInProgress; CurrentSession = SessionState.TVTuner; SessionAggregator.GlobalSessionId = id; break;

					// Ejecting and GuideLoaded are only ever set to true here, and the tag value
					// is ignored.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Ejecting: Ejecting = true; break;

					// Values are read through Convert, which throws on a value it cannot convert
					// to the target type.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Mute: Mute = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Volume: Volume = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_GuideLoaded: GuideLoaded = true; break;

					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentAudio: CurrentSession = SessionState.StreamingContentAudio; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DVD: CurrentSession = SessionState.DVD; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_PVR: CurrentSession = SessionState.PVR; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TVTuner: CurrentSession = SessionState.TVTuner; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_StreamingContentVideo: CurrentSession = SessionState.StreamingContentVideo; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Photos: CurrentSession = SessionState.Photos; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Radio: CurrentSession = SessionState.Radio; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_CD: CurrentSession = SessionState.CD; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_PhoneCall: CurrentSession = SessionState.PhoneCall; break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_Start: CurrentSession = SessionState.DiscWriter; break;
					// None has no case in SetMediaState, so this tag by itself produces no
					// front-panel call.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_Stop: CurrentSession = SessionState.None; break;

					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_CallingPartyName: CallingPartyName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_CallingPartyNumber: CallingPartyNumber = Convert.ToInt32(propertyValue); break;

					// Switches to the Recording state and counts a new recording once: the
					// increment happens only while recording is still false, then recording
					// becomes true and no tag here resets it, so later Recording tags do not count
					// again.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Recording: CurrentSession = SessionState.Recording; if (!recording && SessionAggregator.Client != null && SessionAggregator.Client.FPWriter != null) SessionAggregator.Client.FPWriter.RecordingIncrement(); Recording = true; break;

					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_ArtistName: ArtistName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaName: MediaName = Convert.ToString(propertyValue); break;
					// MediaTime and TrackTime are converted from a double, while TrackDuration and
					// TransitionTime go through Utilities.ToDateTime from an Int32.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_MediaTime: MediaTime = Utilities.ToDateTime(Convert.ToDouble(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TitleNumber: TitleNumber = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackName: TrackName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackTime: TrackTime = Utilities.ToDateTime(Convert.ToDouble(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackDuration: TrackDuration = Utilities.ToDateTime(Convert.ToInt32(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TotalTracks: TotalTracks = Convert.ToInt32(propertyValue); break;
					// Clear must run before the new number is stored; Clear describes what it
					// resets.
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TrackNumber: Clear(); TrackNumber = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_RepeatSet: Repeat = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Visualization: Visualization = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_Shuffle: Shuffle = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_TransitionTime: TransitionTime = Utilities.ToDateTime(Convert.ToInt32(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_ParentalAdvisoryRating: ParentalAdvisoryRating = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_RadioFrequency: RadioFrequency = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_CurrentPicture: CurrentPicture = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_ProgressPercentageChanged: ProgressPct = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_ProgressTimeChanged: ProgressTime = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MSPROPTAG_DiscWriter_SelectedFormat: Format = (DiscFormat)Convert.ToInt32(propertyValue); break;
				}
			}

			// no client while the host runs remotely
			if (SessionAggregator.Client != null && SessionAggregator.Client.FPWriter != null)
				SetMediaState();
		}
		#endregion

		#region Overrides
		/// <summary>
		/// A global session first clears the published global id; the base close then may keep a
		/// PVR session for reuse, removes the id from Sessions and closes it on the front panel.
		/// </summary>
		public override void Close()
		{
			// if there is a global session
			// set static variable -- remove session
			if (IsGlobalSession)
				SessionAggregator.GlobalSessionId = String.Empty;

			base.Close();
		}
		#endregion
    }
}
