using System;
using LcdWriter.SDK;

namespace LcdWriter
{
    public class MceSession : Session
    {

        #region Variables
		private Transport currentTransport;
        private string mediaName = "";
        private DateTime mediaTime;
        private string artistName = "";
        private int titleNumber;
        private string trackName = "";
        private DateTime trackTime;
        private DateTime trackDuration;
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
        private bool recording = false; // by default, we're not recording
		private string tvShow, albumName;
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
				if (CurrentSession == SessionState.TVSession ||
					CurrentSession == SessionState.RecordedTVSession)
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
				if (currentSession == SessionState.RecordedTVSession)
					LoadFromRemovedSession();
			}
		}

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
			CurrentSession = SessionState.Unknown;
		}
		#endregion

		#region IMediaStatusSession Members
		internal override void SetMediaState()
        {
			if (IsGlobalSession)
				SessionAggregator.Client.FPWriter.GlobalSession(CurrentGlobalSession,
					Mute, Volume, Ejecting, GuideLoaded, false, id);
			else
			{
				switch (CurrentSession)
				{ 
					case SessionState.MusicSession:
						SessionAggregator.Client.FPWriter.MusicSession(CurrentTransport, 
							TrackNumber, TotalTracks, TrackDuration, TrackTime,
							ArtistName, MediaName, TrackName, Shuffle,
							Repeat, Visualization, id);
						break;
					case SessionState.CdSession:
						SessionAggregator.Client.FPWriter.CDSession(CurrentTransport, 
							TrackNumber, TotalTracks, TrackDuration, TrackTime,
							ArtistName, albumName, TrackName, Shuffle,
							Repeat, Visualization, id);
						break;
					case SessionState.VideoSession:
						SessionAggregator.Client.FPWriter.VideoSession(CurrentTransport,
							MediaName, MediaTime, TrackTime, id);
						break;
					case SessionState.DvdSession:
						SessionAggregator.Client.FPWriter.DvdSession(CurrentTransport, 
							TrackNumber, TotalTracks, MediaTime, TrackDuration,
							TrackTime, TitleNumber, MediaName, TrackName, id);
						break;
					case SessionState.PicturesSession:
                        SessionAggregator.Client.FPWriter.PicturesSession(CurrentTransport, TransitionTime,
                            CurrentPicture, id);
						break;
					case SessionState.RadioSession:
						SessionAggregator.Client.FPWriter.RadioSession(CurrentTransport,
							RadioFrequency, id);
						break;
					case SessionState.PhoneSession:
						SessionAggregator.Client.FPWriter.PhoneSession(CallingPartyName,
							CallingPartyNumber, id);
						break;
					case SessionState.TVSession:
						SessionAggregator.Client.FPWriter.TVSession(CurrentTransport,
							TrackNumber, tvShow, MediaTime, TrackTime,
							ParentalAdvisoryRating, Recording, id);
						break;
					case SessionState.RecordedTVSession:
						SessionAggregator.Client.FPWriter.RecordedTVSession(CurrentTransport,
							tvShow, MediaTime, TrackTime, ParentalAdvisoryRating, id);
						break;
					case SessionState.Recording:
						SessionAggregator.Client.FPWriter.RecordingSession(
							Convert.ToString(TrackNumber), mediaName, id);
						break;
					case SessionState.Disc:
						SessionAggregator.Client.FPWriter.DiscWriterSession(Format, ProgressTime,
							ProgressPct, id);
						break;
				}
			}
		}

        private void Clear()
		{
			if (CurrentSession == SessionState.MusicSession)
			{
                mediaName = string.Empty;
                trackDuration = DateTime.MinValue;
                trackName = string.Empty;
                artistName = string.Empty;
			}
		}

		public override void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] tags, object[] properties)
		{
			FileLogger.Log(FileLoggerLevel.Everything, "MediaStatusChange: {0} - {1}", tags.Length, properties.Length);

			for (int i = 0; i < tags.Length; i++)
			{
				MEDIASTATUSPROPERTYTAG tag = tags[i];
				object propertyValue = properties[i];
                
				switch (tag)
				{
					case MEDIASTATUSPROPERTYTAG.MPST_EXTERNALSEEK: continue;
					case MEDIASTATUSPROPERTYTAG.MPST_PROGRESS: continue;
					case MEDIASTATUSPROPERTYTAG.MPST_PROGRESSTIME: continue;

					case MEDIASTATUSPROPERTYTAG.MPST_PLAYING: CurrentTransport = Transport.Play; break;
					case MEDIASTATUSPROPERTYTAG.MPST_PAUSED: CurrentTransport = Transport.Pause; break;
					case MEDIASTATUSPROPERTYTAG.MPST_STOPPED: CurrentTransport = Transport.Stop; break;
					case MEDIASTATUSPROPERTYTAG.MPST_RECORD: CurrentTransport = Transport.Record; break;
					case MEDIASTATUSPROPERTYTAG.MPST_SKIPPINGFWD: CurrentTransport = Transport.SkipForward; break;
					case MEDIASTATUSPROPERTYTAG.MPST_SKIPPINGBACK: CurrentTransport = Transport.SkipBack; break;
					case MEDIASTATUSPROPERTYTAG.MPST_FFWD: CurrentTransport = Transport.FastFoward; break;
					case MEDIASTATUSPROPERTYTAG.MPST_REW: CurrentTransport = Transport.Rewind; break;
					case MEDIASTATUSPROPERTYTAG.MPST_SLIDESHOWON: CurrentTransport = Transport.SlideShowOn; break;
					case MEDIASTATUSPROPERTYTAG.MPST_VIDEOSTABON: CurrentTransport = Transport.VideoStabOn; break;
					case MEDIASTATUSPROPERTYTAG.MPST_ZOOM: CurrentTransport = Transport.Zoom; break;
					case MEDIASTATUSPROPERTYTAG.MPST_SLOWMOTION: CurrentTransport = Transport.SlowMotion; break;
					case MEDIASTATUSPROPERTYTAG.MPST_VIDEOSTABOFF: CurrentTransport = Transport.VideoStabOff; break;
					case MEDIASTATUSPROPERTYTAG.MPST_FFWD2: CurrentTransport = Transport.FastFoward2; break;
					case MEDIASTATUSPROPERTYTAG.MPST_FFWD3: CurrentTransport = Transport.FastFoward3; break;
					case MEDIASTATUSPROPERTYTAG.MPST_REW2: CurrentTransport = Transport.Rewind2; break;

					case MEDIASTATUSPROPERTYTAG.MPST_MUSICSESSION: CurrentGlobalSession = GlobalSessionState.MusicSession; CurrentSession = SessionState.MusicSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALDVDSESSION: CurrentGlobalSession = GlobalSessionState.DVDSession; CurrentSession = SessionState.DvdSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALCDSESSION: CurrentGlobalSession = GlobalSessionState.CDSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALVIDEOSESSION: CurrentGlobalSession = GlobalSessionState.VideoSession; CurrentSession = SessionState.VideoSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALPICTURESESSION: CurrentGlobalSession = GlobalSessionState.PictureSession; CurrentSession = SessionState.PicturesSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALRADIOSESSION: CurrentGlobalSession = GlobalSessionState.RadioSession; CurrentSession = SessionState.RadioSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALTVSESSION: CurrentGlobalSession = GlobalSessionState.TVSession; CurrentSession = SessionState.RecordedTVSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALRECORDEDTVSESSION: CurrentGlobalSession = GlobalSessionState.RecordedTVSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALPHONESESSION: CurrentGlobalSession = GlobalSessionState.PhoneSession; SessionAggregator.GlobalSessionId = id; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALRECORDINGINPROGRESS: CurrentGlobalSession = GlobalSessionState.RecordingInProgress; CurrentSession = SessionState.TVSession; SessionAggregator.GlobalSessionId = id; break;

					case MEDIASTATUSPROPERTYTAG.MPST_EJECTING: Ejecting = true; break;

					case MEDIASTATUSPROPERTYTAG.MPST_MUTE: Mute = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_VOLUME: Volume = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_GUIDELOADED: GuideLoaded = true; break;

					case MEDIASTATUSPROPERTYTAG.MPST_MUSICSESSIONRUNNING: CurrentSession = SessionState.MusicSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_GLOBALDVDSESSIONRUNNING: CurrentSession = SessionState.DvdSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_TVSESSIONRUNNING: CurrentSession = SessionState.RecordedTVSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_LIVETVSESSIONRUNNING: CurrentSession = SessionState.TVSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_VIDEOSESSIONRUNNING: CurrentSession = SessionState.VideoSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_PICTURESESSIONRUNNING: CurrentSession = SessionState.PicturesSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_RADIOSESSIONRUNNING: CurrentSession = SessionState.RadioSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_CDSESSIONRUNNING: CurrentSession = SessionState.CdSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_PHONESESSIONRUNNING: CurrentSession = SessionState.PhoneSession; break;
					case MEDIASTATUSPROPERTYTAG.MPST_DVDSESSIONINNORMALMODE: CurrentSession = SessionState.Disc; break;
					case MEDIASTATUSPROPERTYTAG.MPST_DVDSESSIONINACTIVEMODE: CurrentSession = SessionState.None; break;

					case MEDIASTATUSPROPERTYTAG.MPST_PHONECALLINGPARTYNAME: CallingPartyName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_PHONECALLINGPARTYNUMBER: CallingPartyNumber = Convert.ToInt32(propertyValue); break;

					case MEDIASTATUSPROPERTYTAG.MPST_RECORDING: CurrentSession = SessionState.Recording; Recording = true; if (recording) SessionAggregator.Client.FPWriter.RecordingIncrement(); break;

					case MEDIASTATUSPROPERTYTAG.MPST_MEDIAARTIST: ArtistName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIANAME: MediaName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATIME: MediaTime = Utilities.ToDateTime(Convert.ToDouble(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATITLE: TitleNumber = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATRACKNAME: TrackName = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATRACKTIME: TrackTime = Utilities.ToDateTime(Convert.ToDouble(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATRACKTIMEDURATION: TrackDuration = Utilities.ToDateTime(Convert.ToInt32(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MEDIATOTALTRACKS: TotalTracks = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_TRACKNUMBER: Clear(); TrackNumber = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MUSICREPEATALL: Shuffle = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MUSICVISUALIZATION: Shuffle = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_MUSICSHUFFLEON: Shuffle = Convert.ToBoolean(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_PICTURESTRANSITIONTIME: TransitionTime = Utilities.ToDateTime(Convert.ToInt32(propertyValue)); break;
					case MEDIASTATUSPROPERTYTAG.MPST_PARENTALADVISORYRATING: ParentalAdvisoryRating = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_RADIOFREQUENCY: RadioFrequency = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_PICTURESCURRENTFILENAME: CurrentPicture = Convert.ToString(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_DISCCURRENTPCTCOMPLETED: ProgressPct = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_DISCCURRENTTIMECOMPLETED: ProgressTime = Convert.ToInt32(propertyValue); break;
					case MEDIASTATUSPROPERTYTAG.MPST_DISCFORMAT: Format = (DiscFormat)Convert.ToInt32(propertyValue); break;
				}
			}

			if (SessionAggregator.Client.FPWriter != null)
				SetMediaState();
		}
		#endregion

		#region Overrides
		public override void Close()
		{
			if (recording)
				SessionAggregator.Client.FPWriter.RecordingDecrement();

			// if there is a global session
			// set static variable -- remove session
			if (IsGlobalSession)
				SessionAggregator.GlobalSessionId = String.Empty;

			base.Close();
		}
		#endregion
    }
}
