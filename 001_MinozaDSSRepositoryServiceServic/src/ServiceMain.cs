using System.ComponentModel;
using System.ServiceProcess;
using Minoza.DSS.RepositoryService.Core;

namespace Minoza.DSS.RepositoryService.Service
{
    public class ServiceMain : ServiceBase
    {
        private System.ComponentModel.IContainer components;

        private RepositoryServiceCore serviceCore;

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
            this.ServiceName = "RepositoryService";
        }


        public ServiceMain()
        {
            InitializeComponent();

            serviceCore = new RepositoryServiceCore();
            // Initialize runs while Main builds the service array, before ServiceBase.Run connects
            // to the service control manager, so it happens once per process, not on each start;
            // an exception here ends the process.
            serviceCore.Initialize();
        }

        /// <summary>
        /// 启动服务主流程
        /// </summary>
        protected override void OnStart(string[] args)
        {
            if (serviceCore != null)
            {
                serviceCore.StartService();
            }

        }

        /// <summary>
        /// 停止服务主流程
        /// </summary>
        protected override void OnStop()
        {
            if (serviceCore != null)
            {
                serviceCore.StopService();
            }

        }


    }
}
