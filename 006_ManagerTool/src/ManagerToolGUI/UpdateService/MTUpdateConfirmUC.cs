/*
 * Lays out an icon, a message, a description viewer, a file-size label and yes/cancel buttons, and
 * raises the two button clicks as events for the host. Setting InfoXmlDoc hands the document to
 * the embedded viewer and renders it at once. The viewer picks its template using the language
 * passed to the constructor. Icon stores the chosen MessageBoxIcon and shows the matching system
 * image through MTDialogIcons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    /// 更新確認（新しいバージョンの説明、ファイルサイズ、はい／キャンセル）
    /// </summary>
    public class MTUpdateConfirmUC : UserControl, IUpdateServiceUserControl
    {
        private readonly PictureBox picIcon = new PictureBox();
        private readonly Label lblMessage = new Label { Name = "lblMessage" };
        private readonly MTXmlViewerUC ucInfo = new MTXmlViewerUC();
        private readonly Label lblFileSize = new Label { Name = "lblFileSize" };
        private readonly Button btnYes = new Button { Name = "btnYes" };
        private readonly Button btnCancel = new Button { Name = "btnCancel" };
        /// <summary>
        /// Kept apart from the PictureBox, which holds only the image, so the Icon getter can
        /// return the chosen value.
        /// </summary>
        private MessageBoxIcon _emIcon = MessageBoxIcon.None;

        public event EventHandler YesButtonClicked;
        public event EventHandler CancelButtonClicked;

        public MTUpdateConfirmUC(string strLanguage)
        {
            Size = new Size(417, 300);
            picIcon.Location = new Point(16, 16);
            picIcon.Size = new Size(32, 32);
            lblMessage.Location = new Point(60, 16);
            lblMessage.Size = new Size(340, 34);
            ucInfo.Location = new Point(60, 54);
            ucInfo.Size = new Size(340, 170);
            // Set here so that it is in place before InfoXmlDoc is assigned, because showHtml
            // reads it to choose the template.
            ucInfo.strLanguage = strLanguage;
            lblFileSize.Location = new Point(60, 230);
            lblFileSize.Size = new Size(340, 30);
            btnYes.Location = new Point(220, 264);
            btnYes.Size = new Size(87, 26);
            btnCancel.Location = new Point(314, 264);
            btnCancel.Size = new Size(87, 26);
            btnYes.Click += delegate { if (YesButtonClicked != null) YesButtonClicked(this, EventArgs.Empty); };
            btnCancel.Click += delegate { if (CancelButtonClicked != null) CancelButtonClicked(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { picIcon, lblMessage, ucInfo, lblFileSize, btnYes, btnCancel });
        }

        /// <summary>新しいバージョンの説明</summary>
        public XmlDocument InfoXmlDoc
        {
            get { return ucInfo.xdocData; }
            set
            {
                ucInfo.xdocData = value;
                // Renders immediately; assigning xdocData on the viewer alone would leave the
                // previous text on screen.
                ucInfo.showHtml();
            }
        }

        public string DlgMessage
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string FileSize
        {
            get { return lblFileSize.Text; }
            set { lblFileSize.Text = value; }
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

        /// <summary>
        /// Values that MTDialogIcons does not map, such as None, yield null and clear the picture.
        /// </summary>
        public new MessageBoxIcon Icon
        {
            get { return _emIcon; }
            set
            {
                _emIcon = value;
                picIcon.Image = MTDialogIcons.Get(value);
            }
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
