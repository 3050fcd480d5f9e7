/*
 * Builds and runs a chain of wizard forms that customize a Windows Installer package stored in a
 * repository module folder, and saves the choices as a transform file. StartWizard finds the .msi
 * whose ProductCode matches the expected one and loads chosen Property, Feature, FeatureComponents
 * and File rows into the shared DataSet _dstMsi. It then creates the forms, keyed 1 to
 * _frmEndValue in a Hashtable, and shows the first one. Each form raises navigation and end
 * events; the handlers move _intFormDispNo and carry the last window position forward. On a save,
 * Savedata writes the choices as Property inserts, updates and deletes into a working copy and
 * generates a transform from the copy against the original database. Package, Module and
 * RepositoryPath must be set before StartWizard, because every path helper reads them.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using WindowsInstaller;
using Microsoft.Win32;
using ManagerTool.Repository;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Module;
using ManagerTool.Management;
using GlossaryLibrary;
using View = WindowsInstaller.View;
using Installer = WindowsInstaller.Installer;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// ウィザードのコントロールクラス
	/// </summary>
	internal class MTCustomControl
	{
        /// <summary>
        /// Key into the shared _hasDispdata table. ReadMstFele takes the entry under this key as
        /// the path of the transform to apply, so that entry must be set before bypass mode is
        /// chosen.
        /// </summary>
        private const string cWIZARD1B = "WIZARD1B";
        //パッケージ&モジュール表示は社内パッケージR5、R6 文字列保管にしておく
        private const string cPRODUCTCODE_R5 = @"{91A32CD1-96A5-41D0-BCE6-9CE25531A875}";
        /// <summary>
        /// Product code expected when the repository reports VER_R6; the constructor copies it into
        /// cPRODUCTCODE.
        /// </summary>
        private const string cPRODUCTCODE_ODMS = @"{B1DF7A1C-B1D5-48C5-9380-966B2D5B82AA}";

        /// <summary>
        /// Only a package whose ProductCode property equals this string exactly is accepted by
        /// ReadMsidb. Savedata also writes this value back as ProductCode in the working copy, so
        /// both steps depend on the constructor having set it for the repository version.
        /// </summary>
        private string cPRODUCTCODE = @"{91A32CD1-96A5-41D0-BCE6-9CE25531A875}"; //デフォルトはR5

        /// <summary>
        /// パッケージクラス
        /// </summary>
		private MTPackage _clsPackage;
        /// <summary>
        /// プロパティ
        /// </summary>
		public MTPackage Package
		{
			// Package is passed to GetWizardPaht by every path builder, so it must hold the target
			// package before StartWizard runs.
			get
			{
				return this._clsPackage;
			}
			set
			{
				this._clsPackage = value;
			}
		}
		
		/// <summary>
		/// モジュールのクラス
		/// </summary>
		private MTModule _clsModule;

        /// <summary>
        /// プロパティ
        /// </summary>
		public MTModule Module
		{
			// Write-only; the path builders drop the last four characters of strFilename to get
			// the module folder name, for example "Pkg.zip" becomes "Pkg".
			set
			{
				this._clsModule = value;
			}
		}
		
		/// <summary>
		/// レポジトリパス格納用
		/// </summary>
		private string _strRepositoryPath;
        /// <summary>
        /// プロパティ
        /// </summary>
		public string RepositoryPath
		{
			// Prefix of every built path. Nothing is inserted between it and the GetWizardPaht
			// result, so any separator must already be on one of them.
			set
			{
				_strRepositoryPath = value;
			}
		}

        /// <summary>
        /// 言語設定
        /// </summary>
        private string _strLanguage = string.Empty;
        /// <summary>
        /// プロパティ
        /// </summary>
        public string Language
        {
            // Passed to every form's Initialize and used to load the glossary for the warning
            // shown when no package is found.
            set
            {
                _strLanguage = value;
            }   
        }
        
		/// <summary>
		/// リポジトリクラス
		/// </summary>
		private MTRepositoryManager _clsRepository;

        //ウィザードの次の画面表示用の変数
        private int _intX;
        /// <summary>
        /// Screen position reported by the form that raised the last navigation event; NextFromShow
        /// places the next form there.
        /// </summary>
        private int _intY;

        // MSIパスファイル格納用
        private string _strMsiFilename;

        // インストーラークラスのインスタンス作成
        private Database _db;
        /// <summary>
        /// _db is the original package opened read-only in ReadMsidb and serves as the base for
        /// GenerateTransform. _dbRefarence is the working copy opened in transact mode in Savedata,
        /// and the transform records how it differs from _db.
        /// </summary>
        private Database _dbRefarence;

        // アイドル状態がどうかを確認する変数
		private bool _blnIdle;
        /// <summary>
        /// True only after StartWizard has loaded a matching package and built the forms; false
        /// before that, after a failed load, and again after EndDispose.
        /// </summary>
        public bool IdleWizard
        {
            get
            {
                return _blnIdle;
            }
        }

        //ウィザードで表示する画面の格納用
        private Hashtable _hasFormCol = new Hashtable();

        /// <summary>
        /// One-based key into _hasFormCol for the form to show; navigation events change it by a
        /// relative step or jump it to _frmEndValue.
        /// </summary>
        private int _intFormDispNo = 1;

        //ウィザード間のデータ共有用Hashtable
        private Hashtable _hasDispdata = new Hashtable();

        //初回起動かどうかのフラグ
        bool blnFirstflg = true;

        //フォームの数
        private int _frmEndValue;

        //MSIのテーブル内容を格納
        private DataSet _dstMsi = new DataSet();

        //ワーク用MSI格納変数
        private string _strWorkMsiFilePath = "";

        //登録名取得用
        private string _strRegUsername = "";
        //会社名取得用
        private string _strRegCompany = "";

        //SQLのパラメータ値
        private string _strSqlValue;

        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        /// <param name="clsRepository">リポジトリクラス</param>
		public MTCustomControl(MTRepositoryManager clsRepository)
		{
            // The repository object is kept for the forms and for its version, which decides the
            // product code, whether the extra repository form exists and which Property values
            // Savedata writes.
            _clsRepository = clsRepository;
            // For an R6 repository, only packages carrying the R6 product code are accepted.
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                cPRODUCTCODE = cPRODUCTCODE_ODMS;
            }

            MTMSIPackage _objMsi = new MTMSIPackage();
            
        }

        /// <summary>
        /// クラス削除処理
        /// </summary>
        public void EndWizard()
        {
            // After EndDispose the form table is null, so this instance cannot run the wizard a
            // second time.
            this.EndDispose();
        }

		/// <summary>
		/// ウィザード起動処理
		/// </summary>
        public void StartWizard()
		{
            //レジストリからユーザー名と会社名を読み込み
            ReadRegistry();
            //MSIからのテーブルを全部読み込む
            if (!this.ReadMsidb())
            {
                // Reached when the module folder has no .msi or none of them carries the expected
                // ProductCode. A warning is shown in the configured language, no forms are built
                // and IdleWizard stays false.
                GlossaryLibrary.api objCnv = new OlyDataEscCodeCnv();
                objCnv.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, this._strLanguage);

                MessageBox.Show(objCnv.GetDataString(1196)
                              , objCnv.GetDataString(1254)
                              ,MessageBoxButtons.OK
                              ,MessageBoxIcon.Warning
                );
                return;
            }
            // Set only after a successful load, so IdleWizard reports false whenever the warning
            // path returned.
            _blnIdle = true;    //ウィザードが起動中
            // ウィザードの必要ウィンドウを呼ぶ
            this.MakeFromInstance();
            // The forms must exist first, because NextFromShow casts the Hashtable entry for
            // _intFormDispNo (initially 1, the start form) and shows it centered.
            this.NextFromShow();
		}

        /// <summary>
        /// Ordinal, case-sensitive comparison with the braces included, so a code that differs only
        /// in letter case or lacks the braces is rejected.
        /// </summary>
        private bool CheckProductCode(string strProductCode)
        {
            if(strProductCode == cPRODUCTCODE)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// レジストリからユーザー名と会社名を読み込む
        /// </summary>
        private void ReadRegistry()
        {
            // Opens the 64-bit registry view of HKLM explicitly, so a 32-bit process reads the
            // native CurrentVersion key instead of a redirected one.
            RegistryKey rkeyWindowInfo = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,RegistryView.Registry64);
            rkeyWindowInfo = rkeyWindowInfo.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            // When the key is missing, both fields keep their empty-string defaults and the forms
            // receive "" for owner and organization.
            if(rkeyWindowInfo == null) {
                return;
            }
            // These values are read before MakeFromInstance and handed to MTWizard3 when it is
            // created, so they must be loaded first.
            object objValue = rkeyWindowInfo.GetValue("RegisteredOrganization");
            this._strRegCompany = objValue.ToString();
            this._strRegUsername = rkeyWindowInfo.GetValue("RegisteredOwner").ToString();
        }

		/// <summary>
		/// MSIをDBとして開いて、データを格納する
		/// </summary>
        private bool ReadMsidb()
		{
            //砂時計を表示する
            Cursor.Current = Cursors.WaitCursor;
            
            //リポジトリ内のMSIのデータを全部読み込む
            Installer objInstaller = new Installer();
            // Becomes true only once a package passes the ProductCode check and all four tables
            // are loaded.
            bool blnresult = false;

            //ファイルを検索
            string strFilePath;
            FileInfo[] arrFileinfo;
            // Returns the module folder path with a trailing backslash and the *.msi files
            // directly inside it; subfolders are not searched.
            SearchMsifiles(out strFilePath, out arrFileinfo);
            // ファイルが見つからない時の処理
            if (arrFileinfo == null || arrFileinfo.Length == 0 ){
                Cursor.Current = Cursors.Default;
                return blnresult;
            }
            // Files are tried in the order GetFiles returns them. The loop stops at the first
            // package with a matching ProductCode, and any later files are ignored.
            for (int intLoop = 0; intLoop < arrFileinfo.Length; intLoop++) {
                //ファイル名を取得。途中で使うので保管しておく
                string strFulepath = strFilePath  + arrFileinfo[intLoop].Name;
                
                // The name is joined to the folder path returned by SearchMsifiles, which already
                // ends in a backslash.
                if (System.IO.File.Exists(strFulepath)) {
                    
                    //DBとして開く
                	_db = objInstaller.OpenDatabase(strFulepath, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
                   
                    // データベースを検索し、 あった項目をクエリ実行する
                    View vwQuery = null;
                    // The only properties loaded are the ones in this query. Savedata decides
                    // between INSERT and UPDATE by looking a name up in these rows, so a name left
                    // out here would always be treated as absent.
                    Record recExecute = null;
                    DataTable dtbWork = null;

                    //MSIのプロパティを読み込む
                    string strQuery1 = "SELECT * FROM Property " +
                           "Where Property = 'USER' or Property = 'COMPANYNAME' " +
                           "or Property = 'CITRIXSVD' or Property = 'TERMINALSVD' " +
                           "or Property = 'DEST' " +
                           "or Property = 'SETTING' " +
                           "or Property = 'LM' or Property = 'PORT' " +
                           "or Property = 'DCT' " +
                           "or Property = 'DM' " +
                           "or Property = 'TM' " +
                           "or Property = 'REPOSITORY' or Property = 'RS_ADDRESS' or Property = 'RS_PORT' " +
                           "or Property = 'ProductCode' " +
                           "or Property = 'R5DEFAULTINSTALLPATH' or Property = 'DEFAULTINSTALLPATH' " +
                           "or Property = 'MODULE' " +
                           "or Property = 'SYSTEM'";

					// The query has no ? markers, so Execute is given a null record.
					vwQuery = _db.OpenView(strQuery1);
					recExecute = null;
					vwQuery.Execute(recExecute);
                    //propertyテーブルの場合
                    if (!_dstMsi.Tables.Contains("Property")) {
                        dtbWork = new DataTable("Property");
                        dtbWork.Columns.Add(new DataColumn("Property", typeof(string)));
                        dtbWork.Columns.Add(new DataColumn("Value", typeof(string)));
                    }
                    else{
                        _dstMsi.Tables["Property"].Clear();
                    }
                    // Fetch returns null once the last row has been read, which ends the loop.
                    while (true) {
                        recExecute = vwQuery.Fetch();
                        if (recExecute == null) {
                            break;
                        }
                        DataRow rowWork = dtbWork.NewRow();
                        // Record fields are one-based; field 1 is the Property column and field 2
                        // is Value.
                        rowWork["Property"] = recExecute.get_StringData(1);
                        rowWork["Value"] = recExecute.get_StringData(2);
                        dtbWork.Rows.Add(rowWork);
                    }
					//クローズとNULL
					vwQuery.Close();
					vwQuery = null;
					recExecute = null;

                    // プロダクトコードのチェック
                    DataRow[] drowprop = dtbWork.Select("Property = 'ProductCode'");
                    // A package without ProductCode, or with a different one, is dropped and the
                    // next file is tried; its rows never reach _dstMsi.
                    if (drowprop.Length == 0 || !CheckProductCode(drowprop[0]["Value"].ToString())) {
                        dtbWork = null;
                        continue;
                    }

                    //パスファイルの保管
                    _strMsiFilename = arrFileinfo[intLoop].Name.Substring(0, arrFileinfo[intLoop].Name.Length - 4);  

                    if (dtbWork != null)
                    {
                        // The Property table is added only for the accepted package, so every
                        // later Select on _dstMsi.Tables["Property"] sees that package's rows.
                        _dstMsi.Tables.Add(dtbWork);
                    }

                    dtbWork = null;
                    // Success is recorded before the remaining tables load; an exception while
                    // reading them propagates out of ReadMsidb.
                    blnresult = true;

					// クエリ　Featureの内容の読み込み
					vwQuery = _db.OpenView("SELECT * FROM Feature Where Feature <> 'CitrixServerVirtualDriver' " +
					                       "and Feature <> 'TerminalServiceVD' ORDER BY Level,Display");
					
					recExecute = null;
					vwQuery.Execute(recExecute);
					// All columns are typed as string, so numeric MSI columns such as Level and
					// Attributes arrive as text and must be parsed by their readers.
					dtbWork = new DataTable("Feature");
					dtbWork.Columns.Add(new DataColumn("Feature", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Feature_Parent", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Title", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Description", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Display", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Level", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Directory_", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Attributes", typeof(string)));
					while (true) {
						recExecute = vwQuery.Fetch();
						if (recExecute == null) {
							break;
						}
						DataRow rowWork = dtbWork.NewRow();
						// Fields 1 to 8 follow the column order of the standard MSI Feature table.
						rowWork["Feature"] = recExecute.get_StringData(1);
						rowWork["Feature_Parent"] = recExecute.get_StringData(2);
						rowWork["Title"] = recExecute.get_StringData(3);
						rowWork["Description"] = recExecute.get_StringData(4);
						rowWork["Display"] = recExecute.get_StringData(5);
						rowWork["Level"] = recExecute.get_StringData(6);
						rowWork["Directory_"] = recExecute.get_StringData(7);
						rowWork["Attributes"] = recExecute.get_StringData(8);
						dtbWork.Rows.Add(rowWork);
					}
					vwQuery.Close();
					vwQuery = null;
					recExecute = null;
					// DataSet.Tables.Add throws DuplicateNameException for a name that already
					// exists, so these tables can be loaded only once per _dstMsi.
					_dstMsi.Tables.Add(dtbWork);
					dtbWork = null;

					// クエリ  FeatureComponentの内容の読み込み
					vwQuery = _db.OpenView("SELECT * FROM FeatureComponents");
					recExecute = null;
					vwQuery.Execute(recExecute);
					dtbWork = new DataTable("FeatureComponents");
					dtbWork.Columns.Add(new DataColumn("Feature_", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("Component_", typeof(string)));
					while (true) {
						recExecute = vwQuery.Fetch();
						if (recExecute == null) {
							break;
						}
						DataRow rowWork = dtbWork.NewRow();
						rowWork["Feature_"] = recExecute.get_StringData(1);
						rowWork["Component_"] = recExecute.get_StringData(2);
						dtbWork.Rows.Add(rowWork);
					}
					vwQuery.Close();
					vwQuery = null;
					recExecute = null;
					_dstMsi.Tables.Add(dtbWork);
					dtbWork = null;

					// クエリ　Fileの内容の読み込み
					vwQuery = _db.OpenView("SELECT * FROM File");
					recExecute = null;
					vwQuery.Execute(recExecute);
					// Only Component_ (field 2) and FileSize (field 4) of the standard File table
					// are kept; size totals per component can be formed from these rows.
					dtbWork = new DataTable("File");
					dtbWork.Columns.Add(new DataColumn("Component_", typeof(string)));
					dtbWork.Columns.Add(new DataColumn("FileSize", typeof(string)));
					while (true) {
						recExecute = vwQuery.Fetch();
						if (recExecute == null) {
							break;
						}
						DataRow rowWork = dtbWork.NewRow();
						rowWork["Component_"] = recExecute.get_StringData(2);
						rowWork["FileSize"] = recExecute.get_StringData(4);
						dtbWork.Rows.Add(rowWork);
					}
					vwQuery.Close();
					vwQuery = null;
					recExecute = null;
					_dstMsi.Tables.Add(dtbWork);
					dtbWork = null;
                    // Stops scanning once a package has been accepted and loaded.
                    break;
                }
            }
            
            // 砂時計を元に戻す
            Cursor.Current = Cursors.Default;
            
            // Returns true only if some package passed the ProductCode check; otherwise false.
            return blnresult;
		}

		/// <summary>
		/// フォーム表示処理
		/// </summary>
		private void NextFromShow()
		{
			// An index below 1 or past the last form shows nothing, but the index keeps its value.
			if (_intFormDispNo <= 0 ) {
				return;
			}
			if (_intFormDispNo > _frmEndValue ) {
				return;
			}
			
			// Keys are boxed ints, and Hashtable compares them with Equals, so the int index finds
			// the entry stored by MakeFromInstance.
			Form frm = (Form) _hasFormCol[this._intFormDispNo];
			// Every form after the first opens where the previous form stood when it raised its
			// event.
			if (!blnFirstflg) {
                //前回表示画面の座標を格納
				frm.Location = new System.Drawing.Point(_intX, _intY);
			} else {
				// Only the first form shown in a wizard run is centered on the screen.
				frm.StartPosition = FormStartPosition.CenterScreen;
			}
			
            //表示
			frm.Show();
			
			// After the first Show, StartPosition becomes Manual, so a later redisplay of that
			// form uses the Location assigned above instead of re-centering.
			if (blnFirstflg) {
				// 初回以降の起動位置制御
				blnFirstflg = false;
				frm.StartPosition = FormStartPosition.Manual;
			}
		}

		/// <summary>
		/// ウィザードの削除処理
		/// </summary>
		private void EndDispose()
		{
			// Clearing the flag first makes IdleWizard report false while the forms are being
			// disposed.
			_blnIdle = false;	//ウィザードが非起動中
			// ウィザードの必要ウィンドウを破棄
			for (int intWork = 1; intWork <= _frmEndValue; intWork++) {
				// Every form from key 1 to _frmEndValue is disposed, including the one whose event
				// led here.
				Form frm = (Form) _hasFormCol[intWork];
				frm.Dispose();
			}
			
			//変数初期化
			this._hasFormCol = null;
			// The flag and coordinates are reset so that a new run would center its first form
			// again.
			this.blnFirstflg = true;
			this._intX = 0;
			this._intY = 0;
            // Releases the read-only original database; the working copy is released in Savedata.
            if (System.Runtime.InteropServices.Marshal.IsComObject(this._db)) System.Runtime.InteropServices.Marshal.ReleaseComObject(this._db);

		}

        /// <summary>
        /// ウィザードのウィンドウを作る
        /// </summary>
		private void MakeFromInstance() {
			// ウィザードの開始用ウィンドウ生成処理
			MTWizardStart frm1 = new MTWizardStart();
			// Every form shares the same two handlers: frm_btnNextForm for relative navigation and
			// frm_frmEnd for finishing or cancelling.
			frm1.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			// ウィザード終了処理へのイベント用ハンドラ登録
			frm1.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// リポジトリクラスを渡す
			frm1.clsRepository = this._clsRepository;
            // Initialize receives the language after the repository object is set, so each form
            // can use both.
            frm1.Initialize(_strLanguage);

			// HashTableに格納
			this._hasFormCol.Add(1, frm1);

			// ウィザードウィンドウ(1)生成処理
			MTWizard1 frm2 = new MTWizard1();
			frm2.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm2.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// This form asks for the module folder through GetMsiFolderPath, and its
			// frmDispSetting event reports mode 0 or 1 to frm2_frmDispSetting.
			frm2.GetFilePath += new GetFilePathEventHandler(this.GetMsiFolderPath);
			frm2.frmDispSetting += new frmDispSettingEventHandler(this.frm2_frmDispSetting);
			// The same Hashtable instance is given to this form and to MTWizard2, so values one
			// form stores are visible to the other and to ReadMstFele.
			frm2.FrmData = this._hasDispdata;
            frm2.clsRepository = this._clsRepository;
            frm2.Initialize(_strLanguage);
			this._hasFormCol.Add(2, frm2);

			// ウィザードウィンドウ(2)生成処理
			MTWizard2 frm3 = new MTWizard2();
			frm3.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm3.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// The default transform path is "<module folder>\<msi name>.mst" from GetMstFilePath,
			// and Savedata writes the transform to MstFilePath on this form.
			frm3.GetFilePath += new GetFilePathEventHandler(this.GetMstFilePath);
			frm3.FrmData = this._hasDispdata;
			frm3.clsRepository = this._clsRepository;
            frm3.Initialize(_strLanguage);
			this._hasFormCol.Add(3, frm3);

			// ウィザードウィンドウ(3)の生成処理
			MTWizard3 frm4 = new MTWizard3();
			frm4.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm4.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// These forms hold the same DataSet reference, so the PropertyMST table that
			// ReadMstFele adds later is visible to them without a new assignment.
			frm4.MsiTables = this._dstMsi;
			// Registry values are copied here, so ReadRegistry must run before this method.
			frm4.RegUserName = this._strRegUsername;
			frm4.RegOrganization = this._strRegCompany;
			frm4.clsRepository = this._clsRepository;
            frm4.Initialize(_strLanguage);
			this._hasFormCol.Add(4, frm4);

			// ウィザードウィンドウ(4)の生成
			MTWizard4 frm5 = new MTWizard4();
			frm5.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm5.frmEnd += new frmEndEventHandler(frm_frmEnd);
			frm5.MsiTables = this._dstMsi;
			frm5.clsRepository = this._clsRepository;
            frm5.Initialize(_strLanguage);
			this._hasFormCol.Add(5, frm5);

			// ウィザードウィンドウ(5)の生成
			MTWizard5 frm6 = new MTWizard5();
			frm6.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm6.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// Supplies the default install path from the package's Property rows.
			frm6.GetFilePath += new GetFilePathEventHandler(this.GetInstallPath);
			frm6.MsiTables = this._dstMsi;
			frm6.clsRepository = this._clsRepository;
            frm6.Initialize(_strLanguage);
			this._hasFormCol.Add(6, frm6);

			// ウィザードウィンドウ(6)の生成
			MTWizard6 frm7 = new MTWizard6();
			frm7.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm7.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// Supplies the RepositoryPath set on this class.
			frm7.GetFilePath += new GetFilePathEventHandler(this.GetRepopositoryPath);
			frm7.MsiTables = this._dstMsi;
			frm7.clsRepository = this._clsRepository;
            frm7.Initialize(_strLanguage);
			this._hasFormCol.Add(7, frm7);

            // Next free key. An R6 repository adds its form at 8, so MTWizard7 and the end form
            // shift up by one.
            int intWork = 8;

            // R6対応リポジトリファイル or リポジトリサービス画面
            // ウィザードウィンドウ(R6対応リポジトリ)の生成
            if (_clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {

                // Exists only for R6 repositories. Savedata and frmDispSet cast key 8 to this type
                // only in R6 cases.
                MTWizardRepository frm = new MTWizardRepository();
                frm.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
                frm.frmEnd += new frmEndEventHandler(frm_frmEnd);
                frm.GetFilePath += new GetFilePathEventHandler(this.GetRepopositoryPath);
                frm.MsiTables = this._dstMsi;
                frm.clsRepository = this._clsRepository;
                frm.Initialize(_strLanguage);
                this._hasFormCol.Add(intWork, frm);
                intWork++;
            }

			// ウィザードウィンドウ(7)の生成
			MTWizard7 frm8 = new MTWizard7();
			frm8.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm8.frmEnd += new frmEndEventHandler(frm_frmEnd);
			// MTWizard7 asks through this event, and the answer comes from MTWizard6 at key 7.
			frm8.ProfileLocal += new ProfileManagementEventHandler(this.IsProfileLocalManagement);
			frm8.clsRepository = this._clsRepository;
            frm8.Initialize(_strLanguage);
			this._hasFormCol.Add(intWork, frm8);
			intWork++;

			// ウィザード終了
			MTWizardEnd frm9 = new MTWizardEnd();
			frm9.btnNextForm += new btnNextFormEventHandler(frm_btnNextForm);
			frm9.frmEnd += new frmEndEventHandler(frm_frmEnd);
			frm9.clsRepository = this._clsRepository;
            frm9.Initialize(_strLanguage);
			this._hasFormCol.Add(intWork, frm9);

			// ウィザードフォーム数保持
			this._frmEndValue = intWork;
            
		}

        /// <summary>
        /// ウィザードウィンドウ（2）のデータセットイベント
        /// </summary>
        /// <param name="intMode">処理モード 0：インストール 1：バイパス</param>
        /// <returns>処理判定</returns>
		private bool frm2_frmDispSetting(int intMode)
		{
			
			// バイパスの時はMSTの不要データの読み込みを行う
			if (intMode == 1) {
				// In bypass mode, mode 1, the transform's properties are loaded into PropertyMST
				// first. If that fails, false is returned and the forms are not refreshed.
				if (!ReadMstFele()) {
					return false;
				}
			}
			// Both modes then push the data into the forms, in the same order.
			frmDispSet(intMode);
            
			return true;
		}

        /// <summary>
        /// バイパス時のMST内のデータを格納
        /// </summary>
		private bool ReadMstFele()
		{
			
            //砂時計を表示する
            Cursor.Current = Cursors.WaitCursor;
                
			// インストーラークラスのインスタンス作成
			 Installer objInstaller = new Installer();
				
			// プロパティのデータが入っているdt取得
			string strMsiPath = GetMsiFilePath();

            // ワーク用ファイルで作りたいので、毎回ワーク用ファイルに作っていくことにする
            this._strWorkMsiFilePath = strMsiPath;
            // Inserts "Work" before the four-character extension until the name is unused:
            // "Setup.msi" becomes "SetupWork.msi", and if that exists, "SetupWorkWork.msi".
            do 
            {
                this._strWorkMsiFilePath = this._strWorkMsiFilePath.Insert(this._strWorkMsiFilePath.Length - 4, "Work");
            } while (File.Exists(this._strWorkMsiFilePath));

            // The transform is applied to a copy, so the package in the repository is never
            // modified; the copy is deleted in the finally block.
            File.Copy(strMsiPath, this._strWorkMsiFilePath);

			// MST格納
			 Database db = objInstaller.OpenDatabase(this._strWorkMsiFilePath, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);

			// The transform path must be in _hasDispdata under cWIZARD1B before this runs; this
			// read is outside the try block.
			string strMst = _hasDispdata[cWIZARD1B].ToString();
			// Viewを開いて各テーブルのデータを読み込む
			View vw = null;
			Record rec = null;
			DataTable dtbWork = null;

			// トランスフォームの参照
			try 
			{
				// No transform error conditions are suppressed, so a transform that does not fit
				// the copy throws and the catch returns false.
				db.ApplyTransform(strMst, MsiTransformError.msiTransformErrorNone);

				// バイパスで使うデータの読み込み
				string sqlTrans = "SELECT * FROM Property " +
						   "Where Property = 'USER' or Property = 'COMPANYNAME' " +
                           "or Property = 'CITRIXSVD' or Property = 'TERMINALSVD' " +
						   "or Property = 'DEST' " +
						   "or Property = 'SETTING' " +
						   "or Property = 'LM' or Property = 'PORT' " +
						   "or Property = 'DCT' " +
						   "or Property = 'DM' " +
						   "or Property = 'TM' " +
						   "or Property = 'REPOSITORY' or Property = 'RS_ADDRESS' or Property = 'RS_PORT' " +
						   "or Property = 'SYSTEM'";

				vw = db.OpenView(sqlTrans);
				rec = null;
				vw.Execute(rec);
                // なければ作成
                if (!this._dstMsi.Tables.Contains("PropertyMST")) {
                    dtbWork = new DataTable("PropertyMST");
                    dtbWork.Columns.Add(new DataColumn("Property", typeof(string)));
                    dtbWork.Columns.Add(new DataColumn("Value", typeof(string)));
					this._dstMsi.Tables.Add(dtbWork);
                }
                else {
                    this._dstMsi.Tables["PropertyMST"].Clear();
					dtbWork = this._dstMsi.Tables["PropertyMST"];
                }
				while (true) {
					rec = vw.Fetch();
					if (rec == null) {
						break;
					}
					DataRow rowWork = dtbWork.NewRow();
					rowWork["Property"] = rec.get_StringData(1);
					rowWork["Value"] = rec.get_StringData(2);
					dtbWork.Rows.Add(rowWork);
				}

			} 
			catch (Exception)
			{
                // Any failure while applying or reading returns false; the finally block still
                // releases COM objects, deletes the work copy and restores the cursor.
                return false;   
			}
            finally
            {
                // The view exists only if OpenView succeeded, so it is released only when set.
                if (vw != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(vw)) System.Runtime.InteropServices.Marshal.ReleaseComObject(vw);
                }
                vw = null;
                rec = null;
                dtbWork = null;

                // The database is released before File.Delete so the work copy is no longer held
                // open when it is removed.
                if (System.Runtime.InteropServices.Marshal.IsComObject(db)) System.Runtime.InteropServices.Marshal.ReleaseComObject(db);
                if (System.Runtime.InteropServices.Marshal.IsComObject(objInstaller)) System.Runtime.InteropServices.Marshal.ReleaseComObject(objInstaller);

                // Deletes the temporary copy on both success and failure; the package in the
                // repository is untouched.
                File.Delete(this._strWorkMsiFilePath);
                // 砂時計を元に戻す
                Cursor.Current = Cursors.Default;
            }
            // Reached only when the transform applied and its properties were read.
            return true;
		}

        /// <summary>
        /// 読み込んだMSTの内容をフォームに反映
        /// </summary>
        private void frmDispSet(int intMode)
		{
			// Form2 → Form3
			MTWizard2 frm3 = (MTWizard2) _hasFormCol[3];
			// The forms are refreshed in key order 3 to 7. MTWizard2's DispDataSet takes no mode,
			// while the later forms get 0 for install or 1 for bypass.
			frm3.DispDataSet();
			// Form3 → Form4
			MTWizard3 frm4 = (MTWizard3) _hasFormCol[4];
			frm4.DispDataSet(intMode);
			// Form4 → Form5
			MTWizard4 frm5 = (MTWizard4) _hasFormCol[5];
			frm5.DispDataSet(intMode);
			// Form5 → Form6
			MTWizard5 frm6 = (MTWizard5) _hasFormCol[6];
			frm6.DispDataSet(intMode);
			// Form6 → Form7
			MTWizard6 frm7 = (MTWizard6) _hasFormCol[7];
			frm7.DispDataSet(intMode);

            // R6対応リポジトリ
            if (_clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                // Key 8 holds the repository form only for R6; in R5 it is MTWizard7, so this cast
                // is guarded by the version check.
                MTWizardRepository frm = (MTWizardRepository)_hasFormCol[8];
                frm.DispDataSet(intMode);
            }
        }

        /// <summary>
        /// ウィザードの終了イベント
        /// </summary>
		private void frm_frmEnd(bool blnSaveflg)
		{
            //ウィザードの終了ボタンで終了するか確認する
            if (blnSaveflg) {
			    //MSTの保管を行う
                if (!this.Savedata()) {
					// ウィザードの終了ダイアログへ移行
					this._intFormDispNo = this._frmEndValue;
					// When the save fails, the end form is shown with result code 2, while normal
					// completion through frm_btnNextForm passes 1.
					MTWizardEnd frm9 = (MTWizardEnd) _hasFormCol[_intFormDispNo];
					frm9.WizardResult(2);
					NextFromShow();
				}
            }
            else {
				// A false flag closes the wizard by disposing every form. A successful save does
				// nothing further here.
				EndDispose();
            }
		}

        /// <summary>
        /// インストールウィザードのMST保存処理
        /// </summary>
		private bool Savedata()
		{

            // Set to false only by the catch blocks. Other failure paths return false directly.
            bool Result = true;
            try
            {
                //砂時計を表示する
                Cursor.Current = Cursors.WaitCursor;

                // インストーラークラスのインスタンス作成
                Installer objInstaller = new Installer();

                // MST用の下地のmsiパス取得
                string strMsiPath = GetMsiFilePath();
                //ワーク用のファイルを作ってそのファイルに保管
                _strWorkMsiFilePath = strMsiPath;
                do 
                {
                    // Inserts "コピー" before the extension until the name is free, so "Setup.msi"
                    // becomes "Setupコピー.msi"; the copy is deleted after the transform is written.
                    _strWorkMsiFilePath = _strWorkMsiFilePath.Insert(_strWorkMsiFilePath.Length - 4, "コピー");
                } while (File.Exists(_strWorkMsiFilePath));
                File.Copy(strMsiPath.ToString(), _strWorkMsiFilePath);

				// Transact mode keeps the edits below pending until Commit, and GenerateTransform
				// needs them committed.
				_dbRefarence = objInstaller.OpenDatabase(_strWorkMsiFilePath, MsiOpenDatabaseMode.msiOpenDatabaseModeTransact);


                // データベースを検索し、 あった項目をクエリ実行する
                DataRow[] drowQuery = null;
                View vwSave = null;

                // フォーム2からの情報
                MTWizard2 frm3 = (MTWizard2) this._hasFormCol[3];
                // フォーム3からの情報
                MTWizard3 frm4 = (MTWizard3) this._hasFormCol[4];

                // ユーザー名のチェック
                if (frm4.UserName != "") {
                    // Each form value follows one rule: a non-empty value is inserted when the
                    // property was not among the Property rows read by ReadMsidb, updated when it
                    // was and differs, and otherwise left alone. An empty value never writes
                    // anything.
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'USER'");
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("USER", frm4.UserName));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (Convert.ToString(drowQuery[0]["Value"]) != frm4.UserName) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("USER", frm4.UserName));
                            ExecuteSql(vwSave);
                        }
                    }
                }
                // 会社名のチェック
                if (frm4.Organization != "") {
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'COMPANYNAME'");
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("COMPANYNAME", frm4.Organization));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (Convert.ToString(drowQuery[0]["Value"]) != frm4.Organization) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("COMPANYNAME", frm4.Organization));
                            ExecuteSql(vwSave);
                        }
                    }
                }

                // LMアドレスのチェック
                if (frm4.LMAdress != "") {
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'LM'");
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("LM", frm4.LMAdress));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (Convert.ToString(drowQuery[0]["Value"]) != frm4.LMAdress) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("LM", frm4.LMAdress));
                            ExecuteSql(vwSave);
                        }
                    }
                }

                // ポート番号
                if (frm4.Port != "") {
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'PORT'");
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("PORT", frm4.Port));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (Convert.ToString(drowQuery[0]["Value"]) != frm4.Port) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("PORT", frm4.Port));
                            ExecuteSql(vwSave);
                        }
                    }
                }

                // フォーム4からの情報
                MTWizard4 frm5 = (MTWizard4) this._hasFormCol[5];

                // モジュールのチェック
                Hashtable hasArray = new Hashtable();
                ArrayList arrCheckList = new ArrayList();
                // The keys are copied into a list so the loop can index them; their order follows
                // the Hashtable and is unspecified.
                arrCheckList.AddRange(frm5.NodeCol.Keys);

                for (int intloop = 0; intloop < arrCheckList.Count; intloop++) {
                    TreeNode cNode = (TreeNode) frm5.NodeCol[arrCheckList[intloop]];
                    string sProperty = "";
                    string sValue = "";
                    // Only three node names map to properties. Any other node hits continue, which
                    // moves to the next loop iteration without writing.
                    switch (cNode.Name) {
                        case "DictationModule":
                            sProperty = "DM";
                            break;
                        case "TranscriptionModule":
                            sProperty = "TM";
                            break;
                        case "DirectrecConfigurationTool":
                            sProperty = "DCT";
                            break;
                        default:
                            continue;
                    }

                    //もしチェック無しだったらインストールしないことにする
                     if (cNode.ImageIndex == 0) {
                        hasArray.Add(sProperty, sProperty);
                        sValue = "INST";
                    }
                    else {
                        sValue = "---";
                    }

                    drowQuery = this._dstMsi.Tables["Property"].Select(string.Format("Property = '{0}'", sProperty));
					// Three outcomes: absent and installed gives INSERT; present and installed
					// gives UPDATE, even when the value is unchanged; present and not installed
					// gives DELETE. An absent property on a module not installed is left alone.
					if (drowQuery.Length == 0 && sValue == "INST") {
						vwSave = this._dbRefarence.OpenView(this.CreateInsetSql(sProperty, sValue));
						ExecuteSql(vwSave);
                    }
					else if (drowQuery.Length > 0 && sValue == "INST") {
						vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql(sProperty, sValue));
						ExecuteSql(vwSave);
                    }
					else if (drowQuery.Length != 0) {
						vwSave = this._dbRefarence.OpenView(this.CreateDeleteSql(sProperty));
						ExecuteSql(vwSave);
                    }
                }

                // MODULEのチェック
                string strValue = "";
                // Maps the installed set to MODULE: DM+TM+DCT gives ALL, DM gives DM, DM+DCT gives
                // DMDCT, TM gives TM, and DM+TM gives DMTM on R5 or ALL otherwise. Any other set,
                // such as none, DCT alone or TM+DCT, leaves strValue empty.
                if (hasArray.ContainsKey("DM") && hasArray.ContainsKey("TM") && hasArray.ContainsKey("DCT")) {
                    strValue = "ALL";
                }
                else if (hasArray.ContainsKey("DM") && !hasArray.ContainsKey("TM") && !hasArray.ContainsKey("DCT")) {
                    strValue = "DM";
                }

                else if (hasArray.ContainsKey("DM") && !hasArray.ContainsKey("TM") && hasArray.ContainsKey("DCT")) {
                    strValue = "DMDCT";
                }

                else if (!hasArray.ContainsKey("DM") && hasArray.ContainsKey("TM") && !hasArray.ContainsKey("DCT")) {
                    strValue = "TM";
                }

                else if (hasArray.ContainsKey("DM") && hasArray.ContainsKey("TM") && !hasArray.ContainsKey("DCT")) {
                    if (this._clsRepository.emRepositoryVer == RepositoryVer.VER_R5) {
                        strValue = "DMTM";
                    }
                    else {
						strValue = "ALL";
                    }
                }
                // An empty strValue deletes an existing MODULE row and adds none, so the saved
                // package then has no MODULE property.
                drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'MODULE'");
                if (drowQuery.Length == 0 && strValue != "") {
                    vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("MODULE", strValue));
                    ExecuteSql(vwSave);
                }
                else if (drowQuery.Length > 0 && strValue != "") {
                    vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("MODULE", strValue));
                    ExecuteSql(vwSave);
                }
                else if (drowQuery.Length != 0) {
                    vwSave = this._dbRefarence.OpenView(this.CreateDeleteSql("MODULE"));
                    ExecuteSql(vwSave);
                }

                // フォーム5からの情報
                MTWizard5 frm6 = (MTWizard5) this._hasFormCol[6];

                // インストールパスのチェック
                if (frm6.Path != "") {
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'DEST'");
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("DEST", frm6.Path));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (Convert.ToString(drowQuery[0]["Value"]) != frm6.Path) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("DEST", frm6.Path));
                            ExecuteSql(vwSave);
                        }
                    }
                }

                // フォーム6からの情報
                MTWizard6 frm7 = (MTWizard6) this._hasFormCol[7];

                // スタンドアロン・ワークグループのチェック
                drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'SYSTEM'");
                // Unlike the optional fields, SYSTEM is always written, as an insert when absent
                // or an update when it differs.
                string strSystemValue = "";
                string strSettingValue = "";

                // LocalNet true gives STANDALONE and false gives WORKGROUP; the same flag then
                // picks the SETTING branch below.
                if (frm7.LocalNet) {
                    strSystemValue = "STANDALONE";
                }
                else {
                    strSystemValue = "WORKGROUP";
                }
                if (drowQuery.Length == 0) {
                    vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("SYSTEM", strSystemValue));
                    ExecuteSql(vwSave);
                }
                else {
                    if (strSystemValue != Convert.ToString(drowQuery[0]["Value"])) {
                        vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("SYSTEM", strSystemValue));
                        ExecuteSql(vwSave);
                    }
                }

                // 共通設定のチェック
                if (frm7.LocalNet) {
                    // SETTING has three sources: with LocalNet, Setting gives INDIVIDUAL or
                    // ALLUSER; on R5 it is REPOSITORY plus a REPOSITORY path; otherwise the
                    // repository form picks REPOSITORY or REPOSITORYSERVICE.
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'SETTING'");
                    if (frm7.Setting) {
                        strSettingValue = "INDIVIDUAL";
                    }
                    else {
                        strSettingValue = "ALLUSER";
                    }
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("SETTING", strSettingValue));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (strSettingValue != Convert.ToString(drowQuery[0]["Value"])) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("SETTING", strSettingValue));
                            ExecuteSql(vwSave);
                        }
                    }
                }

                // R5:リポジトリのチェック、R6:ファイルモードの場合
                else if (this._clsRepository.emRepositoryVer == RepositoryVer.VER_R5) {
                    // R5 without LocalNet always uses REPOSITORY, and the path comes from
                    // MTWizard6's RepositoryPath.
                    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'SETTING'");
                    string strSetting = "REPOSITORY";
                    if (drowQuery.Length == 0) {
                        vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("SETTING", strSetting));
                        ExecuteSql(vwSave);
                    }
                    else {
                        if (strSetting != Convert.ToString(drowQuery[0]["Value"])) {
                            vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("SETTING", strSetting));
                            ExecuteSql(vwSave);
                        }
                    }
                    // リポジトリパスのチェック
                    if (frm7.RepositoryPath != "") {
                        drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'REPOSITORY'");
                        if (drowQuery.Length == 0) {
                            vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("REPOSITORY", frm7.RepositoryPath));
                            ExecuteSql(vwSave);
                        }
                        else {
                            if (Convert.ToString(drowQuery[0]["Value"]) != frm7.RepositoryPath) {
                                vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("REPOSITORY", frm7.RepositoryPath));
                                ExecuteSql(vwSave);
                            }
                        }
                    }
                }
                // R6時のリポジトリファイルのパス or REP サービスの検索IPアドレス設定
                else {
					// V7.14 変更
					MTWizardRepository frm = (MTWizardRepository) this._hasFormCol[8];
                    // Folder mode stores the repository form's RepositoryPath as REPOSITORY.
                    // Service mode stores the same field as RS_ADDRESS, together with RS_PORT from
                    // PortNumber.
                    if (frm.IsUseFolder) {
                        drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'SETTING'");
                        const string strSetting = "REPOSITORY";
                        if (drowQuery.Length == 0) {
                            vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("SETTING", strSetting));
                            ExecuteSql(vwSave);
                        }
                        else
						{
                            if (strSetting != Convert.ToString(drowQuery[0]["Value"]))
                            {
								vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("SETTING", strSetting));
								ExecuteSql(vwSave);
                            }
                        }
						// リポジトリフォルダーパス
						if(!string.IsNullOrEmpty(frm.RepositoryPath))
						{
						    drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'REPOSITORY'");
                            if (drowQuery.Length == 0) {
								vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("REPOSITORY", frm.RepositoryPath));
                                ExecuteSql(vwSave);
                            }
                            else {
                                if (Convert.ToString(drowQuery[0]["Value"]) != frm.RepositoryPath) {
									vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("REPOSITORY", frm.RepositoryPath));
                                    ExecuteSql(vwSave);
                                }
							}
                        }
                    }
                    else {
                        drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'SETTING'");
                        const string strSetting = "REPOSITORYSERVICE";
                        if (drowQuery.Length == 0) {
                            vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("SETTING", strSetting));
                            ExecuteSql(vwSave);
                        }
                        else {
                            if (strSetting != Convert.ToString(drowQuery[0]["Value"])) {
                                vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("SETTING", strSetting));
                                ExecuteSql(vwSave);
                            }
                        }

                        // リポジトリIPアドレス
						if(!string.IsNullOrEmpty(frm.RepositoryPath)) {
                            // In service mode, the repository form's RepositoryPath text is saved
                            // as the service address, not as a folder.
                            drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'RS_ADDRESS'");
                            if (drowQuery.Length == 0) {
                                vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("RS_ADDRESS", frm.RepositoryPath));
                                ExecuteSql(vwSave);
                            }
                            else {
                                if (Convert.ToString(drowQuery[0]["Value"]) != frm.RepositoryPath) {
                                    vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("RS_ADDRESS", frm.RepositoryPath));
                                    ExecuteSql(vwSave);
                                }
                            }
                        }

                        // リポジトリポート番号
						if(!string.IsNullOrEmpty(frm.PortNumber)) {
                            drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'RS_PORT'");
                            if (drowQuery.Length == 0) {
                                vwSave = this._dbRefarence.OpenView(this.CreateInsetSql("RS_PORT", frm.PortNumber));
                                ExecuteSql(vwSave);
                            }
                            else {
                                if (Convert.ToString(drowQuery[0]["Value"]) != frm.PortNumber) {
                                    vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("RS_PORT", frm.PortNumber));
                                    ExecuteSql(vwSave);
                                }
                            }
                        }
                    }
                    //▲V7.14 
                }

                // プロダクトコードの更新
                vwSave = this._dbRefarence.OpenView(this.CreateUpdateSql("ProductCode", cPRODUCTCODE));
                ExecuteSql(vwSave);

                // Committing first puts every pending Property edit into the working copy, so
                // GenerateTransform can see it.
                _dbRefarence.Commit();			
                // Records how the working copy differs from the original _db in the path chosen on
                // MTWizard2. A false result returns false before the summary information is
                // written.
                bool result = this._dbRefarence.GenerateTransform( _db, frm3.MstFilePath);
                if( !result ) {
                    // MST生成に失敗
                    return false;
                }

                //結果をMSTにストアード
                _dbRefarence.CreateTransformSummaryInfo(_db, frm3.MstFilePath, 
                                                        MsiTransformError.msiTransformErrorNone, MsiTransformValidation.msiTransformValidationNone);
                // Each COM object is released before the work copy is deleted, so the copy is no
                // longer open when removed.
                if (System.Runtime.InteropServices.Marshal.IsComObject(_dbRefarence)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_dbRefarence);
                if (System.Runtime.InteropServices.Marshal.IsComObject(objInstaller)) System.Runtime.InteropServices.Marshal.ReleaseComObject(objInstaller);
                if (System.Runtime.InteropServices.Marshal.IsComObject(_db)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_db);
                // Only the temporary copy is removed; the generated transform remains at
                // MstFilePath.
                File.Delete(this._strWorkMsiFilePath);

                // 砂時計を元に戻す
                Cursor.Current = Cursors.Default;
            }
            catch (FileNotFoundException exp) {
                // 想定されていない例外
                ManagerTool.Configuration.MTConfiguration.outErrorLog(exp);
                // Only these four exception types are logged and turned into false; any other
                // exception, for example one raised through COM, propagates to frm_frmEnd.
                Result = false;
            }
            catch (NullReferenceException exp) {
                // 想定されていない例外
                ManagerTool.Configuration.MTConfiguration.outErrorLog(exp);
                Result = false;
            }
            catch (ArgumentException exp) {
                // 想定されていない例外
                ManagerTool.Configuration.MTConfiguration.outErrorLog(exp);
                Result = false;
            }
            catch (UnauthorizedAccessException exp) {
                // 想定されていない例外
                ManagerTool.Configuration.MTConfiguration.outErrorLog(exp);
                Result = false;
            }
            // try-catch終わり

            return Result;
		}

        /// <summary>
        /// SQL実行時に実行
        /// </summary>
        /// <param name="vwSave">Viewオブジェクト</param>
		private void ExecuteSql(View vwSave)
		{
			// Each Create*Sql call leaves its value in _strSqlValue, so it must be followed
			// directly by OpenView and ExecuteSql before another Create*Sql call overwrites it.
			Record rec = null;

			if (_strSqlValue != null) {
				Installer objInstaller = new Installer();
				// A one-field record binds field 1 to the single ? marker in the INSERT or UPDATE
				// text.
				rec = objInstaller.CreateRecord(1);
				rec.set_StringData(1, _strSqlValue);
				// Cleared once used, so the next statement cannot bind a stale value.
				_strSqlValue = null;
			}

			// DELETE statements leave _strSqlValue null, so they run with a null record.
			vwSave.Execute(rec);
			vwSave.Close();

			// The view is closed and released right away, because Savedata opens a new view for
			// every statement.
			if (System.Runtime.InteropServices.Marshal.IsComObject(vwSave)) System.Runtime.InteropServices.Marshal.ReleaseComObject(vwSave);
		}

        /// <summary>
        /// 更新用SQLを取得
        /// </summary>
        /// <param name="strProperty">プロパティ名</param>
        /// <param name="strValue">値</param>
        /// <returns>SQL文</returns>
		private string CreateUpdateSql(string strProperty, string strValue)
		{
			StringBuilder sbSql = new StringBuilder();

			// The value is bound as a parameter, so quotes in user input cannot alter the
			// statement; the property name is concatenated directly, and every caller passes a
			// fixed name.
			sbSql.Append("UPDATE Property SET Value = ?");
			sbSql.Append(" WHERE Property = '");
			sbSql.Append(strProperty);
			sbSql.Append("'");

			// null becomes "" because ExecuteSql binds only a non-null value; a null here would
			// leave the ? marker unbound.
			_strSqlValue = strValue ?? string.Empty;

			return sbSql.ToString();
		}
        /// <summary>
        /// 削除用SQLを取得
        /// </summary>
        /// <param name="strProperty">プロパティ名</param>
        /// <returns>SQL文</returns>
		private string CreateDeleteSql(string strProperty)
		{
			StringBuilder sbSql = new StringBuilder();

			// DELETE
			sbSql.Append("DELETE FROM Property ");
			sbSql.Append("WHERE Property = '");
			sbSql.Append(strProperty);
			sbSql.Append("'");

			// DELETE has no ? marker, so the pending value is cleared to stop ExecuteSql from
			// binding one.
			_strSqlValue = null;

			return sbSql.ToString();
		}
        
        /// <summary>
        /// 挿入用SQLの取得
        /// </summary>
        /// <param name="strProperty">プロパティ名</param>
        /// <param name="strValue">値</param>
        /// <returns>SQL文</returns>
		private string CreateInsetSql(string strProperty, string strValue)
		{
			StringBuilder sbSql = new StringBuilder();

			// INSERT
			sbSql.Append("INSERT INTO Property(Property,Value) VALUES('");
			sbSql.Append(strProperty);
			sbSql.Append("',?)");

			_strSqlValue = strValue ?? string.Empty;
	
			return sbSql.ToString();
		}
		
        /// <summary>
        /// 次フォーム表示イベント
        /// </summary>
        /// <param name="pntXY">座標</param>
        /// <param name="intNumber">表示フォーム値</param>
		private void frm_btnNextForm(Point pntXY,int intNumber)
		{
			// intNumber 0 jumps straight to the end form with result 1. Any other value is a
			// relative step, so from form 3 a step of -1 shows form 2 and +1 shows form 4.
			if (intNumber == 0) {
				// ウィザードの終了ダイアログへ移行
				this._intFormDispNo = this._frmEndValue;
				MTWizardEnd frm9 = (MTWizardEnd) _hasFormCol[_intFormDispNo];
				frm9.WizardResult(1);
			} else {
				_intFormDispNo = _intFormDispNo + intNumber;
			}
			
            //座標を格納し、表示する
			_intX = pntXY.X;
			// The sender's position is stored before NextFromShow, which applies it to the next
			// form.
			_intY = pntXY.Y;
			NextFromShow();
		}
		
        /// <summary>
        /// MSIファイルの検索処理
        /// </summary> 
		private void SearchMsifiles(out string strPaht, out FileInfo[] flifFilese)
		{
			// The trailing backslash lets ReadMsidb append file names directly.
			strPaht = GetMsiFolderPath() + "\\";
			//Directoryクラスのインスタンス
			DirectoryInfo dirWork = new DirectoryInfo(strPaht);
			
			//特定の拡張子のファイル一覧を取得
			flifFilese = dirWork.GetFiles("*.msi");
		}

        /// <summary>
        /// MSIファイルのファイルパスをフルで作成
        /// </summary>
        /// <returns></returns>
		private string GetMsiFilePath()
		{
			// Joins repository path, wizard folder, module name without its last four characters,
			// "\", the accepted msi name and ".msi": module "Pkg.zip" with msi "Setup" ends in
			// "Pkg\Setup.msi". _strMsiFilename is set only by ReadMsidb, so that must have
			// succeeded first.
			StringBuilder sbFilePath = new StringBuilder();
			// レポジトリのパスから
			sbFilePath.Append(_strRepositoryPath);
			// レポジトリのフォルダから
			sbFilePath.Append(this._clsRepository.GetWizardPaht("Software",_clsPackage));
			// モジュールファイル名.zip
			sbFilePath.Append(_clsModule.strFilename.Substring(0, _clsModule.strFilename.Length - 4));
			sbFilePath.Append("\\");
			// msiファイル名.msi
			sbFilePath.Append(this._strMsiFilename);
			sbFilePath.Append(".msi");
			return sbFilePath.ToString();
		}
        /// <summary>
        /// MSIファイルのフォルダまでのファイルパス
        /// </summary>
        /// <returns></returns>
		private string GetMsiFolderPath()
		{
			// Same prefix as GetMsiFilePath without a trailing separator; SearchMsifiles adds one,
			// and MTWizard1 gets this value through GetFilePath.
			StringBuilder sbFilePath = new StringBuilder();
			// レポジトリのパスから
			sbFilePath.Append(_strRepositoryPath);
			// レポジトリのフォルダから
			sbFilePath.Append(this._clsRepository.GetWizardPaht("Software",_clsPackage));
			// モジュールファイル名.zip
			sbFilePath.Append(_clsModule.strFilename.Substring(0, _clsModule.strFilename.Length - 4));
			
			return sbFilePath.ToString();
		}
        /// <summary>
        /// MSTファイルのファイルパスをフルで作成
        /// </summary>
		private string GetMstFilePath()
		{
			// Same as GetMsiFilePath with ".mst" in place of ".msi"; MTWizard2 receives it through
			// GetFilePath.
			StringBuilder sbFilePath = new StringBuilder();
			// レポジトリのパスから
			sbFilePath.Append(_strRepositoryPath);
			// レポジトリのフォルダから
			sbFilePath.Append(this._clsRepository.GetWizardPaht("Software",_clsPackage));
			// モジュールファイル名.zip
			sbFilePath.Append(_clsModule.strFilename.Substring(0, _clsModule.strFilename.Length - 4));
			sbFilePath.Append("\\");
			// msiファイル名.mst
			sbFilePath.Append(this._strMsiFilename);
			sbFilePath.Append(".mst");
			return sbFilePath.ToString();
		}
		/// <summary>
		/// Builds the same full transform path as GetMstFilePath, from the repository path through
		/// the msi base name plus ".mst".
		/// </summary>
		private string GetMstFileName()
		{
			StringBuilder sbFilePath = new StringBuilder();
			// レポジトリのパスから
			sbFilePath.Append(_strRepositoryPath);
			// レポジトリのフォルダから
			sbFilePath.Append(this._clsRepository.GetWizardPaht("Software",_clsPackage));
			// モジュールファイル名.zip
			sbFilePath.Append(_clsModule.strFilename.Substring(0, _clsModule.strFilename.Length - 4));
			sbFilePath.Append("\\");
			// msiファイル名.mst
			sbFilePath.Append(this._strMsiFilename);
			sbFilePath.Append(".mst");
			return sbFilePath.ToString();
		}

		/// <summary>
		/// Reads R5DEFAULTINSTALLPATH for R5 and DEFAULTINSTALLPATH otherwise, from the Property
		/// rows loaded by ReadMsidb, and returns "" when the row is missing; MTWizard5 gets it
		/// through GetFilePath.
		/// </summary>
		private string GetInstallPath()
		{
			DataRow[] drowQuery;
			if (this._clsRepository.emRepositoryVer == RepositoryVer.VER_R5) {
				drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'R5DEFAULTINSTALLPATH'");
			}
			else {
				drowQuery = this._dstMsi.Tables["Property"].Select("Property = 'DEFAULTINSTALLPATH'");
			}

			if (drowQuery.Length == 0) {
				return "";
			}
			else {
				return drowQuery[0]["Value"].ToString();
			}
		}

        /// <summary>
        /// リポジトリのパスを取得
        /// </summary>
        /// <returns>リポジトリのパス</returns>
		private string GetRepopositoryPath()
		{
			// Returns the RepositoryPath assigned on this class, unchanged.
			return _strRepositoryPath;
		}


		/// <summary>
		/// Answers MTWizard7's ProfileLocal event with the current state of MTWizard6 at key 7, so
		/// the answer follows whatever is set on that form at the time of the call.
		/// </summary>
		private bool IsProfileLocalManagement()
		{
			MTWizard6 frm7 = (MTWizard6) this._hasFormCol[7];
			return frm7.IsProfileLocalManagement;
		}

	}
}
