using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;
using GlossaryLibrary;
using static GlossaryLibrary.OlyDataKeep;
using ManagerTool.Common;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.Module;
using ManagerTool.ManagerToolGUI;
using ManagerTool.Repository;
using ManagerTool.Update;
using ManagerTool.User;

namespace ManagerTool.ManagerToolGUI
{
    public class MTFirmwareForm : MTPackageControlForm
    {
        #region 定数
        /// <summary>パッケージ格納ディレクトリ</summary>
        private const string cPACKAGE_ROOT = "Models";
        /// <summary>ファイルを開くダイアログボックスのフィルタ文字列</summary>
        private const string cOPENFILEDLG_FILTER = "exe File|*.exe";
        #endregion

        #region privateフィールド
        /// <summary>ファイルを開くダイアログボックスのタイトル</summary>
        private string _OpenFileDlgTitle;
        private MTMainForm.dlgShowMTDialogBase _dlgDialogBase;
        private MTMainForm.dlgOneParamNoReturnMTDialog _showErrDlgRepositoryAccess;
        private MTMainForm.dlgOneParamNoReturnMTDialog _showErrDlgRepositoryFileFormat;
        private MTMainForm.dlgOneParamNoReturnMTDialog _showErrDlgRepositoryDiskFull;

        #endregion

#pragma warning disable 414
        private string rGLS_DLG_ERR_INVALID_EXE_FILE = "";
        private string rGLS_DLG_ERR_NO_REPO_FOR_FIRM = "";
#pragma warning restore 414

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親フォーム</param>
        public MTFirmwareForm(MTMainForm parent)
            : base(parent)
        {
            initDialogs(parent);

            // ファーム管理インスタンス、送信スレッドインスタンス取得
            var repos = MTRepositoryManagers.GetAllRepositoryManager();
            // Events are registered for every repository. The first repository in enumeration
            // order becomes the current repository, package manager and update thread, and the
            // null checks keep those first picks.
            foreach(var repo in repos)
            {
                this.RegisterEventInRepository(repo);
                if (this.clsRepository == null)
                {
                    this.clsRepository = repo;
                }
                if (this.clsPackageManager == null)
                {
                    this.clsPackageManager = repo.clsMTFirmwareManager;
                }
                if (this.clsAutoUpdateThread == null)
                {
                    this.clsAutoUpdateThread = repo.clsMTFirmwareUpdateThread;
                }
            }
            // textSet must run before initializeActionElems, because the actions are keyed by the
            // menu labels it reads from the glossary.
            textSet();

            initializeActionElems();

            Bitmap icon = Properties.Resources.TaskFirmware;
            this.initListView();
            _objTaskIcon = icon;
            _blnEnable = false;
            _intContextID = cHELP_FIRM_CONTEXT_ID;

            //スプリッター位置
            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            // The SplitterDistance setter throws when the saved value does not fit the current
            // control size. The error is logged and the layout default is kept.
            try
            {
                splitContainer1.SplitterDistance = winConfig.intFirmTreeWidth;
                splitContainer2.SplitterDistance = winConfig.intFirmModHeight;
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
            }
        }
        #endregion

        protected override void cmdAdd()
        {
            try
            {
                string strPath;
                if (this.showOpenFileDlg(out strPath, _OpenFileDlgTitle, cOPENFILEDLG_FILTER))
                {
                    FileInfo selectedFile = new FileInfo(strPath);

                    string packageName = string.Empty;
                    var selectdRepository = new Dictionary<string, MTPackage>();

                    var emReason = MTPackageManager.CheckAddRetrun.addPossible;
                    MTModule objModule = this.clsPackageManager.makeModuleInstFromFile(selectedFile, out packageName, out emReason);
                    if (objModule != null)
                    {
                        // Returns true when the repository selection was cancelled or a
                        // per-repository check has already shown a blocking error. Otherwise
                        // emReason now holds the result of the repository check, which is passed
                        // on to AddCheckErrorShow.
                        if (CheckRepoAndPackage(selectedFile, packageName, objModule, selectdRepository,out emReason))
                        {
                            return;
                        }
                        if (AddCheckErrorShow(selectedFile.Name, emReason)){
                            return;
                        }
                    }
                    else
                    {
                        if (AddCheckErrorShow(selectedFile.Name, emReason))
                        {
                            return;
                        }
                    }

                    // The progress bar is removed in finally, whichever way the method exits.
                    OnEventProgressBarAdd();
                    OnEventProgressBarValue(0);
                    // DoEvents lets the progress bar paint before the blocking loop starts.
                    Application.DoEvents();
                    Cursor orgCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    MTPackage _clsPackage = null;
                    MTRepositoryManager subRepository = null;
                    MTModule module = null;
                    foreach (string name in selectdRepository.Keys)
                    {
                        subRepository = MTRepositoryManagers.GetRepositoryManager(name);
                        _clsPackage = selectdRepository[name];
                        module = objModule;
                        // 登録
                        if (this.clsRepository != subRepository)
                        {
                            string strTmpPackageName = string.Empty;
                            var emTmpReason = MTPackageManager.CheckAddRetrun.addPossible;
                            module = subRepository.clsMTFirmwareManager.makeModuleInstFromFile(selectedFile, out strTmpPackageName, out emTmpReason);
                        }
                        // For each repository the steps run in this order: store the file, mark it
                        // downloaded, add it to the in-memory package, then write the package
                        // update XML.
                        subRepository.addPackageFile(subRepository.clsMTFirmwareManager.strPackageGroupName, _clsPackage, module, selectedFile);
                        module.intState = (int)MTModule.State.stateDownloadSuccessNonChoice;
                        subRepository.clsMTFirmwareManager.addModule(_clsPackage, module);
                        subRepository.addModuleToPackageUpdateXML(subRepository.clsMTFirmwareManager.strPackageGroupName,_clsPackage, module);
                    }
                    OnEventProgressBarValue(100);
                    Cursor.Current = orgCursor;

                    MTModule objSelectedModule;
                    // When the file went to exactly one repository and it is not the current one,
                    // select that repository's package node. Find matches the package name under
                    // every repository, so the node whose parent text differs from the current
                    // repository name is chosen.
                    if (emReason == MTPackageManager.CheckAddRetrun.addNeedSelectRepository
                        && selectdRepository.Count ==1
                        && !selectdRepository.ContainsKey(this.clsRepository.Name))
                    {
                        var nodes = this.treePackage.Nodes.Find(_clsPackage.strName,true);
                        foreach(var node in nodes)
                        {
                            if (node.Parent.Text.CompareTo(this.clsRepository.Name)!=0)
                            {
                                this.treePackage.SelectedNode = node;
                                this.getSelectList(out objSelectedModule);
                                return;
                            }
                        }
                    }
                    if (_clsPackage.strName != this.getSelectList(out objSelectedModule).strName)
                    {
                        // Find returns nodes in tree order, so [0] is the package under the first
                        // repository that has it.
                        treePackage.SelectedNode = treePackage.Nodes.Find(_clsPackage.strName, true)[0];
                        this.refreshForm(this, EventArgs.Empty);
                    }

                }
            }
            catch (NullReferenceException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strNullError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ArgumentNullException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SecurityException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ArgumentException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //UnauthorizedAccessException
            catch (UnauthorizedAccessException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (PathTooLongException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (MTRepositoryAccessException exc)
            {
                // Repository errors show only the file name taken from the path in the exception.
                MTConfiguration.outErrorLog(exc,Path.GetFileName(exc.strPath));
                _showErrDlgRepositoryAccess(Path.GetFileName(exc.strPath));
            }
            catch (MTRepositoryFileFormatException exc)
            {
                MTConfiguration.outErrorLog(exc, Path.GetFileName(exc.strFilePath));
                _showErrDlgRepositoryFileFormat(Path.GetFileName(exc.strFilePath));
            }
            catch (MTRepositoryDiskFullException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _showErrDlgRepositoryDiskFull(Path.GetFileName(exc.strPath));
            }
            finally
            {
                this.OnEventProgressBarRemove();
            }
        }

        /// <summary>
        /// アクションエレメントの更新
        /// </summary>
        protected override void renewTaskActionElem()
        {
            //フォルダが折りたたまれている時は、すべて使用不可
            if (this.blnCollapsing && this.treePackage.SelectedNode == null)
            {
                this.hstActionList[_MenuAdd].blnEnable = false;
                this.hstActionList[_MenuRefresh].blnEnable = false;

                this.hstActionList[_MenuDownload].blnVisible = true;
                this.hstActionList[_MenuDownloadCancel].blnVisible = false;
                this.hstActionList[_MenuDownload].blnEnable = false;
                this.hstActionList[_MenuRemove].blnEnable = false;
                this.hstActionList[_MenuInfo].blnEnable = false;
                return;
            }
            //追加、更新チェックは常に有効に
            this.hstActionList[_MenuAdd].blnEnable = true;
            this.hstActionList[_MenuRefresh].blnEnable = true;

            // Download and DownloadCancel share one slot, and only one of them is visible at a
            // time. Download is the default.
            this.hstActionList[_MenuDownload].blnVisible = true;
            this.hstActionList[_MenuDownloadCancel].blnVisible = false;
           
            MTModule objMod;
            this.getSelectList(out objMod);
            if (objMod == null)
            {
                this.hstActionList[_MenuDownload].blnEnable = false;
                this.hstActionList[_MenuRemove].blnEnable = false;
                this.hstActionList[_MenuInfo].blnEnable = false;
                return;
            }
            // Installed states allow Remove, Published and DownloadError allow Download, and
            // Downloading swaps in Cancel. Info is enabled only when the module has a description.
            switch (objMod.intState)
            {
                case (int)MTModule.State.stateDownloadSuccessChoice:
                case (int)MTModule.State.stateDownloadSuccessNonChoice:
                    this.hstActionList[_MenuRemove].blnEnable = true;
                    this.hstActionList[_MenuDownload].blnEnable = false;
                    this.hstActionList[_MenuInfo].blnEnable = true;
                    if (!string.IsNullOrEmpty(objMod.strDescription))
                    {
                        this.hstActionList[_MenuInfo].blnEnable = true;
                    }
                    else
                    {
                        this.hstActionList[_MenuInfo].blnEnable = false;
                    }
                    break;

                case (int)MTModule.State.stateNonDownload:
                case (int)MTModule.State.stateDownloadFailure:
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnEnable = true;
                    if (!string.IsNullOrEmpty(objMod.strDescription))
                    {
                        this.hstActionList[_MenuInfo].blnEnable = true;
                    }
                    else
                    {
                        this.hstActionList[_MenuInfo].blnEnable = false;
                    }
                    break;

                case (int)MTModule.State.stateDownloadNow:
                    if (!string.IsNullOrEmpty(objMod.strDescription))
                    {
                        this.hstActionList[_MenuInfo].blnEnable = true;
                    }
                    else
                    {
                        this.hstActionList[_MenuInfo].blnEnable = false;
                    }
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnVisible = false;
                    this.hstActionList[_MenuDownloadCancel].blnVisible = true;
                    this.hstActionList[_MenuDownloadCancel].blnEnable = true;
                    break;

                // Any other state, such as Disabled, turns every module action off.
                default:
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnEnable = false;
                    this.hstActionList[_MenuInfo].blnEnable = false;
                    break;
            }
        }

        /// <summary>
        /// リストビューの表示を行う
        /// </summary>
        /// <param name="refreshPackage">強制リフレッシュ対象アプリケーション</param>
        protected override void showListView(UpdateModule refreshPackage)
        {
            // ===========================
            // refreshPackageの種類について
            // * refreshPackage が null の場合
            //   MT起動時か、MTフォーム（本フォーム）が表示される都度、
            //   InitializeComponent/refreshForm からコールされる
            // * refreshPackage.upModule が存在する場合
            //   ダウンロードボタンが押された場合
            // * refreshPackage.upPackage が存在する場合
            //   自動ダウンロードの設定を変更した場合
            // ===========================
            try
            {
                MTModule objMod = null;
                MTDevice package = (MTDevice)this.getSelectList(out objMod);

                if (package == null)
                {
                    return;
                }

                //処理開始
                if (refreshPackage == null)
                {
                    listModule.Items.Clear();
                    //チェックボックスの設定
                    this.chkAutoDownload.Checked = package.intAutoDownload == (int)MTPackage.AutoDownload.downloadEnable;

                    var enumerator = package.hstModules.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        objMod = (MTModule)enumerator.Value;
                        // Modules marked Disabled by checkOldModule are not listed.
                        if (objMod.intState == (int)MTModule.State.stateRemove)
                            continue;
                        var item = new ListViewItem();
                        //全部再描画する際に通るように こうしておかないと リスト内のアプリ更新時に再描画できない
                        this.repaintListItem(item, objMod);
                        // The columns are the name, then the version. The single-item path below
                        // adds them in the same order, and rows are matched by their version text.
                        item.SubItems.Add(objMod.strName);
                        item.SubItems.Add(objMod.strVersion);
                        listModule.Items.Add(item);
                    }

                    listModule.ListViewItemSorter = new ListViewItemComparer();
                    this.listModule.Sort();

                    return;
                }
                //強制リフレッシュ対象アプリがある場合
                if (refreshPackage.upModule != null)
                {
                    //ほかフラグ等条件判定がいる場合もあるが このパスだけ通るのは1つなのでこれだけとする
                    if (package == refreshPackage.upPackage)
                    {
                        //listViewの対象とするアイテムの存在確認
                        bool objFlag = false;

                        foreach (ListViewItem lvitem in listModule.Items)
                        {
                            string strversion = this.getListItemVersionStr(lvitem);
                            // The version string is the row key, and only the first matching row
                            // is repainted.
                            if(refreshPackage.upModule.strVersion == strversion)
                            {
                                this.repaintListItem(lvitem, refreshPackage.upModule);
                                objFlag = true;
                                break;
                            }
                        }

                        //list内にアプリが存在しない場合
                        if (!objFlag)
                        {
                            //list内に更新したアプリがない場合は追加してしまう
                            ListViewItem lvitem = new ListViewItem();
                            this.repaintListItem(lvitem, refreshPackage.upModule);
                            lvitem.SubItems.Add(refreshPackage.upModule.strName);
                            lvitem.SubItems.Add(refreshPackage.upModule.strVersion);
                            listModule.Items.Add(lvitem);

                            listModule.ListViewItemSorter = new ListViewItemComparer();
                            listModule.Sort();
                        }
                    }
                }
                else if (refreshPackage.upPackage != null)
                {
                    //自動ダウンロードの設定を変えた場合
                    //チェックボックスの設定
                    this.chkAutoDownload.Checked = package.intAutoDownload == (int)MTPackage.AutoDownload.downloadEnable;
                }
            }
            catch (NullReferenceException e)
            {
                MTConfiguration.outErrorLog(e);
                _dlgDialogBase.Invoke(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// ツリービューの表示を行う
        /// </summary>
        protected override void showTreeView()
        {
            string[] arySelectPackage = null;

            // EndUpdate is in the finally block so painting resumes even if the rebuild throws.
            treePackage.BeginUpdate();

            try
            {
                // blnSel stays true only when nothing was selected before the rebuild. In that
                // case the first repository becomes current and its top package is selected.
                // Otherwise the saved path is restored and the current repository is left as it
                // was.
                bool blnSel = true;

                if (treePackage.SelectedNode != null)
                {
                    blnSel = false;
                    string strSelTreeNode = treePackage.SelectedNode.FullPath;
                    // The saved path is split into its levels. For example, "RepoA\DS-7000"
                    // becomes ["RepoA", "DS-7000"] when the separator is the default backslash.
                    arySelectPackage = strSelTreeNode.Split(treePackage.PathSeparator[0]);
                }
                treePackage.Nodes.Clear();
                treePackage.ImageList = imltSoftPackage;
                TreeNode clsRepositoryNode = null;
                TreeNode clsFirstPackage = null;

                var repos = MTRepositoryManagers.GetAllRepositoryManager();
                foreach (var repo in repos)
                {
                    // Each repository type has a pair of icons, even for available and odd for
                    // unavailable: R5 uses 0/1, ODMS 2/3, ODMS_Service 4/5. Any other type uses 0.
                    int imgIndex = 0;
                    switch (repo.emRepositoryType)
                    {
                        case RepositoryType.R5:
                            if (repo.blnAvailable)
                            {
                                imgIndex = 0;
                            }
                            else
                            {
                                imgIndex = 1;
                            }
                            break;
                        case RepositoryType.ODMS:
                            if (repo.blnAvailable)
                            {
                                imgIndex = 2;
                            }
                            else
                            {
                                imgIndex = 3;
                            }
                            break;
                        case RepositoryType.ODMS_Service:
                            if (repo.blnAvailable)
                            {
                                imgIndex = 4;
                            }
                            else
                            {
                                imgIndex = 5;
                            }
                            break;
                    }

                    clsRepositoryNode = treePackage.Nodes.Add(repo.clsRepoSetting.strName, repo.clsRepoSetting.strName,imgIndex,imgIndex);
                    bool blnInsertPackage = false;
                    // The dictionary is empty only on the very first build, so _strLastPackage is
                    // set only from the first repository that has packages. Because names are
                    // visited in ascending order, it ends up as the alphabetically last package
                    // name.
                    if (this._dicPackagePos.Count == 0)
                    {
                        blnInsertPackage = true;
                    }
                    //パッケージ一覧の取得
                    List<string> lsPackageList = new List<string>();
                    foreach (string pkg in repo.clsMTFirmwareManager.hstPackageList.Keys)
                    {
                        lsPackageList.Add(pkg);
                    }
                    // Names are sorted ascending and each is inserted at index 0, so the tree
                    // shows them in descending order. For example, DS-3500, DS-5000 and DS-7000
                    // appear as DS-7000, DS-5000, DS-3500.
                    if (lsPackageList.Count > 1)
                    {
                        lsPackageList.Sort();
                    }
                    foreach (string packageName in lsPackageList)
                    {
                        // Unknown model names use icon 13, the same as DS-5000 and DS-5500.
                        int imgIndexPackage = 13;
                        switch (packageName)
                        {
                            case "DS-7000":
                                imgIndexPackage = 14;
                                break;
                            case "DS-5500":
                            case "DS-5000":
                                imgIndexPackage = 13;
                                break;
                            case "DS-3500":
                                imgIndexPackage = 12;
                                break;
                        }
                        // The node key is the package name, which Find in cmdAdd and
                        // showListView's package lookups depend on.
                        clsRepositoryNode.Nodes.Insert(0,packageName,packageName,imgIndexPackage,imgIndexPackage);

                        if (!_dicPackagePos.ContainsKey(packageName))
                        {
                            // Positions start at 0 and are kept across rebuilds.
                            this._dicPackagePos.Add(packageName, 0);
                        }

                        if (blnInsertPackage)
                        {
                            _strLastPackage = packageName;
                        }
                    }
                    if (blnSel)
                    {
                        blnSel = false;
                        clsFirstPackage = clsRepositoryNode;
                        clsRepository = repo;
                        clsPackageManager = clsRepository.clsMTFirmwareManager;
                        clsAutoUpdateThread = clsRepository.clsMTFirmwareUpdateThread;
                    }
                }
                treePackage.ExpandAll();

                if (clsFirstPackage != null)
                {
                    // FirstNode is the top package of the first repository, or null if that
                    // repository has none.
                    treePackage.SelectedNode = clsFirstPackage.FirstNode;
                }
                else
                {
                    TreeNode selNode = treePackage.TopNode;
                    TreeNodeCollection cltNode = treePackage.Nodes;

                    if (arySelectPackage != null && arySelectPackage.Length > 0)
                    {
                        // The saved path is followed one level at a time by node text. If a
                        // segment is not found, the level does not change, so the next segment is
                        // searched among the same nodes. The deepest match is kept, and TopNode is
                        // the fallback.
                        for (int i = 0; i < arySelectPackage.Length; i++)
                        {
                            string strPackage = arySelectPackage[i];
                            foreach (TreeNode pkg in cltNode)
                            {
                                if (pkg.Text == strPackage)
                                {
                                    selNode = pkg;
                                    cltNode = pkg.Nodes;
                                    break;
                                }
                            }
                        }
                    }

                    treePackage.SelectedNode = selNode;

                    if (treePackage.SelectedNode != null)
                    {
                        treePackage.SelectedNode.EnsureVisible();
                    }
                }
            }
            finally
            {
                treePackage.EndUpdate();
            }

        }


        /// <summary>
        /// 公開先リストビュー表示
        /// </summary>
        protected override void showPublishView()
        {
            this.treePublish.Nodes.Clear();
            ListView.SelectedListViewItemCollection lstItems = this.listModule.SelectedItems;
            if (lstItems.Count == 0)
            {
                this.treePublish.BackColor = System.Drawing.Color.Gray;
                return;
            }

            MTModule objMod = null;
            MTDevice package = (MTDevice)this.getSelectList(out objMod);
            // Modules are looked up by the version of the first selected row.
            objMod = (MTModule)package.hstModules[
                this.getListItemVersionStr(lstItems[0])];

            if (objMod == null)
            {
                treePublish.BackColor = System.Drawing.Color.Gray;
                return;
            }
            //未ダウンロード、ダウンロード中、ダウンロード失敗時は公開先を選択できないようにする
            if (objMod.intState == (int)MTModule.State.stateNonDownload ||
                objMod.intState == (int)MTModule.State.stateDownloadNow ||
                objMod.intState == (int)MTModule.State.stateDownloadFailure)
            {
                this.treePublish.BackColor = System.Drawing.Color.Gray;
                return;
            }
            // pubNone and pubManager have nothing to show here. Authors and typists are tested as
            // separate flags, so both groups can be listed.
            if (objMod.intPubUser == MTModule.PubUserKind.pubNon ||
                objMod.intPubUser == MTModule.PubUserKind.pubManager)
            {
                this.treePublish.BackColor = System.Drawing.Color.Gray;
                return;
            }

            this.treePublish.BackColor = System.Drawing.Color.White;

            //認証者の各グループ名、各ユーザー名を設定
            if ((objMod.intPubUser & MTModule.PubUserKind.pubAuth) == MTModule.PubUserKind.pubAuth)
            {
                this.showGroup(objMod, cGROUP_AUTHORS);
            }

            //入力者の各グループ名、各ユーザー名を設定
            if ((objMod.intPubUser & MTModule.PubUserKind.pubTypist) == MTModule.PubUserKind.pubTypist)
            {
                this.showGroup(objMod, cGROUP_TRANSCRIPTS);
            }
            this.treePublish.Nodes[0].EnsureVisible();
        }

        protected override void checkOldModule(MTPackage clsPackage)
        {
            var repos = MTRepositoryManagers.GetAllRepositoryManager();
            foreach(var repo in repos)
            {
                MTUserManagers objUserManagers = repo.clsUserManagers;
                MTUserManager objUserCls = objUserManagers.hstManagerCls[cGROUP_AUTHORS];
                System.Collections.Generic.List<MTUserProfile> userlist = objUserCls.getLoUserProfileList(MTUserManager.dlgSelOpt_All);
                Dictionary<string,MTModule>  hstModules = clsPackage.getModuleList(MTPackage.dlgSelectOpt_DownloadSuccess);
                List<KeyValuePair<string, MTModule>> mod_hstModules = new List<KeyValuePair<string, MTModule>>(hstModules);
                // Modules are walked newest first, adding up how many authors each one is
                // published to. Once the running total equals the number of authors, every older
                // module in that repository is marked Disabled. For example, with 3 authors, where
                // 3.0 goes to 2 and 2.0 to 1, the total reaches 3 before 1.0, so 1.0 is disabled.
                // The test runs before a module's own authors are added, so the module that
                // reaches the total stays enabled. Only exact equality disables anything, and with
                // no authors nothing is disabled.
                mod_hstModules.Sort(this.sortDescending);
                int iUserIndex = 0;
                foreach (var module_kvp in mod_hstModules)
                {
                    MTModule module = module_kvp.Value;
                    if (userlist.Count == iUserIndex && userlist.Count != 0)
                    {
                        module.intState = (int)MTModule.State.stateRemove;
                    }
                    if (module.hstPublishInfo.Count != 0)
                    {
                        List<string> userset = module.getPublishList(cGROUP_AUTHORS);
                        iUserIndex += userset.Count;
                    }
                }
            }
        }

        public override void SetControlsSize()
        {
            // The saved splitter positions are applied only once. A value that does not fit is
            // logged and the layout default is kept.
            if (!_blnControlsInit)
            {
                MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
                try
                {
                    splitContainer1.SplitterDistance = winConfig.intFirmTreeWidth;
                    splitContainer2.SplitterDistance = winConfig.intFirmModHeight;
                }
                catch (Exception e)
                {
                    MTConfiguration.outErrorLog(e);
                }
                _blnControlsInit = true;
            }
        }

        protected override MTPackageManager GetPackageManager(MTRepositoryManager repository)
        {
            return repository.clsMTFirmwareManager;
        }
        protected override MTPackageUpdateThread GetPackageUpdateThread(MTRepositoryManager repository)
        {
            return repository.clsMTFirmwareUpdateThread;
        }

        public override void dispose()
        {
            base.dispose();

            var repositories = MTRepositoryManagers.GetAllRepositoryManager();
            foreach (var repo in repositories)
            {
                ArrayList lsAllPkg = repo.clsMTFirmwareManager.getPackageList(pkg=>true);

                foreach (MTPackage objPack in lsAllPkg)
                {
                    Dictionary<string, MTModule> hstModule = objPack.getModuleList(MTPackage.dlgSelectOpt_DownloadNow);
                    foreach (var kvp_Module in hstModule)
                    {
                        MTModule mod = kvp_Module.Value;
                        try
                        {
                            // Downloads are cancelled before UnregisterEventInRepository below,
                            // which stops and disposes this same update thread. An
                            // ArgumentException from the cancel is ignored, and the module still
                            // goes back to Published so it is not left in the Downloading state.
                            repo.clsMTFirmwareUpdateThread.cancelDownload(objPack, mod);
                        }
                        catch (ArgumentException)
                        {
                            //do nothing
                        }
                        mod.intState = (int)MTModule.State.stateNonDownload;
                        this.stopTimer(mod);
                    }
                }
                this.UnregisterEventInRepository(repo);
            }

            //スプリッター位置
            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            winConfig.intFirmTreeWidth = splitContainer1.SplitterDistance;
            winConfig.intFirmModHeight = splitContainer2.SplitterDistance;
        }

        public override bool RegisterEventInRepository(MTRepositoryManager clsRepo)
        {
            // Every += here has a matching -= in UnregisterEventInRepository. Registering the same
            // repository twice would run each handler twice.
            MTUpdateManager clsMgr = MTUpdateManager.getInstance();
            clsMgr.addUpdateThread(clsRepo.clsMTFirmwareUpdateThread);
            clsRepo.clsMTFirmwareUpdateThread.evtErrorAutoDownload += clsAutoUpdateThread_evtDownloadError;
            clsRepo.clsMTFirmwareUpdateThread.evtEndAutoDownload += clsAutoUpdateThread_evtEndAutoDownload;
            clsRepo.clsMTFirmwareUpdateThread.evtStartAutoDownload += clsAutoUpdateThread_evtStartAutoDownload;
            clsRepo.clsMTFirmwareUpdateThread.evtCanceledAutoDownload += clsAutoUpdateThread_evtCanceledAutoDownload;
            foreach (var userMgr in clsRepo.clsUserManagers.hstManagerCls.Values)
            {
                userMgr.evtChangeProfile += userMgr_evtChangeProfile;
            }
            clsRepo.clsMTFirmwareManager.evtChangeData += refreshForm;
            clsRepo.clsMTFirmwareManager.evtAppendData += refreshTreeView;
            return true;
        }

        public override bool UnregisterEventInRepository(MTRepositoryManager clsRepo)
        {
            clsRepo.clsMTFirmwareManager.evtChangeData -= refreshForm;
            clsRepo.clsMTFirmwareManager.evtAppendData -= refreshTreeView;
            //設定エラーイベント解除
            clsRepo.clsMTFirmwareUpdateThread.evtErrorAutoDownload -= clsAutoUpdateThread_evtDownloadError;
            clsRepo.clsMTFirmwareUpdateThread.evtEndAutoDownload -= clsAutoUpdateThread_evtEndAutoDownload;
            clsRepo.clsMTFirmwareUpdateThread.evtStartAutoDownload -= clsAutoUpdateThread_evtStartAutoDownload;
            clsRepo.clsMTFirmwareUpdateThread.evtCanceledAutoDownload -= clsAutoUpdateThread_evtCanceledAutoDownload;

            // After this point the update thread is stopped, removed from the update manager and
            // disposed. The event handlers are detached before that.
            clsRepo.clsMTFirmwareUpdateThread.stopAutoUpdate();

            // If this was the current repository, the current references are cleared until
            // showTreeView picks another one.
            if (this.clsRepository== clsRepo)
            {
                clsRepository = null;
                clsPackageManager = null;
                clsAutoUpdateThread = null;
            }

            MTOptionConfiguration optionConfig = MTConfiguration.getInstance().clsOption;
            optionConfig.evtChangeDownloadSetting -= clsRepo.clsMTFirmwareUpdateThread.evthndlModuleAutoDownloadSetting_Change;
            MTUpdateManager clsMgr = MTUpdateManager.getInstance();
            clsMgr.RemoveUpdateThread(clsRepo.clsMTFirmwareUpdateThread.strThreadName);
            clsRepo.clsMTFirmwareUpdateThread.Dispose();
            foreach (var userMgr in clsRepo.clsUserManagers.hstManagerCls.Values)
            {
                userMgr.evtChangeProfile -= userMgr_evtChangeProfile;
            }
            return true;
        }
        #region Initialisation
        protected void initDialogs(MTMainForm parent)
        {  
            base.initDialogs(parent);
            this._dlgDialogBase = new MTMainForm.dlgShowMTDialogBase(parent.showMTDialog);
            this._showErrDlgRepositoryAccess = new MTMainForm.dlgOneParamNoReturnMTDialog(parent.showErrDlgRepositoryAccess);
            this._showErrDlgRepositoryFileFormat = new MTMainForm.dlgOneParamNoReturnMTDialog(parent.showErrDlgRepositoryFileFormat);
            this._showErrDlgRepositoryDiskFull = new MTMainForm.dlgOneParamNoReturnMTDialog(parent.showErrDlgRepositoryDiskFull);
        }

        /// <summary>
        /// アクションエレメントの初期化(０：0番目に追加)
        /// </summary>
        private void initializeActionElems()
        {
            MTTaskActionElem actionElem;
            int intCounter = 0;

            hstActionList.Clear();

            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuRefresh;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdRefresh);
            actionElem.objIcon = Properties.Resources.Refresh;
            actionElem.blnVisible = true;
            _hstActionList.Add(actionElem.strActionName, actionElem);

            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuDownload;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdDownload);
            actionElem.objIcon = Properties.Resources.Download;
            actionElem.blnVisible = true;
            _hstActionList.Add(actionElem.strActionName, actionElem);
            
            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuDownloadCancel;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdCancel);
            actionElem.objIcon = Properties.Resources.DownloadCancel;
            // Cancel starts hidden because Download occupies the slot until a download begins.
            actionElem.blnVisible = false;
            _hstActionList.Add(actionElem.strActionName, actionElem);

            // Separators are keyed "0" and "1" because the other actions are keyed by their label
            // text. Add throws on a duplicate key, so two equal labels would fail here.
            _hstActionList.Add(intCounter.ToString(), MTTaskActionElem.Separator);
            intCounter++;
            
            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuAdd;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdAdd);
            actionElem.objIcon = Properties.Resources.PackageAdd;
            actionElem.blnVisible = true;
            _hstActionList.Add(actionElem.strActionName, actionElem);

            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuRemove;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdRemove);
            actionElem.objIcon = Properties.Resources.PackageRemove;
            actionElem.blnVisible = true;
            _hstActionList.Add(actionElem.strActionName, actionElem);

            _hstActionList.Add(intCounter.ToString(), MTTaskActionElem.Separator);
            intCounter++;

            actionElem = new MTTaskActionElem();
            actionElem.strActionName = _MenuInfo;
            actionElem.dlgAction = new MTTaskActionElem.dlgActionDelg(this.cmdProperty);
            actionElem.objIcon = Properties.Resources.Infomation;
            actionElem.blnVisible = true;
            _hstActionList.Add(actionElem.strActionName, actionElem);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// メッセージテキストを設定する
        /// </summary>
        private void textSet()
        {
            initGlossary();

            api olyApi = new OlyDataEscCodeCnv();

            GlossaryResult iRet = olyApi.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, _strSysLanguage);
            // If the glossary cannot be opened, every label read below keeps its previous value,
            // and the two rGLS strings stay empty.
            if (GlossaryResult.GLOSSARY_ERROR == iRet)
            {
                return;
            }
            // ルート フォルダ名  ####### ★★★
            _PackageRoot = olyApi.GetDataString(1082);

            // （タイトル）接続端末 ####
            lblModuleListTitle.Text = olyApi.GetDataString(1083);

            // （項目）名称         ####### ★★★
            _ColmnName = olyApi.GetDataString(1084);
            // （項目）バージョン   ####### ★★★
            _ColmnVersion = olyApi.GetDataString(1085);
            // 更新チェック         ####
            _MenuRefresh = olyApi.GetDataString(1030);
            // ダウンロード         ####
            _MenuDownload = olyApi.GetDataString(1031);
            // 追加                 ####
            _MenuAdd = olyApi.GetDataString(1028);
            // 削除                 ####
            _MenuRemove = olyApi.GetDataString(1029);
            // 公開先リストラベル   ####
            lblPublishTreeTitle.Text = olyApi.GetDataString(1090);
            // 接続端末更新通知     ####
            chkAutoDownload.Text = olyApi.GetDataString(1091);

            // ステータスメッセージ  string.Format("{0}& アプリケーション", _intUpdateNum);           #### ★★★
            _StatusBarFormat = olyApi.GetDataString(1094);
            // ファイルを開く      ####### ★★★
            _OpenFileDlgTitle = olyApi.GetDataString(1180);
            // NULL エラー　	   ####### ★★★
            _strNullError = olyApi.GetDataString(1181);
            // バージョンエラー		####### ★★★
            _strVersionError = olyApi.GetDataString(1182);
            // ファイルエラー		####### ★★★
            _strFileAccessError = olyApi.GetDataString(1183);
            // 追加メッセージ　     ####### ★★★
            _strFileAppendError = olyApi.GetDataString(1195);

            // アップデートのタイトル	「ファーム」　####### ★★★
            _strTaskName = olyApi.GetDataString(1039);
            //「ファームウェア」のヘルプインデックス登録  ####### ★★★
            _strTaskMenuString = olyApi.GetDataString(1016);
            // ファイル安全性エラー      ####### ★★★
            _strFileSecurityError = olyApi.GetDataString(1197);
            // 情報   ####### ★★★
            _MenuInfo = olyApi.GetDataString(1233);
            //ダウンロードキャンセル  ####
            _MenuDownloadCancel = olyApi.GetDataString(1234);

            //エラーメッセージ通信失敗　####### ★★★
            //ダウンロード
            _CommThreadErrorDownload = olyApi.GetDataString(1230);
            //起動時
            _CommThreadErrorRefresh = olyApi.GetDataString(1231);
            //HP 問い合わせ
            _CommThreadErrorGetUpDateInfo = olyApi.GetDataString(1232);
            _strConnectError = olyApi.GetDataString(1319);
            // モジュール 追加完了メッセージ  '(D5000/7000通信要求)'   ####### ★★★
            _strAddedPackageMsg = olyApi.GetDataString(1329);
            // ダウンロードキャンセル中表示のメッセージ  AutoDownload、選択時にファイル削除ができるようになるタイミングで表示する
            _strDownloadCancelingMsg = olyApi.GetDataString(1336);
            // ユーザー 全体単位で統一を図る
            _AuthorsName = olyApi.GetDataString(1040);
            // グループがチェックされていません　####### ★★★
            _strNotCheckGroup = olyApi.GetDataString(1340);
            // 「モジュール 削除メッセージ」 「この作業は変更できません。削除しますか？」  ####### ★★★
            _strMsgRemove = olyApi.GetDataString(1341);
            // ダイアログメッセージタイトル  -error-　 ####### ★★★
            _strDialogTitle = olyApi.GetDataString(1000);
            // ユーザー 「無効が指定されているユーザーがいます。」　####
            _strDisableUserMsg = olyApi.GetDataString(1364);
            // グループ 「無効が指定されているグループがいます。」　####
            _strDisableGroupMsg = olyApi.GetDataString(1365);
            rGLS_DLG_ERR_INVALID_EXE_FILE = olyApi.GetDataString(1157);
            rGLS_DLG_ERR_NO_REPO_FOR_FIRM = olyApi.GetDataString(1158);
        }

        /// <summary>
        /// Returns true when the add must stop. For addDuplex the user confirms the overwrite,
        /// where No stops and Yes continues. Any other result continues without a message.
        /// </summary>
        private bool AddCheckErrorShow(string strFileName,MTPackageManager.CheckAddRetrun result)
        {
            bool returnValue = false;
            string errMessage = string.Empty;
            switch (result)
            {
                // モジュールファイルがなされていない
                case MTPackageManager.CheckAddRetrun.addNonPackage:
                    errMessage = _strFileAccessError + Environment.NewLine + strFileName;
                    this._dlgDialogBase(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;

                case MTPackageManager.CheckAddRetrun.addInvalid:
                    errMessage = _strFileSecurityError + Environment.NewLine + strFileName;
                    this._dlgDialogBase(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;

                // アップ未対応のファームウェア
                case MTPackageManager.CheckAddRetrun.addUnmanaged:
                    errMessage = rGLS_DLG_ERR_INVALID_EXE_FILE + Environment.NewLine + strFileName;
                    _dlgDialogBase(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                case MTPackageManager.CheckAddRetrun.addNeedNewRepository:
                    errMessage = rGLS_DLG_ERR_NO_REPO_FOR_FIRM + Environment.NewLine + strFileName;
                    _dlgDialogBase(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                // 登録済みのモジュールであり、ファイル情報が同じであったときの確認メッセージ
                case MTPackageManager.CheckAddRetrun.addDuplex:
                    errMessage = _strFileAppendError + Environment.NewLine + strFileName;
                    DialogResult dlgResult = this._dlgDialogBase(errMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    if (dlgResult == DialogResult.No)
                    {
                        return true;
                    }
                    break;

                default:
                    break;
            }

            return returnValue;
        }

        private bool CheckRepoAndPackage(FileInfo objFile, string strPackageName, MTModule clsModule, Dictionary<string, MTPackage> listSelectedRepository,out MTPackageManager.CheckAddRetrun result)
        {
            MTRepositoryManager repoR6 = null;
            MTRepositoryManager repoR5 = null;
            var repos = MTRepositoryManagers.GetAllRepositoryManager();
            if (repos.Count == 1)
            {
                if (this.clsPackageManager.clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
                {
                    repoR6 = this.clsPackageManager.clsRepository;
                }
                else if(this.clsPackageManager.clsRepository.emRepositoryVer == RepositoryVer.VER_R5)
                {
                    repoR5 = this.clsPackageManager.clsRepository;
                }
            }
            else if (repos.Count > 1)
            {
                // When several repositories share a version, the last one in enumeration order
                // wins.
                foreach(var repo in repos)
                {
                    if (repo.emRepositoryVer == RepositoryVer.VER_R6)
                    {
                        repoR6 = repo;
                    }
                    else if (repo.emRepositoryVer == RepositoryVer.VER_R5)
                    {
                        repoR5 = repo;
                    }
                }
            }


            result = this.clsPackageManager.CheckSupportPackage(strPackageName);
            if (result == MTPackageManager.CheckAddRetrun.addNeedSelectRepository)
            {
                // The selection dialog appears only when both an R6 and an R5 repository exist.
                // With only one of them, that repository is used without asking.
                if (repoR6 != null && repoR5 != null)
                {
                    using (MTRepositorySelectForm selectForm = new MTRepositorySelectForm())
                    {
                        List<string> selectedForm = new List<string>();
                        selectForm.Show(this, repos, selectedForm);
                        // Closing the selection form with no repository chosen counts as a cancel.
                        if (selectedForm.Count == 0) return true;
                        foreach (var repositoryName in selectedForm)
                        {
                            MTRepositoryManager repo = MTRepositoryManagers.GetRepositoryManager(repositoryName);
                            MTPackage pkg =null;
                            MTPackageManager.CheckAddRetrun checkResult = repo.clsMTFirmwareManager.checkAddFile(objFile, strPackageName, clsModule, out pkg);
                            // The package is recorded before its check result is shown, and the
                            // first blocking result ends the whole add. After this path, result
                            // stays addNeedSelectRepository, which cmdAdd uses when it picks the
                            // node to select.
                            listSelectedRepository.Add(repositoryName, pkg);
                            bool errorFlag = AddCheckErrorShow(objFile.Name, checkResult);
                            if (errorFlag)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    MTRepositoryManager selectedRepo = null;
                    if (repoR6 != null)
                    {
                        selectedRepo = repoR6;
                    }
                    else if (repoR5 != null)
                    {
                        selectedRepo = repoR5;
                    }

                    MTPackage pkg = null;
                    result = selectedRepo.clsMTFirmwareManager.checkAddFile(objFile, strPackageName, clsModule, out pkg);
                    listSelectedRepository.Add(selectedRepo.Name, pkg);
                }
            }
            else if (result == MTPackageManager.CheckAddRetrun.addNeedNewRepository)
            {
                // If there is no R6 repository, nothing is selected and result stays
                // addNeedNewRepository, which the caller reports as an error.
                if (repoR6 != null)
                {
                    MTPackage pkg = null;
                    result = repoR6.clsMTFirmwareManager.checkAddFile(objFile, strPackageName, clsModule, out pkg);
                    listSelectedRepository.Add(repoR6.Name, pkg);
                }
            }
            else if (result == MTPackageManager.CheckAddRetrun.addNeedOldRepository)
            {
                if (repoR5 != null)
                {
                    MTPackage pkg = null;
                    result = repoR5.clsMTFirmwareManager.checkAddFile(objFile, strPackageName, clsModule, out pkg);
                    listSelectedRepository.Add(repoR5.Name, pkg);
                }
            }


            return false;
        }

        /// <summary>
        /// ディクショナリーのバージョン指定による降順ソート
        /// </summary>
        /// <param name="kvp1"></param>
        /// <param name="kvp2"></param>
        /// <returns></returns>
        private int sortDescending(KeyValuePair<string, MTModule> kvp1, KeyValuePair<string, MTModule> kvp2)
        {
            MTModule obj1 = kvp1.Value;
            MTModule obj2 = kvp2.Value;
            // The arguments are swapped so the newest version sorts first.
            return ModuleBase.compareVersion(obj2.strVersion, obj1.strVersion);
        }

        /// <summary>
        /// ディクショナリーのバージョン指定による昇順ソート
        /// </summary>
        /// <param name="kvp1"></param>
        /// <param name="kvp2"></param>
        /// <returns></returns>
        private int sortAscending(KeyValuePair<string, MTModule> kvp1, KeyValuePair<string, MTModule> kvp2)
        {
            MTModule obj1 = kvp1.Value;
            MTModule obj2 = kvp2.Value;
            return ModuleBase.compareVersion(obj1.strVersion, obj2.strVersion);
        }

        #endregion

        #region イベント
        /// <summary>
        /// 送信スレッドイベントリスナ（ダウンロード開始時）
        /// </summary>
        private void clsAutoUpdateThread_evtStartAutoDownload(object sender, EventArgs e)
        {
            MethodInvoker a = delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;

                obj.Module.intState = (int)MTModule.State.stateDownloadNow;

                // The first module of a new batch resets the completion flag, starts the status
                // animation and clears the modules cancelled in the previous batch.
                if (_aryDownloadModule.Count == 0)
                {
                    _blnDownloadComp = false;
                    OnEventStartAnime(MTMainForm.StatusAnime.aniStart);
                    _aryCanceledModule.Clear();
                }
                _aryDownloadModule.Add(obj.Module);
            };
            // Before the window handle exists, Invoke cannot be used, so the handler runs
            // directly. From another thread it is marshalled with a blocking Invoke. On the UI
            // thread it runs directly. The other event handlers follow the same pattern.
            if (this.IsHandleCreated == false)
            {
                a();
            }
            else if (this.InvokeRequired == true)
            {
                this.Invoke(a);
            }
            else
            {
                a();
            }
        }

        /// <summary>
        /// 送信スレッドイベントリスナ（ダウンロード終了時）
        /// </summary>
        private void clsAutoUpdateThread_evtEndAutoDownload(object sender, EventArgs e)
        {
            MethodInvoker a = delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;
                // Only a module this form is tracking becomes DownloadSuccess, but finishDownload
                // runs for every end event.
                if (_aryDownloadModule.Contains(obj.Module))
                {
                    _aryDownloadModule.Remove(obj.Module);

                    obj.Module.intState = (int)MTModule.State.stateDownloadSuccessNonChoice;
                    //ダウンロード終了後にフォームの表示を到達可に切り替える
                    MTModule objSelect = null;
                    if (this.Visible)
                    {
                        getSelectList(out objSelect);
                        if (objSelect != null && objSelect.compareTo(obj.Module))
                        {
                            refreshPublishView();
                        }
                    }
                    
                    //ダウンロード完了した吹き出し表示完了アイテムを記憶
                    _blnDownloadComp = true;
                    _aryChoiceModule.Add(obj.Module);
                    //吹き出し表示フラグを更新する
                    if (obj.StartType == MTDownloadEventArgs.DownloadStartType.AutoUpdate)
                    {
                        _blnBalloon = true;
                    }
                }
                finishDownload();
            };
            if (this.IsHandleCreated == false)
            {
                a();
            }
            else if (this.InvokeRequired == true)
            {
                this.Invoke(a);
            }
            else
            {
                a();
            }
        }

        /// <summary>
        /// 送信スレッドイベントリスナ（キャンセル終了時）
        /// </summary>
        private void clsAutoUpdateThread_evtCanceledAutoDownload(object sender, EventArgs e)
        {
            MethodInvoker a = delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;
                // Only modules in _aryCancelModule are handled here. They go back to Published so
                // Download becomes available again.
                if (_aryCancelModule.Contains(obj.Module))
                {
                    _aryDownloadModule.Remove(obj.Module);
                    _aryCancelModule.Remove(obj.Module);
                    _aryCanceledModule.Add(obj.Module);

                    obj.Module.intState = (int)MTModule.State.stateNonDownload;
                    finishDownload();
                }
            };
            if (this.IsHandleCreated == false)
            {
                a();
            }
            else if (this.InvokeRequired == true)
            {
                this.Invoke(a);
            }
            else
            {
                a();
            }
        }


        /// <summary>
        /// 送信スレッドイベントリスナ（エラー発生時）
        /// </summary>
        private void clsAutoUpdateThread_evtDownloadError(object sender, ErrorEventArgs e)
        {
            MethodInvoker a = delegate
            {
                Exception objException = e.GetException();
                MTUpdaterDownloadException updException = (MTUpdaterDownloadException)objException;
                MTConfiguration.outErrorLog(updException);
                if (updException.Downloader != null)
                {
                    // Only modules this form is tracking are set to DownloadError. finishDownload
                    // runs for every error.
                    if (_aryDownloadModule.Contains(updException.Downloader.Module))
                    {
                        _aryDownloadModule.Remove(updException.Downloader.Module);
                        updException.Downloader.Module.intState = (int)MTModule.State.stateDownloadFailure;
                    }
                }
                // The message is chosen by the exact runtime type of the exception, so a derived
                // type matches none of these and shows no dialog. Dialogs appear only for manual
                // downloads.
                if (e.GetException().GetType() == typeof(MTTimerThread) && updException.Downloader != null)
                {
                    //ネットワークに繋がって無い場合（ダイアル時の中断）はアラートを上げない
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        _dlgDialogBase(_CommThreadErrorDownload, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (e.GetException().GetType() == typeof(MTUpdaterDownloadException) && updException.Downloader != null)
                {
                    //ネットワークに繋がって無い場合（ダイアル時の中断）はアラートを上げない
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        _dlgDialogBase(_CommThreadErrorDownload, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (e.GetException().GetType() == typeof(MTNetUpdateXMLGetException) && updException.Downloader != null)
                {
                    //ネットワークに繋がって無い場合（ダイアル時の中断）はアラートを上げない
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        _dlgDialogBase(_CommThreadErrorRefresh, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (e.GetException().GetType() == typeof(MTNetUpdateXMLURIGetException) && updException.Downloader != null)
                {
                    //ネットワークに繋がって無い場合（ダイアル時の中断）はアラートを上げない
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        _dlgDialogBase(_CommThreadErrorGetUpDateInfo, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                if (e.GetException().GetType() == typeof(Exception) && updException.Downloader != null)
                {
                    //ネットワークに繋がって無い場合（ダイアル時の中断）はアラートを上げない
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        _dlgDialogBase(_strConnectError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                //ダウンロード終了後にフォームの表示を到達可に切り替える
                finishDownload();
            };
            if (this.IsHandleCreated == false)
            {
                a();
            }
            else if (this.InvokeRequired == true)
            {
                this.Invoke(a);
            }
            else
            {
                a();
            }
        }
        private void userMgr_evtChangeProfile(MTUserManager sender, MTProfileClass n)
        {
            MethodInvoker handler = delegate
            {
                // A profile change can alter both the group tree and the publish targets, so both
                // are redrawn.
                this.refreshTreeView(this, EventArgs.Empty);
                this.refreshPublishView();
            };
            if (!this.IsHandleCreated)
            {
                handler();
            }
            else if (this.InvokeRequired)
            {
                this.Invoke(handler);
            }
            else
            {
                handler();
            }
        }
        #endregion
    }
}
