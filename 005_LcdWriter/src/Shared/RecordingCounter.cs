/*
 * Process-wide count of the recordings in progress, raised by RecordingIncrement and lowered by
 * RecordingDecrement or the close of a "Recording" session; safe to use from any thread.
 */
using System.Threading;

namespace LcdWriter.Shared
{
    public static class RecordingCounter
    {
        private static int current;

        public static int Current
        {
            get { return Volatile.Read(ref current); }
        }

        public static void Increment()
        {
            Interlocked.Increment(ref current);
        }

        public static void Decrement()
        {
            Interlocked.Decrement(ref current);
        }
    }
}
