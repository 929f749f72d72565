/*
 * Defines the calls a front-panel display receives for each kind of media activity. Each session
 * method carries the full state for its kind plus an id string, and CloseSession takes the same id
 * to end that session; GlobalSession reports the overall mode together with mute, volume, eject,
 * guide and error flags.
 */
using System;

namespace LcdWriter.SDK
{
    /// <summary>
    /// The interface between the front panel LCD and the Media Center SDK.
    /// </summary>
    public interface IFrontPanelDisplay
    {
        void Initialize();

        void GlobalSession(GlobalSessionState currentGlobalSession, Boolean mute, Int32 volume, Boolean ejecting, Boolean guideLoaded, Boolean error, String id);

        /// <summary>
        /// Durations and elapsed times arrive as DateTime values rather than TimeSpan, here and in
        /// the other session methods.
        /// </summary>
        void TVSession(Transport currentTransport, Int32 channelNumber, String tvShowName, DateTime tvShowDuration, DateTime elapsedTime, String parentalAdvisoryRating, Boolean recording, String id);

        void RecordedTVSession(Transport currentTransport, String recordedShowName, DateTime recordedShowDuration, DateTime elapsedTime, String parentalAdvisoryRating, String id);

        /// <summary>
        /// Takes exactly the same parameters as CDSession, so music and CD playback reach the
        /// display in the same shape.
        /// </summary>
        void MusicSession(Transport currentTransport, Int32 trackNumber, Int32 totalTracks, DateTime trackDuration, DateTime elapsedTime, String artistName, String albumName, String trackName, Boolean shuffle, Boolean repeat, Boolean visualization, String id);

        void CDSession(Transport currentTransport, Int32 trackNumber, Int32 totalTracks, DateTime trackDuration, DateTime elapsedTime, String artistName, String albumName, String trackName, Boolean shuffle, Boolean repeat, Boolean visualization, String id);

        void VideoSession(Transport currentTransport, String videoName, DateTime videoDuration, DateTime elapsedTime, String id);

        /// <summary>
        /// Carries a dvdTime alongside trackDuration and elapsedTime, and a title number in
        /// addition to the chapter position.
        /// </summary>
        void DvdSession(Transport currentTransport, Int32 chapterNumber, Int32 totalChapters, DateTime dvdTime, DateTime trackDuration, DateTime elapsedTime, Int32 titleNumber, String dvdName, String trackName, String id);

        /// <summary>
        /// Has no duration or elapsed time; transitionTime is its only time value.
        /// </summary>
        void PicturesSession(Transport currentTransport, DateTime transitionTime, String currentPicture, String id);

        /// <summary>
        /// The frequency arrives as a string, not a number.
        /// </summary>
        void RadioSession(Transport currentTransport, String radioFrequency, String id);

        /// <summary>
        /// Unlike the other session methods, takes no transport state; the caller number is an
        /// Int32.
        /// </summary>
        void PhoneSession(String callingPartyName, Int32 callingPartyNumber, String id);

        /// <summary>
        /// id is the value passed to the session method being ended.
        /// </summary>
        void CloseSession(String id);

        /// <summary>
        /// Recording Session was requested from a ServiceCommand packet
        /// </summary>
        /// <param name="channelNumber"></param>
        /// <param name="tvShowName"></param>
        /// <param name="id"></param>
        void RecordingSession(String channelNumber, String tvShowName, String id);

        /// <summary>
        /// Other session was requested
        /// </summary>
        /// <param name="sessionName">If this property is null, My TV will start. Otherwise the session with given name will start if it exists. No exception if not found.</param>
        /// <param name="lineOne">If this property is a non-empty string and LineTwo is null or empty then the line will start scrolling with LineOne as scrolling part. Otherwise the line will be static with LineOne content.</param>
        /// <param name="lineTwo">If this property is a non-empty string then the activated session will have two lines with LineTwo static in second line.</param>
        void OtherSession(String sessionName, String lineOne, String lineTwo, String id);
        /// <summary>
        /// Discwriter session has changed
        /// </summary>
        /// <param name="format"></param>
        /// <param name="progressTime"></param>
        /// <param name="progressPct"></param>
        /// <param name="id"></param>
        /// <remarks>Discwriter sessions are always started when they are initiated from within MCE and
        /// are usually stopped via the CloseSession method, though MCE does also stop the session when finished.</remarks>
        void DiscWriterSession(DiscFormat format, Int32 progressTime, Int32 progressPct, String id);

        /// <summary>
        /// Takes no arguments, so any count of active recordings is kept by the implementation.
        /// </summary>
        void RecordingIncrement();

        /// <summary>
        /// Counterpart to RecordingIncrement, likewise with no arguments.
        /// </summary>
        void RecordingDecrement();
    }
}
