/*
 * Registers the LcdWriter event source under the Application log when the assembly runs through an
 * install tool. RunInstaller(true) lets those tools find this class, and InitializeComponent hands
 * the event log installer to Installers, which runs it.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using System.Diagnostics;
using System.Configuration;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters.Binary;

namespace LcdWriterConfig {
  [RunInstaller(true)]
  public class InstallerLW : System.Configuration.Install.Installer {

    private System.Diagnostics.EventLogInstaller eventLogInstaller1;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public InstallerLW() {
      // This call is required by the Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      this.eventLogInstaller1 = new System.Diagnostics.EventLogInstaller();
      // 
      // eventLogInstaller1
      // 
      this.eventLogInstaller1.Log = "Application";
      this.eventLogInstaller1.Source = "LcdWriter";
      // 
      // InstallerLW
      // 
      this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                                                                              this.eventLogInstaller1});

    }
    #endregion

  }
}
