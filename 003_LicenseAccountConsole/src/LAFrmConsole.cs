using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace LicenseAccountConsole
{
    public partial class LAFrmConsole : Form
    {
        #region 定義
        // ヘルプのコンテキストIDの定義
        private const int cHELP_CONTEXT_ID_LIC = 501010;
        private const int cHELP_CONTEXT_ID_ACC = 501020;

        /// <summary>
        /// Upper bound of history slots; see TreeViewArrayControl for the shift at this limit.
        /// </summary>
        private const int cTREESELECTMAX = 21;
        /// <summary>
        /// Also used as the required license key length after hyphens are removed, through
        /// intMaxSelectCntLenge.
        /// </summary>
        private const int cMAXSELECTCNTLENGE = 20;
        /// <summary>
        /// Position of the D or T module letter in a license key.
        /// </summary>
        private const int cINDEXOFPOSITION = 1;
        /// <summary>
        /// Position of "6" in a license key that marks an R6 key.
        /// </summary>
        private const int cINDEXOFVERSION = 2;

        //コントロールメニュー無効化用API
        private const uint SC_CLOSE = 0xF060;   // 閉じるの値
        private const uint MF_ENABLED = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        private const uint MF_DISABLED = 0x00000002;

        [DllImport("USER32.DLL")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, uint bRevert);
        [DllImport("user32.dll")]
        private static extern bool DrawMenuBar(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags);
        [DllImport("User32.dll")]
        private static extern uint EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        #endregion

        #region 内部定義
        /// <summary>
        /// Values are ListView subitem positions and must follow the column order set in the
        /// designer.
        /// </summary>
        private enum enumListLicenseSubItemIndex
        {
            licensekey = 0,
            license,
            moduleName,
            regTime,
        }

        private enum enumListAccountSubItemIndex
        {
            accountName = 0,
            pcName,
            status,
            accessTime,
            moduleName
        }

        /// <summary>
        /// Image positions in imageList16 and imageList32, in the designer's order.
        /// </summary>
        private enum enumListViewImageIndex
        {
            license = 0,
            dmAccount,
            tmAccount
        }

        /// <summary>
        /// Image positions in imageListTreeView, in the designer's order.
        /// </summary>
        private enum enumTreeViewImageIndex
        {
            computer = 0,
            license,
            account,
            ProR5,
            ODMS_R6
        }

        private enum enumSelectCnt
        {
            first = 1,
        }

        private enum enumFormflg
        {
            license = 0,
            account
        }

        private enum enumTreeviewIndex
        {
            license = 0,
            account
        }

        public enum enumVersionflg
        {
            R6 = 0,
            R5
        }

        private enum enumTreeViewSelectnodeLevel
        {
            Parent = 0,
            child,
            element
        }

        /// <summary>
        /// Positions of the child elements of acc in the service's response.
        /// </summary>
        private enum enumChileNodeIndexAccount
        {
            accountName = 0,
            pcName,
            ip,
            port,
            moduleName,
            status,
            accessTime
        }

        /// <summary>
        /// Positions of the child elements of lid in the service's response.
        /// </summary>
        private enum enumChileNodeIndexLicense
        {
            licensekey = 0,
            regtime
        }

        public int intMaxSelectCntLenge
        {
            get
            {
                return cMAXSELECTCNTLENGE;
            }
        }
        #endregion
        #region メンバ変数
        private bool _blnCreateflg;
        private bool _blnStartForm;
        private int _intFormflg;
        /// <summary>
        /// 0 selects the R6 node, matching IsR6Selected.
        /// </summary>
        private int _intVersionflg = 0;
        private int _intSplit;
        ArrayList _aryAccountDataR5 = new ArrayList();
        ArrayList _aryAccountDataR6 = new ArrayList();
        ArrayList _aryLicenseKeyDataR5 = new ArrayList();
        ArrayList _aryLicenseKeyDataR6 = new ArrayList();
        string _strTargetConnect = "01";    //Extendedのサーバとの接続が確立した場合”01”
        string _strTargetDisconnect = "10";    //Extendedのサーバとの通信が切断した場合”10”
        string _strTargetUnknown = "00";    //サーバの接続状態を取得できなかった場合”00”
        int _intPort;
        int _intSelectcnt;
        int _intMaxSelectcnt;
        /// <summary>
        /// Index 0 unused; slots 1 to 21 hold the selection history.
        /// </summary>
        TreeNode[] _treeSelect = new TreeNode[cTREESELECTMAX + 1];
        StringBuilder _stbReceiveData;
        bool _blnShowHideSwitchflg = true;
        bool _blnNodeSelectflg;
        DateTime _dtInstallDate = new DateTime();
        private LAFrmMain clsParent;
        private bool[] blnaryListViewSortStatus;
        #endregion

        #region 定数定義
        const string _strGetAccXpath = "/dss_service/data/acc";
        const string _strGetLidXpath = "/dss_service/data/lid";
        const string _strGetResponseXpath = "/dss_service/response";
        const string _strGetDataXpath = "/dss_service/data";
        const string _strResultXpath = "/dss_service/result";
        /// <summary>
        /// Text of an acc element after DelAccountList empties it.
        /// </summary>
        const string _strDelacc = "<acc></acc>";
        const string _strGetAllAccount = "get_all_accounts";
        const string _strGetAllLicense = "get_all_licenses";
        const int _intErr = -1;
        /// <summary>
        /// Length of yyyyMMddTHHmmss.
        /// </summary>
        const int _intDateTimeLength = 15;
        const string _strXmlHeader = "xml";
        const string _cstrQueryAllSuccess = "QueryAll_Success";
        const string _cstrQueryAllFail = "QueryAll_Fail";
        const string _cstrQueryAllTimeOut = "QueryAll_TimeOut";
        #endregion

        #region プロパティ
        private string strInputDictationLicense { get; set; }
        private string strInputTranscriptionLicense { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// blnCflg false marks a window shown at start. That window has its Close item greyed in
        /// the system menu and is maximised on first load.
        /// </summary>
        public LAFrmConsole(LAFrmMain Parent, bool blnCflg, int intPortNum)
        {
            clsParent = Parent;
            _intPort = intPortNum;
            _blnCreateflg = blnCflg;
            _blnStartForm = blnCflg ? false : true;
            InitializeComponent();
            //Formのアイコンをライセンスマネージャのアイコンに設定
            using (Bitmap bm = LicenseAccountConsole.Properties.Resources._001_16)
            {
                // The Icon is made from the bitmap's handle before the using block disposes the
                // bitmap.
                this.Icon = System.Drawing.Icon.FromHandle(bm.GetHicon());
            }
            Initialize();
            // Set after Initialize, which reads the install date and column texts from the parent.
            MdiParent = (Form)clsParent;
            // Builds the tree before the first license refresh. Both calls contact the service
            // during construction.
            treeViewNodeSet();
            RefreshLicenseListView();
        }
        #endregion

        #region イベント処理
        private void Initialize()
        {
            colLicenseKey.Text = clsParent.clsCombase.ListLicenseKey;
            colLicense.Text = clsParent.clsCombase.ListLicense;
            colRegistrationDate.Text = clsParent.clsCombase.ListRegistrationData;
            colLicenseModuleName.Text = clsParent.clsCombase.ListModuleName;

            colAccountName.Text = clsParent.clsCombase.ListAccountName;
            colPCName.Text = clsParent.clsCombase.ListPCName;
            colStatus.Text = clsParent.clsCombase.ListState;
            colAccessDate.Text = clsParent.clsCombase.ListAccessDate;
            colAccountModuleName.Text = clsParent.clsCombase.ListModuleName;
            cmsDelAccount.Text = clsParent.clsCombase.ContextmenuDelAccount;
            int intCnt = lvwAccount.Columns.Count;
            // Every flag starts true, so the first click on any column sorts with true.
            blnaryListViewSortStatus = new bool[intCnt];
            for (int i = 0; i < intCnt; i++)
            {
                blnaryListViewSortStatus[i] = true;
            }
            _dtInstallDate = clsParent.GetInstallDate();
            this.Text = clsParent.clsCombase.FormNameLicense;
        }

        /// <summary>
        /// LAFrmConsoleロード時のイベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            if (!_blnCreateflg)
            {
                base.OnLoad(e);
                ShowIcon = true;
                // Only the first load maximises the window; _blnCreateflg then stays true.
                WindowState = FormWindowState.Maximized;
                _blnCreateflg = true;
            }
            else
            {
                base.OnLoad(e);
                this.ShowIcon = true;
            }
        }

        /// <summary>
        /// LAFrmConsoleリサイズ時のイベント
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e"></param>
        private void LAFrmConsole_Resize(object sender, EventArgs e)
        {
            // The resize made while the designer lays the form out comes before MdiParent is set:
            // asking for the handle then would make the window before it is an MDI child, and
            // Mono never shows such a window inside the parent.
            if (this._blnStartForm && this.IsHandleCreated)
            {
                // Passing 0 returns the window's own system menu, whose Close item is then greyed.
                IntPtr hMenu = GetSystemMenu(((Form)sender).Handle, 0);
                // Repeated on every resize because the window menu can be rebuilt and lose the
                // greyed state.
                EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
            }
        }

        /// <summary>
        /// 選択中のベンダID（ライセンス一覧）、ローカルパソコンを起点としたツリーの親のライセンスキー（アカウント一覧）のいずれかをクリックした際のイベント
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Any tree selection replaces the list content, so account deletion is disabled until
            // a new row is selected.
            clsParent.ActionDelAccount.Enabled = false;
            cmsDelAccount.Enabled = false;

            // Selecting the computer root (level 0) records history here. Level 1 and 2 nodes
            // record it inside TreeViewListChangeLicense or TreeViewListChangeAccount. A node thus
            // gets exactly one history entry per user click.
            if (treeView.SelectedNode.Level == (int)enumTreeViewSelectnodeLevel.Parent && !_blnNodeSelectflg)
            {
                _intSelectcnt++;
                _intMaxSelectcnt = _intSelectcnt;

                TreeViewArrayControl(clsParent.TSbtnForward);
                _treeSelect[_intSelectcnt] = treeView.SelectedNode;

                if (_blnCreateflg)
                {
                    clsParent.TSbtnBack.Enabled = true;
                }
                clsParent.TSbtnForward.Enabled = false;
            }
            // Level 2 nodes are license (index 0) or account (index 1) under a version node. The
            // parent's index picks the version: 0 is always R6, 1 is R5 when present.
            if (treeView.SelectedNode.Index == (int)enumTreeviewIndex.license
                && treeView.SelectedNode.Level == (int)enumTreeViewSelectnodeLevel.element)
            {
                _intVersionflg = treeView.SelectedNode.Parent.Index;
                TreeViewListChangeLicense();
            }
            else if (treeView.SelectedNode.Index == (int)enumTreeviewIndex.account
                && treeView.SelectedNode.Level == (int)enumTreeViewSelectnodeLevel.element)
            {
                // enumTreeviewIndex.account equals 1, the position of the account node under each
                // version node.
                _intVersionflg = treeView.SelectedNode.Parent.Index;
                TreeViewListChangeAccount();
            }
            else if (treeView.SelectedNode.Level == (int)enumTreeViewSelectnodeLevel.child)
            {
                // Selecting a version node itself shows the license list for that version.
                _intVersionflg = treeView.SelectedNode.Index;
                TreeViewListChangeLicense();
            }
        }

        /// <summary>
        /// ライセンスリストビュー切替処理
        /// </summary>
        private void TreeViewListChangeLicense()
        {
            // _blnNodeSelectflg is true while BackHistory or ForwardHistory set SelectedNode. The
            // AfterSelect this raises must not push a new history entry.
            if (!_blnNodeSelectflg)
            {
                _intSelectcnt++;
                _intMaxSelectcnt = _intSelectcnt;
                TreeViewArrayControl(clsParent.TSbtnForward);
                _treeSelect[_intSelectcnt] = treeView.SelectedNode;

                clsParent.TSbtnBack.Enabled = true;
                clsParent.TSbtnForward.Enabled = false;
            }
            lvwLicense.Visible = true;
            lvwAccount.Visible = false;
            this.Text = clsParent.clsCombase.FormNameLicense;
            _intFormflg = (int)enumFormflg.license;
            RefreshLicenseListView();
            ComponentParamChgLicense();
        }

        /// <summary>
        /// アカウントリストビュー切替処理
        /// </summary>
        private void TreeViewListChangeAccount()
        {
            if (!_blnNodeSelectflg)
            {
                _intSelectcnt++;
                _intMaxSelectcnt = _intSelectcnt;

                TreeViewArrayControl(clsParent.TSbtnForward);
                _treeSelect[_intSelectcnt] = treeView.SelectedNode;

                clsParent.TSbtnBack.Enabled = true;
                clsParent.TSbtnForward.Enabled = false;
            }
            lvwLicense.Visible = false;
            lvwAccount.Visible = true;
            this.Text = clsParent.clsCombase.FormNameAccount;
            _intFormflg = (int)enumFormflg.account;
            RefreshAccountListView();
            ComponentParamChgAccount();
        }

        /// <summary>
        /// 選択履歴の配列が上限に達した場合、配列をずらします
        /// </summary>
        /// <param name="TSbtn">"進む"のToolStripButton</param>
        private void TreeViewArrayControl(ToolStripButton TSbtn)
        {
            // Called just after the count is incremented. When it reaches 21, the oldest entry in
            // slot 1 is dropped, everything moves down one, and the count returns to 20 before the
            // caller stores the new node there.
            if (_intSelectcnt >= cTREESELECTMAX)
            {
                //配列を1つずつずらして値を設定
                for (int i = 1; i < _intSelectcnt; i++)
                {
                    // Reads slot i+1 up to slot 21, which is why the array is sized cTREESELECTMAX
                    // + 1.
                    _treeSelect[i] = _treeSelect[i + 1];
                }
                _intSelectcnt--;
                TSbtn.Enabled = false;
            }
        }
        #endregion

        #region ライセンスマネージャサービスへのアクセス
        /// <summary>
        /// 要求発行と応答解析の共通処理
        /// </summary>
        /// <param name="stbSendData">要求内容</param>
        /// <returns>要求成功可否</returns>
        public bool StartConnectToService(StringBuilder stbSendData, bool blnListRefreshflg)
        {
            // The service is reached only on localhost at the port passed to the constructor.
            string strRequestUrl = "http://localhost:" + _intPort.ToString() + "/";

            // 要求送信
            try
            {
                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(strRequestUrl);
                httpWReq.ContentType = "text/xml";
                httpWReq.Method = "POST";
                // Each request uses a fresh connection.
                httpWReq.KeepAlive = false;
                // The request stream must be closed by SendToService before GetResponse is called,
                // or the body is not completed.
                Stream writer = httpWReq.GetRequestStream();

                SendToService(stbSendData, writer);

                // Only WebException is handled. It also covers a non-success HTTP status, which
                // leaves _stbReceiveData null for later readers.
                WebResponse wRes = httpWReq.GetResponse();
                StreamReader sReader = new StreamReader(wRes.GetResponseStream(), Encoding.UTF8);

                ReceiveFromService(sReader);
                // Frees the connection; unclosed responses use up the two allowed per host and
                // the next request then waits for ever.
                wRes.Close();
                return true;

            }
            catch (WebException)
            {
                // サービスから応答無し、または切断を試行する場合
                this._stbReceiveData = null;

                // Passing false suppresses this message so the caller, as in XmlLicenseWriter, can
                // show its own.
                if (blnListRefreshflg)
                {
                    MessageBox.Show(clsParent.clsCombase.SYSERRC04,
                        clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// 送信処理
        /// </summary>
        /// <param name="stbSendData"></param>
        /// <param name="writer"></param>
        private void SendToService(StringBuilder stbSendData, Stream writer)
        {
            // バイト配列に変換
            byte[] b = Encoding.UTF8.GetBytes(stbSendData.ToString());

            // 送信
            writer.Write(b, 0, b.Length);
            writer.Close();
        }

        /// <summary>
        /// 受信処理
        /// </summary>
        /// <param name="reader"></param>
        private void ReceiveFromService(StreamReader reader)
        {
            this._stbReceiveData = new StringBuilder();

            // 受信
            string rItem = reader.ReadLine();
            // Only the first line of the reply is kept. The service must send its XML on a single
            // line, or the rest is lost and parsing fails.
            if (rItem != null)
            {
                this._stbReceiveData.Append(rItem);
            }
        }

        /// <summary>
        /// 子ウインドウアクティブ時の処理を呼び出します
        /// </summary>
        public void ConsoleActivate()
        {
            // Re-applies this window's menu and status-bar state when it becomes the active child.
            if (_intFormflg == (int)enumFormflg.license)
            {
                ComponentParamChgLicense();
            }
            else
            {
                ComponentParamChgAccount();
            }
        }

        /// <summary>
        /// 親ウィンドウアクティブ時の処理を呼び出します
        /// </summary>
        public void ParentActivate()
        {
            // The tree is rebuilt because the set of R5 keys, and so the R5 node, may have
            // changed.
            treeViewNodeSet();
            if (_intFormflg == (int)enumFormflg.license)
            {
                RefreshLicenseListView();
            }
        }

        /// <summary>
        /// リストビューを更新します
        /// </summary>
        public void RefreshList()
        {
            RefreshList(false);
        }

        /// <summary>
        /// リストビューを更新します
        /// </summary>
        /// <param name="isQueryAllAccount">タイムアウト付き（通信はquery_all_accountsとget_all_accountsを使用）で情報を取得する場合はTrue、通常通り情報を取得する場合はFalse</param>
        public void RefreshList(bool isQueryAllAccount)
        {
            if (_intFormflg == (int)enumFormflg.license)
            {
                RefreshLicenseListView();
            }
            else if (isQueryAllAccount)
            {
                // アカウント一覧リスト再読み込み
                // 2重処理の防止
                if (null != this._bgWorker && true == this._bgWorker.IsBusy)
                {
                    // Ignoring the request while a worker is busy keeps two query_all_accounts
                    // requests and progress dialogs from overlapping.
                    return;
                }

                // 進捗ダイアログを生成
                this._progressDlg = new LAProgressDialog();
                this._progressDlg.Title = clsParent.clsCombase.strSYSmessageLicenseTitle;
                this._progressDlg.Message = clsParent.clsCombase.RefreshUpdatingMessage;
                this._progressDlg.ButtonLabel = clsParent.clsCombase.RegbtntxtCansel;
                this._progressDlg.refreshCancelEvent += new LAProgressDialog.RefreshCancelEventHandler(this.progressDlg_Canceled);
                // 進捗ダイアログを表示
                this._progressDlg.Show(this);
                // Cleared at once so stale rows are not shown while the worker waits up to 30
                // seconds.
                this.lvwAccount.Items.Clear();

                // Refreshイベント用バックグランドワーカースレッドの生成とイベントハンドラ設定
                this._bgWorker = new BackgroundWorker();
                // The port is handed to the worker as its argument and read back from e.Argument
                // in bgWorker_DoWork.
                this._bgWorker.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork);
                this._bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);

                // バックグランドワーカースレッドにポート番号を別途、受渡し
                this._bgWorker.RunWorkerAsync(_intPort);
            }
            else
            {
                clsParent.ActionDelAccount.Enabled = false;
                cmsDelAccount.Enabled = false;
                RefreshAccountListView();
            }
        }

        /// <summary>
        /// ライセンス情報取得処理
        /// </summary>
        private void RefreshLicenseListView()
        {

            //ライセンス数
            int intAccnt = 0;

            lvwLicense.Items.Clear();
            StringBuilder stbSendBufferLine = new StringBuilder();
            stbSendBufferLine = CreateComGetAllLicense();
            if (StartConnectToService(stbSendBufferLine, true))
            {
                ReadXML(this._stbReceiveData);
                string strName = "";
                ArrayList LicenseKeyData;
                if (IsR6Selected())
                {
                    LicenseKeyData = _aryLicenseKeyDataR6;
                }
                else
                {
                    LicenseKeyData = _aryLicenseKeyDataR5;
                }
                // R5 keys are always listed. R6 keys are listed only in LicensedMode; otherwise
                // two placeholder rows, one per module, show the trial text and the install date.
                if (!IsR6Selected() || clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.LicensedMode)
                {
                    foreach (LicenseData LicenseData in LicenseKeyData)
                    {
                        // The module letter sits at index 1 of the key: "D" for dictation, "T" for
                        // transcription.
                        if (LicenseData.LicenseKeyData.IndexOf("D") == cINDEXOFPOSITION)
                        {
                            strName = clsParent.clsCombase.ModuleNameDictation;
                        }
                        if (LicenseData.LicenseKeyData.IndexOf("T") == cINDEXOFPOSITION)
                        {
                            strName = clsParent.clsCombase.ModuleNameTranscription;
                        }
                        try
                        {
                            // Base 16 matches the four hex digits cut from the key in
                            // SearchLicenseData, so "0014" becomes 20.
                            intAccnt = Convert.ToInt32(LicenseData.LicenseCountData, 16);
                        }
                        catch (FormatException)
                        {
                            MessageBox.Show(clsParent.clsCombase.SYSERRL04,
                                clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        String[] InputLicense = {LicenseData.LicenseKeyData, intAccnt.ToString(),
                                                 strName, LicenseData.RegDateData.ToString()};
                        lvwLicense.Items.Add(new ListViewItem(InputLicense, (int)enumListViewImageIndex.license));
                    }
                }
                else
                {
                    string strMlcense;
                    if (clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.FreeTrialMode)
                    {
                        // "N/L" is the count text shown in free trial mode.
                        strMlcense = "N/L";
                    }
                    else
                    {
                        strMlcense = clsParent.clsCombase.DispExpired;
                    }
                    String[] InputLicenseD = { clsParent.clsCombase.DispFreeTrial, strMlcense,
                                                    clsParent.clsCombase.ModuleNameDictation, _dtInstallDate.ToString()};
                    lvwLicense.Items.Add(new ListViewItem(InputLicenseD, (int)enumListViewImageIndex.license));
                    String[] InputLicenseT = { clsParent.clsCombase.DispFreeTrial, strMlcense,
                                                    clsParent.clsCombase.ModuleNameTranscription, _dtInstallDate.ToString()};
                    lvwLicense.Items.Add(new ListViewItem(InputLicenseT, (int)enumListViewImageIndex.license));
                }
                if (clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.TrialPeriodOver
                    || clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.InvalidLicense)
                {
                    lvwLicense.ForeColor = System.Drawing.Color.Gray;
                }
                else
                {
                    lvwLicense.ForeColor = System.Drawing.Color.Black;
                }
            }
            ComponentParamChgLicense();
        }

        /// <summary>
        /// コンポーネント表示制御メソッド（ライセンス一覧用）
        /// </summary>
        private void ComponentParamChgLicense()
        {
            clsParent.ViewAllUsers.Enabled = false;
            clsParent.ViewOnlineUsers.Enabled = false;
            clsParent.ViewOfflineUsers.Enabled = false;
            clsParent.TSbtnExportList.Enabled = false;
            clsParent.FileExport.Enabled = false;
            int Itemcnt = lvwLicense.Items.Count;
            int SumData = 0;
            int intAccnt = 0;
            int intDM = 0;
            int intTM = 0;

            // Modes not listed leave the status bar unchanged.
            switch (clsParent.CheckOperatingMode())
            {
                case LAFrmMain.enumOperatingMode.LicensedMode:
                    #region licensed mode
                    for (int i = 0; i < Itemcnt; i++)
                    {
                        // Column 1 is numeric only in LicensedMode. The trial placeholders hold
                        // text, which is why parsing is limited to this branch.
                        if (lvwLicense.Items[i].SubItems[(int)enumListLicenseSubItemIndex.license].Text != null)
                        {
                            intAccnt = int.Parse(lvwLicense.Items[i].SubItems[(int)enumListLicenseSubItemIndex.license].Text);
                            SumData += intAccnt;
                            if (lvwLicense.Items[i].SubItems[(int)enumListLicenseSubItemIndex.licensekey].Text.IndexOf("D") == cINDEXOFPOSITION)
                            {
                                intDM += intAccnt;
                            }
                            else if (lvwLicense.Items[i].SubItems[(int)enumListLicenseSubItemIndex.licensekey].Text.IndexOf("T") == cINDEXOFPOSITION)
                            {
                                intTM += intAccnt;
                            }
                        }
                    }
                    clsParent.Statuslbl.Text = clsParent.clsCombase.StatebarLicenseSum + SumData + " { "
                            + clsParent.clsCombase.ModuleNameDictation + " : " + intDM + " / "
                            + clsParent.clsCombase.ModuleNameTranscription + " : " + intTM + " }";
                    clsParent.Statuslbl.ForeColor = System.Drawing.Color.Black;
                    #endregion
                    break;
                case LAFrmMain.enumOperatingMode.FreeTrialMode:
                    #region free trial mode
                    clsParent.Statuslbl.Text = string.Format(clsParent.clsCombase.DispStatusTrial
                            , clsParent.GetTrialRestDate());
                    clsParent.Statuslbl.ForeColor = System.Drawing.Color.Black;
                    #endregion
                    break;
                case LAFrmMain.enumOperatingMode.TrialPeriodOver:
                case LAFrmMain.enumOperatingMode.InvalidLicense:
                    #region trial over mode
                    clsParent.Statuslbl.Text = clsParent.clsCombase.DispStatusTrialOver;
                    clsParent.Statuslbl.ForeColor = System.Drawing.Color.Red;
                    break;
                #endregion
                default:
                    break;
            }
        }

        /// <summary>
        /// アカウント情報取得処理
        /// </summary>
        private void RefreshAccountListView()
        {
            lvwAccount.Items.Clear();
            StringBuilder stbSendBufferLine = new StringBuilder();
            stbSendBufferLine = CreateComGetAllAccount();
            if (StartConnectToService(stbSendBufferLine, true))
            {
                //get_all_accounts要求発行
                int intCnt = ReadXML(this._stbReceiveData);
                if (intCnt > 0)
                {
                    AddAccountListViewItem(intCnt);
                }
            }
            ComponentParamChgAccount();
        }

        /// <summary>
        /// XMLの解析結果に基づいてアカウントを一覧に追加します
        /// </summary>
        /// <param name="intCnt">一覧に追加するデータの件数</param>
        private void AddAccountListViewItem(int intCnt)
        {
            string[] InputAccount;
            bool blnErrorflg = false;

            ArrayList AccountData;
            if (IsR6Selected())
            {
                AccountData = _aryAccountDataR6;
            }
            else
            {
                AccountData = _aryAccountDataR5;
            }
            foreach (AccountData AccountDataChild in AccountData)
            {
                InputAccount = new string[]{
                                        AccountDataChild.AccountNameData,
                                        AccountDataChild.PCnameData + " (" + AccountDataChild.IpData + ")",
                                        AccountDataChild.StatusData,
                                        AccountDataChild.AccessDateData.ToString(),
                                        AccountDataChild.ModuleNameData};
                // Rows are skipped according to the parent's current filter. The status bar counts
                // in ComponentParamChgAccount still include every account of the version.
                switch (clsParent.OutAccountType)
                {
                    case LAFrmMain.enumOutListStatus.OnlineUsers:
                        if (AccountDataChild.StatusData != clsParent.clsCombase.DispConnect)
                        {
                            continue;
                        }
                        break;
                    case LAFrmMain.enumOutListStatus.OfflineUsers:
                        if (AccountDataChild.StatusData != clsParent.clsCombase.DispDisconnect)
                        {
                            continue;
                        }
                        break;
                    case LAFrmMain.enumOutListStatus.AllUsers:
                        break;
                }
                // Accounts whose module matches neither display name are not listed. They are
                // reported once after the loop.
                if (AccountDataChild.ModuleNameData.CompareTo(clsParent.clsCombase.ModuleNameDictation) == 0)
                {
                    this.lvwAccount.Items.Add(new ListViewItem(InputAccount, (int)enumListViewImageIndex.dmAccount));
                }
                else if (AccountDataChild.ModuleNameData.CompareTo(clsParent.clsCombase.ModuleNameTranscription) == 0)
                {
                    this.lvwAccount.Items.Add(new ListViewItem(InputAccount, (int)enumListViewImageIndex.tmAccount));
                }
                else
                {
                    blnErrorflg = true;
                }
            }

            if (blnErrorflg)
            {
                MessageBox.Show(clsParent.clsCombase.strSYSERRC09,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// コンポーネント表示制御メソッド（アカウント一覧用）
        /// </summary>
        private void ComponentParamChgAccount()
        {
            int intUsers = 0;
            int intDMcon = 0;
            int intDMdis = 0;
            int intTMcon = 0;
            int intTMdis = 0;

            clsParent.ViewAllUsers.Enabled = true;
            clsParent.ViewOnlineUsers.Enabled = true;
            clsParent.ViewOfflineUsers.Enabled = true;
            clsParent.TSbtnExportList.Enabled = true;
            clsParent.FileExport.Enabled = true;

            ArrayList AccountData;
            if (IsR6Selected())
            {
                AccountData = _aryAccountDataR6;
            }
            else
            {
                AccountData = _aryAccountDataR5;
            }
            foreach (AccountData AccountDataChild in AccountData)
            {
                string strModule = AccountDataChild.ModuleNameData;
                string strStatus = AccountDataChild.StatusData;
                if (strModule == clsParent.clsCombase.ModuleNameDictation)
                {
                    if(strStatus == clsParent.clsCombase.DispConnect) 
                    {
                        intDMcon++;
                    }
                    else if(strStatus == clsParent.clsCombase.DispDisconnect)
                    {
                        intDMdis++;
                    }
                }
                else if (strModule == clsParent.clsCombase.ModuleNameTranscription)
                {
                    if (strStatus == clsParent.clsCombase.DispConnect)
                    {
                        intTMcon++;
                    }
                    else if (strStatus == clsParent.clsCombase.DispDisconnect)
                    {
                        intTMdis++;
                    }
                }
                // Accounts with unknown status or module still count toward the total, so the
                // total can exceed the sum of the four counts.
                intUsers++;
            }
            clsParent.Statuslbl.Text = clsParent.clsCombase.StatebarAccountSum + intUsers
                + "   { " + clsParent.clsCombase.ModuleNameDictation + " : "
                + clsParent.clsCombase.DispConnect + ":" + intDMcon + " " + clsParent.clsCombase.DispDisconnect + ":" + intDMdis
                + " / " + clsParent.clsCombase.ModuleNameTranscription + " : "
                + clsParent.clsCombase.DispConnect + ":" + intTMcon + " " + clsParent.clsCombase.DispDisconnect + ":" + intTMdis
                + " }";
            clsParent.Statuslbl.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// アカウント情報選択状態に伴うメニュー制御
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void lvwAccount_Click(object sender, EventArgs e)
        {
            // Only enabled while this console is the active MDI child, so the parent's delete
            // action always refers to this window's list.
            if (clsParent.ActiveMdiChild == this)
            {
                clsParent.ActionDelAccount.Enabled = true;
                this.cmsDelAccount.Enabled = true;
            }
        }

        /// <summary>
        /// アカウント情報リストビューのアイテムが選択されていない場合、アカウントの削除の選択を無効に
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void AccountListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (!e.IsSelected)
            {
                clsParent.ActionDelAccount.Enabled = false;
                this.cmsDelAccount.Enabled = false;
            }
        }

        /// <summary>
        /// アカウント情報リストビューが非活性のとき、アカウントの削除の選択を無効に
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void AccountListViewItemNoSelect(object sender, EventArgs e)
        {
            clsParent.ActionDelAccount.Enabled = false;
            this.cmsDelAccount.Enabled = false;
        }

        /// <summary>
        /// アカウントの削除の選択
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void cmsDelAccount_Click(object sender, EventArgs e)
        {
            this.clsParent.ActionDelAccount_Click(sender, e);
        }

        /// <summary>
        /// アカウント情報リストビューがアクティブになったとき、アカウントの削除の選択を有効に
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void lvwAccount_Enter(object sender, EventArgs e)
        {
            // Entering the list re-enables deletion only if a row is still selected.
            if (this.lvwAccount.SelectedItems.Count > 0)
            {
                clsParent.ActionDelAccount.Enabled = true;
                this.cmsDelAccount.Enabled = true;
            }
        }

        /// <summary>
        /// アイテムの選択が変更されたとき、アカウントの削除の選択を有効に
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void lvwAccount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvwAccount.SelectedItems.Count > 0)
            {
                clsParent.ActionDelAccount.Enabled = true;
                this.cmsDelAccount.Enabled = true;
            }
        }

        /// <summary>
        /// アカウント情報リストビューの列クリック時に並べ替えを行います
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void lvwAccount_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Both lists index one shared array of five flags, sized by the account columns.
            // License columns 0 to 3 share their direction with the matching account columns.
            bool blnSortStatus = blnaryListViewSortStatus[e.Column];
            lvwAccount.ListViewItemSorter = new LALvItemComparerClass(e.Column, blnSortStatus);
            // Flipped after use, so each click on the same column reverses the order.
            blnaryListViewSortStatus[e.Column] = !blnSortStatus;
        }

        /// <summary>
        /// ライセンス情報リストビューの列クリック時に並べ替えを行います
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void lvwLicense_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            bool blnSortStatus = blnaryListViewSortStatus[e.Column];
            lvwLicense.ListViewItemSorter = new LALvItemComparerClass(e.Column, blnSortStatus);
            blnaryListViewSortStatus[e.Column] = !blnSortStatus;
        }
        #endregion

        #region LicenseAccountConsoleクラスに提供するメソッド群
        /// <summary>
        /// ツリーのノードを設定する処理です
        /// </summary>
        private void treeViewNodeSet()
        {
            treeView.ImageList = imageListTreeView;
            treeView.Nodes.Clear();
            TreeNode treeNodeLicenseR5 = new TreeNode(clsParent.clsCombase.treeLicenseKey);
            TreeNode treeNodeLicenseR6 = new TreeNode(clsParent.clsCombase.treeLicenseKey);
            treeNodeLicenseR5.ImageIndex = (int)enumTreeViewImageIndex.license;
            treeNodeLicenseR6.ImageIndex = (int)enumTreeViewImageIndex.license;
            treeNodeLicenseR5.SelectedImageIndex = (int)enumTreeViewImageIndex.license;
            treeNodeLicenseR6.SelectedImageIndex = (int)enumTreeViewImageIndex.license;

            TreeNode treeNodeAccountR5 = new TreeNode(clsParent.clsCombase.treeAccount);
            TreeNode treeNodeAccountR6 = new TreeNode(clsParent.clsCombase.treeAccount);
            treeNodeAccountR5.ImageIndex = (int)enumTreeViewImageIndex.account;
            treeNodeAccountR6.ImageIndex = (int)enumTreeViewImageIndex.account;
            treeNodeAccountR5.SelectedImageIndex = (int)enumTreeViewImageIndex.account;
            treeNodeAccountR6.SelectedImageIndex = (int)enumTreeViewImageIndex.account;

            TreeNode[] treeNodeR5 = { treeNodeLicenseR5, treeNodeAccountR5 };
            TreeNode[] treeNodeR6 = { treeNodeLicenseR6, treeNodeAccountR6 };

            // Both child arrays hold the same license and account pair, so which array goes under
            // which version node makes no difference.
            TreeNode treeNodeR5Version = new TreeNode("DSS Player Pro R5", treeNodeR5);
            treeNodeR5Version.ImageIndex = (int)enumTreeViewImageIndex.ProR5;
            treeNodeR5Version.SelectedImageIndex = (int)enumTreeViewImageIndex.ProR5;

            TreeNode treeNodeR6Version = new TreeNode("ODMS R6 DM/TM", treeNodeR6);
            treeNodeR6Version.ImageIndex = (int)enumTreeViewImageIndex.ODMS_R6;
            treeNodeR6Version.SelectedImageIndex = (int)enumTreeViewImageIndex.ODMS_R6;

            // リスト表示するノードを調整する
            ArrayList arrynodelist = new ArrayList();
            // ODMS R6 DM/TMはいかなるときも表示する
            arrynodelist.Add(treeNodeR6Version);
            // ライセンスマネージャの状態が「MG9」でないときは、ライセンスキー、R5のPro本体を表示する
            if (clsParent.CheckOperatingMode() != LAFrmMain.enumOperatingMode.TrialPeriodOver
                && clsParent.CheckOperatingMode() != LAFrmMain.enumOperatingMode.InvalidLicense)
            {
                // R5のライセンスキーの存在だけを確認する
                StringBuilder stbSendBufferLine = new StringBuilder();
                // Besides deciding whether the R5 node is shown, this call refills both license
                // key lists as a side effect of ReadXML.
                stbSendBufferLine = CreateComGetAllLicense();
                if (StartConnectToService(stbSendBufferLine, true))
                {
                    ReadXML(this._stbReceiveData);
                    // The R5 node is added only when the service returns at least one R5 key. It
                    // is also skipped in TrialPeriodOver and InvalidLicense modes, where no
                    // request is sent.
                    if (_aryLicenseKeyDataR5.Count > 0)
                    {
                        arrynodelist.Add(treeNodeR5Version);
                    }
                }
            }
            // 必ず1つはライセンスマネージャのツリーを登録する
            TreeNode LMtreeNode = new TreeNode(clsParent.clsCombase.treePCNAME + " (" + Dns.GetHostName() + ")",
                (TreeNode[])arrynodelist.ToArray(typeof(TreeNode)));

            LMtreeNode.ImageIndex = (int)enumTreeViewImageIndex.computer;
            treeView.Nodes.Add(LMtreeNode);
            treeView.ExpandAll();
        }

        /// <summary>
        /// 「戻る」ボタンクリック時のハンドラです
        /// </summary>
        public void BackHistory()
        {
            // Set before changing SelectedNode so that the AfterSelect it raises does not record a
            // new history entry.
            _blnNodeSelectflg = true;
            if (_intSelectcnt > (int)enumSelectCnt.first)
            {
                // Slot 0 of _treeSelect is never used. History runs from 1 to _intSelectcnt, and
                // Back stops at slot 1.
                treeView.SelectedNode = _treeSelect[_intSelectcnt - 1];
                _intSelectcnt--;
                clsParent.TSbtnForward.Enabled = true;
                if (_intSelectcnt == (int)enumSelectCnt.first)
                {
                    clsParent.TSbtnBack.Enabled = false;
                }
            }
            _blnNodeSelectflg = false;
        }

        /// <summary>
        /// 「進む」ボタンクリック時のハンドラです
        /// </summary>
        public void ForwardHistory()
        {
            this._blnNodeSelectflg = true;
            if (_intMaxSelectcnt > _intSelectcnt)
            {
                // Forward replays entries above the current position up to _intMaxSelectcnt. A new
                // click resets that maximum to the current count, discarding the forward entries.
                treeView.SelectedNode = _treeSelect[_intSelectcnt + 1];
                _intSelectcnt++;
                if (_intMaxSelectcnt == _intSelectcnt)
                {
                    clsParent.TSbtnForward.Enabled = false;
                }
                else if (_intSelectcnt == cMAXSELECTCNTLENGE)
                {
                    // Forward is also stopped at position 20, the highest slot kept after
                    // TreeViewArrayControl shifts the history.
                    clsParent.TSbtnForward.Enabled = false;
                }
            }
            _blnNodeSelectflg = false;
            clsParent.TSbtnBack.Enabled = true;
        }

        /// <summary>
        /// ツリーの表示で選択中のノードの番号を返します
        /// </summary>
        /// <returns>ツリーの表示で選択中のノードの番号</returns>
        public int GetSelectCount()
        {
            return _intSelectcnt;
        }

        /// <summary>
        /// ツリーの表示で選択されたノードの内、一番進んでいるノードの番号を返します
        /// </summary>
        /// <returns>ツリーの表示で選択されたノードの内、一番進んでいるノードの番号</returns>
        public int GetMaxSelectCount()
        {
            return _intMaxSelectcnt;
        }

        /// <summary>
        /// 情報ツリー表示を非表示へ、或いはその逆に切り替えます
        /// </summary>
        public void TreeViewShowHideSwitch()
        {
            if (_blnShowHideSwitchflg)
            {
                treeView.Visible = false;
                this.splitContainer.IsSplitterFixed = true;  //分割バーの移動を禁止する
                // The width is saved before collapsing to 0 so the second call can restore it.
                // Designer sets Panel1MinSize to 0 so a distance of 0 is allowed.
                this._intSplit = this.splitContainer.SplitterDistance;
                splitContainer.SplitterWidth = 1;
                splitContainer.SplitterDistance = 0;

                _blnShowHideSwitchflg = false;
            }
            else
            {
                treeView.Visible = true;
                this.splitContainer.IsSplitterFixed = false;  //分割バーの移動を許可する
                splitContainer.SplitterDistance = _intSplit;
                // 3 matches the splitter width set in the designer.
                splitContainer.SplitterWidth = 3;

                _blnShowHideSwitchflg = true;
            }
        }

        /// <summary>
        /// リストビューのアカウント一覧情報をCSVファイルに書き出す処理
        /// </summary>
        /// <param name="strFilePath">パス</param>
        public void WriteCSV(string strFilePath)
        {
            try
            {
                // Writes the rows currently in lvwAccount, so the active filter and sort order
                // carry into the file. Encoding.UTF8 writes a byte order mark first.
                System.IO.StreamWriter outStream = new System.IO.StreamWriter(strFilePath, false, System.Text.Encoding.UTF8);
                // The extra "\r\n" plus WriteLine leaves a blank line after each of the two
                // heading lines.
                outStream.WriteLine("License Manager," + System.Net.Dns.GetHostName() + "\r\n");
                outStream.WriteLine(clsParent.clsCombase.treeAccount + "\r\n");
                outStream.WriteLine(clsParent.clsCombase.ListAccountName + "," + clsParent.clsCombase.ListPCName
                    + "," + clsParent.clsCombase.ListState + "," + clsParent.clsCombase.ListAccessDate + ","
                    + clsParent.clsCombase.ListModuleName);
                int cnt = lvwAccount.Items.Count;
                if (cnt > 0)
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        outStream.WriteLine(lvwAccount.Items[i].SubItems[(int)enumListAccountSubItemIndex.accountName].Text + "," + lvwAccount.Items[i].SubItems[(int)enumListAccountSubItemIndex.pcName].Text
                            + "," + lvwAccount.Items[i].SubItems[(int)enumListAccountSubItemIndex.status].Text + "," + lvwAccount.Items[i].SubItems[(int)enumListAccountSubItemIndex.accessTime].Text
                            + "," + lvwAccount.Items[i].SubItems[(int)enumListAccountSubItemIndex.moduleName].Text);
                    }
                }

                outStream.Close();
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (UnauthorizedAccessException e)
            {
                MessageBox.Show(e.Message, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region リストビューを全てのライセンスを表示する処理

        #region get_all_licenses 要求作成
        private StringBuilder CreateComGetAllLicense()
        {
            StringBuilder stbCreate = new StringBuilder();
            stbCreate.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            stbCreate.Append("<dss_service revision=\"0001\">");
            stbCreate.Append("<request name=\"get_all_licenses\"/>");
            stbCreate.Append("<data/>");
            stbCreate.Append("</dss_service>");
            return stbCreate;
        }
        #endregion
        #endregion

        #region リストビューを全てのアカウントを表示する処理

        #region get_all_accounts 要求作成
        private StringBuilder CreateComGetAllAccount()
        {
            StringBuilder stbCreate = new StringBuilder();
            stbCreate.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            stbCreate.Append("<dss_service revision=\"0001\">");
            stbCreate.Append("<request name=\"get_all_accounts\"/>");
            stbCreate.Append("<data/>");
            stbCreate.Append("</dss_service>");
            return stbCreate;
        }
        #endregion
        #endregion

        /// <summary>
        /// Xmlファイル読み込みメソッド
        /// </summary>
        /// <param name="stbXmldata">Xmlファイル</param>
        /// <returns>読み込み結果</returns>
        private int ReadXML(StringBuilder stbXmldata)
        {
            // Return value: the record count on success, -1 on a failed result check, bad header
            // or malformed records, and 0 when there is no response or the request name is neither
            // known one.
            int intCnt = 0;
            try
            {
                //XmlDocumentクラスのインスタンスを初期化する
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities named in the
                // response.
                xdoc.XmlResolver = null;

                if (stbXmldata != null)
                {
                    //指定した文字列に含まれるXMLを読み込む
                    xdoc.LoadXml(stbXmldata.ToString());

                    // GetResultCHK parses _stbReceiveData, not stbXmldata. Callers must pass
                    // _stbReceiveData, or the result check and the data parse would read different
                    // responses.
                    if (!GetResultCHK())
                    {
                        return _intErr;
                    }

                    // ヘッダがXMLファイルでないときエラーメッセージ
                    if (xdoc.FirstChild.Name != _strXmlHeader)
                    {
                        MessageBox.Show(clsParent.clsCombase.SYSERRC03,
                            clsParent.clsCombase.strSYSmessageLicenseTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return _intErr;
                    }

                    // get_account / get_all_licenses を判断して該当ノードまでアクセス
                    XmlNodeList Xlist;
                    // The request name is read from the first attribute of the first response
                    // element. The service must put name first.
                    Xlist = xdoc.SelectNodes(_strGetResponseXpath);

                    // 要求メッセージが get_all_licenses のとき
                    if (Xlist[(int)enumTreeviewIndex.license].Attributes[0].Value == _strGetAllLicense)
                    {   //該当ノードまでアクセス
                        Xlist = xdoc.SelectNodes(_strGetLidXpath);
                        // licence_idノードの検索の結果、レコード数を同期
                        intCnt = SearchLicenseData(Xlist);
                    }
                    // 要求メッセージが get_all_accountsのとき
                    else if (Xlist[(int)enumTreeviewIndex.license].Attributes[0].Value == _strGetAllAccount)
                    {   //該当ノードまでアクセス
                        Xlist = xdoc.SelectNodes(_strGetAccXpath);
                        // accountノードの検索の結果、レコード数を同期
                        intCnt = SearchAccountData(Xlist);
                    }
                    // A malformed-records error shows its message here. A failed result check
                    // returns before this point because ResultJudgment has already shown its own
                    // message.
                    if (intCnt == _intErr)
                    {
                        MessageBox.Show(clsParent.clsCombase.SYSERRC03,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (XmlException)
            {
                // 不正なXML解析を行った場合はエラー終了
                MessageBox.Show(clsParent.clsCombase.SYSERRC03,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return intCnt;
        }

        #region アカウント情報取得処理
        /// <summary>
        /// XMLによって返されたアカウント情報をクラスにセットします
        /// </summary>
        /// <param name="Xlist"></param>
        /// <returns></returns>
        private int SearchAccountData(XmlNodeList Xlist)
        {
            // Zero acc nodes returns 0, and the callers then add no rows.
            int intCnt = Xlist.Count;
            //XMLファイルは決まった分数のノードがあることを前提とする。
            int MaxChildNodes = 7;
            // The children of each acc are read by position in enumChileNodeIndexAccount order,
            // not by element name. The service must send exactly seven of them in that order, or
            // -1 is returned.
            try
            {
                // Both version lists are cleared before parsing. On an early -1 return they hold
                // only the entries read so far.
                _aryAccountDataR5.Clear();
                _aryAccountDataR6.Clear();
                //読込によって見つけるのはXMLの<acc>から</acc>まで <子ノード>x7
                for (int i = 0; i < intCnt; i++)
                {
                    //Xmlファイルが正常には子ノードを持っていなかった時エラーメッセージ
                    if (Xlist[i].ChildNodes.Count != MaxChildNodes)
                    {
                        return _intErr;
                    }
                    AccountData AccountData;
                    AccountData.AccountNameData = Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.accountName].InnerText;
                    AccountData.PCnameData = Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.pcName].InnerText;
                    AccountData.IpData = Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.ip].InnerText;
                    AccountData.PortData = Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.port].InnerText;
                    // The service reports raw R6 module identifiers. Only the two known ones are
                    // mapped to display names. Any other text is kept as is, and
                    // AddAccountListViewItem later skips it and reports an error.
                    if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.moduleName].InnerText == clsParent.DictationModuleNameR6)
                    {
                        AccountData.ModuleNameData = clsParent.clsCombase.ModuleNameDictation;
                    }
                    else if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.moduleName].InnerText == clsParent.TranscriptionModuleNameR6)
                    {
                        AccountData.ModuleNameData = clsParent.clsCombase.ModuleNameTranscription;
                    }
                    else
                    {
                        AccountData.ModuleNameData = Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.moduleName].InnerText;
                    }
                    // Only "01" and "10" are recognised. Any other value, including "00", becomes
                    // the unknown display text.
                    if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.status].InnerText == _strTargetConnect)
                    {
                        AccountData.StatusData = clsParent.clsCombase.DispConnect;
                    }
                    else if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.status].InnerText == _strTargetDisconnect)
                    {
                        AccountData.StatusData = clsParent.clsCombase.DispDisconnect;
                    }
                    else
                    {
                        AccountData.StatusData = clsParent.clsCombase.DispUnknown;
                    }
                    // Any access time that is not exactly 15 characters aborts the whole account
                    // list with -1, not just this row.
                    if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.accessTime].InnerText.Length == _intDateTimeLength)
                    {
                        AccountData.AccessDateData = ConvertStringToDate(Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.accessTime].InnerText);
                    }
                    else
                    {
                        return _intErr;
                    }
                    // 登録先の選定
                    if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.moduleName].InnerText.Contains("R6"))
                    {
                        // The R5/R6 split tests the raw module text for "R6", not the mapped
                        // display name. It must read the XML node and not
                        // AccountData.ModuleNameData.
                        _aryAccountDataR6.Add(AccountData);
                    }
                    else
                    {
                        _aryAccountDataR5.Add(AccountData);
                    }
                }
                return intCnt;
            }
            catch (ArgumentException)
            {
                return _intErr;
            }
        }
        #endregion

        #region ライセンス情報取得処理
        /// <summary>
        /// XMLによって返されたライセンス情報をクラスにセットします
        /// </summary>
        /// <param name="Xlist"></param>
        /// <returns></returns>
        private int SearchLicenseData(XmlNodeList Xlist)
        {
            int intCnt = Xlist.Count;
            int intLicensekeyLength = 4;
            int intLicensekeyStrCount = 4;

            // Each lid must hold exactly two children: the key first, then the registration time.
            int MaxChildNodes = 2;      //XMLファイルは決まった分数のノードがあることを前提とする。
            try
            {
                LicenseData LicenseData;
                // Both lists are cleared even when parsing later fails, so a bad response leaves
                // partially filled key lists.
                _aryLicenseKeyDataR5.Clear();
                _aryLicenseKeyDataR6.Clear();
                //読込によって見つけるのはXMLの<lid>から</lid>まで <子ノード>x2
                for (int i = 0; i < intCnt; i++)
                {
                    //Xmlファイルが正常には子ノードを持っていなかった時エラーメッセージ
                    if (Xlist[i].ChildNodes.Count != MaxChildNodes)
                    {
                        return _intErr;
                    }
                    LicenseData.LicenseKeyData = Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.licensekey].InnerText;
                    // The license count is the four characters at index 4 to 7 of the key, read
                    // later as hexadecimal. For example, if those characters are "000A", the list
                    // shows 10. A key shorter than 8 characters throws
                    // ArgumentOutOfRangeException, which derives from ArgumentException. It is
                    // caught below and the whole parse returns -1.
                    LicenseData.LicenseCountData = LicenseData.LicenseKeyData.Substring(intLicensekeyLength, intLicensekeyStrCount);
                    if (Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.regtime].InnerText.Length == _intDateTimeLength)
                    {
                        LicenseData.RegDateData = ConvertStringToDate(Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.regtime].InnerText);
                    }
                    else
                    {
                        return _intErr;
                    }
                    // R5/R6に仕分けて格納する。
                    if (LicenseData.LicenseKeyData.IndexOf("6") == cINDEXOFVERSION)
                    {
                        // The first "6" must sit at index 2 for an R6 key. A key with a "6" at
                        // index 0 or 1 reports that earlier position and is stored with the R5
                        // keys.
                        _aryLicenseKeyDataR6.Add(LicenseData);
                    }
                    else
                    {
                        _aryLicenseKeyDataR5.Add(LicenseData);
                    }
                }
                return intCnt;
            }
            catch (ArgumentException)
            {
                return _intErr;
            }
        }
        #endregion

        /// <summary>
        /// 文字列からDateTime型に変更します
        /// </summary>
        /// <param name="strdate">文字列</param>
        /// <returns>変更されたDateTime</returns>
        private DateTime ConvertStringToDate(string strdate)
        {
            // Expects the 15-character form yyyyMMddTHHmmss, the same shape XmlLicenseWriter
            // sends. With no "T", IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException, which the callers catch as ArgumentException.
            int intCnt = strdate.IndexOf("T");
            try
            {
                // The second Insert uses index 7 because the first slash has already shifted the
                // text by one. For example, "yyyyMMdd" becomes "yyyy/MM/dd".
                string strDateData = strdate.Substring(0, intCnt).Insert(4, "/").Insert(7, "/");
                // Takes exactly six digits after the T. "HHmmss" becomes "HH:mm:ss"; the second
                // Insert is at 5 for the same shift reason as the date.
                string strTimeData = strdate.Substring(intCnt + 1, 6).Insert(2, ":").Insert(5, ":");
                DateTime dt;
                // 日付が不正な値だとMinValueが返却される
                bool result = DateTime.TryParse(strDateData + "  " + strTimeData, out dt);
                // TryParse uses the current culture and leaves dt as DateTime.MinValue on failure.
                // That value is still returned and shown after the message, so the row is not
                // rejected.
                if (!result)
                {
                    MessageBox.Show(clsParent.clsCombase.SYSERRC05
                        , clsParent.clsCombase.strSYSmessageLicenseTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return dt;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// レスポンスからrusultタグを取得する
        /// </summary>
        /// <returns>判定結果</returns>
        public bool GetResultCHK()
        {
            string strResultCode = "";
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            // With no kept response, strResultCode stays empty and ResultJudgment reports
            // SYSERRC06.
            if (_stbReceiveData != null)
            {
                try
                {
                    //指定した文字列に含まれるXMLを読み込む
                    xdoc.LoadXml(_stbReceiveData.ToString());
                    XmlNode Xlist = xdoc.SelectSingleNode(_strResultXpath);
                    // resultノードが無い場合もしくはヘッダがXMLファイルでないとき、エラーメッセージ
                    if (Xlist == null || xdoc.FirstChild.Name != _strXmlHeader)
                    {
                        return false;
                    }
                    strResultCode = Xlist.InnerText;
                }
                catch (XmlException)
                {
                    // 不正なXML解析を行った場合はエラー終了
                    strResultCode = "";
                }
            }
            return ResultJudgment(strResultCode, xdoc);
        }

        /// <summary>
        /// レスポンスからrusultタグを取得する
        /// </summary>
        /// <param name="strLicenseD">入力したディクテーションのライセンス</param>
        /// <param name="strLicenseT">入力したトランスクリプションのライセンス</param>
        /// <returns>判定結果</returns>
        public bool GetResultCHK(string strLicenseD, string strLicenseT)
        {
            string strResultCode = "";
            // Stored so ResultJudgment can compare the entered keys with the lid keys echoed in
            // the response. The parameterless overload leaves them at their last values.
            strInputDictationLicense = strLicenseD;
            strInputTranscriptionLicense = strLicenseT;
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            if (_stbReceiveData != null)
            {
                try
                {
                    //指定した文字列に含まれるXMLを読み込む
                    xdoc.LoadXml(_stbReceiveData.ToString());
                    XmlNode Xlist = xdoc.SelectSingleNode(_strResultXpath);
                    // resultノードが無い場合もしくはヘッダがXMLファイルでないとき、エラーメッセージ
                    if (Xlist == null || xdoc.FirstChild.Name != _strXmlHeader)
                    {
                        return false;
                    }
                    strResultCode = Xlist.InnerText;
                }
                catch (XmlException)
                {
                    // 不正なXML解析を行った場合はエラー終了
                    strResultCode = "";
                }
            }
            return ResultJudgment(strResultCode, xdoc);
        }

        private bool ResultJudgment(string strResultData, XmlDocument Xdoc)
        {
            bool blnRc = false;
            XmlNodeList Xlist;
            // For example, a result of "1203" appends "\r\n( code : 1203 )" to the message.
            string strErrorCode = "\r\n( code : " + strResultData + " )";
            // An empty code comes from a missing response, a missing result node or unparsable
            // XML. It always gives SYSERRC06 and false.
            if (!string.IsNullOrEmpty(strResultData))
            {
                switch (strResultData)
                {
                    case "0000":
                        blnRc = true;
                        break;
                    case "1202":
                        MessageBox.Show(clsParent.clsCombase.SYSERRC01 + strErrorCode,
                        clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                    case "1203":
                        MessageBox.Show(clsParent.clsCombase.SYSERRL06 + strErrorCode,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                    case "1204":
                        MessageBox.Show(clsParent.clsCombase.SYSERRL07 + strErrorCode,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                    case "1210":
                        bool blnErrorD = false;
                        Xlist = Xdoc.SelectNodes(_strGetLidXpath);
                        if (Xlist != null)
                        {
                            for (int i = 0; i < Xlist.Count; i++)
                            {
                                // Codes 1210 to 1212 are told apart by whether the entered key
                                // appears among the lid keys in the response. A match shows
                                // SYSERRL01 and no match SYSERRL03. The keys come from the
                                // properties set by GetResultCHK(string, string).
                                if (Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.licensekey].InnerText == strInputDictationLicense)
                                {
                                    blnErrorD = true;
                                    break;
                                }
                            }
                        }

                        if (!blnErrorD)
                        {
                            MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + "\r\n"
                                    + clsParent.clsCombase.SYSERRL03 + strErrorCode,
                                    clsParent.clsCombase.ModuleNameDictation, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + " " + clsParent.clsCombase.SYSERRL01,
                                clsParent.clsCombase.ModuleNameDictation, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        blnRc = false;
                        break;
                    case "1211":
                        bool blnErrorT = false;
                        Xlist = Xdoc.SelectNodes(_strGetLidXpath);
                        if (Xlist != null)
                        {
                            for (int i = 0; i < Xlist.Count; i++)
                            {
                                if (Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.licensekey].InnerText == strInputTranscriptionLicense)
                                {
                                    blnErrorT = true;
                                    break;
                                }
                            }
                        }
                        if (!blnErrorT)
                        {
                            MessageBox.Show(clsParent.clsCombase.ModuleNameTranscription + "\r\n"
                                    + clsParent.clsCombase.SYSERRL03 + strErrorCode,
                                    clsParent.clsCombase.ModuleNameTranscription, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show(clsParent.clsCombase.ModuleNameTranscription + " " + clsParent.clsCombase.SYSERRL01,
                                clsParent.clsCombase.ModuleNameTranscription, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        blnRc = false;
                        break;
                    case "1212":
                        bool blnErrorDO = false;
                        bool blnErrorTO = false;
                        Xlist = Xdoc.SelectNodes(_strGetLidXpath);
                        if (Xlist != null)
                        {
                            for (int i = 0; i < Xlist.Count; i++)
                            {
                                // Both keys are checked on every lid without breaking early,
                                // because each may appear at a different entry.
                                if (Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.licensekey].InnerText == strInputDictationLicense)
                                {
                                    blnErrorDO = true;
                                }
                                if (Xlist[i].ChildNodes[(int)enumChileNodeIndexLicense.licensekey].InnerText == strInputTranscriptionLicense)
                                {
                                    blnErrorTO = true;
                                }
                            }
                            if (blnErrorDO)
                            {
                                if (blnErrorTO)
                                {
                                    MessageBox.Show(clsParent.clsCombase.ModuleNameBoth + " " + clsParent.clsCombase.SYSERRL01,
                                        clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + "\r\n"
                                        + clsParent.clsCombase.SYSERRL01 + "\r\n\r\n"
                                        + clsParent.clsCombase.ModuleNameTranscription + "\r\n"
                                        + clsParent.clsCombase.SYSERRL03 + strErrorCode,
                                        clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                if (blnErrorTO)
                                {
                                    MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + "\r\n"
                                        + clsParent.clsCombase.SYSERRL03 + "\r\n\r\n"
                                        + clsParent.clsCombase.ModuleNameTranscription + "\r\n"
                                        + clsParent.clsCombase.SYSERRL01 + strErrorCode,
                                        clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    MessageBox.Show(clsParent.clsCombase.ModuleNameBoth + "\r\n"
                                        + clsParent.clsCombase.SYSERRL03 + strErrorCode,
                                        clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(clsParent.clsCombase.ModuleNameBoth + "\r\n"
                                + clsParent.clsCombase.SYSERRL03 + strErrorCode,
                                clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        blnRc = false;
                        break;
                    case "1220":
                        MessageBox.Show(clsParent.clsCombase.SYSERRA01 + strErrorCode,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                    case "1221":
                        MessageBox.Show(clsParent.clsCombase.SYSERRA02 + strErrorCode,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                    default:
                        MessageBox.Show(clsParent.clsCombase.SYSERRC06,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        blnRc = false;
                        break;
                }
            }
            else
            {
                MessageBox.Show(clsParent.clsCombase.SYSERRC06,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return blnRc;
        }
        #endregion

        /// <summary>
        /// Returns true when no response is kept, or when the kept response has result "0000". It
        /// returns false for any other code, for a missing result node, a missing XML declaration
        /// or unparsable text. Unlike GetResultCHK, it shows no message.
        /// </summary>
        public bool GetResultSimpleCHK()
        {
            bool blnRet = false;
            string strResultCode = "";
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            if (_stbReceiveData != null)
            {
                try
                {
                    //指定した文字列に含まれるXMLを読み込む
                    xdoc.LoadXml(_stbReceiveData.ToString());
                    XmlNode Xlist = xdoc.SelectSingleNode(_strResultXpath);
                    // resultノードが無い場合もしくはヘッダがXMLファイルでないとき、エラーメッセージ
                    if (Xlist == null || xdoc.FirstChild.Name != _strXmlHeader)
                    {
                        return false;
                    }
                    strResultCode = Xlist.InnerText;
                }
                catch (XmlException)
                {
                    // 不正なXML解析を行った場合はエラー終了
                    strResultCode = "";
                }
                if (strResultCode == "0000")
                {
                    blnRet = true;
                }
            }
            else
            {
                blnRet = true;
            }
            return blnRet;
        }

        /// <summary>
        /// Returns false when the kept response is not a get_all_accounts reply. With no kept
        /// response it returns true.
        /// </summary>
        private bool IsKeptReplyAccounts()
        {
            if (_stbReceiveData == null)
            {
                return true;
            }
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.LoadXml(_stbReceiveData.ToString());
                XmlNode node = xdoc.SelectSingleNode(_strGetResponseXpath);
                return node != null && node.Attributes.Count > 0
                    && node.Attributes[0].Value == _strGetAllAccount;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// バックグラウンドワーカースレッドのワーカー処理
        /// 要求発行 --> 応答確認 の実行
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント発生時のデータ</param>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int intPortNum = (int)e.Argument;
            BackgroundWorker workerObject = (BackgroundWorker)sender;

            StringBuilder stbSendData = new StringBuilder();

            // XML設定
            stbSendData.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            stbSendData.Append("<dss_service revision=\"0001\">");
            stbSendData.Append("<request name=\"query_all_accounts\"/>");
            stbSendData.Append("<data/>");
            stbSendData.Append("</dss_service>");

            string strRequestUrl = "http://localhost:" + intPortNum.ToString() + "/";

            // 要求送信
            try
            {
                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(strRequestUrl);

                httpWReq.ContentType = "text/xml";
                httpWReq.Method = "POST";
                httpWReq.KeepAlive = false;
                Stream StreamWrite = httpWReq.GetRequestStream();

                // バイト配列に変換
                byte[] b = Encoding.UTF8.GetBytes(stbSendData.ToString());

                // 送信
                StreamWrite.Write(b, 0, b.Length);
                StreamWrite.Close();

                // The 30-second limit applies to GetResponse below. Writing the request body above
                // is not bounded by it.
                httpWReq.Timeout = 30000;

                WebResponse wRes = null;

                try
                {
                    wRes = httpWReq.GetResponse();
                }
                catch (WebException exp)
                {
                    // Operation Timeout(30[S])
                    if (exp.Status == WebExceptionStatus.Timeout)
                    {
                        // Only a timeout is reported separately. Every other failure becomes
                        // QueryAll_Fail, which the completion handler treats like success and
                        // simply reloads the list.
                        e.Result = _cstrQueryAllTimeOut;
                        return;
                    }
                    else
                    {
                        e.Result = _cstrQueryAllFail;
                        return;
                    }
                }

                if (null == wRes)
                {
                    e.Result = _cstrQueryAllFail;
                    return;
                }

                StreamReader StreamRead = new StreamReader(wRes.GetResponseStream(), Encoding.UTF8);

                string rItem = StreamRead.ReadLine();
                wRes.Close();
                // Success only means a reply arrived. Its content is read but not checked, and the
                // list is rebuilt afterwards with get_all_accounts.
                e.Result = _cstrQueryAllSuccess;

                return;
            }
            catch (Exception)
            {
                e.Result = _cstrQueryAllFail;
            }
        }

        /// <summary>
        /// バックグラウンドワーカースレッドのワーカー終了通知イベントの受信
        /// リストの表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread because the worker was started there. Controls can be touched
            // directly, and any exception here is swallowed.
            try
            {
                if (null != this._progressDlg)
                {
                    this._progressDlg.Close();
                    this._progressDlg = null;
                }

                clsParent.ActionDelAccount.Enabled = false;
                cmsDelAccount.Enabled = false;

                // アカウント一覧を再展開する
                RefreshAccountListView();

                // The list is rebuilt before the timeout message, so the user sees whatever
                // get_all_accounts returns even after a timeout.
                if (((string)e.Result) == _cstrQueryAllTimeOut)
                {
                    MessageBox.Show(clsParent.clsCombase.RefreshTimeoutError, clsParent.clsCombase.strSYSmessageLicenseTitle,
                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// キャンセルボタンのイベントハンドラ
        /// </summary>
        private void progressDlg_Canceled()
        {
            try
            {
                if (null != this._progressDlg)
                {
                    // Nothing here stops the worker. When it finishes, RunWorkerCompleted still
                    // closes the already-null dialog reference and refreshes the list again.
                    if (this._progressDlg.Canceled)
                    {
                        this._progressDlg.Close();
                        this._progressDlg = null;
                    }
                }

                // The refresh is marshalled only when the event arrives off the UI thread. A call
                // raised on the UI thread closes the dialog but does not refresh here.
                if (this.InvokeRequired)
                {
                    this.Invoke(new SimpleEventHandler(
                            this.DelegateHelper_RefreshAccountList));
                }
            }
            catch (Exception)
            {

            }
        }

        private void DelegateHelper_RefreshAccountList()
        {
            clsParent.ActionDelAccount.Enabled = false;
            cmsDelAccount.Enabled = false;

            // アカウント一覧を再展開する
            RefreshAccountListView();
        }

        /// <summary>
        /// アイコン表示
        /// </summary>
        public void ListViewChgLargeIcon()
        {
            if (_intFormflg == (int)enumFormflg.license)
            {
                lvwLicense.View = View.LargeIcon;
            }
            else
            {
                lvwAccount.View = View.LargeIcon;
            }
        }

        /// <summary>
        /// 小アイコン表示
        /// </summary>
        public void ListViewChgSmallIcon()
        {
            if (_intFormflg == (int)enumFormflg.license)
            {
                lvwLicense.View = View.SmallIcon;
            }
            else
            {
                lvwAccount.View = View.SmallIcon;
            }
        }

        /// <summary>
        /// 一覧表示
        /// </summary>
        public void ListViewChgList()
        {
            if (_intFormflg == (int)enumFormflg.license)
            {
                lvwLicense.View = View.List;
            }
            else
            {
                lvwAccount.View = View.List;
            }
        }

        /// <summary>
        /// 詳細表示
        /// </summary>
        public void ListViewChgDetails()
        {
            if (_intFormflg == (int)enumFormflg.license)
            {
                lvwLicense.View = View.Details;
            }
            else
            {
                lvwAccount.View = View.Details;
            }
        }

        /// <summary>
        /// リストビューに全てのアカウントを表示する事を要求する
        /// </summary>
        public void ListAllUsers()
        {
            lvwAccount.Items.Clear();
            try
            {
                // A kept get_all_accounts response whose result is "0000" is reused without a new
                // request. Any other kept response triggers a fresh get_all_accounts. With no kept response at
                // all, GetResultSimpleCHK returns true, so nothing is sent and ReadXML below sees
                // null and returns 0.
                if (GetResultSimpleCHK() && IsKeptReplyAccounts())
                {
                    ;
                }
                else
                {
                    StringBuilder stbSendBufferLine = new StringBuilder();
                    stbSendBufferLine = CreateComGetAllAccount();
                    if (!StartConnectToService(stbSendBufferLine, true))
                    {
                        return;
                    }
                }
            }
            catch (XmlException)
            {
                // 不正なXML解析を行った場合はエラー終了
                MessageBox.Show(clsParent.clsCombase.SYSERRC03,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs even after an XmlException above, so a bad kept response also produces
            // ReadXML's own message.
            int intCount = ReadXML(this._stbReceiveData);
            if (intCount > 0)
            {
                AddAccountListViewItem(intCount);
            }
        }

        #region リストビューをオンラインアカウントのみ表示処理
        /// <summary>
        /// リストビューをオンラインアカウントのみ表示処理
        /// </summary>
        public void ListOnlineUsers()
        {
            // Passes the status to hide, not the one to show: "10" removes disconnected accounts,
            // leaving those reported as connected.
            DelAccountList(_strTargetDisconnect);
        }
        #endregion

        #region リストビューをオフライン中のアカウントのみ表示処理
        /// <summary>
        /// リストビューをオフライン中のアカウントのみ表示処理
        /// </summary>
        public void ListOfflineUsers()
        {
            // Passes "01" so connected accounts are removed and only disconnected ones stay.
            DelAccountList(_strTargetConnect);
        }
        #endregion

        private void DelAccountList(string strStatus)
        {
            int intCnt = 0;
            int intDataCnt;
            lvwAccount.Items.Clear();
            try
            {
                // Same reuse rule as ListAllUsers. The kept response is parsed afresh so removing
                // nodes here never changes _stbReceiveData.
                if (GetResultSimpleCHK() && IsKeptReplyAccounts())
                {
                    ;
                }
                else
                {
                    StringBuilder stbSendBufferLine = new StringBuilder();
                    stbSendBufferLine = CreateComGetAllAccount();
                    if (!StartConnectToService(stbSendBufferLine, true))
                    {
                        return;
                    }
                }
                // The kept response is parsed again here so removing nodes does not alter
                // _stbReceiveData.
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                if (this._stbReceiveData != null)
                {
                    //指定した文字列に含まれるXMLを読み込む
                    xdoc.LoadXml(_stbReceiveData.ToString());
                    // ヘッダがXMLファイルでないとき、エラーメッセージ
                    if (xdoc.FirstChild.Name != _strXmlHeader)
                    {
                        return;
                    }
                    // アカウントレコードを判断して該当ノードまでアクセス
                    XmlNodeList Xlist;
                    Xlist = xdoc.SelectNodes(_strGetAccXpath);
                    //アカウントステータスを判断して表示不要なレコードを削除
                    intDataCnt = Xlist.Count;
                    for (int i = 0; i < intDataCnt; i++)
                    {
                        if (Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.status].InnerText == strStatus
                            || Xlist[i].ChildNodes[(int)enumChileNodeIndexAccount.status].InnerText == _strTargetUnknown)
                        {
                            // Raw status codes are compared here, before SearchAccountData maps
                            // them to display text. Entries matching the hidden status or the
                            // unknown code "00" lose all their children. Unknown accounts are
                            // therefore dropped from both the online and the offline view.
                            Xlist[i].RemoveAll();
                        }
                    }
                    XmlNodeList XlistTemp;
                    XlistTemp = xdoc.SelectNodes(_strGetDataXpath);
                    // DelAccountList relies on each emptied account element being written as the
                    // literal <acc></acc> in the first data node's markup. The Replace strips
                    // those shells out. Otherwise SearchAccountData would find an acc with zero
                    // children, fail its seven-child check and return -1 for the whole list.
                    XlistTemp[intCnt].InnerXml = XlistTemp[intCnt].InnerXml.Replace(_strDelacc, "");
                    Xlist = xdoc.SelectNodes(_strGetAccXpath);
                    intDataCnt = SearchAccountData(Xlist);
                    if (intDataCnt > 0)
                    {
                        AddAccountListViewItem(intDataCnt);
                    }
                }
            }
            catch (XmlException)
            {
                // 不正なXML解析を行った場合はエラー終了
                MessageBox.Show(clsParent.clsCombase.SYSERRC03,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public int GetContextID()
        {
            int context_id = cHELP_CONTEXT_ID_LIC;

            // Help context follows whichever list is showing.
            if (_intFormflg == (int)enumFormflg.license)
            {
                context_id = cHELP_CONTEXT_ID_LIC;
            }
            else
            {
                context_id = cHELP_CONTEXT_ID_ACC;
            }

            return context_id;
        }

        /// <summary>
        /// R6が選択されているかを判別する
        /// </summary>
        /// <returns></returns>
        public Boolean IsR6Selected()
        {
            // Version index 0 is the R6 node, which treeViewNodeSet always adds first. The default
            // value of _intVersionflg therefore starts the window on R6.
            if (this._intVersionflg == 0)
            {
                return true;
            }
            return false;
        }

        #region 構造体
        private delegate void SimpleEventHandler();

        /// <summary>
        /// Each entry is a struct, so the ArrayLists hold boxed copies.
        /// </summary>
        private struct LicenseData
        {
            public string LicenseKeyData;
            public string LicenseCountData;
            public DateTime RegDateData;
        }
        private struct AccountData
        {
            public string AccountNameData;
            public string PCnameData;
            public string IpData;
            public string PortData;
            public string ModuleNameData;
            public string StatusData;
            public DateTime AccessDateData;
        }
        #endregion

        /// <summary>
        /// ライセンスリストビュードラッグエンター時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvwLicense_DragEnter(object sender, DragEventArgs e)
        {
            // キャンセル・ライセンス切れの場合は何も行わない
            if (clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.TrialPeriodOver
                || clsParent.CheckOperatingMode() == LAFrmMain.enumOperatingMode.InvalidLicense)
            {
                // Returning without setting Effect leaves it at None, so the drop is refused in
                // these modes.
                return;
            }

            //コントロール内にドラッグされたとき実行される
            //ドロップされたデータがファイルのときはカーソルを変更
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == true &&
                (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                Object data = e.Data.GetData(DataFormats.FileDrop);
                if (data == null)
                {
                    return;
                }

                if (((string[])data).Length > 1)
                {
                    return;
                }

                // The extension is lowercased first, so ".DAT" is accepted too.
                if (Path.GetExtension(((string[])data)[0].ToLower()) == ".dat")
                {
                    //ファイルのときはCopyにする
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// ライセンスリストビュードラップ時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvwLicense_DragDrop(object sender, DragEventArgs e)
        {
            // ドロップされたファイルの一覧を取得
            string strLicenseDataDM = "";
            string strLicenseDataTM = "";

            Object objDropFiles = null;
            objDropFiles = e.Data.GetData(DataFormats.FileDrop);
            if (objDropFiles == null)
            {
                return;
            }

            // Only the first dropped file is used. DragEnter accepts a single file only.
            string Droppath = ((string[])objDropFiles)[0];
            if (clsParent.ReadLicenseDat(Droppath, out strLicenseDataDM, out strLicenseDataTM)
                != LAFrmMain.enumLicenseDatResult.Succsess)
            {
                MessageBox.Show(clsParent.clsCombase.SYSERRL09,
                    clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            bool blnErrorDM = false;
            bool blnErrorTM = false;
            bool blnWriteflg = false;

            strLicenseDataDM = strLicenseDataDM.Replace("-", "");
            strLicenseDataTM = strLicenseDataTM.Replace("-", "");
            // A key counts as valid only at exactly 20 characters after hyphens are removed. An
            // empty key means that module was not supplied.
            if (strLicenseDataDM.Length != intMaxSelectCntLenge)
            {
                blnErrorDM = true;
            }
            if (strLicenseDataTM.Length != intMaxSelectCntLenge)
            {
                blnErrorTM = true;
            }

            // An absent key is not an error, so a file carrying only one module's key can still be
            // registered.
            if (strLicenseDataDM == "")
            {
                blnErrorDM = false;
            }
            if (strLicenseDataTM == "")
            {
                blnErrorTM = false;
            }

            // When both keys are present and wrong in length, one combined warning is shown
            // instead of two.
            if (blnErrorDM)
            {
                if (blnErrorTM)
                {
                    MessageBox.Show(clsParent.clsCombase.ModuleNameBoth + "\r\n"
                        + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameBoth,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            if (blnErrorDM && !blnErrorTM)
            {
                MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + "\r\n"
                    + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameDictation,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!blnErrorDM)
            {
                if (blnErrorTM)
                {
                    MessageBox.Show(clsParent.clsCombase.ModuleNameTranscription + "\r\n"
                        + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameTranscription,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // Reached only when both keys passed the length check. Here, both being empty means
            // the file supplied nothing.
            if (strLicenseDataDM == "" && strLicenseDataTM == "")
            {
                MessageBox.Show(clsParent.clsCombase.SYSmessageLicenseNonInput, clsParent.clsCombase.ModuleNameBoth,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The third character of a 20-character key is the version digit, so
                // Substring(2,1) is always within range. An R6 key is registered only in
                // LicensedMode.
                bool validOnlyR6 = false;
                if ((!string.IsNullOrEmpty(strLicenseDataDM) && strLicenseDataDM.Substring(2, 1) == "6")
                    || (!string.IsNullOrEmpty(strLicenseDataTM) && strLicenseDataTM.Substring(2, 1) == "6"))
                {
                    validOnlyR6 = true;
                }
                // ODMS6より前のサーバに登録することはできない
                if (validOnlyR6 && clsParent.CheckOperatingMode() != LAFrmMain.enumOperatingMode.LicensedMode)
                {
                    MessageBox.Show(clsParent.clsCombase.SYSERRL08,
                            clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    blnWriteflg = XmlLicenseWriter(strLicenseDataDM, strLicenseDataTM);

                    if (blnWriteflg)
                    {
                        // Checked only after a successful send. The tree and list are refreshed
                        // even when the service rejects the keys.
                        if (GetResultCHK(strLicenseDataDM, strLicenseDataTM))
                        {
                            MessageBox.Show(clsParent.clsCombase.SYSMessageRegistration,
                             clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        ParentActivate();
                    }
                    else
                    {
                        MessageBox.Show(clsParent.clsCombase.SYSERRC04,
                                clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(clsParent.clsCombase.SYSERRL03,
                        clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// ライセンス登録
        /// </summary>
        /// <param name="strLicenseDataDM"></param>
        /// <param name="strLicenseDataTM"></param>
        /// <returns></returns>
        private bool XmlLicenseWriter(string strLicenseDataDM, string strLicenseDataTM)
        {
            StringBuilder stbSendBufferLine = new StringBuilder();
            DateTime DtNow = DateTime.Now;
            string dateNow = DtNow.ToString("yyyyMMdd");
            string TimeNow = DtNow.ToString("HHmmss");
            // Always sends two lid elements, dictation first and transcription second. A missing
            // key leaves its lid empty.
            stbSendBufferLine.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            stbSendBufferLine.Append("<dss_service revision=\"0001\">");
            stbSendBufferLine.Append("<request name=\"set_all_licenses\"/>");
            stbSendBufferLine.Append("<data>");
            stbSendBufferLine.Append("<lid>");
            // ライセンスの入力が存在するかを判断
            if (strLicenseDataDM != "")
            {
                // The registration time uses the same 15-character yyyyMMddTHHmmss form that
                // ConvertStringToDate parses back.
                stbSendBufferLine.Append("<license>" + strLicenseDataDM + "</license>");
                stbSendBufferLine.Append("<regtime>" + dateNow + "T" + TimeNow + "</regtime>");
            }
            stbSendBufferLine.Append("</lid>");
            stbSendBufferLine.Append("<lid>");
            if (strLicenseDataTM != "")
            {
                stbSendBufferLine.Append("<license>" + strLicenseDataTM + "</license>");
                stbSendBufferLine.Append("<regtime>" + dateNow + "T" + TimeNow + "</regtime>");
            }
            stbSendBufferLine.Append("</lid>");
            stbSendBufferLine.Append("</data>");
            stbSendBufferLine.Append("</dss_service>");

            // Passing false suppresses the connection message here. lvwLicense_DragDrop shows
            // SYSERRC04 itself when this returns false.
            return StartConnectToService(stbSendBufferLine, false);
        }
    }
}
