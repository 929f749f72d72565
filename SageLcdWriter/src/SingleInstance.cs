/*
 * Guards against a second running copy by opening a fixed lock file in the temp folder with no
 * sharing and locking its first byte; a later construction while it is held fails with
 * InvalidOperationException, and Dispose releases both.
 */
using System;
using System.IO;

namespace SageLcdWriter
{
    public sealed class SingleInstance : IDisposable
    {
        private readonly FileStream lockFile;

        public SingleInstance()
        {
            try
            {
                lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "SageLcdWriter.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                lockFile.Lock(0, 1);
            }
            catch (IOException)
            {
                if (lockFile != null)
                    lockFile.Dispose();
                throw new InvalidOperationException("SageLcdWriter is already running.");
            }
        }

        public void Dispose()
        {
            lockFile.Dispose();
        }
    }
}
