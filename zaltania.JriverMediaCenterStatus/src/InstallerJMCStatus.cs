using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using MediaCenter;
using System.Reflection;
using LcdWriter.Shared;

namespace zaltania.JriverMediaCenterStatus
{
  [RunInstaller(true)]
  public class InstallerJMCStatus : Installer
  {
    private System.ComponentModel.IContainer components = null;

    public InstallerJMCStatus()
    {
      InitializeComponent();
    }

    protected override void OnCommitted(System.Collections.IDictionary savedState)
    {
      base.OnCommitted(savedState);

      //Register the COM component
      try 
      {
        RegistrationServices RegSrv = new RegistrationServices();
        if (!RegSrv.RegisterAssembly(typeof(MainInterface).Assembly, AssemblyRegistrationFlags.SetCodeBase)) 
        {
          throw new System.Configuration.Install.InstallException("Failed to register for COM interop.");
        }
      }
      catch (Exception ex)
      {
        FileLogger.Log(FileLoggerLevel.Error, ex.ToString());
        // the failure ends the install instead of passing for success
        throw;
      }
      finally
      {
        // installutil ends the process next: write out the log first
        FileLogger.Flush();
      }
    }

    public override void Uninstall(System.Collections.IDictionary savedState)
    {
      //Remove the COM component
      RegistrationServices RegSrv = new RegistrationServices();
      try {
        if (!RegSrv.UnregisterAssembly(typeof(MainInterface).Assembly))
        {
          throw new System.Configuration.Install.InstallException("Failed to unregister for COM interop.");
        }
      }
      catch (Exception ex)
      {
        FileLogger.Log(FileLoggerLevel.Error, ex.ToString());
      }
      FileLogger.Flush();

      base.Uninstall(savedState);
    }

    //We should always be disposing anything we create
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
