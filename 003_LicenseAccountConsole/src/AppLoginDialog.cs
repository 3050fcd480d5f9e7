/*
 * Asks for a login ID and password and checks them against the AppUserList the caller passes in.
 * The password box enables the Login button once its text reaches four characters. Login first
 * loads both texts into an AppUserInfo, then asks the list to authenticate them, and closes with
 * OK only on a match. On any failure a glossary message is shown and the dialog stays open for
 * another try; Cancel or Escape closes it with Cancel. All visible texts come from the parent's
 * clsCombase, so that must be ready before this dialog is built.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ManagerTool.ManagerToolGUI;

namespace LicenseAccountConsole
{
    /// <summary>
    /// Login asked at start when the application users require one (AppUserList.IsNeedAuth).
    /// It closes with OK only when the ID and password match a user of the list.
    /// </summary>
    public class AppLoginDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label loginIDLabel;
        private TextBox loginIDText;
        private Label passwordLabel;
        private TextBox passwordText;
        private Button LoginButton;
        private Button cancelButton;

        private LAFrmMain clsParent;
        /// <summary>
        /// One instance for the dialog's whole life; each Login click passes the typed texts to its
        /// Set.
        /// </summary>
        private AppUserInfo _appUserInfo;
        private AppUserList _appUserList;

        /// <summary>
        /// What the user entered; read it after the dialog returns OK.
        /// </summary>
        public AppUserInfo UserInfo
        {
            get { return _appUserInfo; }
        }

        public AppLoginDialog(LAFrmMain Parent, AppUserList pUserList)
        {
            clsParent = Parent;
            // The controls must exist before initTextByGloss writes their texts.
            InitializeComponent();
            initTextByGloss();

            _appUserInfo = new AppUserInfo();
            _appUserList = pUserList;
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
            this.loginIDLabel = new System.Windows.Forms.Label();
            this.loginIDText = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordText = new System.Windows.Forms.TextBox();
            this.LoginButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // loginIDLabel
            //
            this.loginIDLabel.AutoSize = true;
            this.loginIDLabel.Location = new System.Drawing.Point(21, 20);
            this.loginIDLabel.Name = "loginIDLabel";
            this.loginIDLabel.TabIndex = 0;
            //
            // loginIDText
            //
            this.loginIDText.Location = new System.Drawing.Point(200, 17);
            this.loginIDText.Name = "loginIDText";
            this.loginIDText.Size = new System.Drawing.Size(213, 21);
            this.loginIDText.TabIndex = 2;
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(21, 46);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 1;
            //
            // passwordText
            //
            this.passwordText.Location = new System.Drawing.Point(200, 43);
            this.passwordText.Name = "passwordText";
            this.passwordText.PasswordChar = '*';
            this.passwordText.Size = new System.Drawing.Size(213, 21);
            this.passwordText.TabIndex = 3;
            this.passwordText.TextChanged += new System.EventHandler(this.passwordText_TextChanged);
            //
            // LoginButton
            //
            this.LoginButton.Enabled = false;
            this.LoginButton.Location = new System.Drawing.Point(214, 81);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(97, 23);
            this.LoginButton.TabIndex = 4;
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(316, 81);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(97, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // AppLoginDialog
            //
            this.AcceptButton = this.LoginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(439, 122);
            this.Controls.Add(this.loginIDLabel);
            this.Controls.Add(this.loginIDText);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordText);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppLoginDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void initTextByGloss()
        {
            Text = clsParent.clsCombase.FormNameMainTitel + " " + clsParent.clsCombase.strBtnLogin;
            loginIDLabel.Text = clsParent.clsCombase.strLoginID;
            passwordLabel.Text = clsParent.clsCombase.strLblPassword;
            LoginButton.Text = clsParent.clsCombase.strBtnLogin;
            cancelButton.Text = clsParent.clsCombase.strBtnCancel;
        }

        /// <summary>
        /// With "abc" the count is 3 and Login stays disabled; "abcd" gives 4 and enables it. The
        /// ID box has no such check.
        /// </summary>
        private void passwordText_TextChanged(object sender, EventArgs e)
        {
            // A password has at least four (ASCII) characters, as LoginPasswordSettingDialog sets it.
            LoginButton.Enabled = Encoding.GetEncoding("us-ascii").GetBytes(passwordText.Text).Length >= 4;
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            string message = null;
            switch (_appUserInfo.Set(loginIDText.Text, passwordText.Text))
            {
                case AppUserInfo.SetResult.SetSuccess:
                    // Authenticates with the values Set stored, not with the raw box texts.
                    if (_appUserList.LogonAuth(_appUserInfo.UserName, _appUserInfo.Password))
                    {
                        DialogResult = DialogResult.OK;
                        return;
                    }
                    message = clsParent.clsCombase.strPasswordIncorrect;
                    break;
                case AppUserInfo.SetResult.SetErrUsernameEmpty:
                    message = clsParent.clsCombase.strUserNoinputLoginID;
                    break;
                // Any other Set result shows the same text as a wrong password.
                default:
                    message = clsParent.clsCombase.strPasswordIncorrect;
                    break;
            }
            // The glossary texts hold a literal backslash-n for a line break.
            MessageBox.Show(message.Replace("\\n", "\n"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // None replaces any result, so the modal dialog stays open for a retry.
            DialogResult = DialogResult.None;
        }
    }
}
