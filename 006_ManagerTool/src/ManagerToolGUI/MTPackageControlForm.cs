/*
 * Hosts a borderless task form that fills the main window, with a repository/package tree on the
 * left, a module list top right and a checkbox tree of publish targets bottom right. Subclasses
 * fill these views through the virtual hooks. The commands and control events act on the current
 * selection, which getSelectList resolves. getSelectList also swaps the shared repository, package
 * manager and update-thread trio whenever the selected package belongs to another repository.
 * Change notifications are marshalled onto the UI thread by invoke. A timer cycles download icons
 * for the modules held in the animation list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Update;
using ManagerTool.User;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// パッケージ(ソフトウェア／ファームウェア)管理タスクの共通フォームです
    /// </summary>
    /// <remarks>
    /// 左にリポジトリ／パッケージのツリー、右上にモジュール一覧、右下に公開先(グループ／ユーザ)の
    /// ツリーを持ちます。MTSoftwareForm と MTFirmwareForm がこれを継承します。
    /// </remarks>
    public class MTPackageControlForm : Form, IMTManagerTask
    {
        #region 定数
        /// <summary>ヘルプのコンテキストID(ソフトウェア)</summary>
        protected const int cHELP_SOFT_CONTEXT_ID = 2000;
        /// <summary>ヘルプのコンテキストID(ファームウェア)</summary>
        protected const int cHELP_FIRM_CONTEXT_ID = 3000;
        /// <summary>公開先の最上位グループ(認証者)</summary>
        protected const string cGROUP_AUTHORS = "Authors";
        /// <summary>公開先の最上位グループ(入力者)</summary>
        protected const string cGROUP_TRANSCRIPTS = "Transcriptionists";

        /// <summary>モジュール一覧の状態アイコン(MTModule.State の値 - 1)</summary>
        private const int cIMG_STATE_BASE = 0;
        /// <summary>
        /// Animation frames start right after the state icons. With a count of 4 they take indexes
        /// 7 to 10, and InitializeComponent sizes imltModuleState to 7 + 4 = 11 images from these
        /// two constants.
        /// </summary>
        private const int cIMG_DOWNLOAD_ANIME = 7;
        /// <summary>
        /// Also the modulus for the frame counter in tmrDownloadAnime_Tick, so the counter stays in
        /// 0 to 3.
        /// </summary>
        private const int cIMG_DOWNLOAD_ANIME_COUNT = 4;
        #endregion

        #region コントロール
        protected SplitContainer splitContainer1;
        protected SplitContainer splitContainer2;
        protected TreeView treePackage;
        protected TreeView treePublish;
        protected ListView listModule;
        protected CheckBox chkAutoDownload;
        protected ImageList imltSoftPackage;
        protected ImageList imltModuleState;
        protected Label lblModuleListTitle;
        protected Label lblPublishTreeTitle;
        private Timer tmrDownloadAnime;
        private ColumnHeader colState;
        private ColumnHeader colName;
        private ColumnHeader colVersion;
        #endregion

        #region タスク情報
        /// <summary>
        /// Nothing in this class adds entries; it is only handed out through hstActionList.
        /// </summary>
        protected Dictionary<string, MTTaskActionElem> _hstActionList = new Dictionary<string, MTTaskActionElem>();
        protected string _strTaskName = string.Empty;
        protected string _strTaskMenuString = string.Empty;
        protected Image _objTaskIcon;
        /// <summary>
        /// Set true by active and false by notActive. While false, refreshForm and the control
        /// events skip the action bar and status bar notifications.
        /// </summary>
        protected bool _blnEnable;
        protected int _intContextID;
        /// <summary>
        /// Only SetControlsSize sets this, and nothing here resets it.
        /// </summary>
        protected bool _blnControlsInit;
        /// <summary>
        /// Stays "ENU" unless the configured language is non-empty. It is passed to the module
        /// property dialog.
        /// </summary>
        protected string _strSysLanguage = "ENU";
        #endregion

        #region 表示文言(グロッサリ)
        protected string _PackageRoot = string.Empty;
        protected string _ColmnName = "Name";
        protected string _ColmnVersion = "Version";
        protected string _MenuRefresh = "Refresh";
        protected string _MenuDownload = "Download";
        protected string _MenuDownloadCancel = "Cancel";
        protected string _MenuAdd = "Add";
        protected string _MenuRemove = "Remove";
        protected string _MenuInfo = "Information";
        /// <summary>
        /// Formatted with the count of modules in the FailNonDownload state. If a glossary text
        /// holds a placeholder other than {0}, the FormatException is caught and the raw text is
        /// shown instead.
        /// </summary>
        protected string _StatusBarFormat = "{0}";
        protected string _strNullError = string.Empty;
        protected string _strVersionError = string.Empty;
        protected string _strFileAccessError = string.Empty;
        protected string _strFileAppendError = string.Empty;
        protected string _strFileSecurityError = string.Empty;
        protected string _CommThreadErrorDownload = string.Empty;
        protected string _CommThreadErrorRefresh = string.Empty;
        protected string _CommThreadErrorGetUpDateInfo = string.Empty;
        protected string _strConnectError = string.Empty;
        protected string _strAddedPackageMsg = string.Empty;
        protected string _strDownloadCancelingMsg = string.Empty;
        protected string _AuthorsName = "Authors";
        protected string _TranscriptionistsName = "Transcriptionists";
        protected string _strNotCheckGroup = string.Empty;
        protected string _strMsgRemove = string.Empty;
        protected string _strDialogTitle = string.Empty;
        protected string _strDisableUserMsg = string.Empty;
        protected string _strDisableGroupMsg = string.Empty;
        #endregion

        #region ダウンロード管理
        /// <summary>ダウンロード中のモジュール</summary>
        protected List<MTModule> _aryDownloadModule = new List<MTModule>();
        /// <summary>キャンセル要求中のモジュール</summary>
        protected List<MTModule> _aryCancelModule = new List<MTModule>();
        /// <summary>今回キャンセルされたモジュール</summary>
        protected List<MTModule> _aryCanceledModule = new List<MTModule>();
        /// <summary>ダウンロードが完了したモジュール(吹き出し表示用)</summary>
        protected List<MTModule> _aryChoiceModule = new List<MTModule>();
        /// <summary>
        /// Read only by finishDownload, where it picks the end or the fail status animation.
        /// </summary>
        protected bool _blnDownloadComp;
        /// <summary>
        /// One-shot flag: finishDownload clears it before asking the main form for the balloon, so
        /// each set shows one balloon at most.
        /// </summary>
        protected bool _blnBalloon;
        /// <summary>アニメーション中のモジュール</summary>
        private List<MTModule> _aryAnimeModule = new List<MTModule>();
        /// <summary>
        /// One frame counter shared by every animating row, so all of them show the same frame.
        /// repaintListItem also uses it for rows that start downloading between ticks.
        /// </summary>
        private int _intAnimeIndex;
        #endregion

        #region 表示状態
        /// <summary>パッケージ名ごとのモジュール一覧の位置</summary>
        protected Dictionary<string, int> _dicPackagePos = new Dictionary<string, int>();
        protected string _strLastPackage = string.Empty;
        /// <summary>ツリーが折りたたまれている最中か</summary>
        protected bool blnCollapsing;
        /// <summary>公開先ツリーのチェック処理中(再入防止)</summary>
        private bool _blnPublishChecking;
        #endregion

        #region 対象
        /// <summary>
        /// Set by the public constructor or by initDialogs. It stays null after the designer
        /// constructor, which is why active, finishDownload and OnEventStartAnime check it.
        /// </summary>
        protected MTMainForm _clsMainForm;
        /// <summary>
        /// These three fields are kept in step by getSelectList, which replaces all of them
        /// together when the selection moves to another repository.
        /// </summary>
        private MTRepositoryManager _clsRepository;
        private MTPackageManager _clsPackageManager;
        private MTPackageUpdateThread _clsAutoUpdateThread;

        /// <summary>選択中のリポジトリ</summary>
        public MTRepositoryManager clsRepository
        {
            get { return _clsRepository; }
            set { _clsRepository = value; }
        }

        /// <summary>選択中のリポジトリのパッケージ管理</summary>
        public MTPackageManager clsPackageManager
        {
            get { return _clsPackageManager; }
            set { _clsPackageManager = value; }
        }

        /// <summary>選択中のリポジトリの更新スレッド</summary>
        public MTPackageUpdateThread clsAutoUpdateThread
        {
            get { return _clsAutoUpdateThread; }
            set { _clsAutoUpdateThread = value; }
        }
        #endregion

        #region ダイアログ
        /// <summary>
        /// Null until initDialogs runs; showDialog then falls back to a plain MessageBox.
        /// </summary>
        private MTMainForm.dlgShowMTDialogBase _dlgShowDialog;
        private MTMainForm.dlgOneParamNoReturnMTDialog _dlgRepositoryAccess;
        #endregion

        #region イベント
        /// <summary>
        /// Raised by OnStatusBarChange(string), which passes the status text as the sender
        /// argument.
        /// </summary>
        public event MTMainForm.dlgSubChangeStatusBar evtStatusBarChange;
        public event MTMainForm.dlgSubChangeActionBar evtActionBarChange;
        public event MTMainForm.dlgProgressBarAddEventHandler evtProgressBarAdd;
        public event MTMainForm.dlgProgressBarRemoveEventHandler evtProgressBarRemove;
        public event MTMainForm.dlgProgressBarSetValueEventHandler evtProgressBarValue;
        #endregion

        /// <summary>
        /// デザイナ用
        /// </summary>
        protected MTPackageControlForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">メインフォーム</param>
        public MTPackageControlForm(MTMainForm parent)
            : this()
        {
            // Only the parent is stored here; the dialog delegates stay null until initDialogs is
            // called.
            _clsMainForm = parent;
        }

        /// <summary>
        /// Builds the layout. splitContainer1 holds the package tree on the left and
        /// splitContainer2 on the right. splitContainer2 holds the module list with its title and
        /// auto-download checkbox on top, and the publish tree below. Both image lists get blank
        /// 16x16 bitmaps so that every index the code sets is valid. Layout stays suspended until
        /// all controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.splitContainer2 = new SplitContainer();
            this.treePackage = new TreeView();
            this.treePublish = new TreeView();
            this.listModule = new ListView();
            this.chkAutoDownload = new CheckBox();
            this.imltSoftPackage = new ImageList();
            this.imltModuleState = new ImageList();
            this.lblModuleListTitle = new Label();
            this.lblPublishTreeTitle = new Label();
            this.tmrDownloadAnime = new Timer();
            this.colState = new ColumnHeader();
            this.colName = new ColumnHeader();
            this.colVersion = new ColumnHeader();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            //
            // imltSoftPackage: リポジトリ(0-5)、パッケージ(6-14)の空のアイコン
            //
            this.imltSoftPackage.ColorDepth = ColorDepth.Depth32Bit;
            this.imltSoftPackage.ImageSize = new Size(16, 16);
            for (int i = 0; i < 15; i++)
            {
                this.imltSoftPackage.Images.Add(new Bitmap(16, 16));
            }
            //
            // imltModuleState: モジュール状態(0-6)、ダウンロードアニメ(7-10)の空のアイコン
            //
            this.imltModuleState.ColorDepth = ColorDepth.Depth32Bit;
            this.imltModuleState.ImageSize = new Size(16, 16);
            for (int i = 0; i < cIMG_DOWNLOAD_ANIME + cIMG_DOWNLOAD_ANIME_COUNT; i++)
            {
                this.imltModuleState.Images.Add(new Bitmap(16, 16));
            }
            //
            // splitContainer1
            //
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treePackage);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new Size(600, 400);
            this.splitContainer1.SplitterDistance = 180;
            //
            // treePackage
            //
            this.treePackage.Dock = DockStyle.Fill;
            this.treePackage.HideSelection = false;
            this.treePackage.ImageList = this.imltSoftPackage;
            this.treePackage.Name = "treePackage";
            this.treePackage.AfterSelect += new TreeViewEventHandler(this.treePackage_AfterSelect);
            this.treePackage.BeforeCollapse += new TreeViewCancelEventHandler(this.treePackage_BeforeCollapse);
            this.treePackage.AfterCollapse += new TreeViewEventHandler(this.treePackage_AfterCollapse);
            //
            // splitContainer2
            //
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.listModule);
            this.splitContainer2.Panel1.Controls.Add(this.chkAutoDownload);
            this.splitContainer2.Panel1.Controls.Add(this.lblModuleListTitle);
            this.splitContainer2.Panel2.Controls.Add(this.treePublish);
            this.splitContainer2.Panel2.Controls.Add(this.lblPublishTreeTitle);
            this.splitContainer2.Size = new Size(416, 400);
            this.splitContainer2.SplitterDistance = 200;
            //
            // lblModuleListTitle
            //
            this.lblModuleListTitle.Dock = DockStyle.Top;
            this.lblModuleListTitle.Name = "lblModuleListTitle";
            this.lblModuleListTitle.Height = 18;
            //
            // chkAutoDownload
            //
            this.chkAutoDownload.Dock = DockStyle.Bottom;
            this.chkAutoDownload.Name = "chkAutoDownload";
            this.chkAutoDownload.Height = 22;
            this.chkAutoDownload.Click += new EventHandler(this.chkAutoDownload_Click);
            //
            // listModule
            //
            this.listModule.Columns.AddRange(new ColumnHeader[] { this.colState, this.colName, this.colVersion });
            this.colState.Width = 24;
            this.colName.Width = 240;
            this.colVersion.Width = 120;
            this.listModule.Dock = DockStyle.Fill;
            this.listModule.FullRowSelect = true;
            this.listModule.HideSelection = false;
            this.listModule.MultiSelect = false;
            this.listModule.Name = "listModule";
            this.listModule.SmallImageList = this.imltModuleState;
            this.listModule.View = View.Details;
            this.listModule.SelectedIndexChanged += new EventHandler(this.listModule_SelectedIndexChanged);
            //
            // lblPublishTreeTitle
            //
            this.lblPublishTreeTitle.Dock = DockStyle.Top;
            this.lblPublishTreeTitle.Name = "lblPublishTreeTitle";
            this.lblPublishTreeTitle.Height = 18;
            //
            // treePublish
            //
            this.treePublish.CheckBoxes = true;
            this.treePublish.Dock = DockStyle.Fill;
            this.treePublish.Name = "treePublish";
            this.treePublish.AfterCheck += new TreeViewEventHandler(this.treePublish_AfterCheck);
            this.treePublish.BeforeCheck += new TreeViewCancelEventHandler(this.treePublish_BeforeCheck);
            //
            // tmrDownloadAnime
            //
            this.tmrDownloadAnime.Interval = 250;
            this.tmrDownloadAnime.Tick += new EventHandler(this.tmrDownloadAnime_Tick);
            //
            // MTPackageControlForm
            //
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.splitContainer1);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MTPackageControlForm";
            this.ShowInTaskbar = false;
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region IMTManagerTask
        /// <summary>
        /// The interface properties only expose the protected task fields; blnEnable is the only
        /// one with a setter.
        /// </summary>
        public string strTaskName
        {
            get { return _strTaskName; }
        }

        public string strTaskMenuString
        {
            get { return _strTaskMenuString; }
        }

        public Dictionary<string, MTTaskActionElem> hstActionList
        {
            get { return _hstActionList; }
        }

        public Image objTaskIcon
        {
            get { return _objTaskIcon; }
        }

        public bool blnEnable
        {
            get { return _blnEnable; }
            set { _blnEnable = value; }
        }

        public int intContextID
        {
            get { return _intContextID; }
        }

        public bool blnControlsInit
        {
            get { return _blnControlsInit; }
        }

        /// <summary>
        /// タスクが選ばれた: メインフォームの中に表示し、アクションとステータスを知らせます
        /// </summary>
        public virtual void active()
        {
            // Order matters. The form is attached as an MDI child once, shown, and then every view
            // is rebuilt, so the action bar and status bar notifications at the end reflect the
            // fresh state. Passing null to showListView means no particular package is being
            // refreshed.
            _blnEnable = true;
            if (_clsMainForm != null && this.MdiParent == null)
            {
                this.MdiParent = _clsMainForm;
            }
            this.Dock = DockStyle.Fill;
            this.Show();
            this.showTreeView();
            this.showListView(null);
            this.refreshPublishView();
            this.renewTaskActionElem();
            OnActionBarChange();
            OnStatusBarChange();
        }

        /// <summary>
        /// 他のタスクが選ばれた: 隠します
        /// </summary>
        public virtual void notActive()
        {
            // Only hides the form. Clearing _blnEnable suppresses action bar notifications from
            // events that arrive while the form is hidden.
            _blnEnable = false;
            this.Hide();
        }

        /// <summary>
        /// 終了時の後始末
        /// </summary>
        public virtual void dispose()
        {
            // This is the interface method, distinct from Form.Dispose. It stops the animation
            // timer and forgets the animating modules so later ticks repaint nothing.
            tmrDownloadAnime.Stop();
            _aryAnimeModule.Clear();
        }

        public virtual void SetControlsSize()
        {
            // The base version only records that control sizes were set.
            _blnControlsInit = true;
        }

        /// <summary>
        /// The base version registers nothing and reports success; the unregister counterpart below
        /// does the same.
        /// </summary>
        public virtual bool RegisterEventInRepository(MTRepositoryManager clsRepository)
        {
            return true;
        }

        public virtual bool UnregisterEventInRepository(MTRepositoryManager clsRepository)
        {
            return true;
        }
        #endregion

        #region 継承先が実装する処理
        /// <summary>モジュールを追加します</summary>
        protected virtual void cmdAdd()
        {
        }

        /// <summary>選択に従ってアクションの有効／無効を決めます</summary>
        protected virtual void renewTaskActionElem()
        {
        }

        /// <summary>選択中パッケージのモジュール一覧を表示します</summary>
        protected virtual void showListView(UpdateModule refreshPackage)
        {
        }

        /// <summary>リポジトリ／パッケージのツリーを表示します</summary>
        protected virtual void showTreeView()
        {
        }

        /// <summary>選択中モジュールの公開先を表示します</summary>
        protected virtual void showPublishView()
        {
        }

        /// <summary>古いモジュールの状態を整理します</summary>
        protected virtual void checkOldModule(MTPackage clsPackage)
        {
        }

        /// <summary>
        /// The base version returns null. getSelectList calls this and GetPackageUpdateThread
        /// whenever the selected node's repository differs from clsRepository.
        /// </summary>
        protected virtual MTPackageManager GetPackageManager(MTRepositoryManager repository)
        {
            return null;
        }

        protected virtual MTPackageUpdateThread GetPackageUpdateThread(MTRepositoryManager repository)
        {
            return null;
        }
        #endregion

        #region 初期化
        /// <summary>
        /// Needs a non-null parent, since both delegates are bound to its methods. showDialog uses
        /// the first delegate from then on.
        /// </summary>
        protected void initDialogs(MTMainForm parent)
        {
            _clsMainForm = parent;
            _dlgShowDialog = new MTMainForm.dlgShowMTDialogBase(parent.showMTDialog);
            _dlgRepositoryAccess = new MTMainForm.dlgOneParamNoReturnMTDialog(parent.showErrDlgRepositoryAccess);
        }

        /// <summary>
        /// グロッサリの言語を設定から読み込みます
        /// </summary>
        protected void initGlossary()
        {
            // A null or empty option leaves the previous language in place.
            string strLang = MTConfiguration.getInstance().clsOption.strLanguage;
            if (!string.IsNullOrEmpty(strLang))
            {
                _strSysLanguage = strLang;
            }
        }

        /// <summary>
        /// モジュール一覧の列見出しをグロッサリの文言にします
        /// </summary>
        protected void initListView()
        {
            // The state column keeps no header text; only the name and version columns get
            // glossary words.
            colName.Text = _ColmnName;
            colVersion.Text = _ColmnVersion;
        }
        #endregion

        #region コマンド
        /// <summary>
        /// 更新チェック: リポジトリを読み直し、更新サーバの一覧を取り込みます
        /// </summary>
        protected void cmdRefresh()
        {
            // Without a repository, no refresh is possible, so this silently does nothing.
            if (clsRepository == null)
            {
                return;
            }
            // The original cursor is saved so the finally block can restore it even when the
            // update check throws.
            Cursor orgCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Calls the watch thread's time-up handler directly with this form as sender, then
                // asks the update thread for an update check.
                clsRepository.clsRepoWatchThread.execTimeUpEvent(this, EventArgs.Empty);
                clsAutoUpdateThread.checkUpdate(false, null);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_CommThreadErrorRefresh, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = orgCursor;
            }
            // Runs even after a failure, so the tree shows whatever the repository now holds.
            refreshTreeView(this, EventArgs.Empty);
        }

        /// <summary>
        /// 選択中モジュールのダウンロードを始めます
        /// </summary>
        protected void cmdDownload()
        {
            // Needs both a selected package and a selected module; otherwise it returns silently.
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            try
            {
                clsAutoUpdateThread.startDownload(package, objMod);
                // The row starts animating as soon as the request is made. If startDownload
                // throws, this line is skipped and no animation starts.
                startTimer(objMod);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_CommThreadErrorDownload, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs whether or not the download request succeeded, so the list and actions are
            // redrawn either way.
            refreshForm(this, EventArgs.Empty);
        }

        /// <summary>
        /// 選択中モジュールのダウンロードを取り消します
        /// </summary>
        protected void cmdCancel()
        {
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            // The module is recorded as cancelling before the request, without duplicates, so the
            // pending state exists while the update thread handles it.
            if (!_aryCancelModule.Contains(objMod))
            {
                _aryCancelModule.Add(objMod);
            }
            try
            {
                clsAutoUpdateThread.cancelDownload(package, objMod);
            }
            catch (ArgumentException e)
            {
                // すでに終わっていたダウンロード
                MTConfiguration.outErrorLog(e);
                // An ArgumentException is treated as a download that had already ended, so the
                // pending entry is withdrawn. Other exceptions are not caught here.
                _aryCancelModule.Remove(objMod);
            }
            // The cancelling message is shown even when the pending entry was just withdrawn.
            OnStatusBarChange(_strDownloadCancelingMsg);
        }

        /// <summary>
        /// 選択中モジュールをリポジトリから削除します
        /// </summary>
        protected virtual void cmdRemove()
        {
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            // Only an explicit Yes continues; No or closing the dialog leaves the module in place.
            if (showDialog(_strMsgRemove, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                clsPackageManager.removeModule(package, objMod);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            refreshForm(this, EventArgs.Empty);
        }

        /// <summary>
        /// 選択中モジュールの説明を表示します
        /// </summary>
        protected void cmdProperty()
        {
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            // Without a description file name there is nothing to show, so the command returns
            // silently.
            if (package == null || objMod == null || string.IsNullOrEmpty(objMod.strDescription))
            {
                return;
            }
            try
            {
                // The description file sits in the package folder. For example, folder "X" and
                // description "desc.xml" give "X\desc.xml".
                string strPath = Path.Combine(clsRepository.getPackageFolder(clsPackageManager.strPackageGroupName, package), objMod.strDescription);
                if (!File.Exists(strPath))
                {
                    // The description is fetched only when the file is missing locally. Load then
                    // reads it, and any failure, including a still-missing file, ends in the
                    // update-info error dialog.
                    clsAutoUpdateThread.startDescriptionDownloadAndWaitForEnd(package, objMod);
                }
                XmlDocument objDoc = new XmlDocument();
                objDoc.Load(strPath);
                using (MTModulePropertyDialogForm dlg = new MTModulePropertyDialogForm(objDoc, _strSysLanguage))
                {
                    dlg.strName = objMod.strName;
                    dlg.strVersion = objMod.strVersion;
                    dlg.strSize = objMod.strFilesize;
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_CommThreadErrorGetUpDateInfo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region 表示の更新
        /// <summary>
        /// パッケージ管理の変更通知: モジュール一覧と公開先を描き直します
        /// </summary>
        public void refreshForm(object sender, EventArgs e)
        {
            // The sender reaches showListView only when it is an UpdateModule; any other sender
            // becomes null.
            MethodInvoker mi = delegate
            {
                showListView(sender as UpdateModule);
                refreshPublishView();
                renewTaskActionElem();
                if (_blnEnable)
                {
                    OnActionBarChange();
                    OnStatusBarChange();
                }
            };
            // May be called from background threads, so the work is routed through invoke.
            invoke(mi);
        }

        /// <summary>
        /// パッケージ追加の通知: ツリーから描き直します
        /// </summary>
        public void refreshTreeView(object sender, EventArgs e)
        {
            // The nested refreshForm call already runs on the UI thread, so its own invoke
            // executes inline.
            MethodInvoker mi = delegate
            {
                showTreeView();
                refreshForm(sender, e);
            };
            invoke(mi);
        }

        /// <summary>
        /// 公開先ツリーを描き直します
        /// </summary>
        protected void refreshPublishView()
        {
            // The flag makes treePublish_AfterCheck ignore the checks that showPublishView sets,
            // and makes treePublish_BeforeCheck let them through. The finally block resets the
            // flag and ends the batch update even if showPublishView throws.
            _blnPublishChecking = true;
            try
            {
                treePublish.BeginUpdate();
                showPublishView();
            }
            finally
            {
                treePublish.EndUpdate();
                _blnPublishChecking = false;
            }
        }

        /// <summary>
        /// 選択中のパッケージと、モジュール一覧で選択中のモジュールを返します
        /// </summary>
        protected MTPackage getSelectList(out MTModule objMod)
        {
            // Only a child node (a package) qualifies. A root node, which has no parent, or a
            // parent whose text names no repository, gives null with no module.
            objMod = null;
            TreeNode node = treePackage.SelectedNode;
            if (node == null || node.Parent == null)
            {
                return null;
            }
            MTRepositoryManager repo = MTRepositoryManagers.GetRepositoryManager(node.Parent.Text);
            if (repo == null)
            {
                return null;
            }
            // Switching the selection to another repository swaps all three shared objects. Later
            // commands then act on that repository's package manager and update thread.
            if (repo != clsRepository)
            {
                clsRepository = repo;
                clsPackageManager = GetPackageManager(repo);
                clsAutoUpdateThread = GetPackageUpdateThread(repo);
            }
            // The package is looked up by the tree node's Name, not by its displayed text.
            MTPackage package = (MTPackage)clsPackageManager.hstPackageList[node.Name];
            if (package == null)
            {
                return null;
            }
            if (listModule.SelectedItems.Count > 0)
            {
                // Modules are keyed by version: the key is the third column's text of the first
                // selected row.
                objMod = (MTModule)package.hstModules[getListItemVersionStr(listModule.SelectedItems[0])];
            }
            return package;
        }

        /// <summary>
        /// 一覧の行のバージョン文字列
        /// </summary>
        protected string getListItemVersionStr(ListViewItem item)
        {
            // A row with fewer than three sub-items yields an empty string, which getSelectList
            // still uses as the lookup key.
            if (item.SubItems.Count < 3)
            {
                return string.Empty;
            }
            return item.SubItems[2].Text;
        }

        /// <summary>
        /// 一覧の行の状態アイコンを、モジュールの状態に合わせます
        /// </summary>
        protected void repaintListItem(ListViewItem item, MTModule objMod)
        {
            // Tag links the row to its module, so tmrDownloadAnime_Tick can find the rows to
            // animate.
            item.Tag = objMod;
            int intState = objMod.intState;
            if (intState == (int)MTModule.State.stateDownloadNow)
            {
                startTimer(objMod);
                // A downloading row shows the current frame. For example, _intAnimeIndex 2 gives
                // image 7 + 2 = 9.
                item.ImageIndex = cIMG_DOWNLOAD_ANIME + _intAnimeIndex;
            }
            else
            {
                stopTimer(objMod);
                // State values start at 1, so state 1 maps to image 0 and state 3 to image 2.
                item.ImageIndex = cIMG_STATE_BASE + intState - 1;
            }
        }

        /// <summary>
        /// 公開先ツリーに最上位グループのグループ／ユーザを並べます
        /// </summary>
        /// <param name="objMod">公開するモジュール</param>
        /// <param name="strTopGroup">cGROUP_AUTHORS / cGROUP_TRANSCRIPTS</param>
        protected void showGroup(MTModule objMod, string strTopGroup)
        {
            // If the repository, its user managers or the requested top group is missing, no top
            // node is added at all.
            if (clsRepository == null || clsRepository.clsUserManagers == null)
            {
                return;
            }
            MTUserManager userMgr;
            if (!clsRepository.clsUserManagers.hstManagerCls.TryGetValue(strTopGroup, out userMgr))
            {
                return;
            }
            // The node key stays the fixed group name, which treePublish_AfterCheck reads back as
            // the top group. Only the displayed text comes from the glossary.
            string strTopText = strTopGroup == cGROUP_AUTHORS ? _AuthorsName : _TranscriptionistsName;
            TreeNode topNode = treePublish.Nodes.Add(strTopGroup, strTopText);
            bool blnAll = true;

            List<MTGroupProfile> groups = userMgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All);
            // Groups are listed in case-insensitive ordinal order of their keys.
            groups.Sort(delegate(MTGroupProfile a, MTGroupProfile b) { return string.Compare(a.getKeyStr(), b.getKeyStr(), StringComparison.OrdinalIgnoreCase); });
            foreach (MTGroupProfile group in groups)
            {
                string strGroup = group.getKeyStr();
                TreeNode groupNode = topNode.Nodes.Add(strGroup, strGroup);
                groupNode.Tag = group;
                groupNode.Checked = objMod.havePublish(strTopGroup, strGroup);
                // The top node's check depends on every group and on every user outside a group.
                // Users inside groups do not count.
                blnAll &= groupNode.Checked;
                foreach (MTUserProfile user in userMgr.getLoUserProfileList(
                    delegate(MTProfileClass n) { return MTUserManager.dlgSelOpt_BelongsGroup(n, strGroup); }))
                {
                    TreeNode userNode = groupNode.Nodes.Add(user.getKeyStr(), user.getKeyStr());
                    userNode.Tag = user;
                    userNode.Checked = objMod.havePublish(strTopGroup, user.getKeyStr());
                }
            }
            foreach (MTUserProfile user in userMgr.getLoUserProfileList(MTUserManager.dlgSelOpt_NotBelongGroup))
            {
                TreeNode userNode = topNode.Nodes.Add(user.getKeyStr(), user.getKeyStr());
                userNode.Tag = user;
                userNode.Checked = objMod.havePublish(strTopGroup, user.getKeyStr());
                blnAll &= userNode.Checked;
            }
            // An empty top group is never checked. Example: two published groups plus one
            // unpublished ungrouped user leave the top node unchecked.
            topNode.Checked = blnAll && topNode.Nodes.Count > 0;
            topNode.ExpandAll();
        }

        /// <summary>
        /// ダウンロードが一段落した: アニメーションを止め、吹き出しを出して表示を戻します
        /// </summary>
        protected void finishDownload()
        {
            // The end or fail animation and the balloon appear only once no module is still
            // downloading.
            if (_aryDownloadModule.Count == 0)
            {
                OnEventStartAnime(_blnDownloadComp ? MTMainForm.StatusAnime.aniEnd : MTMainForm.StatusAnime.aniFail);
                if (_blnBalloon && _clsMainForm != null)
                {
                    _blnBalloon = false;
                    _clsMainForm.showBalloon(this, EventArgs.Empty);
                }
            }
            // The loop iterates over a copy, because stopTimer removes items from _aryAnimeModule.
            foreach (MTModule mod in new List<MTModule>(_aryAnimeModule))
            {
                if (mod.intState != (int)MTModule.State.stateDownloadNow)
                {
                    stopTimer(mod);
                }
            }
            refreshForm(this, EventArgs.Empty);
        }

        /// <summary>モジュールのダウンロードアニメーションを始めます</summary>
        protected void startTimer(MTModule objMod)
        {
            // Duplicates are skipped so that one stopTimer call fully removes a module. Starting a
            // running timer has no further effect.
            if (!_aryAnimeModule.Contains(objMod))
            {
                _aryAnimeModule.Add(objMod);
            }
            tmrDownloadAnime.Start();
        }

        /// <summary>モジュールのダウンロードアニメーションを止めます</summary>
        protected void stopTimer(MTModule objMod)
        {
            // The timer stops as soon as the last animating module is removed.
            _aryAnimeModule.Remove(objMod);
            if (_aryAnimeModule.Count == 0)
            {
                tmrDownloadAnime.Stop();
            }
        }

        /// <summary>
        /// ファイルを開くダイアログ
        /// </summary>
        protected bool showOpenFileDlg(out string strPath, string strTitle, string strFilter)
        {
            // On cancel the method returns false with strPath null; only an existing single file
            // can be chosen.
            strPath = null;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = strTitle;
                dlg.Filter = strFilter;
                dlg.CheckFileExists = true;
                dlg.Multiselect = false;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                strPath = dlg.FileName;
                return true;
            }
        }

        protected DialogResult showDialog(string strMsg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (_dlgShowDialog == null)
            {
                return MessageBox.Show(this, strMsg, _strDialogTitle, buttons, icon);
            }
            return _dlgShowDialog(strMsg, buttons, icon);
        }

        private void invoke(MethodInvoker mi)
        {
            // Before the window handle exists, Invoke cannot marshal, so the delegate runs on the
            // calling thread. Otherwise Invoke runs it on the UI thread and waits for it to
            // finish.
            if (!this.IsHandleCreated || !this.InvokeRequired)
            {
                mi();
            }
            else
            {
                this.Invoke(mi);
            }
        }
        #endregion

        #region 通知
        protected void OnActionBarChange()
        {
            if (evtActionBarChange != null)
            {
                evtActionBarChange(this, EventArgs.Empty);
            }
        }

        protected void OnStatusBarChange()
        {
            // Counts the FailNonDownload modules across all packages of the current manager. For
            // example, two packages with 2 and 1 such modules show "3" with the format "{0}".
            int intCount = 0;
            if (clsPackageManager != null)
            {
                foreach (MTPackage pkg in clsPackageManager.hstPackageList.Values)
                {
                    intCount += pkg.getModuleList(MTPackage.dlgSelectOpt_FailNonDownload).Count;
                }
            }
            string strStatus;
            try
            {
                strStatus = string.Format(_StatusBarFormat, intCount);
            }
            catch (FormatException)
            {
                strStatus = _StatusBarFormat;
            }
            OnStatusBarChange(strStatus);
        }

        protected void OnStatusBarChange(string strStatus)
        {
            if (evtStatusBarChange != null)
            {
                // A null status is sent as an empty string.
                evtStatusBarChange(strStatus ?? string.Empty, EventArgs.Empty);
            }
        }

        protected void OnEventStartAnime(MTMainForm.StatusAnime anime)
        {
            if (_clsMainForm != null)
            {
                // The animation request goes straight to the main form rather than through an
                // event.
                _clsMainForm.animetionStatusBar(anime, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The progress-bar helpers below raise their events only when a handler is attached.
        /// </summary>
        protected void OnEventProgressBarAdd()
        {
            if (evtProgressBarAdd != null)
            {
                evtProgressBarAdd();
            }
        }

        protected void OnEventProgressBarValue(int value)
        {
            if (evtProgressBarValue != null)
            {
                evtProgressBarValue(value);
            }
        }

        protected void OnEventProgressBarRemove()
        {
            if (evtProgressBarRemove != null)
            {
                evtProgressBarRemove();
            }
        }
        #endregion

        #region コントロールのイベント
        private void treePackage_AfterSelect(object sender, TreeViewEventArgs e)
        {
            MTModule objMod;
            // Called only for its side effect of switching the shared repository, manager and
            // thread before the views are rebuilt; its results are discarded.
            getSelectList(out objMod);
            showListView(null);
            refreshPublishView();
            renewTaskActionElem();
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }

        private void treePackage_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            blnCollapsing = true;
        }

        private void treePackage_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // blnCollapsing is still true during this renewTaskActionElem call and is cleared only
            // afterwards.
            renewTaskActionElem();
            blnCollapsing = false;
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }

        private void listModule_SelectedIndexChanged(object sender, EventArgs e)
        {
            refreshPublishView();
            renewTaskActionElem();
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }

        /// <summary>
        /// 自動ダウンロードの設定を切り替えます(パッケージの変更はリポジトリへ書かれます)
        /// </summary>
        private void chkAutoDownload_Click(object sender, EventArgs e)
        {
            // Click fires after the checkbox has toggled, so Checked already holds the new
            // setting.
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null)
            {
                return;
            }
            package.intAutoDownload = chkAutoDownload.Checked
                ? (int)MTPackage.AutoDownload.downloadEnable : (int)MTPackage.AutoDownload.downloadDisable;
            // Only turning auto-download on prompts the update thread to act; turning it off just
            // changes the package value.
            if (chkAutoDownload.Checked && clsAutoUpdateThread != null)
            {
                clsAutoUpdateThread.updateAction();
            }
        }

        /// <summary>
        /// While the tree is being rebuilt, the flag lets every check through. Otherwise user
        /// checks are refused unless the tree background is white.
        /// </summary>
        private void treePublish_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // 公開できない状態(灰色)の間はチェックさせない
            if (!_blnPublishChecking && treePublish.BackColor != Color.White)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 公開先のチェック: グループはその下のユーザごと、モジュールの公開先に加え／外します
        /// </summary>
        private void treePublish_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checks set by code, during a rebuild or during the propagation below, are ignored
            // here.
            if (_blnPublishChecking)
            {
                return;
            }
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            // The root node's Name is the top group key set by showGroup, and it is passed with
            // every publish change.
            TreeNode top = e.Node;
            while (top.Parent != null)
            {
                top = top.Parent;
            }
            string strTopGroup = top.Name;

            _blnPublishChecking = true;
            try
            {
                List<TreeNode> targets = new List<TreeNode>();
                // Checking a top node affects its groups, their users and the ungrouped users, but
                // not the top node itself. Checking a group affects the group and its users; for
                // example, group G with users u1 and u2 gives three targets.
                if (e.Node.Parent == null)
                {
                    foreach (TreeNode child in e.Node.Nodes)
                    {
                        targets.Add(child);
                        foreach (TreeNode grandChild in child.Nodes)
                        {
                            targets.Add(grandChild);
                        }
                    }
                }
                else
                {
                    targets.Add(e.Node);
                    foreach (TreeNode child in e.Node.Nodes)
                    {
                        targets.Add(child);
                    }
                }
                foreach (TreeNode node in targets)
                {
                    // Setting Checked raises AfterCheck again, which the flag set above turns into
                    // an early return.
                    node.Checked = e.Node.Checked;
                    if (e.Node.Checked)
                    {
                        objMod.addPublish(strTopGroup, node.Name);
                    }
                    else
                    {
                        objMod.removePublish(strTopGroup, node.Name, true);
                    }
                    // The group update XML is regenerated once for each target, after its publish
                    // entry has changed.
                    clsRepository.createGroupXUpdateXML(strTopGroup, node.Name, clsPackageManager);
                }
            }
            catch (Exception ex)
            {
                MTConfiguration.outErrorLog(ex);
                showDialog(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _blnPublishChecking = false;
            }
            // The tree is rebuilt from the module's actual publish state, which also recomputes
            // the top node's check after partial failures.
            refreshPublishView();
        }

        private void tmrDownloadAnime_Tick(object sender, EventArgs e)
        {
            // The frame counter cycles 0, 1, 2, 3, 0. Each row whose Tag is an animating module
            // gets image 7 plus the new frame.
            _intAnimeIndex = (_intAnimeIndex + 1) % cIMG_DOWNLOAD_ANIME_COUNT;
            foreach (ListViewItem item in listModule.Items)
            {
                MTModule mod = item.Tag as MTModule;
                if (mod != null && _aryAnimeModule.Contains(mod))
                {
                    item.ImageIndex = cIMG_DOWNLOAD_ANIME + _intAnimeIndex;
                }
            }
        }
        #endregion
    }
}
