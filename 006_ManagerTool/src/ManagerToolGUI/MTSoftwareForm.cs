/*
 * The software management task: a tree of repositories and their software packages, a module list
 * for the selected package, a publish view and an action menu. The constructor registers every
 * repository's events and makes the first one current. Each repository gets a lazily created
 * MTPackageUpdateThread kept in _hstUpdateThreads. That thread's auto-download events change
 * module states, and runOnForm marshals those changes onto the UI thread. renewTaskActionElem
 * enables each action from the selected module's state. dispose cancels running downloads,
 * unregisters each repository and saves the splitter positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;
using GlossaryLibrary;
using static GlossaryLibrary.OlyDataKeep;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Update;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// ソフトウェア管理タスク: リポジトリのソフトウェアパッケージ(MSI)とパッチ(.exe)の
    /// 追加・削除・更新チェック・ダウンロード・公開先・カスタム設定(ウィザード)
    /// </summary>
    public class MTSoftwareForm : MTPackageControlForm
    {
        #region 定数
        /// <summary>
        /// The first filter entry shows both .msi and .exe files. The next two entries narrow the
        /// view to one extension each.
        /// </summary>
        private const string cOPENFILEDLG_FILTER = "Installer (*.msi;*.exe)|*.msi;*.exe|msi File|*.msi|exe File|*.exe";
        #endregion

        #region privateフィールド
        private string _OpenFileDlgTitle;
        /// <summary>
        /// The menu strings double as keys into the action list. "Custom" stays as the key only if
        /// textSet returns early because the glossary failed to load.
        /// </summary>
        private string _MenuCustom = "Custom";
        /// <summary>
        /// These stay empty if the glossary fails to load, and AddCheckErrorShow then shows just a
        /// newline and the file name.
        /// </summary>
        private string rGLS_DLG_ERR_INVALID_MSI_FILE = "";
        private string rGLS_DLG_ERR_NO_REPO_FOR_MSI = "";
        private string rGLS_DLG_ERR_CUSTOM_NOT_SUPPORTED = "";
        /// <summary>リポジトリごとのソフトウェア更新スレッド(リポジトリはファームウェアの分だけを持つ)</summary>
        private Dictionary<MTRepositoryManager, MTPackageUpdateThread> _hstUpdateThreads =
            new Dictionary<MTRepositoryManager, MTPackageUpdateThread>();
        /// <summary>実行中のカスタム設定ウィザード</summary>
        private MTCustomControl _clsCustomControl;
        #endregion

        #region コンストラクタ
        public MTSoftwareForm(MTMainForm parent)
            : base(parent)
        {
            initDialogs(parent);

            var repos = MTRepositoryManagers.GetAllRepositoryManager();
            // Every repository gets its events registered. The first one met while clsRepository
            // is still null becomes current, together with its software manager and update thread.
            // With repositories A and B, A is current.
            foreach (var repo in repos)
            {
                this.RegisterEventInRepository(repo);
                if (this.clsRepository == null)
                {
                    this.clsRepository = repo;
                    this.clsPackageManager = repo.clsMTSoftwareManager;
                    this.clsAutoUpdateThread = getSoftwareUpdateThread(repo);
                }
            }
            // Order matters: textSet sets the menu names before initializeActionElems uses them as
            // keys.
            textSet();
            initializeActionElems();
            initListView();

            // アイコン画像は無いので空の画像(タスクバーの大きさ)
            _objTaskIcon = new Bitmap(80, 60);
            _blnEnable = false;
            _intContextID = cHELP_SOFT_CONTEXT_ID;

            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            // SplitterDistance throws when the value lies outside the range the container allows.
            // The error is logged and the default stays; SetControlsSize tries once more later.
            try
            {
                splitContainer1.SplitterDistance = winConfig.intSoftTreeWidth;
                splitContainer2.SplitterDistance = winConfig.intSoftPackHeight;
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
            }
        }
        #endregion

        #region 継承した処理
        /// <summary>
        /// パッケージ(MSI)かパッチ(.exe)をリポジトリに追加します
        /// </summary>
        protected override void cmdAdd()
        {
            string strPath;
            // If the user cancels the open-file dialog, nothing happens.
            if (!this.showOpenFileDlg(out strPath, _OpenFileDlgTitle, cOPENFILEDLG_FILTER))
            {
                return;
            }
            try
            {
                FileInfo selectedFile = new FileInfo(strPath);
                MTSoftwareManager softMgr = (MTSoftwareManager)this.clsPackageManager;
                string packageName;
                MTPackageManager.CheckAddRetrun emReason;
                MTModule objModule;
                // The comparison ignores case. A file whose extension matches the patch extension
                // is built as a patch module, and any other file goes down the installer path.
                if (string.Compare(selectedFile.Extension, "." + MTSoftwareManager.cPATCH_EXTENSION, true) == 0)
                {
                    objModule = softMgr.makeModuleFromPatch(selectedFile, out packageName, out emReason);
                }
                else
                {
                    objModule = softMgr.makeModuleInstFromFile(selectedFile, out packageName, out emReason);
                }
                // A null module with reason addPossible carries no specific cause. It is reported
                // as addInvalid so the user still sees an error; for example, a corrupt patch that
                // returns addPossible shows the security error text.
                if (objModule == null)
                {
                    AddCheckErrorShow(selectedFile.Name, emReason == MTPackageManager.CheckAddRetrun.addPossible
                        ? MTPackageManager.CheckAddRetrun.addInvalid : emReason);
                    return;
                }
                MTPackage clsPackage;
                // AddCheckErrorShow returns false for addPossible, and also for addDuplex when the
                // user answers Yes, so both continue. A null clsPackage also stops the add.
                emReason = softMgr.checkAddFile(selectedFile, packageName, objModule, out clsPackage);
                if (AddCheckErrorShow(selectedFile.Name, emReason) || clsPackage == null)
                {
                    return;
                }

                // The progress bar is shown, and DoEvents lets it paint before the blocking file
                // copy. The wait cursor covers the copy.
                OnEventProgressBarAdd();
                OnEventProgressBarValue(0);
                Application.DoEvents();
                Cursor orgCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // If this throws, the finally block still restores the cursor and removes the
                    // bar, and the exception goes on to the outer catch blocks.
                    clsRepository.addPackageFile(softMgr.strPackageGroupName, clsPackage, objModule, selectedFile);
                    // Marking the module as downloaded makes renewTaskActionElem offer Remove and
                    // Custom rather than Download.
                    objModule.intState = (int)MTModule.State.stateDownloadSuccessNonChoice;
                    // A package is added only when its name is new. Otherwise the module joins the
                    // package already listed under that name.
                    if (!softMgr.hstPackageList.ContainsKey(clsPackage.strName))
                    {
                        softMgr.addPackage(clsPackage);
                    }
                    softMgr.addModule(clsPackage, objModule);
                    clsRepository.addSoftModuleToPackageUpdateXML(clsPackage, objModule);
                    OnEventProgressBarValue(100);
                }
                finally
                {
                    Cursor.Current = orgCursor;
                    OnEventProgressBarRemove();
                }

                // Find matches node Name keys through the whole tree. The same package name can
                // sit under several repositories, so only the node under the current repository is
                // selected.
                TreeNode[] nodes = treePackage.Nodes.Find(clsPackage.strName, true);
                foreach (TreeNode node in nodes)
                {
                    if (node.Parent != null && node.Parent.Text == clsRepository.Name)
                    {
                        treePackage.SelectedNode = node;
                        break;
                    }
                }
                // refreshForm rebuilds the views, and showTreeView keeps the selection just made
                // by matching repository text and package name.
                this.refreshForm(this, EventArgs.Empty);
            }
            catch (MTRepositoryAccessException exc)
            {
                // Only the file name part of the path is logged and shown.
                MTConfiguration.outErrorLog(exc, Path.GetFileName(exc.strPath));
                _clsMainForm.showErrDlgRepositoryAccess(Path.GetFileName(exc.strPath));
            }
            catch (MTRepositoryDiskFullException exc)
            {
                MTConfiguration.outErrorLog(exc);
                _clsMainForm.showErrDlgRepositoryDiskFull(Path.GetFileName(exc.strPath));
            }
            catch (Exception exc)
            {
                // These exception types become the generic file access message. Any other type is
                // rethrown unchanged by the bare throw.
                if (exc is ArgumentException || exc is IOException || exc is SecurityException ||
                    exc is UnauthorizedAccessException || exc is NullReferenceException)
                {
                    MTConfiguration.outErrorLog(exc);
                    showDialog(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// 削除: パッチはパッチの削除、それ以外はモジュールの削除
        /// </summary>
        protected override void cmdRemove()
        {
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            // Only entries under the patch tree are handled here. Every other package goes to the
            // base removal.
            if (package.strName != MTSoftwareManager.cPATCH_TREE_NAME)
            {
                base.cmdRemove();
                return;
            }
            if (showDialog(_strMsgRemove, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // A failed removal is logged and reported, and the form is refreshed in either case.
            try
            {
                ((MTSoftwareManager)clsPackageManager).removeModuleForPatch(package, objMod, false);
            }
            catch (Exception e)
            {
                MTConfiguration.outErrorLog(e);
                showDialog(_strFileAccessError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            refreshForm(this, EventArgs.Empty);
        }

        protected override void renewTaskActionElem()
        {
            MTModule objMod;
            MTPackage package = this.getSelectList(out objMod);

            // Add needs a current repository, and is refused while the tree is collapsing with no
            // selected node.
            this.hstActionList[_MenuAdd].blnEnable = !(this.blnCollapsing && this.treePackage.SelectedNode == null)
                && clsRepository != null;
            this.hstActionList[_MenuRefresh].blnEnable = clsRepository != null;
            // Defaults are reset on each call (Download visible, Cancel hidden, Custom off) so
            // that a state left by an earlier selection never remains.
            this.hstActionList[_MenuDownload].blnVisible = true;
            this.hstActionList[_MenuDownloadCancel].blnVisible = false;
            this.hstActionList[_MenuCustom].blnEnable = false;

            // With no module selected, Add and Refresh keep the values set above and every module
            // action is off.
            if (objMod == null)
            {
                this.hstActionList[_MenuDownload].blnEnable = false;
                this.hstActionList[_MenuRemove].blnEnable = false;
                this.hstActionList[_MenuInfo].blnEnable = false;
                return;
            }
            // Info is offered only when the module has a description. The default case turns it
            // off again.
            this.hstActionList[_MenuInfo].blnEnable = !string.IsNullOrEmpty(objMod.strDescription);
            switch (objMod.intState)
            {
                case (int)MTModule.State.stateDownloadSuccessNonChoice:
                case (int)MTModule.State.stateDownloadSuccessChoice:
                    this.hstActionList[_MenuRemove].blnEnable = true;
                    this.hstActionList[_MenuDownload].blnEnable = false;
                    // カスタム設定はMSIのパッケージだけ(パッチには無い)
                    this.hstActionList[_MenuCustom].blnEnable = package.strName != MTSoftwareManager.cPATCH_TREE_NAME
                        && objMod is MTMSIPackage;
                    break;
                case (int)MTModule.State.stateNonDownload:
                case (int)MTModule.State.stateDownloadFailure:
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnEnable = true;
                    break;
                // While a download runs, the Download action is swapped for an enabled Cancel
                // action.
                case (int)MTModule.State.stateDownloadNow:
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnVisible = false;
                    this.hstActionList[_MenuDownloadCancel].blnVisible = true;
                    this.hstActionList[_MenuDownloadCancel].blnEnable = true;
                    break;
                default:
                    this.hstActionList[_MenuRemove].blnEnable = false;
                    this.hstActionList[_MenuDownload].blnEnable = false;
                    this.hstActionList[_MenuInfo].blnEnable = false;
                    break;
            }
        }

        protected override void showListView(UpdateModule refreshPackage)
        {
            MTModule objMod;
            MTPackage package = this.getSelectList(out objMod);
            // The selected version is remembered so the item can be selected again after the
            // rebuild. If "2.0" was selected, the rebuilt item with version "2.0" is selected.
            string strSelVersion = objMod == null ? null : objMod.strVersion;
            listModule.BeginUpdate();
            try
            {
                listModule.Items.Clear();
                // With no package, the list stays empty and the auto-download box is disabled. The
                // finally block still calls EndUpdate.
                if (package == null)
                {
                    chkAutoDownload.Enabled = false;
                    return;
                }
                chkAutoDownload.Enabled = true;
                chkAutoDownload.Checked = package.intAutoDownload == (int)MTPackage.AutoDownload.downloadEnable;
                foreach (MTModule mod in package.hstModules.Values)
                {
                    // Only modules that pass dlgSelectOpt_Exist are listed.
                    if (!MTPackage.dlgSelectOpt_Exist(mod))
                    {
                        continue;
                    }
                    ListViewItem item = new ListViewItem();
                    // repaintListItem fills the first column from the module, and the name and
                    // version follow as sub-items.
                    this.repaintListItem(item, mod);
                    item.SubItems.Add(mod.strName);
                    item.SubItems.Add(mod.strVersion);
                    listModule.Items.Add(item);
                    if (mod.strVersion == strSelVersion)
                    {
                        item.Selected = true;
                    }
                }
                // The list is sorted once, after all items are added.
                listModule.ListViewItemSorter = new ListViewItemComparer();
                listModule.Sort();
            }
            finally
            {
                listModule.EndUpdate();
            }
        }

        protected override void showTreeView()
        {
            string strSelRepo = null;
            string strSelPackage = null;
            // For a repository node (no parent), the selection is its text and there is no
            // package. For a package node, it is the parent's text plus the node Name.
            if (treePackage.SelectedNode != null)
            {
                TreeNode sel = treePackage.SelectedNode;
                strSelRepo = sel.Parent == null ? sel.Text : sel.Parent.Text;
                strSelPackage = sel.Parent == null ? null : sel.Name;
            }
            treePackage.BeginUpdate();
            try
            {
                treePackage.Nodes.Clear();
                treePackage.ImageList = imltSoftPackage;
                TreeNode selNode = null;
                foreach (var repo in MTRepositoryManagers.GetAllRepositoryManagerSortByOrder())
                {
                    // Image indexes go in pairs by type, the first for available and the second
                    // for unavailable: R5 0/1, ODMS 2/3, ODMS_Service 4/5. Other types get 0, and
                    // package nodes use 6.
                    int imgIndex = 0;
                    switch (repo.emRepositoryType)
                    {
                        case RepositoryType.R5:
                            imgIndex = repo.blnAvailable ? 0 : 1;
                            break;
                        case RepositoryType.ODMS:
                            imgIndex = repo.blnAvailable ? 2 : 3;
                            break;
                        case RepositoryType.ODMS_Service:
                            imgIndex = repo.blnAvailable ? 4 : 5;
                            break;
                    }
                    TreeNode repoNode = treePackage.Nodes.Add(repo.Name, repo.Name, imgIndex, imgIndex);
                    // The keys are copied so they can be sorted with the default string
                    // comparison, giving packages in alphabetical order under each repository.
                    List<string> names = new List<string>();
                    foreach (string name in repo.clsMTSoftwareManager.hstPackageList.Keys)
                    {
                        names.Add(name);
                    }
                    names.Sort();
                    foreach (string name in names)
                    {
                        TreeNode pkgNode = repoNode.Nodes.Add(name, name, 6, 6);
                        // With no earlier selection, the first package listed is chosen. Otherwise
                        // only the exact repository and package pair matches.
                        if ((strSelRepo == null && selNode == null) ||
                            (repo.Name == strSelRepo && name == strSelPackage))
                        {
                            selNode = pkgNode;
                        }
                    }
                    // If the selected package is gone, the selection falls back to its repository
                    // node.
                    if (selNode == null && repo.Name == strSelRepo)
                    {
                        selNode = repoNode;
                    }
                }
                treePackage.ExpandAll();
                // If nothing matched, the first root node is selected, or null when there are no
                // repositories.
                treePackage.SelectedNode = selNode ?? (treePackage.Nodes.Count > 0 ? treePackage.Nodes[0] : null);
            }
            finally
            {
                treePackage.EndUpdate();
            }
        }

        protected override void showPublishView()
        {
            this.treePublish.Nodes.Clear();
            MTModule objMod;
            this.getSelectList(out objMod);
            // The publish tree stays empty and grey when there is no module, the module is not
            // downloaded, or it is published to no one or to the manager alone.
            if (objMod == null || !MTPackage.dlgSelectOpt_DownloadSuccess(objMod) ||
                objMod.intPubUser == MTModule.PubUserKind.pubNon ||
                objMod.intPubUser == MTModule.PubUserKind.pubManager)
            {
                this.treePublish.BackColor = Color.Gray;
                return;
            }
            this.treePublish.BackColor = Color.White;
            // intPubUser is a set of flags, so both groups can show. For example, pubAuth combined
            // with pubTypist shows the authors and the transcriptionists.
            if ((objMod.intPubUser & MTModule.PubUserKind.pubAuth) == MTModule.PubUserKind.pubAuth)
            {
                this.showGroup(objMod, cGROUP_AUTHORS);
            }
            if ((objMod.intPubUser & MTModule.PubUserKind.pubTypist) == MTModule.PubUserKind.pubTypist)
            {
                this.showGroup(objMod, cGROUP_TRANSCRIPTS);
            }
        }

        public override void SetControlsSize()
        {
            // The constructor's splitter restore is repeated once. The flag is set even when
            // setting the splitters throws, so there is no further retry.
            if (!_blnControlsInit)
            {
                MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
                try
                {
                    splitContainer1.SplitterDistance = winConfig.intSoftTreeWidth;
                    splitContainer2.SplitterDistance = winConfig.intSoftPackHeight;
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
            return repository.clsMTSoftwareManager;
        }

        protected override MTPackageUpdateThread GetPackageUpdateThread(MTRepositoryManager repository)
        {
            return getSoftwareUpdateThread(repository);
        }

        public override void dispose()
        {
            base.dispose();
            // The wizard is ended here only when IdleWizard reports true.
            if (_clsCustomControl != null && _clsCustomControl.IdleWizard)
            {
                _clsCustomControl.EndWizard();
                _clsCustomControl = null;
            }
            foreach (var repo in MTRepositoryManagers.GetAllRepositoryManager())
            {
                // The predicate takes every package. Each module that is downloading gets a cancel
                // request; an ArgumentException from it is ignored, and the module is still reset
                // to not downloaded with its timer stopped.
                foreach (MTPackage objPack in repo.clsMTSoftwareManager.getPackageList(pkg => true))
                {
                    foreach (var kvp in objPack.getModuleList(MTPackage.dlgSelectOpt_DownloadNow))
                    {
                        try
                        {
                            getSoftwareUpdateThread(repo).cancelDownload(objPack, kvp.Value);
                        }
                        catch (ArgumentException)
                        {
                        }
                        kvp.Value.intState = (int)MTModule.State.stateNonDownload;
                        this.stopTimer(kvp.Value);
                    }
                }
                // Unregistering also disposes the repository's update thread and drops it from
                // _hstUpdateThreads.
                this.UnregisterEventInRepository(repo);
            }
            // The splitter positions are saved for the constructor and SetControlsSize to restore
            // next time.
            MTWindowConfiguration winConfig = MTConfiguration.getInstance().clsWindow;
            winConfig.intSoftTreeWidth = splitContainer1.SplitterDistance;
            winConfig.intSoftPackHeight = splitContainer2.SplitterDistance;
        }

        /// <summary>
        /// リポジトリのソフトウェア更新スレッド(初めて求められた時に作ります)
        /// </summary>
        private MTPackageUpdateThread getSoftwareUpdateThread(MTRepositoryManager clsRepo)
        {
            // One thread is kept per repository and created on the first request. After
            // UnregisterEventInRepository removes the entry, the next request builds a fresh
            // thread.
            MTPackageUpdateThread thread;
            if (!_hstUpdateThreads.TryGetValue(clsRepo, out thread))
            {
                thread = new MTPackageUpdateThread(clsRepo.clsMTSoftwareManager);
                _hstUpdateThreads.Add(clsRepo, thread);
            }
            return thread;
        }

        public override bool RegisterEventInRepository(MTRepositoryManager clsRepo)
        {
            // Every call below returns the same thread from the dictionary. It joins the update
            // manager, and its four auto-download events feed the handlers in the events region.
            MTUpdateManager.getInstance().addUpdateThread(getSoftwareUpdateThread(clsRepo));
            getSoftwareUpdateThread(clsRepo).evtErrorAutoDownload += evtDownloadError;
            getSoftwareUpdateThread(clsRepo).evtEndAutoDownload += evtEndAutoDownload;
            getSoftwareUpdateThread(clsRepo).evtStartAutoDownload += evtStartAutoDownload;
            getSoftwareUpdateThread(clsRepo).evtCanceledAutoDownload += evtCanceledAutoDownload;
            // A profile change in any user manager of the repository refreshes the publish view.
            foreach (var userMgr in clsRepo.clsUserManagers.hstManagerCls.Values)
            {
                userMgr.evtChangeProfile += userMgr_evtChangeProfile;
            }
            // Software manager changes refresh the whole form, while appended data rebuilds only
            // the tree.
            clsRepo.clsMTSoftwareManager.evtChangeData += refreshForm;
            clsRepo.clsMTSoftwareManager.evtAppendData += refreshTreeView;
            return true;
        }

        public override bool UnregisterEventInRepository(MTRepositoryManager clsRepo)
        {
            // Handlers are removed in the reverse of registration, and auto-update is stopped
            // before the thread is disposed.
            clsRepo.clsMTSoftwareManager.evtChangeData -= refreshForm;
            clsRepo.clsMTSoftwareManager.evtAppendData -= refreshTreeView;
            getSoftwareUpdateThread(clsRepo).evtErrorAutoDownload -= evtDownloadError;
            getSoftwareUpdateThread(clsRepo).evtEndAutoDownload -= evtEndAutoDownload;
            getSoftwareUpdateThread(clsRepo).evtStartAutoDownload -= evtStartAutoDownload;
            getSoftwareUpdateThread(clsRepo).evtCanceledAutoDownload -= evtCanceledAutoDownload;
            getSoftwareUpdateThread(clsRepo).stopAutoUpdate();
            // When the removed repository is current, the form drops it. renewTaskActionElem then
            // disables Add and Refresh.
            if (this.clsRepository == clsRepo)
            {
                clsRepository = null;
                clsPackageManager = null;
                clsAutoUpdateThread = null;
            }
            MTConfiguration.getInstance().clsOption.evtChangeDownloadSetting -=
                getSoftwareUpdateThread(clsRepo).evthndlModuleAutoDownloadSetting_Change;
            // These lookups must come before Remove, since a lookup afterwards would create and
            // keep a new thread.
            MTUpdateManager.getInstance().RemoveUpdateThread(getSoftwareUpdateThread(clsRepo).strThreadName);
            getSoftwareUpdateThread(clsRepo).Dispose();
            _hstUpdateThreads.Remove(clsRepo);
            foreach (var userMgr in clsRepo.clsUserManagers.hstManagerCls.Values)
            {
                userMgr.evtChangeProfile -= userMgr_evtChangeProfile;
            }
            return true;
        }
        #endregion

        #region 初期化
        private void initializeActionElems()
        {
            // The separators are keyed "0" and "1" by the counter, so their keys cannot clash with
            // the menu names.
            int intCounter = 0;
            hstActionList.Clear();
            addAction(_MenuRefresh, this.cmdRefresh, Properties.Resources.Refresh, true);
            addAction(_MenuDownload, this.cmdDownload, Properties.Resources.Download, true);
            // Download Cancel starts hidden; renewTaskActionElem shows it only while a download
            // runs.
            addAction(_MenuDownloadCancel, this.cmdCancel, Properties.Resources.DownloadCancel, false);
            _hstActionList.Add((intCounter++).ToString(), MTTaskActionElem.Separator);
            addAction(_MenuAdd, this.cmdAdd, Properties.Resources.PackageAdd, true);
            addAction(_MenuRemove, this.cmdRemove, Properties.Resources.PackageRemove, true);
            _hstActionList.Add((intCounter++).ToString(), MTTaskActionElem.Separator);
            addAction(_MenuInfo, this.cmdProperty, Properties.Resources.Infomation, true);
            // The Custom action gets a blank 22×22 image as its icon.
            addAction(_MenuCustom, this.cmdCustom, new Bitmap(22, 22), true);
        }

        private void addAction(string strName, MTTaskActionElem.dlgActionDelg action, Image icon, bool blnVisible)
        {
            MTTaskActionElem actionElem = new MTTaskActionElem();
            actionElem.strActionName = strName;
            actionElem.dlgAction = action;
            actionElem.objIcon = icon;
            actionElem.blnVisible = blnVisible;
            _hstActionList.Add(actionElem.strActionName, actionElem);
        }

        private void textSet()
        {
            initGlossary();
            api olyApi = new OlyDataEscCodeCnv();
            // If the glossary fails to load, every text and menu key keeps its previous value.
            if (GlossaryResult.GLOSSARY_ERROR == olyApi.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, _strSysLanguage))
            {
                return;
            }
            _PackageRoot = olyApi.GetDataString(1064);
            lblModuleListTitle.Text = olyApi.GetDataString(1069);
            _ColmnName = olyApi.GetDataString(1070);
            _ColmnVersion = olyApi.GetDataString(1071);
            _MenuRefresh = olyApi.GetDataString(1025);
            _MenuDownload = olyApi.GetDataString(1026);
            _MenuAdd = olyApi.GetDataString(1023);
            _MenuRemove = olyApi.GetDataString(1024);
            _MenuCustom = olyApi.GetDataString(1027);
            lblPublishTreeTitle.Text = olyApi.GetDataString(1077);
            chkAutoDownload.Text = olyApi.GetDataString(1078);
            _StatusBarFormat = olyApi.GetDataString(1081);
            _OpenFileDlgTitle = olyApi.GetDataString(1176);
            _strNullError = olyApi.GetDataString(1177);
            _strVersionError = olyApi.GetDataString(1178);
            _strFileAccessError = olyApi.GetDataString(1179);
            _strFileAppendError = olyApi.GetDataString(1194);
            _strTaskName = olyApi.GetDataString(1038);
            _strTaskMenuString = olyApi.GetDataString(1015);
            _strFileSecurityError = olyApi.GetDataString(1196);
            _MenuInfo = olyApi.GetDataString(1202);
            _MenuDownloadCancel = olyApi.GetDataString(1234);
            _CommThreadErrorDownload = olyApi.GetDataString(1230);
            _CommThreadErrorRefresh = olyApi.GetDataString(1231);
            _CommThreadErrorGetUpDateInfo = olyApi.GetDataString(1232);
            _strConnectError = olyApi.GetDataString(1319);
            _strAddedPackageMsg = olyApi.GetDataString(1329);
            _strDownloadCancelingMsg = olyApi.GetDataString(1336);
            _AuthorsName = olyApi.GetDataString(1040);
            _TranscriptionistsName = olyApi.GetDataString(1041);
            _strNotCheckGroup = olyApi.GetDataString(1340);
            _strMsgRemove = olyApi.GetDataString(1341);
            _strDialogTitle = olyApi.GetDataString(1000);
            _strDisableUserMsg = olyApi.GetDataString(1364);
            _strDisableGroupMsg = olyApi.GetDataString(1365);
            rGLS_DLG_ERR_INVALID_MSI_FILE = olyApi.GetDataString(1153);
            rGLS_DLG_ERR_NO_REPO_FOR_MSI = olyApi.GetDataString(1154);
            rGLS_DLG_ERR_CUSTOM_NOT_SUPPORTED = olyApi.GetDataString(1317);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// カスタム設定: 選択中のパッケージでセットアップウィザードを開きます
        /// </summary>
        private void cmdCustom()
        {
            MTModule objMod;
            MTPackage package = getSelectList(out objMod);
            if (package == null || objMod == null)
            {
                return;
            }
            // This repeats the menu's enabling test, and warns when the selection is a patch or
            // not an MSI package.
            if (!(objMod is MTMSIPackage) || package.strName == MTSoftwareManager.cPATCH_TREE_NAME)
            {
                showDialog(rGLS_DLG_ERR_CUSTOM_NOT_SUPPORTED, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // While an existing wizard reports IdleWizard, no second wizard is started.
            if (_clsCustomControl != null && _clsCustomControl.IdleWizard)
            {
                return;
            }
            // The wizard gets the current repository, the package, the module, the repository path
            // and the language before StartWizard.
            _clsCustomControl = new MTCustomControl(clsRepository);
            _clsCustomControl.Package = package;
            _clsCustomControl.Module = objMod;
            _clsCustomControl.RepositoryPath = clsRepository.strRepositoryPath;
            _clsCustomControl.Language = _strSysLanguage;
            _clsCustomControl.StartWizard();
        }

        /// <summary>
        /// A true result tells cmdAdd to stop. addPossible and every other unlisted reason fall to
        /// the default case and return false.
        /// </summary>
        private bool AddCheckErrorShow(string strFileName, MTPackageManager.CheckAddRetrun result)
        {
            string errMessage;
            switch (result)
            {
                case MTPackageManager.CheckAddRetrun.addNonPackage:
                case MTPackageManager.CheckAddRetrun.addNotSupport:
                    errMessage = _strFileAccessError + Environment.NewLine + strFileName;
                    showDialog(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                case MTPackageManager.CheckAddRetrun.addInvalid:
                    errMessage = _strFileSecurityError + Environment.NewLine + strFileName;
                    showDialog(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                case MTPackageManager.CheckAddRetrun.addUnmanaged:
                    errMessage = rGLS_DLG_ERR_INVALID_MSI_FILE + Environment.NewLine + strFileName;
                    showDialog(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                case MTPackageManager.CheckAddRetrun.addNeedNewRepository:
                case MTPackageManager.CheckAddRetrun.addNeedOldRepository:
                    errMessage = rGLS_DLG_ERR_NO_REPO_FOR_MSI + Environment.NewLine + strFileName;
                    showDialog(errMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                // For a duplicate, the user is asked: No returns true and stops, while Yes returns
                // false and the add goes on.
                case MTPackageManager.CheckAddRetrun.addDuplex:
                    errMessage = _strFileAppendError + Environment.NewLine + strFileName;
                    return showDialog(errMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No;
                default:
                    return false;
            }
        }
        #endregion

        #region イベント
        private void runOnForm(MethodInvoker a)
        {
            // The action runs directly when there is no window handle yet or the caller is already
            // on the UI thread. Otherwise Invoke runs it there and blocks the calling thread until
            // it finishes.
            if (!this.IsHandleCreated || !this.InvokeRequired)
            {
                a();
            }
            else
            {
                this.Invoke(a);
            }
        }

        private void evtStartAutoDownload(object sender, EventArgs e)
        {
            runOnForm(delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;
                obj.Module.intState = (int)MTModule.State.stateDownloadNow;
                // The first download of a batch (an empty list) clears the completion flag, starts
                // the status animation and clears the cancelled list. A second download that
                // starts alongside is only appended.
                if (_aryDownloadModule.Count == 0)
                {
                    _blnDownloadComp = false;
                    OnEventStartAnime(MTMainForm.StatusAnime.aniStart);
                    _aryCanceledModule.Clear();
                }
                _aryDownloadModule.Add(obj.Module);
            });
        }

        private void evtEndAutoDownload(object sender, EventArgs e)
        {
            runOnForm(delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;
                // Only modules still tracked as downloading are marked done and queued as choices.
                // A balloon is requested only for auto-update starts, and finishDownload runs in
                // every case.
                if (_aryDownloadModule.Remove(obj.Module))
                {
                    obj.Module.intState = (int)MTModule.State.stateDownloadSuccessNonChoice;
                    _blnDownloadComp = true;
                    _aryChoiceModule.Add(obj.Module);
                    if (obj.StartType == MTDownloadEventArgs.DownloadStartType.AutoUpdate)
                    {
                        _blnBalloon = true;
                    }
                }
                finishDownload();
            });
        }

        private void evtCanceledAutoDownload(object sender, EventArgs e)
        {
            runOnForm(delegate
            {
                MTDownloadEventArgs obj = (MTDownloadEventArgs)e;
                // Only modules found in _aryCancelModule are processed; for any other module, the
                // event changes nothing.
                if (_aryCancelModule.Remove(obj.Module))
                {
                    _aryDownloadModule.Remove(obj.Module);
                    _aryCanceledModule.Add(obj.Module);
                    obj.Module.intState = (int)MTModule.State.stateNonDownload;
                    finishDownload();
                }
            });
        }

        private void evtDownloadError(object sender, ErrorEventArgs e)
        {
            runOnForm(delegate
            {
                // Every error is logged. The module is marked failed only if it was still tracked,
                // and a dialog appears only for manual downloads.
                MTUpdaterDownloadException updException = e.GetException() as MTUpdaterDownloadException;
                MTConfiguration.outErrorLog(e.GetException());
                if (updException != null && updException.Downloader != null)
                {
                    if (_aryDownloadModule.Remove(updException.Downloader.Module))
                    {
                        updException.Downloader.Module.intState = (int)MTModule.State.stateDownloadFailure;
                    }
                    if (updException.Downloader.StartType == MTModuleDownloadThread.DownloadStartType.ManualStart)
                    {
                        showDialog(_CommThreadErrorDownload, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finishDownload();
            });
        }

        private void userMgr_evtChangeProfile(MTUserManager sender, User.MTProfileClass n)
        {
            // Profile events are marshalled to the UI thread before the publish view is rebuilt.
            runOnForm(delegate
            {
                this.refreshPublishView();
            });
        }
        #endregion
    }
}
