/*
 * Manages a repository's software category tree. The constructor builds categories from the
 * repository's software XML, merging entries that share a module name, and then adds the fixed
 * built-in categories, two of them only for R6 repositories. Incoming files become modules in one
 * of two ways: makeModuleInstFromFile reads an MSI's property table, and makeModuleFromPatch reads
 * an executable's embedded title resource. checkAddFile then decides whether such a module may
 * join a category. renewInstance reloads from the repository and merges the result into the live
 * tree. Each category this class puts into _hstPackageList is subscribed to changePackageData, and
 * each adding path here repeats that subscription.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using WindowsInstaller;
using ManagerTool.Configuration;
using ManagerTool.ManagerToolXML;
using ManagerTool.Module;
using ManagerTool.Repository;
using ManagerTool.Common;

namespace ManagerTool.Management
{
	/// <summary>
	/// MTSoftwareManager 的摘要说明。
	/// 
	/// </summary>
	public class MTSoftwareManager : MTPackageManager
	{
		/* 全局字符串变量集 */
		public const string cGROUP_NAME			= "Software";	
		/// <summary>
		/// Extension given to _strAddFileType at the end of the constructor, so ordinary software
		/// files are handled as cab archives.
		/// </summary>
		public const string cEXTENSION			= "cab";

		/// <summary>
		/// Fixed category names used as keys in _hstPackageList. cDSS_TREE_NAME resolves to the R5
		/// or R6 form depending on the repository version.
		/// </summary>
		public const string cDSS_TREE_NAME_R5	= "DSS Player Pro";
		public const string cDSS_TREE_NAME_R6	= "ODMS R6 DM/TM";
		public const string cCC_TREE_NAME		= "Citrix Client Driver";
		public const string cLM_TREE_NAME		= "License Manager";
		public const string cRS_TREE_NAME		= "Repository Service";
		public const string cTSC_TREE_NAME		= "Terminal Service Client Driver";
		public const string cTSCX64_TREE_NAME	= "Terminal Service Client Driver(x64)";
		public const string cPATCH_TREE_NAME	= "Patch";

		/// <summary>
		/// File type recorded on modules built by makeModuleFromPatch. Patches are executables, not
		/// MSI databases.
		/// </summary>
		public const string cPATCH_EXTENSION	= "exe";

		// DSS Player
		public const string cPACKAGE_NAME_R5	= "DSS Player Pro R5";
		/// <summary>
		/// The R5 and R6 package names are also matched against the package item of an MSI's
		/// AppPackageInfo. A mismatch tells the caller which repository generation the file needs.
		/// </summary>
		public const string cPACKAGE_NAME_R6	= "Dictation Management System R6";

		// cDSS_TREE_NAME
		public string cDSS_TREE_NAME {
			// Returns the R5 tree name unless the constructor saw an R6 repository.
			get { return _DSS_TREE_NAME; }
		}

		/// <summary>
		/// Starts as the R5 name and is switched only in the constructor, so it is fixed for the
		/// life of the instance.
		/// </summary>
		private string _DSS_TREE_NAME			= cDSS_TREE_NAME_R5;

		/// <summary>
		/// Modules with this name (compared case-insensitively) are rejected by isValidPackage when
		/// their version exactly matches an entry of INVALID_PACKAGE_LIST. For example, "5.0.3" is
		/// refused and "5.0.6" passes.
		/// </summary>
		private const string CHECK_PACKAGE_NAME	= "DSS Player Pro";
		private readonly string[] INVALID_PACKAGE_LIST	= { "5.0.5", "5.0.4", "5.0.3", "5.0.2", "5.0.1","5.0.0"};

        /* インポートDLL群 */
		[DllImport("kernel32", CharSet=CharSet.Auto)]
		static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPTStr)] string lpLibFileName, IntPtr hFile, int dwFlags);

		[DllImport("kernel32")]
		static extern int FreeLibrary(IntPtr hLibModule);

		/// <summary>
		/// The resource imports below are used only by getTitleString to read a patch executable's
		/// embedded title.
		/// </summary>
		[DllImport("kernel32")]
		static extern IntPtr LoadResource(IntPtr hInstance, IntPtr hResInfo);

		[DllImport("kernel32")]
		static extern IntPtr LockResource(IntPtr hResData);

		[DllImport("kernel32", CharSet = CharSet.Auto)]
		static extern IntPtr FindResource(IntPtr hInstance, [MarshalAs(UnmanagedType.LPTStr)] string lpName, [MarshalAs(UnmanagedType.LPTStr)] string lpType);

		[DllImport("kernel32")]
		static extern int SizeofResource(IntPtr hInstance, IntPtr hResInfo);

		[DllImport("kernel32")]
		static extern int FreeResource(IntPtr hResData);

		[DllImport("kernel32.dll")]
		static extern uint GetPrivateProfileString(string lpApplicationName, string lpEntryName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

		/*
		 * constructor
		 */
		public MTSoftwareManager( MTRepositoryManager clsRepository ) {
			_clsRepository		= clsRepository;

			// The repository version picks both the DSS category name and the package name that
			// MSI files must carry. Any version other than R6 falls back to the R5 names.
			if( clsRepository.emRepositoryVer == ManagerTool.Common.Wrap.RepositoryVer.VER_R6 ) {
				_DSS_TREE_NAME	= cDSS_TREE_NAME_R6;
				_PACKAGE_NAME	= cPACKAGE_NAME_R6;
			}
			else {
				_PACKAGE_NAME	= cPACKAGE_NAME_R5;
			}

			// 読み込みモジュールツリーの作成
			Hashtable							hstAllPackageList	= new Hashtable();
			MTManagerToolXML					objXmlMgr			= MTManagerToolXML.getInstance();
			string								strXMLPath			= string.Empty ;
			// strXMLPath is returned by the reader and becomes the base URL of every category
			// created from these entries.
			XmlNodeList							clsItrRoot			= objXmlMgr.readSoftwareListData( clsRepository , out strXMLPath );

			if( null != clsItrRoot ) {
				foreach( XmlNode CurXmlData in clsItrRoot ) {
					// Several XML entries can share one module name. Their modules are merged into
					// the first category created for that name. createPackageInst returns null on
					// a parse error, and such an entry is skipped.
					MTCategory clsNewPackage = (MTCategory)createPackageInst( CurXmlData , strXMLPath );
					if( null == clsNewPackage ) {
						continue;
					}
					if( !hstAllPackageList.ContainsKey( clsNewPackage.strName ) ) {
						hstAllPackageList.Add( clsNewPackage.strName , clsNewPackage );
					}
					else {
						MTCategory clsCatePackage = (MTCategory)hstAllPackageList[clsNewPackage.strName];
						foreach( MTModule clsModule in clsNewPackage.hstModules.Values ) {
							clsCatePackage.addModule( clsModule );
						}
					}
				}
			}

			// The second pass subscribes each merged category to change notification and moves it
			// into _hstPackageList. Hashtable enumeration order is unspecified, so insertion order
			// here carries no meaning.
			_strPackageGroupName	= cGROUP_NAME;
			if( hstAllPackageList.Count != 0 ) {
				IDictionaryEnumerator itrAllPackageList = hstAllPackageList.GetEnumerator() ;
				while( itrAllPackageList.MoveNext() ) {
					MTCategory clsPackage = (MTCategory)itrAllPackageList.Value;
					clsPackage.evtChangeData += new MTPackage.ChangeEventHandler( changePackageData );
					_hstPackageList.Add( clsPackage.strName , clsPackage );
				}
			}

			// Built-in categories are created empty when the XML held no module for them, so the
			// tree always shows them. Their auto-download flag is read from the group's package
			// list by category name.
			XmlNodeList	clsPackageList	= objXmlMgr.readPackageListData( cGROUP_NAME, clsRepository.RepositoryOrder );
			if( !_hstPackageList.ContainsKey( cDSS_TREE_NAME ) ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cDSS_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cDSS_TREE_NAME , clsPackage );
			}
			
			if( !_hstPackageList.ContainsKey( cCC_TREE_NAME ) ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cCC_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cCC_TREE_NAME , clsPackage );
			}

			if( !_hstPackageList.ContainsKey( cTSC_TREE_NAME ) ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cTSC_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cTSC_TREE_NAME , clsPackage );
			}

			if( !_hstPackageList.ContainsKey( cTSCX64_TREE_NAME ) ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cTSCX64_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cTSCX64_TREE_NAME , clsPackage );
			}

			if( !_hstPackageList.ContainsKey( cLM_TREE_NAME ) ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cLM_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cLM_TREE_NAME , clsPackage );
			}

			// Repository Service exists only for R6 repositories. On R5 it is never added, even as
			// an empty category.
			if( !_hstPackageList.ContainsKey( cRS_TREE_NAME ) && clsRepository.emRepositoryVer == ManagerTool.Common.Wrap.RepositoryVer.VER_R6 ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cRS_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsPackage.strName );
				_hstPackageList.Add( cRS_TREE_NAME , clsPackage );
			}

			// The Patch category is R6-only as well. Its auto-download is always disabled instead
			// of being read from the package list.
			if( !_hstPackageList.ContainsKey( cPATCH_TREE_NAME ) && clsRepository.emRepositoryVer == ManagerTool.Common.Wrap.RepositoryVer.VER_R6 ) {
				MTCategory clsPackage		= new MTCategory();
				clsPackage.strName			= cPATCH_TREE_NAME;
				clsPackage.strBaseUrl		= string.Empty;
				clsPackage.evtChangeData	+= new MTPackage.ChangeEventHandler( changePackageData );
				clsPackage.intAutoDownload	= (int)MTPackage.AutoDownload.downloadDisable;
				_hstPackageList.Add( cPATCH_TREE_NAME , clsPackage );
			}

			_strAddFileType						= cEXTENSION;
		}

		/*
		 * 機能 : ファイルがパッケージに追加できるかどうか判定する
		 * 引数 : objFile			[i] 判定するファイル
		 *		  strPackageName	[i] 判定するパッケージ名
		 *		  clsMTMSIPackage	[i] 判定するMTMSIPackage
		 * 返値 : パッケージに追加出来る場合はaddPossible、出来ない場合は違う値が返る
		 * 備考 : 何もなし
		 */
		public override CheckAddRetrun checkAddFile( FileInfo objFile , string strPackageName , MTModule clsMTMSIPackage, out MTPackage clsNewPackage ) {
			// Outcomes are: addInvalid for a null module, addNotSupport for a blocked version,
			// addNonPackage when no category has the given name, addDuplex when an equal live
			// module exists, addAnotherPatch when a patch version is already downloaded, and
			// otherwise addPossible.
			CheckAddRetrun	response	= CheckAddRetrun.addPossible;
			// Callers always receive a non-null package. It stays this empty MTPackage unless a
			// matching category is found.
			clsNewPackage				= new MTPackage();
			if( null == clsMTMSIPackage ) {
				response	= CheckAddRetrun.addInvalid;
				return response;
			}
			if( !isValidPackage( clsMTMSIPackage ) ) {
				return CheckAddRetrun.addNotSupport;
			}

			// Selects categories by exact name. Only the first match is examined, because every
			// path through the loop body ends in break.
			ArrayList	fndPackageList		= getPackageList( delegate( MTPackage clsPackage ) {
				if( clsPackage.strName != strPackageName ) {
					return false;
				}
				return true;
			} );
			response	= CheckAddRetrun.addNonPackage;
			foreach( MTCategory clsPackage in fndPackageList ) {
				// A module counts as an existing duplicate only when it compares equal and is in a
				// live state. Modules that are not downloaded, removed, failed or uninstalled do
				// not block a re-add.
				MTPackage.dlgSelectOpt dlgModuleOpt = delegate( MTModule clsModule ) {
					if( clsModule.compareTo( clsMTMSIPackage ) ) {
						if( clsModule.intState != (int)MTModule.State.stateNonDownload && clsModule.intState != (int)MTModule.State.stateRemove && clsModule.intState != (int)MTModule.State.stateDownloadFailure && clsModule.intState != (int)MTModule.State.stateUninstall ) {
							return true;
						}
						else {
							return false;
						}
					}
					return false;
				};

				if( null == clsPackage.getModule( dlgModuleOpt ) ) {
					clsNewPackage = clsPackage; 
					// For patches, a second check looks for a module of the same version that is
					// already downloaded (chosen or not). If one exists, addAnotherPatch is
					// returned instead of addPossible.
					if( clsPackage.strName == cPATCH_TREE_NAME ) {
						MTCategory clsPatch = clsPackage;
						MTPackage.dlgSelectOpt dlgActiveModuleOpt = delegate( MTModule clsModule ) {
							if( clsModule.strVersion == clsMTMSIPackage.strVersion ) {
								if( clsModule.intState != (int)MTModule.State.stateDownloadSuccessChoice && clsModule.intState != (int)MTModule.State.stateDownloadSuccessNonChoice ) {
									return false;
								}
								else {
									return true;
								}
							}
							return false;
						};

						if( null != clsPatch.getModule( dlgActiveModuleOpt ) ) {
							response	= CheckAddRetrun.addAnotherPatch;
							// This break leaves the foreach, so addAnotherPatch is returned and
							// the addPossible below is skipped.
							break;
						}
					}

					response = CheckAddRetrun.addPossible;
					break;
				}
				// Reached only when getModule found a live equal module. The category is still
				// handed back so the caller knows where the duplicate lives.
				response = CheckAddRetrun.addDuplex;
				clsNewPackage = clsPackage;
				break;
			}

			return response;
		}

		/*
		 * 機能 : ファイルからモジュールインスタンスを生成する
		 * 引数 : objFile			[i] パッケージファイル
		 *		  strPackageName	[o] パッケージ名
		 * 返値 : インスタンスが出来なければnull
		 */
		public override MTModule makeModuleInstFromFile( FileInfo objFile , out string strPackageName ,  out CheckAddRetrun iErrorCode ) {
			// Defaults are set before the try block so every return path, including the
			// COMException handler, leaves both out parameters assigned.
			iErrorCode		= CheckAddRetrun.addPossible;
			strPackageName	= string.Empty;
			try {
				MTMSIPackage clsNewModule			= new MTMSIPackage();

				WindowsInstaller.Installer	clsInstaller	= (WindowsInstaller.Installer)new Installer();
				Database		database		= clsInstaller.OpenDatabase( objFile.FullName, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly );
				// AppPackageInfo holds comma-separated tag=value items. Without it the MSI is not
				// one this tool manages, and addUnmanaged is returned after the view and database
				// are released.
				WindowsInstaller.View			osQLView		= database.OpenView( "SELECT Value FROM Property WHERE Property = 'AppPackageInfo'" );
				Record			upDateRecord	= null;
				osQLView.Execute( upDateRecord );
				upDateRecord		= osQLView.Fetch();
				if( null == upDateRecord ) {
					osQLView.Close();
					database.Commit();
					if( Marshal.IsComObject( osQLView ) ) Marshal.ReleaseComObject( osQLView );
					if( Marshal.IsComObject( database ) ) Marshal.ReleaseComObject( database );
					iErrorCode		= CheckAddRetrun.addUnmanaged;
					return null;
				}

				string				strUpDateValue	= upDateRecord.get_StringData( 1 );
				// Quotes are stripped before splitting. For example, "\"A=1\",\"B=2\"" becomes the
				// items A=1 and B=2. Each item is split on '=', and element 1 is taken as the
				// value.
				string[]			strDataArray	= strUpDateValue.Replace( "\"" , "" ).Split( ',' );
				bool				bValidPackage	= false;
				bool				bValidModule	= false;

				foreach( string strDataItem in strDataArray ) {
					if( -1 != strDataItem.IndexOf( cPACKAGE_TAG ) ) {
						string[]	strPackageArray	= strDataItem.Split( '=' );
						// A package item naming another product aborts the read. The R6 name maps
						// to addNeedNewRepository, the R5 name to addNeedOldRepository, and
						// anything else to addUnmanaged.
						if( strPackageArray[1] != cPACKAGE_NAME ) {
							osQLView.Close();
							database.Commit();
							if( Marshal.IsComObject( osQLView ) ) Marshal.ReleaseComObject( osQLView );
							if( Marshal.IsComObject( database ) ) Marshal.ReleaseComObject( database );
							if( strPackageArray[1].CompareTo( cPACKAGE_NAME_R6 ) == 0 ) {
								iErrorCode	= CheckAddRetrun.addNeedNewRepository;
							}
							else if( strPackageArray[1].CompareTo( cPACKAGE_NAME_R5 ) == 0 ) {
								iErrorCode	= CheckAddRetrun.addNeedOldRepository;
							}
							else {
								iErrorCode	= CheckAddRetrun.addUnmanaged;
							}
							return null;
						}

						bValidPackage					= true;
					}
					else if( -1 != strDataItem.IndexOf( cMODULE_TAG ) ) {
						string[]	strModulArray		= strDataItem.Split( '=' );
						strPackageName					= strModulArray[1];
						clsNewModule.strName			= strModulArray[1];
						bValidModule					= true;
					}
					// The first scan stops as soon as both the package and the module items have
					// been seen. The remaining items are read by the second loop below.
					if( bValidPackage ) {
						if( bValidModule ) {
							break;
						}
					}
				}

				// ProductVersion becomes the module version, which is also the key used for the
				// module inside its category.
				WindowsInstaller.View	stView = database.OpenView( "SELECT Value FROM Property WHERE Property = 'ProductVersion'" );
				Record	stRecord = null;
				stView.Execute( stRecord );
				stRecord = stView.Fetch();
				string	strVersion					= stRecord.get_StringData( 1 );
				clsNewModule.strVersion				= strVersion;

				// Only Citrix, Terminal Service and, on R6, Repository Service modules carry a
				// note. A missing ARPCOMMENTS is logged and leaves an empty note rather than
				// failing the import.
				if( isNoteAvailable( clsNewModule.strName ) ) {
					WindowsInstaller.View	clsView	= database.OpenView( "SELECT Value FROM Property WHERE Property = 'ARPCOMMENTS'" );
					Record	clsRecord = null;
					clsView.Execute( clsRecord );
					clsRecord	= clsView.Fetch();
					if( null == clsRecord ) {
						string strMessage	= string.Format( "[{0}] file does not have ARPCOMMENTS." , objFile.FullName );
						MTConfiguration.outErrorLog( strMessage );
						clsNewModule.strNote	= "";
					}
					else {
						string strNote	= clsRecord.get_StringData(1);
						clsNewModule.strNote= strNote;
					}
					
					clsView.Close();
					if( Marshal.IsComObject( clsView ) ) Marshal.ReleaseComObject( clsView );
				}

				// The second scan fills the optional fields from any item whose text contains the
				// matching tag. Items that match none of them are ignored.
				foreach( string strDataItem in strDataArray ) {
					if( -1 != strDataItem.IndexOf( cFILENAME_TAG ) ) {
						string[]	strPackageArray		= strDataItem.Split( '=' );
						clsNewModule.strFilename		= strPackageArray[1];
					}
					else if( -1 != strDataItem.IndexOf( cREGTIME_TAG ) ) {
						string[]	strRegistrationArray= strDataItem.Split( '=' );
						clsNewModule.objRegtime			= new MTDTMClass( strRegistrationArray[1] );
					}
					else if( -1 != strDataItem.IndexOf( cTYPE_TAG ) ) {
						string[]	strTypeArray		= strDataItem.Split( '=' );
						clsNewModule.strType			= strTypeArray[1];
					}
					else if( -1 != strDataItem.IndexOf( cEXTNAME_TAG ) ) {
						string[]	strExtnameArray		= strDataItem.Split( '=' );
						clsNewModule.strExtname			= strExtnameArray[1];
					}
					else if( -1 != strDataItem.IndexOf( cPUBUSER_TAG ) ) {
						string[]	strPubuserArray		= strDataItem.Split( '=' );
						clsNewModule.strPubUser			= strPubuserArray[1];
					}
				}

				// All views are closed and every COM wrapper is released before returning, so the
				// MSI file is not left open by this method.
				stView.Close();

				osQLView.Close();
				database.Commit();
				if( Marshal.IsComObject( stView ) ) Marshal.ReleaseComObject( stView );
				if( Marshal.IsComObject( osQLView ) ) Marshal.ReleaseComObject( osQLView );
				if( Marshal.IsComObject( database ) ) Marshal.ReleaseComObject( database );

				// An AppPackageInfo without a module item leaves the name empty. The file is then
				// reported as addInvalid even though the database was readable.
				if( strPackageName.Length == 0 ) {
					iErrorCode	= CheckAddRetrun.addInvalid;
					return null;
				}

				return clsNewModule;
			}
			catch( COMException comException ) {
				MTConfiguration.outErrorLog( comException , objFile.Name );
				iErrorCode	= CheckAddRetrun.addInvalid;
				return null;
			}
		}
		
		public MTModule makeModuleFromPatch( FileInfo objFile , out string strPackageName ,  out CheckAddRetrun iErrorCode ) {
			// Starts as addUnmanaged, so a file without a readable title, or with a title that is
			// not a supported patch, reports unmanaged. Only a successful parse switches the code
			// to addPossible.
			iErrorCode		= CheckAddRetrun.addUnmanaged;
			strPackageName	= string.Empty;

			try {
				string		strTitleString	= getTitleString( objFile );
				if( string.IsNullOrEmpty( strTitleString ) ) {
					return null;
				}
				MTMSIPackage new_MTMSIPackage	= new MTMSIPackage();
				// isValidPatch fills strVersion and strNumber on the new module. The remaining
				// fields are set from the file itself, and the registration time comes from a
				// default MTDTMClass.
				if( !isValidPatch( strTitleString , ref new_MTMSIPackage ) ) {
					return null;
				}

				iErrorCode			= CheckAddRetrun.addPossible;
				// All patches share the Patch category name, so the out name and module name
				// always equal cPATCH_TREE_NAME.
				strPackageName		= cPATCH_TREE_NAME;

				new_MTMSIPackage.strName		= strPackageName;
				new_MTMSIPackage.strFilename	= Path.GetFileName( objFile.FullName );
				new_MTMSIPackage.objRegtime		= new MTDTMClass();
				new_MTMSIPackage.strType		= cPATCH_EXTENSION;
				new_MTMSIPackage.strPubUser		= "at";
				// The file size is taken from the file system here, while MSI-based modules get no
				// size in makeModuleInstFromFile.
				new_MTMSIPackage.strFilesize	= objFile.Length.ToString();

				return new_MTMSIPackage;
			}
			catch( Exception objEx ) {
				MTConfiguration.outErrorLog( objEx , objFile.FullName );
				return null;
			}
		}

		/*
		 * 機能 : XMLの情報かパッケージBaseを生成する
		 * 備考 : 何もなし
		 */
		public override List<PackageBase> createPackageBase( XmlNode clsXmlData ) {
			// Each non-comment child node becomes a ModuleBase. Nodes whose module names match are
			// grouped under one PackageBase, found by a linear search of the list built so far.
			try {
				List<PackageBase>	listPackageBase	= new List<PackageBase>();

				PackageBase	newPackageBase		= null;
				foreach( XmlNode CurXmlData in clsXmlData.ChildNodes ) {
					if( CurXmlData.NodeType == XmlNodeType.Comment ) {
						continue;
					}
					bool			bCreateInst		= false;
					ModuleBase		newModuleBase	= new ModuleBase();
					newModuleBase.setProperty( CurXmlData );
					string			strModuleName	= newModuleBase.strName;
					foreach( PackageBase curPackageBase in listPackageBase ) {
						if( strModuleName == curPackageBase.strName ) {
							newPackageBase			= curPackageBase;
							bCreateInst				= true;
							break;
						}
					}

					if( !bCreateInst ) {
						newPackageBase				= new PackageBase();
						newPackageBase.strName		= strModuleName; 
						// All packages created from this node share the URL attribute of the
						// parent node, not of the child.
						XmlNode	clsXmlURL			= clsXmlData.Attributes.GetNamedItem( cURL_TAG );
						newPackageBase.strBaseUrl	= clsXmlURL.Value;
						listPackageBase.Add( newPackageBase );
					}

					// Modules are keyed by version within a package. Any exception in the loop
					// discards the whole list, and null is returned.
					newPackageBase.hstModules.Add( newModuleBase.strVersion , newModuleBase );
				}

				return listPackageBase;
			}
			catch( System.FormatException clsFormatEx ) {
				MTConfiguration.outErrorLog( clsFormatEx );
			}
			catch( System.NullReferenceException clsNullEx ) {
				MTConfiguration.outErrorLog( clsNullEx );
			}
			catch( System.Exception clsEx ) {
				MTConfiguration.outErrorLog( clsEx );
			}

			return null;
		}

		/// <summary>
		/// Copies a PackageBase into a category of MSI modules. Each copy starts as
		/// stateNonDownload, and versions refused by isValidPackage are dropped instead of
		/// converted.
		/// </summary>
		public override MTPackage convPackage( PackageBase clsPackage ) {
			MTCategory		clsNewPackage				= new MTCategory();
			clsNewPackage.strName						= clsPackage.strName;
			clsNewPackage.strBaseUrl					= clsPackage.strBaseUrl;

			IDictionaryEnumerator	clsEnum = clsPackage.hstModules.GetEnumerator();
			while( clsEnum.MoveNext() ) {
				ModuleBase		clsModuel	= (ModuleBase)clsEnum.Value;

				MTMSIPackage	clsNewModule= new MTMSIPackage();
				clsNewModule.strName		= clsModuel.strName;
				clsNewModule.strVersion		= clsModuel.strVersion;
				clsNewModule.strType		= clsModuel.strType;
				clsNewModule.intPubUser		= clsModuel.intPubUser;
				clsNewModule.strFilename	= clsModuel.strFilename;
				clsNewModule.objRegtime		= clsModuel.objRegtime;
				clsNewModule.strDescription	= clsModuel.strDescription;
				clsNewModule.strExtname		= clsModuel.strExtname;
				clsNewModule.intState		= (int)MTModule.State.stateNonDownload;
				clsNewModule.strFilesize	= clsModuel.strFilesize;
				if( isValidPackage( clsNewModule ) ) {
					clsNewPackage.hstModules.Add( clsNewModule.strVersion , clsNewModule );
				}
			}

			return clsNewPackage;
		}

		/*
		 * 機能 : 指定されたパッケージがサポート対象か調査する
		 * 引数 : 調査するパッケージ名
		 * 返値 : 常にaddPossible
		 * 備考 : 何もなし
		 */
		public override CheckAddRetrun CheckSupportPackage( string strPackageName ) {
			// Software packages are never refused by name. Every name is reported as supported.
			return CheckAddRetrun.addPossible;
		}

		/*
		 * 機能 : アップデートファイルを出力する
		 * 引数 : 何もなし
		 * 返値 : 何もなし
		 * 備考 : 何もなし
		 */
		public override void outputUpdateXML() {
			// Only modules selected by dlgSelectOpt_Exist are written. Each is passed to the
			// repository together with its owning category.
			foreach( MTPackage clsPackage in hstPackageList.Values ) {
				Dictionary<string , MTModule>	hstModule	= clsPackage.getModuleList( MTPackage.dlgSelectOpt_Exist );
				foreach( MTModule clsModule in hstModule.Values ) {
					clsRepository.addSoftModuleToPackageUpdateXML( clsPackage , clsModule );
				}
			}
		}

		/// <summary>
		/// Refused when an equal package already exists. The predicate below then removes from the
		/// caller's package every module not named after a built-in category, so the argument
		/// itself is modified.
		/// </summary>
		public override bool addPackage( MTPackage clsPackage ) {
			ArrayList	fndPackageList		= getPackageList( delegate( MTPackage clsAddPackage ) {
				if( clsAddPackage.compareTo( clsPackage ) ) {
					return true;
				}
				return false;
			} );

			if( 0 != fndPackageList.Count ) {
				return false;
			}

			Dictionary<string , MTModule>	hstNonDefaultModuleList	= clsPackage.getModuleList( delegate( MTModule clsModule ) {
				// Modules not named after the built-in categories DSS, CC, TSC or LM are
				// stripped. The package is then accepted only if nothing else remains, so one
				// holding a built-in module is refused; a same-named package already present
				// blocks the add.
				if( clsModule.strName != cDSS_TREE_NAME && 
					clsModule.strName != cCC_TREE_NAME &&
					clsModule.strName != cTSC_TREE_NAME &&
					clsModule.strName != cLM_TREE_NAME ) {
						return true;
					}
				return false;
			});

			foreach( MTModule clsModule in hstNonDefaultModuleList.Values ) {
				clsPackage.hstModules.Remove( clsModule.strVersion );
			}
			
			// After the removal, any module left is one named after a built-in category. Such a
			// package is refused, so only a package left with no modules is added and subscribed.
			if( 0 != clsPackage.hstModules.Count ) {
				return false;
			}

			clsPackage.evtChangeData						+= new MTPackage.ChangeEventHandler( changePackageData );
			_hstPackageList.Add( clsPackage.strName , clsPackage );
			return true;
		}

		/// <summary>
		/// Builds a fresh manager from the repository only to read its tree. Changes are merged
		/// into this instance, which is returned, and the fresh manager is discarded.
		/// </summary>
		public override MTPackageManager renewInstance() {
			MTPackageManager			clsNewManager	= new MTSoftwareManager( clsRepository );
			bool						bChange			= false;
			List<string>				lstVersion		= new List<string>();
			foreach( MTCategory objCategory in this.hstPackageList.Values ) {
				foreach( MTCategory objNewCategory in clsNewManager.hstPackageList.Values ) {
					if( objCategory.strName == objNewCategory.strName ) {
						// add operation
						foreach( MTMSIPackage clsNewPackage in objNewCategory.hstModules.Values ) {
							MTCategory objCate1 = objCategory;
							MTPackage.dlgSelectOpt dlgmtmsiOpt = delegate( MTModule clsModule ) {
								return MTPackage.dlgSelectOpt_Version_All( clsModule , clsNewPackage.strVersion );
							};
							// A version missing from the current category is added. For an
							// existing version, the new state is copied onto the existing entry
							// when no module matches dlgSelectOpt_State for that state and
							// version.
							if( objCate1.getModule( dlgmtmsiOpt ) == null ) {
								objCategory.addModule( clsNewPackage );
							}
							else {
								MTCategory objCate2 = objCategory;
								MTPackage.dlgSelectOpt dlgmtmsiStateOpt = delegate( MTModule clsModule ) {
									return MTPackage.dlgSelectOpt_State( clsModule , clsNewPackage.intState , clsNewPackage.strVersion );
								};
								if( objCate2.getModule( dlgmtmsiStateOpt ) == null ) {
									MTModule		clsModule	= (MTModule)objCategory.hstModules[clsNewPackage.strVersion];
									clsModule.intState			= clsNewPackage.intState;
								}
							}
						}

						// delete operation
						foreach( MTMSIPackage clsOldPackage in objCategory.hstModules.Values ) {
							MTCategory objCate3 = objNewCategory;
							MTPackage.dlgSelectOpt dlgmtmsiOpt = delegate( MTModule clsModule ) {
								return MTPackage.dlgSelectOpt_Version_All( clsModule , clsOldPackage.strVersion );
							};
							if( objCate3.getModule( dlgmtmsiOpt ) == null ) {
								lstVersion.Add( clsOldPackage.strVersion );
							}
						}

						foreach( string strVersion in lstVersion ) {
							objCategory.hstModules.Remove( strVersion );
							bChange		= true;
						}
						// lstVersion is reused for each category pair, so it is cleared after
						// every removal pass.
						lstVersion.Clear();
					}
				}
			}

			// Only removals set bChange. Added modules and state updates do not raise OnChangeData
			// from this method.
			if( bChange ) {
				this.OnChangeData( null );
			}

			return this;
		}

		public bool isNoteAvailable( string strModuleName ) {
			// The comparison ignores case. Repository Service qualifies only when the repository
			// is R6.
			if( string.Compare( strModuleName , cCC_TREE_NAME , true ) == 0 || string.Compare( strModuleName , cTSC_TREE_NAME , true ) == 0 || string.Compare( strModuleName , cTSCX64_TREE_NAME , true ) == 0 ) {
				return true;
			}
			if( string.Compare( strModuleName , cRS_TREE_NAME , true ) == 0 && this._clsRepository.emRepositoryVer == ManagerTool.Common.Wrap.RepositoryVer.VER_R6 ) {
				return true;
			}
			return false;
		}

		public void removeModuleForPatch( MTPackage objPackage , MTModule objModule, bool bUninstall ) {
			// Unknown packages or versions throw FieldAccessException. A module already removed or
			// uninstalled throws InvalidOperationException, so a second call on the same module
			// fails.
			if( this._hstPackageList.ContainsKey( objPackage.strName ) ) {
				MTPackage		objTargetPackage		= (MTPackage)this._hstPackageList[objPackage.strName];
				if( objTargetPackage.hstModules.ContainsKey( objModule.strVersion ) ) {
					MTMSIPackage	objTargetMsiPackage		= (MTMSIPackage)objTargetPackage.hstModules[objModule.strVersion];
					if( objTargetMsiPackage.intState != (int)MTModule.State.stateRemove && objTargetMsiPackage.intState != (int)MTModule.State.stateUninstall ) {
						if( bUninstall ) {
							MTMSIPackage	objNewPatch			= new MTMSIPackage();
							objNewPatch.setProperty( objTargetMsiPackage.toXml() );
							objNewPatch.strVersion				= this.GetVersionWithPatch( objNewPatch );
							objTargetPackage.hstModules[objNewPatch.strVersion]	= objNewPatch;
							objNewPatch.intState				= (int)MTModule.State.stateUninstall;		// uninstall
							
							objTargetMsiPackage.intState				= (int)MTModule.State.stateUninstall;		// uninstall
							// The copy is wired to its category so that its later changes reach
							// the package the way stored modules do.
							objNewPatch.evtChangeData			+= new MTModule.ChangeEventHandler( objTargetPackage.changeModuleData );
						}
						else {
							objTargetMsiPackage.intState				= (int)MTModule.State.stateRemove;		// remove
						}

						// Each publish entry is keyed by a string, and its hstPublish holds group
						// names. The group update XML is regenerated for every pair so that the
						// removal or uninstall reaches all groups the module was published to.
						IDictionaryEnumerator	itrEnum	= objTargetMsiPackage.hstPublishInfo.GetEnumerator();
						while( itrEnum.MoveNext() ) {
							PublishElement	objPEle		= (PublishElement)itrEnum.Value;
							foreach( string strGroup in objPEle.hstPublish ) {
								this.clsRepository.createGroupXUpdateXML( (string)itrEnum.Key , strGroup , this );
							}
						}

						return;
					}
					throw new InvalidOperationException();
				}
				throw new FieldAccessException();
			}
			throw new FieldAccessException();
		}

		public string GetVersionWithPatch( MTMSIPackage clsMTModule ) {
			// With no patch number the plain version is returned. In that case the uninstall copy
			// in removeModuleForPatch replaces the original entry under the same key.
			if( string.IsNullOrEmpty( clsMTModule.strNumber ) ) {
				return clsMTModule.strVersion;
			}
			return clsMTModule.strVersion + "." + clsMTModule.strNumber;
		}

		/// <summary>
		/// Parse errors of any kind are logged and turned into null instead of being thrown.
		/// </summary>
		protected static MTPackage createPackageInst( XmlNode clsXmlData ) {
			try {
				MTCategory	clsNewPackage	= new MTCategory();
				clsNewPackage.setProperty( clsXmlData );
				return clsNewPackage;
			}
			catch( System.FormatException clsFormatEx ) {
				MTConfiguration.outErrorLog( clsFormatEx );
				return null;
			}
			catch( System.NullReferenceException clsNullEx ) {
				MTConfiguration.outErrorLog( clsNullEx );
				return null;
			}
			catch( System.Exception clsEx ) {
				MTConfiguration.outErrorLog( clsEx );
				return null;
			}
		}

		/// <summary>
		/// Builds a one-module category from a single XML entry. The category takes the module's
		/// name and the given URL. The group's package list is re-read on every call to look up the
		/// auto-download setting.
		/// </summary>
		protected MTPackage createPackageInst( XmlNode clsXmlData , string strUrl ) {
			try {
				MTCategory	clsNewPackage	= new MTCategory();

				MTMSIPackage	clsNewModule= new MTMSIPackage();
				clsNewModule.setProperty( clsXmlData );

				clsNewPackage.strName		= clsNewModule.strName;
				clsNewPackage.strBaseUrl	= strUrl;

				MTManagerToolXML	objXmlMgr	= MTManagerToolXML.getInstance();
				XmlNodeList			clsPackageList	= objXmlMgr.readPackageListData( cGROUP_NAME , this.clsRepository.RepositoryOrder );
				clsNewPackage.intAutoDownload	= objXmlMgr.ReadAutoDownloadSetting( clsPackageList , clsNewPackage.strName );

				clsNewPackage.addModule( clsNewModule );
				return clsNewPackage;
			}
			catch( System.FormatException clsFormatEx ) {
				MTConfiguration.outErrorLog( clsFormatEx );
				return null;
			}
			catch( System.NullReferenceException clsNullEx ) {
				MTConfiguration.outErrorLog( clsNullEx );
				return null;
			}
			catch( System.Exception clsEx ) {
				MTConfiguration.outErrorLog( clsEx );
				return null;
			}
		}

		/* Privateメソッド */
		private bool isValidPackage( MTMSIPackage package ) {
			// Only the name given by CHECK_PACKAGE_NAME is filtered. Any other module name is
			// valid whatever its version.
			bool	bValid	= true;
			if( string.Compare( package.strName, CHECK_PACKAGE_NAME, true ) == 0 ) {
				foreach( string strPackageVersion in INVALID_PACKAGE_LIST ) {
					if( string.Compare( package.strVersion , strPackageVersion , true ) == 0 ) {
						bValid	= false;
						break;
					}
				}
			}

			return	bValid;
		}

		/// <summary>
		/// Same check as the MTMSIPackage overload. It is used where only an MTModule is available,
		/// as in checkAddFile.
		/// </summary>
		private bool isValidPackage( MTModule package ) {
			bool	bValid	= true;
			if( string.Compare( package.strName, CHECK_PACKAGE_NAME, true ) == 0 ) {
				foreach( string strPackageVersion in INVALID_PACKAGE_LIST ) {
					if( string.Compare( package.strVersion , strPackageVersion , true ) == 0 ) {
						bValid	= false;
						break;
					}
				}
			}

			return	bValid;
		}

		private string getTitleString( FileInfo objFile ) {
			string		strTitleString	= string.Empty;
			int			nErr			= 0 ;
			try {
				IntPtr		pDataPtr	= IntPtr.Zero;
				IntPtr		pMemory		= IntPtr.Zero;
				IntPtr		hResource	= IntPtr.Zero;

				// Flag 2 is LOAD_LIBRARY_AS_DATAFILE, so the executable is mapped only to read its
				// resources and none of its code runs.
				IntPtr hInstLib = LoadLibraryEx( objFile.FullName , System.IntPtr.Zero , 2);
				if( hInstLib != IntPtr.Zero ) {
					// Reads the resource named TITLE of type 10 (RT_RCDATA) and converts it as a
					// null-terminated ANSI string.
					hResource = FindResource(hInstLib , "TITLE" , "#10");
					if( hResource != System.IntPtr.Zero ) {
						pMemory = LoadResource( hInstLib , hResource ) ;
						if(pMemory != IntPtr.Zero) {
							pDataPtr = LockResource( pMemory ) ;
							if(pDataPtr != IntPtr.Zero) {
								strTitleString	= Marshal.PtrToStringAnsi(pDataPtr);
							}
							else {
								nErr = 1 ; 
							}
							FreeResource(pMemory);
						}
						else {
							nErr = 2;
						}
					}
					else {
						nErr = 3;
					}
					FreeLibrary(hInstLib);
				}
				else {
					// The nErr codes record which step failed but are logged only in the exception
					// case. The other failures just return the empty string, which the caller
					// treats as unmanaged.
					nErr = 4;
				}
			}
			catch( Exception clsEx ) { 
				nErr = 5;
				MTConfiguration.outErrorLog( clsEx , nErr.ToString() );
			}
			return strTitleString;
		}

		private bool isValidPatch( string patchString , ref MTMSIPackage clsMTModule ) {
			// The text between the last '(' and the last ')' must have three '-' separated parts.
			// For example, "Update (ODMS-6.3.0-12)" gives "ODMS", "6.3.0" and "12".
			int		nFirstIndex		= patchString.LastIndexOf( '(' );
			int		nSecondIndex	= patchString.LastIndexOf( ')' );

			if( -1 == nFirstIndex || -1 == nSecondIndex ) {
				return false;
			}

			bool	bValid	= false;

			try {
				nFirstIndex++;
				// If the last ')' comes before the last '(', the length goes negative. Substring
				// then throws, and the exception is logged, so false is returned.
				string		strValidString		= patchString.Substring( nFirstIndex , nSecondIndex - nFirstIndex );
				string[]	strValidTitleArray	= strValidString.Split( '-' );

				if( strValidTitleArray.Length == 3 ) {
					int		nValidNumber1	= 0;
					int		nValidNumber2	= 0;
					int		nValidNumber3	= 0;
					int		nPackageNumber	= 0;;
					if( strValidTitleArray[0] == "ODMS" ) {
						string[]	strValidVersionArray	= strValidTitleArray[1].Split( '.' );
						if( strValidVersionArray.Length == 3 ) {
							nValidNumber1	= int.Parse( strValidVersionArray[0] );
							nValidNumber2	= int.Parse( strValidVersionArray[1] );
							nValidNumber3	= int.Parse( strValidVersionArray[2] );
							// Accepts versions from 6.2.2 upward: 6.2.2 and 6.3.0 pass, while
							// 6.2.1 and 5.9.9 fail. Parsing the number normalizes it, so "012" is
							// stored as "12".
							if( ( nValidNumber1 == 6 && nValidNumber2 == 2 && nValidNumber3 >= 2 ) ||
								( nValidNumber1 == 6 && nValidNumber2 >= 3 ) ||
								( nValidNumber1 >= 7 ) ) {
								nPackageNumber			= int.Parse( strValidTitleArray[2] );
								bValid					= true;
								clsMTModule.strVersion	= strValidTitleArray[1];
								clsMTModule.strNumber	= nPackageNumber.ToString();
							}
						}
					}
				}
			}
			catch( Exception e ) {
				MTConfiguration.outErrorLog( e , patchString );
			}

			return bValid;
		}

	}
}
