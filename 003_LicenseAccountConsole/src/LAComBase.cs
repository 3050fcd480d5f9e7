/*
 * Loads the localized UI strings the console uses and exposes them as public fields. Construction
 * runs Initialize, which takes a language code from the saved option configuration when the
 * configuration file exists, and otherwise from the current culture. Initialize then opens the
 * glossary store for that language and reads string ids 10000 to 19999 into a list. SetData copies
 * selected entries of that list into the fields by enumIndex offset. Depending on the glossary
 * result, Initialize then saves the option configuration, shows an error box, or reports failure
 * through InitFlg, which turns false only when the language is missing.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using LicenseAccountConsole.Configuration;
using LicenseAccountConsole.Configuration.XML;
using GlossaryLibrary;

namespace LicenseAccountConsole
{
    /// <summary>
    /// LicenseManagerのベースクラス
    /// </summary>
    public class LAComBase
    {
        #region 公開フィールド
        /// <summary>
        /// SetData fills these from the glossary list. When the language is not installed, SetData
        /// is skipped: fields without an initializer stay null, and those initialized to an empty
        /// string stay empty.
        /// </summary>
        public string FormNameLicense;
        public string FormNameAccount;
        public string FormNameRegistration;
        public string FormNameMainTitel;
        public string toolbarFile;
        public string toolbarFile_LR;
        public string toolbarFile_EXIT;
        public string toolbarFile_Export;
        public string toolbarFile_Option;
        public string toolbarAction;
        public string toolbarActionDelAccount;
        public string toolbarActionRefresh;
        public string toolbarView;
        public string toolbarViewAllUsers;
        public string toolbarViewOnlineUsers;
        public string toolbarViewOfflineUsers;
        public string toolbarViewLargeIcons;
        public string toolbarViewSmallIcons;
        public string toolbarViewList;
        public string toolbarViewDetail;
        public string toolbarWindow;
        public string toolbarWindowNewWindow;
        public string toolbarWindowCascade;
        public string toolbarWindowTH;
        public string toolbarWindowArrangeIcons;
        public string toolbarHelp;
        public string toolbarHelpContents;
        public string toolbarHelpLegalNotices;
        public string toolbarHelpTrademarks;
        public string toolbarHelpThirdPartySoftware;
        public string toolbarHelpAbout;
        public string toolbarHelpInputSerial;   //"Input Serial"
        public string toolStripButtonBack;
        public string toolStripButtonForward;
        public string toolStripButtonShowHideSwitch;
        public string toolStripButtonRefresh;
        public string toolStripButtonExportList;
        public string toolStripButtonHelp;
        public string treePCNAME;
        public string treeLicenseKey;
        public string treeAccount;
        public string ListLicenseKey;
        public string ListLicense;
        public string ListRegistrationData;
        public string ListAccountName;
        public string ListPCName;
        public string ListState;
        public string ListAccessDate;
        public string ListModuleName;
        public string StatebarLicenseSum;
        public string StatebarAccountSum;
        public string StatebarConnect;
        public string StatebarDisconnect;
        public string ContextmenuDelAccount;
        public string SYSERRL01;
        public string SYSERRL02;
        public string SYSERRL03;
        public string SYSERRL04;
        public string SYSERRL05;
        public string SYSERRL06;
        public string SYSERRL07;
        public string SYSERRL08;
        public string SYSERRL09;
        public string SYSERRA01;
        public string SYSERRA02;
        public string SYSERRC01;
        public string SYSERRC02;   //"アカウント情報取得処理に失敗しました。\n"
        public string SYSERRC03;
        public string SYSERRC04;
        public string SYSERRC05;
        public string SYSERRC06;
        public string SYSERRC07;
        public string SYSERRC08;
        public string strSYSERRC09;
        public string strSYSERRC10;
        public string strSYSERRC11;
        public string strSYSERRC12;
        public string SYSMessageRegistration;
        public string SYSmessageLicenseWarning;
        public string SYSmessageLicenseNonInput;
        public string strSYSmessageLicenseTitle;
        public string strSecurity;
        public string strMustHaveAdminPriv;
        public string strAppUserSetting;
        public string strLoginID;
        public string strSureDeleteUser;
        public string strPasswordIncorrect;
        public string strAppPasswordSetting;
        public string strPleaseSetupThePassword;
        public string strLaunchWithPassword;
        public string strLblPassword;
        public string strBtnExit;
        public string strBtnModify;
        public string strBtnAdd;
        public string strBtnRemove;
        public string strBtnOk;
        public string strBtnCancel;
        public string strConfirmNotAuth;
        public string strBtnLogin;
        public string strLblConfirmPassword;
        public string strUserNoinputLoginID;
        public string strUserDuplicationLoginID;
        public string Reglbl;
        public string RegbtntxtOK;
        public string RegbtntxtCansel;
        public string ReglblLicensedat;
        public string RegbtntxtOpen;
        public string DispConnect;
        public string DispDisconnect;
        public string DispUnknown;
        public string DispFreeTrial;
        public string DispExpired;
        public string DispStatusTrial;
        public string DispStatusTrialOver;
        public string SDTitle;
        public string SDFilter;
        public string strVerlblTitle;
        public string strVerlblModuleName;
        public string strVerlblVersion;
        public string strVerlblCopyright;
        public string strVerlblDetailTitle;
        public string strVerlblUserID;
        public string strVerlblCompanyName;
        public string strVerlblWarning;
        public string strVerlblWarningDetail;
        public string strVerbtnOK;
        public string LinkFileName = "";
        /// <summary>
        /// Shown, after unescaping, as the message box text when the glossary database cannot be
        /// created.
        /// </summary>
        public string GlossaryDefErr = "";
        public string GlossaryAddErr = "";
        public string strERROR = "";
        public string ModuleNameDictation;
        public string ModuleNameTranscription;
        public string ModuleNameBoth;
        /// <summary>
        /// The option dialog texts start as empty strings, so they hold "" rather than null when no
        /// strings were loaded.
        /// </summary>
        public string OptDlgStrTitle = "";
        public string OptDlgStrTabGeneral = "";
        public string OptDlgStrLangTitle = "";
        public string OptDlgStrLangInfo = "";
        public string OptDlgStrLangCmbLabel = "";
        public string OptDlgStrLangChangeMsg = "";
        /// <summary>
        /// The input serial dialog texts come from offsets 190 to 195.
        /// </summary>
        public string InputSerialTitle;
        public string InputSerialLabel;
        public string InputSerialMsgRegist;
        public string InputSerialErr01;
        public string InputSerialErr02;
        public string InputSerialErr03;
        /// <summary>
        /// Loaded from offsets 110 and 111, which lie between the L-series and A-series error
        /// texts.
        /// </summary>
        public string RefreshUpdatingMessage;
        public string RefreshTimeoutError;

        /// <summary>
        /// True unless Initialize found the language missing from the glossary. A failed database
        /// creation still leaves it true after the error box is shown.
        /// </summary>
        public bool InitFlg = true;
        #endregion

        #region 公開列挙体
       /// <summary>
       /// Each value is an offset into the list built by Initialize, so the string id read is 10000
       /// plus the value; for example frmTitel, 3, is filled from GetDataString(10003). The highest
       /// offset, 221, must stay below the 10000 entries loaded. Offsets not named here are loaded
       /// but never copied to a field.
       /// </summary>
       private enum enumIndex
       {
            frmLicense = 0,
            frmAccount = 1,
            frmReg = 2,
            frmTitel = 3,
            /// <summary>
            /// Offset 9 maps to string id 10009. Offsets 4 to 8 are not used by any field.
            /// </summary>
            tlbHelpInputSerial = 9, //"Input Serial"
            tlbFile = 10,
            tlbFileLR = 11,
            tlbFileExit = 12,
            tlbAction = 13,
            tlbActionDelAcc = 14,
            tlbActionRefresh = 15,
            tlbView = 16,
            tlbViewAll = 17,
            tlbViewOn = 18,
            tlbViewOff = 19,
            tlbViewLIcon = 20,
            tlbViewSIcon = 21,
            tlbViewList = 22,
            tlbViewDetail = 23,
            tlbWindow = 24,
            tlbWindowNew = 25,
            tlbWindowCas = 26,
            tlbWindowTH = 27,
            tlbWindowArr = 28,
            tlbHelp = 29,
            tlbHelpCon = 30,
            tlbHelpAbout = 31,
            treePc = 32,
            treeLicense = 33,
            treeAccount = 34,
            listLicenseKey = 35,
            listLicense = 36,
            listReg = 37,
            listAccount = 38,
            listPc = 39,
            listState = 40,
            listAccess = 41,
            listModule = 42,
            barLicense = 43,
            barAccount = 44,
            barConnect = 45,
            barDisConnect = 46,
            tlbFileExport = 47,
            ctmDelAccount = 48,
            tlbFileOption = 49,
            sysMReg = 50,
            sysMLicWarning = 51,
            sysMLicNonInput = 52,
            sysMLicTitle = 53,
            tsbBack = 54,
            tsbForward = 55,
            tsbShowHideSwitch = 56,
            tsbRefresh = 57,
            tsbExportList = 58,
            tsbHelp = 59,
            reglbl = 60,
            regbtnOk = 61,
            regbtnCansel = 62,
            reglblLicensedat = 63,
            regbtnOpen = 64,
            /// <summary>
            /// Offsets 65 to 69 are not mapped to any field.
            /// </summary>
            dispConn = 70,
            dispDisconn = 71,
            dispUnknown = 72,
            dispFreeTrial = 73,
            dispExpired = 74,
            dispStatusTrial = 75,
            dispStatusTrialOver = 76,
            sdTitle = 80,
            sdFilter = 81,
            moduleNameD = 90,
            moduleNameT = 91,
            moduleNameErrBoth = 92,
            SYSERRL01 = 100,
            SYSERRL02 = 101,
            SYSERRL03 = 102,
            SYSERRL04 = 103,
            SYSERRL05 = 104,
            SYSERRL06 = 105,
            SYSERRL07 = 106,
            SYSERRL08 = 107,
            SYSERRL09 = 108,
			/// <summary>
			/// Offset 109 is skipped. These two map to ids 10110 and 10111.
			/// </summary>
			REFRESH_UPDATING = 110,
			REFRESH_TIMEOUT = 111,
            SYSERRA01 = 120,
            SYSERRA02 = 121,
            /// <summary>
            /// Offset 130 is skipped. SYSERRC09 and SYSERRC10 below fill the fields named
            /// strSYSERRC09 and strSYSERRC10.
            /// </summary>
            SYSERRC01 = 131,
            SYSERRC02 = 132,    //"アカウント情報取得処理に失敗しました。\n"
            SYSERRC03 = 133,
            SYSERRC04 = 134,
            SYSERRC05 = 135,
            SYSERRC06 = 136,
            SYSERRC07 = 137,
            SYSERRC08 = 138,
            SYSERRC09 = 139,
            SYSERRC10 = 140,
            verlblTitle = 150,
            verlblModuleName = 151,
            verlblVersion = 152,
            verlblCopyright = 153,
            verlblDetailTitle = 154,
            verlblUserID = 155,
            verlblCompanyName = 156,
            verlblWarning = 157,
            verlblWarningDetail = 158,
            verbtnOK = 159,
            LinkFileName = 160,
            GlossaryInitDefError = 170,
            GlossaryInitAddError = 171,
            StrError = 172,
            IdxOptDlgStrTitle = 180,
            IdxOptDlgStrTabGeneral = 181,
            IdxOptDlgStrLangTitle = 182,
            IdxOptDlgStrLangInfo = 183,
            IdxOptDlgStrLangCmbLabel = 184,
            IdxOptDlgStrLangChangeMsg = 185,
            InputSerialDlgStrLangTitle = 190,      //"Input Serial"
            InputSerialDlgStrLangLabel = 191,
            InputSerialDlgMsgRegist = 192,
            InputSerialDlgErr01 = 193,
            InputSerialDlgErr02 = 194,
            InputSerialDlgErr03 = 195,
			/// <summary>
			/// The security dialog texts take consecutive offsets from 196 to 216.
			/// </summary>
			IDS_LM_SECURITY = 196,
			IDS_LM_MUST_HAVE_ADMIN_PRIV = 197,
			IDS_LM_APP_USER_SETTING = 198,
			IDS_LM_LOGIN_ID = 199,
			IDS_LM_SURE_DELETE_USER = 200,
			IDS_LM_PASSWORD_INCORRECT = 201,
			IDS_LM_APP_PASSWORD_SETTING = 202,
			IDS_LM_PLEASE_SETUP_THE_PASSWORD = 203,
			IDS_LM_LAUNCH_WITH_PASSWORD = 204,
			IDS_LM_LBL_PASSWORD = 205,
			IDS_LM_BTN_EXIT = 206,
			IDS_LM_BTN_MODIFY = 207,
			IDS_LM_BTN_ADD = 208,
			IDS_LM_BTN_REMOVE = 209,
			IDS_LM_BTN_OK = 210,
			IDS_LM_BTN_CANCEL = 211,
			IDS_LM_CONFIRM_NOT_AUTH = 212,
			IDS_LM_BTN_LOGIN = 213,
			IDS_LM_LBL_CONFIRM_PASSWORD = 214,
			IDS_LM_USER_NOINPUT_LOGIN_ID = 215,
			IDS_LM_USER_DUPLICATION_LOGIN_ID = 216,
            /// <summary>
            /// SetData reads these into the Help menu fields. It reads the two after them, 220 and
            /// 221, into strSYSERRC11 and strSYSERRC12.
            /// </summary>
            IDS_LM_LEGAL_NOTICES = 217,
            IDS_LM_TRADEMARKS = 218,
            IDS_LM_THIRD_PARTY_SOFTWARE = 219,
            IDS_LM_SYSERRC11 = 220,
            IDS_LM_SYSERRC12 = 221,
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 辞書ライブラリAPI
        /// </summary>
        public api GlossaryLibApi
        {
            get
            {
                // Returns the OlyDataKeep instance assigned in Initialize, or whatever a caller
                // set afterwards.
                return glossaryLibapi;
            }

            set
            {
                // Replacing the value does not reload any strings; the fields keep what SetData
                // copied.
                glossaryLibapi = value;
            }
        }

        /// <summary>
        /// //glossaryLibapi declaration
        /// </summary>
        private api glossaryLibapi;
        #endregion

        #region  コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LAComBase()
        {
            // All loading runs inside the constructor, so creating this object can show a modal
            // message box and write the option configuration file before it returns.
            InitFlg = Initialize();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// データ初期化
        /// </summary>
        private bool Initialize()
        {
            //データベースから文字列データ取り込み「各種文言」
            int intNumDataS = 10000;
            // The half-open range gives 10000 reads, ids 10000 through 19999. Each is stored at
            // index id minus 10000, so enumIndex offsets line up with list positions.
            int intNumDataE = 20000;

            // The same object serves the language mapping, glossary creation and every string read
            // below.
            api Api = new OlyDataKeep();
            // Assigned before the glossary instance is opened, so the property refers to the
            // object the strings are read from.
            GlossaryLibApi = Api;

            string strLanguage = null;
            // Filled in id order by the loop below, so a string's position is its id minus 10000.
            ArrayList arrStrData = new ArrayList();

            // Fetches or creates the shared option configuration. The switch below updates and
            // saves this same instance.
            LMOptionConfiguration conf = LMOptionConfiguration.getInstance();
            // The file's existence decides the source, not the presence of a stored language. An
            // existing file without a Language element still yields the registry or default
            // language.
            bool exists = LMLicenseManagerXML.IsFileExistance();

            if (exists)
            {
                // Returns the same instance as conf, so this is conf's language.
                strLanguage = LMOptionConfiguration.getInstance().strLanguage;
            }
            else
            {
                // Passes the uppercase three-letter Windows language name from GetOSLang to
                // ChangeOSIDtoLangID to get the code used for the glossary.
                strLanguage = Api.ChangeOSIDtoLangID(GetOSLang());
            }

            string pid = "LAConsole";
            // Reused in the loop to hold each fetched string before it is added to the list.
            string key = "";

            //戻り値保持用
            OlyDataKeep.GlossaryResult gresult = Api.OlyCreateGlossInstance(pid, strLanguage);

            //指定言語が存在する場合
            if (gresult != OlyDataKeep.GlossaryResult.NO_SPECIFIED_LANGUAGE)
            {
                //データベースから文字列データ取得
                for (int i = intNumDataS; i < intNumDataE; i++)
                {
                    //データ取得
                    key = Api.GetDataString(i);
                    //配列に保持
                    arrStrData.Add(key);
                }

                //各種文言変数に、データ取得結果を代入
                SetData(arrStrData);
            }

            //結果保持変数初期化
            string strXmlConfigError = string.Empty;
            // Both stay empty for successful results; an empty message later means no box is
            // shown.
            string strErrTitle = string.Empty;
            bool blnNotInstalledLang = false;

            // Strings are loaded for every result except NO_SPECIFIED_LANGUAGE. So the database
            // creation failure case can use the localized GlossaryDefErr and strERROR, while the
            // missing language case must use fixed English text.
            switch (gresult)
            {
                //文字列データベースが新規で作成された場合(Default.xml無し)
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.INIT_SUCCESS_CREATED_DB:
                    {
                        //デフォルトの辞書ファイル(Default.xml)生成
                        conf.saveConfiguration();
                        // Saves the singleton as it stands. Unlike the default case, strLanguage
                        // is not copied into it first, so the saved language is the one from the
                        // registry, the file or the ENU default.
                        break;
                    }

                //文字列データベースの作成に失敗した場合
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.INIT_CANNOT_CREATE_DB:
                    {
                        //エラーメッセージ(各種文言)を表示
                        strXmlConfigError = GlossaryDefErr;
                        // strERROR was filled by SetData above, since this result is not
                        // NO_SPECIFIED_LANGUAGE.
                        strErrTitle = strERROR;
                        break;
                    }

                //文字列データベースで使う言語が「GlossaryLibrary.dat」で読み込めなかった
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.NO_SPECIFIED_LANGUAGE:
                    {
                        // Fixed text, because no localized strings were loaded for this result.
                        strXmlConfigError = "Your specified language is not installed in your PC.\nPlease reinstall License Manager.";
                        strErrTitle = "Error";
                        // This result alone makes Initialize return false, after the message box.
                        blnNotInstalledLang = true;
                        break;
                    }

                default:
                    {
                        // Records the chosen language on the singleton. When the file already
                        // existed, this is the value the singleton already held.
                        conf.strLanguage = strLanguage;

                        // Writes only on a first run without a file, so the language derived from
                        // the current culture is saved and later runs leave the file alone.
                        if (!exists)
                        {
                            conf.saveConfiguration();
                        }
                        break;
                    }
            }

            //エラーがあった場合のメッセージ
            if (!string.IsNullOrEmpty(strXmlConfigError))
            {
                // The box is modal and shown from the constructor, so construction waits until the
                // user closes it.
                MessageBox.Show(strXmlConfigError, strErrTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            //言語が見つからなかった場合は初期化失敗を返す。
            if (blnNotInstalledLang)
            {
                // The constructor stores this in InitFlg; the fields were never filled in this
                // case.
                return false;
            }

            // Clears only the local variable; GlossaryLibApi still refers to the same object.
            Api = null;

            return true;
        }

        /// <summary>
        /// OSの言語取得
        /// </summary>
        /// <returns></returns>
        public string GetOSLang()
        {
            //OSが対応している言語となる。(「JPN」「CHS」「ENU」などの文字列)
            return CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
        }

        /// <summary>
        /// ファイル名取得
        /// </summary>
        /// <param name="strDirName"></param>
        /// <returns></returns>
        private string GetFileName(string strDirName)
        {
            // Returns the base name of the first *.loc file in i18n\strDirName under the startup
            // folder. It returns an empty string when the folder is missing or holds no such file.
            string returnStr = "";
            
            //ファイル名(パス＋拡張子)を取得
            string strpath = Application.StartupPath + "\\i18n\\" + strDirName;

            //指定した場所が存在するかどうかを調べる
            try
            {
                // Directory.GetFiles returns full paths in no guaranteed order, so which file
                // counts as first depends on the file system.
                string[] filepaths = System.IO.Directory.GetFiles(strpath, @"*.loc");
                if (filepaths.Length > 0)
                {
                    // Example: for C:\App\i18n\X\abc.loc, start is the index just after the last
                    // backslash and length runs up to ".loc", giving "abc".
                    int start = (filepaths[0].LastIndexOf(@"\")) + 1;
                    int length = filepaths[0].IndexOf(".loc") - start;

                    returnStr= filepaths[0].Substring(start, length);
                }
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing directory is caught here; other I/O or access errors from
                // GetFiles reach the caller.
                returnStr = "";
            }
            
            return returnStr;
        }

        /// <summary>
        /// データベースから取得した各種文言を、対応する変数に格納
        /// </summary>
        /// <param name="aryData"></param>
        private void SetData(ArrayList aryData)
        {
            // When called from Initialize, the list always holds 10000 entries, so every offset up
            // to 221 is in range. With a shorter list, the assignments would stop at the first
            // offset out of range, keeping the fields set before it.
            try
            {
                // Each entry is cast back to string, since ArrayList stores object.
                FormNameLicense = (string)aryData[(int)enumIndex.frmLicense];
                FormNameAccount = (string)aryData[(int)enumIndex.frmAccount];
                FormNameRegistration = (string)aryData[(int)enumIndex.frmReg];
                FormNameMainTitel = (string)aryData[(int)enumIndex.frmTitel];
                // Fields are filled in menu order rather than offset order. For example,
                // tlbFileExport, 47, and tlbFileOption, 49, come from later in the list than
                // tlbFileExit, 12.
                toolbarFile = (string)aryData[(int)enumIndex.tlbFile];
                toolbarFile_LR = (string)aryData[(int)enumIndex.tlbFileLR];
                toolbarFile_Export = (string)aryData[(int)enumIndex.tlbFileExport];
                toolbarFile_Option = (string)aryData[(int)enumIndex.tlbFileOption];
                toolbarFile_EXIT = (string)aryData[(int)enumIndex.tlbFileExit];
                toolbarAction = (string)aryData[(int)enumIndex.tlbAction];
                toolbarActionDelAccount = (string)aryData[(int)enumIndex.tlbActionDelAcc];
                toolbarActionRefresh = (string)aryData[(int)enumIndex.tlbActionRefresh];
                toolbarView = (string)aryData[(int)enumIndex.tlbView];
                toolbarViewAllUsers = (string)aryData[(int)enumIndex.tlbViewAll];
                toolbarViewOnlineUsers = (string)aryData[(int)enumIndex.tlbViewOn];
                toolbarViewOfflineUsers = (string)aryData[(int)enumIndex.tlbViewOff];
                toolbarViewLargeIcons = (string)aryData[(int)enumIndex.tlbViewLIcon];
                toolbarViewSmallIcons = (string)aryData[(int)enumIndex.tlbViewSIcon];
                toolbarViewList = (string)aryData[(int)enumIndex.tlbViewList];
                toolbarViewDetail = (string)aryData[(int)enumIndex.tlbViewDetail];
                toolbarWindow = (string)aryData[(int)enumIndex.tlbWindow];
                toolbarWindowNewWindow = (string)aryData[(int)enumIndex.tlbWindowNew];
                toolbarWindowCascade = (string)aryData[(int)enumIndex.tlbWindowCas];
                toolbarWindowTH = (string)aryData[(int)enumIndex.tlbWindowTH];
                toolbarWindowArrangeIcons = (string)aryData[(int)enumIndex.tlbWindowArr];
                toolbarHelp = (string)aryData[(int)enumIndex.tlbHelp];
                toolbarHelpContents = (string)aryData[(int)enumIndex.tlbHelpCon];
                // These three Help entries use offsets 217 to 219 from the end of the table, not
                // offsets next to tlbHelpCon, 30.
                toolbarHelpLegalNotices = (string)aryData[(int)enumIndex.IDS_LM_LEGAL_NOTICES];
                toolbarHelpTrademarks = (string)aryData[(int)enumIndex.IDS_LM_TRADEMARKS];
                toolbarHelpThirdPartySoftware = (string)aryData[(int)enumIndex.IDS_LM_THIRD_PARTY_SOFTWARE];
                toolbarHelpAbout = (string)aryData[(int)enumIndex.tlbHelpAbout];
                // Offset 9, the only toolbar entry below 10.
                toolbarHelpInputSerial = (string)aryData[(int)enumIndex.tlbHelpInputSerial];
                treePCNAME = (string)aryData[(int)enumIndex.treePc];
                treeLicenseKey = (string)aryData[(int)enumIndex.treeLicense];
                treeAccount = (string)aryData[(int)enumIndex.treeAccount];
                ListLicenseKey = (string)aryData[(int)enumIndex.listLicenseKey];
                ListLicense = (string)aryData[(int)enumIndex.listLicense];
                ListRegistrationData = (string)aryData[(int)enumIndex.listReg];
                ListAccountName = (string)aryData[(int)enumIndex.listAccount];
                ListPCName = (string)aryData[(int)enumIndex.listPc];
                ListState = (string)aryData[(int)enumIndex.listState];
                ListAccessDate = (string)aryData[(int)enumIndex.listAccess];
                ListModuleName = (string)aryData[(int)enumIndex.listModule];
                StatebarLicenseSum = (string)aryData[(int)enumIndex.barLicense];
                StatebarAccountSum = (string)aryData[(int)enumIndex.barAccount];
                StatebarConnect = (string)aryData[(int)enumIndex.barConnect];
                StatebarDisconnect = (string)aryData[(int)enumIndex.barDisConnect];
                ContextmenuDelAccount = (string)aryData[(int)enumIndex.ctmDelAccount];
                // System message texts come from offsets 50 to 53.
                SYSMessageRegistration = (string)aryData[(int)enumIndex.sysMReg];
                SYSmessageLicenseWarning = (string)aryData[(int)enumIndex.sysMLicWarning];
                SYSmessageLicenseNonInput = (string)aryData[(int)enumIndex.sysMLicNonInput];
                strSYSmessageLicenseTitle = (string)aryData[(int)enumIndex.sysMLicTitle];
                Reglbl = (string)aryData[(int)enumIndex.reglbl];
                RegbtntxtOK = (string)aryData[(int)enumIndex.regbtnOk];
                RegbtntxtCansel = (string)aryData[(int)enumIndex.regbtnCansel];
                ReglblLicensedat = (string)aryData[(int)enumIndex.reglblLicensedat];
                RegbtntxtOpen = (string)aryData[(int)enumIndex.regbtnOpen];
                // Display state texts come from offsets 70 to 76.
                DispConnect = (string)aryData[(int)enumIndex.dispConn];
                DispDisconnect = (string)aryData[(int)enumIndex.dispDisconn];
                DispUnknown = (string)aryData[(int)enumIndex.dispUnknown];
                DispFreeTrial = (string)aryData[(int)enumIndex.dispFreeTrial];
                DispExpired = (string)aryData[(int)enumIndex.dispExpired];
                DispStatusTrial = (string)aryData[(int)enumIndex.dispStatusTrial];
                DispStatusTrialOver = (string)aryData[(int)enumIndex.dispStatusTrialOver];
                SDTitle = (string)aryData[(int)enumIndex.sdTitle];
                SDFilter = (string)aryData[(int)enumIndex.sdFilter];
                // Module name texts come from offsets 90 to 92.
                ModuleNameDictation = (string)aryData[(int)enumIndex.moduleNameD];
                ModuleNameTranscription = (string)aryData[(int)enumIndex.moduleNameT];
                ModuleNameBoth = (string)aryData[(int)enumIndex.moduleNameErrBoth];
                SYSERRL01 = (string)aryData[(int)enumIndex.SYSERRL01];
                SYSERRL02 = (string)aryData[(int)enumIndex.SYSERRL02];
                SYSERRL03 = (string)aryData[(int)enumIndex.SYSERRL03];
                SYSERRL04 = (string)aryData[(int)enumIndex.SYSERRL04];
                SYSERRL05 = (string)aryData[(int)enumIndex.SYSERRL05];
                SYSERRL06 = (string)aryData[(int)enumIndex.SYSERRL06];
                SYSERRL07 = (string)aryData[(int)enumIndex.SYSERRL07];
                SYSERRL08 = (string)aryData[(int)enumIndex.SYSERRL08];
                SYSERRL09 = (string)aryData[(int)enumIndex.SYSERRL09];
				RefreshUpdatingMessage = (string)aryData[(int)enumIndex.REFRESH_UPDATING];
				RefreshTimeoutError = (string)aryData[(int)enumIndex.REFRESH_TIMEOUT];
                SYSERRA01 = (string)aryData[(int)enumIndex.SYSERRA01];
                SYSERRA02 = (string)aryData[(int)enumIndex.SYSERRA02];
                // The C-series fields start at offset 131.
                SYSERRC01 = (string)aryData[(int)enumIndex.SYSERRC01];
                SYSERRC02 = (string)aryData[(int)enumIndex.SYSERRC02];
                SYSERRC03 = (string)aryData[(int)enumIndex.SYSERRC03];
                SYSERRC04 = (string)aryData[(int)enumIndex.SYSERRC04];
                SYSERRC05 = (string)aryData[(int)enumIndex.SYSERRC05];
                SYSERRC06 = (string)aryData[(int)enumIndex.SYSERRC06];
                SYSERRC07 = (string)aryData[(int)enumIndex.SYSERRC07];
                SYSERRC08 = (string)aryData[(int)enumIndex.SYSERRC08];
                strSYSERRC09 = (string)aryData[(int)enumIndex.SYSERRC09];
                strSYSERRC10 = (string)aryData[(int)enumIndex.SYSERRC10];
                // The C11 and C12 texts come from 220 and 221, after the security block, not next
                // to C10 at 140.
                strSYSERRC11 = (string)aryData[(int)enumIndex.IDS_LM_SYSERRC11];
                strSYSERRC12 = (string)aryData[(int)enumIndex.IDS_LM_SYSERRC12];
                // Version dialog texts take consecutive offsets 150 to 159; LinkFileName follows
                // at 160.
                strVerlblTitle = (string)aryData[(int)enumIndex.verlblTitle];
                strVerlblModuleName = (string)aryData[(int)enumIndex.verlblModuleName];
                strVerlblVersion = (string)aryData[(int)enumIndex.verlblVersion];
                strVerlblCopyright = (string)aryData[(int)enumIndex.verlblCopyright];
                strVerlblDetailTitle = (string)aryData[(int)enumIndex.verlblDetailTitle];
                strVerlblUserID = (string)aryData[(int)enumIndex.verlblUserID];
                strVerlblCompanyName = (string)aryData[(int)enumIndex.verlblCompanyName];
                strVerlblWarning = (string)aryData[(int)enumIndex.verlblWarning];
                strVerlblWarningDetail = (string)aryData[(int)enumIndex.verlblWarningDetail];
                strVerbtnOK = (string)aryData[(int)enumIndex.verbtnOK];
                LinkFileName = (string)aryData[(int)enumIndex.LinkFileName];
                // Toolbar button texts come from offsets 54 to 59, read here after the version
                // dialog texts.
                toolStripButtonBack = (string)aryData[(int)enumIndex.tsbBack];
                toolStripButtonForward = (string)aryData[(int)enumIndex.tsbForward];
                toolStripButtonShowHideSwitch = (string)aryData[(int)enumIndex.tsbShowHideSwitch];
                toolStripButtonRefresh = (string)aryData[(int)enumIndex.tsbRefresh];
                toolStripButtonExportList = (string)aryData[(int)enumIndex.tsbExportList];
                toolStripButtonHelp = (string)aryData[(int)enumIndex.tsbHelp];
                // Regex.Unescape turns escape sequences stored as literal text, such as a
                // backslash followed by n, into real characters, so these messages break lines
                // when shown. Other strings are kept exactly as stored.
                GlossaryDefErr = Regex.Unescape((string)aryData[(int)enumIndex.GlossaryInitDefError]);
                GlossaryAddErr = Regex.Unescape((string)aryData[(int)enumIndex.GlossaryInitAddError]);
                // Used as the message box title when the glossary database cannot be created.
                strERROR = (string)aryData[(int)enumIndex.StrError];
                // Option dialog texts come from offsets 180 to 185 and replace the empty-string
                // defaults.
                OptDlgStrTitle = (string)aryData[(int)enumIndex.IdxOptDlgStrTitle];
                OptDlgStrTabGeneral = (string)aryData[(int)enumIndex.IdxOptDlgStrTabGeneral];
                OptDlgStrLangTitle = (string)aryData[(int)enumIndex.IdxOptDlgStrLangTitle];
                OptDlgStrLangInfo = (string)aryData[(int)enumIndex.IdxOptDlgStrLangInfo];
                OptDlgStrLangCmbLabel = (string)aryData[(int)enumIndex.IdxOptDlgStrLangCmbLabel];
                OptDlgStrLangChangeMsg = (string)aryData[(int)enumIndex.IdxOptDlgStrLangChangeMsg];
                // Input serial dialog texts come from offsets 190 to 195.
                InputSerialTitle = (string)aryData[(int)enumIndex.InputSerialDlgStrLangTitle];
                InputSerialLabel = (string)aryData[(int)enumIndex.InputSerialDlgStrLangLabel];
                InputSerialMsgRegist = (string)aryData[(int)enumIndex.InputSerialDlgMsgRegist];
                InputSerialErr01 = (string)aryData[(int)enumIndex.InputSerialDlgErr01];
                InputSerialErr02 = (string)aryData[(int)enumIndex.InputSerialDlgErr02];
                InputSerialErr03 = (string)aryData[(int)enumIndex.InputSerialDlgErr03];


				// Security
				strSecurity = (string)aryData[ (int)enumIndex.IDS_LM_SECURITY ];
				// Along with strSecurity above, these take consecutive offsets 197 to 216 in
				// declaration order.
				strMustHaveAdminPriv = (string)aryData[ (int)enumIndex.IDS_LM_MUST_HAVE_ADMIN_PRIV ];
				strAppUserSetting = (string)aryData[ (int)enumIndex.IDS_LM_APP_USER_SETTING ];
				strLoginID = (string)aryData[ (int)enumIndex.IDS_LM_LOGIN_ID ];
				strSureDeleteUser = (string)aryData[ (int)enumIndex.IDS_LM_SURE_DELETE_USER ];
				strPasswordIncorrect = (string)aryData[ (int)enumIndex.IDS_LM_PASSWORD_INCORRECT ];
				strAppPasswordSetting = (string)aryData[ (int)enumIndex.IDS_LM_APP_PASSWORD_SETTING ];
				strPleaseSetupThePassword = (string)aryData[ (int)enumIndex.IDS_LM_PLEASE_SETUP_THE_PASSWORD ];
				strLaunchWithPassword = (string)aryData[ (int)enumIndex.IDS_LM_LAUNCH_WITH_PASSWORD ];
				strLblPassword = (string)aryData[ (int)enumIndex.IDS_LM_LBL_PASSWORD ];
				strBtnExit = (string)aryData[ (int)enumIndex.IDS_LM_BTN_EXIT ];
				strBtnModify = (string)aryData[ (int)enumIndex.IDS_LM_BTN_MODIFY ];
				strBtnAdd = (string)aryData[ (int)enumIndex.IDS_LM_BTN_ADD ];
				strBtnRemove = (string)aryData[ (int)enumIndex.IDS_LM_BTN_REMOVE ];
				strBtnOk = (string)aryData[ (int)enumIndex.IDS_LM_BTN_OK ];
				strBtnCancel = (string)aryData[ (int)enumIndex.IDS_LM_BTN_CANCEL ];
				strConfirmNotAuth = (string)aryData[ (int)enumIndex.IDS_LM_CONFIRM_NOT_AUTH ];
				strBtnLogin = (string)aryData[ (int)enumIndex.IDS_LM_BTN_LOGIN ];
				strLblConfirmPassword = (string)aryData[ (int)enumIndex.IDS_LM_LBL_CONFIRM_PASSWORD ];
				strUserNoinputLoginID = (string)aryData[ (int)enumIndex.IDS_LM_USER_NOINPUT_LOGIN_ID ];
				// Offset 216 is the last one in this block; everything in the list after offset
				// 221 is never copied to a field.
				strUserDuplicationLoginID = (string)aryData[ (int)enumIndex.IDS_LM_USER_DUPLICATION_LOGIN_ID ];
            }
            catch (ArgumentOutOfRangeException )
            {
            }
        }
        #endregion


    }
}
