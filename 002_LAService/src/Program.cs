using System.ServiceProcess;

namespace LAService
{
    static class Program
    {
        /// <summary>
        /// ServiceBase.Run blocks for the life of the process and hosts only LAServiceMain.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new LAServiceMain() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
