using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Runtime.Remoting;
using System.Reflection;

using System.Threading;

using System.Net;
using System.Management;

using LcdWriter.SDK;
using LcdWriter.Shared.SDK;

namespace LcdWriter.Shared
{
    public sealed class VacuumFluorescentDisplay : IDisposable
    {
        public const string ICON_KEY = "Icon";

        private const long pollTime = 250;

        #region LCD members

        private readonly object lockMe = new object();
        private ILcdWriter disp = null;
        private IRemoteControl _remote = null;
        private String writerName = string.Empty;

        public IRemoteControl Remote
        {
            get { return this._remote; }
        }

        private bool standby = false;
        private DateTime initTime;
        private DateTime sTime;
        private Timer renderTimer = null;
        private int renderCount = 1;
        private String lineOne = string.Empty;
        private String lineTwo = string.Empty;
        private object objStandbyLock = new Object();
        private bool keepAwake = false;

        private LcdIconCollection lic = new LcdIconCollection();

        #endregion

        #region Registery Monitors

        private WqlEventQuery query;
        private ManagementEventWatcher watcher;

        private WqlEventQuery shutquery;
        private ManagementEventWatcher shutwatcher;

        private RegistryListener regL;

        #endregion

        private string ID;

        private static VacuumFluorescentDisplay instance = new VacuumFluorescentDisplay();

        public static VacuumFluorescentDisplay GetInstance()
        {
            return instance;
        }

        private VacuumFluorescentDisplay()
        {
            try
            {
                ID = Guid.NewGuid().ToString();

                WriteInfo("Construct VFD");

                //Register so that power events can be trapped
                query = new WqlEventQuery("Win32_PowerManagementEvent");
                watcher = new ManagementEventWatcher(query);
                watcher.EventArrived += new EventArrivedEventHandler(PowerEvent);
                watcher.Start();

                //Register so that shutdown events can be trapped
                shutquery = new WqlEventQuery("Win32_ComputerShutdownEvent");
                shutwatcher = new ManagementEventWatcher(shutquery);
                shutwatcher.EventArrived += new EventArrivedEventHandler(ShutDownEvent);
                shutwatcher.Start();

                regL = new RegistryListener(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\zaltaNia\\LcdWriter", false);
                regL.RegChange += new RegistryListener.RegistryChange(regL_RegChange);
                regL.start();

                WriteInfo("VFD Init");
            }
            catch (Exception ex)
            {
                WriteError(ex);
                throw;
            }
        }

        ~VacuumFluorescentDisplay()
        {
            Dispose(false);
        }

        private void LoadWriter()
        {
            if (string.IsNullOrEmpty(writerName) == false)
            {
                //Sample Param
                //  writerName=LcdWriter.HD44780.HD44780, HD44780, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null

                int idxOfWriter = writerName.IndexOf(",");
                String strWriter = writerName.Substring(0, idxOfWriter);
                String strWriterDll = writerName.Substring(idxOfWriter + 1);

                if (disp == null || disp.GetType().FullName != strWriter.Trim())
                {
                    lock (lockMe)
                    {
                        if (disp != null)
                            disp.Dispose();
                        Assembly asmWriter = Assembly.Load(strWriterDll.Trim());
                        disp = (ILcdWriter)asmWriter.CreateInstance(strWriter);

                        _remote = disp as IRemoteControl;
                    }
                }
            }
        }

        /// <summary>
        /// Read all settings from registry
        /// </summary>
        private void ReadSettings()
        {
            Microsoft.Win32.RegistryKey regFile = null;
            Microsoft.Win32.RegistryKey regIcon = null;

            try
            {
                WriteInfo("ReadSettings");

                //Read in the configureable settings
                SessionTracker.LoadSettings();

                //Read in the System settings
                regFile = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\zaltaNia\\LcdWriter");
                if (regFile != null)
                {
                    renderCount = Convert.ToInt32(regFile.GetValue("renderCount", 1));

                    // Init the plugin we are gonna use
                    writerName = Convert.ToString(regFile.GetValue("writer", "LcdWriter.HD44780.HD44780, HD44780, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
                }
            }
            catch (Exception ex)
            {
                WriteError(ex);
                throw;
            }
            finally
            {
                if (regFile != null)
                    regFile.Close();
            }

            //Pick up the icons
            try
            {
                regFile = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\zaltaNia\\LcdWriter");
                regIcon = regFile.OpenSubKey(ICON_KEY);
                // read again on every Initialize; without an Icon key there are no icons
                lic.Clear();
                if (regIcon != null)
                {
                    foreach (string iconName in regIcon.GetValueNames())
                    {
                        IconType iType = (IconType)Enum.Parse(typeof(IconType), iconName, true);
                        byte[] iPixel = (byte[])regIcon.GetValue(iconName);
                        lic.Add(new LcdIcon(iType, iPixel));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteError(ex);
                throw;
            }
            finally
            {
                if (regIcon != null)
                    regIcon.Close();
                if (regFile != null)
                    regFile.Close();
            }
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called to run the VacuumFluorescentDisplay cleanup
        /// </summary>
        /// <param name="disposing">Are we actually disposing, or closing?</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (regL != null)
                {
                    regL.RegChange -= new RegistryListener.RegistryChange(regL_RegChange);
                    regL.stop();
                }

                if (watcher != null)
                {
                    watcher.Stop();
                    watcher.Dispose();
                }

                if (shutwatcher != null)
                {
                    shutwatcher.Stop();
                    shutwatcher.Dispose();
                }

                if (disp != null)
                {
                    disp.Dispose();
                }

                if (renderTimer != null)
                {
                    renderTimer.Dispose();
                }
            }
        }

        /// <summary>
        /// Initializes the rendering process
        /// </summary>
        public void Initialize()
        {
            try
            {
                WriteInfo("Initialize");

                StartRenderer();

                standby = false;
                initTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Renders data to the device playing nice with the standby event.
        /// </summary>
        /// <param name="firstLine">First line of text</param>
        /// <param name="secondLine">Second line of text</param>
        private void RenderText(String firstLine, String secondLine)
        {
            // Make sure we are not handling standby
            lock (objStandbyLock)
            {
                if (standby)
                    Initialize();
            }

            if (firstLine != null && firstLine != lineOne)
            {
                if (disp != null)
                {
                    if (firstLine.Length > disp.GetColumns())
                    {
                        disp.SetString(0, firstLine, true, " * ", pollTime, 2);
                    }
                    else
                    {
                        disp.SetString(0, firstLine, false, string.Empty, pollTime, 0);
                    }
                }

                lineOne = firstLine;
            }

            if (secondLine != null && secondLine != lineTwo && disp != null)
            {
                disp.SetString(1, secondLine, false, string.Empty, pollTime, 0);

                lineTwo = secondLine;
            }
        }

        /// <summary>
        /// Maintains Session parsing and calls the render methods.
        /// </summary>
        /// <param name="notUsed"></param>
        private void RenderThread(object notUsed)
        {
            string firstLine = string.Empty;
            string secondLine = string.Empty;

            try
            {
                List<String> curText = SessionTracker.GetDisplayText();
                firstLine = curText[0];
                secondLine = curText[1];

                RenderText(firstLine, secondLine);

                if (disp != null)
                {
                    for (int loop = 0; loop < renderCount; loop++)
                    {
                        disp.Render();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteError(ex);
            }
        }

        /// <summary>
        /// Init plugin and start up the renderer to talk to the VacuumFluorescentDisplay
        /// </summary>
        private void StartRenderer()
        {
            try
            {
                WriteInfo("StartRenderer");

                ReadSettings();
                LoadWriter();

                disp.Init();

                disp.SetIcons(lic);

                disp.SetString(0, lineOne, false, string.Empty, pollTime, 0);
                disp.SetString(1, lineTwo, false, string.Empty, pollTime, 0);

                if (renderTimer == null)
                    renderTimer = new Timer(new TimerCallback(RenderThread), null, 1, pollTime);
                else
                    renderTimer.Change(1, pollTime);
            }
            catch (Exception ex)
            {
                WriteError(ex);
                throw;
            }
        }

        #region WMI Actions

        /// <summary>
        /// Power event has been triggered. (Suspend/Resume)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PowerEvent(object sender, EventArrivedEventArgs e)
        {
            PropertyData pd = e.NewEvent.Properties["EventType"];

            WriteInfo("PowerEvent: " + pd.Value);

            int intEvent = Convert.ToInt32(pd.Value);
            switch (intEvent)
            {
                // - Suspend
                case 4:
                    {
                        lock (renderTimer)
                        {
                            // Stop Render thread
                            renderTimer.Change(Timeout.Infinite, Timeout.Infinite);

                            lock (objStandbyLock)
                            {
                                standby = true;
                            }

                            sTime = DateTime.Now;

                            // Call standby
                            disp.Standby();
                        }
                        break;
                    }
                // - ResumeAutomatic
                case 18:
                    {
                        // Windows does not ensure wake up events occur in the appropriate order so we have to wait for
                        // the services to start
                        Thread.Sleep(5000);

                        lock (objStandbyLock)
                            Initialize();

                        SageWriterSettings objSettings = new SageWriterSettings();
                        if (objSettings.MonitorSageService)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(CheckSageService), DateTime.Now);
                        }
                        break;
                    }
                // - ResumeSuspend
                case 7:
                    {
                        lock (objStandbyLock)
                        {
                            if (standby)
                            {
                                // Windows does not ensure wake up events occur in the appropriate order so we have to wait for
                                // the services to start
                                Thread.Sleep(5000);

                                Initialize();

                                SageWriterSettings objSettings = new SageWriterSettings();
                                if (objSettings.MonitorSageService)
                                {
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(CheckSageService), DateTime.Now);
                                }
                            }
                        }
                        break;
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Threaded method to check the Sage service running under windows. If it's not resumed in the expected time, we 
        /// bounce the Sage Service
        /// </summary>
        /// <param name="objTimes"></param>
        public void CheckSageService(object objTimes)
        {
            DateTime dtResumeTime = (DateTime)objTimes;

            bool sageOnline = false;
            
            //Get the settings so we can start checking the Sage Server service.
            SageWriterSettings objSettings = new SageWriterSettings();
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Credentials = new NetworkCredential(objSettings.Username, objSettings.Password);

                    // Request the Sage Homepage which should be protected under normal circumstances.
                    string strContents = wc.DownloadString(string.Format("{0}/sage/Home", objSettings.Webserver));
                    if (string.IsNullOrEmpty(strContents) == true)
                        sageOnline = true;
                }
            }
            catch (Exception)
            {
                sageOnline = true;
            }

            if (sageOnline == true)
            {
                // Do we any more delays before we attempt to reset the Sage service.
                // Wait while Sage brings itself online.
                if (dtResumeTime.AddSeconds(objSettings.AllowedTimeout) > DateTime.Now)
                {
                    Thread.Sleep(1000);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(CheckSageService), dtResumeTime);
                    return;
                }

                try
                {
                    BaseSettings.SetSystemRequred();
                    WriteInfo("SetSystemRequred");

                    lock (lockMe)
                    {
                        keepAwake = true;
                    }
                    ThreadPool.QueueUserWorkItem(new WaitCallback(KeepMachineAwake));

                    // Restart the service.
                    WriteInfo("Restarting the Sage service");

                    try
                    {
                        RunProcess("NET", string.Format("STOP \"{0}\"", StripQuotes(objSettings.SageServiceName)));
                    }
                    catch (Exception ex)
                    {
                        WriteError(ex);
                    }

                    try
                    {
                        RunProcess("NET", string.Format("START \"{0}\"", StripQuotes(objSettings.SageServiceName)));
                    }
                    catch (Exception ex)
                    {
                        WriteError(ex);
                    }
                }
                finally
                {
                    Thread.Sleep(60000);
                    BaseSettings.ClearSystemRequred();
                    WriteInfo("ClearSystemRequred");
                    lock (lockMe)
                    {
                        keepAwake = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes quotes so a value stays a single command line argument
        /// </summary>
        /// <param name="value"></param>
        private static string StripQuotes(string value)
        {
            return (value ?? string.Empty).Replace("\"", string.Empty);
        }

        /// <summary>
        /// Call the windows method to keep the system awake.
        /// </summary>
        /// <param name="notUsed"></param>
        private void KeepMachineAwake(object notUsed)
        {
            BaseSettings.CreateWakeUpEvent(10);

            bool stayAwake;
            lock (lockMe)
            {
                stayAwake = keepAwake;
            }

            if (stayAwake == true)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(KeepMachineAwake));
                return;
            }

            WriteInfo("KeepMachineAwake done");
        }

        /// <summary>
        /// Run a windows process with given arguments and wait until its completed before exiting
        /// </summary>
        /// <param name="sExe"></param>
        /// <param name="sArgs"></param>
        private void RunProcess(string sExe, string sArgs)
        {
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = sExe;
                proc.StartInfo.Arguments = sArgs;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.CreateNoWindow = true;

                //Run and wait
                proc.Start();
                proc.WaitForExit();
            }
        }

        /// <summary>
        /// Shutdown Event has been recieved. Clean up.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShutDownEvent(object sender, EventArrivedEventArgs e)
        {
            WriteInfo("LcdWriterService Shutdown");
        }

        #endregion

        private void regL_RegChange(string regValue)
        {
            WriteInfo("Settings Change");

            // Restart Initalization
            lock (objStandbyLock)
            {
                Initialize();
            }
        }

        #region Logging Methods

        /// <summary>
        /// Used to write an error message to the event log
        /// </summary>
        /// <param name="Message"></param>
        private void WriteError(string Message)
        {
            WriteEvent(Message, EventLogEntryType.Error);
        }

        /// <summary>
        /// Used by the exception reporting mechanism to log service errors
        /// </summary>
        /// <param name="ex"></param>
        private void WriteError(Exception ex)
        {
            WriteEvent(ex.ToString(), EventLogEntryType.Error);
        }

        /// <summary>
        /// Used to log information messages to the event log
        /// </summary>
        /// <param name="Message"></param>
        private void WriteInfo(string Message)
        {
            WriteEvent(Message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Centralized method to log to file and event log based on the EventLogEntryType type
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="eType"></param>
        private void WriteEvent(string Message, EventLogEntryType eType)
        {
            try
            {
                if (eType == EventLogEntryType.Error || eType == EventLogEntryType.Warning)
                    FileLogger.Log(FileLoggerLevel.Error, "{0} - {1}", Message, ID);
                else
                    FileLogger.Log(FileLoggerLevel.Important, "{0} - {1}", Message, ID);

                EventLog.WriteEntry("LcdWriter", string.Format("{0} - {1}", Message, ID), eType);
            }
            catch(Exception)
            { }
        }

        #endregion
    }
}
