/*
 * User control that shows a message, a progress bar and a cancel button, all laid out in code. The
 * text and enable setters go through OnUI, so worker threads can update them. A click on the
 * cancel button is raised as CancelButtonClicked. The bar itself is handed out directly through
 * Progress.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    /// ダウンロード（処理）進捗表示（メッセージ、プログレスバー、キャンセルボタン）
    /// </summary>
    public class MTDownloadProgressUC : UserControl, IUpdateServiceUserControl
    {
        private readonly Label lblMessage = new Label { Name = "lblMessage" };
        private readonly ProgressBar prgProgress = new ProgressBar { Name = "prgProgress" };
        private readonly Button btnCancel = new Button { Name = "btnCancel" };

        public event EventHandler CancelButtonClicked;

        public MTDownloadProgressUC()
        {
            Size = new Size(418, 104);
            lblMessage.Location = new Point(30, 10);
            lblMessage.Size = new Size(370, 30);
            prgProgress.Location = new Point(30, 42);
            prgProgress.Size = new Size(370, 18);
            btnCancel.Location = new Point(313, 68);
            btnCancel.Size = new Size(87, 26);
            // With no subscribers the click does nothing; the handlers run on the UI thread.
            btnCancel.Click += delegate { if (CancelButtonClicked != null) CancelButtonClicked(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { lblMessage, prgProgress, btnCancel });
        }

        private void OnUI(MethodInvoker action)
        {
            // Invoke blocks the caller until the UI thread has run the action. Before the
            // control's handle exists, InvokeRequired is false and the action runs on the calling
            // thread.
            if (InvokeRequired) Invoke(action); else action();
        }

        public string DlgMessage
        {
            // The getters read the controls directly without marshalling.
            get { return lblMessage.Text; }
            set { OnUI(delegate { lblMessage.Text = value; }); }
        }

        public string CancelButtonText
        {
            get { return btnCancel.Text; }
            set { OnUI(delegate { btnCancel.Text = value; }); }
        }

        public bool CancelButtonEnable
        {
            get { return btnCancel.Enabled; }
            set { OnUI(delegate { btnCancel.Enabled = value; }); }
        }

        /// <summary>プログレスバー</summary>
        public ProgressBar Progress
        {
            // Callers on other threads must marshal their own updates, because the bar is returned
            // directly.
            get { return prgProgress; }
        }

        public IButtonControl getCloseButtonControl()
        {
            // The cancel button also serves as the close button through IButtonControl.
            return btnCancel;
        }
    }
}
