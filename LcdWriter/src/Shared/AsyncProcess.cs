/*
 * Starts an external executable with a hidden window, polls its redirected output a line at a time
 * and reports each non-empty line through ProgressChanged, then reports the remaining output or
 * the failure through ProcessComplete. Run executes Shell on the calling thread, while RunAsync
 * hands the same Shell method to a thread-pool thread through a delegate and returns at once. The
 * caller's thread and the worker share the cancellation flag, the running flag and the Process in
 * p. ReadError and NoRead are read while Shell configures the start info, so they must be set
 * before Run or RunAsync.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace LcdWriter.Shared
{
    public class AsyncProcess
    {
        /// <summary>
        /// Lets RunAsync start Shell through BeginInvoke, which runs it on a thread-pool thread.
        /// </summary>
        private delegate void RunHandler();

        #region Events

        /// <summary>
        /// Backing delegates for the three events; the synchronized accessors lock the instance, so
        /// concurrent subscribe and unsubscribe calls don't lose handlers.
        /// </summary>
        private AProcessCompletedEventHandler evTaskComplete;
        private AProgressChangedEventHandler evProgress;
        private EventHandler evExited;
        /// <summary>
        /// Set by RunAsync and cleared nowhere in this class, so each instance accepts one RunAsync
        /// call and a second one throws.
        /// </summary>
        private volatile bool _asyncRunning;
        /// <summary>
        /// Volatile because CancelAsync writes it on the caller's thread while the polling loop in
        /// Shell reads it on the worker.
        /// </summary>
        private volatile bool _cancellationPending;

        public event AProcessCompletedEventHandler ProcessComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            { evTaskComplete += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            { evTaskComplete -= value; }
        }

        public event AProgressChangedEventHandler ProgressChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            { evProgress += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]

            remove
            { evProgress -= value; }
        }

        public event EventHandler Exited
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { evExited += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            { evExited -= value; }
        }

        protected bool CancellationPending
        {
            get { return _cancellationPending; }
        }

        /// <summary>
        /// Invokes the ProgressChanged event.
        /// </summary>
        /// <param name="status">The status message.</param>
        protected void OnProgressChanged(String status)
        {
            // Copying to a local first means a handler removed between the null test and the call
            // can't cause a NullReferenceException.
            AProgressChangedEventHandler progressChanged = evProgress;
            if (progressChanged != null)
                progressChanged(this, new AProgressChangedEventArgs(status));
        }

        /// <summary>
        /// Invokes the ProcessComplete event.
        /// </summary>
        /// <param name="error">The error exception if an error occurs.</param>
        /// <param name="result">Result in case the process was cancelled.</param>
        protected void OnProcessComplete(Exception error, object result)
        {
            // Runs on whichever thread runs Shell, so a Windows Forms handler must marshal to the
            // UI thread itself; it can fire more than once per run, once per read failure in the
            // loop and once at the end.
            AProcessCompletedEventHandler processComplete = evTaskComplete;
            if (processComplete != null)
                processComplete(this, new AProcessCompletedEventArgs(error, result));
        }

        #endregion

        #region Fields

        /// <summary>
        /// When true, Shell watches standard error instead of standard output; only one stream is
        /// ever read.
        /// </summary>
        public bool ReadError
        {
            get { return _readError; }
            set { _readError = value; }
        }

        /// <summary>
        /// When true nothing is redirected, the reader stays null, ProgressChanged never fires and
        /// ProcessComplete reports an empty string.
        /// </summary>
        public bool NoRead
        {
            get { return _noRead; }
            set { _noRead = value; }
        }

        string sEXE;
        string sArguments;
        /// <summary>
        /// Replaced by a new Process on each Shell call and closed in its finally block, so after a
        /// run it refers to a closed object rather than null.
        /// </summary>
        public Process p;
        /// <summary>
        /// Set just before Start and cleared in Shell's finally block; Kill does nothing while it
        /// is false.
        /// </summary>
        volatile bool isRunning;
        bool _readError;
        bool _noRead;
        #endregion

        #region Public methods

        public AsyncProcess(string sEXE, string sArguments)
        {
            this.sEXE = sEXE;
            this.sArguments = sArguments;
        }

        /// <summary>
        /// Only raises the flag: the loop sees it after its current read returns, which waits for
        /// the next line break, and then kills the child.
        /// </summary>
        public void CancelAsync()
        {
            _cancellationPending = true;
        }

        /// <summary>
        /// Returns at once; exceptions inside Shell are caught there and arrive as ProcessComplete
        /// events rather than at the caller.
        /// </summary>
        public void RunAsync()
        {
            if (_asyncRunning)
                throw new InvalidOperationException();
            _asyncRunning = true;
            RunHandler r = new RunHandler(Shell);
            r.BeginInvoke(null, null);
        }

        /// <summary>
        /// Blocks for at least the five-second start delay in Shell, plus the child's running time.
        /// </summary>
        public void Run()
        {
            Shell();
        }

        public void Kill()
        {
            if (p != null && isRunning)
            {
                p.Kill();
            }
        }

        /// <summary>
        /// A CancelAsync call made before Shell begins is discarded, because Shell clears the flag
        /// before anything else.
        /// </summary>
        protected void Shell()
        {
            // clear the cancellation flag
            _cancellationPending = false;
            p = new Process();
            StreamReader sr = null;
            BaseSettings bs = new BaseSettings();
            string sBuffer = string.Empty;
            try
            {
                p.EnableRaisingEvents = true;
                p.Exited += new EventHandler(p_Exited);

                string sEXEFIN = null;
                // File.Exists resolves a relative name against the current directory; otherwise
                // the name is taken relative to InstallDir, so tool.exe missing from the current
                // directory becomes InstallDir\tool.exe.
                if (File.Exists(sEXE))
                {
                    sEXEFIN = sEXE;
                }
                else
                {
                    sEXEFIN = Path.Combine(bs.InstallDir, sEXE);
                }
                ProcessStartInfo psi = new ProcessStartInfo(sEXEFIN);
                if (sArguments != string.Empty)
                {
                    psi.Arguments = sArguments;
                }
                // Redirection and CreateNoWindow take effect only with UseShellExecute off.
                psi.UseShellExecute = false;
                if (!NoRead)
                {
                    // Only the stream that is read is redirected: a full pipe on the other one
                    // would block the child.
                    psi.RedirectStandardOutput = !ReadError;
                    psi.RedirectStandardError = ReadError;
                }
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                // Runs the child from its own folder, so relative paths inside it resolve there.
                psi.WorkingDirectory = Path.GetDirectoryName(sEXEFIN);

                p.StartInfo = psi;
                isRunning = true;

                p.Start();
                // Gives the child the same priority class as this process; the handle from
                // GetCurrentProcess is disposed afterwards.
                using (Process p2 = Process.GetCurrentProcess())
                {
                    try
                    {
                        if (p.PriorityClass != p2.PriorityClass)
                        {
                            p.PriorityClass = p2.PriorityClass;
                        }
                    }
                    catch (Exception)
                    {
                        // the priority is only a hint; a child that has already exited has none
                    }
                }
                // Waits five seconds before reading; output written meanwhile stays in the
                // redirected stream, and a child that has exited by then skips the loop so all its
                // output goes to the final read.
                Thread.Sleep(5000);

                /**
                 * If NoRead was set, then we don't need to monitor the standard output or error
                 **/
                if (!NoRead)
                {
                    if (ReadError)
                    {
                        sr = p.StandardError;
                    }
                    else
                    {
                        sr = p.StandardOutput;
                    }
                }

                // Leaves the loop when the child exits, stops responding or a cancellation is
                // requested.
                while (!p.HasExited && p.Responding && !CancellationPending)
                {
                    try
                    {
                        // Returns one line without its terminator; for "abc\r\ndef" the calls
                        // yield "abc", then an empty string for the lone \n, which the next test
                        // skips, then "def".
                        sBuffer = PeekRead(sr, false);
                        if (!string.IsNullOrEmpty(sBuffer))
                        {
                            OnProgressChanged(sBuffer);
                        }
                        Thread.Sleep(100);
                    }
                    catch (Exception ex)
                    {
                        // A read failure is reported with a null result and the loop keeps going.
                        OnProcessComplete(new Exception("Could not read Shell result.", ex), null);
                    }
                }
                // Reached after a cancellation or an unresponsive child as well as after a normal
                // exit; only a child that is still running is killed.
                if (!p.HasExited)
                {
                    p.Kill();
                }
                // Reads everything left, line breaks included, blocking until the stream ends.
                sBuffer = PeekRead(sr, true);

                OnProcessComplete(null, sBuffer);

            }
            catch (Exception ex)
            {
                // A failure anywhere else reports the exception with the string "Error in Shell"
                // as the result.
                OnProcessComplete(ex, "Error in Shell");
            }
            finally
            {
                if (sr != null) sr.Close();
                if (p != null) p.Close();
                isRunning = false;
            }
        }

        /// <summary>
        /// Reads one character at a time so it can stop at the first \r or \n, which is consumed
        /// but not returned; with readToEnd it keeps the breaks and reads to end of stream. A null
        /// reader yields an empty string.
        /// </summary>
        private string PeekRead(StreamReader sr, bool readToEnd)
        {
            StringBuilder sb = new StringBuilder();
            char[] buffer = new char[1];
            if (sr != null)
            {
                while (sr.Read(buffer, 0, 1) > 0)
                {
                    if ((buffer[0] == '\n' || buffer[0] == '\r') && !readToEnd)
                    {
                        break;
                    }
                    sb.Append(buffer[0]);

                    buffer = new char[1];
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Raised by Process when the child exits, typically on another thread; forwards the
        /// Process itself as sender.
        /// </summary>
        private void p_Exited(object sender, EventArgs e)
        {
            EventHandler eventHandler = evExited;
            if (eventHandler != null) eventHandler(sender, e);
        }

        #endregion

    }
}
