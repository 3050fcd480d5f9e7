using System;
using System.Text;
using System.Windows.Forms;
using GlossaryLibrary;
using ManagerTool.Configuration;
using ManagerTool.Properties;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// Login画面
	/// </summary>
	public class AppLoginDialog : System.Windows.Forms.Form
	{
		#region Design …Visual Studio .Net が生成したデザイナ データ。

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label newPassWordLabel;
        private System.Windows.Forms.TextBox newPasswordText;
        protected System.Windows.Forms.Button cancelButton;
        protected System.Windows.Forms.Button LoginButton;
        private System.Windows.Forms.TextBox loginIDText;
        private System.Windows.Forms.Label loginIDLabel;
		//-----
		private AppUserInfo _appUserInfo;
		private AppUserList _appUserList;

		private string _errMsgPasswordIncorrect;
		private string _errMsgLogonIdEmpty;
		

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
			#region Windows フォーム デザイナで生成されたコード

        /// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を

		/// コード エディタで変更しないでください。

		/// </summary>
		private void InitializeComponent()
		{
            this.cancelButton = new System.Windows.Forms.Button();
            this.LoginButton = new System.Windows.Forms.Button();
            this.newPassWordLabel = new System.Windows.Forms.Label();
            this.newPasswordText = new System.Windows.Forms.TextBox();
            this.loginIDText = new System.Windows.Forms.TextBox();
            this.loginIDLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(316, 81);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(97, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // LoginButton
            // 
            this.LoginButton.Enabled = false;
            this.LoginButton.Location = new System.Drawing.Point(214, 81);
            this.LoginButton.Margin = new System.Windows.Forms.Padding(2);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(97, 23);
            this.LoginButton.TabIndex = 4;
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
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
            // newPasswordText
            // 
            this.newPasswordText.Location = new System.Drawing.Point(200, 43);
            this.newPasswordText.Margin = new System.Windows.Forms.Padding(2);
            this.newPasswordText.Name = "newPasswordText";
            this.newPasswordText.PasswordChar = '*';
            this.newPasswordText.Size = new System.Drawing.Size(213, 21);
            this.newPasswordText.TabIndex = 3;
            this.newPasswordText.TextChanged += new System.EventHandler(this.newPasswordText_TextChanged);
            this.newPasswordText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_Keydown);
            // 
            // loginIDText
            // 
            this.loginIDText.Location = new System.Drawing.Point(200, 17);
            this.loginIDText.Margin = new System.Windows.Forms.Padding(2);
            this.loginIDText.Name = "loginIDText";
            this.loginIDText.Size = new System.Drawing.Size(213, 21);
            this.loginIDText.TabIndex = 2;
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
            // AppLoginDialog
            // 
            this.AcceptButton = this.LoginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(439, 122);
            this.Controls.Add(this.loginIDLabel);
            this.Controls.Add(this.loginIDText);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.newPassWordLabel);
            this.Controls.Add(this.newPasswordText);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppLoginDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
    #endregion

        /// <summary>
        /// Userが入力した
        /// </summary>
        public AppUserInfo UserInfo
		{
			get
			{
				// Holds what was last passed to Set. Read it after the dialog returns OK.
				return _appUserInfo;
			}
		}

        /// <summary>
        /// Constructor
        /// </summary>
        private AppLoginDialog()
		{
			InitializeComponent();
			initTextByGloss();
			_appUserInfo = new AppUserInfo();
		}

        /// <summary>
        /// Supplies the user list that LoginButton_Click checks the credentials against.
        /// </summary>
        public AppLoginDialog(AppUserList pUserList)
		{
			InitializeComponent();
			initTextByGloss();
			
			_appUserInfo = new AppUserInfo();
			_appUserList = pUserList;
		}

        private void initTextByGloss()
		{
			MTConfiguration config = MTConfiguration.getInstance();
			MTOptionConfiguration Opt = config.clsOption;
			string currentLang = Opt.strLanguage; // ex)"ja" "en"
			GlossaryLibrary.api GA;
			GA = new OlyDataEscCodeCnv();
			GA.OlyCreateGlossInstance(Resources.cGLOSSARY_FILE_KEY, currentLang);

			// The title joins two glossary entries with a single space.
			this.Text = string.Format("{0} {1}", GA.GetDataString(1000), GA.GetDataString(1442));

			loginIDLabel.Text		  = GA.GetDataString(1435);
			newPassWordLabel.Text	  = GA.GetDataString(1445);
			LoginButton.Text		  = GA.GetDataString(1442);
			cancelButton.Text		  = GA.GetDataString(1135);

			_errMsgPasswordIncorrect  = GA.GetDataString(1437); 
			_errMsgLogonIdEmpty       = GA.GetDataString(1444);
		}

        #region Event Hander
        private void ControlLoginButtonEnabled()
		{
			string newPassIn = newPasswordText.Text;
			
			// すでに入力されたパスワードから判別 パスワードは4文字以上
			// ASCII 
			int		minimum = 4;
			// The ASCII encoder gives one byte per char, with non-ASCII chars replaced, so this is
			// a character count. "abc" keeps the button off and "abcd" enables it.
			byte[]	data    = Encoding.GetEncoding("us-ascii").GetBytes(newPassIn);
			if(data.Length < minimum)
			{
				LoginButton.Enabled = false;
			}
			else
			{
				LoginButton.Enabled = true;
			}
		}

        private void newPasswordText_TextChanged(object sender, System.EventArgs e)
		{
			ControlLoginButtonEnabled();
		}
		
        /// <summary>
        /// 入力ボックスでEnterボタンが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Keydown(object sender, KeyEventArgs e)
		{
			// Same enabled check as the button, so Enter cannot get past the four-character rule.
			if(e.KeyCode == Keys.Return && LoginButton.Enabled)
			{
				LoginButton_Click(sender, e);
			}
		}


		
		/// <summary>
		///  Login 処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LoginButton_Click(object sender, System.EventArgs e)
		{
			// LoginButton has no DialogResult of its own, so the dialog closes only when OK is set
			// after a successful user-list check.
			string loginID	 = loginIDText.Text;
			string newPassIn = newPasswordText.Text;
			bool   errorFlag = false;

			// ユーザが入力した情報の取得
			AppUserInfo.SetResult setResult = _appUserInfo.Set(loginID,newPassIn);
			
			// ユーザが入力した情報の検査
			if(setResult == AppUserInfo.SetResult.SetSuccess)
			{
				// ユーザが入力した情報で、管理者権限のあるものかどうか
				if (_appUserList.LogonAuth(_appUserInfo.UserName, _appUserInfo.Password) == true)
				{
					// OK
					DialogResult = DialogResult.OK;
				} 
				else
				{
					// NG
					errorFlag = true;
				}
			}
			else if(setResult == AppUserInfo.SetResult.SetErrPasswordIncorrect)
			{
				// A rejected password and a failed logon show the same message.
				errorFlag = true;

			}
			else if(setResult == AppUserInfo.SetResult.SetErrUsernameEmpty)
			{
				// Login IDが未入力のため、検査NG
				// \n を 改行に置き換える
				string msg = _errMsgLogonIdEmpty;
				// The glossary text holds a literal backslash-n, which is turned into a real line
				// break here.
				msg = msg.Replace("\\n", "\n");
				MessageBox.Show(msg,"",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
			}
			
			// すでにわかったエラー表示
			if(errorFlag == true)
			{
				string msg = _errMsgPasswordIncorrect;
				// \n を 改行に置き換える
				msg = msg.Replace("\\n", "\n");
				
				MessageBox.Show(msg,"",MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// None keeps the modal dialog open so the user can correct the input and try
				// again.
				DialogResult = DialogResult.None;
			}
		}
		#endregion

    }
}
