using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ManagerTool.ManagerToolGUI;

namespace LicenseAccountConsole
{
    public class LoginPasswordSettingDialog : Form
    {
        #region デザイナで作成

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
            this.btnCancel = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.newPassWordLabel = new System.Windows.Forms.Label();
            this.confirmPasswordText = new System.Windows.Forms.TextBox();
            this.newPasswordText = new System.Windows.Forms.TextBox();
            this.loginIDText = new System.Windows.Forms.TextBox();
            this.loginIDLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(316, 103);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(97, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.UseVisualStyleBackColor = true;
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
            this.confirmPasswordLabel.Size = new System.Drawing.Size(0, 15);
            this.confirmPasswordLabel.TabIndex = 2;
            //
            // newPassWordLabel
            //
            this.newPassWordLabel.AutoSize = true;
            this.newPassWordLabel.Location = new System.Drawing.Point(21, 46);
            this.newPassWordLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.newPassWordLabel.Name = "newPassWordLabel";
            this.newPassWordLabel.Size = new System.Drawing.Size(0, 15);
            this.newPassWordLabel.TabIndex = 1;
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
            this.confirmPasswordText.KeyDown += new System.Windows.Forms.KeyEventHandler(TextBox_Keydown);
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
            this.newPasswordText.KeyDown += new System.Windows.Forms.KeyEventHandler(TextBox_Keydown);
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
            this.loginIDLabel.Size = new System.Drawing.Size(0, 15);
            this.loginIDLabel.TabIndex = 0;
            //
            // LoginPasswordSettingDialog
            //
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(439, 150);
            this.Controls.Add(this.loginIDLabel);
            this.Controls.Add(this.loginIDText);
            this.Controls.Add(this.btnCancel);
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
        private IContainer components;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.Label newPassWordLabel;
        private System.Windows.Forms.TextBox confirmPasswordText;
        private System.Windows.Forms.TextBox newPasswordText;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.TextBox loginIDText;
        private System.Windows.Forms.Label loginIDLabel;

        #endregion

        private LAFrmMain clsParent;

        private AppUserInfo _appUserInfo;
        private AppUserList _appUserList;

        private string _keyUserName;

        private string _errMsgPasswordIncorrect;
        private string _errMsgLogonIdEmpty;
        private string _errMsgConfirmNotAuth;
        private string _errMsgDuplicationLoginId;

        private bool _adminAuthOnlyFlag;

        public AppUserInfo UserInfo
        {
            get
            {
                return _appUserInfo;
            }
        }

        private LoginPasswordSettingDialog(LAFrmMain Parent)
        {
            clsParent = Parent;

            InitializeComponent();
            // This needs clsParent and the controls from InitializeComponent, so it must come
            // after both.
            initTextByGloss();

            _appUserInfo = new AppUserInfo();
        }

        public LoginPasswordSettingDialog(LAFrmMain Parent, AppUserList pUserList)
        {
            clsParent = Parent;

            InitializeComponent();
            initTextByGloss();

            _appUserInfo = new AppUserInfo();
            _appUserList = pUserList;
        }

        public LoginPasswordSettingDialog(LAFrmMain Parent, AppUserList pUserList, string pUserName, bool userNameUpdateEnableFlag)
        {
            clsParent = Parent;

            InitializeComponent();
            initTextByGloss();

            _appUserInfo = new AppUserInfo();
            // Only this constructor reads the admin-only mode. The other constructors leave it
            // false, so an empty password never enables OK there.
            _adminAuthOnlyFlag = pUserList.IsAdminAuthOnly();
            _appUserList = pUserList;
            // The trimmed original name is the key for the duplicate check; the other constructors
            // leave it null, so every login ID is checked.
            _keyUserName = pUserName.Trim();

            loginIDText.Text = pUserName.Trim();
            loginIDText.Enabled = userNameUpdateEnableFlag;

            // Sets the initial OK state, since no TextChanged has fired yet.
            ControlOKButtonEnabled();
        }

        private void initTextByGloss()
        {
            Text = clsParent.clsCombase.strAppPasswordSetting;
            loginIDLabel.Text = clsParent.clsCombase.strLoginID;
            newPassWordLabel.Text = clsParent.clsCombase.strLblPassword;
            confirmPasswordLabel.Text = clsParent.clsCombase.strLblConfirmPassword;
            OKButton.Text = clsParent.clsCombase.strBtnOk;
            btnCancel.Text = clsParent.clsCombase.strBtnCancel;

            _errMsgPasswordIncorrect = clsParent.clsCombase.strPasswordIncorrect;
            _errMsgLogonIdEmpty = clsParent.clsCombase.strUserNoinputLoginID;
            _errMsgConfirmNotAuth = clsParent.clsCombase.strConfirmNotAuth;
            _errMsgDuplicationLoginId = clsParent.clsCombase.strUserDuplicationLoginID;
        }

        void ControlOKButtonEnabled()
        {
            string password = newPasswordText.Text;
            string confirmPassword = confirmPasswordText.Text;
            int minPasswordLength = 4;

            // With us-ascii every character becomes a single byte, so the lengths below count
            // characters; "abcd" gives 4 bytes and meets the minimum of 4.
            byte[] b1 = Encoding.GetEncoding("us-ascii").GetBytes(password);
            byte[] b2 = Encoding.GetEncoding("us-ascii").GetBytes(confirmPassword);

            // In admin-only mode OK is enabled when both fields are empty, so a user can be saved
            // without a password; the click handler then asks for confirmation.
            if (_adminAuthOnlyFlag && b1.Length == 0 && b2.Length == 0)
            {
                OKButton.Enabled = true;
            }
            else if (b1.Length < minPasswordLength || b2.Length < minPasswordLength)
            {
                OKButton.Enabled = false;
            }
            else
            {
                OKButton.Enabled = true;
            }
        }

        private void newPasswordText_TextChanged(object sender, EventArgs e)
        {
            ControlOKButtonEnabled();
        }

        private void TextBox_Keydown(object sender, KeyEventArgs e)
        {
            // Enter calls the OK handler only while OK is enabled, so a disabled OK cannot be
            // bypassed from the keyboard.
            if (e.KeyCode == Keys.Enter && OKButton.Enabled)
            {
                OKButton_Click(sender, e);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            string loginID = loginIDText.Text;
            string password = newPasswordText.Text;
            string confirmPassword = confirmPasswordText.Text;

            bool msgError = false;

            // Set runs before the confirmation match is checked, so UserInfo holds these values
            // even when the dialog stays open.
            AppUserInfo.SetResult setResult = _appUserInfo.Set(loginID, password);
            switch (setResult)
            {
                case AppUserInfo.SetResult.SetSuccess:
                    bool usernameDupFlag = false;
                    // ユーザ名重複チェック
                    if (_appUserList != null)
                    {
                        string checkUserName = _appUserInfo.UserName;

                        // The duplicate check is skipped when the ID equals the edited user's
                        // original name ignoring case. For example, renaming "admin" to "Admin" is
                        // not a duplicate of itself.
                        if (_keyUserName == null || _keyUserName.ToUpper() != checkUserName.ToUpper())
                        {
                            if (_appUserList.QueryUserInfo(checkUserName) != null)
                            {
                                string message1 = _errMsgDuplicationLoginId;
                                // The localized messages hold a literal backslash-n sequence,
                                // which is turned into a real line break here.
                                message1 = message1.Replace("\\n", "\n");
                                MessageBox.Show(message1,
                                    "",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);

                                // OKButton has no DialogResult of its own, so the form closes only
                                // when this handler sets OK. None keeps it open for correction.
                                DialogResult = DialogResult.None;
                                usernameDupFlag = true;
                            }
                        }
                    }

                    if (!usernameDupFlag)
                    {
                        if (password == confirmPassword)
                        {
                            DialogResult confirmResult = DialogResult.OK;
                            if (_adminAuthOnlyFlag && string.IsNullOrEmpty(_appUserInfo.Password))
                            {
                                string message3 = _errMsgConfirmNotAuth;
                                message3 = message3.Replace("\\n", "\n");
                                confirmResult = MessageBox.Show(message3,
                                    "",
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Question);
                            }
                            // Cancelling the no-password confirmation keeps the dialog open
                            // instead of saving.
                            DialogResult = (confirmResult == DialogResult.OK) ? DialogResult.OK : DialogResult.None;
                        }
                        else
                        {
                            msgError = true;
                        }
                    }
                    break;
                // A rejected password and a confirmation mismatch show the same message.
                case AppUserInfo.SetResult.SetErrPasswordIncorrect:
                    msgError = true;
                    break;
                case AppUserInfo.SetResult.SetErrUsernameEmpty:
                    string message = _errMsgLogonIdEmpty;
                    message = message.Replace("\\n", "\n");
                    MessageBox.Show(message,
                        "",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    DialogResult = DialogResult.None;
                    break;
                default:
                    break;
            }

            if (msgError)
            {
                string message2 = _errMsgPasswordIncorrect;
                message2 = message2.Replace("\\n", "\n");
                MessageBox.Show(message2,
                    "",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                DialogResult = DialogResult.None;
            }
        }
    }
}
