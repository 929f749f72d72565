using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Win32Process
{
    public class ProcessInfo : IDisposable
    {
        public delegate void StartedEventHandler(object sender, EventArgs e);

        public delegate void TerminatedEventHandler(object sender, EventArgs e);

        public event StartedEventHandler Started;

        public event TerminatedEventHandler Terminated;

        private const int PollMilliseconds = 1000;
        private readonly string processName;
        private readonly Timer timer;
        private bool running;

        public ProcessInfo(string exe)
        {
            processName = Path.GetFileNameWithoutExtension(exe);
            running = IsRunning();
            timer = new Timer(Poll, null, PollMilliseconds, PollMilliseconds);
        }

        private bool IsRunning()
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process p in processes)
                p.Dispose();
            return processes.Length > 0;
        }

        private void Poll(object notUsed)
        {
            bool now = IsRunning();
            if (now == running)
                return;
            running = now;
            if (now)
            {
                StartedEventHandler handler = Started;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            else
            {
                TerminatedEventHandler handler = Terminated;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
