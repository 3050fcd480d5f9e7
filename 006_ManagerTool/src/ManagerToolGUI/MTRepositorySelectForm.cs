/*
 * A modal dialog that lets the user tick one or more repositories by name. The constructor lays
 * out the controls and then fills their captions from the glossary in the configured language.
 * Show fills the checklist from the given repositories and runs ShowDialog. Only when the dialog
 * closes with OK does it append the ticked names to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ManagerTool.Repository;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// パッケージを追加するリポジトリの選択（複数可）
    /// </summary>
    public class MTRepositorySelectForm : Form
    {
        private readonly Label lblInfo = new Label { Name = "lblInfo" };
        private readonly CheckedListBox chkRepositories = new CheckedListBox { Name = "chkRepositories" };
        private readonly Button btnOK = new Button { Name = "btnOK" };
        private readonly Button btnCancel = new Button { Name = "btnCancel" };

        public MTRepositorySelectForm()
        {
            InitializeComponent();
            initTextByGloss();
        }

        /// <summary>
        /// リポジトリを選ばせる（モーダル）
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="repos">選択肢のリポジトリ</param>
        /// <param name="selected">選ばれたリポジトリの名前が入る（キャンセル・選択なしなら空のまま）</param>
        public void Show(IWin32Window owner, List<MTRepositoryManager> repos, List<string> selected)
        {
            // Clearing first means a reused form instance never keeps entries from an earlier
            // call, and every repository starts unticked.
            chkRepositories.Items.Clear();
            foreach (MTRepositoryManager repo in repos)
            {
                chkRepositories.Items.Add(repo.Name, false);
            }
            if (ShowDialog(owner) == DialogResult.OK)
            {
                foreach (object item in chkRepositories.CheckedItems)
                {
                    // The items were added as repository name strings, so the cast holds. Names
                    // are appended after anything already in selected, and nothing is added on
                    // Cancel.
                    selected.Add((string)item);
                }
            }
        }

        /// <summary>リポジトリの一覧（チェックしたものが選ばれる）</summary>
        public CheckedListBox RepositoryList
        {
            get { return chkRepositories; }
        }

        private void initTextByGloss()
        {
            string strLang = global::ManagerTool.Configuration.MTConfiguration.getInstance().clsOption.strLanguage;
            GlossaryLibrary.api OlyApi = new GlossaryLibrary.OlyDataEscCodeCnv();
            // The glossary instance must be created before any GetDataString call. The language
            // comes from the configuration option, not from the system.
            OlyApi.OlyCreateGlossInstance(global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, strLang);
            Text = OlyApi.GetDataString(1159);
            lblInfo.Text = OlyApi.GetDataString(1160);
            btnOK.Text = OlyApi.GetDataString(1001);
            btnCancel.Text = OlyApi.GetDataString(1002);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lblInfo.Location = new Point(12, 12);
            this.lblInfo.Size = new Size(316, 36);
            this.chkRepositories.Location = new Point(12, 52);
            this.chkRepositories.Size = new Size(316, 110);
            this.chkRepositories.CheckOnClick = true;
            this.btnOK.Location = new Point(148, 172);
            this.btnCancel.Location = new Point(241, 172);
            this.btnOK.Size = this.btnCancel.Size = new Size(87, 26);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(340, 210);
            this.Controls.AddRange(new Control[] { lblInfo, chkRepositories, btnOK, btnCancel });
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "MTRepositorySelectForm";
            this.ResumeLayout(false);
        }
    }
}
