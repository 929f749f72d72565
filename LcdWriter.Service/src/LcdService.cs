/*
 * Runs as a Windows service that, on start, gets the shared display instance, initializes it and
 * only then creates the server; on stop it disposes the display and then the server. The
 * components container is disposed along with the service.
 */
namespace LcdWriter.Service
{
    using System.ComponentModel;
    using System.ServiceProcess;
    using LcdWriter.Shared;

    public class LcdService : ServiceBase
    {
        private System.ComponentModel.IContainer components;
        private LcdWriterServer server;
        private VacuumFluorescentDisplay vfd;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "LcdWriterService";
        }

        public LcdService()
        {
            InitializeComponent();
        }


        protected override void OnStart (string[] args)
        {
			// The display loads the session settings before any client can open a session.
			vfd = VacuumFluorescentDisplay.GetInstance();
			vfd.Initialize();
			server = new LcdWriterServer();
		}

        protected override void OnStop()
        {
            // Either field can still be null here if OnStart threw before assigning it.
            if (vfd != null)
            {
                vfd.Dispose();
            }
			if (server != null)
			{
				server.Dispose();
			}
		}
	}
}
