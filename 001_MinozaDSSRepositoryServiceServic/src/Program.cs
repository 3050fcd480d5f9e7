using System.ServiceProcess;
using Minoza.DSS.RepositoryService.Core;
using Minoza.DSS.RepositoryService.Service;

namespace Minoza.DSS.RepositoryService.Service
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[] { new ServiceMain() };
            // Run blocks until every service in the array has stopped; Main returns only then.
            ServiceBase.Run(servicesToRun);
        }
    }
}
