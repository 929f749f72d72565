namespace LcdWriter.Service
{
    using System.ServiceProcess;

    /// <summary>
    /// Main Program definition.
    /// </summary> 
    internal static class Program
    {
        /// <summary>The main entry point for the process.</summary>
        private static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new LcdService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
