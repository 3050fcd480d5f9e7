/*
 * Holds miscellaneous ManagerTool settings and moves them to and from an XML element: the
 * repository watch interval, the network retry count and timeout, two last-update timestamps and
 * an event-log flag. The public setters check integer ranges with checkRange and then raise
 * evtChangeConf through sendChangeEvent. The timestamp setters also move their subscription to the
 * new MTDTMClass, so a change inside a held timestamp is reported as a change of this object too.
 * toXml writes the current values under an "Other" root. setProperty reads them back, gathers
 * errors and rethrows the last one only when bR6Setting is true.
 */
using System;
using DSS.DSSLogger;
using ManagerTool.Common;
using System.Xml;

namespace ManagerTool.Configuration
{
    /// <summary>
    /// 雑多な設定を保持するためのクラス．
    /// </summary>
    public class MTOtherConfiguration
    {
        /// <summary>リポジトリ監視間隔（分）（下限）。</summary>
        protected const int cREPO_WATCH_INTVL_MIN = 0;
        /// <summary>リポジトリ監視間隔（分）（上限）。</summary>
        protected const int cREPO_WATCH_INTVL_MAX = 99;
        /// <summary>ネットワークリトライ回数（下限）。</summary>
        protected const int cNETWORK_RETRY_MIN = 1;
        /// <summary>ネットワークリトライ回数（上限）。</summary>
        protected const int cNETWORK_RETRY_MAX = 30;
        /// <summary>ネットワークタイムアウト時間（秒）（下限）。</summary>
        protected const int cNETWORK_TIMEOUT_MIN = 1;
        /// <summary>ネットワークタイムアウト時間（秒）（上限）。</summary>
        protected const int cNETWORK_TIMEOUT_MAX = 60;

        /// <summary>リポジトリ監視間隔（分）（デフォルト値）。</summary>
        private const int cDEF_REPO_WATCH_INTVL = 10;
        /// <summary>ネットワークリトライ回数（デフォルト値）。</summary>
        private const int cDEF_NETWORK_RETRY = 1;
        /// <summary>ネットワークタイムアウト時間（秒）（デフォルト値）。</summary>
        private const int cDEF_NETWORK_TIMEOUT = 20;

        /// <summary>設定名。</summary>
        public const string cCONF_NAME = "Other";
        /// <summary>XMLルート要素名。</summary>
        private const string cXML_ELEM_ROOT = "Other";
        /// <summary>XML リポジトリ監視間隔要素名。</summary>
        private const string cXML_ELEM_REPO_INTVAL = "RepositoryWatchInterval";
        /// <summary>XML ManagerTool最終更新日時要素名。</summary>
        private const string cXML_ELEM_MT_LAST_UPD_DATE = "ManagerToolLastUpdate";
        /// <summary>XML 整数型出力書式。</summary>
        private const string cXML_FORMAT_INTERVAL = "{0:00}";
        /// <summary>XML パッケージ最終更新日時要素名。</summary>
        private const string cXML_ELEM_PKG_LAST_UPD = "PackageLastUpdate";
        /// <summary>XML ネットワーク要素名。</summary>
        private const string cXML_ELEM_NETWORK = "Network";
        /// <summary>XML ネットワークリトライ要素名。</summary>
        private const string cXML_ELEM_NETWORK_RETRY = "Retry";
        /// <summary>XML ネットワークタイムアウト要素名。</summary>
        private const string cXML_ELEM_NETWORK_TIMEOUT = "Timeout";
        /// <summary>XML レジストリイベント登録要素名。</summary>
        private const string cXML_ELEM_OUT_EVT_LOG = "OutEventLog";

        /// <summary>ログ書き出し用クラスのインターフェース</summary>
        private IDssLog logging = LogManager.GetFileLogger(ComponentType.ManagerTool);

        /// <summary>リポジトリ監視間隔（分）。</summary>
        private int _intRepositoryWatchInterval = cDEF_REPO_WATCH_INTVL;
        /// <summary>ManagerToolの最終更新日時。</summary>
        private MTDTMClass _dtmManagerToolLastUpdate;
        /// <summary>パッケージの最終更新日時。</summary>
        private MTDTMClass _dtmPackageLastUpdate;
        /// <summary>ネットワークリトライ回数。</summary>
        private int _intNetworkRetry = cDEF_NETWORK_RETRY;
        /// <summary>ネットワークタイムアウト時間（秒）。</summary>
        private int _intNetworkTimeout = cDEF_NETWORK_TIMEOUT;
        /// <summary>レジストリイベント登録をするか否か</summary>
        private bool _OutEventLog = false;

        /// <summary>リポジトリ監視間隔（分）。</summary>
        public int intRepositoryWatchInterval
        {
            get { return _intRepositoryWatchInterval; }
            set
            {
                // Both bounds are inclusive: 0 and 99 are accepted, while 100 throws before the
                // field changes, so no change event is raised.
                if (!checkRange(value, cREPO_WATCH_INTVL_MIN, cREPO_WATCH_INTVL_MAX))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _intRepositoryWatchInterval = value;
                // The event fires after every accepted assignment, even when the new value equals
                // the old one.
                sendChangeEvent();
            }
        }
        /// <summary>ManagerToolの最終更新日時。</summary>
        public MTDTMClass dtmManagerToolLastUpdate
        {
            get { return _dtmManagerToolLastUpdate; }
            set
            {
                // Unsubscribes from the timestamp being replaced so that later changes to it no
                // longer raise this object's event; removing a freshly built delegate works
                // because delegates compare equal by target and method.
                if (_dtmManagerToolLastUpdate != null)
                {
                    _dtmManagerToolLastUpdate.evtDtmChangeEvt -=
                        new MTDTMClass.dlgChangeEvent(evthndlLastUpdtTime_Change);
                }
                _dtmManagerToolLastUpdate = value;
                // Null is accepted and leaves nothing subscribed; the change event is still
                // raised.
                if (value != null)
                {
                    _dtmManagerToolLastUpdate.evtDtmChangeEvt +=
                        new MTDTMClass.dlgChangeEvent(evthndlLastUpdtTime_Change);
                }
                sendChangeEvent();
            }
        }
        /// <summary>パッケージの最終更新日時。</summary>
        public MTDTMClass dtmPackageLastUpdate
        {
            get { return _dtmPackageLastUpdate; }
            set
            {
                // Same unsubscribe-then-subscribe sequence as for the ManagerTool timestamp, using
                // the same handler.
                if (_dtmPackageLastUpdate != null)
                {
                    _dtmPackageLastUpdate.evtDtmChangeEvt -=
                        new MTDTMClass.dlgChangeEvent(evthndlLastUpdtTime_Change);
                }
                _dtmPackageLastUpdate = value;
                if (value != null)
                {
                    _dtmPackageLastUpdate.evtDtmChangeEvt +=
                        new MTDTMClass.dlgChangeEvent(evthndlLastUpdtTime_Change);
                }
                sendChangeEvent();
            }
        }

        /// <summary>ネットワークリトライ回数。</summary>
        public int intNetworkRetry
        {
            get { return _intNetworkRetry; }
            set
            {
                // Accepts 1 to 30 inclusive; 0 throws ArgumentOutOfRangeException.
                if (!checkRange(value, cNETWORK_RETRY_MIN, cNETWORK_RETRY_MAX))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _intNetworkRetry = value;
                sendChangeEvent();
            }
        }
        /// <summary>ネットワークタイムアウト時間（秒）。</summary>
        public int intNetworkTimeout
        {
            get { return _intNetworkTimeout; }
            set
            {
                // Accepts 1 to 60 inclusive; the default of 20 lies inside.
                if (!checkRange(value, cNETWORK_TIMEOUT_MIN, cNETWORK_TIMEOUT_MAX))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _intNetworkTimeout = value;
                sendChangeEvent();
            }
        }

        /// <summary>レジストリイベント登録をするか否かのフラグ</summary>
        public bool OutEventLog
        {
            // Read-only from outside; only setProperty changes the flag.
            get { return _OutEventLog; }
        }


        /// <summary>
        /// ＸＭＬ文書を生成する。
        /// </summary>
        /// <returns>生成したＸＭＬ文書。</returns>
        public XmlNode toXml()
        {
            // Each call builds a fresh XmlDocument that owns the returned nodes, so a caller
            // adding the result to another document must import it first.
            XmlDocument clsDocument = new XmlDocument();

            // The literal matches the value of cXML_ELEM_ROOT.
            XmlNode clsRoot = clsDocument.CreateElement("Other");

            XmlNode clsLogElem = clsDocument.CreateElement(cXML_ELEM_REPO_INTVAL);
            // "{0:00}" pads to at least two digits: 5 becomes "05" and 10 stays "10"; int.Parse in
            // setProperty reads "05" back as 5.
            clsLogElem.InnerText =
              string.Format(cXML_FORMAT_INTERVAL, intRepositoryWatchInterval);
            clsRoot.AppendChild(clsLogElem);
            // The element is written even when the timestamp is null, leaving it empty;
            // setProperty skips empty text, so on reading the timestamp it already holds is kept.
            clsLogElem = clsDocument.CreateElement(cXML_ELEM_MT_LAST_UPD_DATE);
            if (dtmManagerToolLastUpdate != null)
            {
                clsLogElem.InnerText = dtmManagerToolLastUpdate.getOutputString();
            }
            clsRoot.AppendChild(clsLogElem);
            // On reading, an absent element and an empty one are handled differently; see
            // setProperty.
            clsLogElem = clsDocument.CreateElement(cXML_ELEM_PKG_LAST_UPD);
            if (dtmPackageLastUpdate != null)
            {
                clsLogElem.InnerText = dtmPackageLastUpdate.getOutputString();
            }
            clsRoot.AppendChild(clsLogElem);
            // Retry and Timeout are nested under a Network element and use the same two-digit
            // format, so a retry count of 1 is written as "01".
            XmlNode clsNetworkOption = clsDocument.CreateElement(cXML_ELEM_NETWORK);

            XmlNode clsRetryElem = clsDocument.CreateElement(cXML_ELEM_NETWORK_RETRY);
            clsRetryElem.InnerText =
              string.Format(cXML_FORMAT_INTERVAL, intNetworkRetry);
            clsNetworkOption.AppendChild(clsRetryElem);
            clsRetryElem = clsDocument.CreateElement(cXML_ELEM_NETWORK_TIMEOUT);
            clsRetryElem.InnerText =
              string.Format(cXML_FORMAT_INTERVAL, intNetworkTimeout);
            clsNetworkOption.AppendChild(clsRetryElem);

            clsRoot.AppendChild(clsNetworkOption);
            // OutEventLog is written as an empty element only when the flag is set, since
            // setProperty reads it by presence alone.
            if (OutEventLog)
            {
                clsRoot.AppendChild(clsDocument.CreateElement(cXML_ELEM_OUT_EVT_LOG));
            }
            // Returns the root element only; it is never appended to its document.
            return clsRoot;
        }
        /// <summary>
        /// XML文書からデータを取得する。
        /// </summary>
        /// <param name="clsData">データが格納されたＸＭＬ文書。</param>
        /// <param name="bR6Setting">R6設定なら□　Ｒ５設定なら■</param>
        public void setProperty(XmlNode clsData , bool bR6Setting )
        {
            XmlNode clsNode;
            // Holds only the most recent error, so a later failure overwrites an earlier one. Each
            // element has its own try block, so one bad value does not stop the rest from loading.
            Exception clsError = null;
            try
            {
                clsNode = clsData.SelectSingleNode(cXML_ELEM_REPO_INTVAL);
                // Goes through the property, so a value such as 120 makes the setter throw
                // ArgumentOutOfRangeException. That type derives from ArgumentException, so it is
                // recorded here and the old interval stays.
                intRepositoryWatchInterval = int.Parse(clsNode.InnerText);
            }
            catch (ArgumentException clsCause)
            {
                clsError = clsCause;
            }
            catch (System.Xml.XPath.XPathException clsCause) { clsError = clsCause; }
            try
            {
                clsNode = clsData.SelectSingleNode(cXML_ELEM_MT_LAST_UPD_DATE);
                // Empty text keeps the current timestamp; a FormatException from parsing is
                // wrapped in an ArgumentException before it is recorded.
                if (!string.IsNullOrEmpty(clsNode.InnerText))
                {
                    dtmManagerToolLastUpdate = new MTDTMClass(clsNode.InnerText);
                }
            }
            catch (ArgumentException clsCause) { clsError = clsCause; }
            catch (FormatException clsCause) { clsError = new ArgumentException("format error", clsCause); }
            catch (System.Xml.XPath.XPathException clsCause) { clsError = clsCause; }
            try
            {
                clsNode = clsData.SelectSingleNode(cXML_ELEM_PKG_LAST_UPD);

                // An absent PackageLastUpdate element gets the fixed stamp "19000101T000000",
                // while an empty element keeps the current value.
                if (clsNode == null)
                {
                    dtmPackageLastUpdate = new MTDTMClass("19000101T000000");
                }
                else
                {
                    if (!string.IsNullOrEmpty(clsNode.InnerText))
                    {
                        dtmPackageLastUpdate = new MTDTMClass(clsNode.InnerText);
                    }
                }
            }
            catch (ArgumentException clsCause) { clsError = clsCause; }
            catch (FormatException clsCause) { clsError = new ArgumentException("format error", clsCause); }
            catch (System.Xml.XPath.XPathException clsCause) { clsError = clsCause; }

            // The Network group is optional; when it is missing, retry and timeout keep the values
            // they already had.
            clsNode = clsData.SelectSingleNode(cXML_ELEM_NETWORK);

            if (clsNode != null)
            {
                try
                {
                    XmlNode clsRetryElem = clsNode.SelectSingleNode(cXML_ELEM_NETWORK_RETRY);

                    // Writes the backing field rather than the property, so the value is taken as
                    // read, without checkRange and without a change event.
                    _intNetworkRetry = int.Parse(clsRetryElem.InnerText);
                }
                catch (ArgumentException clsCause) { clsError = clsCause; }
                catch (FormatException clsCause) { clsError = clsCause; }
                catch (OverflowException clsCause) { clsError = clsCause; }
                catch (System.Xml.XPath.XPathException clsCause) { clsError = clsCause; }
                try
                {
                    XmlNode clsTimeoutElem = clsNode.SelectSingleNode(cXML_ELEM_NETWORK_TIMEOUT);

                    // Same handling as Retry; text too large for an int, such as "99999999999",
                    // raises OverflowException, which is recorded.
                    _intNetworkTimeout = int.Parse(clsTimeoutElem.InnerText); ;
                }
                catch (ArgumentException clsCause) { clsError = clsCause; }
                catch (FormatException clsCause) { clsError = clsCause; }
                catch (OverflowException clsCause) { clsError = clsCause; }
                catch (System.Xml.XPath.XPathException clsCause) { clsError = clsCause; }
            }

            try
            {
                // Only the element's presence matters: <OutEventLog>false</OutEventLog> still sets
                // the flag to true, which matches the empty element toXml writes.
                clsNode = clsData.SelectSingleNode(cXML_ELEM_OUT_EVT_LOG);

                if (clsNode != null)
                {
                    _OutEventLog = true;
                }
                else
                {
                    _OutEventLog = false;
                }
            }
            catch (Exception)
            {
                // Any failure during the lookup falls back to false and is not added to clsError.
                _OutEventLog = false;
            }

            // Values that parsed successfully stay applied in every case; with bR6Setting false, a
            // recorded error is dropped without logging.
            if (clsError != null)
            {
                if (bR6Setting == true)
                {
                    logging.Error("MTOtherConfiguration", "setProperty", "setProperty threw an Exception.", clsError);
                    // The stored exception is rethrown after logging, so the caller sees the last
                    // recorded failure, not the first.
                    throw clsError;
                }
            }
        }
        /// <summary>
        /// ある値が指定した範囲内にあるか確認する。
        /// </summary>
        /// <typeparam name="Type"></typeparam>
        /// <param name="value">検査される値。</param>
        /// <param name="min">下限値。</param>
        /// <param name="max">上限値。</param>
        /// <returns>下限値と上限値の間にあるなら真。それ以外は偽。</returns>
        private bool checkRange<Type>(Type value, Type min, Type max)
            where Type : IComparable
        {
            // Both bounds are inclusive: with min 1 and max 30, the values 1 and 30 pass while 0
            // and 31 fail. The int arguments are boxed so that IComparable.CompareTo(object) can
            // be used.
            if ((value.CompareTo(min) >= 0) &&
                (value.CompareTo(max) <= 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// クラスのデータが変更されたタイミングで、それを通知する。
        /// </summary>
        /// <param name="sender">発生元。</param>
        /// <param name="e">イベントの情報。</param>
        public delegate void MTEventHandler(object sender, EventArgs e);
        /// <summary>クラスのフィールドに変更があったことを通知する。</summary>
        private event MTEventHandler _evtChangeConf = null;
        /// <summary>クラスのフィールドに変更があったことを通知するイベント。</summary>
        public event MTEventHandler evtChangeConf
        {
            // The public accessors forward to the private event, which only this class can raise.
            add { _evtChangeConf += value; }
            remove { _evtChangeConf -= value; }
        }
        /// <summary>
        /// クラスのフィールドが変更されたことをイベントに通知する。
        /// </summary>
        private void sendChangeEvent()
        {
            // The null check is needed because invoking an event that has no subscribers would
            // throw NullReferenceException.
            if (_evtChangeConf != null)
            {
                _evtChangeConf(this, new EventArgs());
            }
        }
        /// <summary>
        /// 子オブジェクトにデータが更新されたとき，親オブジェクトにそれを通知する。
        /// </summary>
        /// <param name="sender">発生元。</param>
        /// <param name="evt">データの情報。</param>
        private void evthndlLastUpdtTime_Change(object sender, EventArgs evt)
        {
            // Forwards a change from either held timestamp as a change of this configuration;
            // subscribers receive this object as the sender, not the timestamp.
            sendChangeEvent();
        }
    }
}
