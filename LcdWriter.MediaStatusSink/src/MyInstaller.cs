/*
 * Installer run by InstallUtil that, after commit, registers the SessionAggregator assembly for
 * COM with its code base and then runs InstallUtil on LcdWriterService.exe from the same folder;
 * Uninstall unregisters and runs InstallUtil with /u. Output from that child process arrives
 * through AsyncProcess events and is written to FileLogger under a lock, and the log is flushed
 * before control returns to InstallUtil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using LcdWriter.Shared;


namespace LcdWriter
{
    [RunInstaller(true)]
    public class MyInstaller : Installer
    {
        private System.ComponentModel.IContainer components;

		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
		}
		#endregion

        /// <summary>
        /// Serializes log writes, so progress lines and the completion output are written one at a
        /// time.
        /// </summary>
        private object lockObj = new object();

        public MyInstaller()
		{
			InitializeComponent();
            FileLogger.Log(FileLoggerLevel.Important, "Start");
		}

        /// <summary>
        /// Formats first, so the values must match the placeholders in text or string.Format
        /// throws.
        /// </summary>
        private void WriteLine(string text, params object[] values)
        {
            WriteLine(string.Format(text, values));
        }

        private void WriteLine(string text)
        {
            lock (lockObj)
            {
                FileLogger.Log(FileLoggerLevel.Important, text);
            }
        }

        // Runs the framework's InstallUtil on the service beside this assembly, to install it or,
        // with /u, to remove it, and writes each line it prints to the log.
        private void InstallUtil(bool install)
        {
            string installUtil = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "InstallUtil.exe");
            string service = Path.Combine(Path.GetDirectoryName(typeof(SessionAggregator).Assembly.Location), "LcdWriterService.exe");

            // Uninstall prefixes "/u " and the service path is quoted so a folder with spaces
            // stays one argument; for install the argument is just the quoted path.
            AsyncProcess process = new AsyncProcess(installUtil, string.Format("{0}\"{1}\"", install ? string.Empty : "/u ", service));
            process.ProgressChanged += new AProgressChangedEventHandler(process_ProgressChanged);
            process.ProcessComplete += new AProcessCompletedEventHandler(process_ProcessComplete);
            WriteLine("{0} {1}", installUtil, install ? "install" : "uninstall");
            process.Run();
        }

        private void process_ProgressChanged(object sender, AProgressChangedEventArgs e)
        {
            WriteLine(e.Status);
        }

        private void process_ProcessComplete(object sender, AProcessCompletedEventArgs e)
        {
            if (e.Error != null)
                WriteLine(e.Error.ToString());
            // Splitting on both CR and LF with empty entries removed turns each CRLF into a single
            // break; a null Result becomes an empty string and logs nothing.
            foreach (string line in Convert.ToString(e.Result).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                WriteLine(line);
        }

        /// <summary>
        /// COM registration happens at commit, and the service is installed only if
        /// RegisterAssembly reports true; a false result becomes an InstallException, which is
        /// logged and rethrown like any other error.
        /// </summary>
        protected override void OnCommitted(IDictionary savedState)
        {
            base.OnCommitted(savedState);

            try
            {
                RegistrationServices regAsm = new RegistrationServices();
                bool result = regAsm.RegisterAssembly(typeof(SessionAggregator).Assembly,
                    AssemblyRegistrationFlags.SetCodeBase);

                if (!result)
                    throw new InstallException("Failed to register for COM interop.");
                else
                   InstallUtil(true);
            }
            catch (Exception e)
            {
                FileLogger.Log(FileLoggerLevel.Error, e.ToString());
                // the failure ends the install instead of passing for success
                throw;
            }
            finally
            {
                // installutil ends the process next: write out the log first
                FileLogger.Flush();
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        /// <summary>
        /// Errors are logged and swallowed, so base.Uninstall still runs after a failed
        /// unregistration; the service is uninstalled only when UnregisterAssembly reports true.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            RegistrationServices regAsm = new RegistrationServices();
            try
            {
                bool result = regAsm.UnregisterAssembly(typeof(SessionAggregator).Assembly);

                if (!result)
                    throw new InstallException("Failed to unregister for COM interop.");
                else
                    InstallUtil(false);
            }
            catch (Exception e)
            {
                FileLogger.Log(FileLoggerLevel.Error, e.ToString());
            }
            FileLogger.Flush();

            base.Uninstall(savedState);
        }

    }
}
