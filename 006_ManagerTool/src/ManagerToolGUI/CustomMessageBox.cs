using System.Drawing;
using System.Windows.Forms;
using GlossaryLibrary;
using ManagerTool.Configuration;
using ManagerTool.Properties;


namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// Modal Yes/No box that is built only through Show. Esc closes it with Cancel rather than No.
    /// </summary>
    public class CustomMessageBox : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox _pctIcon;
        private System.Windows.Forms.Label _lblBorder;
        private System.Windows.Forms.Button _btnYes;
        private System.Windows.Forms.Button _btnNo;
        private System.Windows.Forms.Label _lblMainMsg;
        private System.Windows.Forms.Label _lblSubMsg;
        private System.Windows.Forms.Label _lblBar;

        string _strAppName = "System Configuration Program";
        string _strYes    = "Yes";
        string _strNo = "No";

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            this._pctIcon = new System.Windows.Forms.PictureBox();
            this._lblBorder = new System.Windows.Forms.Label();
            this._btnYes = new System.Windows.Forms.Button();
            this._btnNo = new System.Windows.Forms.Button();
            this._lblMainMsg = new System.Windows.Forms.Label();
            this._lblSubMsg = new System.Windows.Forms.Label();
            this._lblBar = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._pctIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // _pctIcon
            // 
            this._pctIcon.Location = new System.Drawing.Point(12, 12);
            this._pctIcon.Name = "_pctIcon";
            this._pctIcon.Size = new System.Drawing.Size(40, 40);
            this._pctIcon.TabIndex = 0;
            this._pctIcon.TabStop = false;
            // 
            // _lblBorder
            // 
            this._lblBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._lblBorder.Location = new System.Drawing.Point(2, 75);
            this._lblBorder.Name = "_lblBorder";
            this._lblBorder.Size = new System.Drawing.Size(590, 3);
            this._lblBorder.TabIndex = 2;
            // 
            // _btnYes
            // 
            this._btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this._btnYes.Location = new System.Drawing.Point(206, 88);
            this._btnYes.Name = "_btnYes";
            this._btnYes.Size = new System.Drawing.Size(80, 22);
            this._btnYes.TabIndex = 0;
            this._btnYes.Text = "Yes";
            this._btnYes.UseVisualStyleBackColor = true;
            this._btnYes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CustomMessageBox_KeyDown);
            // 
            // _btnNo
            // 
            this._btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this._btnNo.Location = new System.Drawing.Point(306, 88);
            this._btnNo.Name = "_btnNo";
            this._btnNo.Size = new System.Drawing.Size(80, 22);
            this._btnNo.TabIndex = 1;
            this._btnNo.Text = "No";
            this._btnNo.UseVisualStyleBackColor = true;
            this._btnNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CustomMessageBox_KeyDown);
            // 
            // _lblMainMsg
            // 
            this._lblMainMsg.Location = new System.Drawing.Point(64, 12);
            this._lblMainMsg.Name = "_lblMainMsg";
            this._lblMainMsg.Size = new System.Drawing.Size(520, 15);
            this._lblMainMsg.TabIndex = 3;
            this._lblMainMsg.Text = "MainMsg";
            // 
            // _lblSubMsg
            // 
            this._lblSubMsg.Location = new System.Drawing.Point(110, 33);
            this._lblSubMsg.Name = "_lblSubMsg";
            this._lblSubMsg.Size = new System.Drawing.Size(453, 40);
            this._lblSubMsg.TabIndex = 4;
            this._lblSubMsg.Text = "SubMsg";
            // 
            // _lblBar
            // 
            this._lblBar.Location = new System.Drawing.Point(88, 33);
            this._lblBar.Name = "_lblBar";
            this._lblBar.Size = new System.Drawing.Size(15, 19);
            this._lblBar.TabIndex = 6;
            this._lblBar.Text = "-";
            this._lblBar.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CustomMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 120);
            this.Controls.Add(this._lblBar);
            this.Controls.Add(this._lblSubMsg);
            this.Controls.Add(this._lblMainMsg);
            this.Controls.Add(this._btnNo);
            this.Controls.Add(this._btnYes);
            this.Controls.Add(this._lblBorder);
            this.Controls.Add(this._pctIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CustomMessageBox";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CustomMessageBox_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this._pctIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Private so that Show is the only way to create it, and Show fills in the text, icon and
        /// message before the box is displayed.
        /// </summary>
        private CustomMessageBox()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the system message-box font replaces the designer
            // font on both message labels.
            InitForm();
        }

        //----------------------------------------
        //
        //  静的メンバ
        //
        //----------------------------------------

        public static DialogResult Show(string strMainMsg, string strSubMsg, string strTitle, MessageBoxButtons mbButton, MessageBoxIcon mbIcon)
        {
            CustomMessageBox frm = new CustomMessageBox();
        
            // Must run before SetButton, which copies _strYes and _strNo onto the buttons. In the
            // other order the English defaults would show.
            frm.GetTextByGlossary();
            frm.SetButton(mbButton);
            frm.SetIcon(mbIcon);
            frm.SetMessage(strMainMsg, strSubMsg, strTitle);
            // Yes and No come from the DialogResult set on each button. Esc returns Cancel.
            return frm.ShowDialog();
        }

        /// <summary>
        /// Showメソッドのオーバーロード（簡易メッセージ用）
        /// </summary>
        /// <param name="strMainMsg"></param>
        /// <param name="strSubMsg"></param>
        /// <param name="strTitle"></param>

        public static DialogResult Show(string strMainMsg, string strSubMsg, string strTitle)
        {
            // Defaults to Yes and No buttons with the information icon.
            return Show(strMainMsg, strSubMsg, strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
        }


        private void InitForm()
        {
            _lblMainMsg.Font = SystemFonts.MessageBoxFont;
            _lblSubMsg.Font = SystemFonts.MessageBoxFont;
        }

        private void GetTextByGlossary()
        {
            MTConfiguration instance = MTConfiguration.getInstance();
            MTOptionConfiguration opts = instance.clsOption;
            string strLang = opts.strLanguage;

            api apiGloss = new OlyDataEscCodeCnv();

            apiGloss.OlyCreateGlossInstance(Resources.cGLOSSARY_FILE_KEY, strLang);

            _strYes = apiGloss.GetDataString(1003);
            _strNo  = apiGloss.GetDataString(1004);
        }
        
        private void SetIcon(MessageBoxIcon mbIcon)
        {
            //アイコン描く
            Size iconSize = this._pctIcon.Size;
            // The bitmap matches the 40x40 picture box and is handed to it, so only the Graphics
            // is disposed here.
            Bitmap iconBmp = new Bitmap(iconSize.Width, iconSize.Height);
            Graphics g = Graphics.FromImage(iconBmp);

            // Information, Warning, Error and Stop share values with Asterisk, Exclamation and
            // Hand, so they land in these cases too. None falls to default and still shows the
            // information icon.
            switch (mbIcon)
            {
                case MessageBoxIcon.Asterisk:
                    g.DrawIcon(SystemIcons.Information, 0, 0);
                    break;
                case MessageBoxIcon.Exclamation:
                    g.DrawIcon(SystemIcons.Warning, 0, 0);
                    break;
                case MessageBoxIcon.Question:
                    g.DrawIcon(SystemIcons.Question, 0, 0);
                    break;
                case MessageBoxIcon.Hand:
                    g.DrawIcon(SystemIcons.Error, 0, 0);
                    break;
                default:
                    g.DrawIcon(SystemIcons.Information, 0, 0);
                    break;
            }
            g.Dispose();

            _pctIcon.Image = iconBmp;
            if (iconBmp == null)
            {
                _pctIcon.Visible = false;
            }
        }

        private void SetButton(MessageBoxButtons mbButton)
        {
            _btnYes.Text = _strYes;
            _btnNo.Text = _strNo;

            switch (mbButton)
            {
                case MessageBoxButtons.OK:
                case MessageBoxButtons.OKCancel:  
                case MessageBoxButtons.AbortRetryIgnore:  
                case MessageBoxButtons.YesNoCancel:  
                case MessageBoxButtons.YesNo:  
                case MessageBoxButtons.RetryCancel:   
                default:  
                    break;
            }
        }
  
        /// <summary>
        /// </summary>
        /// <param name="strMain"></param>
        /// <param name="strSub"></param>
        private void SetMessage(string strMain, string strSub, string strTitle)
        {
            _lblMainMsg.Text = strMain;

            // Only an exactly empty string falls back to the app name. Null is not equal to
            // string.Empty and is assigned as it is.
            if (strTitle != string.Empty)
            {
                Text = strTitle;
            }
            else
            {
                Text = _strAppName;
            }

            // With no sub-message, the dash label beside it is hidden as well.
            if (strSub != string.Empty)
            {
                _lblSubMsg.Text = strSub;
            }
            else
            {
                _lblSubMsg.Text = string.Empty;
                _lblBar.Visible = false;
            }
        }
        
        private void CalcLayout()
        {
        }

        //----------------------------------------
        //
        //  Event ハンドラ
        //
        //----------------------------------------

        private void CustomMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Wired to the form and to both buttons because the focused button gets the key and
            // KeyPreview is not set.
            if (e.KeyCode == Keys.Escape)
            {
                // Esc キー入力時は結果を破棄してフォームを終了
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

    }
}
