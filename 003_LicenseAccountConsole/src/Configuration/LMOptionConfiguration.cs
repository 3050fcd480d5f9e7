/*
 * Holds the option settings, currently only the display language, as one shared instance. On the
 * first call, getInstance builds it under a lock. The constructor seeds the language from a
 * registry value, falling back to "ENU". The Option element of the file read by
 * LMLicenseManagerXML then overrides it through setProperty, when that file is readable.
 * saveConfiguration writes the value back by wrapping toXml's element in a
 * LicenseManagerConfigurations root, so toXml and setProperty must agree on the
 * Option/General/Language shape.
 */
using System;

using System.Xml;
using System.Xml.XPath;
using System.Globalization;

using LicenseAccountConsole.Configuration.XML;
using Microsoft.Win32;

namespace LicenseAccountConsole.Configuration
{
	/// <summary>
	/// License ManagerXML定義(Optionタグ)クラス
	/// </summary>
	public class LMOptionConfiguration
	{
		#region イベント

		/// <summary>
		/// MTEventコールバックで呼ばれる関数であることをあらわす型を定義します
		/// </summary>
		public delegate void MTEventHandler( object sender, EventArgs e );

		#endregion

		#region フィールド

		/// <summary>
		///  唯一このインスタンス用のクラス
		/// </summary>
		static private LMOptionConfiguration _clsConfiguration;

		/// <summary>
		/// 新規デフォルト言語
		/// </summary>
		private const string cSTR_DEF_LANGUAGE = "ENU";

		/// <summary>
		/// getInstance メソッド用ロック
		/// </summary>
		private static object objGetInstLock = new Object();

		#endregion

		#region プロパティ(言語変更フラグ)
		/// <summary>
		/// 言語変更フラグ
		/// </summary>
		private bool _languageChangedFlag;

		/// <summary>
		/// 言語変更フラグ
		/// </summary>
		public bool languageChangedFlag
		{
			get { return _languageChangedFlag; }
			set { _languageChangedFlag = value; }
		}
		#endregion
		
		#region プロパティ(言語)
		/// <summary>
		/// 言語
		/// </summary>
		public string strLanguage
		{
			get { return _strLanguage; }
			set { _strLanguage = value; }
		}
		/// <summary>
		/// Starts as "ENU". The constructor and then setProperty overwrite it in that order, so a
		/// value in the XML wins over the registry value.
		/// </summary>
		private string _strLanguage = cSTR_DEF_LANGUAGE;
		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LMOptionConfiguration()
		{
			try
			{
				// Opens the install key under HKEY_LOCAL_MACHINE. A missing key gives null, and
				// any exception is swallowed; both leave the default language.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minoza\ODMSR6\Install");
				if (key != null)
				{
					Object language = key.GetValue("Language");

					if (language != null)
					{
						strLanguage = language.ToString();
					}
				}
			}
			catch (Exception)
			{ }
		}

		#endregion

		#region メソッド

		/// <summary>
		/// オブジェクト取得(管理下のオブジェクトを返却)
		/// </summary>
		/// <returns>このクラスのインスタンス</returns>
		public static LMOptionConfiguration getInstance()
		{
			// The lock makes the null check and the creation one step, so concurrent first callers
			// share one instance instead of each reading the file.
			lock ( objGetInstLock )
			{
				if ( _clsConfiguration == null )
				{
					// XMLを読み込んでObjを取得。
					LMLicenseManagerXML clsXML = LMLicenseManagerXML.getInstance();
					XmlDocument clsDoc = null;
					bool blnSuccessRead = false;
					// A missing file or malformed XML leaves blnSuccessRead false, so the instance
					// keeps the registry or default language.
					try
					{
						clsDoc = clsXML.readConfiguration();
						blnSuccessRead = true;
					}
					catch ( System.IO.FileNotFoundException )
					{ }
					catch ( XmlException )
					{ }

					// 前回の値をXMLから取得する。
					LMOptionConfiguration clsTmpConfiguration = new LMOptionConfiguration();
					if ( blnSuccessRead )
					{
						try
						{
							XmlNode node = clsDoc.SelectSingleNode
							( "/LicenseManagerConfigurations/Option" );
							clsTmpConfiguration.setProperty( node );
						}
						catch ( ArgumentException )
						{ }
						catch ( System.Xml.XPath.XPathException )
						{ }
					}

					// Assigned even when reading failed, so the file is read at most once per
					// process and later edits to it are not picked up.
					_clsConfiguration = clsTmpConfiguration;
				}
			}
			return _clsConfiguration;
		}
		
		#region XMLから値を取得およびXmlにセット

		/// <summary>
		/// XMLへ
		/// </summary>
		/// <returns></returns>
		public XmlNode toXml()
		{
			XmlDocument doc = new XmlDocument();

			// The nodes belong to a throwaway document. Callers must import the returned element
			// into their own document, as saveConfiguration does with ImportNode.
			XmlNode Option_node = doc.CreateElement( "Option" );
			{
				XmlNode General_node = doc.CreateElement( "General" );
				{
					XmlNode Language_node = doc.CreateElement( "Language" );
					Language_node.InnerText = strLanguage;
					General_node.AppendChild(Language_node);
				}
				Option_node.AppendChild(General_node);

			}

			return Option_node;
		}

		/// <summary>
		/// XMLから
		/// </summary>
		/// <param name="clsData"></param>
		public void setProperty(XmlNode clsData)
		{
			XmlNode clsNode;
			Exception excep = null;

			//general
			clsNode = clsData.SelectSingleNode("General");

			// Both paths are relative: General under the given node, then Language under General.
			// A missing Language element leaves strLanguage unchanged; otherwise its text, even
			// when empty, replaces it.
			try{
				//言語
                XmlNode clsLangNode = clsNode.SelectSingleNode("Language");
                if (clsLangNode != null)
                {
                    strLanguage = clsLangNode.InnerText;
                }
			}
			catch( ArgumentException e )
			{
				excep = e;
			}
			catch( XPathException e )
			{
				excep = e;
			}
			if( excep != null )
			{
				throw excep;
			}
		}

		#endregion

		/// <summary>
		/// IsNumeric
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public bool IsNumeric( string str )
		{
			double d;
			// NumberStyles.Any with a null provider parses with the current culture. For example,
			// "1,234.5" counts as numeric under a culture with comma grouping and a point decimal.
			return Double.TryParse( str, System.Globalization.NumberStyles.Any, null, out d );
		}

		/// <summary>
		/// XMLに出力
		/// </summary>
		public void saveConfiguration()
		{
			LMLicenseManagerXML clsXML = LMLicenseManagerXML.getInstance();
			XmlDocument doc = new XmlDocument();

			// XMLDeclaration設定.
			XmlDeclaration xmldecl;
			xmldecl = doc.CreateXmlDeclaration( "1.0", "UTF-8", null );
			doc.AppendChild( xmldecl );

			//ルート設定
			XmlNode licensemanagerconfiguration_node = doc.CreateElement( "LicenseManagerConfigurations" );
			( ( XmlElement )licensemanagerconfiguration_node ).SetAttribute( "version", "1.0" );
			// A deep ImportNode is needed because toXml's element comes from another document. The
			// root it is appended to carries version 1.0.
			licensemanagerconfiguration_node.AppendChild( doc.ImportNode( toXml(), true ) );
			doc.AppendChild( licensemanagerconfiguration_node );
			clsXML.writeConfiguration( doc );
		}

		#endregion
	}
}
