/*
 * Options dialog opened by show, which loads a configuration and local copies of the repositories
 * into the controls, translates the texts through the glossary and runs modally. Repository edits
 * go through MTRepositoryConfigForm into the local list. OK runs applyInput, which checks the
 * input tab by tab and, on success, builds the new configuration from a copy of the one passed in.
 * Cancel or a failed check leaves clsLocConfiguration null. The update check can instead close the
 * form early with blnDoUpdate set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GlossaryLibrary;
using static GlossaryLibrary.OlyDataKeep;
using ManagerTool.Common;
using ManagerTool.Configuration;
using ManagerTool.Repository;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// オプション画面: リポジトリ(MTRepositoryConfigForm で追加・変更)、タスクトレイと自動起動、
    /// プロキシ、更新チェックの間隔、ダウンロードのスケジュール、表示言語。
    /// OK で入力を確かめ、clsLocConfiguration と aryRepositories に結果を置きます(保存はメインフォーム)。
    /// </summary>
    public class MTOptionForm : Form
    {
        /// <summary>表示言語の並び(コンボボックスの順)</summary>
        private static readonly string[] cLANGUAGES = { "ENU", "DEU", "FRA", "ITA", "ESP", "RUS" };

        #region コントロール
        private TabControl tabOption;
        private TabPage tabGeneral, tabNetwork, tabUpdate, tabDownload, tabLanguage;
        private ListView lvwRepository;
        private Button btnRepoModify, btnRepoAdd, btnRepoRemove;
        private CheckBox chkStartup, chkBackground;
        private RadioButton rdoProxyIE, rdoProxyNone, rdoProxyManual;
        private TextBox txtProxyAddress, txtProxyPort;
        private CheckBox chkAutoUpdate;
        private NumericUpDown nudUpdateInterval;
        private Button btnCheckNow;
        private NumericUpDown nudDownloadInterval;
        private TextBox txtDownloadStart;
        private ComboBox cboLanguage;
        private Button btnOK, btnCancel;
        private Label lblRepoTitle, lblTrayTitle, lblProxyInfo, lblProxyAddress, lblProxyPort, lblUpdateInfo,
            lblUpdateEvery, lblUpdateDays, lblScheduleInfo, lblScheduleEvery, lblScheduleDays, lblScheduleStart,
            lblLanguageInfo, lblLanguage;
        #endregion

        #region フィールド
        /// <summary>
        /// May be null. showDialog then falls back to MessageBox, and show keeps btnCheckNow
        /// disabled, so the update check can only run with a main form.
        /// </summary>
        private readonly MTMainForm _clsMainForm;
        /// <summary>
        /// applyInput copies this and overwrites only what the dialog edits, so other settings
        /// carry over.
        /// </summary>
        private MTOptionConfiguration _clsOrgConfiguration;
        /// <summary>
        /// Reset to null on each show and set only by a successful applyInput, so null tells the
        /// caller that nothing was accepted.
        /// </summary>
        private MTOptionConfiguration _clsLocConfiguration;
        /// <summary>
        /// The same instance is cleared and refilled by every show, so a list taken from the
        /// property changes on the next show.
        /// </summary>
        private List<MTRepositoryManager> _aryRepositories = new List<MTRepositoryManager>();
        /// <summary>
        /// Reset on each show; set only by btnCheckNow_Click.
        /// </summary>
        private bool _blnDoUpdate;
        /// <summary>
        /// Language for the glossary and the combo's starting entry. applyInput compares the chosen
        /// language with it to decide whether to show the restart notice.
        /// </summary>
        private string _strLanguage = "ENU";

        /// <summary>
        /// English fallbacks. They stay in use when textSet cannot load the glossary, and are
        /// replaced with translated texts otherwise.
        /// </summary>
        private string rGLS_DLG_NO_REPOSITORY = "No repository is set.";
        private string rGLS_DLG_CONF_REMOVE_REPO = "Remove?";
        private string rGLS_DLG_NO_PROXY_ADDR = "Please enter the proxy address.";
        private string rGLS_DLG_NO_PROXY_PORT = "Please enter the proxy port.";
        private string rGLS_DLG_ERR_PROXY_PORT = "The proxy port is not valid.";
        private string rGLS_DLG_ERR_PROXY_ADDR = "The proxy address is not valid.";
        private string rGLS_DLG_NO_SCHEDULE_START = "Please enter the start time.";
        private string rGLS_DLG_ERR_SCHEDULE_START = "The start time is not valid.";
        private string rGLS_DLG_LANGUAGE_CHANGE = "The new language takes effect after a restart.";
        private string rGLS_DLG_DO_UPDATE_CHECK = "Check for updates now?";
        private string rGLS_REPO_TYPE_SERVICE = "SC Service", rGLS_REPO_TYPE_FOLDER = "File System", rGLS_REPO_TYPE_R5 = "Legacy ODMS (R5)";
        private string rGLS_REPO_INTERVAL_FORMAT = "Every {0} minute(s)", rGLS_REPO_INTERVAL_OFF = "Off";
        #endregion

        #region プロパティ
        /// <summary>OK で閉じた時の新しい設定(取り消しでは null)</summary>
        public MTOptionConfiguration clsLocConfiguration
        {
            get { return _clsLocConfiguration; }
        }

        /// <summary>画面で編集したリポジトリ(既存は元の順番、新規は順番 0)</summary>
        public List<MTRepositoryManager> aryRepositories
        {
            get { return _aryRepositories; }
        }

        /// <summary>更新の確認から System Configuration Program の更新が選ばれた</summary>
        public bool blnDoUpdate
        {
            get { return _blnDoUpdate; }
        }
        #endregion

        public MTOptionForm(MTMainForm parent)
        {
            _clsMainForm = parent;
            InitializeComponent();
        }

        /// <summary>
        /// Builds every tab by hand. Only rdoProxyManual gets a CheckedChanged handler, because
        /// entering or leaving the manual choice always changes that button, and that is all the
        /// enabling logic needs. The spin boxes take their ranges from MTOptionConfiguration
        /// constants, and double-clicking a repository row runs the modify handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabOption = new TabControl();
            this.tabGeneral = new TabPage();
            this.tabNetwork = new TabPage();
            this.tabUpdate = new TabPage();
            this.tabDownload = new TabPage();
            this.tabLanguage = new TabPage();
            this.lvwRepository = new ListView();
            this.btnRepoModify = new Button();
            this.btnRepoAdd = new Button();
            this.btnRepoRemove = new Button();
            this.chkStartup = new CheckBox();
            this.chkBackground = new CheckBox();
            this.rdoProxyIE = new RadioButton();
            this.rdoProxyNone = new RadioButton();
            this.rdoProxyManual = new RadioButton();
            this.txtProxyAddress = new TextBox();
            this.txtProxyPort = new TextBox();
            this.chkAutoUpdate = new CheckBox();
            this.nudUpdateInterval = new NumericUpDown();
            this.btnCheckNow = new Button();
            this.nudDownloadInterval = new NumericUpDown();
            this.txtDownloadStart = new TextBox();
            this.cboLanguage = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.lblRepoTitle = new Label();
            this.lblTrayTitle = new Label();
            this.lblProxyInfo = new Label();
            this.lblProxyAddress = new Label();
            this.lblProxyPort = new Label();
            this.lblUpdateInfo = new Label();
            this.lblUpdateEvery = new Label();
            this.lblUpdateDays = new Label();
            this.lblScheduleInfo = new Label();
            this.lblScheduleEvery = new Label();
            this.lblScheduleDays = new Label();
            this.lblScheduleStart = new Label();
            this.lblLanguageInfo = new Label();
            this.lblLanguage = new Label();
            this.SuspendLayout();

            // 一般: リポジトリとタスクトレイ
            this.lblRepoTitle.SetBounds(8, 8, 420, 18);
            this.lvwRepository.SetBounds(8, 28, 420, 140);
            this.lvwRepository.View = View.Details;
            this.lvwRepository.FullRowSelect = true;
            this.lvwRepository.HideSelection = false;
            this.lvwRepository.MultiSelect = false;
            this.lvwRepository.Name = "lvwRepository";
            this.lvwRepository.SelectedIndexChanged += new EventHandler(this.lvwRepository_SelectedIndexChanged);
            this.lvwRepository.DoubleClick += new EventHandler(this.btnRepoModify_Click);
            this.btnRepoModify.SetBounds(192, 174, 75, 24);
            this.btnRepoModify.Click += new EventHandler(this.btnRepoModify_Click);
            this.btnRepoAdd.SetBounds(272, 174, 75, 24);
            this.btnRepoAdd.Click += new EventHandler(this.btnRepoAdd_Click);
            this.btnRepoRemove.SetBounds(352, 174, 75, 24);
            this.btnRepoRemove.Click += new EventHandler(this.btnRepoRemove_Click);
            this.lblTrayTitle.SetBounds(8, 210, 420, 18);
            this.chkStartup.SetBounds(16, 230, 410, 22);
            this.chkBackground.SetBounds(16, 254, 410, 22);
            this.tabGeneral.Controls.AddRange(new Control[] { this.lblRepoTitle, this.lvwRepository, this.btnRepoModify,
                this.btnRepoAdd, this.btnRepoRemove, this.lblTrayTitle, this.chkStartup, this.chkBackground });

            // ネットワーク: プロキシ
            this.lblProxyInfo.SetBounds(8, 8, 420, 32);
            this.rdoProxyIE.SetBounds(16, 44, 400, 22);
            this.rdoProxyNone.SetBounds(16, 68, 400, 22);
            this.rdoProxyManual.SetBounds(16, 92, 400, 22);
            this.rdoProxyManual.CheckedChanged += new EventHandler(this.rdoProxy_CheckedChanged);
            this.lblProxyAddress.SetBounds(40, 122, 80, 18);
            this.txtProxyAddress.SetBounds(124, 120, 200, 22);
            this.lblProxyPort.SetBounds(40, 150, 80, 18);
            this.txtProxyPort.SetBounds(124, 148, 60, 22);
            this.tabNetwork.Controls.AddRange(new Control[] { this.lblProxyInfo, this.rdoProxyIE, this.rdoProxyNone,
                this.rdoProxyManual, this.lblProxyAddress, this.txtProxyAddress, this.lblProxyPort, this.txtProxyPort });

            // 更新: 自動チェックと間隔
            this.chkAutoUpdate.SetBounds(16, 8, 400, 22);
            this.chkAutoUpdate.CheckedChanged += new EventHandler(this.chkAutoUpdate_CheckedChanged);
            this.lblUpdateInfo.SetBounds(8, 36, 420, 18);
            this.lblUpdateEvery.SetBounds(16, 62, 100, 18);
            this.nudUpdateInterval.SetBounds(120, 60, 50, 22);
            this.nudUpdateInterval.Minimum = MTOptionConfiguration.cUPDATE_INTVL_MIN;
            this.nudUpdateInterval.Maximum = MTOptionConfiguration.cUPDATE_INTVL_MAX;
            this.lblUpdateDays.SetBounds(176, 62, 100, 18);
            this.btnCheckNow.SetBounds(16, 100, 120, 26);
            this.btnCheckNow.Click += new EventHandler(this.btnCheckNow_Click);
            this.tabUpdate.Controls.AddRange(new Control[] { this.chkAutoUpdate, this.lblUpdateInfo, this.lblUpdateEvery,
                this.nudUpdateInterval, this.lblUpdateDays, this.btnCheckNow });

            // ダウンロード: スケジュール
            this.lblScheduleInfo.SetBounds(8, 8, 420, 18);
            this.lblScheduleEvery.SetBounds(16, 36, 100, 18);
            this.nudDownloadInterval.SetBounds(120, 34, 50, 22);
            this.nudDownloadInterval.Minimum = MTOptionConfiguration.cPACK_DOWNLOAD_INTVL_MIN;
            this.nudDownloadInterval.Maximum = MTOptionConfiguration.cPACK_DOWNLOAD_INTVL_MAX;
            this.lblScheduleDays.SetBounds(176, 36, 100, 18);
            this.lblScheduleStart.SetBounds(16, 66, 100, 18);
            this.txtDownloadStart.SetBounds(120, 64, 60, 22);
            this.tabDownload.Controls.AddRange(new Control[] { this.lblScheduleInfo, this.lblScheduleEvery,
                this.nudDownloadInterval, this.lblScheduleDays, this.lblScheduleStart, this.txtDownloadStart });

            // 言語
            this.lblLanguageInfo.SetBounds(8, 8, 420, 32);
            this.lblLanguage.SetBounds(16, 46, 100, 18);
            this.cboLanguage.SetBounds(120, 44, 200, 22);
            this.cboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tabLanguage.Controls.AddRange(new Control[] { this.lblLanguageInfo, this.lblLanguage, this.cboLanguage });

            this.tabOption.SetBounds(8, 8, 444, 320);
            this.tabOption.TabPages.AddRange(new TabPage[] { this.tabGeneral, this.tabNetwork, this.tabUpdate, this.tabDownload, this.tabLanguage });
            this.btnOK.SetBounds(296, 336, 75, 26);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.SetBounds(377, 336, 75, 26);
            this.btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(460, 370);
            this.Controls.AddRange(new Control[] { this.tabOption, this.btnOK, this.btnCancel });
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTOptionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 設定を画面に出してモーダルで開きます
        /// </summary>
        /// <param name="owner">親</param>
        /// <param name="objOpt">編集する設定(コピー)</param>
        /// <param name="blnDispMode">false: リポジトリが無くメインフォームが使えない状態(リポジトリの設定だけ)</param>
        public void show(IWin32Window owner, MTOptionConfiguration objOpt, bool blnDispMode)
        {
            _clsOrgConfiguration = objOpt;
            _clsLocConfiguration = null;
            _blnDoUpdate = false;
            // An empty or null language falls back to ENU before textSet uses it.
            _strLanguage = string.IsNullOrEmpty(objOpt.strLanguage) ? "ENU" : objOpt.strLanguage;
            // Runs before the list is filled, because showRepositoryList reads the translated type
            // and interval labels and textSet recreates the list columns.
            textSet();

            // リポジトリは設定のコピーで編集する(メインフォームが順番で元と突き合わせる)
            _aryRepositories.Clear();
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManagerSortByOrder())
            {
                MTRepositoryManager copy = new MTRepositoryManager(new MTRepositorySetting(repo.clsRepoSetting));
                // The manager is built from the setting alone, so the path is carried over
                // separately.
                copy.strRepositoryPath = repo.strRepositoryPath;
                _aryRepositories.Add(copy);
            }
            showRepositoryList();

            chkStartup.Checked = objOpt.intAutoStart == MTOptionConfiguration.AutoStart.On;
            chkBackground.Checked = objOpt.intBackgroundRun == MTOptionConfiguration.BackGround.On;
            rdoProxyIE.Checked = objOpt.intNetProxyType == MTOptionConfiguration.NetworkProxy.IESetting;
            rdoProxyNone.Checked = objOpt.intNetProxyType == MTOptionConfiguration.NetworkProxy.ProxyNotUse;
            rdoProxyManual.Checked = objOpt.intNetProxyType == MTOptionConfiguration.NetworkProxy.UserSetting;
            txtProxyAddress.Text = objOpt.strNetProxyAddress;
            txtProxyPort.Text = objOpt.intNetPortNum.ToString();
            // Called directly because assigning Checked raises no event when the manual button
            // keeps its state, for example when it was already unchecked. This sets the enabled
            // state of the proxy fields either way.
            rdoProxy_CheckedChanged(this, EventArgs.Empty);
            chkAutoUpdate.Checked = objOpt.intAutoUpdate == MTOptionConfiguration.AutoUpdate.On;
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside the Minimum and
            // Maximum set in InitializeComponent, so both stored intervals must lie in the
            // MTOptionConfiguration ranges.
            nudUpdateInterval.Value = objOpt.intAutoUpdateInterval;
            chkAutoUpdate_CheckedChanged(this, EventArgs.Empty);
            nudDownloadInterval.Value = objOpt.intPackageUpdateInterval;
            // Shown with two-digit hours and no seconds; for example, 7:05:30 becomes 07:05, and
            // an unchanged field is saved back as 07:05:00.
            txtDownloadStart.Text = objOpt.timPackageUpdateStartTime.tmsValue.ToString(@"hh\:mm");
            int intLang = Array.IndexOf(cLANGUAGES, _strLanguage);
            // A language missing from cLANGUAGES selects the first entry; applyInput then saves
            // ENU and shows the restart notice, since ENU differs from _strLanguage.
            cboLanguage.SelectedIndex = intLang < 0 ? 0 : intLang;

            // リポジトリが無い間はリポジトリの設定だけ
            tabNetwork.Enabled = tabUpdate.Enabled = tabDownload.Enabled = tabLanguage.Enabled = blnDispMode;
            btnCheckNow.Enabled = blnDispMode && _clsMainForm != null;
            // Sets the repository button states after the list is filled; no row is selected yet,
            // so modify and remove start disabled.
            lvwRepository_SelectedIndexChanged(this, EventArgs.Empty);

            this.ShowDialog(owner);
        }

        private void textSet()
        {
            api gloss = new OlyDataEscCodeCnv();
            // If the glossary fails to load, it returns at once and leaves the English defaults in
            // the message fields.
            if (GlossaryResult.GLOSSARY_ERROR == gloss.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, _strLanguage))
            {
                return;
            }
            this.Text = gloss.GetDataString(1095);
            tabGeneral.Text = gloss.GetDataString(1096);
            tabNetwork.Text = gloss.GetDataString(1097);
            tabUpdate.Text = gloss.GetDataString(1098);
            tabDownload.Text = gloss.GetDataString(1209);
            tabLanguage.Text = gloss.GetDataString(1210);
            lblRepoTitle.Text = gloss.GetDataString(1111);
            // The columns are cleared first because textSet runs on every show, and Add would
            // otherwise append another set.
            lvwRepository.Columns.Clear();
            lvwRepository.Columns.Add(gloss.GetDataString(1113), 100);
            lvwRepository.Columns.Add(gloss.GetDataString(1114), 90);
            lvwRepository.Columns.Add(gloss.GetDataString(1115), 140);
            lvwRepository.Columns.Add(gloss.GetDataString(1116), 86);
            btnRepoModify.Text = gloss.GetDataString(1117);
            btnRepoAdd.Text = gloss.GetDataString(1118);
            btnRepoRemove.Text = gloss.GetDataString(1119);
            lblTrayTitle.Text = gloss.GetDataString(1103);
            chkStartup.Text = gloss.GetDataString(1104);
            chkBackground.Text = gloss.GetDataString(1105);
            rGLS_REPO_TYPE_SERVICE = gloss.GetDataString(1106);
            rGLS_REPO_TYPE_FOLDER = gloss.GetDataString(1107);
            rGLS_REPO_TYPE_R5 = gloss.GetDataString(1108);
            rGLS_REPO_INTERVAL_FORMAT = gloss.GetDataString(1109);
            rGLS_REPO_INTERVAL_OFF = gloss.GetDataString(1110);
            rGLS_DLG_NO_REPOSITORY = gloss.GetDataString(1120);
            rGLS_DLG_CONF_REMOVE_REPO = gloss.GetDataString(1121);
            lblProxyInfo.Text = gloss.GetDataString(1123);
            rdoProxyIE.Text = gloss.GetDataString(1124);
            rdoProxyNone.Text = gloss.GetDataString(1125);
            rdoProxyManual.Text = gloss.GetDataString(1126);
            lblProxyAddress.Text = gloss.GetDataString(1127);
            lblProxyPort.Text = gloss.GetDataString(1128);
            chkAutoUpdate.Text = gloss.GetDataString(1130);
            lblUpdateInfo.Text = gloss.GetDataString(1131);
            lblUpdateEvery.Text = gloss.GetDataString(1132);
            lblUpdateDays.Text = gloss.GetDataString(1133);
            btnCheckNow.Text = gloss.GetDataString(1224);
            rGLS_DLG_NO_PROXY_ADDR = gloss.GetDataString(1163);
            rGLS_DLG_NO_PROXY_PORT = gloss.GetDataString(1164);
            rGLS_DLG_ERR_PROXY_PORT = gloss.GetDataString(1165);
            rGLS_DLG_ERR_PROXY_ADDR = gloss.GetDataString(1334);
            lblScheduleInfo.Text = gloss.GetDataString(1220);
            lblScheduleEvery.Text = gloss.GetDataString(1221);
            lblScheduleDays.Text = gloss.GetDataString(1222);
            lblScheduleStart.Text = gloss.GetDataString(1223);
            rGLS_DLG_NO_SCHEDULE_START = gloss.GetDataString(1237);
            rGLS_DLG_ERR_SCHEDULE_START = gloss.GetDataString(1238);
            lblLanguageInfo.Text = gloss.GetDataString(1211);
            lblLanguage.Text = gloss.GetDataString(1212);
            cboLanguage.Items.Clear();
            // One combo entry for each cLANGUAGES element, taken from consecutive glossary IDs, so
            // the combo index equals the array index that show and applyInput use.
            for (int i = 0; i < cLANGUAGES.Length; i++)
            {
                cboLanguage.Items.Add(gloss.GetDataString(1213 + i));
            }
            rGLS_DLG_LANGUAGE_CHANGE = gloss.GetDataString(1225);
            rGLS_DLG_DO_UPDATE_CHECK = gloss.GetDataString(1253);
            btnOK.Text = gloss.GetDataString(1001);
            btnCancel.Text = gloss.GetDataString(1002);
        }

        #region リポジトリ
        /// <summary>
        /// Redraws every row from _aryRepositories and tags each row with its manager, so
        /// selectedRepository can map the selection back. Any type other than ODMS_Service and R5
        /// is labelled as a folder.
        /// </summary>
        private void showRepositoryList()
        {
            lvwRepository.Items.Clear();
            foreach (MTRepositoryManager repo in _aryRepositories)
            {
                MTRepositorySetting s = repo.clsRepoSetting;
                string strType = s.Type == RepositoryType.ODMS_Service ? rGLS_REPO_TYPE_SERVICE
                    : (s.Type == RepositoryType.R5 ? rGLS_REPO_TYPE_R5 : rGLS_REPO_TYPE_FOLDER);
                // Service repositories show address:port; the others show their folder.
                string strAddress = s.Type == RepositoryType.ODMS_Service ? s.strAddress + ":" + s.PortNumber : s.strFolder;
                // An interval of 0 shows the off text. Otherwise the interval is divided by 60
                // with integer division, so 600 shows 10 and 90 shows 1.
                string strInterval = s.Interval == 0 ? rGLS_REPO_INTERVAL_OFF
                    : string.Format(rGLS_REPO_INTERVAL_FORMAT, s.Interval / 60);
                ListViewItem item = new ListViewItem(new string[] { s.strName, strType, strAddress, strInterval });
                item.Tag = repo;
                lvwRepository.Items.Add(item);
            }
        }

        private MTRepositoryManager selectedRepository()
        {
            // MultiSelect is off, so the first selected row is the only one.
            return lvwRepository.SelectedItems.Count == 0 ? null : (MTRepositoryManager)lvwRepository.SelectedItems[0].Tag;
        }

        private void lvwRepository_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool blnSel = selectedRepository() != null;
            btnRepoModify.Enabled = blnSel;
            btnRepoRemove.Enabled = blnSel;
            // Add stays enabled only while there are fewer than MAX_REPOSITORY repositories. The
            // add and remove handlers call this again so the limit is rechecked.
            btnRepoAdd.Enabled = _aryRepositories.Count < MTRepositoryManagers.MAX_REPOSITORY;
        }

        private void btnRepoModify_Click(object sender, EventArgs e)
        {
            MTRepositoryManager repo = selectedRepository();
            if (repo == null)
            {
                return;
            }
            // The dialog receives the local copy's setting. The list is redrawn afterwards however
            // the dialog was closed.
            using (MTRepositoryConfigForm dlg = new MTRepositoryConfigForm(_strLanguage))
            {
                dlg.Show(this, repo.clsRepoSetting, true);
            }
            showRepositoryList();
        }

        private void btnRepoAdd_Click(object sender, EventArgs e)
        {
            MTRepositorySetting setting = new MTRepositorySetting();
            setting.Order = 0;
            using (MTRepositoryConfigForm dlg = new MTRepositoryConfigForm(_strLanguage))
            {
                dlg.Show(this, setting, false);
                // Cancelling the dialog adds nothing.
                if (!dlg.IsClickedOK)
                {
                    return;
                }
            }
            // Order is set to 0 again after the dialog, so a new repository is added with 0
            // whatever the dialog left there.
            setting.Order = 0;
            _aryRepositories.Add(new MTRepositoryManager(setting));
            showRepositoryList();
            lvwRepository_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void btnRepoRemove_Click(object sender, EventArgs e)
        {
            MTRepositoryManager repo = selectedRepository();
            if (repo == null)
            {
                return;
            }
            if (showDialog(rGLS_DLG_CONF_REMOVE_REPO, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // Only the local list loses the entry; what happens to the registered repository
            // depends on the code that reads aryRepositories.
            _aryRepositories.Remove(repo);
            showRepositoryList();
            lvwRepository_SelectedIndexChanged(this, EventArgs.Empty);
        }
        #endregion

        #region 入力
        private void rdoProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Address, port and their labels are editable only with the manual proxy choice.
            txtProxyAddress.Enabled = txtProxyPort.Enabled = rdoProxyManual.Checked;
            lblProxyAddress.Enabled = lblProxyPort.Enabled = rdoProxyManual.Checked;
        }

        private void chkAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            nudUpdateInterval.Enabled = lblUpdateEvery.Enabled = lblUpdateDays.Enabled = chkAutoUpdate.Checked;
        }

        /// <summary>
        /// 今すぐ確認: System Configuration Program の更新を確かめます。更新が選ばれたら閉じます。
        /// </summary>
        private void btnCheckNow_Click(object sender, EventArgs e)
        {
            // Asks first. If cmdManagerToolUpdate returns true, the form closes with Cancel, so
            // clsLocConfiguration stays null and only blnDoUpdate reports the choice.
            if (showDialog(rGLS_DLG_DO_UPDATE_CHECK, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            if (_clsMainForm.cmdManagerToolUpdate())
            {
                _blnDoUpdate = true;
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// 入力を確かめ、よければ新しい設定を作ります。だめなら知らせてそのタブを開き、false。
        /// </summary>
        internal bool applyInput()
        {
            // Checks run in tab order (general, network, download) and stop at the first failure.
            // Since objNew is local, a failure drops every value set so far and
            // _clsLocConfiguration stays null.
            if (_aryRepositories.Count == 0)
            {
                return fail(tabGeneral, lvwRepository, rGLS_DLG_NO_REPOSITORY);
            }
            // Works on a copy, so fields this form does not edit keep their values.
            MTOptionConfiguration objNew = _clsOrgConfiguration.getCopy();
            objNew.intAutoStart = chkStartup.Checked ? MTOptionConfiguration.AutoStart.On : MTOptionConfiguration.AutoStart.Off;
            objNew.intBackgroundRun = chkBackground.Checked ? MTOptionConfiguration.BackGround.On : MTOptionConfiguration.BackGround.Off;

            if (rdoProxyManual.Checked)
            {
                string strAddress = txtProxyAddress.Text.Trim();
                if (strAddress.Length == 0)
                {
                    return fail(tabNetwork, txtProxyAddress, rGLS_DLG_NO_PROXY_ADDR);
                }
                if (Uri.CheckHostName(strAddress) == UriHostNameType.Unknown)
                {
                    return fail(tabNetwork, txtProxyAddress, rGLS_DLG_ERR_PROXY_ADDR);
                }
                if (txtProxyPort.Text.Trim().Length == 0)
                {
                    return fail(tabNetwork, txtProxyPort, rGLS_DLG_NO_PROXY_PORT);
                }
                int intPort;
                // Text such as 8080x fails the parse, and a number outside cPROXY_PORT_MIN to
                // cPROXY_PORT_MAX is rejected with the same message.
                if (!int.TryParse(txtProxyPort.Text.Trim(), out intPort) ||
                    intPort < MTOptionConfiguration.cPROXY_PORT_MIN || intPort > MTOptionConfiguration.cPROXY_PORT_MAX)
                {
                    return fail(tabNetwork, txtProxyPort, rGLS_DLG_ERR_PROXY_PORT);
                }
                objNew.setProxyProperty(MTOptionConfiguration.NetworkProxy.UserSetting, strAddress, intPort);
            }
            else
            {
                // For the other two choices only the type changes; the previous address and port
                // are passed back, so they stay in the configuration.
                objNew.setProxyProperty(rdoProxyNone.Checked ? MTOptionConfiguration.NetworkProxy.ProxyNotUse
                    : MTOptionConfiguration.NetworkProxy.IESetting, objNew.strNetProxyAddress, objNew.intNetPortNum);
            }

            objNew.intAutoUpdate = chkAutoUpdate.Checked ? MTOptionConfiguration.AutoUpdate.On : MTOptionConfiguration.AutoUpdate.Off;
            // NumericUpDown keeps Value inside its Minimum and Maximum, so the intervals need no
            // further check.
            objNew.intAutoUpdateInterval = (int)nudUpdateInterval.Value;
            objNew.intPackageUpdateInterval = (int)nudDownloadInterval.Value;

            string strStart = txtDownloadStart.Text.Trim();
            if (strStart.Length == 0)
            {
                return fail(tabDownload, txtDownloadStart, rGLS_DLG_NO_SCHEDULE_START);
            }
            DateTime dtStart;
            // Accepts one- or two-digit hours, so 7:05 and 07:05 both give 07:05:00; 24:00 fails
            // because hours stop at 23.
            if (!DateTime.TryParseExact(strStart, new string[] { "H:mm", "HH:mm" }, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out dtStart))
            {
                return fail(tabDownload, txtDownloadStart, rGLS_DLG_ERR_SCHEDULE_START);
            }
            // Only the time of day is kept, and the date from parsing is dropped.
            objNew.timPackageUpdateStartTime = new MTTIMEClass(dtStart.TimeOfDay);

            // No selection (-1) maps to the first entry.
            string strLang = cLANGUAGES[Math.Max(0, cboLanguage.SelectedIndex)];
            if (strLang != _strLanguage)
            {
                // The notice only informs the user; the new language is saved either way.
                showDialog(rGLS_DLG_LANGUAGE_CHANGE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            objNew.strLanguage = strLang;
            // The cast uses the array position as the enum value, so the Language numbering must
            // follow the order of cLANGUAGES.
            objNew.intLanguage = (MTOptionConfiguration.Language)Array.IndexOf(cLANGUAGES, strLang);

            _clsLocConfiguration = objNew;
            return true;
        }

        private bool fail(TabPage page, Control control, string strMsg)
        {
            // Selects the failing tab before the message so the control is visible, then focuses
            // it. Returning false lets each check return this result directly.
            tabOption.SelectedTab = page;
            showDialog(strMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            control.Focus();
            return false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK has no DialogResult of its own, so a failed check keeps the form open. Enter
            // also reaches this handler through AcceptButton, while Cancel closes without running
            // the checks.
            if (applyInput())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private DialogResult showDialog(string strMsg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Messages go through the main form when there is one; otherwise MessageBox shows them
            // with this form's title.
            if (_clsMainForm != null)
            {
                return _clsMainForm.showMTDialog(strMsg, buttons, icon);
            }
            return MessageBox.Show(this, strMsg, this.Text, buttons, icon);
        }
        #endregion
    }
}
