/*
 * Lists the application users stored under the key cUSER_REGKEY and lets the user add them, rename
 * them or change their passwords, and remove them through LoginPasswordSettingDialog. Every action
 * works on an AppUserList that ReloadUsers builds fresh from that key. Each action ends by calling
 * ReloadUsers again, so the list, the check box and the button states show what is stored after
 * the action. The check box only mirrors AppUserList.IsNeedAuth. The caller reads LoginUser after
 * the dialog closes to learn whether the logged-in user was renamed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagerTool.ManagerToolGUI;

namespace LicenseAccountConsole
{
    /// <summary>
    /// File > Security: the application users who may open the console. Admin always exists;
    /// once Admin has a password the console asks for a login at start, and further users can be
    /// added, changed and removed. Passwords are set in LoginPasswordSettingDialog.
    /// </summary>
    public class AppUserSettingDialog : Form
    {
        /// <summary>
        /// Where the users are kept; the same key LAFrmMain reads at start.
        /// </summary>
        private const string cUSER_REGKEY = "CLSID\\{400D9B32-3300-41AD-9521-6D4CF055464B}\\ProgID";

        private System.ComponentModel.IContainer components = null;
        private ListBox lstUsers;
        private CheckBox chkLaunchWithPassword;
        private Button btnAdd;
        private Button btnModify;
        private Button btnRemove;
        private Button btnExit;

        private LAFrmMain clsParent;
        private AppUserList _appUserList;
        /// <summary>
        /// Starts as the name passed in; only btnModify_Click changes it.
        /// </summary>
        private string _strLoginUser;

        /// <summary>
        /// The logged-in user's name, changed when that user is renamed here.
        /// </summary>
        public string LoginUser
        {
            get { return _strLoginUser; }
        }

        public AppUserSettingDialog(LAFrmMain Parent, string pLoginUser)
        {
            clsParent = Parent;
            _strLoginUser = pLoginUser;
            InitializeComponent();
            initTextByGloss();
            ReloadUsers();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// chkLaunchWithPassword has AutoCheck off, so clicks never toggle it. The list is Sorted,
        /// so names appear alphabetically whatever order QueryAllUsers returns.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstUsers = new System.Windows.Forms.ListBox();
            this.chkLaunchWithPassword = new System.Windows.Forms.CheckBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnModify = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // chkLaunchWithPassword
            //
            this.chkLaunchWithPassword.AutoCheck = false;
            this.chkLaunchWithPassword.AutoSize = true;
            this.chkLaunchWithPassword.Location = new System.Drawing.Point(14, 12);
            this.chkLaunchWithPassword.Name = "chkLaunchWithPassword";
            this.chkLaunchWithPassword.TabIndex = 0;
            //
            // lstUsers
            //
            this.lstUsers.Location = new System.Drawing.Point(14, 38);
            this.lstUsers.Name = "lstUsers";
            this.lstUsers.Size = new System.Drawing.Size(260, 160);
            this.lstUsers.Sorted = true;
            this.lstUsers.TabIndex = 1;
            this.lstUsers.SelectedIndexChanged += new System.EventHandler(this.lstUsers_SelectedIndexChanged);
            //
            // btnAdd
            //
            this.btnAdd.Location = new System.Drawing.Point(286, 38);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(110, 25);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            //
            // btnModify
            //
            this.btnModify.Location = new System.Drawing.Point(286, 69);
            this.btnModify.Name = "btnModify";
            this.btnModify.Size = new System.Drawing.Size(110, 25);
            this.btnModify.TabIndex = 3;
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            //
            // btnRemove
            //
            this.btnRemove.Location = new System.Drawing.Point(286, 100);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(110, 25);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            //
            // btnExit
            //
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = new System.Drawing.Point(286, 173);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(110, 25);
            this.btnExit.TabIndex = 5;
            //
            // AppUserSettingDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(410, 212);
            this.Controls.Add(this.chkLaunchWithPassword);
            this.Controls.Add(this.lstUsers);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnModify);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnExit);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppUserSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void initTextByGloss()
        {
            Text = clsParent.clsCombase.strAppUserSetting;
            chkLaunchWithPassword.Text = clsParent.clsCombase.strLaunchWithPassword;
            btnAdd.Text = clsParent.clsCombase.strBtnAdd;
            btnModify.Text = clsParent.clsCombase.strBtnModify;
            btnRemove.Text = clsParent.clsCombase.strBtnRemove;
            btnExit.Text = clsParent.clsCombase.strBtnExit;
        }

        /// <summary>
        /// Reads the users again from where they are kept and shows them.
        /// </summary>
        private void ReloadUsers()
        {
            // A new AppUserList is built on every reload and the old one is dropped, so each
            // action starts from what is stored.
            _appUserList = new AppUserList(cUSER_REGKEY);
            lstUsers.Items.Clear();
            HashSet<string> users = _appUserList.QueryAllUsers();
            // A null set leaves the list empty.
            if (users != null)
            {
                foreach (string user in users)
                {
                    lstUsers.Items.Add(user);
                }
            }
            chkLaunchWithPassword.Checked = _appUserList.IsNeedAuth();
            // Clearing the items drops any selection; calling the handler directly disables Modify
            // and Remove to match.
            lstUsers_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void lstUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Modify and Remove can be used only while an item is selected, so their handlers can
            // cast SelectedItem without a null check.
            btnModify.Enabled = lstUsers.SelectedItem != null;
            btnRemove.Enabled = lstUsers.SelectedItem != null;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Other users count only once Admin has a password (AppUserList reads them then).
            if (!_appUserList.IsNeedAuth())
            {
                MessageBox.Show(clsParent.clsCombase.strPleaseSetupThePassword.Replace("\\n", "\n"), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (LoginPasswordSettingDialog dialog = new LoginPasswordSettingDialog(clsParent, _appUserList))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Whatever Add returns, the reload below shows whether the user now exists.
                    _appUserList.Add(dialog.UserInfo);
                }
            }
            // Runs after Cancel too, which simply redraws the same list.
            ReloadUsers();
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            string userName = (string)lstUsers.SelectedItem;
            // Admin keeps its name; only its password changes.
            using (LoginPasswordSettingDialog dialog = new LoginPasswordSettingDialog(clsParent, _appUserList,
                userName, !AppUserList.IsAdmin(userName)))
            {
                // The && chain stops early: Update runs only after OK, and LoginUser follows only
                // when Update succeeds for the logged-in user, matched case-insensitively.
                // Example: logged in as "bob", renaming "BOB" to "robert" makes LoginUser
                // "robert".
                if (dialog.ShowDialog(this) == DialogResult.OK &&
                    _appUserList.Update(userName, dialog.UserInfo) &&
                    string.Compare(userName, _strLoginUser, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _strLoginUser = dialog.UserInfo.UserName;
                }
            }
            ReloadUsers();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            string userName = (string)lstUsers.SelectedItem;
            if (MessageBox.Show(clsParent.clsCombase.strSureDeleteUser.Replace("\\n", "\n"), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // AppUserList keeps Admin while other users exist.
                _appUserList.Delete(userName);
            }
            // Reloads after No as well. After a delete the selection is gone, so Modify and Remove
            // are disabled again.
            ReloadUsers();
        }
    }
}
