/*
 * Lets the logged-in user view and edit the application's login users, reading and writing them
 * through one AppUserList bound to a fixed key. The constructor builds the controls, loads button
 * and message texts from the glossary in the configured language, and fills the list. Each button
 * handler checks the caller's rights against _strLoginUser, opens LoginPasswordSettingDialog,
 * writes through AppUserList and refills the list with the affected name selected. The list's
 * selection decides which buttons are enabled. LoginUser lets the caller pick up a renamed own ID
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// アプリケーションユーザ設定（ログインユーザの追加・変更・削除）
    /// </summary>
    /// <remarks>
    /// ユーザはメイン画面のログインと同じレジストリキーの AppUserList に保存される。
    /// 追加・削除は Admin でログインしているときだけ、変更は Admin か本人だけができる。
    /// Admin 以外のユーザを追加するには、先に Admin にパスワードを設定する。
    /// </remarks>
    public class AppUserSettingDialog : Form
    {
        /// <summary>ユーザリストのレジストリキー（HKCR、MTMainForm のログインと同じ）</summary>
        public const string cUSER_LIST_REG_KEY = @"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}\ProgID";

        /// <summary>
        /// Every handler reads and writes users through this instance; IsAdmin is called on the
        /// class.
        /// </summary>
        private readonly AppUserList _appUserList;
        /// <summary>
        /// Not readonly because btnModify_Click replaces it when users rename their own ID. Every
        /// comparison against it ignores case.
        /// </summary>
        private string _strLoginUser;

        private readonly ListBox lstUsers = new ListBox { Name = "lstUsers" };
        private readonly Button btnAdd = new Button { Name = "btnAdd" };
        private readonly Button btnModify = new Button { Name = "btnModify" };
        private readonly Button btnRemove = new Button { Name = "btnRemove" };
        private readonly Button btnClose = new Button { Name = "btnClose" };

        /// <summary>
        /// Filled by initTextByGloss and shown by the handlers when a check fails or a delete needs
        /// confirming.
        /// </summary>
        private string _msgNotAdmin;
        private string _msgSetupPassword;
        private string _msgSureDelete;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="strLoginUser">ログイン中のユーザ</param>
        public AppUserSettingDialog(string strLoginUser)
        {
            // Null becomes empty, so IsAdmin and the case-insensitive comparisons get a string.
            _strLoginUser = strLoginUser ?? string.Empty;
            _appUserList = new AppUserList(cUSER_LIST_REG_KEY);
            // Must run before refreshList, because it wires SelectedIndexChanged; the selection
            // refreshList makes then sets the button states.
            InitializeComponent();
            initTextByGloss();
            refreshList(_strLoginUser);
        }

        /// <summary>
        /// ログイン中のユーザ（自分のログインIDを変更したときは新しいID）
        /// </summary>
        public string LoginUser
        {
            get { return _strLoginUser; }
        }

        private bool IsLoginAdmin
        {
            get { return AppUserList.IsAdmin(_strLoginUser); }
        }

        private string SelectedUser
        {
            // Null when nothing is selected, and the handlers return early in that case.
            get { return lstUsers.SelectedItem as string; }
        }

        private void initTextByGloss()
        {
            // Texts follow the language in the option configuration, not the language the main
            // form was started with.
            string strLang = global::ManagerTool.Configuration.MTConfiguration.getInstance().clsOption.strLanguage;
            GlossaryLibrary.api OlyApi = new GlossaryLibrary.OlyDataEscCodeCnv();
            OlyApi.OlyCreateGlossInstance(global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, strLang);
            this.Text = OlyApi.GetDataString(1434);
            btnAdd.Text = OlyApi.GetDataString(1118);
            btnModify.Text = OlyApi.GetDataString(1117);
            btnRemove.Text = OlyApi.GetDataString(1119);
            btnClose.Text = OlyApi.GetDataString(1244);
            _msgNotAdmin = OlyApi.GetDataString(1433);
            _msgSetupPassword = OlyApi.GetDataString(1439);
            _msgSureDelete = OlyApi.GetDataString(1436);
        }

        /// <summary>
        /// Rebuilds the list sorted case-insensitively and selects strSelect. For example, users
        /// {carol, Admin, bob} show as Admin, bob, carol, and "BOB" selects index 1. A null result
        /// from QueryAllUsers gives an empty list.
        /// </summary>
        private void refreshList(string strSelect)
        {
            lstUsers.Items.Clear();
            HashSet<string> users = _appUserList.QueryAllUsers();
            List<string> names = (users == null) ? new List<string>() : new List<string>(users);
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
            {
                lstUsers.Items.Add(name);
            }
            int index = -1;
            for (int i = 0; i < lstUsers.Items.Count; i++)
            {
                // The loop does not stop at a match, so among names that differ only in case the
                // last one wins.
                if (string.Equals((string)lstUsers.Items[i], strSelect, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                }
            }
            // Without a match the first row is selected; an empty list gets -1.
            lstUsers.SelectedIndex = (index >= 0) ? index : (lstUsers.Items.Count > 0 ? 0 : -1);
        }

        /// <summary>追加</summary>
        internal void btnAdd_Click(object sender, EventArgs e)
        {
            if (!IsLoginAdmin)
            {
                MessageBox.Show(this, _msgNotAdmin, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!_appUserList.IsNeedAuth())
            {
                // Admin のパスワードが無いうちはユーザを追加できない
                MessageBox.Show(this, _msgSetupPassword, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Built with the list alone, for a new user. The list is refreshed only when the
            // dialog returns OK and Add reports success.
            using (LoginPasswordSettingDialog dlg = new LoginPasswordSettingDialog(_appUserList))
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                if (dlg.ShowDialog(this) == DialogResult.OK && _appUserList.Add(dlg.UserInfo))
                {
                    refreshList(dlg.UserInfo.UserName);
                }
            }
        }

        /// <summary>変更（Admin のログインIDは変えられない）</summary>
        internal void btnModify_Click(object sender, EventArgs e)
        {
            string strUser = SelectedUser;
            if (strUser == null)
            {
                return;
            }
            // Users who are not Admin may open only their own entry.
            if (!IsLoginAdmin && !string.Equals(strUser, _strLoginUser, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(this, _msgNotAdmin, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The third argument is false exactly when the edited user is Admin.
            using (LoginPasswordSettingDialog dlg = new LoginPasswordSettingDialog(_appUserList, strUser, !AppUserList.IsAdmin(strUser)))
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                if (dlg.ShowDialog(this) == DialogResult.OK && _appUserList.Update(strUser, dlg.UserInfo))
                {
                    // When users rename their own entry, _strLoginUser is updated, so later rights
                    // checks and LoginUser use the new name.
                    if (string.Equals(strUser, _strLoginUser, StringComparison.OrdinalIgnoreCase))
                    {
                        _strLoginUser = dlg.UserInfo.UserName;
                    }
                    refreshList(dlg.UserInfo.UserName);
                }
            }
        }

        /// <summary>削除（ログイン中のユーザ自身は削除できない）</summary>
        internal void btnRemove_Click(object sender, EventArgs e)
        {
            string strUser = SelectedUser;
            // Selecting oneself is ignored silently, before the rights check;
            // lstUsers_SelectedIndexChanged also keeps the button disabled in that case.
            if (strUser == null || string.Equals(strUser, _strLoginUser, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (!IsLoginAdmin)
            {
                MessageBox.Show(this, _msgNotAdmin, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (MessageBox.Show(this, _msgSureDelete, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // After a successful delete the login user is reselected; it cannot be the deleted
            // name, which the first check excluded.
            if (_appUserList.Delete(strUser))
            {
                refreshList(_strLoginUser);
            }
        }

        private void lstUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strUser = SelectedUser;
            // Modify needs a selection, and remove also excludes the login user. Add is left alone
            // because its rights check runs on click.
            btnModify.Enabled = strUser != null;
            btnRemove.Enabled = strUser != null && !string.Equals(strUser, _strLoginUser, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Close is both the accept and the cancel button and returns OK, so Enter, Escape and the
        /// button all close with OK. Each change has already gone through AppUserList in its own
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lstUsers.Location = new Point(12, 12);
            this.lstUsers.Size = new Size(260, 150);
            this.lstUsers.Name = "lstUsers";
            this.lstUsers.SelectedIndexChanged += new EventHandler(this.lstUsers_SelectedIndexChanged);
            this.btnAdd.Location = new Point(284, 12);
            this.btnModify.Location = new Point(284, 44);
            this.btnRemove.Location = new Point(284, 76);
            this.btnClose.Location = new Point(284, 136);
            foreach (Button btn in new Button[] { btnAdd, btnModify, btnRemove, btnClose })
            {
                btn.Size = new Size(96, 26);
            }
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnModify.Click += new EventHandler(this.btnModify_Click);
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            this.btnClose.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(392, 176);
            this.Controls.AddRange(new Control[] { lstUsers, btnAdd, btnModify, btnRemove, btnClose });
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Name = "AppUserSettingDialog";
            this.ResumeLayout(false);
        }
    }
}
