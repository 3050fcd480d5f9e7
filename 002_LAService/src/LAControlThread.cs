/*
 * Runs the license service's control loop. It loads a native license-check library and starts a
 * receiver thread that fills a shared static queue with request and response XML. It then dequeues
 * each item: client requests go through JudgeRequest and MakeResponseData and are answered on a
 * sender thread, while responses to this service's own account queries go through JudgeResponse.
 * License keys and client accounts live in two XML files whose paths come from the registry, with
 * fallbacks, and every file read or write goes through one static lock. A query_all_accounts
 * request is parked until one counted query response has arrived for each stored account, and only
 * then answered.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace LAService
{
	/// <summary>
	/// 受信データの解析とライセンス／アカウント情報の管理を行うスレッドです。
	/// </summary>
	internal class LAControlThread
	{
		
		#region 定数

		/// <summary>リクエストエレメントパス</summary>
		private const String cDS_REQUEST_TAG	= "/dss_service/request/@name";
		/// <summary>レスポンスエレメントパス</summary>
		private const String cDS_RESPONSE_TAG	= "/dss_service/response/@name";
		/// <summary>XMLデータセクションエレメントパス</summary>
		private const String cDS_DATA_TAG		= "/dss_service/data";
		/// <summary>XMLデータセクションアカウントエレメントパス</summary>
		private const string cDS_ACCOUNT_TAG	= "/dss_service/data/acc";
		
		/// <summary>コマンド：ライセンスキー取得</summary>
		private const String cDS_GET_ALL_LICENSE	= "get_all_licenses";
		/// <summary>コマンド：ライセンスキー設定</summary>
		private const String cDS_SET_ALL_LICENSE	= "set_all_licenses";
		/// <summary>コマンド：アカウント情報取得</summary>
		private const String cDS_GET_ALL_ACCOUNT	= "get_all_accounts";
		/// <summary>コマンド：アカウント削除</summary>
		private const String cDS_DEL_REG_ACCOUNT	= "del_reg_account";
		/// <summary>コマンド：アカウント設定(～バージョン6.2)</summary>
		private const String cDS_SEND_REG_ACCOUNT	= "send_reg_account";
		/// <summary>コマンド：アカウント設定(バージョン6.3～)</summary>
		private const String cDS_SEND_REG_ACCOUNT_R6	= "send_reg_account_R6";
		/// <summary>コマンド：アカウント状態確認</summary>
		private const String cDS_QUERY_REG_ACCOUNT	= "query_reg_account";
		/// <summary>コマンド：ライセンスマネージャ動作状態取得</summary>
		private const String cDS_GET_LM_STATE	= "get_lm_state";
		/// <summary>コマンド：アカウント情報一括確認</summary>
		private const string cDS_QUERY_ALL_ACCOUNT = "query_all_accounts";
		/// <summary>コマンド：ライセンスファイル更新</summary>
		private const string cDS_SET_LM_LICENSE = "set_lm_licenses";

		/// <summary>ライセンスファイルフォーマットXMLエレメントパス</summary>
		private const String cFILE_LICENSE_TAG			= "/license_data";
		/// <summary>ライセンスファイルライセンスXMLエレメントパス</summary>
		private const String cFILE_LICENSE_ELEM_TAG	= "/license_data/lid";
		/// <summary>ライセンスファイルアカウントXMLエレメントパス</summary>
		private const String cFILE_ACCOUNT_ELEM_TAG	= "/account_data/acc";

		/// <summary>XMLタグ名：ライセンスID</summary>
		private const String cXML_LICENSE_LID	= "lid";
		/// <summary>XMLタグ名：ライセンスキー名</summary>
		private const String cXML_LICENSE_NAME	= "license";
		/// <summary>XMLタグ名：ライセンス登録日時</summary>
		private const string cXML_LICENSE_REG	= "regtime";

		/// <summary>XMLタグ名：アカウントID</summary>
		private const string cXML_ACCOUNT_ACC		= "acc";
		/// <summary>XMLタグ名：アカウント名</summary>
		private const string cXML_ACCOUNT_NAME		= "name";
		/// <summary>XMLタグ名：PC名</summary>
		private const string cXML_ACCOUNT_PC		= "pc";
		/// <summary>XMLタグ名：IPアドレス</summary>
		private const string cXML_ACCOUNT_IP		= "ip_address";
		/// <summary>XMLタグ名：ポート</summary>
		private const string cXML_ACCOUNT_PORT		= "port";
		/// <summary>XMLタグ名：モジュール名</summary>
		private const string cXML_ACCOUNT_MODULE	= "module";
		/// <summary>XMLタグ名：ライセンスステータス</summary>
		private const string cXML_ACCOUNT_STATUS	= "status";
		/// <summary>XMLタグ名：更新日時</summary>
		private const string cXML_ACCOUNT_DATE		= "datetime";

		/// <summary>モジュール名(Dictation)</summary>
		private const String cModuleName_D		= "Dictation Module";
		/// <summary>モジュール名(Transcription)</summary>
		private const String cModuleName_T		= "Transcription Module";
		/// <summary>モジュール名(Dictation)(R6)</summary>
		private const String cModuleName_D_R6	= "Dictation Module R6";
		/// <summary>モジュール名(Transcription)(R6)</summary>
		private const String cModuleName_T_R6	= "Transcription Module R6";

		/// <summary>整数フォーマット(4桁)</summary>
		private const String cIntDigit4	= "0000";
		/// <summary>整数フォーマット(2桁)</summary>
		private const String cIntDigit2	= "00";

		/// <summary>ライセンスのモジュール名格納位置</summary>
		private const int cLICENSE_MODULE_POS	= 0;
		/// <summary>ライセンスのモジュール名文字数</summary>
		private const int cLICENSE_MODULE_LENG	= 3;
		/// <summary>ライセンスのライセンス数格納位置</summary>
		private const int cLICENSE_COUNT_POS	= 4;
		/// <summary>ライセンスのライセンス数文字数</summary>
		private const int cLICENSE_COUNT_LENG	= 4;
		/// <summary>ライセンスのライセンス番号格納位置</summary>
		private const int cLICENSE_NUMBER_POS	= 8;
		/// <summary>ライセンスのライセンス番号文字数</summary>
		private const int cLICENSE_NUMBER_LENG	= 8;

		/// <summary>キュー待ち時間</summary>
		private const int cSleepTime	= 100;
	
		/// <summary>ライセンスXMLデータ検索結果(成功)</summary>
		private const int cSearchOK		= 1;
		/// <summary>ライセンスXMLデータ検索結果(失敗)</summary>
		private const int cSearchNG		= 0;
		/// <summary>ライセンスXMLデータ検索結果(エラー)</summary>
		private const int cSearchError	= -1;

		/// <summary>呼出し先DLLファイル名</summary>
		private const string cDllFileName = "dsslcw.dll";

		/// <summary>DLL関数取得関数番号</summary>
		private const int cGetFunctionNumber = 35;
		/// <summary>DLLフリートライアル番号取得関数番号</summary>
		private const int cGetFreeTrialFunctionNumber = 59;

		/// <summary>ライセンスチェック成功</summary>
		private const int cLicenseOK	= 1;
		/// <summary>ライセンスチェック失敗</summary>
		private const int cLicenseNG	= 0;
		/// <summary>ライセンスチェックエラー</summary>
		private const int cLicenseErr	= -1;

		/// <summary>アクセスするレジストリのキーのパス(インストール)</summary>
		private const String cREGKEY_LMINSTALL = @"SOFTWARE\Minoza\ODMSR6\License Manager\Install";
		/// <summary>アクセスするレジストリのキーのパス(ライセンス)</summary>
		private const String cREGKEY_LICENSE = @"SOFTWARE\MINOZA\ODMSR6\License Manager\License";

		/// <summary>アクセスするレジストリのライセンスキー名称(インストール)</summary>
		private const String cREGVAL_LICENSEKEY = "LicenseKey";
		/// <summary>アクセスするレジストリのライセンスキー名称(階層化)</summary>
		private const String cREGVAL_LICENSE_DM = "DictationLicense";
		/// <summary>アクセスするレジストリのライセンスキー名称(階層化)</summary>
		private const String cREGVAL_LICENSE_TM = "TranscriptionLicense";

		#endregion

		#region メンバ変数

		/// <summary>LAからリクエスト/レスポンスを受信したデータを格納するキュー</summary>
		private static LAQueue _clsLAQueue = new LAQueue();

		/// <summary>データ受信スレッドのクラス</summary>
		private Thread clsRecvTh;

		/// <summary>ライセンスXMLファイルのパス</summary>
		private String strLicenseFilePath	= "";
		/// <summary>アカウント情報XMLファイルのパス</summary>
		private String strAccountFilePath	= "";

		/// <summary>ロックオブジェクト</summary>
		private static Object thisLock = new Object();

		/// <summary>query_all_accounts時の確認要求件数</summary>
		private int _nQueryCount = Int32.MaxValue;

		/// <summary>遅延実行フラグ</summary> 
		private bool _blnDelayExecResponse;

		/// <summary>query_all_accounts時の確認応答件数</summary>
		private int _nEndQueryCount;
		/// <summary>query_all_accounts実行要求情報格納</summary>
		private CmdData _QueryAllAccountCmd = new CmdData();

		/// <summary>DLL読み込んだハンドル</summary>
		private static int _hDLL = 0;

		#endregion

		#region 構造体

		/// <summary>
		/// アカウント情報XMLからの情報取得用クラス
		/// </summary>
		private class AccData
		{
			/// <summary>アカウント名</summary>
			public String strName;
			/// <summary>PC名</summary>
			public String strPc;
			/// <summary>IPアドレス</summary>
			public String strIp;
			/// <summary>ポート名</summary>
			public String strPort;
			/// <summary>モジュール名</summary>
			public String strModule;
			/// <summary>ステータス</summary>
			public String strStatus;
	
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AccData()
			{
				// Fields start as empty strings, not null, so a partly filled record can still be
				// compared, put into a URL or written to XML without null checks. The delete path,
				// for example, fills only name, PC and module at first.
				strName		= "";
				strPc		= "";
				strIp		= "";
				strPort		= "";
				strModule	= "";
				strStatus	= "";
			}
		}

		#endregion

		#region DLL
		/// <summary>
		/// Returns the module handle as an int, with 0 meaning the load failed; InitializeDll keeps
		/// it in _hDLL.
		/// </summary>
		[ DllImport( "kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary" ) ]
		public static extern int LoadLibrary(
			[ MarshalAs( UnmanagedType.LPStr ) ] string lpLibFileName
			);

		[ DllImport( "kernel32", CharSet=CharSet.Ansi, EntryPoint="FreeLibrary" ) ]
		public static extern bool  FreeLibrary(
			int hLibModule
			);

		/// <summary>
		/// lpProcName is declared as int so the ordinal constants can be passed in place of a name,
		/// which makes the lookup by ordinal.
		/// </summary>
		[ DllImport( "kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress" ) ]
		public static extern IntPtr GetProcAddress(
			int hModule,
			int lpProcName
			);

		/// <summary>
		/// Bootstrap export: it writes the address of the key check function into its argument, and
		/// CheckLicense is then bound to that address.
		/// </summary>
		[ UnmanagedFunctionPointer( CallingConvention.Cdecl ) ]
		private delegate int dlgGetFunction( ref IntPtr strChkDat );

		/// <summary>
		/// Takes the ASCII bytes of a key and returns whether the native check accepts it.
		/// </summary>
		[ UnmanagedFunctionPointer( CallingConvention.Cdecl ) ]
		private delegate bool dlgCheckLicense( byte[] buf );

		/// <summary>
		/// Given a dllFuncNo value, writes that routine's address into the pointer argument;
		/// InitializeDll treats a pointer left at zero as "not provided".
		/// </summary>
		[ UnmanagedFunctionPointer( CallingConvention.Cdecl ) ]
		private delegate int dlgGetTrialFunction( uint funcNum, ref IntPtr strChkDat );

		/// <summary>
		/// Free trial check; CheckOperatingMode reinterprets its int result as a FreeTrialResult.
		/// </summary>
		private delegate int dlgFuncType();

		[ UnmanagedFunctionPointer( CallingConvention.Cdecl ) ]
		private delegate int dlgFuncType1( ref int lastSpan );

		/// <summary>
		/// Bound by InitializeDll and static so CheckHash can use them without an instance; they
		/// stay null until a load succeeds.
		/// </summary>
		private static dlgGetFunction GetFunction = null;
		private static dlgCheckLicense CheckLicense = null;
		private static dlgGetTrialFunction GetTrialsFunction = null;

		#endregion

		#region 定義

		public enum enumLicenseDatResult
		{
			///ライセンスファイルの変換成功
			Succsess = 0,
			///ライセンスファイルが開けない
			ErrFileOpen,
			///ライセンスファイルの先頭行が不正
			ErrInvalidFormat,
			///その他のエラー
			ErrInternal
		}
	
		/// <summary>
		/// Result of CheckLicenseKey: FreeTrial means no key was given at all, and InvalidKey
		/// covers every format or hash failure.
		/// </summary>
		public enum enumLicenseCheckResult
		{
			///チェック成功
			Normal = 0,
			///フリートライアルチェック成功
			FreeTrial,
			///レジストリ未登録あるいは不正なライセンスキー
			InvalidKey
		}
		
		/// <summary>
		/// Derived by CheckOperatingMode from the install-key registry value and, in the trial
		/// case, from the native trial check.
		/// </summary>
		public enum enumOperatingMode
		{
			LicensedMode =0,
			FreeTrialMode,
			TrialPeriodOver,
			InvalidLicense
		}

		/// <summary>
		/// Function numbers passed to GetTrialsFunction; they follow declaration order from 0, so
		/// eFreeTrialChk is 0 and eFreeTrialLastDate is 9. Inserting or reordering members changes
		/// the numbers sent to the native library.
		/// </summary>
		private enum dllFuncNo : uint
		{
			eFreeTrialChk = 0,
			eFreeTrialInstall,
			eInstall,
			eWorkGroupChk,
			eUninstall,
			eCleanup,
			eRegisterServer,
			eUnregisterServer,
			eWorkGroupModeOk,
			eFreeTrialLastDate,
			eWorkGroupLastDate,
			eInstallDate,
			eExtendTrialPeriod,
			eFreeTrialElapsedDays
		}

		/// <summary>
		/// Raw results of the trial check after the cast to uint; CheckOperatingMode maps any other
		/// value to InvalidLicense.
		/// </summary>
		private enum FreeTrialResult : uint
		{
			OK			=	0,
			Fatal		=	0x80000005,
			TrialOver	=	0x80040210
		}

		/// <summary> 処理結果応答リザルトコード定義列挙型</summary>
		enum enResultCode
		{
			///正常終了
			Success = 0,
			///アカウント名ライセンス数制限
			LicenseOver = 1201,
			///ライセンスリクエストスタック容量オーバー
			LicenseStackOverflow = 1202,
			///登録ライセンス情報取得不可
			CannotGetLicense = 1203,
			///登録ライセンス情報反映不可
			CannotSetLicense = 1204,
			///ライセンス未登録
			NonRegisterdLicense = 1205,
			///試用ライセンスOK
			TrialLicenseOK = 1206,
			///DM試用ライセンス制限
			DMLicenseFailed = 1210,
			///TM試用ライセンス制限
			TMLicenseFailed = 1211,
			///DM･TM試用ライセンス制限
			AllLicenseFailed = 1212,
			///ライセンスストア更新不可
			LMLicenseFailed = 1213,
			///アカウント登録削除不可
			CannotDelAccount = 1220,
			///登録アカウント情報取得不可
			CannotGetAccount = 1221,
			///登録アカウント情報反映不可
			CannotSetAccount = 1222,
			///指示コード値異常
			UnknownXML = 1230
		}

		#endregion

		#region 関数

		/// <summary>
		/// 「Abort」メソッド
		/// </summary>
		public void Abort()
		{
			// DLLハンドル解放
			if (_hDLL != 0) {
				// Resetting the handle to 0 lets InitializeDll load the library again on its next
				// call, for example from CheckHash.
				FreeLibrary( _hDLL );
				_hDLL = 0;
			}

			// Null when ControlThread returned before starting the receiver, for example because
			// the DLL failed to load.
			if (clsRecvTh != null)
			{
				clsRecvTh.Abort();
			}
		}

		/// <summary>
		/// Loads the native library once per process and binds the check and trial delegates. It
		/// still returns true when the trial check or trial last-date export is missing, leaving
		/// those delegates null. Any exception frees the library and returns false.
		/// </summary>
		private static bool InitializeDll()
		{
			try {
				// _hDLL is static, so every instance and CheckHash share a single load.
				if ( _hDLL != 0 ) {
					// 初期化済み
					return true;
				}
				// DLLをロード
				_hDLL = LoadLibrary( cDllFileName );

				// DLLをロードできなかったら終了
				if ( _hDLL == 0 ) {
					return false;
				}
				
				// 関数のメモリ格納アドレスを取得
				IntPtr _intptr = GetProcAddress( _hDLL, cGetFunctionNumber );

				// デリゲート作成
				GetFunction = (dlgGetFunction)Marshal.GetDelegateForFunctionPointer( _intptr, typeof( dlgGetFunction ) );
				IntPtr pAPI = IntPtr.Zero;

				// チェック関数取得
				GetFunction( ref pAPI );

				// 取得したらデリゲート置き換え
				CheckLicense = (dlgCheckLicense)Marshal.GetDelegateForFunctionPointer( pAPI, typeof( dlgCheckLicense ) );

				// フリートライアル取得
				_intptr = GetProcAddress( _hDLL, cGetFreeTrialFunctionNumber );
				// The trial dispatcher is also looked up by ordinal; its function-number argument
				// then chooses which trial routine's address is returned.
				GetTrialsFunction = (dlgGetTrialFunction)Marshal.GetDelegateForFunctionPointer( _intptr, typeof( dlgGetTrialFunction ) );
				pAPI = IntPtr.Zero;
				GetTrialsFunction( (uint)dllFuncNo.eFreeTrialChk, ref pAPI );
				// With no trial check, key checks still work, and CheckOperatingMode ends a
				// free-trial case as InvalidLicense.
				if ( pAPI == IntPtr.Zero ) {
					return true;
				}
				_funcFreeTrialCheck = (dlgFuncType)Marshal.GetDelegateForFunctionPointer( pAPI, typeof( dlgFuncType ) );
				IntPtr pAPI1 = IntPtr.Zero;
				GetTrialsFunction( (uint)dllFuncNo.eFreeTrialLastDate, ref pAPI1 );
				if ( pAPI1 == IntPtr.Zero ) {
					return true;
				}
				_funcFreeTrialLastDate = (dlgFuncType1)Marshal.GetDelegateForFunctionPointer( pAPI1, typeof( dlgFuncType1 ) );
			}
			catch ( System.Exception ) {
				// A zero export address makes GetDelegateForFunctionPointer throw, so a failed
				// bind ends here and the library is released, letting the next call start over.
				if( _hDLL != 0 ) {
					FreeLibrary( _hDLL );
					_hDLL = 0;
				}
			}
			return ( _hDLL != 0 );
		}

		/// <summary>
		/// Set only when InitializeDll finds the matching trial export, otherwise null.
		/// </summary>
		private static dlgFuncType _funcFreeTrialCheck = null;
		private static dlgFuncType1 _funcFreeTrialLastDate = null;
		/// <summary>
		/// 「ControlThread」メソッド
		/// 受信データの処理を行う1つのスレッドを起動します。
		/// </summary>
		public void ControlThread()
		{
			#region 変数

			// Startup order matters. The DLL must load first, and the file paths must be set
			// before the file checks and AssumeR5License run. Initial account queries start last,
			// so their responses join the same queue. The receiver may queue data early, but
			// nothing is processed until the loop below starts.
			LAHttpReceiverThread	clsLARec;
			LAHttpSenderThread		clsLASnd;
			LAQueryThread			clsLAQue;
			Thread					clsTh;

			XmlDocument				clsXDoc;
			XmlNodeList				clsXLst;

			string strData		= "";
			string strResData	= "";
			TcpClient			clsTcpClient	= null;

			int		intRes	= (int)enResultCode.Success; // 結果値

			#endregion

			// DLLをロード
			if( !InitializeDll() ) {
				// Without the native check no key could be validated, so the thread ends before
				// starting the receiver.
				ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				return;
			}

			// スレッド普段実行処理開始
			try
			{
				// 受信データ処理スレッド開始
				clsLARec = new LAHttpReceiverThread(_clsLAQueue );
				// The receiver only enqueues; all parsing and file changes happen on this thread
				// or in the locked helpers it calls.
				clsRecvTh = new Thread( new ThreadStart(clsLARec.ReceiverThread) );
				clsRecvTh.Name = "LAControlThread - clsLARec.ReceiverThread";
				clsRecvTh.Start();

				// レジストリ、デフォルトからファイルパスを取得
				strLicenseFilePath	= GetPathInfo("LICENSE");
				strAccountFilePath	= GetPathInfo("ACCOUNT");

				// ライセンス／アカウントファイル存在確認
				CheckLicenseFile();
				CheckAccountFile();

				// レジストリからのライセンスキーの読み込み
				AssumeR5License();

				// アカウントが登録されているライセンスマネージャを起動した場合の
				// ステータス確認の為の処理
				if( ReadAccountXML( out clsXDoc ) > 0 )
				{
					// One query thread per stored account. Unlike ExecQueryRegAccount, this does
					// not arm the delayed-reply counters, so these responses only update or delete
					// accounts.
					clsXLst = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					foreach( XmlNode clsNode in clsXLst )
					{
						clsLAQue = new LAQueryThread( _clsLAQueue, clsNode );
						clsTh = new Thread( new ThreadStart(clsLAQue.QueryThread) );
						clsTh.Name = "LAControlThread - clsLAQuery.QueryThread";
						clsTh.Start();
					}
				}
			}
			catch( System.Xml.XPath.XPathException )
			{
				ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				return;
			}
			catch( System.OutOfMemoryException )
			{
				ApplicationLog.Error( "LAControlThread", "Memory Allocate Error" );
				return;
			}
			catch( System.Threading.ThreadStartException )
			{
				ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				return;
			}
			catch( Exception )
			{
				ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				return;
			}

			// Logged only after startup has fully succeeded.
			ApplicationLog.AppStart();

			// スレッド普段実行処理
			while( true )
			{
				try
				{
					// 受信処理
					if ( _clsLAQueue.Count == 0 ) {
						// Polls every cSleepTime milliseconds while the queue is empty.
						Thread.Sleep( cSleepTime );
						continue;
					}
					// 受信データキューがある場合

					// データ取得処理
					CmdData	cmdData = _clsLAQueue.Dequeue();
					// blnRequest separates client requests, which get a reply on clsTC, from
					// responses to this service's own queries, which get none.
					strData = cmdData.strData;
					clsTcpClient = cmdData.clsTC;

					clsXDoc = new XmlDocument();
					// With XmlResolver null, external DTDs or entities named in received XML are
					// not fetched while loading.
					clsXDoc.XmlResolver = null;

					// 受信データをXMLに変換
					clsXDoc.LoadXml( strData );

					if( cmdData.blnRequest )
					{	// リクエストデータ処理
						intRes = JudgeRequest( ref clsXDoc );	// データ解析
						// JudgeRequest reaches ExecQueryRegAccount, which sets
						// _blnDelayExecResponse only when at least one account is stored. In that
						// case the request is parked in _QueryAllAccountCmd and no reply is sent
						// yet. With no accounts, the reply goes out at once.
						if(IsQueryAllAccountCommand(clsXDoc) && _blnDelayExecResponse){
							_QueryAllAccountCmd = cmdData;
							continue;
						}
						strResData = MakeResponseData( ref clsXDoc, intRes );	// レスポンスデータ生成
						clsLASnd = new LAHttpSenderThread(clsTcpClient, ref strResData );		// レスポンス送信スレッド起動
						clsTh = new Thread( new ThreadStart(clsLASnd.SenderThread) );
						clsTh.Name = "LAControlThread - clsLASnd.SenderThread";
						clsTh.Start();
					}
					else
					{	// レスポンスデータ処理
						
						// JudgeResponse adds one to _nEndQueryCount for each query_reg_account
						// response it parses while the delayed flag is set.
						JudgeResponse( ref clsXDoc );	// データ解析
						
						// query_all_accounts時のみ反映
						if(_blnDelayExecResponse)
						{
							// Example: three stored accounts set _nQueryCount to 3, and the third
							// counted response makes the counts equal and releases the parked
							// reply. While idle, _nQueryCount is Int32.MaxValue, so the counts
							// never match.
							if(_nQueryCount == _nEndQueryCount)
							{
								// query_all_accounts実行要求情報がnullで無い場合応答送信
								if(_QueryAllAccountCmd.clsTC != null && 
									!String.IsNullOrEmpty(_QueryAllAccountCmd.strData))
								{									
									// xml化
									clsXDoc = new XmlDocument();
									clsXDoc.XmlResolver = null;
									// The parked request text is parsed again to build its reply;
									// for query_all_accounts, MakeResponseData gives an empty data
									// section and result 0000.
									clsXDoc.LoadXml(_QueryAllAccountCmd.strData);
									// レスポンスデータ生成
									strResData = MakeResponseData( ref clsXDoc, (int)enResultCode.Success );
									// レスポンス送信スレッド起動
									clsLASnd = new LAHttpSenderThread(_QueryAllAccountCmd.clsTC, ref strResData );
									clsTh = new Thread( new ThreadStart(clsLASnd.SenderThread) );
									clsTh.Name = "LAControlThread - clsLASnd.SenderThread";
									clsTh.Start();
								}
							
								// 一括応答フラグ、カウント初期化
								_blnDelayExecResponse = false;
								// Reset so later responses are not counted toward a batch that has
								// already been answered.
								_nQueryCount = Int32.MaxValue;
								_nEndQueryCount = 0;

							}
						}
					}
				}
				catch( ThreadAbortException )   
				{
					// 正常終了
					break;
				}
                catch (System.Xml.XmlException)
				{
					// Malformed XML drops only that item, and the loop goes on.
					ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
				}
				catch( System.OutOfMemoryException )   
				{
					// Running out of memory ends the loop, after which the receiver thread is
					// aborted as well.
					ApplicationLog.Error( "LAControlThread", "Memory Allocate Error" );
					break;
				}
				catch( System.Threading.ThreadStartException )
				{
					ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				}
				catch( Exception )   
				{
					ApplicationLog.Error( "LAControlThread", "Thread Start Error" );
				}
			}	// 普段実行ループ終了
			
			// レシーバースレッド終了
			if(clsRecvTh != null)
			{
				// Reached only after the loop breaks, so the receiver does not outlive the control
				// loop.
				clsRecvTh.Abort();
			}
		}

		/// <summary>
		/// 「AssumeR5License」メソッド
		///	レジストリからR5のライセンスキーを取得する
		/// R5のライセンスキーが存在する場合はライセンスファイルへの登録を行う
		/// </summary>
		private void AssumeR5License()
		{
			#region 変数

			// Runs once at startup to carry the registry DM and TM license values into the license
			// file. Each value must be at least 8 characters because the module and count are cut
			// from fixed positions. A shorter value throws out of this method to ControlThread's
			// startup handlers.
			String strDM = "";
			String strTM = "";

			#endregion

			try
			{
				RegistryKey clsSubKey = Registry.LocalMachine.OpenSubKey(cREGKEY_LICENSE, false);
				if ( clsSubKey != null )
				{
					// DMが登録されているか
					if( clsSubKey.GetValue( cREGVAL_LICENSE_DM ) != null )
					{
						strDM = (String)clsSubKey.GetValue( cREGVAL_LICENSE_DM );
					}
					// TMが登録されているか
					if( clsSubKey.GetValue( cREGVAL_LICENSE_TM ) != null )
					{
						strTM = (String)clsSubKey.GetValue( cREGVAL_LICENSE_TM );
					}
					clsSubKey.Close();
				}
				
				// DMを取得できた場合
				//	DMライセンスファイルへの登録
				if( !String.IsNullOrEmpty(strDM) )
				{
					// Example: a value whose characters 4 to 7 are "0003" gives a hex count of 3
					// and passes, while "0001" is skipped. A count that is not hex throws
					// FormatException to the caller.
					String strModel		= strDM.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
					String strLicCount	= strDM.Substring( cLICENSE_COUNT_POS, cLICENSE_COUNT_LENG );
					
					// R5,R6でかつライセンス数が2以上
					if( ( ( strModel == "RD5" ) || ( strModel == "RD6" ) )  &&
						Convert.ToInt32( strLicCount, 16 ) > 1 )
					{
						// ライセンスキー判定
						if( AnalyzeLicense( ref strDM ) )
						{
							// ライセンスXML更新
							UpdateLicenseXML( ref strDM );
						}
					}
				}

				// TMを取得できた場合
				//	TMライセンスファイルへの登録
				if( !String.IsNullOrEmpty(strTM) )
				{
					String strModel		= strTM.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
					String strLicCount	= strTM.Substring( cLICENSE_COUNT_POS, cLICENSE_COUNT_LENG );

					// R5,R6でかつライセンス数が2以上
					if( ( ( strModel == "RT5" ) || ( strModel == "RT6" ) ) &&
						Convert.ToInt32( strLicCount, 16 ) > 1 )
					{
						// ライセンスキー判定
						if( AnalyzeLicense( ref strTM ) )
						{
							// ライセンスXML更新
							UpdateLicenseXML( ref strTM );
						}
					}
				}
			}
			catch( System.Security.SecurityException )
			{
				// Only a denied registry read is handled here; any other exception reaches
				// ControlThread's startup handlers.
				ApplicationLog.Error( "LAControlThread", "Registry Read Error" );
			}
		}

		/// <summary>
		/// 「JudgeRequest」メソッド
		///	受信したデータが何に対するリクエストか判断する
		///	リクエストにより種々の処理を行う
		/// </summary>
		///	<param name="clsXDoc">in 受信データ</param>
		///	<returns>処理結果値</returns>
		private int JudgeRequest( ref XmlDocument clsXDoc )
		{
			#region 変数

			// Carries out a request's side effects and returns an enResultCode value, which
			// MakeResponseData writes as the result. For query_all_accounts it only starts the
			// queries. set_lm_licenses and the two get commands return Success here and do their
			// work, or fail, in MakeResponseData.
			AccData			stAcc;
			XmlNode			clsNode;
			String			strLicenseKey	= "";

			Int32			intRes			= (int)enResultCode.Success;	// 結果値

			Boolean			DMLicBool;
			Boolean			TMLicBool;

			String			strDMModel;
			String			strTMModel;
			String			strDMLicCount;
			String			strTMLicCount;

			#endregion

			// リクエストが何かを取得
			clsNode = clsXDoc.SelectSingleNode( cDS_REQUEST_TAG );

			// A request without a name attribute makes clsNode null and throws; ControlThread's
			// generic handler logs it, and no reply is sent.
			switch( clsNode.InnerText )
			{
				#region ライセンス確認
				case cDS_QUERY_ALL_ACCOUNT:
					ExecQueryRegAccount();
					break;
				#endregion


				#region ライセンスキー取得
				// set_all_licenses expects the DM key as the data section's first child and the TM
				// key as its last. An element with empty text counts as unchanged, which leaves
				// that side successful.
				case cDS_SET_ALL_LICENSE:

					DMLicBool = true;	// デフォルト：正常
					TMLicBool = true;	// デフォルト：正常

					strDMModel		= "";
					strTMModel		= "";
					strDMLicCount	= "";
					strTMLicCount	= "";

					clsNode = clsXDoc.SelectSingleNode( cDS_DATA_TAG );

					try
					{
						// DMが先頭にある事が前提となっている
						XmlNode clsSetLicenseNode = clsNode.FirstChild;							// 先頭ライセンスキー取得
						if( clsSetLicenseNode.InnerText != "" )									// ライセンスキーの入力チェック
						{

							// ライセンスキーの入力チェック
							if( clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ) == null )
							{
								ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
								intRes = (int)enResultCode.CannotSetLicense;
								break;
							}
							strLicenseKey	= clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ).InnerText;
							// A key shorter than 8 characters throws ArgumentOutOfRangeException
							// here and marks only DM as failed. A count that is not hex throws
							// FormatException, which the general handler turns into
							// CannotSetLicense before the TM key is looked at.
							strDMModel		= strLicenseKey.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
							strDMLicCount	= strLicenseKey.Substring( cLICENSE_COUNT_POS, cLICENSE_COUNT_LENG );
							// DMでかつライセンス数が2以上(製品ラインセンス+ユーザーライセンス)
							if ( ( ( strDMModel == "RD5" ) || ( strDMModel == "RD6" ) ) &&
								Convert.ToInt32( strDMLicCount, 16 ) > 1 )
							{
								// A key that passes the native check but equals the stored one
								// makes UpdateLicenseXML return false, because nothing is written.
								// So resending the same key reports this module as failed.
								DMLicBool = AnalyzeLicense( ref strLicenseKey );
								// ライセンスキー判定
								if ( DMLicBool )
								{
									// 判定OKならライセンスファイルの更新
									DMLicBool = UpdateLicenseXML( ref strLicenseKey );
								}
							}
							else
							{
								// Wrong module prefix for the first position, or a count of 0 or
								// 1.
								DMLicBool = false;
							}

						}
						else
						{
							DMLicBool = true;
						}
					}
					catch( System.ArgumentOutOfRangeException )
					{
						ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
						DMLicBool = false;
					}
					catch( Exception )
					{
						// Any other error ends the case at once with CannotSetLicense and skips
						// the TM pass.
						ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
						intRes = (int)enResultCode.CannotSetLicense;
						break;
					}
					
					try
					{
						// 2番目のライセンスキー取得
						XmlNode clsSetLicenseNode = clsNode.LastChild;
						// Same rules as the DM pass, but the key must carry an RT5 or RT6 prefix.
						if( clsSetLicenseNode.InnerText != "" )									// ライセンスキーの入力チェック
						{
							// ライセンスキーの入力チェック
							if( clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ) == null )
							{
								ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
								intRes = (int)enResultCode.CannotSetLicense;
								break;
							}
							strLicenseKey	= clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ).InnerText;
							strTMModel		= strLicenseKey.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
							strTMLicCount	= strLicenseKey.Substring( cLICENSE_COUNT_POS, cLICENSE_COUNT_LENG );
							// TMでかつライセンス数が2以上(製品ラインセンス+ユーザーライセンス)
							if ( ( ( strTMModel == "RT5" ) || ( strTMModel == "RT6" ) ) &&
								Convert.ToInt32( strTMLicCount, 16 ) > 1 )
							{
								TMLicBool = AnalyzeLicense( ref strLicenseKey );
								// ライセンスキー判定
								if ( TMLicBool )
								{
									// 判定OKならライセンスファイルの更新
									TMLicBool = UpdateLicenseXML( ref strLicenseKey );
								}
							}
							else
							{
								TMLicBool = false;
							}

						}
						else
						{
							TMLicBool = true;
						}
					}
					catch( System.ArgumentOutOfRangeException )
					{
						ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
						TMLicBool = false;
					}
					catch( Exception )
					{
						ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
						intRes = (int)enResultCode.CannotSetLicense;
						break;
					}
					
					// 登録キーチェック
					if ( DMLicBool && TMLicBool )
					{
						// 登録キーOK

					}
					else
					{
						// 登録キーNG
						ApplicationLog.Error( "LAControlThread", "License Key Error" );
						// Maps the pair of outcomes to one code: only DM failed gives 1210, only
						// TM failed gives 1211, and both failed gives 1212. MakeResponseData uses
						// the code to choose which stored keys to send back.
						if ( TMLicBool )
						{
							intRes = (int)enResultCode.DMLicenseFailed;
						}
						else if ( DMLicBool )
						{
							intRes = (int)enResultCode.TMLicenseFailed;
						}
						else
						{
							intRes = (int)enResultCode.AllLicenseFailed;
						}
					}
					break;
				#endregion

				#region アカウント削除
				// The account is identified by name, PC and module alone; status, IP and port are
				// taken from the stored record.
				case cDS_DEL_REG_ACCOUNT:

					// 削除するアカウントの情報を取得
					// 削除処理に必要な項目のみ取得
					stAcc = new AccData();

					clsNode = clsXDoc.SelectSingleNode( cDS_ACCOUNT_TAG );
					try
					{
						// A missing child element yields a null node and a NullReferenceException,
						// which is reported as CannotDelAccount.
						stAcc.strName	= clsNode.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
						stAcc.strPc		= clsNode.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
						stAcc.strModule	= clsNode.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
					}
					catch( System.NullReferenceException )
					{
						ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
						intRes = (int)enResultCode.CannotDelAccount;
						break;
					}

					try
					{
						// 登録済みのアカウント情報からステータス、IPアドレス、ポートを取得
						XmlDocument clsXDocDel;
						if( ReadAccountXML( out clsXDocDel ) > 0 )
						{
							XmlNodeList clsDelNodes = clsXDocDel.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
							foreach ( XmlNode node in clsDelNodes )
							{
								String strAccName   = node.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
								String strAccPc     = node.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
								String strAccModule = node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;

								// The first stored record matching all three fields is used.
								if( ( strAccName == stAcc.strName ) &&
									( strAccPc == stAcc.strPc ) &&
									( strAccModule == stAcc.strModule ) )
								{
									stAcc.strStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
									stAcc.strIp		= node.SelectSingleNode( cXML_ACCOUNT_IP ).InnerText;
									stAcc.strPort	= node.SelectSingleNode( cXML_ACCOUNT_PORT ).InnerText;
									break;
								}
							}
						}

						// アカウントへの接続確認
						Boolean blnConnect = true;
						try
						{
							// Reachability probe: opening the request stream to the stored address
							// forces a connection, after which nothing is sent and the request is
							// aborted. A reachable account keeps its stored status, so
							// DeleteAccountXML refuses it if that status is "01".
							HttpWebRequest clsWebReq = (HttpWebRequest)WebRequest.Create( "http://" + stAcc.strIp + ":" + stAcc.strPort + "/" );
							clsWebReq.ContentType	= "text/xml";
							clsWebReq.Method		= "POST";
							Stream clsReqStream = clsWebReq.GetRequestStream();
							clsReqStream.Close();
							clsWebReq.Abort();
						}
						catch( WebException )
						{
							// Refused or timed-out connections mark the account inactive, which
							// lets DeleteAccountXML remove it.
							blnConnect = false;
						}

						// 接続できない場合は非アクティブとして扱う
						if( !blnConnect )
						{
							stAcc.strStatus = cIntDigit2;
						}
					}
					catch( Exception )
					{
						// With no matching stored record, the empty IP and port form a URI that
						// cannot be parsed, and the exception lands here as CannotDelAccount.
						intRes = (int)enResultCode.CannotDelAccount;
						break;
					}

					// Fails when the account is active or the account file cannot be read.
					if( !DeleteAccountXML( ref stAcc ) )
					{
						intRes = (int)enResultCode.CannotDelAccount;
					}
					break;
				#endregion
			
				#region アカウント登録
				// Both registration commands share this seat-counting logic; they differ only in
				// the reply, where the R6 form adds a destination code.
				case cDS_SEND_REG_ACCOUNT:
				case cDS_SEND_REG_ACCOUNT_R6:
				
					Boolean blnStatus = false;
					
					// 登録するアカウントの情報を取得
					// 登録処理に必要な項目を取得
					stAcc = new AccData();

					clsNode = clsXDoc.SelectSingleNode( cDS_ACCOUNT_TAG );
					try
					{
						// All six fields are required, and a missing one is reported as
						// CannotSetAccount.
						stAcc.strName	= clsNode.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
						stAcc.strPc		= clsNode.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
						stAcc.strIp		= clsNode.SelectSingleNode( cXML_ACCOUNT_IP ).InnerText;
						stAcc.strPort	= clsNode.SelectSingleNode( cXML_ACCOUNT_PORT ).InnerText;
						stAcc.strModule	= clsNode.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
						stAcc.strStatus	= clsNode.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
					}
					catch( System.NullReferenceException )
					{
						ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
						intRes = (int)enResultCode.CannotSetAccount;
						break;
					}	
					
					// 試用期限切れならエラー終了
					if( CheckOperatingMode() == enumOperatingMode.TrialPeriodOver ) {
						intRes = (int)enResultCode.NonRegisterdLicense;
						break;
					}

					XmlDocument clsXDocLic = new XmlDocument();
					
					// ライセンスXMLを取得
					int intLic = ReadLicenseXML( out clsXDocLic, true );
					if( intLic < 0 )
					{	// ライセンス取得失敗
						ApplicationLog.Error( "LAControlThread", string.Format( "Not Read LicenseXML:CODE({0})", intLic ) );
						intRes = (int)enResultCode.CannotSetAccount;
						break;
					}

					//　ライセンス情報
					Int32 intLicDM		= 0;
					Int32 intLicTM		= 0;
					Int32 intLicR6DM	= 0;
					Int32 intLicR6TM	= 0;

					// Licensed seats per module family: the sum of the hex counts of all stored
					// keys with that prefix.
					GetLicenseCount( clsXDocLic, out intLicDM, out intLicTM, out intLicR6DM, out intLicR6TM );

					// XMLアカウント情報を取得
					XmlDocument clsXDocAcc = new XmlDocument();

					int intAcc = ReadAccountXML( out clsXDocAcc );
					if( intAcc < 0 )
					{	// アカウント情報取得失敗
						ApplicationLog.Error( "LAControlThread", string.Format( "Not Read AccountXML:CODE({0})", intAcc ) );
						intRes = (int)enResultCode.CannotSetAccount;
						break;
					}

					// アカウント情報
					Int32 intAccDM		= 0;
					Int32 intAccTM		= 0;
					Int32 intAccR6DM	= 0;
					Int32 intAccR6TM	= 0;

					// Used seats: stored accounts per module name whose status is "01".
					GetAccountCount( clsXDocAcc, out intAccDM, out intAccTM, out intAccR6DM, out intAccR6TM );

					// モジュール名に応じたライセンス情報を参照
					Int32 intUnusedLic = 0;
					// Decides only, when no seat is free, whether to report LicenseOver (keys
					// exist) or NonRegisterdLicense (no key for this module).
					Boolean blnLicense = true;

					// DM
					if( stAcc.strModule == cModuleName_D )
					{
						if( intLicDM == 0 ) {
							blnLicense			= false;
						}
						// Example: one RD5 key with count "0005" and four active Dictation Module
						// accounts leave 1 free seat; a fifth active account leaves 0.
						intUnusedLic = intLicDM - intAccDM;
					}
					// TM
					else if( stAcc.strModule == cModuleName_T )
					{
						if( intLicTM == 0 ) {
							blnLicense			= false;
						}
						intUnusedLic = intLicTM - intAccTM;
					}
					// DM R6
					else if( stAcc.strModule == cModuleName_D_R6 )
					{
						if( intLicR6DM == 0 ) {
							blnLicense			= false;
						}
						intUnusedLic = intLicR6DM - intAccR6DM;
					}
					// TM R6
					else if( stAcc.strModule == cModuleName_T_R6 )
					{
						if( intLicR6TM == 0 ) {
							blnLicense			= false;
						}
						intUnusedLic = intLicR6TM - intAccR6TM;
					}
					else
					{
						// Unknown module names are rejected before the account file is searched.
						intRes = (int)enResultCode.UnknownXML;
						break;
					}


					String strAccStatus;

					// 登録情報を検索
					Int32 intInfo = SearchAccountXML( ref stAcc, out strAccStatus );

					// For an existing record: in free-trial mode, R6 modules are updated without
					// counting seats. Otherwise the update is allowed when the incoming status is
					// not "01", when the stored status is already "01" (it already holds a seat),
					// or when a seat is free. An inactive record asking to become active with no
					// free seat gets LicenseOver, and the file is left unchanged.
					if( intInfo == cSearchOK )
					{	// 検索見つかり
						// フリートライアル
						if( CheckOperatingMode() == enumOperatingMode.FreeTrialMode  &&
							(stAcc.strModule == cModuleName_D_R6 || stAcc.strModule == cModuleName_T_R6 ) ) {
							// 登録情報を更新(サーバ情報のみ)
							blnStatus	= UpdateAccountXML( ref stAcc );
							intRes = (int)enResultCode.TrialLicenseOK;
						}
						else if( ( stAcc.strStatus != "01" ) || ( stAcc.strStatus == "01" && ( strAccStatus == "01" || intUnusedLic > 0 ) ) )
						{
							// 登録情報を更新
							blnStatus	= UpdateAccountXML( ref stAcc );
						}
						else
						{
							// Setting blnStatus true keeps LicenseOver from being replaced by
							// CannotSetAccount below.
							blnStatus	= true;
							intRes = (int)enResultCode.LicenseOver;
						}
					}
					else if( intInfo == cSearchNG )
					{	// 検索内容該当無し

						// フリートライアル
						if( CheckOperatingMode() == enumOperatingMode.FreeTrialMode  &&
							(stAcc.strModule == cModuleName_D_R6 || stAcc.strModule == cModuleName_T_R6 ) ) {
							// 登録情報を追加
							blnStatus	= AddAccountXML( ref stAcc );
							// Free-trial R6 registrations are added without consuming a counted
							// seat.
							intRes = (int)enResultCode.TrialLicenseOK;
						}
						else if( intUnusedLic > 0 )
						{
							// 登録情報を追加
							blnStatus	= AddAccountXML( ref stAcc );
						}
						else
						{
							// No free seat for a new account: the file is not touched and the code
							// tells whether any key exists for the module.
							blnStatus	= true;
							if ( blnLicense ) {
								intRes = (int)enResultCode.LicenseOver;
							}
							else {
								intRes = (int)enResultCode.NonRegisterdLicense;
							}
						}
					}
					else
					{
						// cSearchError: the account file could not be read, or a record lacks a
						// field.
						blnStatus = false;
					}
					
					// A failed file write or a search error turns the result into
					// CannotSetAccount, which also replaces TrialLicenseOK.
					if( blnStatus ) {
					}
					else
					{
						intRes = (int)enResultCode.CannotSetAccount;
					}
					break;
				#endregion
			
				#region 状態取得
				// Nothing to do here; MakeResponseData echoes the request's data section.
				case cDS_GET_LM_STATE:
					intRes = (int)enResultCode.Success;
					break;
				#endregion
				
				#region ライセンスファイル更新・情報取得
				// These commands are handled entirely in MakeResponseData, which may still replace
				// the result code.
				case cDS_SET_LM_LICENSE:
				case cDS_GET_ALL_LICENSE:
				case cDS_GET_ALL_ACCOUNT:
					break;
				#endregion

				// Unknown request names get UnknownXML (1230) and a reply with an empty data
				// section.
				default:
					intRes = (int)enResultCode.UnknownXML;
					ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
					break;
			}
			return( intRes );
		}
		

		/// <summary>
		/// 「JudgeResponse」メソッド
		///	レスポンスの解析を行う
		/// </summary>
		///	<param name="clsXDoc">in Responseデータ</param>
		private void JudgeResponse( ref XmlDocument clsXDoc )
		{
			#region 変数
			
			// Handles responses to this service's own queries, and nothing is sent back. Only
			// query_reg_account is recognised; anything else is logged.
			String		strRes	= "";
			AccData		stData;

			#endregion

			XmlNode clsNode = clsXDoc.SelectSingleNode( cDS_RESPONSE_TAG );
			switch( clsNode.InnerText )
			{
				#region アカウント確認

				case cDS_QUERY_REG_ACCOUNT:
					try
					{
						// The status node is kept separately so the delete-or-update choice can be
						// made after all fields are read.
						strRes	= "/dss_service/data/acc/status";
						clsNode	= clsXDoc.SelectSingleNode( strRes );	// レスポンス結果

						// アカウント要素作成
						stData	= new AccData();
				
						strRes				= "/dss_service/data/acc/name";
						stData.strName		= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;
						strRes				= "/dss_service/data/acc/pc";
						stData.strPc		= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;
						strRes				= "/dss_service/data/acc/module";
						stData.strModule	= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;
						strRes				= "/dss_service/data/acc/status";
						stData.strStatus	= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;
						strRes				= "/dss_service/data/acc/port";
						stData.strPort		= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;
						strRes				= "/dss_service/data/acc/ip_address";
						stData.strIp		= ( clsXDoc.SelectSingleNode( strRes ) ).InnerText;

						// レスポンスがエラーの場合アカウント削除
						if( clsNode.InnerText == cIntDigit2 )
						{
							// Status "00" removes the stored record, since DeleteAccountXML
							// refuses only "01"; any other status refreshes the stored status,
							// port and IP.
							DeleteAccountXML( ref stData );
						}
						// アカウント更新
						else 
						{
							UpdateAccountXML( ref stData );
						}

						// 一括応答フラグ
						if(_blnDelayExecResponse)
						{
							// Counted only after a successful parse, so a response that throws is
							// not counted toward the parked query_all_accounts reply.
							_nEndQueryCount++;
						}
					}
					catch( System.NullReferenceException)
					{
						ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
					}
					break;

					#endregion

				default:
					ApplicationLog.Error( "LAControlThread", "Receive Data Format Error" );
					break;
			}
		}

		/// <summary>
		/// 「GetLicenseCount」メソッド
		/// 登録ライセンス情報取得
		/// </summary>
		///	<param name="clsXDoc">in ライセンスXMLデータ</param>
		///	<param name="intDM">out DMライセンス数</param>
		///	<param name="intTM">out TMライセンス数</param>
		///	<param name="intR6DM">out DMライセンス数(R6)</param>
		///	<param name="intR6TM">out TMライセンス数(R6)</param>
		private void GetLicenseCount( XmlDocument clsXDoc, out Int32 intDM, out Int32 intTM, out Int32 intR6DM, out Int32 intR6TM )
		{
			// Sums the hex count field (characters 4 to 7) of every stored key by module prefix.
			// Example: two RD6 keys with "000A" and "0002" give intR6DM = 12. Prefixes other than
			// the four listed are ignored. Any exception, such as a short key or a count that is
			// not hex, resets all four totals to 0, so registration then sees no seats.
			intDM		= 0;
			intTM		= 0;
			intR6DM		= 0;
			intR6TM		= 0;

			try
			{
				// ライセンス一括取得
				XmlNodeList clsLicNodes = clsXDoc.SelectNodes( cFILE_LICENSE_ELEM_TAG );
				foreach ( XmlNode node in clsLicNodes )
				{
					// The key is read from each lid's first child, which depends on license being
					// written before regtime.
					String	strLic		= node.FirstChild.InnerText;
					String	strModule	= strLic.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
					String	strLicCount	= strLic.Substring( cLICENSE_COUNT_POS, cLICENSE_COUNT_LENG );
		
					// ライセンスモジュール判定で、ライセンス数を取得
					if( strModule == "RD5" ) {
						intDM	= intDM + Convert.ToInt32( strLicCount, 16 );
					}
					else if( strModule == "RT5" ) {
						intTM	= intTM + Convert.ToInt32( strLicCount, 16 );
					}
					else if( strModule == "RD6" ) {
						intR6DM	= intR6DM + Convert.ToInt32( strLicCount, 16 );
					}
					else if( strModule == "RT6" ) {
						intR6TM	= intR6TM + Convert.ToInt32( strLicCount, 16 );
					}
				}
			}
			catch( System.Exception )
			{
				intDM		= 0;
				intTM		= 0;
				intR6DM		= 0;
				intR6TM		= 0;
			}
		}

		/// <summary>
		/// 「GetAccountCount」メソッド
		/// 登録されているアカウント情報の取得
		/// </summary>
		///	<param name="clsXDoc">in アカウント情報XMLデータ</param>
		///	<param name="intDM">out DMアカウント登録件数</param>
		///	<param name="intTM">out TMアカウント登録件数</param>
		///	<param name="intR6DM">out DMアカウント登録件数(R6)</param>
		///	<param name="intR6TM">out TMアカウント登録件数(R6)</param>
		private void GetAccountCount( XmlDocument clsXDoc, out Int32 intDM, out Int32 intTM, out Int32 intR6DM, out Int32 intR6TM )
		{
			// Counts stored accounts per module name, but only those with status "01", so inactive
			// accounts hold no seat.
			intDM		= 0;
			intTM		= 0;
			intR6DM		= 0;
			intR6TM		= 0;

			try
			{
				// アカウント一括取得
				XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
				foreach ( XmlNode node in clsAccNodes )
				{
					String	strStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
					// アカウントステータスが 01(Active)の時のみ取得
					if( strStatus == "01" )
					{
						String strModule = node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
			
						// モジュール名で判定
						if( strModule == cModuleName_D ) {
							intDM	= intDM + 1;
						}
						else if( strModule == cModuleName_T ) {
							intTM	= intTM + 1;
						}
						else if( strModule == cModuleName_D_R6 ) {
							intR6DM	= intR6DM + 1;
						}
						else if( strModule == cModuleName_T_R6 ) {
							intR6TM	= intR6TM + 1;
						}
					}
				}
			}
			catch( System.FormatException )
			{
				intDM		= 0;
				intTM		= 0;
				intR6DM		= 0;
				intR6TM		= 0;
			}
		}

		/// <summary>
		/// 「AnalyzeLicense」メソッド
		/// ライセンスキーの判定を行う
		/// </summary>
		///	<param name="strLicKey">in ライセンスキー</param>
		///	<returns>判定結果成功</returns>
		private bool AnalyzeLicense( ref String strLicKey )
		{
			#region 変数

			// 無効な文字列
			string cSelectLicenseKey = "RD7K165811937148OTRZ";
			string cSelectLicenseKey2 = "RT7I631447459262TCI1";

			Boolean	blnResult				= false;

			#endregion

			// The listed keys are refused without calling the native check.
			foreach (string check in new string[] {cSelectLicenseKey, cSelectLicenseKey2})
			{
				if(check.CompareTo(strLicKey) == 0)
				{
					return false;
				}
			}
			// 登録先機器番号がオール9(09999999)の場合はライセンスキー不正と判定する
			string licence_mode  = strLicKey.Substring(0,3);
			// Needs at least 16 characters. A shorter key throws here, outside the try, and the
			// caller decides the outcome: JudgeRequest marks the module failed, and ReadLicenseXML
			// returns -5.
			string serial_num = strLicKey.Substring(8,8);
			// The serial rule applies only to R6 keys; R5 keys go straight to the native check.
			if( (licence_mode == "RD6") || (licence_mode == "RT6") ) {
				if(serial_num == "09999999"){
					return false;
				}
			}

			try
			{
				byte[] data = new byte[1024];
				data = System.Text.Encoding.ASCII.GetBytes(strLicKey);
				// CheckLicense is bound by InitializeDll; if it was never bound, the call throws
				// and the key counts as invalid.
				blnResult = CheckLicense( data );
			}
			catch( System.Runtime.InteropServices.COMException )
			{
				blnResult = false;
				ApplicationLog.Error( "LAControlThread", "License Key Error" );
			}
			catch( Exception )
			{
				blnResult = false;
				ApplicationLog.Error( "LAControlThread", "License Key Error" );
			}
			
			return blnResult;
		}

		/// <summary>
		/// 「ReadLicenseXML」メソッド
		///	ライセンスファイルの読込を行う
		/// </summary>
		/// <param name="clsXDoc">out ライセンス情報XMLのデータ</param>
		/// <param name="blnAnalyze">in 登録済みライセンスキーの判定を行うか</param>
		///	<returns>ライセンス情報件数</returns>
		private int ReadLicenseXML( out XmlDocument clsXDoc, Boolean blnAnalyze )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// ライセンスXMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Returns the number of lid entries or a negative code: -1 for a missing root or
				// license element, -2 for a stored key rejected by AnalyzeLicense (only when
				// blnAnalyze is set), -3 for a missing file, -4 for malformed XML and -5 for
				// anything else. The document is returned even on failure and may be empty.
				clsXDoc = new XmlDocument();

				int intRes;

				try
				{
					// Unlike ReadAccountXML, this does not recreate a missing file; callers that
					// need the file run CheckLicenseFile first.
					clsXDoc.Load( strLicenseFilePath );

					XmlNode clsNode = clsXDoc.SelectSingleNode( cFILE_LICENSE_TAG );
					if( clsNode != null )
					{
						XmlNodeList clsLicNodes = clsXDoc.SelectNodes( cFILE_LICENSE_ELEM_TAG );
						intRes = (Int32)clsLicNodes.Count;

						// 登録済みライセンスキーの確認
						foreach ( XmlNode node in clsLicNodes )
						{
							XmlNode clsKeyNode = node.SelectSingleNode( cXML_LICENSE_NAME );
							if( clsKeyNode == null )
							{
								intRes = -1;
								break;
							}
							String strKey = clsKeyNode.InnerText;
							// Stops at the first rejected key, so one bad stored key makes the
							// whole read fail for callers that analyze.
							if( blnAnalyze && !AnalyzeLicense( ref strKey ) )
							{
								intRes = -2;
								break;
							}
						}
					}
					else
					{
						intRes = -1;
					}

				}
				catch( System.Xml.XPath.XPathException )
				{
					intRes = -1;
				}
				catch( System.IO.FileNotFoundException )
				{
					intRes = -3;
				}
				catch( System.Xml.XmlException )
				{
					intRes = -4;
				}
				catch( Exception )
				{
					intRes = -5;
				}

				return( intRes );
			}
		}

		/// <summary>
		/// 「ReadAccountXML」メソッド
		///	アカウント情報XMLの読込を行う
		/// </summary>
		/// <param name="clsXDoc">out アカウント情報XMLのデータ</param>
		///	<returns>アカウント情報件数</returns>
		private int ReadAccountXML( out XmlDocument clsXDoc )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// アカウント情報XMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Returns the number of acc entries or a negative code: -1 for an XPath error, -2
				// for a missing file, -3 for malformed XML and -4 for anything else. An existing
				// empty account file gives 0.
				clsXDoc = new XmlDocument();

				int intRes;

				// ファイルが消されている、あるいは改編された場合には、存在チェックをして再作成
				CheckAccountFile();

				// CheckAccountFile runs outside this try, so a failure creating the directory or
				// file propagates to the caller instead of becoming a code.
				try
				{
					clsXDoc.Load( strAccountFilePath );

					XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					intRes = clsAccNodes.Count;
				}
				catch( System.Xml.XPath.XPathException )
				{
					intRes = -1;
				}
				catch( System.IO.FileNotFoundException)
				{
					intRes = -2;
				}
				catch( System.Xml.XmlException)
				{
					intRes = -3;
				}
				catch( Exception )
				{
					intRes = -4;
				}

				return( intRes );
			}
		}

		/// <summary>
		/// 「GetNowSystemDate」メソッド
		///	現在の日付と時間を取得する
		/// </summary>
		///	<returns>YYYYMMDDTHHMMSS</returns>
		private String GetNowSystemDate()
		{
			// Local time as yyyyMMddTHHmmss; for example 14:05:09 gives the time part 140509. The
			// same text is stored in both regtime and datetime elements.
			DateTime dt = DateTime.Now;
			return dt.ToString("yyyyMMdd") + "T" + dt.ToString("HHmmss");
		}
		/// <summary>
		/// 「UpdateLicenseXML」メソッド
		///	ライセンスファイルの更新を行う
		/// </summary>
		///	<param name="strData">in ライセンスキー</param>
		///	<returns>登録処理の成功／失敗</returns>
		private Boolean UpdateLicenseXML( ref String strData )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// ライセンスXMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Returns true only when something was written: a replaced key for the same module
				// prefix or a new lid entry. An identical stored key returns false without saving.
				// The nested ReadLicenseXML takes thisLock again, which works because a lock is
				// re-entrant for the thread that already holds it.
				Boolean blnRes	= false;	// 戻り値
				Boolean blnFlag	= false;	// 登録成功フラグ
									
				try
				{
					CheckLicenseFile();

					XmlDocument clsXDoc;

					// Read without analysis, so a stored key that no longer passes the check can
					// still be replaced.
					int intRes = ReadLicenseXML( out clsXDoc, false );
					if( intRes < 0 )
					{
						ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
						return( false );
					}

					String	strModel		= strData.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );
					String	strDate			= GetNowSystemDate();

					XmlNodeList clsLicNodes = clsXDoc.SelectNodes( cFILE_LICENSE_ELEM_TAG );
					foreach ( XmlNode node in clsLicNodes )
					{
						// Matching is by the 3-character module prefix, so an RD6 key replaces an
						// existing RD6 key but is added beside an RD5 key. Every lid with that
						// prefix receives the new key.
						if ( strModel == ( node.FirstChild.InnerText ).Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG ) )
						{
							// 渡されたライセンスキーと記憶済みのライセンスキーが異なる場合は置き換え
							if( strData != node.FirstChild.InnerText )
							{
								node.FirstChild.InnerText = strData;
								// LastChild is the regtime element, following the
								// license-then-regtime order used when entries are created.
								node.LastChild.InnerText = strDate;
								blnFlag = true;
								blnRes = true;
							}
							else
							{
								blnFlag = true;
							}
						}
					}
			
					// 記憶されていないライセンスキーの場合、新規書き込み
					if( blnFlag != true )
					{
						XmlElement clsLicElement	= clsXDoc.CreateElement( cXML_LICENSE_LID );
						XmlElement clsKeyElement	= clsXDoc.CreateElement( cXML_LICENSE_NAME );
						clsKeyElement.InnerText	= strData;
						clsLicElement.AppendChild( clsKeyElement );
						clsKeyElement = clsXDoc.CreateElement( cXML_LICENSE_REG );
						clsKeyElement.InnerText = strDate;
						clsLicElement.AppendChild( clsKeyElement );
						// The document's last child is the license_data root, which follows the
						// XML declaration.
						clsXDoc.LastChild.AppendChild( clsLicElement );

						blnRes = true;
					}
					
					// ファイル更新
					if( blnRes == true )
					{
						clsXDoc.Save( strLicenseFilePath );
					}

					// レジストリの内容も更新
					if( blnRes )
					{
						// The registry value is written only after the file save succeeded; a key
						// starting with neither RD nor RT updates only the file.
						RegistryKey clsSubKey = Registry.LocalMachine.OpenSubKey( cREGKEY_LICENSE, true );
						if( clsSubKey != null )
						{
							String licenseRegName = String.Empty;
							// 確認されたライセンスのモードを判別して、レジストリ名を決定する
							if(strData.Substring(0,2) == "RD") {
								licenseRegName = cREGVAL_LICENSE_DM;
							} else if(strData.Substring(0,2) == "RT") {
								licenseRegName = cREGVAL_LICENSE_TM;
							}

							// licenseRegNameが設定されている場合は、レジストリを変更する
							if(!String.IsNullOrEmpty(licenseRegName)) {
								clsSubKey.SetValue( licenseRegName, strData);
							}
							clsSubKey.Close();
						}
					}

				}
				catch( System.ArgumentOutOfRangeException )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
				}
				catch( Exception )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
				}
				return( blnRes );
			}
		}

		/// <summary>
		/// 「DeleteAccountXML」メソッド
		///	アカウント情報XMLからの削除
		/// </summary>
		///	<param name="stData">in アカウント情報</param>
		///	<returns>削除処理の成功／失敗</returns>
		private Boolean DeleteAccountXML( ref AccData stData )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// アカウント情報XMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Removes the first record matching name, PC and module unless stData.strStatus is
				// "01"; in that case it returns false and leaves the file unchanged. Finding no
				// match is not an error and returns true.
				Boolean blnRes = true;	// 戻り値
							
				try
				{
					XmlDocument clsXDoc;
						
					int intRes = ReadAccountXML( out clsXDoc );
					if( intRes < 0 )
					{	// 取得失敗
						ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
						return( false );
					}

					XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					foreach ( XmlNode node in clsAccNodes )
					{
						String strAccName	= node.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
						String strAccPc		= node.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
						String strAccModule	= node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
						String strStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
				
						// アカウント名、PC名、モジュール名が同じ場合、且つ、
						// アクティブではないアカウントを見つけたら、削除
						if( ( strAccName == stData.strName ) &&
							( strAccPc == stData.strPc ) &&
							( strAccModule == stData.strModule ) )
						{
							if( stData.strStatus == "01" )	// 削除要求側がアクティブならエラー
							{
								blnRes = false;
							}
							else
							{
								node.ParentNode.RemoveChild( node );
								clsXDoc.Save( strAccountFilePath );
							}
							break;
						}
					}
				}
				catch( System.NullReferenceException )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Delete AccountXML" );
				}
				catch( Exception )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Delete AccountXML" );
				}
				
				return blnRes;
			}
		}

		/// <summary>
		/// 「DeleteAllR6AccountXML」メソッド
		///	アカウント情報XMLからR6アカウントを全て削除
		/// </summary>
		///	<returns>削除処理の成功／失敗</returns>
		private Boolean DeleteAllR6AccountXML()
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// アカウント情報XMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Removes every account of either R6 module name, saving after each removal. Going
				// from the last node to the first means a removal never disturbs nodes still to be
				// visited.
				Boolean blnRes = true;	// 戻り値
							
				try
				{
					XmlDocument clsXDoc;
						
					int intRes = ReadAccountXML( out clsXDoc );
					if( intRes < 0 )
					{	// 取得失敗
						ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
						return( false );
					}
					
					XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					for ( int i = clsAccNodes.Count - 1; i >= 0; i-- )
					{
						XmlNode node = clsAccNodes[ i ];
						String strAccModule	= node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
				
						// モジュール名がR6であったら、削除
						if( strAccModule == cModuleName_D_R6 || strAccModule == cModuleName_T_R6 )
						{
							node.ParentNode.RemoveChild( node );
							clsXDoc.Save( strAccountFilePath );
						}
					}
				}
				catch( System.NullReferenceException )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Delete AccountXML" );
				}
				catch( Exception )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Delete AccountXML" );
				}
				
				return blnRes;
			}
		}

		/// <summary>
		/// 「SearchAccountXML」メソッド
		///	アカウント情報XMLからの検索
		/// </summary>
		///	<param name="stData">in アカウント情報</param>
		///	<param name="strStatus">out 登録済みアカウントのステータス</param>
		///	<returns>検索結果</returns>
		private Int32 SearchAccountXML( ref AccData stData, out String strStatus )
		{
			// Returns cSearchOK with the stored status when a record matches name, PC and module.
			// It returns cSearchNG when none matches, and cSearchError when the file cannot be
			// read or a record lacks one of the four fields. It takes no lock of its own;
			// ReadAccountXML locks only while reading.
			Int32 intRes = cSearchNG;	// デフォルト

			strStatus = "";

			try
			{
				XmlDocument clsXDoc;
					
				int intRet = ReadAccountXML( out clsXDoc );
				if( intRet < 0 )
				{	// 取得失敗
					ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
					return( cSearchError );
				}

				XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
				foreach ( XmlNode node in clsAccNodes )
				{
					String strAccName   = node.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
					String strAccPc     = node.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
					String strAccModule = node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
					String strAccStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
				
					// アカウント名、PC名、モジュール名が同じ場合、
					// 演算結果にデータ有りを設定。
					if( ( strAccName == stData.strName  ) &&
						( strAccPc == stData.strPc ) &&
						( strAccModule == stData.strModule ) )
					{
						intRes = cSearchOK;
						strStatus = strAccStatus;
						break;
					}
				}
			}
			catch( System.NullReferenceException )
			{
				intRes = cSearchError;
			}
			catch( Exception )
			{
				intRes = cSearchError;
			}

			return intRes;
		}

		/// <summary>
		/// 「AddAccountXML」メソッド
		///	アカウント情報XMLへの追加
		/// </summary>
		///	<param name="stData">in アカウント情報</param>
		///	<returns>追加処理の成功／失敗</returns>
		private Boolean AddAccountXML( ref AccData stData )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// アカウント情報XMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Appends a new acc element with all fields and the current time. It does not look
				// for an existing record, so callers search first.
				Boolean blnRes = true;	// 戻り値

				try
				{
					XmlDocument	clsXDoc;
				
					int intRes = ReadAccountXML( out clsXDoc );
					if( intRes < 0 )
					{	// 取得失敗
						ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
						return( false );
					}

					XmlElement	clsAccElement	= clsXDoc.CreateElement( cXML_ACCOUNT_ACC );
					
					XmlElement	clsAccSubElem	= clsXDoc.CreateElement( cXML_ACCOUNT_NAME );
					clsAccSubElem.InnerText		= stData.strName;
					clsAccElement.AppendChild( clsAccSubElem );
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_PC );
					clsAccSubElem.InnerText		= stData.strPc;
					clsAccElement.AppendChild( clsAccSubElem );
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_IP );
					clsAccSubElem.InnerText		= stData.strIp;
					clsAccElement.AppendChild( clsAccSubElem );
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_PORT );
					clsAccSubElem.InnerText		= stData.strPort;
					clsAccElement.AppendChild( clsAccSubElem );
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_MODULE );
					clsAccSubElem.InnerText		= stData.strModule;
					clsAccElement.AppendChild( clsAccSubElem );
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_STATUS );
					clsAccSubElem.InnerText		= stData.strStatus;
					clsAccElement.AppendChild( clsAccSubElem );

					String strDate				= GetNowSystemDate();
					clsAccSubElem				= clsXDoc.CreateElement( cXML_ACCOUNT_DATE );
					clsAccSubElem.InnerText		= strDate;
					clsAccElement.AppendChild( clsAccSubElem );

					// Appended to the account_data root, which is the document's last child.
					clsXDoc.LastChild.AppendChild( clsAccElement );

					clsXDoc.Save( strAccountFilePath );
				}
				catch( Exception )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Add AcountXML" );
				}
				
				return blnRes;
			}
		}

		/// <summary>
		/// 「UpdateAccountXML」メソッド
		///	アカウント情報XMLの更新
		/// </summary>
		///	<param name="stData">in アカウント情報</param>
		///	<returns>更新処理の成功／失敗</returns>
		private Boolean UpdateAccountXML( ref AccData stData )
		{
			// 連続して本メソッドが継続的呼び出された際に、
			// アカウント情報XMLファイルアクセスが同時に行われないように
			// 排他制御を行う
			lock( thisLock )
			{
				// Updates status, port and IP of the first record matching name, PC and module,
				// and refreshes datetime only when one of them changed. No match or no change
				// writes nothing and still returns true.
				Boolean blnRes = true;	// 戻り値
							
				try
				{
					XmlDocument	clsXDoc;
				
					int intRes = ReadAccountXML( out clsXDoc );
					if( intRes < 0 )
					{	// 取得失敗
						ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
						return( false );
					}

					XmlNodeList clsAccNodes = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					foreach ( XmlNode node in clsAccNodes )
					{
						String strAccName   = node.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
						String strAccPc     = node.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
						String strAccModule = node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
						String strStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
						String strPort		= node.SelectSingleNode( cXML_ACCOUNT_PORT ).InnerText;
						String strIp		= node.SelectSingleNode( cXML_ACCOUNT_IP ).InnerText;

						if( ( strAccName == stData.strName ) &&
							( strAccPc == stData.strPc ) &&
							( strAccModule == stData.strModule ) )
						{
							// アカウントステータス情報、ポート、IPアドレスを比較
							Boolean blnFlag = false;

							if( strStatus != stData.strStatus )
							{	// 状態が異なっていたら反映
								node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText	= stData.strStatus;
								blnFlag = true;
							}
							if( strPort != stData.strPort )
							{	// ポートが異なっていたら反映
								node.SelectSingleNode( cXML_ACCOUNT_PORT ).InnerText		= stData.strPort;
								blnFlag = true;
							}
							if( strIp != stData.strIp )
							{	// IPアドレスが異なっていたら反映
								node.SelectSingleNode( cXML_ACCOUNT_IP ).InnerText		= stData.strIp;
								blnFlag = true;
							}
							
							// どの変更もない場合は処理終了
							if( !blnFlag )
								break;
							
							// 日付を更新
							String strDate					= GetNowSystemDate();
							node.SelectSingleNode( cXML_ACCOUNT_DATE ).InnerText		= strDate;
							clsXDoc.Save( strAccountFilePath );
							
							break;
						}
					}
				}
				catch( System.NullReferenceException )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Update AccountXML" );
				}
				catch( Exception )
				{
					blnRes = false;
					ApplicationLog.Error( "LAControlThread", "Not Update AccountXML" );
				}
				
				return blnRes;
			}
		}

		/// <summary>
		/// 「MakeResponseData」メソッド
		///	応答用のXMLを作成する
		/// </summary>
		///	<param name="clsXDoc">in リクエストXMLデータ</param>
		///	<param name="intResult">in リザルトコード</param>
		///	<returns>応答用データ</returns>
		private String MakeResponseData( ref XmlDocument clsXDoc, Int32 intResult )
		{
			#region 変数

			// Builds the reply envelope. The response name copies the request name, the data
			// section depends on the command, and result is intResult as four digits (0 becomes
			// "0000", 1201 stays "1201"). For set_lm_licenses, get_all_licenses and
			// get_all_accounts, it may replace the result code.
			String	strResData		= "";
			String	strLicenseKey	= "";
			String	strLicenseDate	= "";
			String	strLicModel		= "";

			StringBuilder strbRes	= new StringBuilder();
			StringBuilder strbData	= new StringBuilder();

			// request名称を取得し、判断を行う
			XmlNode clsNode = clsXDoc.SelectSingleNode( cDS_REQUEST_TAG );
			String strDSSReq = clsNode.InnerText;

			#endregion

			switch( strDSSReq )
			{
				// set_lm_licenses does its work here. A key that CheckLicenseKey rates Normal is
				// stored in the install registry value, and then all R6 accounts are removed. The
				// reply's data section stays empty.
				case cDS_SET_LM_LICENSE:
					try
					{
						String subLicenceRes = "";
						clsNode = clsXDoc.SelectSingleNode( cDS_DATA_TAG );
						XmlNode clsSetLicenseNode = clsNode.FirstChild;							// 先頭ライセンスキー取得
						// An empty data element leaves the result code as it was passed in.
						if( clsSetLicenseNode.InnerText != "" )									// ライセンスキーの入力チェック
						{

							// ライセンスキーの入力チェック
							if( clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ) == null )
							{
								intResult = (int)enResultCode.LMLicenseFailed;
							} else {
								subLicenceRes = clsSetLicenseNode.SelectSingleNode( cXML_LICENSE_NAME ).InnerText;
								RegistryKey clsSubKey = null;
								// ライセンスキーの判定
								if( CheckLicenseKey( subLicenceRes ) == enumLicenseCheckResult.Normal )
								{
									// The registry key is opened only for a valid key, so either
									// an invalid key or a missing registry path leaves clsSubKey
									// null and gives LMLicenseFailed.
									clsSubKey = Registry.LocalMachine.OpenSubKey( cREGKEY_LMINSTALL, true );
								}
								else
								{
									ApplicationLog.Error( "LAControlThread", "License Key Error" );
								}
								if( clsSubKey != null )
								{
									clsSubKey.SetValue( cREGVAL_LICENSEKEY, subLicenceRes, RegistryValueKind.String);
									clsSubKey.Close();
									// Runs only after the new key is stored, so existing R6
									// registrations are dropped at that point.
									DeleteAllR6AccountXML();
								} else {
									intResult = (int)enResultCode.LMLicenseFailed;
								}
							}
						}
					}
					catch( System.NullReferenceException )
					{
						ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
						intResult = (int)enResultCode.LMLicenseFailed;
					}
					catch( Exception )
					{
						ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
						intResult = (int)enResultCode.LMLicenseFailed;
					}
					break;
				#region ライセンスキー取得
				// Lists every stored key with its registration time. The read analyzes keys, so
				// one rejected key gives CannotGetLicense and an empty list.
				case cDS_GET_ALL_LICENSE:
					
					try
					{
						CheckLicenseFile();
						XmlDocument clsXDocLic;

						int intRet = ReadLicenseXML( out clsXDocLic, true );
						if( intRet < 0 )
						{
							ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
							intResult = (int)enResultCode.CannotGetLicense;
						}
						else
						{
							// ライセンス一括取得
							XmlNodeList clsLicNodes = clsXDocLic.SelectNodes( cFILE_LICENSE_ELEM_TAG );
							foreach ( XmlNode node in clsLicNodes )
							{
								strLicenseKey	= node.FirstChild.InnerText;
								strLicenseDate	= node.LastChild.InnerText;

								strbData.Append( "<lid>" );
								strbData.Append( "<license>" + strLicenseKey + "</license>" );
								strbData.Append( "<regtime>" + strLicenseDate + "</regtime>" );
								strbData.Append( "</lid>" );
							}
						}
					}
					catch( System.NullReferenceException )
					{
						ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
						intResult = (int)enResultCode.CannotGetLicense;
					}
					break;
				#endregion
				
				#region アカウント情報取得
				// One acc element per stored record with all seven fields. A record lacking a
				// field throws, the result becomes CannotGetAccount, and entries already appended
				// stay in the reply.
				case cDS_GET_ALL_ACCOUNT:

					String strAcc;
					String strPc;
					String strIp;
					String strPort;
					String strModule;
					String strStatus;
					String strDate;

					try
					{
						XmlDocument clsXDocAcc;

						int intRes = ReadAccountXML( out clsXDocAcc );
						if( intRes < 0 )
						{
							intResult = (int)enResultCode.CannotGetAccount;
							ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
						}
						else
						{
							// アカウント一括取得
							XmlNodeList clsAccNodes = clsXDocAcc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
							foreach ( XmlNode node in clsAccNodes )
							{

								strAcc		= node.SelectSingleNode( cXML_ACCOUNT_NAME ).InnerText;
								strPc		= node.SelectSingleNode( cXML_ACCOUNT_PC ).InnerText;
								strIp		= node.SelectSingleNode( cXML_ACCOUNT_IP ).InnerText;
								strPort		= node.SelectSingleNode( cXML_ACCOUNT_PORT ).InnerText;
								strModule	= node.SelectSingleNode( cXML_ACCOUNT_MODULE ).InnerText;
								strStatus	= node.SelectSingleNode( cXML_ACCOUNT_STATUS ).InnerText;
								strDate		= node.SelectSingleNode( cXML_ACCOUNT_DATE ).InnerText;

								strbData.Append( "<acc>" );
								strbData.Append( "<name>" + strAcc + "</name>" );
								strbData.Append( "<pc>" + strPc + "</pc>" );
								strbData.Append( "<ip_address>" + strIp + "</ip_address>" );
								strbData.Append( "<port>" + strPort + "</port>" );
								strbData.Append( "<module>" + strModule + "</module>" );
								strbData.Append( "<status>" + strStatus + "</status>" );
								strbData.Append( "<datetime>" + strDate + "</datetime>" );
								strbData.Append( "</acc>" );
							}
						}
					}
					catch( System.NullReferenceException )
					{
						intResult = (int)enResultCode.CannotGetAccount;
						ApplicationLog.Error( "LAControlThread", "Not Read AccountXML" );
					}
					break;
				
				#endregion
				
				#region ライセンス反映
				// On success, the submitted keys are echoed back unchanged.
				case cDS_SET_ALL_LICENSE:
					// 反映成功の場合には、DLから受け取ったデータをそのまま返し、
					// 失敗の場合は、失敗したモジュールの登録済みライセンス情報を返す
					if( intResult == (int)enResultCode.Success )
					{
						// DLからもらうデータをそのまま返す
						clsNode = clsXDoc.SelectSingleNode( cDS_DATA_TAG );
						strbData.Append( clsNode.InnerXml );
						break;
					}

					#region ライセンス情報取得

					XmlDocument clsXDocResLic;
					// If the file cannot be loaded, the returned document is empty and no entries
					// are added.
					ReadLicenseXML( out clsXDocResLic, true );
					XmlNodeList clsResLicNodes = clsXDocResLic.SelectNodes( cFILE_LICENSE_ELEM_TAG );
					foreach ( XmlNode node in clsResLicNodes )
					{
						strLicenseKey	= node.FirstChild.InnerText;
						strLicenseDate	= node.LastChild.InnerText;
						strLicModel		= strLicenseKey.Substring( cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG );

						// Example: DMLicenseFailed (1210) keeps RD5/RD6 keys and drops RT5/RT6
						// keys, while TMLicenseFailed keeps only RT keys. AllLicenseFailed and
						// CannotSetLicense keep both.
						if( ( intResult != (int)enResultCode.TMLicenseFailed && ( strLicModel == "RD5" || strLicModel == "RD6" ) ) ||
							( intResult != (int)enResultCode.DMLicenseFailed && ( strLicModel == "RT5" || strLicModel == "RT6" ) ) )
						{
							strbData.Append( "<lid>" );
							strbData.Append( "<license>" + strLicenseKey + "</license>" );
							strbData.Append( "<regtime>" + strLicenseDate + "</regtime>" );
							strbData.Append( "</lid>" );
						}
					}

					#endregion
				break;
				#endregion

				#region アカウント削除

				// The three stacked labels share one body, so del_reg_account, send_reg_account
				// and get_lm_state all echo the request's data section.
				case cDS_DEL_REG_ACCOUNT:

					#endregion
				
				#region アカウント登録

				case cDS_SEND_REG_ACCOUNT:

				#endregion
				
				#region 状態取得

				case cDS_GET_LM_STATE:
					// DLからもらうデータをそのまま返す
					clsNode = clsXDoc.SelectSingleNode( cDS_DATA_TAG );
					strbData.Append( clsNode.InnerXml );
					break;
				#endregion
				
				#region アカウント登録(R6)

				// The R6 registration reply echoes the data and adds a destination element, which
				// is empty when no RD6 key can be read.
				case cDS_SEND_REG_ACCOUNT_R6:
					clsNode = clsXDoc.SelectSingleNode( cDS_DATA_TAG );
					strbData.Append( clsNode.InnerXml );
					// レスポンスに、destinationコードを追加する
				    strbData.Append( "<destination>" );
					strbData.Append (GetDestinationCode());
				    strbData.Append( "</destination>" );
					break;
				#endregion
					
				// query_all_accounts and unknown requests get an empty data section.
				default:
					break;
			}

			strbRes.Append( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" );
			strbRes.Append( "<dss_service revision=\"0001\">" );
			strbRes.Append( "<response name=\"" + strDSSReq + "\"/>" );
			strbRes.Append( "<data>" + strbData.ToString() + "</data>" );
			strbRes.Append( "<result>" + intResult.ToString( cIntDigit4 ) + "</result>" );
			strbRes.Append( "</dss_service>" );

			return strbRes.ToString();
		}

		/// <summary>
		/// "send_reg_account_R6"の際に応答するdestinationコードを取得する
		/// R6ライセンスの最初のもの(RD6Xなど)から取得し、見つからなかった場合は空ではあるが"destination"項目があるのみにする
		/// </summary>
		///	<returns><c>String</c>destinationの値</returns>
		private String GetDestinationCode() {
			#region 変数
			// Returns the single character at index 3 of the first stored RD6 key, the position
			// between the module prefix and the hex count. Any read failure, including a stored
			// key that fails analysis, gives an empty string.
			XmlDocument clsXDocLic;
			XmlNodeList clsLicNodes;
			String destinationCode = "";
			#endregion

			try
			{
				CheckLicenseFile();
				int intRet = ReadLicenseXML( out clsXDocLic, true );
				if( intRet < 0 )
				{
					ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
				}
				else
				{
					// ライセンス一括取得
					clsLicNodes = clsXDocLic.SelectNodes( cFILE_LICENSE_ELEM_TAG );
					foreach ( XmlNode node in clsLicNodes )
					{
						String targetLicenseData = node.FirstChild.InnerText;
						if(targetLicenseData.Substring(cLICENSE_MODULE_POS, cLICENSE_MODULE_LENG) == "RD6") {
							destinationCode = targetLicenseData.Substring(3,1);
							break;
						}
					}
				}
			}
			catch( Exception )
			{
				ApplicationLog.Error( "LAControlThread", "License Key Error" );
			}
			return destinationCode;
		}

		/// <summary>
		///	「GetPathInfo」メソッド
		///	
		/// 指定したプロダクトのプロファイルのライセンスファイルパス及び
		/// アカウントファイルパスを取得する
		/// </summary>
		///	<param name="strSelect">In LICENSE：ライセンスキー ACCOUNRT：アカウント</param>
		///	<returns>XMLファイルパス</returns>
		private String GetPathInfo( String strSelect )
		{
			// Any argument other than "LICENSE" selects the account file. A Path value under the
			// License or Account subkey overrides the built-in default, and a missing key or value
			// keeps the default.
			String		strPath = "SOFTWARE\\MINOZA\\ODMSR6\\License Manager";
			String		strKey	= "Path";
			String		strData	= "";

			if( strSelect == "LICENSE" )
			{
				strPath	= strPath + "\\License";
				strData	= "C:\\Program Files\\Common Files\\MINOZA\\DSSProSystem\\License Manager\\WGLicense.xml";			}
			else
			{
				strPath	= strPath + "\\Account";
				strData	= "C:\\Program Files\\Common Files\\MINOZA\\DSSProSystem\\License Manager\\WGAccount.xml";
			}
			
			try
			{
				RegistryKey clsSubKey = Registry.LocalMachine.OpenSubKey(strPath,false);
				if ( ( clsSubKey != null ) && ( clsSubKey.GetValue( strKey ) != null ) )
				{
					strData	= (String)clsSubKey.GetValue( strKey );
					clsSubKey.Close();
				}
			}
			catch( System.Security.SecurityException )
			{
				ApplicationLog.Error( "LAControlThread", "Registry Read Error" );
			}

			return strData;
		}
		
		/// <summary>
		///	「CheckLicenseFile」メソッド
		///	ライセンスファイルの存在チェックを行い、無い場合
		///	新規作成を行う
		/// </summary>
		private void CheckLicenseFile()
		{
			// ディレクトリがなければ作成する
			if ( !Directory.Exists( Path.GetDirectoryName( strLicenseFilePath ) ) ) {
				// Errors creating the directory or file are not caught here and reach the caller.
				Directory.CreateDirectory( Path.GetDirectoryName( strLicenseFilePath ) );
			}

			if( !System.IO.File.Exists( strLicenseFilePath ) )
			{
				FileStream clsFile = File.Create( strLicenseFilePath );
				clsFile.Close();

				// The file gets an empty license_data root, the shape ReadLicenseXML expects.
				StreamWriter clsSW = new StreamWriter( strLicenseFilePath, false );
				clsSW.WriteLine( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" );
				clsSW.WriteLine( "<license_data>" );
				clsSW.WriteLine( "</license_data>" );
				clsSW.Close();
				
				// Seeds the new file from the registry DM and TM values. CreateLicenseXML calls
				// CheckLicenseFile again, which returns at once because the file now exists. Its
				// analyzing read means the TM value is not added when the DM value just added
				// fails the check.
				GetLicenseInfo( cREGVAL_LICENSE_DM );
				GetLicenseInfo( cREGVAL_LICENSE_TM );
			}
		}
		
		/// <summary>
		///	「CheckAccountFile」メソッド
		///	アカウント情報ファイルの存在チェックを行い、無い場合
		///	新規作成を行う
		/// </summary>
		private void CheckAccountFile()
		{
			// ディレクトリがなければ作成する
			if ( !Directory.Exists( Path.GetDirectoryName( strAccountFilePath ) ) ) {
				Directory.CreateDirectory( Path.GetDirectoryName( strAccountFilePath ) );
			}

			// ファイルがなければ新規作成
			if( !File.Exists( strAccountFilePath ) )
			{
				// Starts an empty account_data root, the element AddAccountXML appends to.
				FileStream clsFile = File.Create( strAccountFilePath );
				clsFile.Close();

				StreamWriter	clsSW = new StreamWriter( strAccountFilePath, false );
				clsSW.WriteLine( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" );
				clsSW.WriteLine( "<account_data>" );
				clsSW.WriteLine( "</account_data>" );
				clsSW.Close();
			}
		}

		/// <summary>
		///	「CreateLicenseXML」メソッド
		///	<para>レジストリ読込済みのライセンスキーの書き込みを行う</para>
		/// </summary>
		///	<param name="strData">in ライセンスキー</param>
		private void CreateLicenseXML( String strData )
		{
			// Appends a key with the current time without checking for a duplicate or its module;
			// GetLicenseInfo calls it to seed a newly created file.
			lock( thisLock )
			{
				XmlDocument clsXDoc;

				try
				{
					CheckLicenseFile();

					int intRes = ReadLicenseXML( out clsXDoc, true );

					if( intRes < 0 )
					{
						ApplicationLog.Error( "LAControlThread", "Not Read LicenseXML" );
						return;
					}

					
					String strDate = GetNowSystemDate();
					
					XmlElement clsLicElement	= clsXDoc.CreateElement( cXML_LICENSE_LID );
					XmlElement clsKeyElement	= clsXDoc.CreateElement( cXML_LICENSE_NAME );
					clsKeyElement.InnerText	= strData;
					clsLicElement.AppendChild( clsKeyElement );
					clsKeyElement = clsXDoc.CreateElement( cXML_LICENSE_REG );
					clsKeyElement.InnerText = strDate;
					clsLicElement.AppendChild( clsKeyElement );
					clsXDoc.LastChild.AppendChild( clsLicElement );

					clsXDoc.Save( strLicenseFilePath );
				}
				catch( System.ArgumentOutOfRangeException )
				{
					ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
					return;
				}
				catch( Exception )
				{
					ApplicationLog.Error( "LAControlThread", "Not Update LicenseXML" );
					return;
				}
			}
		}

		/// <summary>
		///	「GetLicenseInfo」メソッド
		///	<para>レジストリからライセンスキーを読み込み、ライセンスファイルへ書き込む</para>
		/// </summary>
		///	<param name="strKey">In：取得するレジストリ名</param>
		private void GetLicenseInfo( String strKey )
		{
			// A missing or denied registry value leaves strData empty, and nothing is written.
			string	licensePath = cREGKEY_LICENSE;
			String	strData = String.Empty;

			try
			{
				RegistryKey clsSubKey = Registry.LocalMachine.OpenSubKey( licensePath, false );
				if ( clsSubKey != null && ( clsSubKey.GetValue( strKey ) != null ) )
				{
					strData = (String)clsSubKey.GetValue( strKey );
					clsSubKey.Close();
				}
			}
			catch( System.Security.SecurityException )
			{
				ApplicationLog.Error( "LAControlThread", "Registry Read Error" );
			}

			if( strData != String.Empty)
			    CreateLicenseXML( strData );
		}

		/// <summary>
		///	「ExecQueryRegAccount」メソッド
		///	<para>アカウント確認を実施</para>
		/// </summary>
		private void ExecQueryRegAccount(){

			// Starts one query thread per stored account and arms the delayed reply, setting
			// _nQueryCount to the number of accounts and restarting _nEndQueryCount at 0. The
			// flags are set after the threads start. Responses are processed only by the control
			// loop, which runs on this same thread, so none can be counted before the flags are
			// set.
			LAQueryThread clsLAQue;
			Thread clsTh;
			XmlDocument clsXDoc;
			XmlNodeList clsXLst;
			Int32 queryCount = 0;

			try{
				//アカウント情報xml取得
				queryCount = ReadAccountXML( out clsXDoc );

				//登録アカウントが存在する場合確認処理へ
				if(queryCount>0){
					clsXLst = clsXDoc.SelectNodes( cFILE_ACCOUNT_ELEM_TAG );
					foreach( XmlNode clsNode in clsXLst )
					{
						clsLAQue = new LAQueryThread( _clsLAQueue, clsNode );
						clsTh = new Thread( new ThreadStart(clsLAQue.QueryThread) );
						clsTh.Name = "LAControlThread - clsLAQuery.QueryThread";
						clsTh.Start();

					}
					//一括応答の為のフラグオン
					_blnDelayExecResponse = true;
					_nQueryCount = queryCount;
					_nEndQueryCount = 0;
				}
			}
			catch(Exception){
				// On failure no reply is parked, so ControlThread sends the query_all_accounts
				// reply at once.
				_blnDelayExecResponse = false;
				_nQueryCount = 0;
				return;
			}

		}

		/// <summary>
		///	「IsQueryAllAccountCommand」メソッド
		///	<para>query_all_accountsコマンドかチェック</para>
		/// </summary>
		///	<param name="clsXDoc">in receiveCommand</param>
		///	<returns>query_all_accountsコマンドの場合はTrue</returns>
		private Boolean IsQueryAllAccountCommand(XmlDocument clsXDoc){
			
			// Any exception, such as a missing request name, yields false.
			Boolean blnRes = false;

			try{
				XmlNode clsNode = clsXDoc.SelectSingleNode( cDS_REQUEST_TAG );
				if(clsNode.InnerText.Equals(cDS_QUERY_ALL_ACCOUNT)){
					blnRes = true;
				}
			}
			catch(Exception)
			{
				// 無処理
			}

			return blnRes;

		}

		private String GetStringFromRegist( String strRegistPath, String strReadValue ) {
			// Returns the value converted to a string, or null when the key or value is missing or
			// the read fails; CheckLicenseKey treats null as free trial.
			String	strRegistValue		= null;
			
			try {
				using ( RegistryKey clsSubKey = Registry.LocalMachine.OpenSubKey( strRegistPath, false ) ) {
					if( clsSubKey != null ) {
						Object	clsRegistValue	= clsSubKey.GetValue( strReadValue );
						if( clsRegistValue != null ) {
							strRegistValue		= Convert.ToString( clsRegistValue );
						}
						clsSubKey.Close();
					}
				}
			} catch( Exception ) {
				// 何もしない
			}

			return strRegistValue;
		}
		#endregion


		#region ライセンスマネージャ

		public static bool CheckHash( string strLicenseKey )
		{
			// Static and loads the library on demand, so it works even when ControlThread never
			// ran. A failed load or any exception gives false.
			bool isValid = false;
			
			try {
				if ( InitializeDll() ) {
					byte[] data = new byte[1024];
					data = System.Text.Encoding.ASCII.GetBytes(strLicenseKey);
					isValid = CheckLicense( data );
				}
			}
			catch( System.Exception ) {
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// 「CheckLicenseKey」メソッド
		///	ライセンスキーの判定を行う<br/>
		/// </summary>
		///	<param name="strLicenseKey">in ライセンスキー</param>
		///	<returns>チェック結果</returns>
		public enumLicenseCheckResult CheckLicenseKey( string strLicenseKey )
		{
			#region 変数

			// 戻り値
			enumLicenseCheckResult	enRes;

			#endregion
			// Checks run cheapest first: an empty key gives FreeTrial, then come length 20, the
			// "RL2" prefix, the serial rule and finally the native hash check. Only a key passing
			// all four is Normal.
			try {
				
				// キーが存在しない場合
				if ( string.IsNullOrEmpty( strLicenseKey ) ) {
					// フリートライアル
					enRes	= enumLicenseCheckResult.FreeTrial;
				}
				// 入力チェック
				else if( strLicenseKey.Length != 20 )
				{
					enRes	= enumLicenseCheckResult.InvalidKey;
				}
				// 頭3文字の判定
				else if( strLicenseKey.Substring( 0, 3 ) != "RL2" )
				{
					enRes	= enumLicenseCheckResult.InvalidKey;
				}
				// 登録先機器番号がオール9(09999999)の場合はライセンスキー不正と判定する
				else if( (strLicenseKey.Substring( 8, 8 )) == "09999999" ) {
					enRes	= enumLicenseCheckResult.InvalidKey;
				}
				// ハッシュキーの確認を実施する
				else if( CheckHash( strLicenseKey ) )
				{
					enRes	= enumLicenseCheckResult.Normal;
				}
				else
				{
					enRes	= enumLicenseCheckResult.InvalidKey;
				}
			}
			catch ( Exception ) {
				enRes = enumLicenseCheckResult.InvalidKey;
			}

			return enRes;
		}

		/// <summary>
		/// 動作モードを確認する
		/// </summary>
		private enumOperatingMode CheckOperatingMode()
		{
			// Starts from InvalidLicense, so a free-trial case with no bound trial check, or an
			// unlisted trial result, also ends as InvalidLicense.
			enumOperatingMode enRes = enumOperatingMode.InvalidLicense;

			try
			{
				// Reads the install key value written by set_lm_licenses; an absent value means
				// free trial.
				String key = GetStringFromRegist( cREGKEY_LMINSTALL, cREGVAL_LICENSEKEY );
				switch( CheckLicenseKey( key ) )
				{
					case enumLicenseCheckResult.Normal:
						enRes = enumOperatingMode.LicensedMode;
						break;

					case enumLicenseCheckResult.FreeTrial:
						if ( _funcFreeTrialCheck != null ) {
							// The native int is reinterpreted through uint, so codes with the high
							// bit set match the enum values.
							FreeTrialResult funcFreeTrialResult = (FreeTrialResult)(uint)_funcFreeTrialCheck();
							switch( funcFreeTrialResult )
							{
								case FreeTrialResult.OK:
									enRes = enumOperatingMode.FreeTrialMode;
									break;

								// A fatal trial error is treated like an expired trial, which
								// makes JudgeRequest refuse registrations.
								case FreeTrialResult.Fatal:
								case FreeTrialResult.TrialOver:
									enRes = enumOperatingMode.TrialPeriodOver;
									break;

								default:
									enRes = enumOperatingMode.InvalidLicense;
									break;
							}
						}
						break;

					case enumLicenseCheckResult.InvalidKey:
					default:
						enRes = enumOperatingMode.InvalidLicense;
						break;
				}
			}
			catch( Exception )
			{
				enRes = enumOperatingMode.InvalidLicense;
			}

			return enRes;
		}
		#endregion
		
	}
}
