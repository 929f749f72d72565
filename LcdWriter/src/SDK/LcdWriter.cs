/*
 * Declares the enums shared by the display components: session kinds, the top-level media-center
 * area, transport icons, brightness steps, transport states, media-status property tags, disc
 * formats, remote key codes and service start modes. Most take their values from declaration
 * order, so adding members anywhere but the end changes the numbers of the ones after.
 * MEDIASTATUSPROPERTYTAG, DiscFormat, RemoteKeys and ServiceStartSetting carry explicit numbers
 * instead, and those numbers, not the order, define each member.
 */
using System.Threading;

namespace LcdWriter.SDK
{
    /// <summary>
    /// Values run from CD = 0 to DiscWriter = 13 in declaration order; Recording and DiscWriter
    /// come after Unknown and None.
    /// </summary>
    public enum SessionState
    {
        CD,
        DVD,
        TVTuner,
        PVR,
        Radio,
        Visualization,
        Photos,
        StreamingContentAudio,
        StreamingContentVideo,
        PhoneCall,
        Unknown,
        None,
        Recording,
        DiscWriter,
    }


    /// <summary>
    /// Unknown and Unassigned are separate members, 9 and 10; the areas without an FS_ tag follow.
    /// </summary>
    public enum GlobalSessionState
    {
        Home,
        TV,
        Music,
        Videos,
        Photos,
        Radio,
        RecordedShows,
        DVD,
        Guide,
        Unknown,
        Unassigned,
        CDSession,
        PhoneSession,
        RecordingInProgress
    }

    /// <summary>
    /// Eight icons numbered 0 to 7 in declaration order, from Stop to Play.
    /// </summary>
    public enum IconType
    {
        Stop,
        SkipForward,
        SkipBack,
        FastForward,
        Rewind,
        Pause,
        Record,
        Play
    };

    /// <summary>
    /// Backed by a byte, with Full = 0 and Off = 4, so a larger value means a dimmer display.
    /// </summary>
    public enum Brightness : byte
    {
        Full,
        SeventyFive,
        Fifty,
        TwentyFive,
        Off
    }

    /// <summary>
    /// These are the transport states interpreted by the .Net MCE Framework.
    /// </summary>
    public enum Transport
    {
        /// <summary>
        /// Members are numbered 0 to 21 in order, so Transport.Play is 1 while
        /// MEDIASTATUSPROPERTYTAG.MSPROPTAG_Play is 4097; converting between the two needs an
        /// explicit mapping, not a cast.
        /// </summary>
        Stop,
        Play,
        Pause,
        Rewind1,
        Rewind2,
        Rewind3,
        FastForward1,
        FastForward2,
        FastForward3,
        SlowMotion1,
        SlowMotion2,
        SlowMotion3,
        Prev,
        PrevFrame,
        Next,
        NextFrame,
        Unknown,
        Record,
        SlideShowOn,
        VideoStabOn,
        Zoom,
        VideoStabOff
    };

    /// <summary>
    /// Values are explicit and don't follow declaration order, so members must be matched by value;
    /// MSPROPTAG_Unknown = 0 is also what default(MEDIASTATUSPROPERTYTAG) yields.
    /// </summary>
    public enum MEDIASTATUSPROPERTYTAG
    {
        MSPROPTAG_MSASPrivateTags = 61440,
        MSPROPTAG_Application = 61441,
        MSPROPTAG_Unknown = 0,
        MSPROPTAG_Mute = 4096,
        MSPROPTAG_Volume = 8205,
        MSPROPTAG_Recording = 4102,
        MSPROPTAG_Ejecting = 4112,
        MSPROPTAG_Error = 4111,
        MSPROPTAG_GuideLoaded = 8221,
        MSPROPTAG_Play = 4097,
        MSPROPTAG_Stop = 4099,
        MSPROPTAG_Prev = 4110,
        MSPROPTAG_Next = 4109,
        MSPROPTAG_Rewind1 = 4103,
        MSPROPTAG_Rewind2 = 4104,
        MSPROPTAG_Rewind3 = 4105,
        MSPROPTAG_FF1 = 4106,
        MSPROPTAG_FF2 = 4107,
        MSPROPTAG_FF3 = 4108,
        MSPROPTAG_Pause = 4098,
        MSPROPTAG_SlowMotion1 = 8222,
        MSPROPTAG_SlowMotion2 = 8223,
        MSPROPTAG_SlowMotion3 = 8224,
        MSPROPTAG_PrevFrame = 8226,
        MSPROPTAG_NextFrame = 8225,
        MSPROPTAG_RepeatSet = 4101,
        MSPROPTAG_Shuffle = 4100,
        MSPROPTAG_Visualization = 8230,
        MSPROPTAG_CD = 8194,
        MSPROPTAG_DVD = 8193,
        MSPROPTAG_PVR = 8195,
        MSPROPTAG_TVTuner = 8198,
        MSPROPTAG_Photos = 8218,
        MSPROPTAG_StreamingContentAudio = 8196,
        MSPROPTAG_StreamingContentVideo = 8197,
        MSPROPTAG_Radio = 8227,
        MSPROPTAG_PhoneCall = 8231,
        MSPROPTAG_MediaTypes = 8192,
        MSPROPTAG_MediaTime = 8199,
        MSPROPTAG_TrackNumber = 8200,
        MSPROPTAG_TotalTracks = 8201,
        MSPROPTAG_TrackDuration = 8202,
        MSPROPTAG_TrackTime = 8203,
        MSPROPTAG_MediaName = 8215,
        MSPROPTAG_TrackName = 8217,
        MSPROPTAG_ArtistName = 8216,
        MSPROPTAG_TransitionTime = 8220,
        MSPROPTAG_CurrentPicture = 8219,
        MSPROPTAG_CallingPartyName = 8233,
        MSPROPTAG_CallingPartyNumber = 8232,
        MSPROPTAG_RadioFrequency = 8228,
        MSPROPTAG_TitleNumber = 8204,
        MSPROPTAG_RequestForTuner = 8236,
        MSPROPTAG_ParentalAdvisoryRating = 8234,
        MSPROPTAG_FS_Home = 8206,
        MSPROPTAG_FS_TV = 8207,
        MSPROPTAG_FS_Music = 8210,
        MSPROPTAG_FS_Videos = 8212,
        MSPROPTAG_FS_Photos = 8211,
        MSPROPTAG_FS_Radio = 8229,
        MSPROPTAG_FS_RecordedShows = 8213,
        MSPROPTAG_FS_DVD = 8208,
        MSPROPTAG_FS_Guide = 8209,
        MSPROPTAG_FS_Unknown = 8214,
        MSPROPTAG_DiscWriter_Start = 8237,
        MSPROPTAG_DiscWriter_SelectedFormat = 8238,
        MSPROPTAG_DiscWriter_ProgressTimeChanged = 8239,
        MSPROPTAG_DiscWriter_ProgressPercentageChanged = 8240,
        MSPROPTAG_DiscWriter_Stop = 8241,
        // Tags the status sink handles that have no number from the host; numbered after its last.
        MSPROPTAG_ExternalSeek = 8242,
        MSPROPTAG_Progress = 8243,
        MSPROPTAG_ProgressTime = 8244,
        MSPROPTAG_Record = 8245,
        MSPROPTAG_SlideShowOn = 8246,
        MSPROPTAG_VideoStabOn = 8247,
        MSPROPTAG_Zoom = 8248,
        MSPROPTAG_VideoStabOff = 8249,
        MSPROPTAG_FS_CD = 8250,
        MSPROPTAG_FS_PhoneCall = 8251,
        MSPROPTAG_FS_RecordingInProgress = 8252
    } ;

    /// <summary>
    /// Each named format is a distinct bit, so formats can be combined and tested with &amp;:
    /// AudioCD | DataCD is 5. Without a Flags attribute, ToString of such a combination gives "5"
    /// rather than member names.
    /// </summary>
    public enum DiscFormat
    {
        Unknown = 0,
        AudioCD = 1,
        VideoCD = 2,
        DataCD = 4,
        VideoDVD = 16,
        DataDVD = 8,
        HighMat = 32,
        SlideshowDVD = 64,
        SlideshowVCD = 128,
    }

    /// <summary>
    /// Codes are explicit hex values in no numeric order; a cast from any int succeeds even when no
    /// member matches, so Enum.IsDefined is needed to tell an unlisted code.
    /// </summary>
    public enum RemoteKeys
    {
        Power           = 0x41,
        MediaCenter     = 0x55,
        HotKey          = 0x5a,
        DVD             = 0x14,
        Menu            = 0x5c,
        Sleep           = 0x58,
        Record          = 0x11,
        Play            = 0x09,
        Eject           = 0x5e,
        Rewind          = 0x0d,
        Pause           = 0x05,
        FastForward     = 0x15,
        Previous        = 0x1a,
        Stop            = 0x01,
        Next            = 0x1e,
        FullScreen      = 0x0c,
        Ratio           = 0x10,
        TaskSwitch      = 0x17,
        Movie           = 0x40,
        Music           = 0x56,
        Photo           = 0x45,
        TV              = 0x46,
        Up              = 0x19,
        Left            = 0x54,
        OK              = 0x42,
        Right           = 0x43,
        Down            = 0x1d,
        Back            = 0x0b,
        Mute            = 0x4a,
        More            = 0x4b,
        Exit            = 0x1f,
        Open            = 0x04,
        VolumeUp        = 0x0a,
        VolumeDown      = 0x0e,
        ChannelUp       = 0x12,
        ChannelDown     = 0x16,
        One             = 0x4d,
        Two             = 0x4e,
        Three           = 0x4f,
        Four            = 0x50,
        Five            = 0x51,
        Six             = 0x52,
        Seven           = 0x53,
        Eight           = 0x03,
        Nine            = 0x07,
        QuickGuide      = 0x08,
        Zero            = 0x4c,
        Timer           = 0x18,
        BigButtonPress  = 0x82
    }

	/// <summary>
	/// Values start at 2, so default(ServiceStartSetting), which is 0, names no member.
	/// </summary>
	public enum ServiceStartSetting
	{
		Automatic = 2,
		Manual = 3,
		Disabled = 4
	}
}
