/*
 * Holds the application's option values: language, auto start, background run, proxy, update check
 * and package download schedule. Its setters reject undefined enum values and out-of-range numbers
 * with ArgumentOutOfRangeException. The constructor seeds the language from the local-machine
 * registry. toXml writes the values to an "Option" element tree, and setProperty reads such a tree
 * back, applying each setting independently. Changes to the download interval or start time raise
 * evtChangeDownloadSetting, and setProxyProperty raises evtChangeProxy; getCopy duplicates the
 * object with a separate address string and time object.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using ManagerTool.Repository;

namespace ManagerTool.Configuration
{
    /// <summary>
    /// オプション設定の取り扱い
    /// </summary>
    public class MTOptionConfiguration
    {
        /// <summary>
        /// File logger used only by setProperty, to record the exception it rethrows for R6
        /// settings.
        /// </summary>
        private DSS.DSSLogger.IDssLog logging = DSS.DSSLogger.LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.ODMSAppInstall);

        /// <summary>
        /// 言語
        /// </summary>
        public enum Language
        {
            /// <summary>英語</summary>
            ENU,
            /// <summary>ドイツ語</summary>
            DEU,
            /// <summary>フランス語</summary>
            FRA,
            /// <summary>イタリア語</summary>
            ITA,
            /// <summary>スペイン語</summary>
            ESP,
            /// <summary>ロシア語</summary>
            RUS
        }

        /// <summary>
        /// 自動起動
        /// </summary>
        public enum AutoStart
        {
            /// <summary>起動しない</summary>
            Off = 0,
            /// <summary>起動</summary>
            On = 1,
        }

        /// <summary>
        /// バックグラウンド設定
        /// </summary>
        public enum BackGround
        {
            /// <summary>終了確認をする</summary>
            Off = 0,
            /// <summary>継続確認をする</summary>
            On = 1,
        }

        /// <summary>
        /// ネットワーク接続タイプ
        /// </summary>
        public enum NetworkProxy
        {
            /// <summary>Internet Explorerの設定に従う</summary>
            IESetting = 1,
            /// <summary>プロキシを使用しない</summary>
            ProxyNotUse = 2,
            /// <summary>ユーザーが指定する</summary>
            UserSetting = 3,
        }

        /// <summary>
        /// 自動更新確認
        /// </summary>
        public enum AutoUpdate
        {
            /// <summary>更新を確認しない</summary>
            Off = 0,
            /// <summary>更新を確認する</summary>
            On = 1,
        }

        /// <summary>
        /// プロキシポート番号の値チェック用(最小値)
        /// </summary>
        public const int cPROXY_PORT_MIN = 0;

        /// <summary>
        /// プロキシポート番号の値チェック用(最大値)
        /// </summary>
        public const int cPROXY_PORT_MAX = 65535;

        /// <summary>
        /// 更新確認間隔の値チェック用(最小値)
        /// </summary>
        public const int cUPDATE_INTVL_MIN = 1;

        /// <summary>
        /// 更新確認間隔の値チェック用(最大値)
        /// </summary>
        public const int cUPDATE_INTVL_MAX = 50;

        /// <summary>
        /// パッケージ差分取得開始からの間隔の値チェック用(最小値)
        /// </summary>
        public const int cPACK_DOWNLOAD_INTVL_MIN = 1;

        /// <summary>
        /// パッケージ差分取得開始からの間隔の値チェック用(最大値)
        /// </summary>
        public const int cPACK_DOWNLOAD_INTVL_MAX = 50;

        /// <summary>
        /// 言語のデフォルト値
        /// </summary>
        private const int cDEF_LANGUAGE = (int)Language.ENU;
        /// <summary>
        /// Default language code, used as the initial strLanguage and as the replacement when
        /// setProperty reads "ITA".
        /// </summary>
        private const string cSTR_DEF_LANGUAGE = "ENU";

        /// <summary>
        /// 言語
        /// </summary>
        private string _strLanguage = cSTR_DEF_LANGUAGE;

        /// <summary>
        /// リポジトリパスのデフォルト値
        /// </summary>
        private const string cDEF_REPO_PATH = "";

        /// <summary>
        /// 自動起動のデフォルト値
        /// </summary>
        private const int cDEF_AUTO_START = (int)AutoStart.Off;

        /// <summary>
        /// バックグラウンド動作のデフォルト値
        /// </summary>
        private const int cDEF_BACK_GROUND = (int)BackGround.Off;

        /// <summary>
        /// ネットワーク接続タイプのデフォルト値
        /// </summary>
        private const int cDEF_PROXY_TYPE = (int)NetworkProxy.IESetting;

        /// <summary>
        /// ネットワーク接続アドレスのデフォルト値
        /// </summary>
        private const string cDEF_PROXY_ADDR = "";

        /// <summary>
        /// ネットワーク接続ポート番号のデフォルト値
        /// </summary>
        private const int cDEF_PROXY_PORT = 80;

        /// <summary>
        /// 自動更新のデフォルト値
        /// </summary>
        private const int cDEF_AUTO_UPDATE = (int)AutoUpdate.Off;

        /// <summary>
        /// 更新確認間隔のデフォルト値
        /// </summary>
        private const int cDEF_AUTO_UPDATE_INTVL = 4;

        /// <summary>
        /// パッケージ差分取得開始時刻(時)のデフォルト値
        /// </summary>
        private const int cXML_DNLD_START = 15;

        /// <summary>
        /// 自動起動
        /// </summary>
        private int _intAutoStart = cDEF_AUTO_START;

        /// <summary>
        /// XML設定ファイル用の名前
        /// </summary>
        public const string cCONF_NAME = "Option";

        /// <summary>
        /// XML用の文字列(ルート)
        /// </summary>
        private const string cXML_ELEM_ROOT = "Option";

        /// <summary>
        /// XML用の文字列(GENE)
        /// </summary>
        private const string cXML_ELEM_GENE = "General";

        /// <summary>
        /// XML用の文字列(GENE.LANG)
        /// </summary>
        private const string cXML_ELEM_GENE_LANG = "Language";

        /// <summary>
        /// XML用の文字列(GENE.REPO)
        /// </summary>
        private const string cXML_ELEM_GENE_REPO = "Repository";

        /// <summary>
        /// XML用の文字列(GENE.AUTO)
        /// </summary>
        private const string cXML_ELEM_GENE_AUTO_STRT = "AutoStart";

        /// <summary>
        /// XML用の文字列(GENE.BACK)
        /// </summary>
        private const string cXML_ELEM_GENE_BACK = "Background";

        /// <summary>
        /// XML用の文字列(REPO)
        /// </summary>
        private const string cXML_ELEM_REPO = "RepositoryList";

        /// <summary>
        /// XML用の文字列(REPO.REPO)
        /// </summary>
        private const string cXML_ELEM_REPO_ELEMENT = "Repository";

        /// <summary>
        /// XML用の文字列(REPO.REPO.ATT)
        /// </summary>
        private const string cXML_ELEM_REPO_ORDER = "order";

        /// <summary>
        /// XML用の文字列(NET)
        /// </summary>
        private const string cXML_ELEM_NET = "Network";

        /// <summary>
        /// XML用の文字列(NET.PROX)
        /// </summary>
        private const string cXML_ELEM_NET_PROX = "Proxy";

        /// <summary>
        /// XML用の文字列(NET.ADDR)
        /// </summary>
        private const string cXML_ELEM_NET_ADDR = "Address";

        /// <summary>
        /// XML用の文字列(NET.PORT)
        /// </summary>
        private const string cXML_ELEM_NET_PORT = "Port";

        /// <summary>
        /// XML用の文字列(UPDT)
        /// </summary>
        private const string cXML_ELEM_UPDT = "Update";

        /// <summary>
        /// XML用の文字列(UPDT.AUTO)
        /// </summary>
        private const string cXML_ELEM_UPDT_AUTO = "AutoUpdate";

        /// <summary>
        /// XML用の文字列(UPDT.INTVL)
        /// </summary>
        private const string cXML_ELEM_UPDT_INTVL = "Interval";

        /// <summary>
        /// XML用の書式(UPDT.INTVL)
        /// </summary>
        private const string cXML_FORMAT_INTERVAL = "{0:00}";

        /// <summary>
        /// XML用の文字列(DNLD)
        /// </summary>
        private const string cXML_ELEM_DNLD = "Download";

        /// <summary>
        /// XML用の文字列(DNLD.INTVL)
        /// </summary>
        private const string cXML_ELEM_DNLD_INTVL = "Interval";

        /// <summary>
        /// XML用の文字列(DNLD.START)
        /// </summary>
        private const string cXML_ELEM_DNLD_START = "StartTime";

        /// <summary>
        /// インストール情報のレジストリキー
        /// </summary>
        private const string cREG_INSTALL_KEY = "SOFTWARE\\Minoza\\ODMSR6\\Install";

        /// <summary>
        /// ネットワークドライブの接続先を取得する
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        /// <summary>
        /// 言語
        /// </summary>
        private int _intLanguage = cDEF_LANGUAGE;

        /// <summary>
        /// レジストリの値(言語)
        /// </summary>
        public Language intLanguage
        {
            // _intLanguage and _strLanguage are independent: setting one never changes the other,
            // and only strLanguage is read from the registry, read from XML and written by toXml.
            get
            {
                return (Language)_intLanguage;
            }
            set
            {
                // Enum.IsDefined rejects casts of undefined numbers, e.g. (Language)9, while
                // Language.RUS (5) passes; the other enum-backed setters below use the same check.
                if (!Enum.IsDefined(typeof(Language), value))
                {
                    // The rejected number is passed as the exception's paramName and
                    // "ArgumentOutOfRange" as its message, so callers find the bad value in
                    // ParamName.
                    throw new ArgumentOutOfRangeException(((int)value).ToString(), "ArgumentOutOfRange");
                }
                _intLanguage = (int)value;
            }
        }
        public string strLanguage
        {
            get { return this._strLanguage; }
            // No validation: any string, including null or an unknown code, is stored as given.
            set { this._strLanguage = value; }
        }

        /// <summary>
        /// バックグラウンド動作
        /// </summary>
        private int _intBackgroundRun = cDEF_BACK_GROUND;

        /// <summary>
        /// ネットワーク接続タイプ
        /// </summary>
        private int _intNetProxyType = cDEF_PROXY_TYPE;

        /// <summary>
        /// ネットワーク接続アドレス
        /// </summary>
        private string _strNetProxyAddress = cDEF_PROXY_ADDR;

        /// <summary>
        /// ネットワーク接続ポート番号
        /// </summary>
        private int _intNetPortNum = cDEF_PROXY_PORT;

        /// <summary>
        /// 自動更新
        /// </summary>
        private int _intAutoUpdate = cDEF_AUTO_UPDATE;

        /// <summary>
        /// 更新確認間隔
        /// </summary>
        private int _intAutoUpdateInterval = cDEF_AUTO_UPDATE_INTVL;

        /// <summary>
        /// パッケージ差分取得開始からの間隔
        /// </summary>
        private int _intPackageUpdateInterval = cDEF_AUTO_UPDATE_INTVL;

        /// <summary>
        /// パッケージ差分取得開始時刻
        /// </summary>
        private ManagerTool.Common.MTTIMEClass _timPackageUpdateStartTime = new ManagerTool.Common.MTTIMEClass(new TimeSpan(cXML_DNLD_START, 0, 0));

        /// <summary>
        /// レジストリの値(自動起動)
        /// </summary>
        public AutoStart intAutoStart
        {
            get
            {
                return (AutoStart)_intAutoStart;
            }
            set
            {
                // Only Off (0) and On (1) pass; (AutoStart)2 throws and the previous value stays.
                if (!Enum.IsDefined(typeof(AutoStart), value))
                {
                    throw new ArgumentOutOfRangeException(((int)value).ToString(), "ArgumentOutOfRange");
                }
                _intAutoStart = (int)value;
            }
        }

        /// <summary>
        /// レジストリの値(バックグラウンド動作)
        /// </summary>
        public BackGround intBackgroundRun
        {
            get
            {
                return (BackGround)_intBackgroundRun;
            }
            set
            {
                if (!Enum.IsDefined(typeof(BackGround), value))
                {
                    throw new ArgumentOutOfRangeException(((int)value).ToString(), "ArgumentOutOfRange");
                }
                _intBackgroundRun = (int)value;
            }
        }

        /// <summary>
        /// レジストリの値(ネットワーク接続タイプ)
        /// </summary>
        public NetworkProxy intNetProxyType
        {
            get
            {
                return (NetworkProxy)_intNetProxyType;
            }
            set
            {
                // NetworkProxy starts at 1, so (NetworkProxy)0, the default value of an unassigned
                // enum variable, is rejected here.
                if (!Enum.IsDefined(typeof(NetworkProxy), value))
                {
                    throw new ArgumentOutOfRangeException(((int)value).ToString(), "ArgumentOutOfRange");
                }
                _intNetProxyType = (int)value;
            }
        }

        /// <summary>
        /// レジストリの値(ネットワーク接続アドレス)
        /// </summary>
        public string strNetProxyAddress
        {
            get
            {
                // A null assigned through the setter becomes String.Empty on the next read, so
                // toXml and getCopy's string.Copy, which throws on null, receive a string.
                if (_strNetProxyAddress == null)
                {
                    _strNetProxyAddress = String.Empty;
                }
                return _strNetProxyAddress;
            }
            set
            {
                _strNetProxyAddress = value;
            }
        }

        public int intNetPortNum
        {
            get
            {
                return _intNetPortNum;
            }
            set
            {
                // The range is inclusive 0..65535: 65535 is stored, while 65536 or -1 throws and
                // the old port is kept.
                if (!checkRange(value, cPROXY_PORT_MIN, cPROXY_PORT_MAX))
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), "ArgumentOutOfRange");
                }
                _intNetPortNum = value;
            }
        }

        /// <summary>
        /// レジストリの値(自動更新)
        /// </summary>
        public AutoUpdate intAutoUpdate
        {
            get
            {
                return (AutoUpdate)_intAutoUpdate;
            }
            set
            {
                if (!Enum.IsDefined(typeof(AutoUpdate), value))
                {
                    throw new ArgumentOutOfRangeException(((int)value).ToString(), "ArgumentOutOfRange");
                }
                _intAutoUpdate = (int)value;
            }
        }

        /// <summary>
        /// 更新確認間隔
        /// </summary>
        public int intAutoUpdateInterval
        {
            get
            {
                return this._intAutoUpdateInterval;
            }
            set
            {
                // Inclusive range 1..50: 0 or 51 throws, leaving the previous interval in place.
                if (!checkRange(value, cUPDATE_INTVL_MIN, cUPDATE_INTVL_MAX))
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), "ArgumentOutOfRange");
                }

                this._intAutoUpdateInterval = value;
            }
        }

        /// <summary>
        /// パッケージ差分取得開始からの間隔
        /// </summary>
        public int intPackageUpdateInterval
        {
            get
            {
                return this._intPackageUpdateInterval;
            }
            set
            {
                // Same inclusive 1..50 check; a rejected value throws before the field or any
                // event is touched.
                if (!checkRange(value, cPACK_DOWNLOAD_INTVL_MIN, cPACK_DOWNLOAD_INTVL_MAX))
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), "ArgumentOutOfRange");
                }

                this._intPackageUpdateInterval = value;
                // Raised on every accepted assignment, even when the value is unchanged, including
                // the assignments setProperty makes while loading.
                this.OnChangeDownloadSetting();
            }
        }

        /// <summary>
        /// パッケージ差分取得開始時刻
        /// </summary>
        public ManagerTool.Common.MTTIMEClass timPackageUpdateStartTime
        {
            get
            {
                return this._timPackageUpdateStartTime;
            }
            // The instance created by the field initializer is stored directly in the field, so
            // its evtDtmChangeEvt is forwarded only after this setter has run at least once.
            set
            {
                //イベント解除
                if (this._timPackageUpdateStartTime != null)
                {
                    // Removing with a freshly built delegate works because delegate equality
                    // compares target and method. This detaches this object from the outgoing time
                    // instance, so later changes to that instance no longer raise
                    // evtChangeDownloadSetting here.
                    this._timPackageUpdateStartTime.evtDtmChangeEvt -= new ManagerTool.Common.MTTIMEClass.dlgChangeEvent(this.evthndlTimPackUpdateStrTim_Change);
                }

                //参照の取り替え
                this._timPackageUpdateStartTime = value;

                //イベント登録
                if (value != null)
                {
                    // Subscribing makes changes that the new time object reports through
                    // evtDtmChangeEvt reach evthndlTimPackUpdateStrTim_Change, which re-raises
                    // them as evtChangeDownloadSetting.
                    this._timPackageUpdateStartTime.evtDtmChangeEvt += new ManagerTool.Common.MTTIMEClass.dlgChangeEvent(this.evthndlTimPackUpdateStrTim_Change);
                }

                //イベント通知
                this.OnChangeDownloadSetting();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTOptionConfiguration()
        {

            // Any exception while reading the registry, such as a security or IO error, is
            // swallowed and falls through to the ENU default below.
            try
            {
                //レジストリから言語を取得
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(cREG_INSTALL_KEY);
                // OpenSubKey returns null when the key does not exist, which also leads to the
                // default.
                if (regKey != null)
                {
                    // The value name is the same "Language" string used as the XML element name;
                    // the object is stored via ToString without being checked against the Language
                    // enum.
                    Object regObj = regKey.GetValue(cXML_ELEM_GENE_LANG);
                    if (regObj != null)
                    {
                        this.strLanguage = regObj.ToString();
                        // Returning here skips the default assignment at the end of the
                        // constructor.
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when the key or the value is missing or the read threw; strLanguage then
            // becomes "ENU".
            this.strLanguage = Language.ENU.ToString();
        }

        /// <summary>
        /// オブジェクトのコピーを生成する
        /// </summary>
        public MTOptionConfiguration getCopy()
        {
            // MemberwiseClone copies every field, including the evtChangeProxy and
            // evtChangeDownloadSetting delegate fields, so the copy starts with the same
            // subscribers as this object and, until it is replaced below, the same time object.
            MTOptionConfiguration clsNewData = (MTOptionConfiguration)this.MemberwiseClone();

            // The property getter has already turned null into String.Empty; strings are
            // immutable, so this only yields a distinct string instance.
            clsNewData.strNetProxyAddress = string.Copy(this.strNetProxyAddress);

            if (this.timPackageUpdateStartTime != null)
            {
                // The time is rebuilt from its dialog string instead of being shared. The setter
                // removes only the copy's handler, which was never attached to the shared
                // original. It then subscribes the copy and raises the copy's
                // evtChangeDownloadSetting, whose invocation list came from the original, so the
                // original's subscribers get one notification with the copy as sender.
                clsNewData.timPackageUpdateStartTime = new ManagerTool.Common.MTTIMEClass(this.timPackageUpdateStartTime.getOutputDialogString());
            }

            return clsNewData;
        }

        /// <summary>
        /// XML化
        /// </summary>
        /// <returns>XML化したデータ</returns>
        public XmlNode toXml()
        {

            /////////////////////////////////////////////////////
            // XMLデータ作成開始
            /////////////////////////////////////////////////////
            XmlDocument objDoc = new XmlDocument();

            //////////////////////////
            // OptionNode             //
            //////////////////////////
            XmlNode objOptionNode;
            // Every node belongs to objDoc, a document created only for this call. The root is
            // returned without being appended to it, so a caller placing it into another
            // XmlDocument must import it first, because AppendChild rejects nodes owned by a
            // different document.
            objOptionNode = objDoc.CreateElement(cXML_ELEM_ROOT);

            //////////////////////////
            // General情報メンバ     //
            //////////////////////////
            XmlNode objGeneNode = objDoc.CreateElement(cXML_ELEM_GENE);

            // 言語メンバ
            XmlNode objLangMember;
            // The layout is Option/General(Language, AutoStart, Background), Network(Proxy,
            // Address, Port), Update(AutoUpdate, Interval) and Download(Interval, StartTime). No
            // Repository element is written, although setProperty reads one for non-R6 data.
            objLangMember = objDoc.CreateElement(cXML_ELEM_GENE_LANG);
            // The language code string is written, not the intLanguage number.
            objLangMember.InnerText = this.strLanguage;
            objGeneNode.AppendChild(objLangMember);

            // AutoStart起動メンバ
            XmlNode objAutoStartMember;
            objAutoStartMember = objDoc.CreateElement(cXML_ELEM_GENE_AUTO_STRT);
            // Enum settings are written as their integer values, e.g. AutoStart.On becomes "1";
            // setProperty's Enum.Parse accepts these numeric strings.
            objAutoStartMember.InnerText = ((int)this.intAutoStart).ToString();
            objGeneNode.AppendChild(objAutoStartMember);

            // SubForm起動メンバ
            XmlNode objBackGroundMember;
            objBackGroundMember = objDoc.CreateElement(cXML_ELEM_GENE_BACK);
            objBackGroundMember.InnerText = ((int)this.intBackgroundRun).ToString();
            objGeneNode.AppendChild(objBackGroundMember);

            // オプションXMLメンバにGene情報メンバを付け加えます
            objOptionNode.AppendChild(objGeneNode);

            //////////////////////////
            // Network情報メンバ     //
            //////////////////////////
            XmlNode objNetNode = objDoc.CreateElement(cXML_ELEM_NET);

            // Network接続方法メンバ
            XmlNode objNetConProx;
            objNetConProx = objDoc.CreateElement(cXML_ELEM_NET_PROX);
            objNetConProx.InnerText = ((int)this.intNetProxyType).ToString();
            objNetNode.AppendChild(objNetConProx);

            // Network接続アドレスメンバ
            XmlNode objNetConAdr;
            objNetConAdr = objDoc.CreateElement(cXML_ELEM_NET_ADDR);
            // Never null here, because the getter substitutes String.Empty.
            objNetConAdr.InnerText = this.strNetProxyAddress;
            objNetNode.AppendChild(objNetConAdr);

            // Network接続ポートメンバ
            XmlNode objNetConPort;
            objNetConPort = objDoc.CreateElement(cXML_ELEM_NET_PORT);
            objNetConPort.InnerText = this.intNetPortNum.ToString();
            objNetNode.AppendChild(objNetConPort);

            // オプションXMLメンバにNetwork情報メンバを付け加えます
            objOptionNode.AppendChild(objNetNode);

            //////////////////////////
            // Update情報メンバ      //
            //////////////////////////
            XmlNode objUpdateNode = objDoc.CreateElement(cXML_ELEM_UPDT);

            // 自動更新メンバ
            XmlNode objAutoUpdateMember;
            objAutoUpdateMember = objDoc.CreateElement(cXML_ELEM_UPDT_AUTO);
            objAutoUpdateMember.InnerText = ((int)this.intAutoUpdate).ToString();
            objUpdateNode.AppendChild(objAutoUpdateMember);

            //更新確認間隔メンバ
            XmlNode objIntervalMember;
            objIntervalMember = objDoc.CreateElement(cXML_ELEM_UPDT_INTVL);
            // "{0:00}" pads to at least two digits: 4 is written "04" and 12 stays "12";
            // Int32.Parse in setProperty reads "04" back as 4.
            objIntervalMember.InnerText = String.Format(cXML_FORMAT_INTERVAL, this.intAutoUpdateInterval);
            objUpdateNode.AppendChild(objIntervalMember);

            // オプションXMLメンバにUpdates情報メンバを付け加えます
            objOptionNode.AppendChild(objUpdateNode);

            //////////////////////////
            // パッケージDL情報メンバ //
            //////////////////////////
            XmlNode objDownloadNode = objDoc.CreateElement(cXML_ELEM_DNLD);

            //パッケージ差分取得開始メンバ
            XmlNode objDownloadInterval = objDoc.CreateElement(cXML_ELEM_DNLD_INTVL);
            // ToString("00") gives the same two-digit form as the update interval, e.g. the
            // default 4 becomes "04".
            objDownloadInterval.InnerText = this.intPackageUpdateInterval.ToString("00");
            objDownloadNode.AppendChild(objDownloadInterval);

            //パッケージ差分取得開始時刻メンバ
            XmlNode objDownloadStartTime = objDoc.CreateElement(cXML_ELEM_DNLD_START);
            // Requires timPackageUpdateStartTime to be non-null; if the setter was given null,
            // this line throws NullReferenceException.
            objDownloadStartTime.InnerText = this.timPackageUpdateStartTime.getOutputFileString();
            objDownloadNode.AppendChild(objDownloadStartTime);

            // オプションXMLメンバにパッケージDL情報メンバを付け加えます
            objOptionNode.AppendChild(objDownloadNode);

            return objOptionNode;
        }

        /// <summary>
        /// XMLデータより設定を取得する
        /// </summary>
        /// <param name="clsData">XMLデータ</param>
        /// <param name="bR6Setting">R6の設定かどうか</param>
        /// <returns>Generalノードが無い場合はfalse</returns>
        public Boolean setProperty(XmlNode clsData, Boolean bR6Setting)
        {
            // Each setting is read in its own try block, so a bad value leaves only that setting
            // unchanged and later settings are still applied; the caught exception is remembered,
            // and a later one overwrites an earlier one. Only ArgumentException (including
            // ArgumentOutOfRangeException from the setters) and XPathException are caught, plus
            // NullReferenceException for the repository path. A null node elsewhere, or a
            // FormatException or OverflowException from Int32.Parse, leaves the method at once
            // with the earlier settings already applied.
            XmlNode clsLoopNode;
            XmlNode clsGeneNode;

            // 例外クラス
            Exception clsException = null;

            // GeneノードからデータXML格納
            clsGeneNode = clsData.SelectSingleNode(cXML_ELEM_GENE);
            // Without a General node nothing is changed and false is returned.
            if (clsGeneNode == null)
            {
                return false;
            }

            //----------------------
            // 言語情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_GENE_LANG);
                if (clsLoopNode != null)
                {
                    // 数値の場合文字列に変換
                    if (this.IsNumeric(clsLoopNode.InnerText))
                    {
                        // Numeric text is mapped through the enum, so "2" becomes "FRA".
                        // Enum.Parse also accepts undefined numbers, so "9" is stored as "9". Text
                        // such as "1.5", which IsNumeric accepts, makes Enum.Parse throw
                        // ArgumentException, and the language stays unchanged.
                        this.strLanguage = ((Language)Enum.Parse(typeof(Language), clsLoopNode.InnerText)).ToString();
                    }
                    else
                    {
                        this.strLanguage = clsLoopNode.InnerText;
                    }

                    // イタリア語の場合、英語をデフォルト設定とする
                    if (string.Compare(this.strLanguage, "ITA", true) == 0)
                    {
                        this.strLanguage = cSTR_DEF_LANGUAGE;
                    }
                }
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // リポジトリパス情報
            //----------------------
            if (!bR6Setting)
            {
                try
                {
                    clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_GENE_REPO);
                    // A missing Repository element leaves clsLoopNode null, and the resulting
                    // NullReferenceException is caught below; an empty path registers nothing.
                    string path = clsLoopNode.InnerText;
                    if (!String.IsNullOrEmpty(path))
                    {
                        MTRepositoryManagers.RepositoryAddRegistry(path);
                    }
                }
                //----------------------
                // 例外処理（パース不可）
                //----------------------
                catch (ArgumentException e)
                {
                    clsException = e;
                }
                catch (System.Xml.XPath.XPathException e)
                {
                    clsException = e;
                }
                catch (NullReferenceException e)
                {
                    clsException = e;
                }
            }

            //----------------------
            // 自動起動情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_GENE_AUTO_STRT);
                // Enum.Parse accepts names and numbers, so "1" or "On" sets On. "5" parses, but
                // the setter's IsDefined check throws ArgumentOutOfRangeException, which is
                // caught. A missing AutoStart element throws NullReferenceException, which is not
                // caught.
                this.intAutoStart = (AutoStart)Enum.Parse(typeof(AutoStart), clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // バックグラウンド起動情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_GENE_BACK);
                this.intBackgroundRun = (BackGround)Enum.Parse(typeof(BackGround), clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            // ネットワークノードからデータXML格納
            clsGeneNode = clsData.SelectSingleNode(cXML_ELEM_NET);

            //----------------------
            // ネットワーク接続情報
            //----------------------
            try
            {
                // clsGeneNode now refers to the Network node; if that node is absent, this line
                // throws NullReferenceException out of the method.
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_NET_PROX);
                this.intNetProxyType = (NetworkProxy)Enum.Parse(typeof(NetworkProxy), clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }


            //----------------------
            // ネットワーク接続アドレス情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_NET_ADDR);
                // Address text is stored unchecked; an empty element gives an empty string.
                this.strNetProxyAddress = clsLoopNode.InnerText;
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // ネットワークポート情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_NET_PORT);
                // A port such as "70000" parses and is then rejected by the setter, which is
                // caught; non-numeric text throws FormatException, which is not caught here.
                this.intNetPortNum = Int32.Parse(clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            // 自動更新ノードからデータXML格納
            clsGeneNode = clsData.SelectSingleNode(cXML_ELEM_UPDT);
            //----------------------
            // 自動更新情報
            //----------------------
            try
            {
                // Same pattern for the Update node: an absent node or element propagates
                // NullReferenceException.
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_UPDT_AUTO);
                this.intAutoUpdate = (AutoUpdate)Enum.Parse(typeof(AutoUpdate), clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // 自動更新間隔情報
            //----------------------
            try
            {
                clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_UPDT_INTVL);
                // "00" parses to 0, so the setter throws; the exception is caught and the previous
                // interval is kept.
                this.intAutoUpdateInterval = Int32.Parse(clsLoopNode.InnerText);
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // パッケージ差分開始ノードからデータXMLを格納
            //----------------------
            clsGeneNode = clsData.SelectSingleNode(cXML_ELEM_DNLD);
            try
            {
                // An absent Download node is the one section with a fallback: the interval is
                // reset to the default 4, which raises evtChangeDownloadSetting, and the start
                // time to 15:00:00.
                if (clsGeneNode == null)
                {
                    this.intPackageUpdateInterval = cDEF_AUTO_UPDATE_INTVL;
                }
                else
                {
                    clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_DNLD_INTVL);
                    this.intPackageUpdateInterval = Int32.Parse(clsLoopNode.InnerText);
                }
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            //----------------------
            // パッケージ差分開始時刻情報
            //----------------------
            try
            {
                if (clsGeneNode == null)
                {
                    // "15:00:00" matches the hour in cXML_DNLD_START used for the initial value.
                    this.timPackageUpdateStartTime.setTIMEByString("15:00:00");
                }
                else
                {
                    clsLoopNode = clsGeneNode.SelectSingleNode(cXML_ELEM_DNLD_START);
                    // setTIMEByString changes the existing time object in place instead of
                    // replacing it, so the timPackageUpdateStartTime setter and its notification
                    // do not run here.
                    this.timPackageUpdateStartTime.setTIMEByString(clsLoopNode.InnerText);
                }
            }
            //----------------------
            // 例外処理（パース不可）
            //----------------------
            catch (ArgumentException e)
            {
                clsException = e;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                clsException = e;
            }

            // パラメータのセットで1つでもエラーが出力されたらスロー
            if (clsException != null)
            {
                // Only the last recorded exception is rethrown, and only for R6 data after logging
                // it; for non-R6 data parse failures are dropped and the method still returns
                // true.
                if (bR6Setting)
                {
                    this.logging.Error("MTOptionConfiguration", "setProperty", "setProperty threw an Exception.", clsException);
                    throw clsException;
                }
            }

            return true;
        }

        /// <summary>
        /// プロパティを設定する
        /// </summary>
        public void setProxyProperty(NetworkProxy enumProxyType, string strProxyAddress, int intPortNum)
        {
            // Address and port are validated and stored only for UserSetting; for the other types
            // they keep their previous values.
            if (enumProxyType == NetworkProxy.UserSetting)
            {
                // The old values are saved so a rejected port can be undone.
                string strOldAddress = this.strNetProxyAddress;
                int intOldPort = this.intNetPortNum;

                // ユーザー設定の時は入力チェックを行う
                try
                {
                    // The order matters: the proxy type is assigned last, so if the port setter
                    // throws (e.g. for 70000), the type is still the previous one and only address
                    // and port need restoring. The address setter accepts anything, so only the
                    // port can fail.
                    this.strNetProxyAddress = strProxyAddress;
                    this.intNetPortNum = intPortNum;
                    this.intNetProxyType = enumProxyType;
                }
                //入力が不正で例外が出たら値を戻す
                catch (ArgumentException)
                {
                    // Restoring cannot fail, because intOldPort already passed the range check
                    // when it was stored.
                    this.strNetProxyAddress = strOldAddress;
                    this.intNetPortNum = intOldPort;
                    // The rethrow also skips the evtChangeProxy notification below.
                    throw;
                }
            }
            else
            {
                // An undefined type throws ArgumentOutOfRangeException here, which also happens
                // before the event.
                this.intNetProxyType = enumProxyType;
            }

            //ここからイベント発行
            if (this.evtChangeProxy != null)
            {
                // Raised after every call that reaches this point, even if nothing changed, with
                // this object as sender.
                this.evtChangeProxy(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// 値が範囲内にあるか返す
        /// </summary>
        /// <param name="value">チェックする値</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns>範囲内にある場合はtrue、範囲内にない場合はfalse</returns>
        private bool checkRange<Type>(Type value, Type min, Type max) where Type : IComparable
        {
            // 範囲内の時
            if (value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0)
            {
                // Both bounds are inclusive: with min 1 and max 50, the values 1 and 50 return
                // true, while 0 and 51 return false. Int32 values are boxed for
                // IComparable.CompareTo, which requires the argument to be an Int32 as well.
                return true;
            }

            return false;
        }

        /// <summary>
        /// オプション設定の変更を通知するデリゲート
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        public delegate void MTEventHandler(object sender, EventArgs e);


        //ネットワーク接続が変わった時に呼ばれる
        public event MTEventHandler evtChangeProxy;

        /// <summary>
        /// パッケージDL情報に変更があったときに呼ばれる
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="evt">パラメータ</param>
        private void evthndlTimPackUpdateStrTim_Change(object sender, EventArgs evt)
        {
            // Forwards a change reported by the subscribed time object as
            // evtChangeDownloadSetting, with this configuration as sender rather than the time
            // object.
            this.OnChangeDownloadSetting();
        }

        /// <summary>
        /// パッケージDL情報が変更されたときのイベントを発行する
        /// </summary>
        private void OnChangeDownloadSetting()
        {
            //イベント発行
            if (this.evtChangeDownloadSetting != null)
            {
                // Invoked synchronously on the thread that changed the setting; the null check
                // skips the call when no handler is attached.
                this.evtChangeDownloadSetting(this, EventArgs.Empty);
            }
        }

        //パッケージDL情報が変更された時に呼ばれる
        public event MTEventHandler evtChangeDownloadSetting;

        /// <summary>
        /// Used by setProperty to decide whether the language text is an enum number; returns false
        /// for null or empty input.
        /// </summary>
        public bool IsNumeric(string str)
        {
            double result;
            // NumberStyles.Any with a null provider uses the current culture, so text with signs,
            // surrounding spaces, thousands separators, decimals, exponents or the currency symbol
            // counts as numeric, e.g. "1.5" or " 2 ".
            return double.TryParse(str, System.Globalization.NumberStyles.Any, null, out result);
        }
    }
}
