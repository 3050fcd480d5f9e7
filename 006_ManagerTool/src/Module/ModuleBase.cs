/*
 * Holds one module's record and converts it to and from a "module" XML element. The record covers
 * name, version, type, file name, size, registration time, description, extension name and a
 * public-user letter string. toXml writes name, version, type and pubuser as attributes and the
 * other fields as child elements. setProperty reads the same shape back and throws FormatException
 * when a required child is missing. intPubUser exposes the pubuser letters as an additive flag
 * enum, compareTo checks the main fields for equality, and the static compareVersion orders dotted
 * numeric versions.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using ManagerTool.Common;
using ManagerTool.Module;

namespace ManagerTool.Module
{
    /// <summary>
    /// モジュール情報
    /// </summary>
    public class ModuleBase
    {
        /// <summary>
        /// クラス定数：Module タグ
        /// </summary>
        private const string cMODULE_TAG = "module";
        /// <summary>
        /// クラス定数：Name 属性(name)
        /// </summary>
        private const string cNAME_NAME = "name";
        /// <summary>
        /// クラス定数：Version 属性(version)
        /// </summary>
        private const string cVERSION_NAME = "version";
        /// <summary>
        /// クラス定数：Type 属性(type)
        /// </summary>
        private const string cTYPE_NAME = "type";
        /// <summary>
        /// クラス定数：FileName タグ(filename)
        /// </summary>
        private const string cFILENAME_TAG = "filename";
        /// <summary>
        /// クラス定数：RegTime タグ(回復用)
        /// </summary>
        private const string cREGTIME_TAG = "regtime";
        /// <summary>
        /// クラス定数：Description タグ(description)
        /// </summary>
        private const string cDESC_TAG = "description";
        /// <summary>
        /// クラス定数：ExtName タグ(extname)
        /// </summary>
        private const string cEXT_TAG = "extname";
        /// <summary>
        /// クラス定数：PubUser 属性(pubuser)
        /// </summary>
        private const string cPUB_NAME = "pubuser";
        /// <summary>
        /// クラス定数：公開可能ユーザでのPUBUSER属性の定数-付加情報記録編集者
        /// </summary>
        private const string cPUB_AUTH = "a";
        /// <summary>
        /// クラス定数：公開可能ユーザでのPUBUSER属性の定数-テキスト入力者
        /// </summary>
        private const string cPUB_TYPIST = "t";
        /// <summary>
        /// クラス定数：公開可能ユーザでのPUBUSER属性の定数-テキスト監理者
        /// </summary>
        private const string cPUB_MANAGER = "m";
        /// <summary>
        /// クラス定数：FileSize タグ(filesize)
        /// </summary>
        private const string cFILESIZE_TAG = "filesize";
        /// <summary>
        /// メンバ変数：モジュール名
        /// </summary>
        private string _strName;
        /// <summary>
        /// メンバ変数：モジュールのバージョン
        /// </summary>
        private string _strVersion;
        /// <summary>
        /// メンバ変数：モジュールの種類
        /// </summary>
        private string _strType;
        /// <summary>
        /// メンバ変数：モジュールファイル名
        /// </summary>
        private string _strFilename;
        /// <summary>
        /// メンバ変数：登録更新日時
        /// </summary>
        private MTDTMClass _objRegtime;
        /// <summary>
        /// メンバ変数：モジュール説明文
        /// </summary>
        private string _strDescription = string.Empty;
        /// <summary>
        /// メンバ変数：拡張子(".Name.ext"のExt)
        /// </summary>
        private string _strExtname = string.Empty;
        /// <summary>
        /// メンバ変数：公開フラグ
        /// </summary>
        private string _strPubUser = string.Empty;
        /// <summary>
        /// メンバ変数：モジュールファイルの容量
        /// </summary>
        private string _strFilesize = string.Empty;

        /// <summary>
        /// プロパティ：モジュール名
        /// </summary>
        public string strName
        {
            set { _strName = value; }
            get { return _strName; }
        }
        /// <summary>
        /// プロパティ：モジュールのバージョン
        /// </summary>
        public string strVersion
        {
            set { _strVersion = value; }
            get { return _strVersion; }
        }
        /// <summary>
        /// プロパティ：モジュールの種類
        /// </summary>
        public string strType
        {
            set { _strType = value; }
            get { return _strType; }
        }
        /// <summary>
        /// プロパティ：モジュールファイル名
        /// </summary>
        public string strFilename
        {
            set { _strFilename = value; }
            get { return _strFilename; }
        }
        /// <summary>
        /// プロパティ：登録更新日時
        /// </summary>
        public MTDTMClass objRegtime
        {
            // May be null: toXml then writes an empty regtime element, and setProperty leaves it
            // null when it reads an empty regtime into a record with no time object.
            set { _objRegtime = value; }
            get { return _objRegtime; }
        }
        /// <summary>
        /// プロパティ：モジュール説明文
        /// </summary>
        public string strDescription
        {
            set { _strDescription = value; }
            get { return _strDescription; }
        }
        /// <summary>
        /// プロパティ：リモートファイルの拡張子(".Name.ext"のExt)
        /// </summary>
        public string strExtname
        {
            set { _strExtname = value; }
            get { return _strExtname; }
        }
        /// <summary>
        /// ユーザーフラグ列
        /// </summary>
        public enum PubUser
        {
            /// <summary>
            /// 付加情報記録編集者
            /// </summary>
            pubAuthor = 1,
            /// <summary>
            /// テキスト入力者
            /// </summary>
            pubTranscriptionist = 2,
            /// <summary>
            /// テキスト監理者
            /// </summary>
            pubManager = 4
        }
        /// <summary>
        /// ユーザーフラグ一致種別
        /// </summary>
        public enum PubUserKind
        {
            /// <summary>
            /// 非一致
            /// </summary>
            pubNon = 0,
            /// <summary>
            /// 付加情報記録編集者
            /// </summary>
            pubAuth = 1,
            /// <summary>
            /// テキスト入力者
            /// </summary>
            pubTypist = 2,
            /// <summary>
            /// 付加情報記録編集者＋テキスト入力者
            /// </summary>
            pubAuthTypist = 3,
            /// <summary>
            /// テキスト監理者
            /// </summary>
            pubManager = 4,
            /// <summary>
            /// 付加情報記録編集者＋テキスト監理者
            /// </summary>
            pubAuthMgr = 5,
            /// <summary>
            /// テキスト入力者＋テキスト監理者
            /// </summary>
            pubTypistMgr = 6,
            /// <summary>
            /// 付加情報記録編集者＋テキスト入力者＋テキスト監理者
            /// </summary>
            pubAuthTypistMgr = 7
        };

        /// <summary>
        /// プロパティ：フラグ setAccessString
        /// プロパティ：フラグ getAccessInt
        /// </summary>
        public string strPubUser
        {
            // Write-only; the stored letters are read back through intPubUser or written out
            // verbatim by toXml.
            set
            {
                _strPubUser = value;
            }
        }
        /// <summary>
        /// Maps the pubuser letter string to PubUserKind: each letter adds its PubUser bit value,
        /// so combinations land on the matching PubUserKind member.
        /// </summary>
        public PubUserKind intPubUser
        {
            get
            {
                int iUserFlag = 0;
                // An empty string skips the loop and yields pubNon (0).
                for (int i = 0; i < _strPubUser.Length; i++)
                {
                    // Characters other than "a", "t" and "m" match no branch and add nothing.
                    string strFlag = _strPubUser.Substring(i, 1);
                    if (strFlag == cPUB_AUTH)
                        iUserFlag += (int)PubUser.pubAuthor;
                    else if (strFlag == cPUB_TYPIST)
                        iUserFlag += (int)PubUser.pubTranscriptionist;
                    else if (strFlag == cPUB_MANAGER)
                        iUserFlag += (int)PubUser.pubManager;
                }
                // Example: "am" gives 1 + 4 = 5, which is pubAuthMgr; "tam" gives 2 + 1 + 4 = 7,
                // pubAuthTypistMgr.
                return (PubUserKind)iUserFlag;
            }
            set
            {
                // Rebuilds the letter string from the enum, always in the order a, t, m, so
                // setting pubAuthTypistMgr stores "atm".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // pubNon, or any value outside the listed cases, matches no case and stores an
                // empty string.
                switch (value)
                {
                    case PubUserKind.pubAuth:
                        sb.Append(cPUB_AUTH);
                        break;
                    case PubUserKind.pubTypist:
                        sb.Append(cPUB_TYPIST);
                        break;
                    case PubUserKind.pubManager:
                        sb.Append(cPUB_MANAGER);
                        break;
                    case PubUserKind.pubAuthMgr:
                        sb.Append(cPUB_AUTH);
                        sb.Append(cPUB_MANAGER);
                        break;
                    case PubUserKind.pubAuthTypist:
                        sb.Append(cPUB_AUTH);
                        sb.Append(cPUB_TYPIST);
                        break;
                    case PubUserKind.pubTypistMgr:
                        sb.Append(cPUB_TYPIST);
                        sb.Append(cPUB_MANAGER);
                        break;
                    case PubUserKind.pubAuthTypistMgr:
                        sb.Append(cPUB_AUTH);
                        sb.Append(cPUB_TYPIST);
                        sb.Append(cPUB_MANAGER);
                        break;
                }
                _strPubUser = sb.ToString();
            }
        }
        /// <summary>
        /// プロパティ：ファイルサイズ
        /// </summary>
        public string strFilesize
        {
            set { _strFilesize = value; }
            get { return _strFilesize; }
        }
        /// <summary>
        /// 主要なメンバが等しいかを判定するメソッド
        /// </summary>
        /// <param name="clsModule">判定対象</param>
        /// <returns>結果 true:等しい false:等しくない</returns>
        public bool compareTo(ModuleBase clsModule)
        {
            // String.CompareTo is culture-sensitive. Registration time, description and pubuser
            // are not part of this equality check.
            if (strName.CompareTo(clsModule.strName) != 0)
                return false;
            if (strVersion.CompareTo(clsModule.strVersion) != 0)
                return false;
            if (strType.CompareTo(clsModule.strType) != 0)
                return false;
            if (strFilename.CompareTo(clsModule.strFilename) != 0)
                return false;
            if (strFilesize.CompareTo(clsModule.strFilesize) != 0)
                return false;
            if (strExtname.CompareTo(clsModule.strExtname) != 0)
                return false;
            return true;
        }
        /// <summary>
        /// XMLノードに変換するメソッド
        /// </summary>
        /// <returns>変換結果</returns>
        public XmlNode toXml()
        {
            // The element is created in a fresh XmlDocument and stays owned by it, so inserting it
            // into another document requires ImportNode first.
            XmlDocument objDoc = new XmlDocument();

            // module属性
            XmlElement objModule = objDoc.CreateElement(cMODULE_TAG);
            objModule.SetAttribute(cNAME_NAME, this.strName);
            objModule.SetAttribute(cVERSION_NAME, this.strVersion);
            objModule.SetAttribute(cTYPE_NAME, this.strType);
            // Writes the raw letter string, not the enum value, so setProperty can restore it
            // unchanged.
            objModule.SetAttribute(cPUB_NAME, _strPubUser);
            objDoc.AppendChild(objModule);

            // filename
            XmlElement objFilename = objDoc.CreateElement(cFILENAME_TAG);
            objFilename.InnerText = this.strFilename;
            objModule.AppendChild(objFilename);

            // filesize
            XmlElement objFilesize = objDoc.CreateElement(cFILESIZE_TAG);
            objFilesize.InnerText = this.strFilesize;
            objModule.AppendChild(objFilesize);

            // regtime
            XmlElement objRegtime = objDoc.CreateElement(cREGTIME_TAG);
            // A missing time is written as an empty element rather than omitted, because
            // setProperty treats regtime as required.
            objRegtime.InnerText = (this.objRegtime == null) ? string.Empty : this.objRegtime.getOutputString();
            objModule.AppendChild(objRegtime);

            // description
            XmlElement objDesc = objDoc.CreateElement(cDESC_TAG);
            objDesc.InnerText = this.strDescription;
            objModule.AppendChild(objDesc);

            // Case-sensitive exact match: only the type "cab" gets an extname child, mirroring the
            // extra required flag in setProperty.
            if (this.strType == "cab")
            {
                // extname
                XmlElement objExt = objDoc.CreateElement(cEXT_TAG);
                objExt.InnerText = this.strExtname;
                objModule.AppendChild(objExt);
            }

            // Returns the module element itself, not the owning document.
            return objModule;
        }
        /// <summary>
        /// XMLノードから変換するメソッド
        /// </summary>
        /// <param name="clsData">変換対象ノード</param>
        public void setProperty(XmlNode clsData)
        {
            // module属性
            XmlNode objName = clsData.Attributes.GetNamedItem(cNAME_NAME);
            // GetNamedItem returns null for a missing attribute, so a node without name, version,
            // type or pubuser fails here with a NullReferenceException.
            this.strName = objName.Value;

            XmlNode objVer = clsData.Attributes.GetNamedItem(cVERSION_NAME);
            this.strVersion = objVer.Value;

            XmlNode objType = clsData.Attributes.GetNamedItem(cTYPE_NAME);
            this.strType = objType.Value;

            XmlNode objPub = clsData.Attributes.GetNamedItem(cPUB_NAME);
            // Stores the letters directly, bypassing the intPubUser conversion.
            _strPubUser = objPub.Value;

            // チェックフラグ
            bool[] bFlag = new bool[3];
            // Required-child flags: index 0 is filename, 1 is regtime and 2 is description, with
            // index 3 (extname) added only for "cab". strType is set above, so the array size
            // matches the extname branch and bFlag[3] is never out of range.
            if (this.strType == "cab") bFlag = new bool[4];

            // Children may come in any order. A repeated tag overwrites the earlier value, and
            // text or comment nodes have names like "#text" that match no tag.
            foreach (XmlNode objChild in clsData.ChildNodes)
            {
                // filename
                if (String.Compare(objChild.Name, cFILENAME_TAG) == 0)
                {
                    this.strFilename = objChild.InnerText;
                    bFlag[0] = true;
                }

                // filesize
                if (String.Compare(objChild.Name, cFILESIZE_TAG) == 0)
                {
                    // filesize is optional: it sets no flag, so a missing filesize leaves the
                    // previous value, empty string by default.
                    this.strFilesize = objChild.InnerText;
                }

                // regtime
                if (String.Compare(objChild.Name, cREGTIME_TAG) == 0)
                {
                    // With no existing time object, an empty regtime keeps it null and a non-empty
                    // one is parsed by the MTDTMClass constructor.
                    if (objRegtime == null)
                    {
                        if (string.IsNullOrEmpty(objChild.InnerText))
                        {
                            objRegtime = null;
                        }
                        else
                        {
                            objRegtime = new MTDTMClass(objChild.InnerText);
                        }
                    }
                    else
                    {
                        // An existing time object is reused and updated in place, and text it
                        // cannot parse raises FormatException.
                        if (!objRegtime.setDtmByString(objChild.InnerText))
                            throw new FormatException();
                    }
                    // Marked present even when empty, so an empty regtime element satisfies the
                    // required check.
                    bFlag[1] = true;
                }

                // description
                if (String.Compare(objChild.Name, cDESC_TAG) == 0)
                {
                    this.strDescription = objChild.InnerText;
                    bFlag[2] = true;
                }

                // extname(CAB時のみ)
                if (this.strType == "cab" && String.Compare(objChild.Name, cEXT_TAG) == 0)
                {
                    this.strExtname = objChild.InnerText;
                    // After the loop, any flag still false throws FormatException, so properties
                    // assigned before that point stay set on the failed object.
                    bFlag[3] = true;
                }
            }

            // 必須項目が揃っているかをチェック
            foreach (bool fFlag in bFlag)
                if (fFlag == false) throw new FormatException();
        }

        /// <summary>
        /// Returns 1 if strPVer is greater, -1 if smaller and 0 if equal, comparing up to four
        /// numeric parts. Both strings need at least one dot, and more than four parts throws
        /// FormatException.
        /// </summary>
        public static int compareVersion(string strPVer, string strVer)
        {
            // 文字列のチェック
            if (!strPVer.Contains(".") || !strVer.Contains("."))
                throw new FormatException();
            //. で分割
            string[] strPVers = strPVer.Split('.');
            // Splitting by '.' keeps empty parts, so "1." gives an empty segment that int.Parse
            // later rejects with FormatException.
            string[] strVers = strVer.Split('.');
            //チェック
            if (strPVers.Length > 4 || strVers.Length > 4)
                throw new FormatException();
            //配列に代入
            int[] iPVer = new int[4];
            // Unfilled slots stay 0, so "1.2" is read as 1.2.0.0. A non-numeric part throws
            // FormatException and an out-of-range part throws OverflowException.
            for (int i = 0; i < strPVers.Length; ++i)
                iPVer[i] = int.Parse(strPVers[i]);
            int[] iVer = new int[4];
            for (int i = 0; i < strVers.Length; ++i)
                iVer[i] = int.Parse(strVers[i]);
            //比較
            for (int i = 0; i < 4; ++i)
            {
                if (iPVer[i] > iVer[i]) return 1;
                if (iPVer[i] < iVer[i]) return -1;
            }
            return 0;   //等しい場合０を返す
        }
    }
}
