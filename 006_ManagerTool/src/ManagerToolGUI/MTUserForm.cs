/*
 * Hosts the user-management task inside the main window: a tree of repositories, each with two
 * role nodes and the role's groups, a list of the users and groups under the selected node, and a
 * detail list for one profile. Every command reads the current tree and list selection through the
 * selected* helpers, works on the matching MTUserManager, and then calls refreshAll. refreshAll
 * rebuilds the tree, the list and the details and works out again which actions are enabled.
 * Profiles are edited in an OptionBaseForm dialog on an OptionManager working copy, and working
 * copies that are not used are deleted. Change events from the user managers also lead to
 * refreshAll, passed to the UI thread when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GlossaryLibrary;
using static GlossaryLibrary.OlyDataKeep;
using ManagerTool.Common.Wrap;
using ManagerTool.Common.Wrap.OptionDialogWrap;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.Repository;
using ManagerTool.User;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// ユーザ管理タスク: リポジトリ／役割／グループのツリー、ユーザ一覧、詳細表示。
    /// 新規ユーザ・新規グループ・複数ユーザ追加・コピー・グループ移動・削除・プロファイル(グループ適用)・
    /// 更新・ドラッグ＆ドロップ(グループへの移動、他のリポジトリへのコピー)を MTUserManager で行います。
    /// </summary>
    public class MTUserForm : Form, IMTManagerTask
    {
        #region イメージID(ツリーと一覧で一つのイメージリストを使います)
        /// <summary>一覧のユーザのアイコン</summary>
        public enum UngroupedImageID
        {
            /// <summary>認証者</summary>
            Author = 0,
            /// <summary>入力者</summary>
            Transcriptionist = 1,
            /// <summary>接続できないリポジトリの認証者(ドラッグ不可)</summary>
            Admin = 2,
            /// <summary>接続できないリポジトリの入力者(ドラッグ不可)</summary>
            Standard = 3,
        }

        /// <summary>役割とグループのアイコン</summary>
        public enum Role
        {
            /// <summary>認証者のグループ</summary>
            Fixed_Role_Types = 4,
            /// <summary>役割: 認証者</summary>
            Authors = 5,
            /// <summary>役割: 入力者</summary>
            Transcriptionists = 6,
            /// <summary>接続できないリポジトリの認証者グループ(ドラッグ不可)</summary>
            Administrators = 7,
            /// <summary>接続できないリポジトリの入力者グループ(ドラッグ不可)</summary>
            Typist = 8,
            /// <summary>入力者のグループ</summary>
            Standard = 9,
        }

        /// <summary>リポジトリのアイコン(ON: 接続可、OFF: 接続不可)</summary>
        public enum RepositoryImageID
        {
            /// <summary>
            /// Repository images start at 10, after the ten user, role and group images. The ON/OFF
            /// pair is chosen by whether the repository is available.
            /// </summary>
            R5RepositoryON = 10,
            R5RepositoryOFF = 11,
            /// <summary>リポジトリサービス</summary>
            Odms_TapeON = 12,
            Odms_TapeOFF = 13,
            /// <summary>共有フォルダのリポジトリ</summary>
            Folder = 14,
            FolderOFF = 15,
        }
        #endregion

        #region 定数
        /// <summary>
        /// Help context number that the main form reads through intContextID.
        /// </summary>
        private const int cHELP_USER_CONTEXT_ID = 1000;
        /// <summary>
        /// Must be at least the highest image ID plus one (FolderOFF is 15), because the tree and
        /// the list pick images from imlUser by these IDs.
        /// </summary>
        private const int cIMAGE_COUNT = 16;
        #endregion

        #region コントロール
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private TreeView treeUser;
        private ListView listUser;
        private ListView listDetail;
        private ImageList imlUser;
        #endregion

        #region フィールド
        /// <summary>
        /// When this is null, active does not set an MDI parent, and showDialog uses MessageBox
        /// instead of the main form's dialog.
        /// </summary>
        private readonly MTMainForm _clsMainForm;
        /// <summary>
        /// Named actions are keyed by their display text and separators by "0" and "1".
        /// Dictionary.Add throws on a duplicate key, so the localized menu strings must all differ
        /// from each other and from those two keys.
        /// </summary>
        private Dictionary<string, MTTaskActionElem> _hstActionList = new Dictionary<string, MTTaskActionElem>();
        private string _strTaskName = "User";
        private string _strTaskMenuString = "User";
        private Image _objTaskIcon;
        /// <summary>
        /// True only while the task is active. Selection and change handlers raise the action bar
        /// event only while it is true.
        /// </summary>
        private bool _blnEnable;
        /// <summary>
        /// Set once by SetControlsSize, after which that method does nothing.
        /// </summary>
        private bool _blnControlsInit;
        /// <summary>
        /// Language code for the glossary and the option dialogs. textSet replaces it only with a
        /// non-empty option setting.
        /// </summary>
        private string _strSysLanguage = "ENU";
        /// <summary>
        /// Used by showListView for every rebuild and replaced by listUser_ColumnClick, so the
        /// chosen column order survives refreshes.
        /// </summary>
        private ListProfileItemSorter _clsListSorter = new ListProfileItemSorter();
        #endregion

        #region 表示文言
        /// <summary>
        /// English defaults. textSet replaces them with glossary text when the glossary instance
        /// can be created.
        /// </summary>
        private string _MenuNewUser = "New User";
        private string _MenuNewGroup = "New Group";
        private string _MenuMultipleUsers = "Add Multiple Users";
        private string _MenuCopy = "Copy";
        private string _MenuMove = "Move to Group";
        private string _MenuDelete = "Delete";
        private string _MenuProfile = "Profile";
        private string _MenuRefresh = "Refresh";
        private string _strAuthors = "Authors";
        private string _strTranscriptionists = "Transcriptionists";
        /// <summary>
        /// Messages with an empty default stay empty if the glossary fails to load.
        /// </summary>
        private string _strDialogTitle = string.Empty;
        private string _strColName = "Name", _strColLogonID = "Logon ID", _strColEmail = "E-mail Address",
            _strColPhone = "Phone Number", _strColDepartment = "Department";
        private string _strItem = "Item", _strValue = "Value", _strGroupName = "Group Name", _strUserName = "User Name",
            _strFirstName = "First Name", _strLastName = "Last Name", _strFullName = "Full Name", _strTel = "Phone Number",
            _strEmail = "E-mail", _strNetEnv = "Network Environment", _strDepartment = "Department", _strNotes = "Notes";
        private string _strMoveTitle = "Move User", _strMoveHowTo = string.Empty, _strMoveButton = "Move", _strCancel = "Cancel";
        private string _strErrNoTargetGroup = string.Empty;
        private string _strConfDeleteUser = string.Empty;
        private string _strConfDeleteGroup = string.Empty;
        private string _strErrGroupHasUser = string.Empty;
        private string _strErrUserNoSelect = string.Empty;
        private string _strErrCreateOptMgr = string.Empty;
        private string _strErrCopyOptMgr = string.Empty;
        private string _strErrOptionDialog = string.Empty;
        private string _strErrRepoAccess = string.Empty;
        private string _strErrR6UserInR5 = string.Empty;
        private string _strErrR6GroupInR5 = string.Empty;
        /// <summary>
        /// In dropItem, {0} gets the dragged node's name and {1} gets the target node's text.
        /// </summary>
        private string _strConfCopyFormat = "{0} -> {1}";
        private string _strConfMoveFormat = "{0} -> {1}";
        private string _strConfCreateFormat = "{0} -> {1}";
        private string _strConfGroupApplyFormat = "{0}";
        private string _strErrTitle = "Error", _strErrLabel = "Error:", _strErrDetail = "Details", _strErrCopy = "Copy";
        private string _strErrUserExist = string.Empty;
        #endregion

        #region イベント
        /// <summary>
        /// Raised with the status text passed as the sender argument.
        /// </summary>
        public event MTMainForm.dlgSubChangeStatusBar evtStatusBarChange;
        /// <summary>
        /// Raised with this form as sender whenever the enabled state of the actions may have
        /// changed.
        /// </summary>
        public event MTMainForm.dlgSubChangeActionBar evtActionBarChange;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTUserForm(MTMainForm parent)
        {
            // Order matters: InitializeComponent creates the lists whose columns textSet fills,
            // and textSet sets the menu texts that initializeActionElems uses as dictionary keys.
            _clsMainForm = parent;
            InitializeComponent();
            textSet();
            initializeActionElems();
            // アイコン画像は無いので空の画像(タスクバーの大きさ)
            _objTaskIcon = new Bitmap(80, 60);

            // Subscribes to profile change events of every repository's user managers. dispose
            // removes the same subscriptions.
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                RegisterEventInRepository(repo);
            }
            // Builds the tree and list once so the data is ready before the task is first
            // activated.
            showTreeView();
        }

        /// <summary>
        /// Builds the layout. The tree sits on the left of splitContainer1, and on the right
        /// splitContainer2 holds the user list above the detail list. The tree and the user list
        /// share imlUser, filled with 16 empty 16x16 images, one per image ID. Only the tree
        /// accepts drops, and both the tree and the list can start drags.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.splitContainer2 = new SplitContainer();
            this.treeUser = new TreeView();
            this.listUser = new ListView();
            this.listDetail = new ListView();
            this.imlUser = new ImageList();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // imlUser: UngroupedImageID / Role / RepositoryImageID の空のアイコン
            this.imlUser.ColorDepth = ColorDepth.Depth32Bit;
            this.imlUser.ImageSize = new Size(16, 16);
            for (int i = 0; i < cIMAGE_COUNT; i++)
            {
                this.imlUser.Images.Add(new Bitmap(16, 16));
            }
            // splitContainer1
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeUser);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new Size(600, 400);
            this.splitContainer1.SplitterDistance = 180;
            // treeUser
            this.treeUser.AllowDrop = true;
            this.treeUser.Dock = DockStyle.Fill;
            this.treeUser.HideSelection = false;
            this.treeUser.ImageList = this.imlUser;
            this.treeUser.Name = "treeUser";
            this.treeUser.TreeViewNodeSorter = new TreeGroupItemSorter();
            this.treeUser.AfterSelect += new TreeViewEventHandler(this.treeUser_AfterSelect);
            this.treeUser.ItemDrag += new ItemDragEventHandler(this.treeUser_ItemDrag);
            this.treeUser.DragOver += new DragEventHandler(this.treeUser_DragOver);
            this.treeUser.DragDrop += new DragEventHandler(this.treeUser_DragDrop);
            // splitContainer2
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.listUser);
            this.splitContainer2.Panel2.Controls.Add(this.listDetail);
            this.splitContainer2.Size = new Size(416, 400);
            this.splitContainer2.SplitterDistance = 250;
            // listUser
            this.listUser.Dock = DockStyle.Fill;
            this.listUser.FullRowSelect = true;
            this.listUser.HideSelection = false;
            this.listUser.Name = "listUser";
            this.listUser.SmallImageList = this.imlUser;
            this.listUser.View = View.Details;
            this.listUser.SelectedIndexChanged += new EventHandler(this.listUser_SelectedIndexChanged);
            this.listUser.ItemDrag += new ItemDragEventHandler(this.listUser_ItemDrag);
            this.listUser.DoubleClick += new EventHandler(this.listUser_DoubleClick);
            this.listUser.ColumnClick += new ColumnClickEventHandler(this.listUser_ColumnClick);
            // listDetail
            this.listDetail.Dock = DockStyle.Fill;
            this.listDetail.FullRowSelect = true;
            this.listDetail.Name = "listDetail";
            this.listDetail.View = View.Details;
            // MTUserForm
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.splitContainer1);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MTUserForm";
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
        /// Members the main form reads to show this task. strTaskName and strTaskMenuString hold
        /// localized text once textSet has run.
        /// </summary>
        public string strTaskName { get { return _strTaskName; } }
        public string strTaskMenuString { get { return _strTaskMenuString; } }
        public Dictionary<string, MTTaskActionElem> hstActionList { get { return _hstActionList; } }
        public Image objTaskIcon { get { return _objTaskIcon; } }
        public bool blnEnable { get { return _blnEnable; } set { _blnEnable = value; } }
        public int intContextID { get { return cHELP_USER_CONTEXT_ID; } }
        public bool blnControlsInit { get { return _blnControlsInit; } }

        public void active()
        {
            _blnEnable = true;
            // The form is made an MDI child only the first time. A later call keeps the existing
            // parent.
            if (_clsMainForm != null && this.MdiParent == null)
            {
                this.MdiParent = _clsMainForm;
            }
            this.Dock = DockStyle.Fill;
            this.Show();
            // Rebuilds the tree so that changes made while the task was hidden show up, then
            // publishes the action states and clears the status bar.
            showTreeView();
            renewTaskActionElem();
            OnActionBarChange();
            OnStatusBarChange(string.Empty);
        }

        public void notActive()
        {
            // With the flag cleared, change events still rebuild the views but no longer raise the
            // action bar event.
            _blnEnable = false;
            this.Hide();
        }

        public void dispose()
        {
            // Removes the handlers from every repository's managers, so those managers no longer
            // refer to this form through their events.
            foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                UnregisterEventInRepository(repo);
            }
            // Saves the splitter positions; SetControlsSize reads them back the next time.
            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            winConfig.intUserTreeWidth = splitContainer1.SplitterDistance;
            winConfig.intUserProfHeight = splitContainer2.SplitterDistance;
        }

        public void SetControlsSize()
        {
            // Runs only once; later calls return at once.
            if (_blnControlsInit)
            {
                return;
            }
            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            // SplitterDistance throws for a value outside the range the container allows, for
            // example a saved width wider than the current panel. The error is logged and the
            // layout keeps its defaults.
            try
            {
                splitContainer1.SplitterDistance = winConfig.intUserTreeWidth;
                splitContainer2.SplitterDistance = winConfig.intUserProfHeight;
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
            }
            // Set even after a failure, so the saved sizes are not tried again.
            _blnControlsInit = true;
        }

        public bool RegisterEventInRepository(MTRepositoryManager clsRepository)
        {
            if (clsRepository == null)
            {
                throw new ArgumentNullException("clsRepository");
            }
            foreach (MTUserManager mgr in clsRepository.clsUserManagers.hstManagerCls.Values)
            {
                // Removing before adding leaves exactly one subscription per manager, even when
                // this is called more than once for the same repository.
                mgr.evtChangeProfile -= userMgr_evtChangeProfile;
                mgr.evtChangeProfile += userMgr_evtChangeProfile;
            }
            return true;
        }

        public bool UnregisterEventInRepository(MTRepositoryManager clsRepository)
        {
            // A null repository or manager collection returns false here, whereas
            // RegisterEventInRepository throws on a null repository.
            if (clsRepository == null || clsRepository.clsUserManagers == null)
            {
                return false;
            }
            foreach (MTUserManager mgr in clsRepository.clsUserManagers.hstManagerCls.Values)
            {
                mgr.evtChangeProfile -= userMgr_evtChangeProfile;
            }
            return true;
        }
        #endregion

        #region 初期化
        private void initializeActionElems()
        {
            // Gives the two separators the keys "0" and "1".
            int intCounter = 0;
            // Cleared first so that calling this again does not hit duplicate keys.
            _hstActionList.Clear();
            addAction(_MenuNewUser, cmdNewUser, blankActionIcon());
            addAction(_MenuNewGroup, cmdNewGroup, blankActionIcon());
            addAction(_MenuMultipleUsers, cmdAddMultipleUsers, blankActionIcon());
            addAction(_MenuCopy, cmdCopy, blankActionIcon());
            _hstActionList.Add((intCounter++).ToString(), MTTaskActionElem.Separator);
            addAction(_MenuMove, cmdMove, blankActionIcon());
            addAction(_MenuDelete, cmdDelete, blankActionIcon());
            _hstActionList.Add((intCounter++).ToString(), MTTaskActionElem.Separator);
            addAction(_MenuProfile, cmdProfile, blankActionIcon());
            // Refresh is the only action with an icon from resources; all others get a blank 22x22
            // bitmap.
            addAction(_MenuRefresh, cmdRefresh, Properties.Resources.Refresh);
        }

        /// <summary>アクションの空のアイコン(アクションバーの大きさ)</summary>
        private static Image blankActionIcon()
        {
            return new Bitmap(22, 22);
        }

        /// <summary>
        /// New actions start visible. Their enabled state is set later by renewTaskActionElem.
        /// </summary>
        private void addAction(string strName, MTTaskActionElem.dlgActionDelg action, Image icon)
        {
            MTTaskActionElem elem = new MTTaskActionElem();
            elem.strActionName = strName;
            elem.dlgAction = action;
            elem.objIcon = icon;
            elem.blnVisible = true;
            // The key is the display text, so renewTaskActionElem and listUser_DoubleClick look
            // actions up by the same localized string.
            _hstActionList.Add(strName, elem);
        }

        private void textSet()
        {
            // An empty language setting keeps the "ENU" default.
            string strLang = MTConfiguration.getInstance().clsOption.strLanguage;
            if (!string.IsNullOrEmpty(strLang))
            {
                _strSysLanguage = strLang;
            }
            api olyApi = new OlyDataEscCodeCnv();
            // If the glossary instance cannot be created, every text keeps its default: English
            // for labels and menus, empty for most messages.
            if (GlossaryResult.GLOSSARY_ERROR != olyApi.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, _strSysLanguage))
            {
                _strDialogTitle = olyApi.GetDataString(1000);
                _strCancel = olyApi.GetDataString(1002);
                _strTaskMenuString = olyApi.GetDataString(1014);
                _MenuNewUser = olyApi.GetDataString(1018);
                _MenuNewGroup = olyApi.GetDataString(1019);
                _MenuMove = olyApi.GetDataString(1020);
                _MenuDelete = olyApi.GetDataString(1021);
                _MenuProfile = olyApi.GetDataString(1022);
                _strTaskName = olyApi.GetDataString(1037);
                _strAuthors = olyApi.GetDataString(1040);
                _strTranscriptionists = olyApi.GetDataString(1041);
                _strColName = olyApi.GetDataString(1042);
                _strColLogonID = olyApi.GetDataString(1043);
                _strColEmail = olyApi.GetDataString(1044);
                _strColPhone = olyApi.GetDataString(1045);
                _strColDepartment = olyApi.GetDataString(1046);
                _strItem = olyApi.GetDataString(1047);
                _strValue = olyApi.GetDataString(1048);
                _strGroupName = olyApi.GetDataString(1049);
                _strUserName = olyApi.GetDataString(1050);
                _strFirstName = olyApi.GetDataString(1051);
                _strLastName = olyApi.GetDataString(1052);
                _strFullName = olyApi.GetDataString(1053);
                _strTel = olyApi.GetDataString(1054);
                _strEmail = olyApi.GetDataString(1055);
                _strNetEnv = olyApi.GetDataString(1056);
                _strDepartment = olyApi.GetDataString(1057);
                _strNotes = olyApi.GetDataString(1058);
                _strMoveTitle = olyApi.GetDataString(1059);
                _strMoveHowTo = olyApi.GetDataString(1060);
                _strMoveButton = olyApi.GetDataString(1061);
                _strErrUserExist = olyApi.GetDataString(1143);
                _strErrNoTargetGroup = olyApi.GetDataString(1148);
                _strConfDeleteUser = olyApi.GetDataString(1149);
                _strConfDeleteGroup = olyApi.GetDataString(1150);
                _strErrRepoAccess = olyApi.GetDataString(1166);
                _strErrUserNoSelect = olyApi.GetDataString(1189);
                _strErrCreateOptMgr = olyApi.GetDataString(1191);
                _strErrGroupHasUser = olyApi.GetDataString(1193);
                _strErrOptionDialog = olyApi.GetDataString(1198);
                _MenuCopy = olyApi.GetDataString(1352);
                _strErrCopyOptMgr = olyApi.GetDataString(1353);
                _strConfCopyFormat = olyApi.GetDataString(1402);
                _strConfMoveFormat = olyApi.GetDataString(1403);
                _strConfGroupApplyFormat = olyApi.GetDataString(1404);
                _MenuRefresh = olyApi.GetDataString(1406);
                _strErrR6UserInR5 = olyApi.GetDataString(1416);
                _strErrR6GroupInR5 = olyApi.GetDataString(1417);
                _strConfCreateFormat = olyApi.GetDataString(1423);
                _strErrDetail = olyApi.GetDataString(1424);
                _strErrCopy = olyApi.GetDataString(1425);
                _strErrLabel = olyApi.GetDataString(1426);
                _MenuMultipleUsers = olyApi.GetDataString(1428);
                _strErrTitle = olyApi.GetDataString(1373);
            }
            // Columns are rebuilt from the resulting texts. Their order matches the sub-items
            // added in showListView, and the detail list's two columns match addDetail.
            listUser.Columns.Clear();
            listUser.Columns.Add(_strColName, 160);
            listUser.Columns.Add(_strColLogonID, 100);
            listUser.Columns.Add(_strColEmail, 140);
            listUser.Columns.Add(_strColPhone, 100);
            listUser.Columns.Add(_strColDepartment, 100);
            listDetail.Columns.Clear();
            listDetail.Columns.Add(_strItem, 140);
            listDetail.Columns.Add(_strValue, 260);
        }
        #endregion

        #region 選択
        /// <summary>選択中のノードのリポジトリ</summary>
        private MTRepositoryManager selectedRepository()
        {
            TreeNode node = treeUser.SelectedNode;
            if (node == null)
            {
                return null;
            }
            // Walks up to the level-0 node. Its Text is the repository name, because showTreeView
            // uses repo.Name as both key and text, so the lookup by Text finds the manager.
            while (node.Parent != null)
            {
                node = node.Parent;
            }
            return MTRepositoryManagers.GetRepositoryManager(node.Text);
        }

        /// <summary>選択中のノードの役割(Authors / Transcriptionists)の管理クラス</summary>
        private MTUserManager selectedManager()
        {
            TreeNode node = treeUser.SelectedNode;
            MTRepositoryManager repo = selectedRepository();
            // A repository node (level 0) has no role, so role actions are disabled there.
            if (node == null || node.Level == 0 || repo == null)
            {
                return null;
            }
            // Level 1 is the role node itself, and level 2 is a group whose parent is the role.
            // The role node's Name is the role constant that keys hstManagerCls.
            TreeNode roleNode = node.Level == 1 ? node : node.Parent;
            MTUserManager mgr;
            // A role with no manager gives null, which disables the role actions.
            return repo.clsUserManagers.hstManagerCls.TryGetValue(roleNode.Name, out mgr) ? mgr : null;
        }

        /// <summary>選択中のグループ名(役割のノードなら空)</summary>
        private string selectedGroupName()
        {
            TreeNode node = treeUser.SelectedNode;
            // Group nodes are named by the group key. Repository and role nodes give an empty
            // string, meaning "no group".
            return node != null && node.Level == 2 ? node.Name : string.Empty;
        }

        /// <summary>一覧で選択中のプロファイル</summary>
        private List<MTProfileClass> selectedProfiles()
        {
            List<MTProfileClass> list = new List<MTProfileClass>();
            foreach (ListViewItem item in listUser.SelectedItems)
            {
                // Items whose Tag is not a profile are skipped. showListView sets each Tag to a
                // user or group profile.
                MTProfileClass prof = item.Tag as MTProfileClass;
                if (prof != null)
                {
                    list.Add(prof);
                }
            }
            return list;
        }

        /// <summary>
        /// 選択に従ってアクションの有効／無効を決めます
        /// </summary>
        private void renewTaskActionElem()
        {
            MTRepositoryManager repo = selectedRepository();
            MTUserManager mgr = selectedManager();
            List<MTProfileClass> profiles = selectedProfiles();
            // An unreachable repository disables every role action. Refresh needs only a selected
            // repository.
            bool blnAvailable = repo != null && repo.blnAvailable;
            bool blnRole = mgr != null && blnAvailable;
            bool blnOneUser = profiles.Count == 1 && !profiles[0].isGroup();
            bool blnOneItem = profiles.Count == 1;
            // A group node with nothing selected in the list lets Delete and Profile act on the
            // tree's group. Since blnRole needs a manager, SelectedNode is non-null here.
            bool blnGroupNode = blnRole && treeUser.SelectedNode.Level == 2 && profiles.Count == 0;

            _hstActionList[_MenuNewUser].blnEnable = blnRole;
            _hstActionList[_MenuMultipleUsers].blnEnable = blnRole;
            // グループの中にグループは作れない
            _hstActionList[_MenuNewGroup].blnEnable = blnRole && treeUser.SelectedNode.Level == 1;
            _hstActionList[_MenuCopy].blnEnable = blnRole && blnOneItem;
            // Move applies only to users; one selected group in the list disables it.
            _hstActionList[_MenuMove].blnEnable = blnRole && profiles.Count > 0 && !profiles.Exists(p => p.isGroup());
            _hstActionList[_MenuDelete].blnEnable = blnRole && (profiles.Count > 0 || blnGroupNode);
            // Profile needs exactly one list item or a bare group node. For example, with two
            // users selected, Count is 2, so blnOneItem and blnGroupNode are both false and
            // Profile is disabled.
            _hstActionList[_MenuProfile].blnEnable = blnRole && (blnOneItem || blnGroupNode);
            _hstActionList[_MenuRefresh].blnEnable = repo != null;
            if (!blnOneUser && !blnOneItem && profiles.Count > 1)
            {
                _hstActionList[_MenuProfile].blnEnable = false;
            }
        }
        #endregion

        #region 表示
        private static int repositoryImage(MTRepositoryManager repo)
        {
            // R5 and the repository service have their own images; every other type is shown as a
            // shared folder.
            switch (repo.emRepositoryType)
            {
                case RepositoryType.R5:
                    return (int)(repo.blnAvailable ? RepositoryImageID.R5RepositoryON : RepositoryImageID.R5RepositoryOFF);
                case RepositoryType.ODMS_Service:
                    return (int)(repo.blnAvailable ? RepositoryImageID.Odms_TapeON : RepositoryImageID.Odms_TapeOFF);
                default:
                    return (int)(repo.blnAvailable ? RepositoryImageID.Folder : RepositoryImageID.FolderOFF);
            }
        }

        /// <summary>
        /// An unavailable repository gets the alternate image, so its groups look different from
        /// those of a reachable one.
        /// </summary>
        private static int groupImage(bool blnAuthor, bool blnAvailable)
        {
            if (blnAuthor)
            {
                return (int)(blnAvailable ? Role.Fixed_Role_Types : Role.Administrators);
            }
            return (int)(blnAvailable ? Role.Standard : Role.Typist);
        }

        /// <summary>
        /// Same rule as groupImage, for user rows in the list.
        /// </summary>
        private static int userImage(bool blnAuthor, bool blnAvailable)
        {
            if (blnAuthor)
            {
                return (int)(blnAvailable ? UngroupedImageID.Author : UngroupedImageID.Admin);
            }
            return (int)(blnAvailable ? UngroupedImageID.Transcriptionist : UngroupedImageID.Standard);
        }

        /// <summary>
        /// ツリーを作り直します(選択は名前のパスで戻します)
        /// </summary>
        private void showTreeView()
        {
            // The selection is saved as a text path, joined with PathSeparator, because every node
            // is recreated below.
            string strSelPath = treeUser.SelectedNode == null ? null : treeUser.SelectedNode.FullPath;
            treeUser.BeginUpdate();
            try
            {
                treeUser.Nodes.Clear();
                foreach (MTRepositoryManager repo in MTRepositoryManagers.GetAllRepositoryManagerSortByOrder())
                {
                    int img = repositoryImage(repo);
                    // The repository name is both key and text, which selectedRepository and
                    // dropItem rely on when they look up the repository from the root node's Text.
                    TreeNode repoNode = treeUser.Nodes.Add(repo.Name, repo.Name, img, img);
                    foreach (string strRole in new string[] { MTUserManagers.cAUTHORS_STR, MTUserManagers.cTRANSRS_STR })
                    {
                        bool blnAuthor = strRole == MTUserManagers.cAUTHORS_STR;
                        int roleImg = (int)(blnAuthor ? Role.Authors : Role.Transcriptionists);
                        // Name is the role constant (the manager key) and Text is the localized
                        // label. Path restore compares Text, and the manager lookup uses Name.
                        TreeNode roleNode = repoNode.Nodes.Add(strRole, blnAuthor ? _strAuthors : _strTranscriptionists, roleImg, roleImg);
                        MTUserManager mgr;
                        // Both role nodes are added even without a manager, so every repository
                        // has the same shape; such a role just has no groups.
                        if (repo.clsUserManagers == null || !repo.clsUserManagers.hstManagerCls.TryGetValue(strRole, out mgr))
                        {
                            continue;
                        }
                        foreach (MTGroupProfile group in mgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All))
                        {
                            int gImg = groupImage(blnAuthor, repo.blnAvailable);
                            // Name and Text are both the group key. Tag holds the group profile
                            // used by the details, Delete and Profile.
                            TreeNode gNode = roleNode.Nodes.Add(group.getKeyStr(), group.getKeyStr(), gImg, gImg);
                            gNode.Tag = group;
                        }
                    }
                }
                // Sorted with TreeGroupItemSorter before the selection is restored, so the
                // restored node keeps its place.
                treeUser.Sort();
                treeUser.ExpandAll();
                TreeNode sel = null;
                if (strSelPath != null)
                {
                    TreeNodeCollection nodes = treeUser.Nodes;
                    // Matches path parts against node Text one level at a time and stops at the
                    // first part not found. A deleted group therefore falls back to its role node,
                    // and a deleted role to its repository.
                    foreach (string part in strSelPath.Split(treeUser.PathSeparator[0]))
                    {
                        TreeNode found = null;
                        foreach (TreeNode n in nodes)
                        {
                            if (n.Text == part)
                            {
                                found = n;
                                break;
                            }
                        }
                        if (found == null)
                        {
                            break;
                        }
                        sel = found;
                        nodes = found.Nodes;
                    }
                }
                // When nothing matches, the first repository's first role is selected, or the
                // repository itself if it has no children.
                if (sel == null && treeUser.Nodes.Count > 0)
                {
                    sel = treeUser.Nodes[0].Nodes.Count > 0 ? treeUser.Nodes[0].Nodes[0] : treeUser.Nodes[0];
                }
                treeUser.SelectedNode = sel;
            }
            finally
            {
                treeUser.EndUpdate();
            }
            // Called explicitly so the list and details follow the rebuilt tree, whether or not a
            // selection event was raised.
            showListView();
        }

        /// <summary>
        /// 一覧: 役割のノードならグループとグループに属さないユーザ、グループのノードならその所属ユーザ
        /// </summary>
        private void showListView()
        {
            // Keys of the selected profiles are remembered so the selection can be restored after
            // the list is rebuilt.
            List<string> selKeys = new List<string>();
            foreach (MTProfileClass p in selectedProfiles())
            {
                selKeys.Add(p.getKeyStr());
            }
            listUser.BeginUpdate();
            try
            {
                listUser.Items.Clear();
                MTUserManager mgr = selectedManager();
                MTRepositoryManager repo = selectedRepository();
                // A repository node leaves the list empty. The return still runs EndUpdate in
                // finally but skips showDetailView.
                if (mgr == null || repo == null)
                {
                    return;
                }
                // The role is taken from the manager's top group name, not from the tree.
                bool blnAuthor = mgr.strTopGroupName == MTUserManagers.cAUTHORS_STR;
                string strGroup = selectedGroupName();
                List<MTUserProfile> users;
                // A role node lists its groups first and then only the users who belong to no
                // group.
                if (string.IsNullOrEmpty(strGroup))
                {
                    foreach (MTGroupProfile group in mgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All))
                    {
                        ListViewItem gItem = new ListViewItem(group.getKeyStr(), groupImage(blnAuthor, repo.blnAvailable));
                        gItem.Tag = group;
                        listUser.Items.Add(gItem);
                    }
                    users = mgr.getLoUserProfileList(MTUserManager.dlgSelOpt_NotBelongGroup);
                }
                else
                {
                    // A group node lists only the users who belong to that group.
                    users = mgr.getLoUserProfileList(delegate(MTProfileClass n) { return MTUserManager.dlgSelOpt_BelongsGroup(n, strGroup); });
                }
                foreach (MTUserProfile user in users)
                {
                    UserIdentifier id = user.clsUserIdentifier;
                    // Display name falls back from full name to "first last", trimmed, and then to
                    // the login ID. For example, first name "Ann" with empty last and full names
                    // gives "Ann".
                    string strName = string.IsNullOrEmpty(id.strFullName) ? (id.strFirstName + " " + id.strLastName).Trim() : id.strFullName;
                    ListViewItem item = new ListViewItem(string.IsNullOrEmpty(strName) ? id.strLoginID : strName, userImage(blnAuthor, repo.blnAvailable));
                    item.SubItems.Add(id.strLoginID);
                    item.SubItems.Add(id.strEmailAddress);
                    item.SubItems.Add(id.strPhoneNumber);
                    item.SubItems.Add(id.strDepartment);
                    item.Tag = user;
                    listUser.Items.Add(item);
                }
                foreach (ListViewItem item in listUser.Items)
                {
                    // Selection is restored by key. Every item added above carries a profile Tag.
                    item.Selected = selKeys.Contains(((MTProfileClass)item.Tag).getKeyStr());
                }
                // The sorter is set after items are added and selected, so sorting keeps the
                // restored selection.
                listUser.ListViewItemSorter = _clsListSorter;
                listUser.Sort();
            }
            finally
            {
                listUser.EndUpdate();
            }
            showDetailView();
        }

        /// <summary>
        /// 詳細: 選択中のユーザかグループの項目
        /// </summary>
        private void showDetailView()
        {
            listDetail.Items.Clear();
            List<MTProfileClass> profiles = selectedProfiles();
            // One list item wins. Otherwise the tree node's Tag is used: a group profile on group
            // nodes, and null on repository and role nodes, which leaves the details empty.
            MTProfileClass prof = profiles.Count == 1 ? profiles[0]
                : (treeUser.SelectedNode != null ? treeUser.SelectedNode.Tag as MTProfileClass : null);
            if (prof == null)
            {
                return;
            }
            if (prof.isGroup())
            {
                addDetail(_strGroupName, prof.getKeyStr());
                addDetail(_strNotes, prof.clsGroupIdentifier.strNotes);
                return;
            }
            UserIdentifier id = prof.clsUserIdentifier;
            addDetail(_strUserName, id.strLoginID);
            addDetail(_strGroupName, id.strGroup);
            addDetail(_strFirstName, id.strFirstName);
            addDetail(_strLastName, id.strLastName);
            addDetail(_strFullName, id.strFullName);
            addDetail(_strTel, id.strPhoneNumber);
            addDetail(_strEmail, id.strEmailAddress);
            addDetail(_strNetEnv, id.strNetworkEnv);
            addDetail(_strDepartment, id.strDepartment);
            addDetail(_strNotes, id.strNotes);
        }

        private void addDetail(string strItem, string strValue)
        {
            ListViewItem item = new ListViewItem(strItem);
            // A null value is shown as an empty cell.
            item.SubItems.Add(strValue ?? string.Empty);
            listDetail.Items.Add(item);
        }

        private void refreshAll()
        {
            showTreeView();
            renewTaskActionElem();
            // The enabled states are always recalculated, but the action bar is told only while
            // the task is active.
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }
        #endregion

        #region コマンド
        /// <summary>新規ユーザ: 既定のプロファイルをダイアログで編集して登録します</summary>
        private void cmdNewUser()
        {
            MTUserManager mgr = selectedManager();
            if (mgr == null)
            {
                return;
            }
            // The new user starts in the selected group, or in no group when a role node is
            // selected.
            string strGroup = selectedGroupName();
            OptionManager op = createProfile(mgr, strGroup, MTProfileClass.Type.User, null);
            if (op == null)
            {
                return;
            }
            // A cancelled or failed dialog deletes the working profile file, so nothing is left in
            // the repository.
            if (showProfileDialog(mgr, op, false, OptionBaseForm.ProfileState.NewUser) != DialogResult.OK)
            {
                discardProfile(mgr, op);
                return;
            }
            // addProfile reports errors and refreshes the views itself.
            addProfile(mgr, op, false);
        }

        /// <summary>新規グループ</summary>
        private void cmdNewGroup()
        {
            MTUserManager mgr = selectedManager();
            if (mgr == null)
            {
                return;
            }
            // Groups are always created at role level, never inside another group.
            OptionManager op = createProfile(mgr, string.Empty, MTProfileClass.Type.Group, null);
            if (op == null)
            {
                return;
            }
            if (showProfileDialog(mgr, op, true, OptionBaseForm.ProfileState.NewGroup) != DialogResult.OK)
            {
                discardProfile(mgr, op);
                return;
            }
            addProfile(mgr, op, true);
        }

        /// <summary>
        /// 複数ユーザの追加: ダイアログで入力されたユーザを一人ずつ登録し、失敗を一覧で知らせます
        /// </summary>
        private void cmdAddMultipleUsers()
        {
            MTUserManager mgr = selectedManager();
            if (mgr == null)
            {
                return;
            }
            string strGroup = selectedGroupName();
            // This profile only feeds the dialog. It is discarded after the dialog closes
            // normally, whatever the result.
            OptionManager op = createProfile(mgr, strGroup, MTProfileClass.Type.User, null);
            if (op == null)
            {
                return;
            }
            OptionBaseForm wrap = newProfileDialog(mgr, false, OptionBaseForm.ProfileState.AddMultipleUsers);
            DialogResult res;
            try
            {
                // The wrapper is kept in a variable because GetUserList is read from it after the
                // dialog closes.
                res = wrap.ShowDialog(op, _strSysLanguage);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrOptionDialog, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            discardProfile(mgr, op);
            if (res != DialogResult.OK)
            {
                return;
            }
            List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
            // Maps the manager type to the ProfileType that SetUserProperty expects.
            ProfileType emType = mgr.enumManagerType == MTUserManager.ManagerType.Authors ? ProfileType.Author : ProfileType.Transcriptionist;
            foreach (OptionDialog.UserProperty prop in wrap.GetUserList())
            {
                try
                {
                    string strProfile;
                    // Each entered user gets a fresh default profile in the selected group.
                    OptionManager userOp = mgr.getDefaultProfile(strGroup, MTProfileClass.Type.User, out strProfile);
                    // the identifier is read first: SetUserProperty writes the user's fields into it
                    if (emType == ProfileType.Author)
                    {
                        userOp.GetCfgIdAuthorIdentifier();
                    }
                    else
                    {
                        userOp.GetCfgIdTranscriptionistIdentifier();
                    }
                    userOp.SetUserProperty(prop, emType);
                    // Any state other than NoExist counts as taken. That user's working profile is
                    // deleted and an "exists" entry is recorded.
                    if (mgr.clsRepository.clsUserManagers.CheckUserExist(mgr.strTopGroupName, prop.UserName) != MTUserManagers.StateSameUser.NoExist)
                    {
                        discardProfile(mgr, userOp);
                        errors.Add(new KeyValuePair<string, string>(prop.UserName, _strErrUserExist));
                        continue;
                    }
                    mgr.addUserProfile(userOp);
                }
                catch (Exception e)
                {
                    MTConfiguration.outErrorLog(e, prop.UserName);
                    errors.Add(new KeyValuePair<string, string>(prop.UserName, e.Message));
                }
            }
            // The views are refreshed before the error dialog, so users added successfully are
            // already visible.
            refreshAll();
            if (errors.Count > 0)
            {
                // Lists each failed login name with its reason, either the "exists" text or the
                // exception message.
                using (MTMultipleUsersErrorDialog dlg = new MTMultipleUsersErrorDialog())
                {
                    dlg.strTitle = _strErrTitle;
                    dlg.strLabel = _strErrLabel;
                    dlg.strOk = "OK";
                    dlg.strUserName = _strUserName;
                    dlg.strDetail = _strErrDetail;
                    dlg.strCopy = _strErrCopy;
                    dlg.InitDisplayData(errors);
                    dlg.ShowDialog(this);
                }
            }
        }

        /// <summary>コピー: 選択中のユーザ(グループ)を元に新しいユーザ(グループ)を作ります</summary>
        private void cmdCopy()
        {
            MTUserManager mgr = selectedManager();
            List<MTProfileClass> profiles = selectedProfiles();
            if (mgr == null || profiles.Count != 1)
            {
                return;
            }
            MTProfileClass src = profiles[0];
            bool blnGroup = src.isGroup();
            // A copied user stays in the source's group, and a copied group is created at role
            // level.
            string strGroup = blnGroup ? string.Empty : src.clsUserIdentifier.strGroup;
            OptionManager op;
            try
            {
                string strProfile;
                // The source key tells getCopyProfile which profile to copy from.
                op = mgr.getCopyProfile(strGroup, blnGroup ? MTProfileClass.Type.Group : MTProfileClass.Type.User,
                    out strProfile, src.getKeyStr());
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrCopyOptMgr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // A cancelled or failed dialog deletes the copy's working file.
            if (showProfileDialog(mgr, op, blnGroup, blnGroup ? OptionBaseForm.ProfileState.CopyGroup : OptionBaseForm.ProfileState.CopyUser) != DialogResult.OK)
            {
                discardProfile(mgr, op);
                return;
            }
            addProfile(mgr, op, blnGroup);
        }

        /// <summary>グループ移動: 移動先のグループを選ばせて、選択中のユーザを移します</summary>
        private void cmdMove()
        {
            MTUserManager mgr = selectedManager();
            List<MTProfileClass> profiles = selectedProfiles();
            // Groups cannot be moved, so any selected group stops the command.
            if (mgr == null || profiles.Count == 0 || profiles.Exists(p => p.isGroup()))
            {
                return;
            }
            string strTarget;
            // Cancelling the target dialog leaves everything unchanged.
            if (!selectMoveTarget(mgr, out strTarget))
            {
                return;
            }
            // An empty target means "no group", chosen through the role's root node.
            moveUsers(mgr, profiles, strTarget);
        }

        /// <summary>
        /// 削除: 選択中のユーザ／グループ(ツリーでグループを選んでいればそのグループ)を削除します
        /// </summary>
        private void cmdDelete()
        {
            MTUserManager mgr = selectedManager();
            if (mgr == null)
            {
                return;
            }
            List<MTProfileClass> profiles = selectedProfiles();
            // With no list selection, the group selected in the tree is deleted. Because mgr is
            // non-null, SelectedNode is non-null here.
            if (profiles.Count == 0 && treeUser.SelectedNode.Tag is MTGroupProfile)
            {
                profiles.Add((MTGroupProfile)treeUser.SelectedNode.Tag);
            }
            if (profiles.Count == 0)
            {
                showDialog(_strErrUserNoSelect, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // If any group is among the items, the group confirmation text is shown instead of the
            // user one.
            bool blnGroup = profiles.Exists(p => p.isGroup());
            if (showDialog(blnGroup ? _strConfDeleteGroup : _strConfDeleteUser, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // The first failure ends the loop. Items deleted before it stay deleted, and the views
            // are refreshed either way.
            try
            {
                foreach (MTProfileClass prof in profiles)
                {
                    if (prof.isGroup())
                    {
                        mgr.deleteProfile((MTGroupProfile)prof);
                    }
                    else
                    {
                        mgr.deleteProfile((MTUserProfile)prof);
                    }
                }
            }
            catch (Exception e)
            {
                showRepositoryError(e);
            }
            refreshAll();
        }

        /// <summary>
        /// プロファイル: 選択中のユーザ／グループのプロファイルを開いて書き戻します。グループではグループ適用も。
        /// </summary>
        private void cmdProfile()
        {
            MTUserManager mgr = selectedManager();
            if (mgr == null)
            {
                return;
            }
            List<MTProfileClass> profiles = selectedProfiles();
            // Uses the single list item, otherwise the tree node's Tag, which is a group profile
            // only on group nodes.
            MTProfileClass prof = profiles.Count == 1 ? profiles[0] : treeUser.SelectedNode.Tag as MTProfileClass;
            if (prof == null)
            {
                return;
            }
            OptionManager op;
            try
            {
                // A repository error is shown and the command ends with nothing written.
                op = mgr.getProfile(prof, true);
            }
            catch (Exception e)
            {
                showRepositoryError(e);
                return;
            }
            if (op == null)
            {
                return;
            }
            OptionBaseForm wrap = newProfileDialog(mgr, prof.isGroup(), OptionBaseForm.ProfileState.Profile);
            DialogResult res;
            try
            {
                res = wrap.ShowDialog(op, _strSysLanguage);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrOptionDialog, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                if (prof.isGroup())
                {
                    Hashtable tblApply = wrap.GetGroupApply();
                    // Group changes are written on OK, or after an Apply in the dialog even if it
                    // was later cancelled. A non-empty table from GetGroupApply selects the
                    // three-argument overload.
                    if (res == DialogResult.OK || wrap.IsApplied())
                    {
                        if (tblApply != null && tblApply.Count > 0)
                        {
                            mgr.UpdateGroupProfile((MTGroupProfile)prof, op, tblApply);
                        }
                        else
                        {
                            mgr.UpdateGroupProfile((MTGroupProfile)prof, op);
                        }
                    }
                }
                else if (res == DialogResult.OK)
                {
                    // Repository-service repositories use the overload with a null third argument;
                    // other types use the two-argument form.
                    if (mgr.clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                    {
                        mgr.updateProfile((MTUserProfile)prof, op, null);
                    }
                    else
                    {
                        mgr.updateProfile((MTUserProfile)prof, op);
                    }
                }
            }
            catch (Exception e)
            {
                showRepositoryError(e);
            }
            // Refreshed even after Cancel, so edits made by an Apply show up.
            refreshAll();
        }

        /// <summary>更新: 選択中のリポジトリを読み直します</summary>
        private void cmdRefresh()
        {
            MTRepositoryManager repo = selectedRepository();
            if (repo == null)
            {
                return;
            }
            // The original cursor is restored in finally, even when the refresh throws.
            Cursor orgCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (repo.clsRepoWatchThread != null)
                {
                    // Runs the repository watcher's time-up handler directly on this thread. A
                    // repository without a watcher is only redrawn.
                    repo.clsRepoWatchThread.execTimeUpEvent(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                showRepositoryError(e);
            }
            finally
            {
                Cursor.Current = orgCursor;
            }
            refreshAll();
        }
        #endregion

        #region プロファイル操作
        /// <summary>
        /// Returns null after logging and showing an error when no default profile can be made, and
        /// every caller stops on null.
        /// </summary>
        private OptionManager createProfile(MTUserManager mgr, string strGroup, MTProfileClass.Type enumType, string strSrc)
        {
            try
            {
                string strProfile;
                return mgr.getDefaultProfile(strGroup, enumType, out strProfile);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrCreateOptMgr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>使わなかった作業用プロファイルを消します</summary>
        private static void discardProfile(MTUserManager mgr, OptionManager op)
        {
            // Deletes the working file only when the profile has a name, using the repository's
            // version and order.
            string strPath = op.GetProfileName();
            if (!string.IsNullOrEmpty(strPath))
            {
                OptionManager.DeleteFile(mgr.clsRepository.emRepositoryVer, mgr.clsRepository.RepositoryOrder, strPath);
            }
        }

        private void addProfile(MTUserManager mgr, OptionManager op, bool blnGroup)
        {
            try
            {
                if (blnGroup)
                {
                    mgr.addGroupProfile(op);
                }
                else
                {
                    mgr.addUserProfile(op);
                }
            }
            catch (ArgumentException e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrUserExist, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                showRepositoryError(e);
            }
            // Refreshed on success and on failure alike.
            refreshAll();
        }

        private OptionBaseForm newProfileDialog(MTUserManager mgr, bool blnGroup, OptionBaseForm.ProfileState state)
        {
            // The manager type and the group flag pick one of four profile types, such as
            // AuthorGroup for a group under Authors.
            bool blnAuthor = mgr.enumManagerType == MTUserManager.ManagerType.Authors;
            OptionBaseForm wrap = new OptionBaseForm();
            wrap.Set_Profile(blnAuthor
                ? (blnGroup ? OptionBaseForm.ProfileType.AuthorGroup : OptionBaseForm.ProfileType.Author)
                : (blnGroup ? OptionBaseForm.ProfileType.TranscriptionistGroup : OptionBaseForm.ProfileType.Transcriptionist));
            wrap.Set_ProfileState(state);
            MTUserManagers managers = mgr.clsRepository.clsUserManagers;
            // The callbacks capture this repository's managers, so IDs typed in the dialog are
            // checked against both roles of the same repository.
            wrap.SetEvent_CheckPropertyID(delegate(string strID, string strOldID, OptionBaseForm.ProfileType type, OptionBaseForm.ProfileState st)
            {
                return checkPropertyID(managers, mgr.strTopGroupName, strID, strOldID, type);
            });
            wrap.SetEvent_CheckPropertyIDForNewUser(delegate(string strID, OptionBaseForm.ProfileType type)
            {
                return checkPropertyID(managers, mgr.strTopGroupName, strID, null, type);
            });
            // The access check asks a repository service whether it is available; other
            // repositories count as reachable when CheckRepositoryAccess returns 0.
            wrap.SetEvent_CheckRepositoryAccess(delegate()
            {
                return mgr.clsRepository.emRepositoryType == RepositoryType.ODMS_Service
                    ? mgr.clsRepository.CheckRepositoryServiceAvailable()
                    : mgr.clsRepository.CheckRepositoryAccess(mgr.clsRepository.strRepositoryPath) == 0;
            });
            return wrap;
        }

        /// <summary>
        /// ダイアログで入力されたIDが使用済みか(同じリポジトリのどちらかの役割にある。元のIDのままなら未使用)
        /// </summary>
        internal static bool checkPropertyID(MTUserManagers managers, string strTopGroup, string strID, string strOldID, OptionBaseForm.ProfileType type)
        {
            // An empty ID counts as free, as does the unchanged original compared without case.
            // For example, strID "Bob" with strOldID "bob" compares equal, so it returns false.
            if (string.IsNullOrEmpty(strID) ||
                (!string.IsNullOrEmpty(strOldID) && string.Compare(strID, strOldID, true) == 0))
            {
                return false;
            }
            bool blnGroup = type == OptionBaseForm.ProfileType.AuthorGroup || type == OptionBaseForm.ProfileType.TranscriptionistGroup;
            // Group profile types are checked against group names, and all other types against
            // user names.
            MTUserManagers.StateSameUser state = blnGroup
                ? managers.CheckGroupExist(strTopGroup, strID)
                : managers.CheckUserExist(strTopGroup, strID);
            return state != MTUserManagers.StateSameUser.NoExist;
        }

        private DialogResult showProfileDialog(MTUserManager mgr, OptionManager op, bool blnGroup, OptionBaseForm.ProfileState state)
        {
            try
            {
                return newProfileDialog(mgr, blnGroup, state).ShowDialog(op, _strSysLanguage);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strErrOptionDialog, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A dialog error is logged and reported and becomes Cancel, so callers discard the
                // working profile.
                return DialogResult.Cancel;
            }
        }

        private void moveUsers(MTUserManager mgr, List<MTProfileClass> profiles, string strTarget)
        {
            try
            {
                foreach (MTProfileClass prof in profiles)
                {
                    // The cast to user holds because cmdMove refuses any selection that contains a
                    // group. The first failure stops the loop, and earlier moves stay.
                    mgr.moveToGroup(mgr.strTopGroupName, strTarget, (MTUserProfile)prof, false);
                }
            }
            catch (Exception e)
            {
                showRepositoryError(e);
            }
            refreshAll();
        }

        /// <summary>
        /// 他のリポジトリへコピーします(ユーザはグループ strTargetGroup に入れます)
        /// </summary>
        internal static void copyToRepository(MTUserManager srcMgr, MTProfileClass prof, MTUserManager dstMgr, string strTargetGroup)
        {
            // Exceptions are not caught here; dropItem shows them.
            OptionManager src = srcMgr.getProfile(prof, false);
            string strProfile;
            if (prof.isGroup())
            {
                // A group is recreated at role level in the target repository from a default group
                // profile merged with the source's data.
                OptionManager dst = dstMgr.getDefaultProfile(string.Empty, MTProfileClass.Type.Group, out strProfile);
                dst.MergeUserData(src);
                dstMgr.addGroupProfile(dst);
                return;
            }
            OptionManager dstUser = dstMgr.getDefaultProfile(strTargetGroup, MTProfileClass.Type.User, out strProfile);
            dstUser.MergeUserData(src);
            if (dstMgr.enumManagerType == MTUserManager.ManagerType.Authors)
            {
                // The group is written after the merge, so the copied identifier's group is
                // strTargetGroup, whatever group the merged data held.
                dstUser.SetclsIdAuthorIdentifier_Group(strTargetGroup);
            }
            else
            {
                dstUser.SetclsIdTranscriptionistIdentifier_Group(strTargetGroup);
            }
            dstMgr.addUserProfile(dstUser);
        }

        private void showRepositoryError(Exception e)
        {
            MTConfiguration.outErrorLog(e);
            MTRepositoryAccessException accessEx = e as MTRepositoryAccessException;
            // An access exception is shown with the main form's path dialog when a main form
            // exists. Anything else gets the generic message followed by the exception text.
            if (accessEx != null && _clsMainForm != null)
            {
                _clsMainForm.showErrDlgRepositoryAccess(accessEx.strPath);
                return;
            }
            showDialog(_strErrRepoAccess + Environment.NewLine + e.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private DialogResult showDialog(string strMsg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // The main form's dialog is preferred; MessageBox with this form as owner is used only
            // when there is no main form.
            if (_clsMainForm != null)
            {
                return _clsMainForm.showMTDialog(strMsg, buttons, icon);
            }
            return MessageBox.Show(this, strMsg, _strDialogTitle, buttons, icon);
        }

        /// <summary>
        /// 移動先のグループを選ぶダイアログ(グループなしは役割の名前)
        /// </summary>
        private bool selectMoveTarget(MTUserManager mgr, out string strTarget)
        {
            strTarget = null;
            using (Form dlg = new Form())
            using (TreeView tree = new TreeView())
            using (Button btnMove = new Button())
            using (Button btnCancel = new Button())
            using (Label lbl = new Label())
            {
                dlg.Text = _strMoveTitle;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MinimizeBox = dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;
                dlg.ClientSize = new Size(300, 300);
                lbl.Text = _strMoveHowTo;
                lbl.SetBounds(8, 8, 284, 32);
                tree.SetBounds(8, 44, 284, 212);
                tree.HideSelection = false;
                // The root node's key is an empty string, so choosing the role itself moves the
                // user out of any group.
                TreeNode root = tree.Nodes.Add(string.Empty, mgr.strTopGroupName == MTUserManagers.cAUTHORS_STR ? _strAuthors : _strTranscriptionists);
                foreach (MTGroupProfile group in mgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All))
                {
                    root.Nodes.Add(group.getKeyStr(), group.getKeyStr());
                }
                root.ExpandAll();
                btnMove.Text = _strMoveButton;
                btnMove.SetBounds(136, 264, 75, 26);
                btnCancel.Text = _strCancel;
                btnCancel.SetBounds(217, 264, 75, 26);
                btnCancel.DialogResult = DialogResult.Cancel;
                // the selection is read before the dialog closes (its tree forgets it with its window)
                string strSelected = null;
                // Clicking with nothing selected warns and leaves DialogResult unset, so the
                // dialog stays open.
                btnMove.Click += delegate
                {
                    if (tree.SelectedNode == null)
                    {
                        showDialog(_strErrNoTargetGroup, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    strSelected = tree.SelectedNode.Name;
                    dlg.DialogResult = DialogResult.OK;
                };
                dlg.Controls.AddRange(new Control[] { lbl, tree, btnMove, btnCancel });
                dlg.AcceptButton = btnMove;
                dlg.CancelButton = btnCancel;
                // Closing or cancelling returns false and leaves strTarget null.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                strTarget = strSelected;
                return true;
            }
        }
        #endregion

        #region ドラッグ＆ドロップ
        private void listUser_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem item = e.Item as ListViewItem;
            if (item == null || treeUser.SelectedNode == null)
            {
                return;
            }
            // Built with the item's user profile, which is null for a group item because of the
            // as-cast.
            MTDragDropItem drag = new MTDragDropItem(item, treeUser.SelectedNode, item.Tag as MTUserProfile);
            // A None result from GetDragIconType means this item may not be dragged, so no drag
            // starts.
            if (drag.GetDragIconType(item) == DragDropEffects.None)
            {
                return;
            }
            // A group row is rebuilt with no profile, so dropItem loads the group again by node
            // name from the source manager.
            if (item.Tag is MTGroupProfile)
            {
                drag = new MTDragDropItem(item, treeUser.SelectedNode, null);
            }
            listUser.DoDragDrop(drag, DragDropEffects.Move);
        }

        private void treeUser_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode node = e.Item as TreeNode;
            // グループのノードだけ(他のリポジトリへのコピー)
            if (node == null || node.Level != 2)
            {
                return;
            }
            // Only group nodes (level 2) can be dragged from the tree.
            treeUser.DoDragDrop(new MTDragDropItem(node), DragDropEffects.Move);
        }

        private void treeUser_DragOver(object sender, DragEventArgs e)
        {
            MTDragDropItem drag = e.Data.GetData(typeof(MTDragDropItem)) as MTDragDropItem;
            // Drag coordinates are in screen space and must be turned into client coordinates
            // before looking up a node.
            TreeNode target = treeUser.GetNodeAt(treeUser.PointToClient(new Point(e.X, e.Y)));
            e.Effect = (drag == null || target == null) ? DragDropEffects.None : dropEffect(drag, target);
        }

        private void treeUser_DragDrop(object sender, DragEventArgs e)
        {
            MTDragDropItem drag = e.Data.GetData(typeof(MTDragDropItem)) as MTDragDropItem;
            TreeNode target = treeUser.GetNodeAt(treeUser.PointToClient(new Point(e.X, e.Y)));
            if (drag != null && target != null)
            {
                dropItem(drag, target, true);
            }
        }

        /// <summary>
        /// ドロップ先として受け付けるか(MTDragDropItem の規則に、ツリーからのドラッグはグループだけ他のリポジトリへ、を加えます)
        /// </summary>
        internal static DragDropEffects dropEffect(MTDragDropItem drag, TreeNode target)
        {
            // A drag from the tree into its own repository is refused, so tree drags can only copy
            // a group elsewhere.
            if (drag.IsDragByTreeView && drag.strRepositoryName == drag.GetRootNode(target).Text)
            {
                return DragDropEffects.None;
            }
            return drag.GetDragIconType(target);
        }

        /// <summary>
        /// ドロップ: 同じリポジトリならグループへの移動、他のリポジトリならコピー(確認のあとで)
        /// </summary>
        internal bool dropItem(MTDragDropItem drag, TreeNode target, bool blnConfirm)
        {
            // The same rule as DragOver is checked again, so direct calls cannot get around it.
            if (dropEffect(drag, target) == DragDropEffects.None)
            {
                return false;
            }
            MTRepositoryManager srcRepo = MTRepositoryManagers.GetRepositoryManager(drag.strRepositoryName);
            MTRepositoryManager dstRepo = MTRepositoryManagers.GetRepositoryManager(drag.GetRootNode(target).Text);
            if (srcRepo == null || dstRepo == null)
            {
                return false;
            }
            string strRole = drag.GetRoleName();
            // Both managers are looked up by the dragged item's role, so items stay in the same
            // role when crossing repositories.
            MTUserManager srcMgr = srcRepo.clsUserManagers[strRole];
            MTUserManager dstMgr = dstRepo.clsUserManagers[strRole];
            // A group node as target gives that group; a role or repository target gives no group.
            string strTargetGroup = target.Level == 2 ? target.Name : string.Empty;
            MTProfileClass prof = drag.clsUserProfile;
            if (prof == null)
            {
                prof = srcMgr.getLoGroupProfile(drag.strNodeName);
            }
            if (prof == null)
            {
                return false;
            }
            bool blnSame = srcRepo == dstRepo;
            // Within one repository a group cannot be moved, so the drop does nothing.
            if (blnSame && prof.isGroup())
            {
                return false;
            }
            // A user whose IsSupportVersion is false is refused for an R5 repository with an error
            // message.
            if (!prof.isGroup() && !prof.IsSupportVersion && dstRepo.emRepositoryType == RepositoryType.R5)
            {
                showDialog(_strErrR6UserInR5, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (blnConfirm)
            {
                // Same repository gives the move text, a group gives the create text, and a user
                // going elsewhere gives the copy text.
                string strFormat = blnSame ? _strConfMoveFormat : (prof.isGroup() ? _strConfCreateFormat : _strConfCopyFormat);
                if (showDialog(string.Format(strFormat, drag.strNodeName, target.Text), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return false;
                }
            }
            try
            {
                if (blnSame)
                {
                    // The role name serves as the top group name for the move.
                    srcMgr.moveToGroup(strRole, strTargetGroup, (MTUserProfile)prof, false);
                }
                else
                {
                    copyToRepository(srcMgr, prof, dstMgr, strTargetGroup);
                }
            }
            catch (Exception e)
            {
                // Errors are shown and false is returned, and the views are not refreshed in that
                // case.
                showRepositoryError(e);
                return false;
            }
            refreshAll();
            return true;
        }
        #endregion

        #region コントロールのイベント
        /// <summary>
        /// A new tree node rebuilds the list, which then rebuilds the details.
        /// </summary>
        private void treeUser_AfterSelect(object sender, TreeViewEventArgs e)
        {
            showListView();
            renewTaskActionElem();
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }

        /// <summary>
        /// Only the details change here; the tree and the list stay as they are.
        /// </summary>
        private void listUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            showDetailView();
            renewTaskActionElem();
            if (_blnEnable)
            {
                OnActionBarChange();
            }
        }

        private void listUser_DoubleClick(object sender, EventArgs e)
        {
            // Double-click opens the profile only when exactly one item is selected and Profile is
            // enabled, so an unreachable repository blocks it.
            if (selectedProfiles().Count == 1 && _hstActionList[_MenuProfile].blnEnable)
            {
                cmdProfile();
            }
        }

        private void listUser_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The new direction is the opposite of the current Sorting, and Sorting is flipped as
            // well so the next click reverses it. ListView starts with Sorting None, so the first
            // click sorts ascending and the second descending.
            _clsListSorter = new ListProfileItemSorter(e.Column,
                listUser.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
            listUser.Sorting = listUser.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            listUser.ListViewItemSorter = _clsListSorter;
            listUser.Sort();
        }

        /// <summary>
        /// ユーザ管理の変更通知(監視スレッドからも来ます)
        /// </summary>
        private void userMgr_evtChangeProfile(MTUserManager sender, MTProfileClass n)
        {
            MethodInvoker mi = delegate { refreshAll(); };
            // With no handle yet, or already on the UI thread, the refresh runs at once. Otherwise
            // BeginInvoke queues it on the UI thread without blocking the sender, which may be the
            // watcher thread.
            if (!this.IsHandleCreated || !this.InvokeRequired)
            {
                mi();
            }
            else
            {
                this.BeginInvoke(mi);
            }
        }
        #endregion

        #region 通知
        private void OnActionBarChange()
        {
            // Nothing is raised when no handler is attached.
            if (evtActionBarChange != null)
            {
                evtActionBarChange(this, EventArgs.Empty);
            }
        }

        private void OnStatusBarChange(string strStatus)
        {
            if (evtStatusBarChange != null)
            {
                // The status text is passed as the sender argument, with empty EventArgs.
                evtStatusBarChange(strStatus, EventArgs.Empty);
            }
        }
        #endregion
    }
}
