using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;
using DSS.DSSLogger;
using ManagerTool.Common.Wrap;
using ManagerTool.ManagerToolXML;

/*-----------------------------------------------------
 * CLASS NAME   ：MTConfiguration
 * Description  ：MTConfigurationクラス
 *              ：システム全体の設定(ManagerToolCommonConfig_XXX.xml)を
 *              ：管理する為のクラスで、各固有パラメータ設定クラスを
 *              ：まとめて管理する。
 * CREATE DATE  ：2011/12/07
 * $Version$    ：1.00
-----------------------------------------------------*/
/*-----------------------------------------------------
 * CLASS NAME   ：MTConfiguration
 * Description  ：Configuration file for R6 Common.
 *              ：R6 Common(ManagerToolCommonConfig_XXX.xml)
 *              ：maintenance other Config class.
 * CREATE DATE  ：2011/12/07
 * $Version$    ：1.00
-----------------------------------------------------*/
namespace ManagerTool.Configuration
{
    /// <summary>
    /// Process-wide singleton. It loads the configuration into three section objects (Option,
    /// Window, Other) and writes them back as one document. It also owns the optional Windows event
    /// log that outErrorLog writes to.
    /// </summary>
    public class MTConfiguration
    {
        // constant ---
        private const string cSTR_UPDT_DIR_NAME = "UpdateService";  // UpdateServiceファイル存在ディレクトリ
        // configuration-related constant parameters
        public const string cXML_ROOT = "ManagerToolConfiguration";
        /// <summary>
        /// This is an absolute XPath prefix from the document root. Each section is selected as
        /// this prefix plus the section's cCONF_NAME, so the section elements must be direct
        /// children of the root element.
        /// </summary>
        private const string cXML_SUB_BLOCK_SELECT = "/" + cXML_ROOT + "/";
        private const string cSTR_EVTLOG_LOG_TYPE = "Application";
        /// <summary>
        /// The placeholders are, in order, exception type, message and stack trace. This matches
        /// the argument order of outErrorLogInnerProc.
        /// </summary>
        private const string cSTR_ERR_EVTLOG_MSG_FORMAT = "【Exception】\n{0}" + "\n【Message】\n{1}" + "\n【StackTrace】\n{2}";
        /// <summary>
        /// An assembly full name has the form "Name, Version=..., Culture=..., PublicKeyToken=...".
        /// Splitting on the comma and taking the first part leaves the simple name, which is used
        /// as the event source.
        /// </summary>
        private const char cCHR_ASSEMBLY_SPLITTER = ',';
        private static Object objGetInstLock = new Object();
        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.SystemConfigurationProgram);
        /// <summary>
        /// Null means event-log output is off. outErrorLogInnerProc then writes only to the file
        /// log and returns false.
        /// </summary>
        private static EventLog _evtLogger = null;

        // member variable ---
        private static MTConfiguration _clsConfiguration = null; // 本クラスのインスタンスを格納する為の変数
        private MTOptionConfiguration _clsOption = null;  // Optionに関する全設定を管理する為のクラス
        private MTWindowConfiguration _clsWindow = null;  // Windowに関する全設定を管理する為のクラス
        private MTOtherConfiguration _clsOther = null;  // その他に関する全設定を管理する為のクラス
        private static string _strCurExeFullPath;
        private static string _strTempProfileFullPath;

        /*-----------------------------------------------------
         * プロパティ名：clsOption
         * 内容        ：Optionに関する全設定を管理する為のクラス取得/設定。
         * 作成日      ：2011/12/07
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Property Name : clsOption
         * Contents      : Properties for Option-related setting management of all classes acquisition/setting.
         * CREATE DATE   : 2011/12/07
         * $Version$     : 1.00
        -----------------------------------------------------*/
        public MTOptionConfiguration clsOption
        {
            get
            {
                return _clsOption;
            }

            set
            {
                _clsOption = value;
            }
        }

        /*-----------------------------------------------------
         * プロパティ名：clsWindow
         * 内容        ：Windowに関する全設定を管理する為のクラス取得/設定。
         * CREATE DATE  ：2011/12/07
         * $Version$     ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Property name : clsWindow
         * Contetns      : Properties for Window-related all settings management of classes acquisition / setting.
         * CREATE DATE   : 2011/12/07
         * $Version$     : 1.00
        -----------------------------------------------------*/
        public MTWindowConfiguration clsWindow
        {
            get
            {
                return _clsWindow;
            }

            set
            {
                _clsWindow = value;
            }
        }

        /*-----------------------------------------------------
         * プロパティ名：clsOther
         * 内容        ：その他に関する全設定を管理する為のクラス取得/設定。
         * CREATE DATE  ：2011/12/07
         * $Version$     ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Property name : clsOther
         * Contetns      : Properties for other all settings management of classes acquisition / setting.
         * CREATE DATE   : 2011/12/07
         * $Version$     : 1.00
        -----------------------------------------------------*/
        public MTOtherConfiguration clsOther
        {
            get
            {
                return _clsOther;
            }

            // The previous instance is unsubscribed first, so a replaced section no longer
            // triggers saves. A null value throws NullReferenceException at the subscription,
            // before the field changes.
            set
            {
                if (_clsOther != null)
                {
                    _clsOther.evtChangeConf -= new MTOtherConfiguration.MTEventHandler(changeAutoSaveConf);
                }
                value.evtChangeConf += new MTOtherConfiguration.MTEventHandler(changeAutoSaveConf);
                _clsOther = value;
            }
        }

        /// <summary>
        /// Private, so getInstance is the only way to create the object.
        /// </summary>
        private MTConfiguration()
        {
        }

        /*-----------------------------------------------------
         * メソッド名：getInstance
         * 内容      ：本クラスの唯一のインスタンスを返却する処理
         * CREATE DATE : 2011/12/07
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : getInstance
         * Contents    : Processing process returns a unique instance of the class 
         * CREATE DATE : 2011/12/07
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static MTConfiguration getInstance()
        {
            // The whole check-and-build runs under the lock, so concurrent first callers read the
            // file once and all get the same instance. Later calls also take the lock, just to
            // return the cached one.
            lock (objGetInstLock)
            {
                if (null == _clsConfiguration)
                {
                    MTManagerToolXML clsXml = MTManagerToolXML.getInstance();
                    MTConfiguration clsConfiguration = new MTConfiguration();
                    XmlDocument clsDocument = null;
                    Exception stackEx = null;
                    // True only when the current configuration file was read. False means the
                    // document, if any, came from the readR5Configuration fallback. Each
                    // setProperty receives this flag.
                    bool bReaded = false;

                    // Exceptions other than FileNotFoundException and XmlException leave
                    // getInstance with nothing cached. The next call then starts again from
                    // scratch.
                    try
                    {
                        // If the configuration file exists, to initialize the instance of the configuration file and fasten the contents thereof variables
                        // If the configuration file does not exist, initialize the variable to an empty string
                        // If an XmlException occurs, to initialize the variable in an empty string
                        clsDocument = clsXml.readConfiguration();
                        bReaded = true;
                    }
                    catch (FileNotFoundException ex)
                    {
                        logging.Warn("MTConfiguration", "getInstance",
                            "readConfiguration threw FileNotFoundException.", ex);
                    }
                    catch (XmlException ex)
                    {
                        logging.Error("MTConfiguration", "getInstance",
                            "readConfiguration threw XmlException.", ex);
                    }
                    if (!bReaded)
                    {
                        // Any failure of the fallback read is swallowed. clsDocument stays null
                        // and every section keeps its defaults.
                        try
                        {
                            clsDocument = clsXml.readR5Configuration();
                        }
                        catch { }
                    }

                    // These are created before the document check, so a missing or unreadable file
                    // still yields usable default-valued sections.
                    MTOptionConfiguration clsOptionConf = new MTOptionConfiguration();  // Optionに関する全設定を管理するクラスの格納場所
                    MTWindowConfiguration clsWindowConf = new MTWindowConfiguration();  // Windowに関する全設定を管理するクラスの格納場所
                    MTOtherConfiguration clsOtherConf = new MTOtherConfiguration();  // その他に関する全設定を管理するクラスの格納場所

                    // 初期化処理
                    // タグ名にエラーがある場合は、各構造体で設定されているデフォルト値が設定される
                    // XPath指定のタグ名にエラーがあった場合は、"NullReferenceException"が発生する
                    if (null != clsDocument)
                    {
                        // This is updated before each section is loaded, so the catch blocks name
                        // the section that failed.
                        string strReferenceLogMessage = "MTOptionConfiguration";
                        try
                        {
                            XmlNode clsNode;
                            clsNode =
                                clsDocument.SelectSingleNode(cXML_SUB_BLOCK_SELECT + MTOptionConfiguration.cCONF_NAME);
                            // Window and Other are loaded only when Option's setProperty returns
                            // true; otherwise they keep their defaults.
                            if (clsOptionConf.setProperty(clsNode, bReaded))
                            {
                                strReferenceLogMessage = "MTWindowConfiguration";
                                clsNode =
                                    clsDocument.SelectSingleNode(cXML_SUB_BLOCK_SELECT + MTWindowConfiguration.cCONF_NAME);
                                clsWindowConf.setProperty(clsNode, bReaded);

                                strReferenceLogMessage = "MTOtherConfiguration";
                                clsNode =
                                    clsDocument.SelectSingleNode(cXML_SUB_BLOCK_SELECT + MTOtherConfiguration.cCONF_NAME);
                                clsOtherConf.setProperty(clsNode, bReaded);
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            logging.Error("MTConfiguration", "getInstance",
                                "{0}.setProperty threw ArgumentException.", strReferenceLogMessage);
                            // The exception is held rather than rethrown, so the instance is still
                            // built and cached with whatever was loaded. It is thrown only at the
                            // end.
                            stackEx = ex;
                        }
                        catch (XPathException ex)
                        {
                            logging.Error("MTConfiguration", "getInstance",
                                "{0}.setProperty threw XPathException.", strReferenceLogMessage);
                            stackEx = ex;
                        }
                        catch (NullReferenceException ex)
                        {
                            logging.Error("MTConfiguration", "getInstance",
                                "{0}.setProperty threw NullReferenceException.", strReferenceLogMessage);
                            stackEx = ex;
                        }
                    }

                    // Option and Window must be assigned before Other. Assigning Other wires its
                    // change event to saveConfiguration, which dereferences all three sections.
                    clsConfiguration.clsOption = clsOptionConf;
                    clsConfiguration.clsWindow = clsWindowConf;
                    clsConfiguration.clsOther = clsOtherConf;
                    // イベントログのオブジェクトを初期化する。
                    if (clsOtherConf.OutEventLog && (null == _evtLogger))
                    {
                        _evtLogger = new EventLog();
                        _evtLogger.Log = cSTR_EVTLOG_LOG_TYPE;
                        _evtLogger.MachineName = System.Environment.MachineName;
                        _evtLogger.Source = Assembly.GetEntryAssembly().FullName.Split(cCHR_ASSEMBLY_SPLITTER)[0];
                    }
                    else if (!clsOtherConf.OutEventLog && (null != _evtLogger))
                    {
                        _evtLogger.Close();
                        _evtLogger.Dispose();
                        _evtLogger = null;
                    }

                    // The instance is cached before the held exception is thrown, so only the
                    // first caller sees the error. Every later call returns this instance without
                    // it.
                    _clsConfiguration = clsConfiguration;  // 本クラスのインスタンスを格納
                    if (null != stackEx)
                    {
                        // Configuration整備中に例外が発生していたら呼び出し元に通達する
                        throw stackEx;
                    }
                }
                return _clsConfiguration;
            }
        }

        /*-----------------------------------------------------
         * メソッド名：changeAutoSaveConf
         * 内容      ：自動保存対象に変化があった場合のイベントハンドラ
         * CREATE DATE : 2011/12/21
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : changeAutoSaveConf
         * Contents    : Event handler when there is a change in the auto-save target 
         * CREATE DATE : 2011/12/21
         * $Version$   : 1.00
        -----------------------------------------------------*/
        protected void changeAutoSaveConf(object sender, EventArgs e)
        {
            // Every change event rewrites all three sections, not just the changed value.
            saveConfiguration();
        }

        /*-----------------------------------------------------
         * メソッド名：saveConfiguration
         * 内容      ：現在のConfigurationを保存する
         * CREATE DATE : 2011/12/07
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : saveConfiguration
         * Contents    : Save the current Configuration 
         * CREATE DATE : 2011/12/07
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public void saveConfiguration()
        {
            MTManagerToolXML clsXml = MTManagerToolXML.getInstance();
            // The document is built from the in-memory sections alone; nothing is merged with the
            // file's current contents here.
            XmlDocument clsDocument = new XmlDocument();

            // The declaration is appended before the root element. An XmlDocument holds only one
            // root element, which is appended last.
            XmlDeclaration clsXmlDeclaration = clsDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            clsDocument.AppendChild(clsXmlDeclaration);

            // Nodes from toXml belong to other documents, and appending them directly would throw
            // ArgumentException. Each is therefore deep-copied with ImportNode, in the order
            // Option, Window, Other.
            XmlNode rootMtConfigNode = clsDocument.CreateElement(cXML_ROOT);    // <ManagerToolConfiguration>配下の要素生成

            // <ManagerToolConfiguration>配下の要素に各クラスのXML要素を付加する
            rootMtConfigNode.AppendChild(clsDocument.ImportNode(clsOption.toXml(), true));
            rootMtConfigNode.AppendChild(clsDocument.ImportNode(clsWindow.toXml(), true));
            rootMtConfigNode.AppendChild(clsDocument.ImportNode(clsOther.toXml(), true));
            clsDocument.AppendChild(rootMtConfigNode);

            clsXml.writeConfiguration(clsDocument);
        }

        /*-----------------------------------------------------
         * メソッド名：getShareDirFilePath
         * 内容      ：共有フォルダに配置しているファイルの絶対パスを取得する
         * CREATE DATE : 2011/12/07
         * $Version$   ：1.00
        -----------------------------------------------------*/
        public static string getShareDirFilePath()
        {
            return MTManagerToolXML.convAbsoluteFilePath(string.Empty);
        }

        /*-----------------------------------------------------
         * メソッド名：getCurrentPath
         * 内容      ：自身EXEファイルの存在するフォルダのフルパスを取得する
         * CREATE DATE : 2012/01/13
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : getCurrentPath
         * Contents    : Get the full path of the folder in which the self EXE file exists 
         * CREATE DATE : 2012/01/13
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static string getCurrentPath()
        {
            // The result is cached in a static field on first call. Despite the name, it is the
            // full path of the exe file, not its folder. For example, a system-info path "<dir>"
            // and a launch as "<other>\Tool.exe" give "<dir>\Tool.exe".
            if (string.IsNullOrEmpty(_strCurExeFullPath))
            {
                string strCurrentPath = OptionManager.GetSystemInfo_strPath(RepositoryVer.VER_R6);
                // Only the file name of argument zero is kept; the folder the program was started
                // from is ignored.
                string strExe = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
                _strCurExeFullPath = Path.Combine(strCurrentPath, strExe);
            }
            return _strCurExeFullPath;
        }

        /// <summary>
        /// This follows the same scheme as getCurrentPath but is rooted at the SCP profile temp
        /// path. The result ends in the exe file name and is cached once computed.
        /// </summary>
        public static string getTempProfilePath()
        {
            if (string.IsNullOrEmpty(_strTempProfileFullPath))
            {
                string strCurrentPath = OptionManager.GetSystemInfo_strSCPProfileTempPath(RepositoryVer.VER_R6);
                string strExe = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
                _strTempProfileFullPath = Path.Combine(strCurrentPath, strExe);
            }
            return _strTempProfileFullPath;
        }

        /*-----------------------------------------------------
         * メソッド名：getUpdateServiceDirPath
         * 内容      ：UpdateService.exeファイルが存在するフォルダのフルパスを取得する
         * CREATE DATE : 2012/01/13
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : getUpdateServiceDirPath
         * Contents    : Get the full path of the folder where the UpdateService.exe file exists 
         * CREATE DATE : 2012/01/13
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static string getUpdateServiceDirPath()
        {
            // UpdateService配下のFilePath -- 実行フォルダと同じ階層にUpdateServiceフォルダを持つ構成なので
            // exeファイルの存在するディレクトリ名からファイル名無しでフルパスを取得
            string strDir = Path.GetDirectoryName(MTConfiguration.getCurrentPath());
            // For example, "<dir>\Tool.exe" gives "<dir>\UpdateService".
            return Path.Combine(strDir, cSTR_UPDT_DIR_NAME);
        }

        /*-----------------------------------------------------
         * メソッド名：outErrorLog
         * 概要      ：エラーログの出力
         * 引数      ：ex[Exception]
         * 戻り値    ：true:成功, false:失敗
         * CREATE DATE : 2012/08/23
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : outErrorLog
         * Summary     : To output the error log 
         * Arguments   : ex [Exception]
         * Return value: true: Success, false: failed 
         * CREATE DATE : 2012/08/23
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static bool outErrorLog(Exception ex)
        {
            // A null exception is not logged at all and returns false.
            if (null == ex)
            {
                return false;
            }
            return outErrorLog(ex, ex.Message);
        }

        /*-----------------------------------------------------
         * メソッド名：outErrorLog
         * 概要      ：エラーログの出力
         * 引数      ：ex[Exception], strMessage[string]
         * 戻り値    ：true:成功, false:失敗
         * CREATE DATE : 2012/08/23
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : outErrorLog
         * Summary     : To output the error log 
         * Arguments   : ex [Exception], strMessage [string]
         * Return value: true: Success, false: failure
         * CREATE DATE : 2012/08/23
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static bool outErrorLog(Exception ex, string strMessage)
        {
            if ((null == ex) || (null == strMessage))
            {
                return false;
            }
            // GetType().ToString() yields the full type name, e.g. "System.IO.IOException".
            return outErrorLogInnerProc(ex.GetType().ToString(), strMessage, ex.StackTrace);
        }

        /*-----------------------------------------------------
         * メソッド名：outErrorLog
         * 概要      ：エラーログの出力
         * 引数      ：string strMessage
         * 戻り値    ：true:成功, false:失敗
         * CREATE DATE : 2012/08/23
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : outErrorLog
         * Outlines    : The output of the error log
         * Argument    : string strMessage
         * The return value: true: successfully, false: failure
         * CREATE DATE : 2012/08/23
         * $Version$   : 1.00
        -----------------------------------------------------*/
        public static bool outErrorLog(string strMessage)
        {
            if (null == strMessage)
            {
                return false;
            }
            // Type and stack trace are left empty. The message still goes to the file log and, if
            // enabled, to the event log.
            return outErrorLogInnerProc(string.Empty, strMessage, string.Empty);
        }

        /*-----------------------------------------------------
         * メソッド名：outErrorLogInnerProc
         * 概要      ：エラーログの出力を実行
         * 引数      ：string strExType, string strMsg, string strStackTrace
         * 戻り値    ：true:成功, false:失敗
         * CREATE DATE : 2012/08/23
         * $Version$   ：1.00
        -----------------------------------------------------*/
        /*-----------------------------------------------------
         * Method name : outErrorLogInnerProc
         * Outlines    : Execute the output of the error log 
         * Arguments   : string strExType, string strMsg, string strStackTrace
         * Return value: true: successfully, false: failure 
         * CREATE DATE : 2012/08/23
         * $Version$   : 1.00
        -----------------------------------------------------*/
        private static Object evtlogLock = new Object();
        /// <summary>
        /// This returns false whenever the event log is off, even though the file log was written,
        /// so false does not mean nothing was logged. The lock serializes writes to the shared
        /// event-log object.
        /// </summary>
        private static bool outErrorLogInnerProc(string strExType, string strMsg, string strStackTrace)
        {
            lock (evtlogLock)
            {
                logging.Error(strExType, strMsg, strStackTrace);

                // イベントログ無効の場合、処理終了
                if (null == _evtLogger)
                {
                    return false;
                }
                // イベントログ有効の場合、メッセージ書き込み: _evtLoggerにイベントログのオブジェクト設定済み
                EventLogEntryType entryType = EventLogEntryType.Error;
                // For example, type "System.IO.IOException", message "x" and an empty stack trace
                // give "【Exception】\nSystem.IO.IOException\n【Message】\nx\n【StackTrace】\n".
                string strDisplayMsg = string.Format(cSTR_ERR_EVTLOG_MSG_FORMAT, strExType, strMsg, strStackTrace);
                _evtLogger.WriteEntry(strDisplayMsg, entryType);
                return true;
            }
        }
    }
}
