using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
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

        private object lockObj = new object();

        public MyInstaller()
		{
			InitializeComponent();
            FileLogger.Log(FileLoggerLevel.Important, "Start");
		}

        private void WriteLine(string text, params object[] values)
        {
            WriteLine(string.Format(text, values));
        }

        private void WriteLine(string text)
        {
        }

        private void InstallUtil(bool install)
        {
        }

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
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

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

            base.Uninstall(savedState);
        }

    }
}
