namespace LcdWriter.Service
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    /// <summary>
    /// Installs LcdWriterService as a Windows service when InstallUtil runs on this program.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "LcdWriterService", StartType = ServiceStartMode.Automatic });
        }
    }
}
