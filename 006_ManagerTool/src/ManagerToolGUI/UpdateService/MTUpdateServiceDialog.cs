/*
 * Runs a multi-step update dialog that swaps user controls inside one docked panel: a waiting
 * message, a confirmation built from a downloaded description XML, a license agreement, a download
 * progress view and error messages. The initial Status decides what Shown does. It either starts a
 * background STA thread that asks the update thread object whether a newer version exists, goes
 * straight to the confirmation step, or shows an error passed in through the exception overload of
 * ShowDialog. Work on worker threads reaches the UI through Invoke or BeginInvoke. Results are
 * kept in the shared fields _blnExistUpdater, _blnDoUpdate and _clsUpdaterThrowExt, which
 * ShowDialog(IWin32Window) maps to a DialogResult after the dialog closes. After a finished
 * download the installer archive is uncompressed into a temp folder and started as a separate
 * process.
 */
#region

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using com.pelnotia.Update;
using ManagerTool.Configuration;
using ManagerTool.Properties;
using ManagerTool.Update;
using System.Diagnostics;
using System.Threading;
using GlossaryLibrary;

#endregion

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    ///     アップデートサービス用のDialog
    /// </summary>
    public class MTUpdateServiceDialog : Form
    {
        #region ステータス列挙型
        /// -------------------------------------
        /// Update Dialog ステータス列挙型
        /// -------------------------------------
        public enum Status
        {
            /// <summary>
            /// Default state: Shown starts the background check for a newer version.
            /// </summary>
            CheckUpdate = 0,
            /// <summary>
            /// Skips the check; Shown assumes an update exists and goes directly to the
            /// confirmation step.
            /// </summary>
            ConfirmUpdate = 1,
            /// <summary>
            /// Shown displays the exception held in _clsUpdaterThrowExt, so this state is meant to
            /// be used with ShowDialog(IWin32Window, Exception), which stores the exception before
            /// the form appears.
            /// </summary>
            ShowErrDlg = 99
        }
        #endregion

        #region フィールド
        #region プロテクト定数 ---------------------------------------------
        protected const string cSTR_UPDATER_UTIL_NAME = "UpdateUtil.exe";        // Updater用ユーティリティ

        #region WSAE_HOST_UNREACHABLE
        /// <summary>
        /// サーバさがしてるけど見つからないよエラー
        /// </summary>
        private const int cWSAEHOSTUNREACH = 10065;
        #endregion
        #endregion

        #region プライベートメンバ変数 -------------------------------------
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Supplies checkUpdate, the downloaders and the new version's info (file name, version,
        /// size, installer name). It is assigned by the public constructors after the private one
        /// has run, so it is still null while the constructor builds the message control.
        /// </summary>
        private MTManagerToolUpdateThread _clsUpdtThread;
        /// <summary>
        /// Set by the background check, or forced to true in the ConfirmUpdate state; ShowDialog
        /// returns None while it is false and no exception was recorded.
        /// </summary>
        private bool _blnExistUpdater;
        /// <summary>
        /// Set only after the installer process has been started, which makes ShowDialog return OK.
        /// </summary>
        private bool _blnDoUpdate;

        /// <summary>
        /// Dialog内部で発生した例外（あれば）
        /// </summary>
        /// <remarks>
        /// Dialog表示後、例外を参照することが目的
        /// </remarks>
        private Exception _clsUpdaterThrowExt;

        /// <summary>
        /// Holds every step's user control; changeUserControl makes one of them visible at a time,
        /// so each new control must be added here first.
        /// </summary>
        private Panel pnlMain;
        /// <summary>
        /// The most recently started worker thread, either the update check or the module download;
        /// the download cancel handler waits on it before deleting the partial file.
        /// </summary>
        private Thread _thrdSubThread;
        /// <summary>
        /// The downloader most recently obtained, for either the description file or the updater
        /// module; the cancel handler uses it to stop the transfer.
        /// </summary>
        private MTManagerToolUpdateDownloader _clsDownloader;
        #endregion

        #region プライベートメンバ変数（UserControl） -----------------------
        /// <summary>
        /// Language from the option configuration, used both for the glossary texts and by the
        /// confirmation and license controls.
        /// </summary>
        private string _strLanguage;
        /// <summary>
        /// Created once by makeMsgUserControl and reused for the waiting, up-to-date and error
        /// messages.
        /// </summary>
        private MTUpdateServiceMsgUC _ucMsgControl;
        private MTDownloadProgressUC _ucUpdaterDLProgress;
        private MTUpdateConfirmUC _ucUpdateConfirm;
        private MTLicenseAgreementUC _ucLicenseAgree;
        #endregion


        #region プライベートメンバ（テキスト格納用） -----------------------
        /// <summary>
        /// All r-prefixed text fields are filled once by initTextByGloss during construction; the
        /// ones with placeholders are later used as String.Format patterns.
        /// </summary>
        private string rDLG_BTN_CLOSE;
        private string rDLG_BTN_CANCEL;
        private string rDLG_BTN_OK;
        private string rDLG_BTN_YES;
        private string rDLG_MSG_MSG_CHK_UPDATE_NOW;
        private string rDLG_MSG_MSG_ERR_INET;
        private string rDLG_MSG_MSG_ERR_HTTP;
        private string rDLG_MSG_MSG_NOT_EXISTS_UPDTR;
        private string rDLG_CONF_MSG_INFO;
        private string rDLG_CONF_MSG_FILESIZE;
        private string rDLG_LICENS_BTN_DL_NOW;
        private string rDLG_LICENS_RDIO_AGREE;
        private string rDLG_LICENS_RDIO_NOT_AGREE;
        private string rDLG_LICENS_MSG_TITLE;
        private string rDLG_DL_PROG_MSG_INFO;
        private string rDLG_MSG_MSG_ERR_RECV;
        private string rDLG_MSG_MSG_ERR_SVR;
        private string rDLG_MSG_MSG_ERR_COM;
        private string rDLG_MSG_MSG_ERR_OTHER;

        /// <summary>
        /// Chosen by the constructors and read only in Shown, so it must be set before the form
        /// appears; it does not change as the dialog moves between steps.
        /// </summary>
        private MTUpdateServiceDialog.Status _State;
        #endregion
        #endregion

        #region デストラクタ
        /// <summary>
        ///     ダイアログ後始末
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region オーバーライド
        #region InitializeComponent
        /// <summary>
        ///     初期化します。
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.AutoSize = true;
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(417, 141);
            this.pnlMain.TabIndex = 1;
            // 
            // MTUpdateServiceDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(417, 141);
            this.ControlBox = false;
            this.Controls.Add(this.pnlMain);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTUpdateServiceDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Title(要変更)";
            this.Shown += new EventHandler(UpdateServiceDialog_Shown);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion 
        #endregion

        #region プロパティ
        /// <summary>
        /// バージョン情報フォーム状態取得プロパティ
        /// </summary>
        /// <value>
        /// 現在の状態
        /// </value>
        public MTUpdateServiceDialog.Status State
        {
            get
            {
                return (this._State);
            }
        }
        #endregion

        #region メソッド
        #region changeUserControl ユーザーコントロール表示変更
        /// <summary>
        /// ユーザーコントロール表示変更
        /// </summary>
        /// <param name="clsVisibleControl">表示対象ユーザーコントロール</param>
        /// <remarks>
        /// ※指定したユーザーコントロールのみVisible=trueにする
        /// </remarks>
        protected void changeUserControl(Control clsVisibleControl)
        {
            // Wrapped in a delegate so the switch can be marshalled to the UI thread when a worker
            // thread calls this method.
            MethodInvoker method = delegate
            {
                // A control that has not been added to pnlMain is ignored and the previous step
                // stays visible, so addPanelControl has to come first.
                if (!this.pnlMain.Controls.Contains(clsVisibleControl))
                {
                    return;
                }

                // Layout is suspended so that hiding and showing several controls produces a
                // single relayout when ResumeLayout runs.
                this.SuspendLayout();       // 画面更新の抑止開始

                // Every other step control is hidden rather than removed, so earlier controls stay
                // in the panel along with their event subscriptions.
                foreach (Control clsCtrl in pnlMain.Controls)
                {

                    if (clsCtrl != clsVisibleControl)
                    {
                        clsCtrl.Visible = false;
                    }
                    else
                    {
                        clsCtrl.Visible = true;
                    }

                }

                // 表示するコントロールがIUpdateServiceUserControlならばキャンセルボタンを設定
                if (clsVisibleControl is IUpdateServiceUserControl)
                {
                    // Escape then triggers the visible step's close button; for a control without
                    // this interface, CancelButton is cleared and Escape does nothing.
                    IUpdateServiceUserControl ctrl = (IUpdateServiceUserControl)clsVisibleControl;
                    this.CancelButton = ctrl.getCloseButtonControl();
                }
                else
                {
                    this.CancelButton = null;
                }

                this.ResumeLayout();        // 画面更新の抑止終了
            };

            // Invoke blocks the calling thread until the UI thread has switched the view.
            if (this.InvokeRequired)
            {
                Invoke(method);
            }
            else
            {
                method();
            }
        }
        #endregion

        #region addPanelControl パネルにUserControl追加
        /// <summary>
        /// パネルにUserControl追加
        /// </summary>
        /// <param name="clsAddControl"></param>
        protected void addPanelControl(Control clsAddControl)
        {
            // Adds the control without checking for duplicates. Each caller creates a fresh
            // control before adding it, except the message control, which makeMsgUserControl adds
            // only when it first creates it.
            pnlMain.Controls.Add(clsAddControl);
        }
        #endregion

        #region makeMsgUserControl メッセージ表示用UserControl生成
        /// <summary>
        /// メッセージ表示用UserControl生成
        /// </summary>
        /// <returns>true：生成実施、false：生成なし</returns>
        private bool makeMsgUserControl()
        {
            // Creates the message control only on the first call; every call refreshes its OK and
            // Close button texts.
            bool blnMake = false;
            UserControl clsControl = _ucMsgControl;
            if (clsControl == null)
            {
                _ucMsgControl = new MTUpdateServiceMsgUC();
                clsControl = _ucMsgControl;
                blnMake = true;

                addPanelControl(clsControl);
            }

            _ucMsgControl.OKButtonText = rDLG_BTN_OK;
            _ucMsgControl.CloseButtonText = rDLG_BTN_CLOSE;

            return blnMake;
        }
        #endregion
        #endregion

        #region コンストラクタ&ファイナライザ
        private MTUpdateServiceDialog()
        {
            InitializeComponent();

            // Must run before makeMsgUserControl and the message assignment below, because both
            // read the text fields filled here.
            initTextByGloss();

            // 初期状態はUpdateの有無チェック
            this._State = MTUpdateServiceDialog.Status.CheckUpdate;

            this._blnExistUpdater = false;
            this._blnDoUpdate = false;

            // Dlg終了時の参照用例外
            this._clsUpdaterThrowExt = null;

            // 一応メッセージ用UserControlに初期メッセージとボタン表示にはしておく
            // ※このUserControlは、UpdateServiceの処理中以外はずっと表示しておく
            makeMsgUserControl();
            // The waiting message has no buttons while the check runs, and the designer settings
            // also turn off the control box.
            _ucMsgControl.DlgMessage        = rDLG_MSG_MSG_CHK_UPDATE_NOW;
            _ucMsgControl.Buttons           = MTUpdateServiceMsgUC.UpdtSvcMsgFormButtons.None;
            _ucMsgControl.Icon              = MessageBoxIcon.None;
            this.changeUserControl(_ucMsgControl);
        }
        /// <summary>
        /// Chains to the private constructor, so the form and the message control exist before the
        /// update thread object is stored.
        /// </summary>
        public MTUpdateServiceDialog(MTManagerToolUpdateThread clsUpdtThread) : this()
        {
            this._clsUpdtThread = clsUpdtThread;
        }
        /// <summary>
        /// The given state overrides the default CheckUpdate and decides what Shown does.
        /// </summary>
        public MTUpdateServiceDialog(MTManagerToolUpdateThread clsUpdtThread, MTUpdateServiceDialog.Status enumState) 
            : this(clsUpdtThread)
        {
            this._State = enumState;
        }
        #endregion

        #region モーダルダイアログを表示する
        /// <summary>
        ///     モーダルダイアログを表示する(ShowDialogは無効)
        /// </summary>
        /// <returns>結果</returns>
        public DialogResult ShowDialog()
        {
            // Hides the parameterless Form.ShowDialog with a new, non-override method. Calls made
            // through this type throw, but a call through a Form reference still reaches the base
            // method.
            throw new NotSupportedException();
        }
        #endregion

        #region モーダルダイアログを表示する
        /// <summary>
        ///     モーダルダイアログを表示する
        ///     ※Modal実行することで、ReformコントロールなどでForm描画が一時停止してしまうので、
        ///     　ダイアログはModeless動作ではあるが、親フォームにひっついてもらうのが、
        ///     　自然なダイアログ動作なので、このメソッドを既定動作で使用することにした。
        /// </summary>
        /// <param name="intWinHndl">親Windowハンドル</param>
        /// <returns>結果</returns>
        public DialogResult ShowDialog(IWin32Window intWinHndl)
        {
            // Blocks until the dialog closes, then reads the flags in a fixed priority. A recorded
            // exception wins, then "no update found", then whether the installer was started. For
            // example, if an update was found but the user pressed Cancel, the result is Cancel.
            base.ShowDialog(intWinHndl);

            if (this._clsUpdaterThrowExt != null)
            {
                // Dialog表示前に例外発生
                return DialogResult.No;
            }
            else if (!this._blnExistUpdater)
            {
                // Update対象がない
                return DialogResult.None;
            }
            else if (this._blnDoUpdate)
            {
                // Update実施済み
                return DialogResult.OK;
            }
            else
            {
                // Update対象はあるが、Updateせず
                return DialogResult.Cancel;
            }

        }
        #endregion

        #region モーダルダイアログを表示する(例外Dialog用)
        /// <summary>
        ///     モーダルダイアログを表示する
        /// </summary>
        /// <param name="intWinHndl">親Windowハンドル</param>
        /// <param name="ext">表示対象例外情報</param>
        /// <returns>結果</returns>
        public DialogResult ShowDialog(IWin32Window intWinHndl, Exception ext)
        {
            // Stored before the form is shown, so Shown can pass it to actionShowErrDlg in the
            // ShowErrDlg state; the result is OK whatever the user does.
            this._clsUpdaterThrowExt = ext;

            base.ShowDialog(intWinHndl);
            return DialogResult.OK;
        }
        #endregion

        #region テキストの言語設定
        /// <summary>
        ///     テキストに言語を設定する
        /// </summary>
        private void initTextByGloss()
        {
            // The language comes from the shared configuration singleton.
            MTOptionConfiguration clsOptionInfo = MTConfiguration.getInstance().clsOption;
            _strLanguage = clsOptionInfo.strLanguage;

            // Glossary instance for the chosen language; every text below is looked up by its
            // number.
            api oGloss = new OlyDataEscCodeCnv();
            oGloss.OlyCreateGlossInstance(Resources.cGLOSSARY_FILE_KEY, _strLanguage);

            rDLG_BTN_CLOSE = oGloss.GetDataString(1244); //閉じる
            rDLG_BTN_CANCEL = oGloss.GetDataString(1002); //キャンセル
            rDLG_BTN_OK = oGloss.GetDataString(1001); //OK
            rDLG_BTN_YES = oGloss.GetDataString(1003); //はい
            rDLG_MSG_MSG_CHK_UPDATE_NOW = oGloss.GetDataString(1239); //システム構成情報表示プログラムの更新のチェックをしています。 終了後、 新しいバージョンがあればお知らせします。しばらくお待ちください。
            rDLG_MSG_MSG_ERR_INET = oGloss.GetDataString(1240); //更新情報ファイルのダウンロードに失敗しました。 接続先URL：\n{0}　OSのネットワーク情報を確認してください。
            rDLG_MSG_MSG_ERR_HTTP = oGloss.GetDataString(1241); //{0}; 更新情報ファイルのダウンロードに失敗しました。 接続先URL：{1}
            rDLG_MSG_MSG_NOT_EXISTS_UPDTR = oGloss.GetDataString(1137); //最新版です。\nアップデート可能な最新バージョンはありません。
            rDLG_CONF_MSG_INFO = oGloss.GetDataString(1138); //新しい\nバージョン {0} {1} がありました。\n更新情報\n{2}
            rDLG_CONF_MSG_FILESIZE = oGloss.GetDataString(1139); //ファイルサイズ{0}MBの更新プログラムをダウンロードしますか？
            rDLG_LICENS_BTN_DL_NOW = oGloss.GetDataString(1245); //今すぐダウンロード
            rDLG_LICENS_RDIO_AGREE = oGloss.GetDataString(1246); //条項に同意します。
            rDLG_LICENS_RDIO_NOT_AGREE = oGloss.GetDataString(1247); //条項に同意しません。
            rDLG_LICENS_MSG_TITLE = oGloss.GetDataString(1248); //ソフトウェア使用許諾条項
            rDLG_DL_PROG_MSG_INFO = oGloss.GetDataString(1242); //{0} {1} をダウンロードしています...{2}% / {3}%
            rDLG_MSG_MSG_ERR_RECV = oGloss.GetDataString(1348); //更新データを受信中にサーバーエラーが発生しました。。
            rDLG_MSG_MSG_ERR_SVR = oGloss.GetDataString(1349); //サーバーに到達できません。OSのネットワーク情報を確認してください。
            rDLG_MSG_MSG_ERR_COM = oGloss.GetDataString(1350); //ダウンロード中に通信エラーが発生しました。。
            rDLG_MSG_MSG_ERR_OTHER = oGloss.GetDataString(1351); //バージョン情報を取得中にエラーが発生しました。。

            // The window title also comes from the glossary and replaces the title set by the
            // designer.
            this.Text = oGloss.GetDataString(1249); //ファームウェア更新プログラム
        }
        #endregion

        #region Updateチェック開始処理
        /// <summary>
        ///     Updateチェック開始処理
        /// </summary>
        private void actionUpdateStartProc()
        {
            // Runs the check off the UI thread so the waiting message stays responsive; the
            // reference is kept in _thrdSubThread.
            this._thrdSubThread = new Thread(new ThreadStart(doCheckUpdate));
            this._thrdSubThread.Name = "MTUpdateServiceDialog - doCheckUpdate";
            // The apartment state has to be set before Start is called.
            _thrdSubThread.SetApartmentState(ApartmentState.STA);
            this._thrdSubThread.Start();
        }
        #endregion

        #region Update確認スレッド
        
        /// <summary>
        ///     Update確認スレッド
        /// </summary>
        private void doCheckUpdate()
        {
            // Runs on the worker thread. An exception from the check or from the confirmation step
            // is recorded and shown as an error message.
            try
            {
                // アップデータがあるかどうか確認
                this._blnExistUpdater = _clsUpdtThread.checkUpdate();
                // No newer version: the message control switches to an info message with an OK
                // button that closes the dialog, so ShowDialog later returns None.
                if (!this._blnExistUpdater)
                {
                    // 新規Updaterがない場合
                    MethodInvoker method = delegate
                    {
                        _ucMsgControl.DlgMessage = rDLG_MSG_MSG_NOT_EXISTS_UPDTR;
                        _ucMsgControl.Icon = MessageBoxIcon.Asterisk;
                        _ucMsgControl.Buttons = MTUpdateServiceMsgUC.UpdtSvcMsgFormButtons.OK;
                        // The OK button is connected to Close only when this branch runs.
                        _ucMsgControl.OKButtonClicked += _ucMsgControl_OKButtonClicked;
                        this.changeUserControl(_ucMsgControl);
                    };
                    // Invoke rather than BeginInvoke, so the thread ends only after the UI has
                    // been updated.
                    Invoke(method);
                    return;
                }
                else
                {
                    // doUpdateConfirm marshals its work with Invoke, so this thread blocks until
                    // the confirmation view is built, including the description file download.
                    this.doUpdateConfirm();
                }
            }
            catch (Exception ext)
            {
                // Recorded so that ShowDialog returns No after the dialog closes; actionShowErrDlg
                // moves itself to the UI thread.
                this._clsUpdaterThrowExt = ext;
                this.actionShowErrDlg(ext);
                return;
            }
        }
        #endregion

        #region Update確認表示
        /// <summary>
        ///     Update確認表示
        /// </summary>
        private void doUpdateConfirm()
        {
            // The whole step runs on the UI thread through Invoke, including the synchronous
            // description download, so the UI thread is busy until Download returns. It is also
            // called directly from Shown in the ConfirmUpdate state.
            MethodInvoker method = delegate
            {
                // Downloader for the description XML, kept in _clsDownloader so that a later
                // cancel can reach it.
                MTManagerToolUpdateDownloader clsDownloader = _clsUpdtThread.getUpdaterDownloader(MTManagerToolUpdateThread.DownloadTarget.DescriptionFile);
                _clsDownloader = clsDownloader;
                // The first handler shows the error message. The second only records the failure
                // so the step can stop before reading the file, which relies on the error event
                // being raised during the Download call.
                clsDownloader.DownloadErrorEvent += clsDownloader_DownloadErrorEvent;
                bool blnDLError = false;
                clsDownloader.DownloadErrorEvent += delegate { blnDLError = true; };
                clsDownloader.Download();
                // On failure the error view is already showing, so the step just returns.
                if (blnDLError)
                {
                    return;
                }

                // 確認用コントロール生成
                _ucUpdateConfirm = new MTUpdateConfirmUC(_strLanguage);

                // The downloaded XML is loaded into a document that the confirmation control
                // receives; the file itself is deleted at the end of this step.
                string strXmlPath = clsDownloader.DownloadFilePath;
                XmlDocument clsXmlInfo = new XmlDocument();
                clsXmlInfo.Load(strXmlPath);
                _ucUpdateConfirm.InfoXmlDoc = clsXmlInfo;
                _ucUpdateConfirm.YesButtonText = rDLG_BTN_YES;
                _ucUpdateConfirm.CancelButtonText = rDLG_BTN_CANCEL;
                _ucUpdateConfirm.DlgMessage = rDLG_CONF_MSG_INFO;
                _ucUpdateConfirm.Icon = MessageBoxIcon.Asterisk;

                // The size in bytes from the new version info is converted to whole MB for the
                // download question.
                string strFilesize = _clsUpdtThread.clsNewManagerToolInfo.strFilesize;
                int intMb = ConvertToMB(strFilesize);
                // ConvertToMB returns 0 for a missing or unparsable size, and then the size
                // sentence is left empty.
                if (intMb > 0)
                {
                    _ucUpdateConfirm.FileSize = String.Format(rDLG_CONF_MSG_FILESIZE, intMb);
                }
                else
                {
                    _ucUpdateConfirm.FileSize = String.Empty;
                }

                // Yes leads to the license step, and Cancel closes the dialog, which ShowDialog
                // reports as Cancel.
                _ucUpdateConfirm.YesButtonClicked += _ucUpdateConfirm_YesButtonClicked;
                _ucUpdateConfirm.CancelButtonClicked += _ucUpdateConfirm_CancelButtonClicked;

                // Added first, then shown, because changeUserControl ignores controls that are not
                // in the panel.
                addPanelControl(_ucUpdateConfirm);
                changeUserControl(_ucUpdateConfirm);

                // The description file is needed only for loading, so it is removed once the
                // XmlDocument is in memory.
                if (File.Exists(strXmlPath))
                {
                    File.Delete(strXmlPath);
                }
            };
            Invoke(method);
        }
        #endregion

        #region 数値文字列をMB単位に変換して数値文字列としてリターン
        /// <summary>
        ///     数値文字列をMB単位に変換して数値文字列としてリターン
        /// </summary>
        /// <param name="strByte">バイト単位での数値文字列</param>
        /// <returns>MB単位の数値文字列（変換できないものは"0"）</returns>
        private int ConvertToMB(string strByte)
        {
            // Null or empty means an unknown size.
            if (string.IsNullOrEmpty(strByte))
            {
                return 0;
            }

            int i1ConvVal = 0;
            try
            {
                // Commas are removed as thousands separators, then integer division by 1,048,576
                // truncates. For example, 5,242,880 gives 5 and 1,572,864 gives 1.
                int i1Size = Convert.ToInt32(strByte.Replace(",", ""), 10) / (1024 * 1024);
                // Results below 1 MB are raised to 1, so 500000 becomes 1; a value of 0 bytes also
                // becomes 1.
                i1ConvVal = (i1Size > 0) ? i1Size : 1;
            }
            catch (Exception)
            {
                // Text that is not a decimal integer, or a value beyond Int32 (2,147,483,647
                // bytes), makes Convert.ToInt32 throw, and the result is 0.
                i1ConvVal = 0;
            }
            return i1ConvVal;
        }
        #endregion

        #region 例外状態に対するダイアログ表示

        #region 例外情報ダイアログ表示
        /// <summary>
        ///     例外情報ダイアログ表示
        /// </summary>
        /// <param name="ex">エラー情報</param>
        private void actionShowErrDlg(Exception ex)
        {
            // When called from a worker thread, the method re-enters itself on the UI thread and
            // returns only after that call has completed.
            if (this.InvokeRequired)
            {
                Invoke((MethodInvoker)delegate { actionShowErrDlg(ex); });
                return;
            }

            // The exception is logged as received, including any wrapper, before it is unwrapped.
            MTConfiguration.outErrorLog(ex);

            // Ensures the message control exists and has current button texts, since the error
            // view reuses it.
            this.makeMsgUserControl();

            if (ex == null)
            {
                throw new ArgumentNullException();
            }

            // These update exceptions wrap the underlying cause, so its inner exception is
            // examined instead, one level deep.
            if (ex is MTNetUpdateXMLURIGetException ||
                ex is MTNetUpdateXMLGetException ||
                ex is MTUpdaterDownloadException)
            {
                ex = ex.InnerException;
            }

            // Network errors choose their message by WebExceptionStatus; every error branch shows
            // an error icon and a Close button connected to Close.
            if (ex is WebException)
            {
                WebException webex = (WebException)ex;
                _ucMsgControl.Icon = MessageBoxIcon.Error;
                _ucMsgControl.Buttons = MTUpdateServiceMsgUC.UpdtSvcMsgFormButtons.Close;
                _ucMsgControl.CloseButtonCliked += _ucMsgControl_CloseButtonCliked;

                // ProtocolError means the server answered with an HTTP status; its numeric value,
                // for example 404, is formatted into the HTTP message.
                if (webex.Status == WebExceptionStatus.ProtocolError)
                {
                    //webex.Responseは失敗要因により不正
                    HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;
                    string strErrMsg = String.Format(rDLG_MSG_MSG_ERR_HTTP, ((int)statusCode).ToString());
                    _ucMsgControl.DlgMessage = strErrMsg;
                }
                else
                {
                    // The connection broke while data was being received.
                    if (webex.Status == WebExceptionStatus.ReceiveFailure)
                    {
                        // WebException.Status = WebExceptionStatus.RecieveFailure

                        _ucMsgControl.DlgMessage = rDLG_MSG_MSG_ERR_RECV;
                    }
                    else if (webex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // システムエラーコード。10061～を取得する
                        // collabnet上のログによると、途中でネットワーク切断したら、10060、
                        // pingが通らないのに、サーバに接続できますのエラーが返った場合は10065の模様
                        SocketException inner = (SocketException)ex.InnerException;
                        // On a connect failure, the inner socket error code decides the message:
                        // host unreachable gets rDLG_MSG_MSG_ERR_INET, and any other code gets
                        // rDLG_MSG_MSG_ERR_SVR.
                        if (inner.ErrorCode == cWSAEHOSTUNREACH)
                        {
                            _ucMsgControl.DlgMessage = rDLG_MSG_MSG_ERR_INET;
                        }
                        else
                        {
                            _ucMsgControl.DlgMessage = rDLG_MSG_MSG_ERR_SVR;
                        }
                    }
                    else
                    {
                        // Any other WebException status gets the generic communication message.
                        _ucMsgControl.DlgMessage = rDLG_MSG_MSG_ERR_COM;
                    }
                }
            }
            else
            {
                // Any non-network error, including an update exception with no inner exception,
                // gets the generic error message.
                _ucMsgControl.Icon = MessageBoxIcon.Error;
                _ucMsgControl.Buttons = MTUpdateServiceMsgUC.UpdtSvcMsgFormButtons.Close;
                _ucMsgControl.CloseButtonCliked += _ucMsgControl_CloseButtonCliked;
                _ucMsgControl.DlgMessage = rDLG_MSG_MSG_ERR_OTHER;
            }

            // The message control is shown last, so it appears with its final text and buttons.
            this.changeUserControl(_ucMsgControl);
        }
        #endregion
        #endregion

        #region イベント
        #region Shown（Form表示後に発生するイベント）
        /// <summary>
        /// Shown（Form表示後に発生するイベント）
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        void UpdateServiceDialog_Shown(object sender, EventArgs e)
        {
            // Runs after the form first appears, so work starts only once the dialog is visible
            // and has a window handle that Invoke can use.
            switch (this.State)
            {
                case (MTUpdateServiceDialog.Status.CheckUpdate):
                    {
                        // Update処理開始
                        this.actionUpdateStartProc();
                        break;
                    }

                // The caller is expected to know that an update exists; doUpdateConfirm then
                // downloads the description on the UI thread.
                case (MTUpdateServiceDialog.Status.ConfirmUpdate):
                    {
                        // Update有効であることを前提に
                        this._blnExistUpdater = true;
                        // Update確認処理へ
                        this.doUpdateConfirm();
                        break;
                    }

                case (MTUpdateServiceDialog.Status.ShowErrDlg):
                    {
                        // Uses the exception stored by ShowDialog(IWin32Window, Exception).
                        actionShowErrDlg(this._clsUpdaterThrowExt);
                        break;
                    }
            }
        }
        #endregion

        #region _ucMsgControl_OKButtonClicked
        /// <summary>
        /// _ucMsgControl OKボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        void _ucMsgControl_OKButtonClicked(object sender, EventArgs e)
        {
            // Closing ends the modal ShowDialog call, which then maps the flags to its result.
            Close();
        }
        #endregion

        #region _ucMsgControl_CloseButtonCliked
        /// <summary>
        /// _ucMsgControl 終了ボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        void _ucMsgControl_CloseButtonCliked(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region clsDownloader_DownloadErrorEvent
        void clsDownloader_DownloadErrorEvent(object sender, DownloadEventArgs args)
        {
            // May be raised on the UI thread (description download) or on the download thread
            // (module download); actionShowErrDlg marshals as needed.
            actionShowErrDlg(args.Exception);
        }
        #endregion


        #region clsDownloader_ProgressChangedEvent
        /// <summary>
        /// clsDownloader プログレス変更
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">イベント引数</param>
        void clsDownloader_ProgressChangedEvent(object sender, DownloadEventArgs args)
        {
            // BeginInvoke means the download thread does not wait for UI updates; the percentage
            // goes into both the message text and the bar.
            MethodInvoker method = delegate
            {
                MTManagerToolUpdateThread clsUpdtThread = _clsUpdtThread;
                string strAppName = clsUpdtThread.clsNewManagerToolInfo.strFilename;
                string strVer = clsUpdtThread.clsNewManagerToolInfo.strVersion;

                // The message is formatted with the file name, the version, the current percentage
                // and a fixed "100".
                this._ucUpdaterDLProgress.DlgMessage = String.Format(this.rDLG_DL_PROG_MSG_INFO, strAppName, strVer, args.Percentage.ToString(), "100");

                ProgressBar prog = _ucUpdaterDLProgress.Progress;
                // ProgressBar throws when Value is outside its range, so percentages are expected
                // to stay between 0 and 100.
                prog.Value = args.Percentage;


            };
            if (this.InvokeRequired)
            {
                BeginInvoke(method);
            }
            else
            {
                method();
            }
        }
        #endregion

        #region clsDownloader_ProgressInitEvent
        /// <summary>
        /// clsDownloader プログレス初期化
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">イベント引数</param>
        void clsDownloader_ProgressInitEvent(object sender, DownloadEventArgs args)
        {
            // Also subscribed to the no-download init event, so the same view starts in both
            // cases; Invoke makes the download thread wait until the bar has been reset.
            MethodInvoker method = delegate
            {
                MTManagerToolUpdateThread clsUpdtThread = _clsUpdtThread;
                string strAppName = clsUpdtThread.clsNewManagerToolInfo.strFilename;
                string strVer = clsUpdtThread.clsNewManagerToolInfo.strVersion;

                this._ucUpdaterDLProgress.DlgMessage = String.Format(this.rDLG_DL_PROG_MSG_INFO, strAppName, strVer, args.Percentage.ToString(), "100");

                ProgressBar prog = _ucUpdaterDLProgress.Progress;
                prog.Value = args.Percentage;
                prog.Maximum = 100;
            };
            if (this.InvokeRequired)
            {
                Invoke(method);
            }
            else
            {
                method();
            }
        }
        #endregion

        #region clsDownloader_ProgressFinishedEvent
        /// <summary>
        /// clsDownloader プログレス終了
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">イベント引数</param>        
        void clsDownloader_ProgressFinishedEvent(object sender, DownloadEventArgs args)
        {
            // Acts only at 100 percent; any other percentage leaves the progress view as it is.
            MethodInvoker method = delegate
            {
                try
                {
                    if (args.Percentage == 100)
                    {
                        // InstallerファイルのFullPath
                        string strInstallerFile = args.FilePath;
                        // TempDir下のManagerToolフォルダのパスを作成する
                        string strDir = Path.GetTempPath();
                        // The subfolder name is the last part of the current path without its
                        // extension; for example, a path ending in Tool.exe gives a Tool folder
                        // under the temp path.
                        string strChildDir = Path.GetFileNameWithoutExtension(MTConfiguration.getCurrentPath());
                        strDir = Path.Combine(strDir, strChildDir);
                        // InstallerファイルをUncompressする
                        Utility.DoUncompress(strInstallerFile, strDir);

                        // Installerの実行
                        // InstallerファイルのFullPath
                        string strInstaller = strDir + Path.DirectorySeparatorChar + _clsUpdtThread.clsNewManagerToolInfo.strExtname;
                        string strOption = "/v\"DSSRESTART=SCP\"";
                        // Starts the installer as a separate process without waiting for it; the
                        // flag is set and the dialog closes right away.
                        Process.Start(strInstaller, strOption);

                        // update実施済みマーク
                        this._blnDoUpdate = true;

                        // Closing now makes ShowDialog return OK, because _blnDoUpdate is true.
                        Close();
                    }
                }
                catch (Exception ext)
                {
                    // A failure while extracting or launching replaces the progress view with an
                    // error message and makes ShowDialog return No.
                    this._clsUpdaterThrowExt = ext;
                    this.actionShowErrDlg(ext);
                }
            };
            if (this.InvokeRequired)
            {
                Invoke(method);
            }
            else
            {
                method();
            }
        }
        #endregion

        #region clsDownloader_ProgressNoDL_FinishedEvent
        /// <summary>
        /// clsDownloader DL無しプログレス終了
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">イベント引数</param>        
        void clsDownloader_ProgressNoDL_FinishedEvent(object sender, DownloadEventArgs args)
        {
            // Performs the same extraction and launch as the finished handler, but without the 100
            // percent check; it is connected to the downloader's no-download finished event.
            MethodInvoker method = delegate
            {
                try
                {
                    // InstallerファイルのFullPath
                    string strInstallerFile = args.FilePath;
                    // TempDir下のManagerToolフォルダのパスを作成する
                    string strDir = Path.GetTempPath();
                    string strChildDir = Path.GetFileNameWithoutExtension(MTConfiguration.getCurrentPath());
                    strDir = Path.Combine(strDir, strChildDir);
                    // InstallerファイルをUncompressする
                    Utility.DoUncompress(strInstallerFile, strDir);

                    // Installerの実行
                    // InstallerファイルのFullPath
                    string strInstaller = strDir + Path.DirectorySeparatorChar + _clsUpdtThread.clsNewManagerToolInfo.strExtname;
                    string strOption = "/v\"DSSRESTART=SCP\"";
                    Process.Start(strInstaller, strOption);

                    // update実施済みマーク
                    this._blnDoUpdate = true;

                    Close();
                }
                catch (Exception ext)
                {
                    this._clsUpdaterThrowExt = ext;
                    this.actionShowErrDlg(ext);
                }
            };
            if (this.InvokeRequired)
            {
                Invoke(method);
            }
            else
            {
                method();
            }
        }
        #endregion

        #region _ucUpdaterDLProgress_CancelButtonClicked
        /// <summary>
        /// _ucUpdaterDLProgress キャンセルボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>        
        void _ucUpdaterDLProgress_CancelButtonClicked(object sender, EventArgs e)
        {
            // The finished handler is removed first, so a transfer that completes during
            // cancellation cannot launch the installer.
            MTManagerToolUpdateDownloader clsDownloader = this._clsDownloader;
            if (clsDownloader != null)
            {
                // ダウンロードキャンセルを実施
                _clsDownloader.ProgressFinishedEvent -= clsDownloader_ProgressFinishedEvent;
                // Disabled so the user cannot cancel a second time while this handler waits.
                _ucUpdaterDLProgress.CancelButtonEnable = false;
                clsDownloader.Cancel();

                string strDownloadFilePath = clsDownloader.DownloadFilePath;

                if (File.Exists(strDownloadFilePath))
                {
                    //threadをキャンセルしたとはいえ、念のためスレッド同期して削除しよう    
                    while (!this._thrdSubThread.Join(0))
                    {
                        // Join(0) only polls. Pumping messages here lets the download thread's
                        // pending Invoke calls complete, which a blocking Join on the UI thread
                        // would prevent.
                        Application.DoEvents();
                    }
                    // The partial file is deleted only after the download thread has ended.
                    File.Delete(strDownloadFilePath);
                }

                // Clears the main form flag that the license Yes handler set.
                MTMainForm.blnUpdate = false;            // Update処理を実施中フラグをFalseに戻す
            }

            // Closes even when no downloader exists; ShowDialog then returns Cancel, unless an
            // exception was recorded, because no installer was started.
            Close();

        }
        #endregion

        #region _ucUpdateConfirm_CancelButtonClicked
        /// <summary>
        /// _ucUpdateConfirm キャンセルボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>        
        void _ucUpdateConfirm_CancelButtonClicked(object sender, EventArgs e)
        {
            // Declining the update makes ShowDialog return Cancel, since an update exists but was
            // not started.
            Close();
        }
        #endregion

        #region _ucUpdateConfirm_YesButtonClicked
        /// <summary>
        /// _ucUpdateConfirm Yesボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>        
        void _ucUpdateConfirm_YesButtonClicked(object sender, EventArgs e)
        {
            // A new license control is created, added and shown on each call; the confirmation
            // control stays hidden in the panel.
            _ucLicenseAgree = new MTLicenseAgreementUC(_strLanguage);
            addPanelControl(_ucLicenseAgree);

            _ucLicenseAgree.YesButtonText = rDLG_LICENS_BTN_DL_NOW;
            _ucLicenseAgree.CancelButtonText = rDLG_BTN_CANCEL;
            _ucLicenseAgree.AgreeRadioButtonText = rDLG_LICENS_RDIO_AGREE;
            _ucLicenseAgree.NotAgreeRadioButtonText = rDLG_LICENS_RDIO_NOT_AGREE;
            _ucLicenseAgree.DlgMessage = rDLG_LICENS_MSG_TITLE;
            _ucLicenseAgree.CancelButtonCliked += _ucLicenseAgree_CancelButtonCliked;
            _ucLicenseAgree.YesButtonCliked += _ucLicenseAgree_YesButtonCliked;
            changeUserControl(_ucLicenseAgree);
        }
        #endregion

        #region _ucLicenseAgree_CancelButtonCliked
        /// <summary>
        /// _ucLicenseAgree キャンセルボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>        
        void _ucLicenseAgree_CancelButtonCliked(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region _ucLicenseAgree_YesButtonCliked
        /// <summary>
        /// _ucLicenseAgree Yesボタン選択
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>        
        void _ucLicenseAgree_YesButtonCliked(object sender, EventArgs e)
        {
            // The main form flag marks an update as running; the download cancel handler resets
            // it.
            MTMainForm.blnUpdate = true;            // Update処理を実施中フラグをTrueにする

            _ucUpdaterDLProgress = new MTDownloadProgressUC();
            addPanelControl(_ucUpdaterDLProgress);
            
            _ucUpdaterDLProgress.CancelButtonText = rDLG_BTN_CANCEL;

            // The updater module downloader replaces the description downloader in _clsDownloader,
            // so a cancel stops this transfer.
            MTManagerToolUpdateDownloader clsDownloader = _clsUpdtThread.getUpdaterDownloader(MTManagerToolUpdateThread.DownloadTarget.UpdaterModule);
            _clsDownloader = clsDownloader;
            clsDownloader.DownloadErrorEvent += clsDownloader_DownloadErrorEvent;
            clsDownloader.ProgressInitEvent += clsDownloader_ProgressInitEvent;
            clsDownloader.ProgressChangedEvent += clsDownloader_ProgressChangedEvent;
            clsDownloader.ProgressFinishedEvent += clsDownloader_ProgressFinishedEvent;
            // The no-download init event reuses the normal init handler, while its finished event
            // has its own handler that skips the percentage check.
            clsDownloader.ProgressNoDL_InitEvent += clsDownloader_ProgressInitEvent;
            clsDownloader.ProgressNoDL_FinishedEvent += clsDownloader_ProgressNoDL_FinishedEvent;
            _ucUpdaterDLProgress.CancelButtonClicked += _ucUpdaterDLProgress_CancelButtonClicked;

            this.changeUserControl(_ucUpdaterDLProgress);

            // The download runs on its own STA thread, and its events reach the UI through the
            // handlers' Invoke or BeginInvoke calls.
            this._thrdSubThread = new Thread(new ThreadStart(clsDownloader.Download));
            this._thrdSubThread.Name = "MTUpdateServiceDialog - clsDownloader.Download";
            _thrdSubThread.SetApartmentState(ApartmentState.STA);
            this._thrdSubThread.Start();

        }
        #endregion 
        #endregion
    }
}
