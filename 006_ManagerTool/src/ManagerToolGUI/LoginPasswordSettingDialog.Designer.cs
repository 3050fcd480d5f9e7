using System;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    public class LoginPasswordSettingDialog : Form
    {
        private AppUserInfo _appUserInfo;
        private AppUserList _appUserList;
        private string _keyUserName;

        private string _errMsgPasswordIncorrect;     // パスワード不正・不一致エラー
        private string _errMsgLogonIdEmpty;          // 入力されたログオンIDが未入力。
        private string _errMsgConfirmNotAuth;        // パスワード未設定時の確認メッセージ
        private string _errMsgDuplicationLoginId;    // ログインIDの重複エラー

        private bool _adminAuthOnlyFlag;             // DUP-3731

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.Label newPassWordLabel;
        private System.Windows.Forms.TextBox confirmPasswordText;
        private System.Windows.Forms.TextBox newPasswordText;
        protected System.Windows.Forms.Button cancelButton;
        protected System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.TextBox loginIDText;
        private System.Windows.Forms.Label loginIDLabel;

        /// <summary>
        /// ユーザ設定を取得する
        /// </summary>
        public AppUserInfo UserInfo
        {
            get { return _appUserInfo; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private LoginPasswordSettingDialog()
        {
            InitializeComponent();
            initTextByGloss();
            _appUserInfo = new AppUserInfo();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pUserList">ユーザリスト</param>
        public LoginPasswordSettingDialog(AppUserList pUserList)
        {
            InitializeComponent();
            initTextByGloss();
            _appUserInfo = new AppUserInfo();
            _appUserList = pUserList;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pUserList">ユーザリスト</param>
        /// <param name="pUserName">ユーザ名</param>
        /// <param name="userNameUpdateEnableFlag">ログインIDを変更できるか否か</param>
        public LoginPasswordSettingDialog(AppUserList pUserList, string pUserName, bool userNameUpdateEnableFlag)
        {
            InitializeComponent();
            initTextByGloss();
            _appUserInfo = new AppUserInfo();
            // DUP-3731
            _adminAuthOnlyFlag = pUserList.IsAdminAuthOnly();

            _appUserList = pUserList;
            _keyUserName = pUserName.Trim();
            loginIDText.Text = pUserName.Trim();
            loginIDText.Enabled = userNameUpdateEnableFlag;
            ControlOKButtonEnabled();
        }
        /// <summary>
        /// 文言取得
        /// </summary>
        private void initTextByGloss()
        {
            global::ManagerTool.Configuration.MTOptionConfiguration OlyConfig = global::ManagerTool.Configuration.MTConfiguration.getInstance().clsOption;
            string strLang = OlyConfig.strLanguage;
            GlossaryLibrary.api OlyApi = new GlossaryLibrary.OlyDataEscCodeCnv();
            OlyApi.OlyCreateGlossInstance(global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, strLang);

            this.Text               = OlyApi.GetDataString(1438);
            loginIDLabel.Text       = OlyApi.GetDataString(1435);
            newPassWordLabel.Text   = OlyApi.GetDataString(1445);
            confirmPasswordLabel.Text = OlyApi.GetDataString(1446);
            OKButton.Text           = OlyApi.GetDataString(1001);
            cancelButton.Text       = OlyApi.GetDataString(1002);
            _errMsgPasswordIncorrect = OlyApi.GetDataString(1437);
            _errMsgLogonIdEmpty     = OlyApi.GetDataString(1444);
            _errMsgConfirmNotAuth   = OlyApi.GetDataString(1441);
            _errMsgDuplicationLoginId = OlyApi.GetDataString(1443);
        }
        /// <summary>
        /// OKボタンの利用不可を設定
        /// </summary>
        private void ControlOKButtonEnabled()
        {
            string strSetPassword = this.newPasswordText.Text;
            string strConfirmPassword = this.confirmPasswordText.Text;
            int passwordLengthLimit = 4;
            // DUP-3731
            byte[] newPassword = System.Text.Encoding.GetEncoding("us-ascii").GetBytes(strSetPassword);
            byte[] confirmPassword = System.Text.Encoding.GetEncoding("us-ascii").GetBytes(strConfirmPassword);
            if (_adminAuthOnlyFlag && newPassword.Length == 0 && confirmPassword.Length == 0)
            {
                this.OKButton.Enabled = true;
                return;
            }

            if (newPassword.Length < passwordLengthLimit
                || confirmPassword.Length < passwordLengthLimit)
            {
                this.OKButton.Enabled = false;
                return;
            }

            this.OKButton.Enabled = true;
        }

        /// <summary>
        /// このダイアログのキーダウンイベント
        /// </summary>
        private void TextBox_Keydown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (OKButton.Enabled)
                {
                    OKButton_Click(sender, e);
                }
            }
        }

        private void newPasswordText_TextChanged(object sender, EventArgs e)
        {
            ControlOKButtonEnabled();
        }

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            const AppUserInfo.SetResult cERR_USERNAME_EMPTY = AppUserInfo.SetResult.SetErrUsernameEmpty;
            const AppUserInfo.SetResult cERR_PASSWORD_INCORRECT = AppUserInfo.SetResult.SetErrPasswordIncorrect;

            string strUserName = this.loginIDText.Text;
            string strSetPassword = this.newPasswordText.Text;
            string strConfirmPassword = this.confirmPasswordText.Text;

            bool err = false;

            AppUserInfo.SetResult res = _appUserInfo.Set(strUserName, strSetPassword);
            if (res == AppUserInfo.SetResult.SetSuccess)
            {
                // ログオンIDの重複チェック
                bool errDplLogin = false;
                if (_appUserList != null)
                {
                    string checkLogin = _appUserInfo.UserName;
                    if (((_keyUserName == null) || (_keyUserName.ToUpper() != checkLogin.ToUpper())) &&
                        _appUserList.QueryUserInfo(checkLogin) != null)
                    {
                        string msg = this._errMsgDuplicationLoginId;
                        msg = msg.Replace("\\n", "\n");
                        MessageBox.Show(msg, "",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                        this.DialogResult = DialogResult.None;
                        errDplLogin = true;
                    }
                }
                if (errDplLogin != true)
                {
                    if (strSetPassword == strConfirmPassword)
                    {
                        // セットした内容に問題がないので、ダイアログを閉じて（OK)終了する
                        DialogResult ret = DialogResult.OK;
                        if (_adminAuthOnlyFlag
                            && string.IsNullOrEmpty(_appUserInfo.Password))
                        {
                            string msg = this._errMsgConfirmNotAuth;
                            msg = msg.Replace("\\n", "\n");
                            ret = MessageBox.Show(msg, "",
                                                  MessageBoxButtons.OKCancel,
                                                  MessageBoxIcon.Question);
                        }
                        DialogResult = ret == DialogResult.OK ? DialogResult.OK : DialogResult.None;
                    }
                    else
                    {
                        err = true;
                    }
                }
            }
            else if (res == cERR_PASSWORD_INCORRECT)
            {
                err = true;
            }
            else if (res == cERR_USERNAME_EMPTY)
            {
                string msg = this._errMsgLogonIdEmpty;
                msg = msg.Replace("\\n", "\n");
                MessageBox.Show(msg, "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                this.DialogResult = DialogResult.None;
            }
            if (err)
            {
                string msg = this._errMsgPasswordIncorrect;
                msg = msg.Replace("\\n", "\n");
                MessageBox.Show(msg, "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                this.DialogResult = DialogResult.None;
            }
        }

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
            this.cancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.newPassWordLabel = new System.Windows.Forms.Label();
            this.confirmPasswordText = new System.Windows.Forms.TextBox();
            this.newPasswordText = new System.Windows.Forms.TextBox();
            this.loginIDText = new System.Windows.Forms.TextBox();
            this.loginIDLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(316, 103);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(97, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // OKButton
            // 
            this.OKButton.Enabled = false;
            this.OKButton.Location = new System.Drawing.Point(214, 103);
            this.OKButton.Margin = new System.Windows.Forms.Padding(2);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(97, 23);
            this.OKButton.TabIndex = 6;
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // confirmPasswordLabel
            // 
            this.confirmPasswordLabel.AutoSize = true;
            this.confirmPasswordLabel.Location = new System.Drawing.Point(21, 72);
            this.confirmPasswordLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            this.confirmPasswordLabel.Size = new System.Drawing.Size(48, 15);
            this.confirmPasswordLabel.TabIndex = 2;
            this.confirmPasswordLabel.Text = "confirm";
            // 
            // newPassWordLabel
            // 
            this.newPassWordLabel.AutoSize = true;
            this.newPassWordLabel.Location = new System.Drawing.Point(21, 46);
            this.newPassWordLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.newPassWordLabel.Name = "newPassWordLabel";
            this.newPassWordLabel.Size = new System.Drawing.Size(62, 15);
            this.newPassWordLabel.TabIndex = 1;
            this.newPassWordLabel.Text = "password";
            // 
            // confirmPasswordText
            // 
            this.confirmPasswordText.Location = new System.Drawing.Point(200, 69);
            this.confirmPasswordText.Margin = new System.Windows.Forms.Padding(2);
            this.confirmPasswordText.Name = "confirmPasswordText";
            this.confirmPasswordText.PasswordChar = '*';
            this.confirmPasswordText.Size = new System.Drawing.Size(213, 21);
            this.confirmPasswordText.TabIndex = 5;
            this.confirmPasswordText.TextChanged += new System.EventHandler(this.newPasswordText_TextChanged);
            this.confirmPasswordText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_Keydown);
            // 
            // newPasswordText
            // 
            this.newPasswordText.Location = new System.Drawing.Point(200, 43);
            this.newPasswordText.Margin = new System.Windows.Forms.Padding(2);
            this.newPasswordText.Name = "newPasswordText";
            this.newPasswordText.PasswordChar = '*';
            this.newPasswordText.Size = new System.Drawing.Size(213, 21);
            this.newPasswordText.TabIndex = 4;
            this.newPasswordText.TextChanged += new System.EventHandler(this.newPasswordText_TextChanged);
            this.newPasswordText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_Keydown);
            // 
            // loginIDText
            // 
            this.loginIDText.Location = new System.Drawing.Point(200, 17);
            this.loginIDText.Margin = new System.Windows.Forms.Padding(2);
            this.loginIDText.Name = "loginIDText";
            this.loginIDText.Size = new System.Drawing.Size(213, 21);
            this.loginIDText.TabIndex = 3;
            // 
            // loginIDLabel
            // 
            this.loginIDLabel.AutoSize = true;
            this.loginIDLabel.Location = new System.Drawing.Point(21, 20);
            this.loginIDLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.loginIDLabel.Name = "loginIDLabel";
            this.loginIDLabel.Size = new System.Drawing.Size(53, 15);
            this.loginIDLabel.TabIndex = 0;
            this.loginIDLabel.Text = "Login ID";
            // 
            // LoginPasswordSettingDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(439, 150);
            this.Controls.Add(this.loginIDLabel);
            this.Controls.Add(this.loginIDText);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.confirmPasswordLabel);
            this.Controls.Add(this.newPassWordLabel);
            this.Controls.Add(this.confirmPasswordText);
            this.Controls.Add(this.newPasswordText);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginPasswordSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
