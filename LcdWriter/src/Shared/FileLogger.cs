/*
 * Writes log messages from any thread to one file per process through a single shared instance.
 * The static Log methods filter each message against the configured level and enqueue it; a
 * background thread drains the queue into the file, opening it when messages arrive and closing it
 * when the queue runs dry, then sleeping on a ManualResetEvent until Log or Stop signals. Flush
 * waits for the queue to empty, Stop ends the writer, and CleanLogs deletes old .log files from
 * the data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;

namespace LcdWriter.Shared
{
    public class FileLogger
    {
        /// <summary>
        /// A queued entry; ToString returns only the text, which is what the writer formats after
        /// the timestamp, so the level is kept but not written.
        /// </summary>
        class LogMessage {
            public string message;
            public FileLoggerLevel level;

            public LogMessage(FileLoggerLevel level, string message)
            {
                this.message = message; 
                this.level = level;
            }

            public override string ToString()
            {
                return message;
            }
        }

        #region Fields
		
        /// <summary>
        /// Built by the static initializer the first time FileLogger is used, so the level and file
        /// name are fixed from then on.
        /// </summary>
        protected static FileLogger _instance = new FileLogger();
 
 
        /// <summary>
        /// Synchronized wrapper over _wrappedQueue; callers still lock its SyncRoot so that a count
        /// check and the following Dequeue or Reset happen as one step.
        /// </summary>
        protected Queue _logMe;
        private Queue _wrappedQueue;
        protected FileLoggerLevel _logLevel;
        private System.Threading.Thread _logWriter;
        /// <summary>
        /// Starts signaled so the writer's first pass doesn't block; the writer resets it under the
        /// queue lock only after finding the queue empty.
        /// </summary>
        protected System.Threading.ManualResetEvent _mrLogWait;
        protected string _logName;
        protected virtual string LogName { get { return _logName; } }

        /// <summary>
        /// Cleared by Stop; the writer checks it once per pass.
        /// </summary>
        protected bool _processMessages = true;
        private BaseSettings _bs = new BaseSettings();

        #endregion

        #region Construction

        protected FileLogger()
        {
            _wrappedQueue = new Queue();
            _logMe = Queue.Synchronized(_wrappedQueue);
            _mrLogWait = new System.Threading.ManualResetEvent(true);
            _logLevel = _bs.LogLevel;

            // With level None no writer thread starts and no file name is set; Log then returns
            // early, so nothing is ever queued.
            if (_logLevel != FileLoggerLevel.None)
            {
                using (Process p = Process.GetCurrentProcess())
                {
                    // For a process named host with id 1234 the file is host_1234.log, so
                    // concurrent processes write to separate files. Named before the writer
                    // starts, which opens it at once.
                    _logName = string.Format("{0}_{1}.log", p.ProcessName, p.Id);
                }
                _logWriter = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessQueue));
                _logWriter.IsBackground = true;
                _logWriter.Start();
            }
        }

        #endregion

        #region public methods

        public static void Log(FileLoggerLevel level, string format, params object[] args)
        {
            // string.Format runs before the level test, so a bad format string throws here even
            // for a message that would be filtered out.
            Log( level, string.Format(format, args));
        }

        public static void Log(FileLoggerLevel level, string message)
        {
            if (_instance._logLevel != FileLoggerLevel.None)
            {
                lock (_instance._logMe.SyncRoot)
                {
                    // Levels are cumulative bit masks: with Important (3) configured, Error (1)
                    // passes since 1 & 3 = 1, while Verbose (7) fails since 7 & 3 = 3.
                    if ((level & _instance._logLevel) == level)
                    {
                        _instance._logMe.Enqueue(new LogMessage(level, message));
                        // Signaling inside the same lock the writer uses for its empty test and
                        // Reset means a new message can't be missed between them.
                        _instance._mrLogWait.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms until the queue is empty; the last dequeued message may still be on
        /// its way to disk when it returns.
        /// </summary>
        public static void Flush()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(100);

                lock (_instance._logMe.SyncRoot)
                {
                    // if the queue is empty, return after lock releases
                    if (_instance._logMe.Count == 0)
                        break;
                }
            }
        }

        /// <summary>
        /// The writer exits after its current pass; messages still queued then are not written.
        /// </summary>
        public static void Stop()
        {
            _instance._processMessages = false;
            _instance._mrLogWait.Set();
        }

        void ProcessQueue()
        {
            StreamWriter sw = null;
            try
            {
                string filepath = Path.Combine(BaseSettings.DataPath, LogName);
                // Opened at once to write a separator line marking the start of this process's
                // entries.
                sw = File.AppendText(filepath);
				sw.WriteLine("------------------------------------------------------------------------");

                while (_processMessages)
                {
                    LogMessage result = null;
                    lock (_logMe.SyncRoot)
                    {
                        if (_logMe.Count > 0)
                        {
                            result = _logMe.Dequeue() as LogMessage;
                        }
                        else
                        {
                            _mrLogWait.Reset();
                        }
                    }
                    if (result != null)
                    {
                        if (sw == null)
                        {
                            sw = File.AppendText(filepath);
                        }
                        // Timestamps use yyyy/MM/dd HH:mm:ss.ff, down to hundredths of a second.
                        sw.WriteLine("{0} : {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ff"), result);
                    }
                    else
                    {
                        // Closes the file whenever the queue empties, so it is not held open
                        // between bursts of messages.
                        if (sw != null)
                        {
                            sw.Flush();
                            sw.Dispose();
                            sw = null;
                        }
                        _mrLogWait.WaitOne();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O failure ends the writer thread for the rest of the process, and with it
                // the logging: the queue is dropped, so Log stops queuing and Flush returns.
                Console.WriteLine(ex.Message);
                lock (_logMe.SyncRoot)
                {
                    _logLevel = FileLoggerLevel.None;
                    _logMe.Clear();
                }
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                }
            }
        }


        /// <summary>
        /// Cleans behind the app by deleting log files that are over LogAge days
        /// </summary>
        public static void CleanLogs()
        {
            try
            {
                FileLogger.Log(FileLoggerLevel.Verbose, "CleanLogs");
                // log maintenance - anything in log dir older than LogAge days, clean-up
                foreach (string file in Directory.GetFiles(BaseSettings.DataPath, "*.log"))
                {
                    // With LogAge 7, any .log file last written more than seven days ago is
                    // deleted, whichever process wrote it.
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(_instance._bs.LogAge * -1))
                    {
                        FileLogger.Log(FileLoggerLevel.Verbose, "Delete {0}", file);
                        File.Delete(file);
                    }

                }
            }
            catch (Exception ex)
            {
                // The first failure stops the loop, so later files stay until the next call.
                FileLogger.Log(FileLoggerLevel.Verbose, "CleanLogs Error: {0}", ex.Message);
            }
        }
        #endregion
    }
}
