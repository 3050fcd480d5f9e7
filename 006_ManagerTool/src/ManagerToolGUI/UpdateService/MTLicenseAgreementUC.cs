/*
 * Shows a message, an agree/not-agree radio pair and two buttons, and passes the two button clicks
 * on to the host as events. The confirm button starts disabled with not-agree checked. A
 * CheckedChanged handler on the agree option keeps the button's enabled state equal to that
 * option's checked state. The constructor only sets positions and sizes; all texts come from
 * outside through the string properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    /// ソフトウェア使用許諾（同意する／同意しない、今すぐダウンロード／キャンセル）
    /// </summary>
    /// <remarks>「今すぐダウンロード」は「同意する」を選んだときだけ押せる。</remarks>
    public class MTLicenseAgreementUC : UserControl, IUpdateServiceUserControl
    {
        private readonly Label lblMessage = new Label { Name = "lblMessage" };
        private readonly RadioButton rdoAgree = new RadioButton { Name = "rdoAgree" };
        private readonly RadioButton rdoNotAgree = new RadioButton { Name = "rdoNotAgree" };
        private readonly Button btnYes = new Button { Name = "btnYes" };
        private readonly Button btnCancel = new Button { Name = "btnCancel" };

        public event EventHandler YesButtonCliked;
        public event EventHandler CancelButtonCliked;

        public MTLicenseAgreementUC(string strLanguage)
        {
            Size = new Size(417, 160);
            lblMessage.Location = new Point(16, 16);
            lblMessage.Size = new Size(384, 34);
            rdoAgree.Location = new Point(24, 56);
            rdoAgree.Size = new Size(376, 22);
            rdoNotAgree.Location = new Point(24, 82);
            rdoNotAgree.Size = new Size(376, 22);
            // Not-agree starts checked so the pair begins in the refused state; because both radio
            // buttons sit in the same container, checking agree clears it.
            rdoNotAgree.Checked = true;
            btnYes.Location = new Point(190, 120);
            btnYes.Size = new Size(117, 26);
            // Must start disabled to match the initial not-agree choice, since the handler below
            // only runs when the choice changes.
            btnYes.Enabled = false;
            btnCancel.Location = new Point(314, 120);
            btnCancel.Size = new Size(87, 26);
            // CheckedChanged fires both when agree becomes checked and when it becomes unchecked,
            // so the button follows the choice either way.
            rdoAgree.CheckedChanged += delegate { btnYes.Enabled = rdoAgree.Checked; };
            // The null check skips raising the event when no handler is attached.
            btnYes.Click += delegate { if (YesButtonCliked != null) YesButtonCliked(this, EventArgs.Empty); };
            btnCancel.Click += delegate { if (CancelButtonCliked != null) CancelButtonCliked(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { lblMessage, rdoAgree, rdoNotAgree, btnYes, btnCancel });
        }

        public string DlgMessage
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string YesButtonText
        {
            get { return btnYes.Text; }
            set { btnYes.Text = value; }
        }

        public string CancelButtonText
        {
            get { return btnCancel.Text; }
            set { btnCancel.Text = value; }
        }

        public string AgreeRadioButtonText
        {
            get { return rdoAgree.Text; }
            set { rdoAgree.Text = value; }
        }

        public string NotAgreeRadioButtonText
        {
            get { return rdoNotAgree.Text; }
            set { rdoNotAgree.Text = value; }
        }

        /// <summary>
        /// Gives the host the cancel button as the control that closes this view.
        /// </summary>
        public IButtonControl getCloseButtonControl()
        {
            return btnCancel;
        }
    }
}
