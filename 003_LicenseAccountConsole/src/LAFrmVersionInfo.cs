using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;
using System.IO;
using System.Xml;

namespace LicenseAccountConsole
{
    /// <summary>
    /// License Manager固有のバージョン情報を表示するFormです。
    /// </summary>
    public partial class LAFrmVersionInfo : Form
    {
        /// <summary>インストール情報のレジストリキー</summary>
        private const string REG_LM = @"Software\Minoza\ODMSR6\License Manager\Install";
        /// <summary>バージョンを格納する値の名前</summary>
        private const string APP_VERSION = "Version";
        /// <summary>パッチ情報を記述するXMLファイル名前</summary>
        private const string FILENAME_PATCHINFO = "PatchInfo.xml";

        /// <summary>親フォーム</summary>
        LAFrmMain _clsParent;

        /// <summary>セキュリティ例外のメッセージを表示済みかどうか</summary>
        private bool _blnDspSecurityExceptionMsg;

        /// <summary>
        /// デフォルトのコンストラクターです。
        /// </summary>
        /// <param name="Parent">This form's parent</param>
        public LAFrmVersionInfo(LAFrmMain Parent)
        {
            // The parent must be stored before Initialize, because every caption there is read
            // through _clsParent.clsCombase.
            _clsParent = Parent;
            _blnDspSecurityExceptionMsg = false;
            InitializeComponent();
            // This runs after InitializeComponent because it overwrites the designer texts and
            // moves the labels the designer created.
            Initialize();
        }

        /// <summary>
        /// フォームを初期化します。バージョン情報までを表示します。
        /// </summary>
        private void Initialize()
        {
            //表示文字列を変更する。
            //タイトル
            this.Text = _clsParent.clsCombase.strVerlblTitle;

            //モジュール名称
            lblModuleName.Text = _clsParent.clsCombase.strVerlblModuleName;

            //コピーライト
            lblCopyright.Text = "-";
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                object[] attributes = entryAssembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false);

                if ((attributes != null) && (attributes.Length > 0))
                    this.lblCopyright.Text = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }

            //license部分を表示するテキスト
            lblDetailTitle.Text = _clsParent.clsCombase.strVerlblDetailTitle;
            //User ID
            String strUserName = "";
            String strCompanyName = "";
            // Null means the key or value is missing or a SecurityException occurred. Only the
            // caption prefix is then shown.
            strUserName = GetStringFromRegist(@"SOFTWARE\Minoza\ODMSR6\License Manager\Install\UserInformation", "UserName");

            if (strUserName != null)
            {
                lblUserID.Text = _clsParent.clsCombase.strVerlblUserID + strUserName;
            }
            else
            {
                lblUserID.Text = _clsParent.clsCombase.strVerlblUserID;
            }

            // Company name
            strCompanyName = GetStringFromRegist(@"SOFTWARE\Minoza\ODMSR6\License Manager\Install\UserInformation", "CompanyName");

            if (strCompanyName != null)
            {
                lblCompanyName.Text = _clsParent.clsCombase.strVerlblCompanyName + strCompanyName;
            }
            else
            {
                lblCompanyName.Text = _clsParent.clsCombase.strVerlblCompanyName;
            }

            // 警告部分を表示するテキスト
            lblWarning.AutoSize = true;
            lblWarning.AutoEllipsis = false;

            // The gap is measured from the designer layout before the new text resizes the label.
            // With the designer values it is 75 - (10 + 56) = 9.
            int gap = lblWarningDetail.Left - lblWarning.Right;
            lblWarning.Text = _clsParent.clsCombase.strVerlblWarning;
            // A caption reaching past a quarter of the group is clipped there. With a width of 472
            // the edge is 118, so Width = 118 - 10 = 108.
            if (lblWarning.Right > grpWarning.Width / 4)
            {
                // autosize = true だとテキストが空の場合にサイズが小さくなってしまうため、
                // Autosizeをfalseにしておく。
                lblWarning.AutoSize = false;
                lblWarning.Width = grpWarning.Width / 4 - lblWarning.Left;
                // サイズを通常WarningＴｅｘｔ１行表示領域と同じになるようにして、テキストがあふれた場合は点線で表示する。
                lblWarning.AutoEllipsis = true;
                // This matches the detail label's height (80) so a long caption wraps and
                // ellipsizes in the same area.
                lblWarning.Height = lblWarningDetail.Height;
            }
            // The detail label keeps the original gap after the caption. Its right margin equals
            // the caption's left margin, e.g. 472 - 75 - 10 = 387.
            lblWarningDetail.Left = lblWarning.Right + gap;
            lblWarningDetail.Width = grpWarning.Width - lblWarningDetail.Left - lblWarning.Left;
            lblWarningDetail.Text = _clsParent.clsCombase.strVerlblWarningDetail;


            //バーション
            string strMainVersion = _clsParent.clsCombase.strVerlblVersion + " " + System.Windows.Forms.Application.ProductVersion;
            string strPatchDetail = GetPatchInformationString();
            // Without patches no trailing space is added.
            if (!string.IsNullOrEmpty(strPatchDetail))
            {
                strMainVersion += " "; // and white space
                strMainVersion += strPatchDetail;
            }
            lblVersion.Text = strMainVersion;

            //OKボタン
            btnOK.Text = _clsParent.clsCombase.strVerbtnOK;
        }

        /// <summary>
        /// パッチ情報を作成し、文字列を返します。
        /// </summary>
        /// <returns></returns>
        private String GetPatchInformationString()
        {
            // パッチ分類を調査しに行く
            string strModuleVersionName = GetModuleVersionInRegistry();

            // The registry version names the patch folder, so nothing can be looked up without it.
            if (string.IsNullOrEmpty(strModuleVersionName))
            {
                // バージョンが登録されていなければ何か異常まで
                return "";
            }

            // パッチ調査用のベースフォルダ
            // %ALLUSERSPROFILE%\Minoza\Patch\LicenseManager\バージョン名\Official
            // バージョン名 はレジストリに登録されたバージョンから取れる
            string strPatchBaseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    , "Minoza\\Patch\\LicenseManager");
            strPatchBaseDir = Path.Combine(strPatchBaseDir, strModuleVersionName);
            strPatchBaseDir = Path.Combine(strPatchBaseDir, "Official");

            // フォルダ取得
            string[] patchDir = null;
            try
            {
                // A missing folder or any access error means no patch text is shown.
                patchDir = Directory.GetDirectories(strPatchBaseDir);
            }
            catch (Exception)
            {
                // 例外エラー。アクセス権限が変更されたか、パスが不正であるっぽい
                return "";
            }

            // ちゃんとバージョン取得できた・・・
            // フォルダ内に格納されているパッチ情報を取得します

            string strPatchVersion = "";
            bool blnIsFirst = true;

            // Entries appear in the order GetDirectories returns. Folders without PatchInfo.xml
            // are skipped.
            foreach (string dir in patchDir)
            {
                // ディレクトリからバージョンを取ってくるお
                string dispInfo = "";
                string path = Path.Combine(dir, FILENAME_PATCHINFO);
                if (File.Exists(path))
                {
                    // PatchInfo.xmlがある場合
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // No external DTDs or entities are fetched while loading.
                        doc.XmlResolver = null;
                        doc.Load(path);

                        // パス  DSSPatch/PatchInfo/DispInfo
                        XmlNode PatchInfo_node = doc.SelectSingleNode("DSSPatch/PatchInfo");

                        // DispInfo情報を取ってくる
                        XmlNode disp_node = PatchInfo_node.SelectSingleNode("DispInfo");
                        if (disp_node != null)
                        {
                            dispInfo = disp_node.InnerText;
                        }

                        if (string.IsNullOrEmpty(dispInfo))
                        {
                            // 読めない場合、リビジョン情報を読む
                            XmlNode node = PatchInfo_node.SelectSingleNode("Revision");
                            if (node != null)
                            {
                                string rev = node.InnerText;
                                // 数字取り出しチェック
                                int num;
                                // A numeric revision is padded to four digits: "12" becomes
                                // "Patch0012". Other text is kept as is: "SP1" becomes "PatchSP1".
                                if (int.TryParse(rev, out num))
                                {
                                    dispInfo = "Patch" + num.ToString("D4");
                                }
                                else
                                {
                                    dispInfo = "Patch" + rev;
                                }
                            }
                        }

                        // 書き込み
                        if (!string.IsNullOrEmpty(dispInfo))
                        {
                            // The result looks like "(Patch0012, Patch0013)".
                            if (blnIsFirst)
                            {
                                strPatchVersion = "(";
                                blnIsFirst = false;
                            }
                            else
                            {
                                strPatchVersion += ", ";
                            }

                            strPatchVersion += dispInfo;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The parenthesis is closed only if one was opened, so the result is either "" or a
            // complete "(...)".
            if (!blnIsFirst)
            {
                if (strPatchVersion.Length > 0)
                {
                    strPatchVersion += ")";
                }
            }

            return strPatchVersion;
        }

        /// <summary>
        /// レジストリよりバージョン情報を取得する
        /// </summary>
        /// <returns></returns>
        private String GetModuleVersionInRegistry()
        {
            String strModuleVersionName = "";
            RegistryKey regKey = null;
            try
            {
                // レジストリのOpenに失敗すると、System.Security.SecurityExceptionが発生する。
                regKey = Registry.LocalMachine.OpenSubKey(REG_LM);
                // A missing key makes regKey null, and the exception returns "". A missing value
                // returns null, which callers treat like "".
                strModuleVersionName = (String)regKey.GetValue(APP_VERSION);
            }
            catch (Exception)
            {
                // 例外が発生してもここでは何もしない。
                return "";
            }
            finally
            {
                // The key is closed on every path, including the early return.
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
            return strModuleVersionName;
        }

        /// <summary>
        /// 指定レジストリの指定名称で検索をかけます。
        /// </summary>
        /// <param name="strRegistPath">レジストリへのパス</param>
        /// <param name="strReadValue">読み込みたい値の名前</param>
        /// <returns></returns>
        private String GetStringFromRegist(String strRegistPath, String strReadValue)
        {
            String strReadString = null;

            try
            {
                RegistryKey rKeyRead = Registry.LocalMachine.OpenSubKey(strRegistPath, false);
                if (rKeyRead != null)
                {
                    object ob = rKeyRead.GetValue(strReadValue);
                    if (ob != null)
                    {
                        // Convert.ToString also accepts non-string values, e.g. a DWORD becomes
                        // its decimal text.
                        strReadString = Convert.ToString(ob);
                    }
                    rKeyRead.Close();
                }
            }
            // セキュリティ例外が出ても、getStringFromRegist は null を返し、
            // 表示をスキップできればいいのでここでキャッチする。
            catch (SecurityException ex)
            {
                //警告ダイアログを初回のみ表示する
                if (!_blnDspSecurityExceptionMsg)
                {
                    // The flag limits the message to once per form, across both user-information
                    // reads. Other exception types are not caught here.
                    MessageBox.Show(ex.Message, _clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    _blnDspSecurityExceptionMsg = true;
                }
            }
            return strReadString;
        }

        /// <summary>
        /// OKボタンが押せれば閉じるが処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK is also the form's CancelButton with DialogResult.Cancel, so Esc closes the
            // dialog too.
            this.Close();
        }
    }
}
