/*
 * Abstract profile that reads one user or group entry from XML into identifier objects held by its
 * base class. The public constants name the XML elements and attributes the reader expects, and
 * the enums type the user-or-group and enabled flags, which are stored as raw ints. setProperty
 * takes an element whose name becomes the top group path, parses its enable attribute, then fills
 * the user and group identifiers from fixed child elements. Subclasses must supply the
 * duplicate-check key, the group test and equality.
 */
using System;
using System.Xml;

namespace ManagerTool.User
{
    /// <summary>
    /// Option情報管理クラス
    /// </summary>
    public abstract class MTProfileClass : MTProfileBaseClass
    {

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_IDENTIFIER = "UserIdentifier";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　属性名
        /// </summary>
        public const string cXML_USR_ATTRI_TYPE = "type";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　属性名
        /// </summary>
        public const string cXML_USR_ATTRI_ENABLE = "enable";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_FIRST_NAME = "FirstName";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_LAST_NAME = "LastName";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_FULL_NAME = "FullName";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_LOG_ID = "LoginID";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_EMAIL_ADDR = "EmailAddress";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_PHONE_NUM = "PhoneNumber";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_DEPART = "Department";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_GROUP = "Group";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　属性名
        /// </summary>
        public const string cXML_GRP_ELEM_IDENTIFIER = "GroupIdentifier";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_GRP_ELEM_NAME = "Name";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_ELEM_NETWORK_ENV = "NetworkEnvironment";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名
        /// </summary>
        public const string cXML_USR_GRP_ELEM_NOTES = "Notes";


        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名　Type的
        /// </summary>
        public const string cAUTHOR = "Author";

        /// <summary>
        /// MTProfileClassの変数を格納する変数のXMLノード　要素名　Type的
        /// </summary>
        public const string cTRANSCRIPT = "Transcriptionist";

        
        /// <summary>
        /// Profileのユーザタイプ
        /// </summary>
        public enum Type {
            /// <summary>ユーザ</summary>
            User = 1,
            /// <summary>グループ</summary>
            Group = 2
        };

        /// <summary>
        /// Profileの使用可否フラグ
        /// </summary>
        public enum Enable {
            /// <summary>不使用</summary>
            Off = 0,
            /// <summary>使用可</summary>
            On = 1
        };


        #region Property
        /// <summary>
        /// クラスのタイプの取得を行う
        /// </summary>
        public Type intType
        {
            // The cast does not validate, so a _intType other than 1 or 2 set by a subclass comes
            // back as an undefined Type value.
            get {
                return (Type)_intType;
            }
        }

        /// <summary>
        /// ユーザ、グループの使用可否設定取得を行う
        /// </summary>
        public Enable intEnable
        {
            get {
                return (Enable)_intEnable;
            }
            set {
                // Example: (Enable)2 fails this check and throws with "2" as the parameter name,
                // so only 0 and 1 are ever stored.
                if( !Enum.IsDefined( typeof(Enable), value) ) {
                    throw new ArgumentOutOfRangeException( ((int)value).ToString(), "It is argument not support.");
                }
                _intEnable = (int)value; 
            }
        }
        
        /// <summary>
        /// ユーザが属するグループをFullPathで取得
        /// </summary>
        public string strTopGroupName
        {
            get {
                return _strTopGroupName;
            }
            set {
                _strTopGroupName = value;
            }
        }
        
        #region ver4.6 “新プロファイル”表示
		/// <summary>
		/// A plain flag with no logic in this class; nothing here reads it.
		/// </summary>
		private bool _bSupportVersion;
		/// <summary>
		/// プロファイルのバージョンアップ判定フラグ取得・設定
		/// </summary>
        public bool IsSupportVersion
		{
			get
			{
				return _bSupportVersion;
			}
			set
			{
				_bSupportVersion = value;
			}
		}
		#endregion ver4.6 “新プロファイル”表示
        #endregion

        /// <summary>
        /// 変数
        /// </summary>
        protected int		    _intType;
        /// <summary>
        /// Stored as an int and written in this class only through intEnable, which limits it to 0
        /// or 1.
        /// </summary>
        private int			_intEnable;
        /// <summary>
        /// Holds the element name passed to setProperty, or whatever a caller sets through
        /// strTopGroupName.
        /// </summary>
        private string		_strTopGroupName;
        

 
        
        /// <summary>
        /// 重複チェック用の比較キー文字列を取得する。
        /// </summary>
        /// <returns>戻り値：キー文字列を返します。</returns>
        public abstract string getKeyStr();

        /// <summary>
        /// グループかどうかを取得する。
        /// </summary>
        /// <returns>戻り値：グループの場合はtrueを返します。</returns>
        public abstract bool isGroup();

        /// <summary>
        /// 比較を行う。
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>戻り値：一致する場合はtrueを返します。</returns>
        public abstract override bool Equals(object obj);

        /// <summary>
        /// Hash値を取得する。
        /// </summary>
        /// <returns>戻り値：Hash値を返します</returns>
        public override int GetHashCode()
        {
            // The hash comes from the base implementation, not from getKeyStr or the subclass's
            // Equals.
            return base.GetHashCode();
        }
        
        /// <summary>
        /// XMLノードからデータを読み出す
        /// </summary>
        /// <param name="clsData">XMLノード</param>
        public void setProperty(XmlNode clsData)
        {
            // The node's element name, not its text, becomes strTopGroupName.
            strTopGroupName = clsData.Name;
            // Enum.Parse accepts the names Off and On or a numeric string. "1" gives On, while a
            // number such as "5" parses but is then rejected by the intEnable setter with
            // ArgumentOutOfRangeException. A missing enable attribute makes the indexer return
            // null, and the Value access then throws.
            intEnable = (MTProfileClass.Enable) System.Enum.Parse(typeof(MTProfileClass.Enable), clsData.Attributes[cXML_USR_ATTRI_ENABLE].Value);

            // Every child read here must exist. SelectSingleNode returns null for a missing
            // element, and the following InnerText access then throws, leaving the fields read
            // before it already assigned.
            XmlNode usr = clsData.SelectSingleNode(cXML_USR_ELEM_IDENTIFIER);
            this.clsUserIdentifier.strFirstName          = usr.SelectSingleNode(cXML_USR_ELEM_FIRST_NAME).InnerText;
            this.clsUserIdentifier.strLastName           = usr.SelectSingleNode(cXML_USR_ELEM_LAST_NAME).InnerText;
            this.clsUserIdentifier.strFullName           = usr.SelectSingleNode(cXML_USR_ELEM_FULL_NAME).InnerText;
            this.clsUserIdentifier.strLoginID            = usr.SelectSingleNode(cXML_USR_ELEM_LOG_ID).InnerText;
            this.clsUserIdentifier.strEmailAddress       = usr.SelectSingleNode(cXML_USR_ELEM_EMAIL_ADDR).InnerText;
            this.clsUserIdentifier.strPhoneNumber        = usr.SelectSingleNode(cXML_USR_ELEM_PHONE_NUM).InnerText;
            this.clsUserIdentifier.strDepartment         = usr.SelectSingleNode(cXML_USR_ELEM_DEPART).InnerText;
            this.clsUserIdentifier.strNetworkEnv         = usr.SelectSingleNode(cXML_USR_ELEM_NETWORK_ENV).InnerText;
            this.clsUserIdentifier.strGroup              = usr.SelectSingleNode(cXML_USR_ELEM_GROUP).InnerText;
            this.clsUserIdentifier.strNotes              = usr.SelectSingleNode( cXML_USR_GRP_ELEM_NOTES ).InnerText;

            // The group identifier is read from its own child element; the Notes element name is
            // shared by both identifiers, each read under its own parent.
            XmlNode grp = clsData.SelectSingleNode(cXML_GRP_ELEM_IDENTIFIER);
            this.clsGroupIdentifier.strName             = grp.SelectSingleNode(cXML_GRP_ELEM_NAME).InnerText;
            this.clsGroupIdentifier.strNotes            = grp.SelectSingleNode( cXML_USR_GRP_ELEM_NOTES ).InnerText;
        }
    
    }
}
