/*
 * Reads and writes one XML configuration file under the machine-wide application data folder,
 * creating its folder chain on demand. Every path lookup goes through convAbsoluteFilePath, which
 * creates missing folders and grants the Everyone account full control on the lower two levels
 * when it creates them. getInstance hands out one shared instance, and instance creation, reads
 * and writes all serialize on one static lock object. An existing file is not replaced on write:
 * the caller's document is merged into the one on disk, so nodes found only on disk survive, and
 * the merged result is saved.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LicenseAccountConsole.Configuration.XML
{
	public class LMLicenseManagerXML
	{
		#region データ定義
        /// <summary>
        /// 環境設定ファイルバージョン
        /// </summary>
		public const string cUSER_UNIT_VERSION = "1.0";

        /// <summary>
		/// 環境設定ファイルの保存先(1階層目)
		/// </summary>
		private const string cMT_USER_FILE_SAVE_DIR_1 	= "Minoza";
		/// <summary>
		/// 環境設定ファイルの保存先(2階層目)
		/// </summary>
		private const string cMT_USER_FILE_SAVE_DIR_2 	= "LicenseManager";
        /// <summary>
        /// 環境設定ファイルの保存先(3階層目)
        /// </summary>
        private const string cMT_USER_FILE_SAVE_DIR_3 = "ODMSR6";

        /// <summary>
		/// 環境設定ファイルファイル名
		/// </summary>
        private static string cCONF_FILE_NAME = "LMConfig.xml";

        
		/// <summary>
		///  Everyoneユーザ名
		/// </summary>
		private const string cMT_EVERYONE_USER_NAME = "Everyone";

        
        //================================================
        // 環境Configuration.xml 定数宣言
        //================================================
        /// <summary>
        /// XMLルート
        /// </summary>
        public const string cXML_ROOT = "LicenseManagerConfigurations";

        /// <summary>
        /// XMLルート バージョン
        /// </summary>
        public const string cXML_ATB_ROOT_VERSION = "version";

        /// <summary>
        /// XML構成名
        /// </summary>
        public const string cXML_CONF_NAME = "Option";

        /// <summary>
        /// XMLノード 基準ノード
        /// </summary>
        public const string cXML_ELEM_ROOT = "Option";

		/// <summary>
		/// XMLノード 動作設定
		/// </summary>
		public const string cXML_ELEM_GENE = "General";

		/// <summary>
		/// XMLノード 動作設定 - 言語設定
		/// </summary>
		public const string cXML_ELEM_GENE_LANG = "Language";

        /// <summary>
        /// XMLパス 一部選択用
        /// </summary>
        public const string cXML_SUB_BLOCK_SELECT = "/LicenseManagerConfigurations/";


        /// <summary>
		/// XML 編者名
		/// </summary>
		private const string cXML_USER_BULT_AUTH 					= "Authors";


		/// <summary>
		/// XML 作成要素 セパレータ
		/// </summary>
		private const string cXML_CREATE_ELEMS_SEPARATOR 			= "/";

        /// <summary>
        /// XML 作成要素 ルートノード
        /// </summary>
        private const string cXML_CREATE_ROOT_ELEMS 			= "ManagerToolManagementInfo";


		/// <summary>
		/// XML グループ名
		/// </summary>
		private const string cXML_GROUP_PACK_LIST_SPECIFY_PATH 		= "[@name='{0}']";

		/// <summary>
		/// 排他制御用オブジェクト
		/// </summary>
		private static object thisLock = new object();

		#endregion
        #region コンストラクタ
        /// <summary>
        /// 環境設定ファイルを扱うクラス
        /// このクラスはシングルトンクラスです。
        /// </summary>
        /// <see cref="XML.LMLicenseManagerXML"/>
        private static LMLicenseManagerXML _clsMTManagerToolXML = null;

		#endregion

		#region 公開メソッド
		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <returns></returns>
		public static LMLicenseManagerXML getInstance()
		{
			// The lock makes the null check and the creation atomic, so concurrent first callers
			// all get the same instance.
			lock( thisLock )
			{
				if( _clsMTManagerToolXML == null )
				{
					_clsMTManagerToolXML = new LMLicenseManagerXML();
				}
			}
			return _clsMTManagerToolXML;
		}


		/// <summary>
		/// 環境設定ファイルの読込を行う
		/// </summary>
		/// <returns>環境設定ファイルデータ</returns>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        public XmlDocument readConfiguration()
		{
			// C# lock is reentrant on the same thread, so writeConfiguration can call this method
			// while it already holds thisLock.
			lock( thisLock )
			{
				XmlDocument clsXmlDoc		 = null;
				// Resolving the path creates any missing folders, so even a read that then throws
				// leaves the folder chain in place.
				string		strConfFilePath = getAbsoluteConfFilePath();

				// writeConfiguration catches this exact exception type to choose its first-write
				// path, so a missing file must keep surfacing as FileNotFoundException.
				if( File.Exists(strConfFilePath) == false )
				{
					// ファイルがない場合
                    throw new FileNotFoundException();
                }

				clsXmlDoc = new XmlDocument();
				// Parse errors from Load are not caught here and reach the caller.
				clsXmlDoc.Load(strConfFilePath);

				return clsXmlDoc;
			}
        }

        /// <summary>
        /// ファイルの有無を確認する
        /// </summary>
        /// <returns></returns>
        public static bool IsFileExistance()
        {
            bool ret = false;
            // This also creates missing folders as a side effect, and it takes no lock, so a
            // concurrent write can create the file right after this returns false.
            string strConfFilePath = getAbsoluteConfFilePath();

            if (File.Exists(strConfFilePath) == true)
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// 環境設定ファイルの書込を行う
		/// ※フォルダがない場合は環境設定ファイルの保存先フォルダを作成する
		/// </summary>
		/// <param name="clsXmlDoc">環境設定ファイルデータ</param>
		public void writeConfiguration( XmlDocument clsXmlDoc )
		{
			lock( thisLock )
			{
				string strConfFilePath = getAbsoluteConfFilePath();
                try
                {
                    // The caller's document is the merge source and the file on disk is the
                    // target. For example, with disk holding Language "en" and the caller sending
                    // Language "ja", the merge walks the matching elements down to Language and
                    // sets the disk copy to "ja". Elements that exist only on disk stay as they
                    // are.
                    XmlDocument readDoc = readConfiguration();
                    margeConfXml(clsXmlDoc, readDoc, readDoc);
                    // Only the merged disk document is saved; clsXmlDoc itself is not written in
                    // this branch.
                    readDoc.Save(strConfFilePath);
                }
                // 既存ファイルがないパターン
                catch (FileNotFoundException)
                {
                    // First write: there is nothing to merge with, so the caller's document is
                    // saved as given.
                    clsXmlDoc.Save(strConfFilePath);
                }
			}
		}

        /// <summary>
        /// 絶対パスに変換する
        /// </summary>
        /// <param name="strFileName">相対パス</param>
        /// <returns>絶対パス</returns>
        public static string convAbsoluteFilePath(string strFileName)
        {
            StringBuilder	clsStrBuilder = new StringBuilder();

            // The resulting path is CommonApplicationData, then DIR_1, DIR_3, DIR_2, then the file
            // name. The third-level constant comes second in the path.
            clsStrBuilder.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            clsStrBuilder.Append(Path.DirectorySeparatorChar);
            clsStrBuilder.Append(cMT_USER_FILE_SAVE_DIR_1);
            clsStrBuilder.Append(Path.DirectorySeparatorChar);

            // フォルダが存在しない場合は作成する
            string strDirPath = string.Empty;
            strDirPath = clsStrBuilder.ToString();
            // The first-level folder is created with inherited permissions only; no Everyone rule
            // is added to it.
            if(Directory.Exists(strDirPath) == false)
            {
                Directory.CreateDirectory(strDirPath);
            }

            clsStrBuilder.Append(cMT_USER_FILE_SAVE_DIR_3);
            clsStrBuilder.Append(Path.DirectorySeparatorChar);

            // フォルダが存在しない場合は作成する
            strDirPath = clsStrBuilder.ToString();
            if (Directory.Exists(strDirPath) == false)
            {
                // The Everyone rule is added only to a folder this call creates, so an existing
                // folder keeps its permissions. The bool result of addEveryoneDirectorySecurity is
                // ignored, so a failed permission change does not stop the path from being built.
                Directory.CreateDirectory(strDirPath);

                // 作成したフォルダにEveryoneアカウントに対してフルコントロールを付与する
                addEveryoneDirectorySecurity(strDirPath);
            }

            clsStrBuilder.Append(cMT_USER_FILE_SAVE_DIR_2);
            clsStrBuilder.Append(Path.DirectorySeparatorChar);

            // フォルダが存在しない場合は作成する
            strDirPath = clsStrBuilder.ToString();
            if(Directory.Exists(strDirPath) == false)
            {
                Directory.CreateDirectory(strDirPath);

				// 作成したフォルダにEveryoneアカウントに対してフルコントロールを付与する
				addEveryoneDirectorySecurity( strDirPath );
            }

            // strDirPath already ends with a separator, and Path.Combine joins the file name onto
            // it without adding another.
            return Path.Combine(strDirPath, strFileName);
        }
        #endregion

        
        #region プライベートメソッド
        /// <summary>
        /// 環境設定ファイルの絶対パスを取得
        /// </summary>
        /// <returns>環境設定ファイルの絶対パス</returns>
        private static string getAbsoluteConfFilePath()
		{
			// The file name is fixed, so every instance and every static caller resolve to the
			// same single file.
			return convAbsoluteFilePath(cCONF_FILE_NAME);
		}

		/// <summary>
		/// 指定したディレクトリにEveryoneアカウントに対してフルコントロールを付与する
		/// </summary>
		/// <param name="strDirPath">ディレクトリのフルパス</param>
		/// <returns>true 正常終了 false エラー</returns>
		private static bool addEveryoneDirectorySecurity( string strDirPath )
		{
			// Any exception, such as lacking rights to change permissions, is swallowed and
			// reported as false.
			try
			{
				// ディレクトリ
				DirectoryInfo clsDirInfo = new DirectoryInfo( strDirPath );

				// ディレクトリのAccessControlオブジェクト
				DirectorySecurity	clsDirSecurity		= clsDirInfo.GetAccessControl();

				// ディレクトリのアクセス制御情報を取得する
				AuthorizationRuleCollection	clsAuthorizationRule = clsDirSecurity.GetAccessRules(true, true,typeof(NTAccount));

				// Everyoneユーザーのアクセス制御情報がすでに設定されているか確認
				bool						bIsAlreadySet		= false;
				FileSystemAccessRule		objFileSystemAccessRule	= null;
				// The match compares the translated NTAccount name string case-sensitively,
				// includes inherited rules, and keeps only the first matching rule.
				foreach( FileSystemAccessRule tmpObj in clsAuthorizationRule )
				{
					// 比較
					if( tmpObj.IdentityReference.Value == cMT_EVERYONE_USER_NAME )
					{
						bIsAlreadySet = true;
						objFileSystemAccessRule = tmpObj;
						break;
					}
				}

				// Everyoneユーザーのアクセス制御情報がすでにあった場合削除する
				if( bIsAlreadySet == true )
				{
					// Removing the old rule before adding the new one replaces an existing
					// Everyone entry instead of stacking a second one next to it.
					clsDirSecurity.RemoveAccessRule( objFileSystemAccessRule );
				}

				// 新規のアクセス権を作成
				// すべてのアクセス権限許可のために"FullControl" + 継承オプション"ContainerInherit|ObjectInherit" + 継承の伝播方法"None" + 許可"Allow"
				FileSystemAccessRule newFileSystemAccessRule	
					= new FileSystemAccessRule( cMT_EVERYONE_USER_NAME, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow );

				// アクセス権を追加
				clsDirSecurity.AddAccessRule( newFileSystemAccessRule );

				// 再設定
				clsDirInfo.SetAccessControl( clsDirSecurity );

				// ContainerInherit and ObjectInherit make the full-control rule apply to
				// subfolders and files created later inside this folder.
				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}

		
		/// <summary>
		/// 設定Xmlマージ
		/// </summary>
		/// <param name="clsSource"></param>
		/// <param name="xmlDoc"></param>
		/// <param name="clsTarget"></param>
		private void margeConfXml( XmlNode clsSource , XmlDocument xmlDoc , XmlNode clsTarget  )
		{
			// 対象Nodeの属性情報取得
			XmlAttributeCollection colAttribute = clsSource.Attributes;

			// 属性情報あり
			if( colAttribute != null )
			{

				// 属性情報をループし
				foreach( XmlAttribute clsAttribute in colAttribute )
				{
					// Targetにある対象の属性を取得する
					XmlAttribute clsEquipmentAttribute 	= clsTarget.Attributes[clsAttribute.Name ];
					// Targetに属性がない場合は追加する
					if( clsEquipmentAttribute == null )
					{
						// The new attribute copies the source attribute's name and namespace. It
						// is created from the target's document, because a node from another
						// document cannot be appended.
						clsEquipmentAttribute = clsTarget.Attributes.Append( xmlDoc.CreateAttribute( clsAttribute.Name, clsAttribute.NamespaceURI ) );
					}
					// 値を洗い替えする
					clsEquipmentAttribute.InnerText 	= clsAttribute.InnerText;
				}
			}


			// Only attributes and child elements are merged. Child nodes other than Text and
			// Element, such as the XML declaration or comments, are skipped.
			if( clsSource.HasChildNodes == true )
			{
				XmlNodeList childNodes = clsSource.ChildNodes;
				foreach( XmlNode node in childNodes )
				{
					if( node.NodeType == XmlNodeType.Text )
					{
						// For a Text child, the target's whole content is replaced by the source
						// node's full InnerText, which removes any child elements the target had.
						clsTarget.InnerText = clsSource.InnerText;
						continue;
					}

					// Elementかチェック
					if( node.NodeType == XmlNodeType.Element )
					{
						// Targetのノードを参照
						XmlNode targetXmlNode = clsTarget.SelectSingleNode(node.Name);

						// SelectSingleNode with the bare name returns the first target child of
						// that name, so several same-named source siblings all merge into that one
						// target child.
						if( targetXmlNode != null )
						{
							margeConfXml( node , xmlDoc ,targetXmlNode );
						}
						else
						{
							XmlNode appendNode     = clsTarget.LastChild;
							// A source element with no counterpart is deep-copied into the target
							// document and placed after the target's current last child, so it
							// goes to the end.
							clsTarget.InsertAfter(  xmlDoc.ImportNode( node , true ) , appendNode );
						}
					}
				}
			}
		}

        #endregion

    }
}
