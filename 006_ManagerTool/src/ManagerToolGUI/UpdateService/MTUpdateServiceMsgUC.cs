/*
 * Shows an icon, a message and at most one of two buttons placed at the same spot, and raises
 * their clicks as events. Buttons chooses which button is visible, and ShowButtons applies that
 * choice. The constructor calls ShowButtons once, so under the default None both buttons start
 * hidden. Setters go through OnUI so they can be called from a worker thread, while getters read
 * the controls directly. MTDialogIcons maps a MessageBoxIcon to a system icon bitmap for this view
 * and for the confirm view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    /// 更新ダイアログのメッセージ表示（アイコン、メッセージ、OK／閉じるボタン）
    /// </summary>
    public class MTUpdateServiceMsgUC : UserControl, IUpdateServiceUserControl
    {
        /// <summary>表示するボタン</summary>
        public enum UpdtSvcMsgFormButtons
        {
            /// <summary>
            /// With None both buttons are hidden and getCloseButtonControl returns null.
            /// </summary>
            None = 0,
            OK = 1,
            Close = 2
        }

        private readonly PictureBox picIcon = new PictureBox();
        private readonly Label lblMessage = new Label { Name = "lblMessage" };
        private readonly Button btnOK = new Button { Name = "btnOK" };
        private readonly Button btnClose = new Button { Name = "btnClose" };
        private MessageBoxIcon _emIcon = MessageBoxIcon.None;
        private UpdtSvcMsgFormButtons _emButtons = UpdtSvcMsgFormButtons.None;

        public event EventHandler OKButtonClicked;
        public event EventHandler CloseButtonCliked;

        public MTUpdateServiceMsgUC()
        {
            Size = new Size(417, 141);
            picIcon.Location = new Point(16, 16);
            picIcon.Size = new Size(32, 32);
            lblMessage.Location = new Point(60, 16);
            lblMessage.Size = new Size(340, 76);
            btnOK.Location = new Point(314, 102);
            btnOK.Size = new Size(87, 26);
            // Same place and size as OK; at most one of the two is visible, so they never overlap
            // on screen.
            btnClose.Location = btnOK.Location;
            btnClose.Size = btnOK.Size;
            btnOK.Click += delegate { if (OKButtonClicked != null) OKButtonClicked(this, EventArgs.Empty); };
            btnClose.Click += delegate { if (CloseButtonCliked != null) CloseButtonCliked(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { picIcon, lblMessage, btnOK, btnClose });
            // Applies the initial None, hiding both buttons until Buttons is set.
            ShowButtons();
        }

        private void OnUI(MethodInvoker action)
        {
            // Invoke blocks until the UI thread has run the delegate, so a setter returns only
            // after the control has changed; on the UI thread the delegate runs inline.
            if (InvokeRequired) Invoke(action); else action();
        }

        public string DlgMessage
        {
            get { return lblMessage.Text; }
            set { OnUI(delegate { lblMessage.Text = value; }); }
        }

        public string OKButtonText
        {
            get { return btnOK.Text; }
            set { OnUI(delegate { btnOK.Text = value; }); }
        }

        public string CloseButtonText
        {
            get { return btnClose.Text; }
            set { OnUI(delegate { btnClose.Text = value; }); }
        }

        public new MessageBoxIcon Icon
        {
            get { return _emIcon; }
            set
            {
                // Stored on the calling thread; only the image change is marshalled to the UI
                // thread.
                _emIcon = value;
                OnUI(delegate { picIcon.Image = MTDialogIcons.Get(value); });
            }
        }

        public UpdtSvcMsgFormButtons Buttons
        {
            get { return _emButtons; }
            set
            {
                _emButtons = value;
                // ShowButtons reads _emButtons, so the field has to be assigned before it runs.
                OnUI(ShowButtons);
            }
        }

        private void ShowButtons()
        {
            // Each comparison is exact: for example, Close (2) shows only btnClose, and None (0)
            // hides both buttons.
            btnOK.Visible = _emButtons == UpdtSvcMsgFormButtons.OK;
            btnClose.Visible = _emButtons == UpdtSvcMsgFormButtons.Close;
        }

        public IButtonControl getCloseButtonControl()
        {
            // Matches the visible button, so the host's close action never targets a hidden
            // button; with None it returns null.
            return _emButtons == UpdtSvcMsgFormButtons.OK ? btnOK : _emButtons == UpdtSvcMsgFormButtons.Close ? btnClose : null;
        }
    }

    /// <summary>
    /// メッセージアイコン（MessageBoxIcon → システムアイコン）
    /// </summary>
    internal static class MTDialogIcons
    {
        /// <summary>
        /// In MessageBoxIcon, Hand and Stop share Error's value, Warning shares Exclamation's and
        /// Information shares Asterisk's, so those names map here too. Any other value, None
        /// included, returns null. Each call creates a new bitmap.
        /// </summary>
        public static Image Get(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Asterisk: return SystemIcons.Information.ToBitmap();
                case MessageBoxIcon.Exclamation: return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                default: return null;
            }
        }
    }
}
