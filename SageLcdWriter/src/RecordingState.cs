namespace SageLcdWriter
{
    /// <summary>
    /// Whether a recording has begun or the last one has ended (SageInfo.SystemRecording).
    /// </summary>
    public enum RecordingState
    {
        RecordingStart,
        RecordingEnd
    }
}
