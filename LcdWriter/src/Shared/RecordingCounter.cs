/*
 * Process-wide count of the recordings in progress, raised by RecordingIncrement and lowered when
 * a "Recording" session closes (or by RecordingDecrement, for a recording without one); safe to
 * use from any thread.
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
