/*
 * Runs the main MDI window of the license account console. On construction it translates the
 * menus, loads a native license-check DLL, works out the operating mode from a registry license
 * key and may require an application login before it shows the first console child. License state
 * flows from the registry value through CheckLicenseKey and CheckOperatingMode. CheckHash and the
 * trial queries call function pointers that InitializeDll resolves once and keeps in static fields
 * shared by every instance. Most menu and toolbar handlers forward to the active LAFrmConsole
 * child held in clsCon, and deleting an account sends an XML request built from the focused list
 * row. ReadLicenseDat separately parses a license file into two keys.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using GlossaryLibrary;
using LicenseAccountConsole.Configuration;
using ManagerTool.ManagerToolGUI;

namespace LicenseAccountConsole
{
    public partial class LAFrmMain : System.Windows.Forms.Form, System.IDisposable
    {
        #region Win32 API
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner,
                               System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// LoadLibrary and FreeLibrary use an int module handle, so the handle is kept in the
        /// static int _hDLL, where 0 means not loaded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32")]
        public static extern int LoadLibrary(string lpLibFileName);
        [System.Runtime.InteropServices.DllImport("kernel32")]
        public static extern bool FreeLibrary(int hLibModule);
        /// <summary>
        /// The procedure parameter is an int, so callers pass an export ordinal number instead of a
        /// function name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(int hModule, int lpProcName);
        #endregion

        #region define
        /// <summary>
        /// Upper bound on open console child windows: WindowNewWindow_Click disables New Window at
        /// this count, and FrmMain_MdiChildActivate can enable it again.
        /// </summary>
        private const int cMAXCREATE = 10;
        private const string cHELPFILEPATH       = "LicenseManager.chm";
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE that is read both for the install folder (the Path value)
        /// and for the stored license key (the LicenseKey value).
        /// </summary>
        private const string cREGKEY_LMINSTALL   = "SOFTWARE\\Minoza\\ODMSR6\\License Manager\\Install";
        private const String cREGVAL_PATH        = "Path";
        private const String cREGVAL_LICENSEKEY  = "LicenseKey";
        /// <summary>
        /// Folder below the install path that holds one subfolder per language code, as returned by
        /// the glossary library.
        /// </summary>
        private const String cLANGUAGEPATH = "i18n";

        private const int CSIDL_COMMON_PROGRAMS = 0x0017;   // All Users\Programs
        private const int CSIDL_PROGRAMS = 0x0002;

        private const string cHELP_SHORTCUT_FOLDER = "Minoza Manager Tool";
        private const string cHELP_SHORTCUT_EXT = ".lnk";

        /// <summary>
        /// Added to the position of "(" so that the substring in CreateComDelRegAccount starts just
        /// after the bracket.
        /// </summary>
        private const int cINDEXOFPOSITION = 1;        // PCポジションインデックス
        /// <summary>
        /// Static, so every form instance and the static CheckHash share a single load of the DLL.
        /// Every path that frees the library also resets this field to 0.
        /// </summary>
        private static int _hDLL = 0;
        private const string cDllFileName = "dsslcw.dll";
        /// <summary>
        /// Export ordinals. The first export hands back the license-check function, and the second
        /// is a dispatcher that returns trial functions selected by dllFuncNo.
        /// </summary>
        private const int cGetFunctionNumber = 35;
        private const int cGetFreeTrialFunctionNumber = 59;
        private static dlgGetFunction GetFunction;
        private static dlgCheckLicense CheckLicense;
        private static dlgGetTrialFunction GetTrialsFunction;
        /// <summary>
        /// The trial delegates stay null when the DLL gives no address for them, and each caller
        /// tests for null before calling.
        /// </summary>
        private static dlgFuncType _funcFreeTrialCheck;
        private static dlgFuncType1 _funcFreeTrialLastDate;
        private static dlgFuncType1 _funcFreeTrialElapsedDays;
        private static dlgFuncType2 _funcInstallDate;

        private enum enumSelectflg { first = 1 }
        /// <summary>
        /// Column order of a row in the console's account list: account 0, PC name 1, status 2,
        /// access date 3, module name 4.
        /// </summary>
        private enum enumListFocusSubItemIndex { account, pcname, status, accessdate, moduleName }
        public enum enumOutListStatus { AllUsers, OfflineUsers, OnlineUsers }
        public enum enumOperatingMode { LicensedMode, FreeTrialMode, TrialPeriodOver, InvalidLicense }
        /// <summary>
        /// Result of CheckLicenseKey: FreeTrial for an empty key, Normal for a key that passes the
        /// DLL hash, and InvalidKey otherwise.
        /// </summary>
        public enum enumLicenseCheckResult { Normal, FreeTrial, InvalidKey }
        /// <summary>
        /// Result of ReadLicenseDat; ErrFileOpen is returned only for an empty path.
        /// </summary>
        public enum enumLicenseDatResult { Succsess, ErrFileOpen, ErrInvalidFormat, ErrInternal }

        /// <summary>
        /// Receives the ASCII bytes of a license key and returns the DLL's verdict.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate bool dlgCheckLicense(byte[] buf);
        /// <summary>
        /// Fills strChkDat with the address of the license-check function.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate int dlgGetFunction(ref IntPtr strChkDat);
        /// <summary>
        /// Takes a dllFuncNo selector and fills strChkDat with the matching function address;
        /// InitializeDll treats an address that is still zero as not available.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate int dlgGetTrialFunction(uint funcNum, ref IntPtr strChkDat);
        // required functions
        private delegate int dlgFuncType();
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate int dlgFuncType1(ref int lastSpan);
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate int dlgFuncType2(ref System.Int64 date);

        /// <summary>
        /// Return codes of the trial check function. CheckOperatingMode maps any value outside
        /// these three to InvalidLicense.
        /// </summary>
        private enum FreeTrialResult : uint
        {
            // 戻り値
            OK = 0,         // OK
            Fatal = 0x80004005, // Fatal Error
            TrialOver = 0x80040170  // トライアル期間終了
        }

        /// <summary>
        /// Selectors passed to GetTrialsFunction. Only eFreeTrialChk, eFreeTrialLastDate,
        /// eFreeTrialElapsedDays and eInstallDate are requested in this class.
        /// </summary>
        private enum dllFuncNo : uint
        {
            eFreeTrialChk = 0,
            eFreeTrialInstall = 1,
            eInstall = 2,
            eWorkGroupChk = 3,
            eUninstall = 4,
            eCleanup = 5,
            eRegisterServer = 6,
            eUnregisterServer = 7,
            eWorkGroupModeOk = 8,
            eFreeTrialLastDate = 9,
            eWorkGroupLastDate = 10,
            eInstallDate = 11,
            eExtendTrialPeriod = 12,
            eFreeTrialElapsedDays = 13
        }
        #endregion

        #region property
        /// <summary>
        /// Empty until Initialize finds the install key, and both help handlers show nothing while
        /// it is empty.
        /// </summary>
        public string HelpFilePath { get { return _strHelpFilePath; } }
        /// <summary>
        /// The View handlers set this to match the list filter they ask the active console to
        /// apply.
        /// </summary>
        public enumOutListStatus OutAccountType { get { return _enumOutAccountType; } set { _enumOutAccountType = value; } }
        private string _strHelpFilePath = "";
        /// <summary>
        /// Fixed module names, the same in every display language, that ActionDelAccount_Click
        /// sends for R6 rows instead of the translated text.
        /// </summary>
        public string DictationModuleNameR6 { get { return cDICTATION_MODULE_R6; } }
        public string TranscriptionModuleNameR6 { get { return cTRANSCRIPTION_MODULE_R6; } }
        #endregion

        #region Public variable
        /// <summary>
        /// Each flag starts true. The constructor sets one of them to false when it stops early at
        /// the glossary, license or login stage, and that early stop also skips clsCon.Show().
        /// </summary>
        public bool GlossaryInitFlg = true;
        public bool LicenseKeyFlg = true;
        public bool PasswordFlg = true;
        #endregion

        #region Private variable
        //クラスローカル
        private LAFrmRegistration clsReg;
        private LAFrmVersionInfo clsVersion;
        private LAOptionForm clsOption;

        /// <summary>
        /// Port number passed to every console child that this form creates.
        /// </summary>
        private int _intPort;
        private enumOutListStatus _enumOutAccountType;
        /// <summary>
        /// Holds the name from the login dialog, or "Admin" when no login is required. It stays
        /// empty when the login check is skipped after UnauthorizedAccessException, and it is
        /// handed to the user settings dialog.
        /// </summary>
        private string _appLoginUser = "";
        /// <summary>
        /// Makes GetStringFromRegist show the registry SecurityException message only once per
        /// form.
        /// </summary>
        private bool _blnDspSecurityExceptionMsg;

        private const string cDICTATION_MODULE_R6 = "Dictation Module R6";
        private const string cTRANSCRIPTION_MODULE_R6 = "Transcription Module R6";
        #endregion

        #region public Class variable
        /// <summary>
        /// Console child that most handlers act on. It is reassigned from ActiveMdiChild on
        /// activation and in most handlers, so it is null while no child is active.
        /// </summary>
        public LAFrmConsole clsCon;
        public LAComBase clsCombase;
        #endregion

        #region 初期化処理
        /// <summary>
        /// The steps run in a fixed order. The glossary comes before any translated text, and the
        /// DLL is loaded before LicenseCheck because the checks call its functions. The first
        /// console child is created before the license prompt but is shown only after the license
        /// and login stages pass.
        /// </summary>
        public LAFrmMain(int intPortNum)
        {
            InitializeComponent();
            // The window icon is made from a bitmap resource through an icon handle, and the
            // bitmap is disposed once the icon is set.
            Bitmap tmpBitmap = LicenseAccountConsole.Properties.Resources._001_32;
            this.Icon = System.Drawing.Icon.FromHandle(tmpBitmap.GetHicon());
            tmpBitmap.Dispose();

            _intPort = intPortNum;
            //DSS共通部品インスタンス化
            clsCombase = new LAComBase();
            // When the glossary fails, nothing else is set up: no DLL, no console, and the menus
            // keep their designer text.
            if (clsCombase.InitFlg != true)
            {
                GlossaryInitFlg = false;
                return;
            }
            Initialize();

            // The result is not checked here. If loading fails, CheckHash retries the load and the
            // trial check delegate stays null, so CheckOperatingMode reports InvalidLicense.
            InitializeDll();

            //初期化処理
            clsCon = new LAFrmConsole(this, false, _intPort);

            // LicenseCheck may show the trial question and the serial-number dialog before it
            // returns.
            enumOperatingMode _opeMode = LicenseCheck();
            if (_opeMode == enumOperatingMode.InvalidLicense)
            {
                MessageBox.Show(
                    clsCombase.strSYSERRC10
                    , clsCombase.strSYSmessageLicenseTitle
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error);
                // The DLL is released because the form will not be used, and clearing the handle
                // lets a later CheckHash load it again.
                if (_hDLL != 0)
                {
                    FreeLibrary(_hDLL);
                    _hDLL = 0;
                }
                LicenseKeyFlg = false;
                return;
            }

            try
            {
                // セキュリティ設定のCLSIDはコクリエーション設定と同じで良い
                AppUserList list = new AppUserList("CLSID\\{400D9B32-3300-41AD-9521-6D4CF055464B}\\ProgID");
                // The user list is read from the registry path above, and a login dialog is shown
                // only when that list says authentication is needed.
                if (list.IsNeedAuth())
                {
                    bool loginOk = false;
                    using (AppLoginDialog dialog = new AppLoginDialog(this, list))
                    {
                        dialog.StartPosition = FormStartPosition.CenterScreen;
                        DialogResult dlgResult = dialog.ShowDialog();
                        if (dlgResult == DialogResult.OK)
                        {
                            // The user name of a successful login is kept so that the security
                            // settings dialog opens for that user.
                            _appLoginUser = dialog.UserInfo.UserName;
                            loginOk = true;
                        }
                    }
                    // A cancelled or failed login frees the DLL and stops construction with
                    // PasswordFlg false.
                    if (loginOk == false)
                    {
                        if (_hDLL != 0)
                        {
                            FreeLibrary(_hDLL);
                            _hDLL = 0;
                        }
                        PasswordFlg = false;
                        return;
                    }
                }
                else
                {
                    // With no login set up, the session runs under the built-in name "Admin".
                    _appLoginUser = "Admin";
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Without administrator rights the login is skipped only while none is set up (the Admin entry
                // could not be written); a login that is set up, or can't be read, ends the start as a failed login.
                bool loginSetUp = true;
                try
                {
                    // A registry SecurityException while probing this key leaves loginSetUp true.
                    loginSetUp = Registry.ClassesRoot.OpenSubKey("CLSID\\{400D9B32-3300-41AD-9521-6D4CF055464B}\\ProgID\\Data0") != null;
                }
                catch (SecurityException)
                {
                }
                // Administrators continue without any login name, so _appLoginUser stays empty.
                if (!IsAnAdministrator() && loginSetUp)
                {
                    if (_hDLL != 0)
                    {
                        FreeLibrary(_hDLL);
                        _hDLL = 0;
                    }
                    PasswordFlg = false;
                    return;
                }
            }

            // Reached only when the license and login stages have not returned early.
            clsCon.Show();
        }
        #endregion

        #region 終了時処理
        /// <summary>
        /// Because the class lists IDisposable again, calls made through that interface map to this
        /// method. It frees the shared DLL and resets the handle so that a later CheckHash can
        /// reload it.
        /// </summary>
        public void Dispose()
        {
            if (_hDLL != 0)
            {
                FreeLibrary(_hDLL);
                _hDLL = 0;
            }

            LMOptionConfiguration clsOption = LMOptionConfiguration.getInstance();
        }
        #endregion
        #region common subroutine
        /// <summary>
        /// Copies the translated captions from clsCombase onto the menus and toolbar, then works
        /// out the path of the help file.
        /// </summary>
        private void Initialize()
        {
            // The window title carries the machine name, for example "<title> - PC1".
            this.Text = clsCombase.FormNameMainTitel + " - " + System.Environment.MachineName;

            FileTSItem.Text = clsCombase.toolbarFile;
            FileLR.Text = clsCombase.toolbarFile_LR;
            FileExit.Text = clsCombase.toolbarFile_EXIT;
            FileExport.Text = clsCombase.toolbarFile_Export;
            FileOption.Text = clsCombase.toolbarFile_Option;


            SecuritytoolStripMenuItem.Text = clsCombase.strSecurity;
            ActionTMItem.Text = clsCombase.toolbarAction;
            ActionDelAccount.Text = clsCombase.toolbarActionDelAccount;
            ActionRefresh.Text = clsCombase.toolbarActionRefresh;
            ViewTSItem.Text = clsCombase.toolbarView;
            ViewAllUsers.Text = clsCombase.toolbarViewAllUsers;
            ViewOnlineUsers.Text = clsCombase.toolbarViewOnlineUsers;
            ViewOfflineUsers.Text = clsCombase.toolbarViewOfflineUsers;
            ViewLargeIcons.Text = clsCombase.toolbarViewLargeIcons;
            ViewSmallIcons.Text = clsCombase.toolbarViewSmallIcons;
            ViewList.Text = clsCombase.toolbarViewList;
            ViewDetail.Text = clsCombase.toolbarViewDetail;
            WindowTSItem.Text = clsCombase.toolbarWindow;
            WindowNewWindow.Text = clsCombase.toolbarWindowNewWindow;
            WindowCascade.Text = clsCombase.toolbarWindowCascade;
            WindowTH.Text = clsCombase.toolbarWindowTH;
            WindowArrangeIcons.Text = clsCombase.toolbarWindowArrangeIcons;
            HelpTSItem.Text = clsCombase.toolbarHelp;
            HelpContents.Text = clsCombase.toolbarHelpContents;
            HelpAboutLicense.Text = clsCombase.toolbarHelpAbout;
            HelpInputSerial.Text = clsCombase.toolbarHelpInputSerial;
            legalNoticeMenuItem.Text = clsCombase.toolbarHelpLegalNotices;
            trademarksMenuItem.Text = clsCombase.toolbarHelpTrademarks;
            thirdPartySoftwareMenuItem.Text = clsCombase.toolbarHelpThirdPartySoftware;

            //ToolStripの翻訳
            TSbtnBack.Text = clsCombase.toolStripButtonBack;
            TSbtnForward.Text = clsCombase.toolStripButtonForward;
            TSbtnShowHideSwitch.Text = clsCombase.toolStripButtonShowHideSwitch;
            TSbtnRefresh.Text = clsCombase.toolStripButtonRefresh;
            TSbtnExportList.Text = clsCombase.toolStripButtonExportList;
            TSbtnHelp.Text = clsCombase.toolStripButtonHelp;
            // The status label starts empty.
            Statuslbl.Text = null;

            // help file path setting
            try
            {
                string strPath;
                // When the key is missing, _strHelpFilePath stays empty, which disables both help
                // handlers.
                RegistryKey regKeyLicenseMgr = Registry.LocalMachine.OpenSubKey(cREGKEY_LMINSTALL);
                if (regKeyLicenseMgr != null)
                {
                    strPath = regKeyLicenseMgr.GetValue(cREGVAL_PATH).ToString();
                    // ライセンスマネージャのパス内の、求められた言語のヘルプファイルのフルパス生成
                    _strHelpFilePath = System.IO.Path.Combine(strPath, cLANGUAGEPATH);
                    // For an install path C:\LM this gives
                    // C:\LM\i18n\<language>\LicenseManager.chm, and the fallback below gives
                    // C:\LM\i18n\ENU\LicenseManager.chm.
                    string currentDir = Path.Combine(_strHelpFilePath, clsCombase.GlossaryLibApi.GetInitLanguage());
                    string helpFilePath = Path.Combine(currentDir, cHELPFILEPATH);
                    if (System.IO.File.Exists(helpFilePath) == true)
                    {
                        _strHelpFilePath = helpFilePath;
                    }
                    else
                    {
                        // なければ英国語でのヘルプファイルを用いる
                        _strHelpFilePath = Path.Combine(_strHelpFilePath, "ENU\\LicenseManager.chm");
                        System.IO.File.Exists(_strHelpFilePath);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the license DLL once and binds its functions into the static delegates. It returns
        /// true while the DLL stays loaded, including when some trial functions are missing, and
        /// false after a failed load or after any exception has released it.
        /// </summary>
        private static bool InitializeDll()
        {
            try
            {
                // ライセンスチェックDLLを開放せずに、ライセンスチェック関数を再度取得しない
                if (_hDLL != 0)
                    return true;

                // The DLL is loaded by file name, so the Windows DLL search order decides which
                // copy is used.
                _hDLL = LoadLibrary(cDllFileName);
                if (_hDLL == 0)
                    return false;

                // GetFunction is called once only to get the address of the check function, and
                // its int return value is ignored.
                IntPtr tmpFunctionRef = GetProcAddress(_hDLL, cGetFunctionNumber);
                GetFunction = (dlgGetFunction)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef, typeof(dlgGetFunction));
                IntPtr tmpFunctionRef1 = IntPtr.Zero;
                GetFunction(ref tmpFunctionRef1);
                // CheckLicense must be bound before any trial lookup, because CheckHash depends
                // only on it.
                CheckLicense = (dlgCheckLicense)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef1, typeof(dlgCheckLicense));

                // FreeTrial関連の関数
                tmpFunctionRef = GetProcAddress(_hDLL, cGetFreeTrialFunctionNumber);
                // Each trial function comes from the same dispatcher, selected by a dllFuncNo
                // value and returned through the ref pointer.
                GetTrialsFunction = (dlgGetTrialFunction)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef, typeof(dlgGetTrialFunction));
                tmpFunctionRef1 = IntPtr.Zero;
                GetTrialsFunction((uint)dllFuncNo.eFreeTrialChk, ref tmpFunctionRef1);
                // A zero address ends the binding with success. The DLL stays loaded and the
                // remaining trial delegates are not bound in this call.
                if (tmpFunctionRef1 == IntPtr.Zero) return true;
                _funcFreeTrialCheck = (dlgFuncType)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef1, typeof(dlgFuncType));
                IntPtr tmpFunctionRef2 = IntPtr.Zero;
                GetTrialsFunction((uint)dllFuncNo.eFreeTrialLastDate, ref tmpFunctionRef2);
                if (tmpFunctionRef2 == IntPtr.Zero) return true;
                _funcFreeTrialLastDate = (dlgFuncType1)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef2, typeof(dlgFuncType1));
                IntPtr tmpFunctionRef3 = IntPtr.Zero;
                GetTrialsFunction((uint)dllFuncNo.eFreeTrialElapsedDays, ref tmpFunctionRef3);
                if (tmpFunctionRef3 == IntPtr.Zero) return true;
                _funcFreeTrialElapsedDays = (dlgFuncType1)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef3, typeof(dlgFuncType1));
                IntPtr tmpFunctionRef4 = IntPtr.Zero;
                GetTrialsFunction((uint)dllFuncNo.eInstallDate, ref tmpFunctionRef4);
                if (tmpFunctionRef4 == IntPtr.Zero) return true;
                _funcInstallDate = (dlgFuncType2)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(tmpFunctionRef4, typeof(dlgFuncType2));
            }
            catch (System.Exception)
            {
                // Any exception, such as a zero address from GetFunction making
                // GetDelegateForFunctionPointer throw, releases the DLL so that the method returns
                // false.
                if (_hDLL != 0)
                {
                    FreeLibrary(_hDLL);
                    _hDLL = 0;
                }
            }
            return (_hDLL != 0) ? true : false;
        }
        #endregion

        #region license check
        /// <summary>
        /// Turns the current mode into the start-up flow. LicensedMode and FreeTrialMode are
        /// returned at once, and LicensedMode also hides the serial-number menu item. The other
        /// modes offer the serial dialog, which gives LicensedMode on OK and TrialPeriodOver on
        /// cancel.
        /// </summary>
        private enumOperatingMode LicenseCheck()
        {
            enumOperatingMode opeMode = this.CheckOperatingMode();
            switch (opeMode)
            {
                case enumOperatingMode.LicensedMode:
                    HelpInputSerial.Visible = false;
                    return opeMode;
                case enumOperatingMode.FreeTrialMode:
                    return opeMode;
                case enumOperatingMode.TrialPeriodOver:
                    // Without the elapsed-days function, the question is skipped and the serial
                    // dialog opens directly.
                    if (_funcFreeTrialElapsedDays != null)
                    {
                        // Starts at 60, so a value the function leaves unchanged shows only the
                        // first message. For example, 30 elapsed days adds the second message,
                        // while 60 or more does not.
                        int trialResultOver = 60;
                        string msg;
                        // 関数実行
                        _funcFreeTrialElapsedDays(ref trialResultOver);
                        //  体験版の有効期間チェック
                        if (trialResultOver > 59)
                        {
                            msg = clsCombase.strSYSERRC11;
                        }
                        else
                        {
                            msg = clsCombase.strSYSERRC11 + Environment.NewLine
                                + Environment.NewLine + clsCombase.strSYSERRC12;
                        }
                        // Yes goes on to the serial dialog, and No keeps TrialPeriodOver.
                        DialogResult _ret = MessageBox.Show(
                            msg
                            , clsCombase.strSYSmessageLicenseTitle
                            , MessageBoxButtons.YesNo
                            , MessageBoxIcon.Question);
                        if (_ret == DialogResult.No)
                        {
                            return opeMode;
                        }
                    }
                    break;
                // An invalid license goes straight to the serial dialog.
                case enumOperatingMode.InvalidLicense:
                    break;
                default:
                    break;
            }

            using (LAFrmInputSerial frmInputSerial = new LAFrmInputSerial(this))
            {
                if (frmInputSerial.ShowDialog() == DialogResult.OK)
                {
                    HelpInputSerial.Visible = false;
                    return enumOperatingMode.LicensedMode;
                }
                else
                {
                    // Cancelling returns TrialPeriodOver even when the mode was InvalidLicense.
                    return enumOperatingMode.TrialPeriodOver;
                }
            }
        }
        #endregion
        #region legal notice方法
        /// <summary>
        /// Opens the text file with the shell's default handler. The file's existence is not
        /// checked, so a missing file surfaces as an exception that the menu handler swallows.
        /// </summary>
        private void ShowTrademarks()
        {
            string path = GetLegalNoticeFilePath("Trademarks.txt");
            if (string.IsNullOrEmpty(path))  return;
            Process.Start(path);
        }
        private void ShowThirdPartySoftware()
        {
            string path = GetLegalNoticeFilePath("ThirdPartySoftware.txt");
            if (string.IsNullOrEmpty(path)) return;
            Process.Start(path);
        }

        public string GetLegalNoticeFilePath(string legalNoticeFileName)
        {
            try
            {
                string strPath;
                using (RegistryKey regKeyLicenseMgr = Registry.LocalMachine.OpenSubKey(cREGKEY_LMINSTALL))
                {
                    if (regKeyLicenseMgr == null) return string.Empty;
                    strPath = regKeyLicenseMgr.GetValue(cREGVAL_PATH).ToString();
                }
                // ライセンスマネージャのパス内の、legal noticeの生成
                strPath = Path.Combine(strPath, cLANGUAGEPATH);
                strPath = Path.Combine(strPath, clsCombase.GlossaryLibApi.GetInitLanguage());
                strPath = Path.Combine(strPath, legalNoticeFileName);
                return strPath;

            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        #endregion
        #region event handler
        private void FrmMain_MdiChildActivate(object sender, System.EventArgs e)
        {
            // Refreshes the toolbar state from whichever console just became active.
            clsCon = (LAFrmConsole)ActiveMdiChild;

            if (clsCon == null)
                return;

            if (clsCon != null)
            {
                clsCon.ConsoleActivate();
            }

            //+++履歴ボタン更新+++
            if (clsCon.GetSelectCount() <= (int)enumSelectflg.first)
            {
                // Back is enabled only when the history holds more than one selection, that is, a
                // count above enumSelectflg.first, which is 1.
                TSbtnBack.Enabled = false;
            }
            else
            {
                TSbtnBack.Enabled = true;
            }

            // アクティブなチャイルドがMATXで、そのインスタンス数が制限値に以下であれば進むボタンをOFFとする
            if (clsCon.GetSelectCount() == clsCon.GetMaxSelectCount() ||
                (clsCon.GetMaxSelectCount() > clsCon.intMaxSelectCntLenge && clsCon.GetSelectCount() == clsCon.intMaxSelectCntLenge))
            {
                // Forward is disabled at the end of the history, or at intMaxSelectCntLenge when
                // the history is longer than that. For example, with a maximum of 12 and a limit
                // of 10, a count of 10 disables it.
                TSbtnForward.Enabled = false;
            }
            else
            {
                TSbtnForward.Enabled = true;
            }

            // ウィンドウの数が最大値に達していたら
            for (int intFrmCnt = 0; intFrmCnt <= MdiChildren.Length - 1; intFrmCnt++)
            {
                // Enables New Window again when a child is being disposed and the child count is
                // within cMAXCREATE.
                if (MdiChildren[intFrmCnt].Disposing == true && MdiChildren.Length <= cMAXCREATE)
                {
                    // ULⅡ生成可能エリア表示
                    WindowNewWindow.Enabled = true;
                }
            }
        }


        private void FileTSItem_DropDownOpened(System.Object sender, System.EventArgs e)
        {
            // The license is checked again each time the File menu opens, so registration is
            // offered only in licensed or free-trial mode.
            if (CheckOperatingMode() == enumOperatingMode.TrialPeriodOver
                || CheckOperatingMode() == enumOperatingMode.InvalidLicense)
            {
                FileLR.Enabled = false;
            }
            else
            {
                FileLR.Enabled = true;
            }
        }

        private void FileLR_Click(System.Object sender, System.EventArgs e)
        {
            // Disabled while the dialog runs; the next time the File menu opens, its state is
            // worked out again.
            FileLR.Enabled = false;
            clsReg = new LAFrmRegistration(this);
            clsReg.ShowDialog();
        }

        private void FileExport_Click(System.Object sender, System.EventArgs e)
        {
            ExecuteExportAccountList();
        }

        private void SecuritytoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 管理者権限チェック
            if (IsAnAdministrator())
            {
                using (AppUserSettingDialog dialog = new AppUserSettingDialog(this, _appLoginUser))
                {
                    dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    dialog.ShowDialog(this);

                    // 終了後、ログイン名を更新
                    string tmpuser = dialog.LoginUser;
                    // The comparison ignores case, so a change from "admin" to "ADMIN" keeps the
                    // stored spelling.
                    if (_appLoginUser.ToUpper() != tmpuser.ToUpper())
                    {
                        _appLoginUser = tmpuser;
                    }
                }
            }
            else
            {
                MessageBox.Show(
                    clsCombase.strMustHaveAdminPriv
                    , clsCombase.strSYSmessageLicenseTitle
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
            }
        }


        private void FileOption_Click(object sender, EventArgs e)
        {
            // A new options form is created for each click.
            clsOption = new LAOptionForm(this);

            clsOption.ShowOptionDialog();
        }

        private void FileExit_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Deletes the focused account through the service, using the active console. Nothing
        /// happens when no row is focused.
        /// </summary>
        public void ActionDelAccount_Click(object sender, System.EventArgs e)
        {
            string strAccName;
            string strPc;
            string strStatus;
            string strModuleName = "";

            clsCon = (LAFrmConsole)ActiveMdiChild;

            if (clsCon.lvwAccount.FocusedItem !=null)
            { 

                // The cells are read by the column positions in enumListFocusSubItemIndex.
                strAccName = clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.account].Text;
                strPc = clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.pcname].Text;
                strStatus = clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.status].Text;
                // For R6 lists, the translated module text is mapped back to its fixed name. When
                // neither translated name matches, strModuleName stays empty.
                if (clsCon.IsR6Selected() == true)
                {
                    if (clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.moduleName].Text.CompareTo(clsCombase.ModuleNameDictation) == 0)
                    {
                        strModuleName = cDICTATION_MODULE_R6;
                    }
                    else if (clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.moduleName].Text.CompareTo(clsCombase.ModuleNameTranscription) == 0)
                    {
                        strModuleName = cTRANSCRIPTION_MODULE_R6;
                    }
                }
                else
                {
                    // For other lists, the displayed module text is sent as it is.
                    strModuleName = clsCon.lvwAccount.FocusedItem.SubItems[(int)enumListFocusSubItemIndex.moduleName].Text;
                }
                StringBuilder sbRequestXml = CreateComDelRegAccount(strAccName, strPc, strStatus, strModuleName);
                // When the send fails, the method returns without refreshing.
                if (clsCon.StartConnectToService(sbRequestXml, false) == false)
                    return;

                // The list is reloaded only when the service result check passes.
                if (clsCon.GetResultCHK() == true)
                {
                    clsCon.RefreshList();
                }
            }
        }


        private void ActionRefresh_Click(System.Object sender, System.EventArgs e)
        {
            // Every MDI child is cast to LAFrmConsole and reloaded with true.
            System.Windows.Forms.Form[] ArrayVisible = MdiChildren;
            for (int i = 0; i <= ArrayVisible.Length - 1; i++)
            {
                LAFrmConsole frm = (LAFrmConsole)ArrayVisible[i];
                frm.RefreshList(true);
            }
        }


        private void ViewAllUsers_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            // The chosen filter is stored first, so OutAccountType matches the list the console
            // shows.
            this._enumOutAccountType = enumOutListStatus.AllUsers;
            clsCon.ListAllUsers();
        }

        private void ViewOnlineUsers_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            this._enumOutAccountType = enumOutListStatus.OnlineUsers;
            clsCon.ListOnlineUsers();
        }


        private void ViewOfflineUsers_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            this._enumOutAccountType = enumOutListStatus.OfflineUsers;
            clsCon.ListOfflineUsers();
        }


        private void ViewLargeIcons_Click(System.Object sender, System.EventArgs e)
        {
            // The four view-mode handlers only forward to the active console.
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.ListViewChgLargeIcon();
        }

        private void ViewSmallIcons_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.ListViewChgSmallIcon();
        }

        private void ViewList_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.ListViewChgList();
        }


        private void ViewDetail_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.ListViewChgDetails();
        }

        private void WindowNewWindow_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The second argument is true here and false for the first console that the
                // constructor creates.
                LAFrmConsole frm = new LAFrmConsole(this, true, _intPort);
                frm.Show();
            }
            catch (System.Reflection.TargetInvocationException exc)
            {
                // Only a TargetInvocationException from creating the console is shown as a
                // message; other exceptions are not caught here.
                MessageBox.Show(
                    exc.Message
                    , clsCombase.strSYSmessageLicenseTitle
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error);
            }
            
            // ウィンドウの制限数に達したら
            if (MdiChildren.Length >= cMAXCREATE)
            {
                // 新規ウィンドウ生成禁止
                WindowNewWindow.Enabled = false;
            }
        }

        private void WindowCascade_Click(System.Object sender, System.EventArgs e)
        {
            // The three layout handlers arrange the MDI children with the matching MdiLayout.
            LayoutMdi(MdiLayout.Cascade);
        }

        private void WindowTH_Click(System.Object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void WindowArrangeIcons_Click(System.Object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.ArrangeIcons);
        }

        private void HelpTSItem_DropDownOpened(System.Object sender, System.EventArgs e)
        {
        }

        private void HelpContents_Click(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(_strHelpFilePath) == false)
            {
                // Opens the help topic whose ID the active console reports, so the help follows
                // the current view.
                Help.ShowHelp((System.Windows.Forms.Control)this, _strHelpFilePath, HelpNavigator.TopicId, clsCon.GetContextID().ToString());
            }
        }

        private void trademarksMenuItem_Click(object sender, EventArgs e)
        {
            // Any exception from opening the file is swallowed, so a missing legal-notice file
            // does nothing.
            try
            {
                ShowTrademarks();
            }
            catch (Exception)
            {
            }
        }

        private void thirdPartySoftwareMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ShowThirdPartySoftware();
            }
            catch (Exception)
            {
            }
        }                

        private void HelpAboutLicense_Click(System.Object sender, System.EventArgs e)
        {
            //クラスローカル宣言、メモリ解放
            clsVersion = new LAFrmVersionInfo(this);

            clsVersion.ShowDialog();
        }

        private void HelpInputSerial_Click(System.Object sender, System.EventArgs e)
        {
            // After a key is accepted, the menu item is hidden and every console is reloaded
            // through ActionRefresh_Click.
            using (LAFrmInputSerial frmInputSerial = new LAFrmInputSerial(this))
            {
                if (frmInputSerial.ShowDialog() == DialogResult.OK)
                {
                    HelpInputSerial.Visible = false;
                    ActionRefresh_Click(sender, e);
                }
            }
        }
        #endregion

        #region ToolStip click event

        /// <summary>
        /// 履歴戻るぼたん
        /// </summary>
        private void TSbtnBack_Click(System.Object sender, System.EventArgs e)
        {
            // Both history buttons forward to the active console; their enabled state is set in
            // FrmMain_MdiChildActivate.
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.BackHistory();
        }

        /// <summary>
        /// 履歴進むぼたん
        /// </summary>
        private void TSbtnForward_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.ForwardHistory();
        }

        /// <summary>
        /// ツリーView表示、非表示
        /// </summary>
        private void TSbtnShowHideSwitch_Click(System.Object sender, System.EventArgs e)
        {
            clsCon = (LAFrmConsole)ActiveMdiChild;
            clsCon.TreeViewShowHideSwitch();
        }

        /// <summary>
        /// 更新ボタン
        /// </summary>
        private void TSbtnRefresh_Click(System.Object sender, System.EventArgs e)
        {
            // Same effect as Action > Refresh: every console is reloaded.
            ActionRefresh_Click(sender, e);
        }

        /// <summary>
        /// 表示のエクスポートボタンを押したとき
        /// </summary>
        private void TSbtnExportList_Click(System.Object sender, System.EventArgs e)
        {
            ExecuteExportAccountList();
        }

        /// <summary>
        /// ヘルプ
        /// </summary>
        private void TSbtnHelp_Click(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(_strHelpFilePath) == false)
            {
                Help.ShowHelp((System.Windows.Forms.Control)this, _strHelpFilePath, HelpNavigator.TopicId, clsCon.GetContextID().ToString());
            }
        }


        #endregion

        #region subroutine

        /// <summary>
        /// サーバ接続のためのxml文字列郡生成
        /// </summary>
        private System.Text.StringBuilder CreateComDelRegAccount(string strName, string strPc, string strStatus, string strModule)
        {
            // Builds a del_reg_account request from one list row, where strPc holds "<pc>
            // (<address>)".
            var sbRequest = new System.Text.StringBuilder();
            int intPcIndex;
            string strIP;
            string strPort;

            // For "PC1 (HOST2)": "(" is at index 4, so the start is 5; ")" is at 10, so the length
            // is 5 and strIP is "HOST2"; strPc becomes "PC1", cut at " (" (index 3). The text must
            // contain " (", otherwise IndexOf gives -1 and Substring throws.
            intPcIndex = strPc.IndexOf("(") + cINDEXOFPOSITION;
            int intLenght = strPc.IndexOf(")") - intPcIndex;
            strIP = strPc.Substring(intPcIndex, intLenght);
            strPort = "0";
            strPc = strPc.Substring(0, strPc.IndexOf(" ("));

            // The translated status text maps to a code: connected gives "01", disconnected gives
            // "10", and anything else gives "00".
            if (strStatus == clsCombase.DispConnect)
            {
                strStatus = "01";
            }
            else if (strStatus == clsCombase.DispDisconnect)
            {
                strStatus = "10";
            }
            else
            {
                strStatus = "00";
            }


            // Values taken from the row are escaped with SecurityElement.Escape. The port is
            // always "0" and the status is one of three fixed codes, so those two go in unescaped.
            sbRequest.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sbRequest.Append("<dss_service revision=\"0001\">");
            sbRequest.Append("<request name=\"del_reg_account\"/>");
            sbRequest.Append("<data>");
            sbRequest.Append("<acc>");
            sbRequest.Append("<name>" + System.Security.SecurityElement.Escape(strName) + "</name>");
            sbRequest.Append("<pc>" + System.Security.SecurityElement.Escape(strPc) + "</pc>");
            sbRequest.Append("<ip_address>" + System.Security.SecurityElement.Escape(strIP) + "</ip_address>");
            sbRequest.Append("<port>" + strPort + "</port>");
            sbRequest.Append("<module>" + System.Security.SecurityElement.Escape(strModule) + "</module>");
            sbRequest.Append("<status>" + strStatus + "</status>");
            sbRequest.Append("</acc>");
            sbRequest.Append("</data>");
            sbRequest.Append("</dss_service>");

            return sbRequest;

        }

        #region アクセス権リスト出力
        /// <summary>
        /// Asks for a target file with the glossary's filter and lets the console write its list
        /// there as CSV.
        /// </summary>
        private void ExecuteExportAccountList()
        {
            //ダイアログが開くか、不惑の出力先を判断するのに必要
            SaveFileDialog sfdChkDlg = new SaveFileDialog();

            sfdChkDlg.Filter = clsCombase.SDFilter;
            sfdChkDlg.RestoreDirectory = true;

            //ダイアログを開き、OKボタン押下時
            if (sfdChkDlg.ShowDialog() == DialogResult.OK)
            {
                // Writes through clsCon, the console assigned last, rather than reading
                // ActiveMdiChild again.
                clsCon.WriteCSV(sfdChkDlg.FileName);
            }

            // The dialog is disposed whether or not a file was chosen.
            sfdChkDlg.Dispose();
        }
        #endregion


        /// <summary>
        /// レジストリの読み込み
        /// </summary>
        private string GetStringFromRegist(string strRegistPath, string strReadValue)
        {
            // Returns null when the key or the value is missing or reading fails, and
            // CheckOperatingMode then treats a null key as a free trial.
            String dat = null;
            try
            {
                // The key is opened read-only.
                RegistryKey regkey = Registry.LocalMachine.OpenSubKey(strRegistPath, false);
                if (regkey != null)
                {
                    object io = regkey.GetValue(strReadValue);
                    if (io != null)
                    {
                        dat = Convert.ToString(io);
                    }
                    regkey.Close();
                }

            }
            catch (System.Security.SecurityException exc)
            {
                // A registry permission error is reported once. Every later failure returns null
                // silently, as other exceptions do.
                if (_blnDspSecurityExceptionMsg == false)
                {
                    System.Windows.Forms.MessageBox.Show(
                        exc.Message
                        ,clsCombase.strSYSmessageLicenseTitle
                        , System.Windows.Forms.MessageBoxButtons.OK
                        , System.Windows.Forms.MessageBoxIcon.Error
                    );
                    _blnDspSecurityExceptionMsg = true;
                }
            }
            catch (Exception)
            {
            }
            return dat;
        }

        /// <summary>
        /// ライセンスキーのハッシュチェック
        /// </summary>
        public static bool CheckHash(string strLicenseKey)
        {
            // Static and callable before any form exists. It loads the DLL when it is not yet
            // loaded or was freed, and returns false when loading fails or the call throws.
            bool retResult = false;
            try
            {
                if (InitializeDll())
                {
                    byte[] buf = new byte[1024];
                    // Encoding.ASCII turns each non-ASCII character into "?" before the DLL sees
                    // the key.
                    buf = System.Text.Encoding.ASCII.GetBytes(strLicenseKey);
                    retResult = CheckLicense(buf);
                }
            }
            catch (Exception)
            {
                retResult = false;
            }
            return retResult;
        }
        /// <summary>
        /// ライセンスキーチェック
        /// </summary>
        public enumLicenseCheckResult CheckLicenseKey(string strLicenseKey)
        {
            // For a non-empty key, the checks run in order: a length of exactly 20, the prefix
            // "RL2", characters 8 to 15 not equal to "09999999", and then the DLL hash. Failing
            // any of them gives InvalidKey.
            enumLicenseCheckResult retResult = enumLicenseCheckResult.InvalidKey;
            try
            {
                if (string.IsNullOrEmpty(strLicenseKey))
                {
                    // An empty or missing key means the product runs as a free trial.
                    retResult = enumLicenseCheckResult.FreeTrial;
                }
                else
                {
                    if (strLicenseKey.Length != 20)
                    {
                        retResult = enumLicenseCheckResult.InvalidKey;
                    }
                    else if (strLicenseKey.Substring(0, 3) != "RL2")
                    {
                        retResult = enumLicenseCheckResult.InvalidKey;
                    }
                    // ライセンスID不正
                    else if (strLicenseKey.Substring(8, 8) == "09999999")
                    {
                        retResult = enumLicenseCheckResult.InvalidKey;
                    }
                    else if (CheckHash(strLicenseKey))
                    {
                        // Only a passing hash reaches Normal. A well-formed key that the DLL
                        // rejects keeps the initial InvalidKey.
                        retResult = enumLicenseCheckResult.Normal;
                    }
                }
            }
            catch (Exception)
            {
                retResult = enumLicenseCheckResult.InvalidKey;
            }
            return retResult;
        }
        /// <summary>
        /// 動作モードチェック
        /// </summary>
        public enumOperatingMode CheckOperatingMode()
        {
            // Reads the stored key from the registry on every call, so a key entered through the
            // serial dialog takes effect on the next check.
            enumOperatingMode retResult = enumOperatingMode.InvalidLicense;
            try
            {
                string strLicenseKey = GetStringFromRegist(cREGKEY_LMINSTALL, cREGVAL_LICENSEKEY);
                switch (CheckLicenseKey(strLicenseKey))
                {
                    case enumLicenseCheckResult.Normal:
                        retResult = enumOperatingMode.LicensedMode;
                        break;
                    case enumLicenseCheckResult.FreeTrial:
                        // When the DLL has no trial check function, a free-trial key stays
                        // InvalidLicense.
                        if (_funcFreeTrialCheck != null)
                        {
                            // The int result is reinterpreted bit for bit as the unsigned enum, so
                            // a negative return whose bits match Fatal or TrialOver compares
                            // equal.
                            FreeTrialResult res = (FreeTrialResult)_funcFreeTrialCheck();
                            if (res == FreeTrialResult.OK)
                            {
                                retResult = enumOperatingMode.FreeTrialMode;
                            }
                            else if (res == FreeTrialResult.Fatal || res == FreeTrialResult.TrialOver)
                            {
                                // A fatal trial error is treated like an expired trial.
                                retResult = enumOperatingMode.TrialPeriodOver;
                            }
                            else
                            {
                                retResult = enumOperatingMode.InvalidLicense;
                            }
                        }
                        break;
                    case enumLicenseCheckResult.InvalidKey:
                    default:
                        retResult = enumOperatingMode.InvalidLicense;
                        break;
                }
            }
            catch (Exception)
            {
                retResult = enumOperatingMode.InvalidLicense;
            }
            return retResult;
        }

        /// <summary>
        /// 残日数取得メソッド
        /// </summary>
        public int GetTrialRestDate()
        {
            // Returns the day count the DLL writes through the ref argument, or 0 when that
            // function is not available.
            int trialResult = 0;
            if (_funcFreeTrialLastDate != null)
            {
                _funcFreeTrialLastDate(ref trialResult);
            }
            return trialResult;
        }
        /// <summary>
        /// インストール日取得メソッド
        /// </summary>
        public DateTime GetInstallDate()
        {
            // Treats the DLL value as seconds after this base. When the function is missing, the
            // base itself is converted.
            DateTime retResult = new DateTime(1970, 1, 1, 0, 0, 0);
            System.Int64 _int64_time = 0;
            if (_funcInstallDate != null)
            {
                _funcInstallDate(ref _int64_time);
            }
            // The base has an unspecified DateTime kind, which ToLocalTime treats as UTC. For
            // example, 86400 gives one day after the base, shifted to local time.
            retResult = retResult.AddSeconds((double)_int64_time).ToLocalTime();
            return retResult;
        }

        /// <summary>
        /// インストール時に読み込むlicense.datよりライセンスキーを取得する。
        /// </summary>
        public enumLicenseDatResult ReadLicenseDat(string strPath, out string strLicenseD, out string strLicenseT)
        {
            // Both outputs start empty. They are filled from the first lines after a license
            // header whose second character starts "D" or "T".
            strLicenseD = "";
            strLicenseT = "";
            string readBuf;
            bool olymFlg = false;
            bool multiFlg = false;
            bool verFlg = false;
            bool typeFlg = false;

            // An empty path is the only case that returns ErrFileOpen; a missing file throws
            // inside the try and returns ErrInternal.
            if (string.IsNullOrEmpty(strPath))
            {
                return enumLicenseDatResult.ErrFileOpen;
            }
            try
            {

                using (StreamReader sr = new StreamReader(strPath))
                {
                    while ((readBuf = sr.ReadLine()) != null)
                    {
                        // Section headers are compared in upper case, while the version and type
                        // lines below are compared exactly.
                        if (readBuf.ToUpper().CompareTo("[MINOZA_DSSPLAYER]") == 0)
                        {
                            olymFlg = true;
                        }
                        else if (readBuf.ToUpper().CompareTo("[MINOZA_DICTATION_MANAGEMENT_SYSTEM]") == 0)
                        {
                            multiFlg = true;
                        }
                        else if (readBuf.ToUpper().CompareTo("[VERSION]") == 0)
                        {
                            // The version value is the line right after its header, and only "1"
                            // or "2" set verFlg.
                            readBuf = sr.ReadLine();
                            if (readBuf != null && (readBuf.CompareTo("1") == 0 || readBuf.CompareTo("2") == 0))
                            {
                                verFlg = true;
                            }
                        }
                        else if (readBuf.ToUpper().CompareTo("[TYPE]") == 0)
                        {
                            //定義されるMULTIの値はVer1 MULTI / Ver2 MULTI / BUNDLE
                            readBuf = sr.ReadLine();
                            // Only the exact values "MULTI" and "BUNDLE" set typeFlg.
                            if (readBuf != null && (readBuf.CompareTo("MULTI") == 0 || readBuf.CompareTo("BUNDLE") == 0))
                            {
                                typeFlg = true;
                            }
                        }
                        else if ((readBuf.ToUpper().CompareTo("[LICENSEID]") == 0 && olymFlg != false)
                            || (readBuf.ToUpper().CompareTo("[LICENSEKEY]") == 0 && multiFlg != false))
                        {
                            // ライセンスファイルのバージョンチェック
                            if (verFlg == false)
                            {
                                // Both breaks leave the outer loop. The version and type must
                                // therefore appear before the key header, and if they do not,
                                // reading stops with both keys empty.
                                break;
                            }
                            // ライセンスファイルのTYPEチェック
                            if (typeFlg == false)
                            {
                                break;
                            }

                            // Reads key lines until both keys are found or the file ends.
                            while ((readBuf = sr.ReadLine()) != null)
                            {
                                // IndexOf finds the first "D", so this is true only when the first
                                // "D" is the second character. For example, "AD12-3456" becomes
                                // "AD123456", which is kept whole because it is no longer than 20
                                // characters.
                                if (readBuf.IndexOf("D") == 1)
                                {
                                    readBuf = readBuf.Replace("-", "");
                                    if (readBuf.Length > 20)
                                    {
                                        // Keys longer than 20 characters once the dashes are
                                        // removed are cut to their first 20.
                                        strLicenseD = readBuf.Substring(0, 20);
                                    }
                                    else
                                    {
                                        strLicenseD = readBuf;
                                    }
                                }
                                else if (readBuf.IndexOf("T") == 1)
                                {
                                    readBuf = readBuf.Replace("-", "");
                                    if (readBuf.Length > 20)
                                    {
                                        strLicenseT = readBuf.Substring(0, 20);
                                    }
                                    else
                                    {
                                        strLicenseT = readBuf;
                                    }
                                }

                                // Once both keys are found, the inner loop stops and the outer
                                // loop reads on.
                                if (string.IsNullOrEmpty(strLicenseD) == false && string.IsNullOrEmpty(strLicenseT) == false)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return enumLicenseDatResult.ErrInternal;
            }

            // Finding either key counts as success; only two empty keys give ErrInvalidFormat.
            if (string.IsNullOrEmpty(strLicenseD) && string.IsNullOrEmpty(strLicenseT))
            {
                return enumLicenseDatResult.ErrInvalidFormat;
            }
            return enumLicenseDatResult.Succsess;
        }

        /// <summary>
        /// 実行しているユーザ(Windowsのログインユーザ)が、管理者権限を持っているかどうかを返す。
        /// </summary>
        /// <returns>管理者権限を持てばtrue。そうでなければfalseを返す</returns>
        private bool IsAnAdministrator()
        {
            // ユーザ情報を作成
            var currentUser = WindowsIdentity.GetCurrent();
            // Checks the current process token for the built-in Administrators role. Under User
            // Account Control, a process that is not elevated typically reports false here.
            var principal = new WindowsPrincipal(currentUser);

            // 指定したユーザが管理者であるかを返す
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }        
        #endregion
    }
}
