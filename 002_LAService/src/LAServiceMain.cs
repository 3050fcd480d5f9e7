using System;
using System.Threading;
using System.ServiceProcess;
using Microsoft.Win32;

//XML reference

namespace LAService
{
    /// <summary>
    /// LA_Serviceクラス
    /// </summary>
    public class LAServiceMain : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// スレッドクラス
        /// </summary>
        private System.Threading.Thread clsTh;

        private LAControlThread clsLACtrl;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LAServiceMain()
        {
            // InitializeComponent turns AutoLog off, so the only start and stop entries in the
            // event log are those written through ApplicationLog.
            InitializeComponent();
        }

        /// <summary>
        /// サービス開始時の処理
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // The worker runs on its own thread so OnStart returns at once to the service control
            // manager. A start failure is only logged; OnStart still returns normally.
            try
            {
                clsLACtrl = new LAControlThread();
                clsTh = new Thread(new ThreadStart(clsLACtrl.ControlThread));
                clsTh.Name = "LAServiceMain - clsLACtrl.ControlThread";
                clsTh.Start();
            }
            catch (ThreadStartException)
            {
                ApplicationLog.Error("LAService", ApplicationLog.cThreadErrorMessage);
            }
            catch (OutOfMemoryException)
            {
                ApplicationLog.Error("LAService", ApplicationLog.cThreadErrorMessage);
            }
            catch (Exception)
            {
                ApplicationLog.Error("LAService", ApplicationLog.cThreadErrorMessage);
            }
        }

        /// <summary>
        /// サービス停止時の処理
        /// </summary>
        protected override void OnStop()
        {
            // clsTh is assigned only after clsLACtrl, so a non-null clsTh means clsLACtrl is set
            // too.
            if (clsTh != null)
            {
                clsLACtrl.Abort();
                clsTh.Abort();
            }

            ApplicationLog.AppStop();

            base.Dispose();
        }

        /// <summary>
        /// Disposeのオーバライド
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// サービスの各要素を初期化
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoLog = false;
            this.ServiceName = "LAService";
        }
    }
}
