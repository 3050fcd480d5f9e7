/*
 * Collects the repository settings for a wizard page: either a shared folder path, or a repository
 * service address and port. Initialize fills the on-screen texts and the error-message fields
 * through Gloss, then DispDataSet loads stored values from the Property or PropertyMST table of
 * MsiTables into the controls. The Next and Back buttons both run btnNex_Click, which validates
 * with chkInputdata only for Next, passes a direction code to _dgtbtnNextForm and hides the form.
 * Callers then read the choice through IsUseFolder, RepositoryPath and PortNumber. The port box
 * accepts only ASCII digits, kept that way by a key filter and a text-change handler that reverts
 * to the last accepted text in _strPort. DeviceSorter is a separate comparer that orders TreeNodes
 * by Text in reverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// Sorts TreeNodes by Text in descending order, for use wherever an IComparer is accepted.
	/// </summary>
	public class DeviceSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			TreeNode a = x as TreeNode;
			TreeNode b = y as TreeNode;

			// The arguments are swapped to reverse the order: for x "A" and y "B", Compare("B",
			// "A") is positive, so "A" sorts after "B".
			return string.Compare(b.Text, a.Text);
		}
	}
	/// <summary>
	/// MTWizardRepositoryクラスは、システム設定環境情報の「レポジトリ種類とロケーション」の表示・設定を行います。
	/// </summary>
	/// <remarks>
	///	<list type="bullet">
	///		<item>Rev3.0 2019/09/26 表示項目を変更</item>
	/// </list>
	///	</remarks>
	public partial class MTWizardRepository : MTWizardBaseForm
	{
		//------------------------------------------
		// 定数
		//------------------------------------------
		/// <summary>
		/// 上位フォームの各コントロールを左に移動するか、または左からずらす
		/// </summary>
		private const int CONTROL_MOVE_TO_LEFT = +0;

		//------------------------------------------
		// メンバフィールド
		//------------------------------------------
		private string rGLS_ERR_REPO_PATH_EMPTY = string.Empty;		///<remarks> レポジトリロケーション 未入力 </remarks>
		private string rGLS_ERR_ADDRESS_INVALID = string.Empty;		///<remarks> レポジトリロケーション 不正入力 </remarks>
		private string rGLS_ERR_SERVICE_EMPTY = string.Empty;	///<remarks> レポジトリサービス 未入力 </remarks>
		private string rGLS_ERR_PORT_EMPTY = string.Empty;		///<remarks> ポート番号 未入力 </remarks>
		private string rGLS_ERR_PORT_INVALID = string.Empty;	///<remarks> ポート番号 不正入力 </remarks>

		/// <summary>
		/// Holds the last digits-only text of txtPort, so txtPort_TextChanged can put it back when
		/// invalid text appears.
		/// </summary>
		private string _strPort = string.Empty;

		//------------------------------------------
		// プロパティ
		//------------------------------------------

		public bool IsUseFolder
		{
			get
			{
				return rdoUseFolder.Checked;
			}
		}

		/// <summary>
		/// Returns the folder path in folder mode and the service address otherwise, exactly as
		/// typed.
		/// </summary>
		public string RepositoryPath
		{
			get
			{
				if (rdoUseFolder.Checked)
				{
					return txtFolderPath.Text;
				}
				else
				{
					return txtAddress.Text;
				}
			}
		}

		/// <summary>
		/// In folder mode this is always empty, so callers get no port for a shared-folder
		/// repository.
		/// </summary>
		public string PortNumber
		{
			get
			{
				if (rdoUseFolder.Checked)
				{
					return "";
				}
				else
				{
					return txtPort.Text;
				}
			}
		}



		//------------------------------------------
		// フォーム初期処理
		//------------------------------------------

		/// <summary>
		/// MTWizardRepositoryクラスのコンストラクタ
		/// </summary>
		public MTWizardRepository()
		{
			InitializeComponent();

		}

		/// <summary>
		/// フォーム初期化
		/// </summary>
		public void Initialize(string strLang)
		{
			this.Language = strLang;	// 開発ツール変更時対応：add 2015.06.12

			initText();

			// フォームトップ部
			SetTopName(Gloss.GetDataString(1306));	//"レポジトリ");

			// フォーム中央部
			lblExp1.Text = Gloss.GetDataString(1307);
			rdoUseFolder.Text = Gloss.GetDataString(1308);		//"共有フォルダを使用する";
			lblExp2.Text = Gloss.GetDataString(1309);		//"レポジトリのロケーション（保存場所）を指定してください。";
			rdoUseService.Text = Gloss.GetDataString(1310);		//"レポジトリサービスに接続する";
			lblAddress.Text = Gloss.GetDataString(1311);		//"アドレス：";
			lblPort.Text = Gloss.GetDataString(1312);			//"ポート番号："

			// エラー定義を取得
			rGLS_ERR_REPO_PATH_EMPTY = Gloss.GetDataString(1393);
			// These are cached for chkInputdata. If Initialize has not run, they stay empty and
			// any validation message box shows no text.
			rGLS_ERR_ADDRESS_INVALID = Gloss.GetDataString(1392);
			rGLS_ERR_SERVICE_EMPTY = Gloss.GetDataString(1386);
			rGLS_ERR_PORT_EMPTY = Gloss.GetDataString(1387);
			rGLS_ERR_PORT_INVALID = Gloss.GetDataString(1388);

			// This seeds the folder path from the delegate when one is set. DispDataSet may
			// overwrite it later.
			if (_dgtGetFilePath != null)
			{
				txtFolderPath.Text = _dgtGetFilePath();
			}

			// Only for VER_R6: the top panel loses 20 px, the bottom panel 8 px, and the three
			// buttons move up 4 px. The left shift uses CONTROL_MOVE_TO_LEFT, which at +0 leaves
			// horizontal positions as designed.
			if (clsRepository.emRepositoryVer == global::ManagerTool.Common.Wrap.RepositoryVer.VER_R6)
			{
				//前画面と比べて、
				this.pnlTop.Height -= 20;									// 画面上部のパネルの高さを20ピクセル短くする
				this.pnlUnder.Height -= 8;									// 画面下部のパネルの高さを 8ピクセル短くする
				this.btnCan.Top -= 4;										// [キャンセル]ボタンの位置を上に移動させる
				this.btnNex.Top -= 4;										// [次へ]ボタンの位置を上に移動させる
				this.btnBak.Top -= 4;										// [戻る]ボタンの位置を上に移動させる

				// ManagerTool.exeでは、Control.Leftは +CONTROL_MOVE_TO_LEFT で、画面上の全てのコントロールを左に移動させる
				this.lblExp1.Left			+= CONTROL_MOVE_TO_LEFT;
				this.rdoUseFolder.Left		+= CONTROL_MOVE_TO_LEFT;
				this.lblExp2.Left			+= CONTROL_MOVE_TO_LEFT;
				this.rdoUseService.Left		+= CONTROL_MOVE_TO_LEFT;
				this.lblAddress.Left		+= CONTROL_MOVE_TO_LEFT;
				this.lblPort.Left			+= CONTROL_MOVE_TO_LEFT;
				this.txtFolderPath.Left		+= CONTROL_MOVE_TO_LEFT;
				this.txtAddress.Left		+= CONTROL_MOVE_TO_LEFT;
				this.txtPort.Left			+= CONTROL_MOVE_TO_LEFT;
				this.btnBrowse.Left			+= CONTROL_MOVE_TO_LEFT;
			}
		}

		/// <summary>
		/// 初期化時の画面表示（MSIテーブル→GUI）
		/// </summary>
		/// <param name="intMode">
		///		<list type="bullet">
		///			<item>アプリケーション設定(ODMSConfigurator.exe)： 0</item>
		///			<item>マネージャーツール設定（SystemConfigProgram.exe）： 1</item>
		///		</list>
		///	</param>
		public void DispDataSet(int intMode)
		{
			// An intMode of 0 reads the Property table. Any other value, not only 1, reads
			// PropertyMST.
			DataTable dtProperties = null;
			DataRow[] drs = null;

			// どの設定を開くのかにより利用するテーブルを切り替え
			if (intMode == 0)
			{
				dtProperties = MsiTables.Tables["Property"];		// アプリケーション設定ではProperty
			}
			else
			{
				dtProperties = MsiTables.Tables["PropertyMST"];		// マネージャーツール設定ではPropertyMST
			}


			// The Value of the SETTING row picks the mode. When the row is missing, ODMS_Service
			// defaults to REPOSITORYSERVICE and any other type to REPOSITORY. A value that is
			// neither string leaves the controls as InitializeComponent set them: folder checked
			// and every text box disabled.
			drs = dtProperties.Select("Property = 'SETTING'");			// レポジトリ設定
			string strRepoCategory = string.Empty;
			if (drs.Length == 0)
			{
				// データがない場合はデフォルトのタイプで表示される。
				if (clsRepository.emRepositoryType == global::ManagerTool.Repository.RepositoryType.ODMS_Service)
				{
					strRepoCategory = "REPOSITORYSERVICE";
				}
				else
				{
					strRepoCategory = "REPOSITORY";
				}
			}
			else
			{
				// データがある場合のレポジトリタイプ
				strRepoCategory = Convert.ToString(drs[0]["Value"]);
			}

			// レポジトリの取得
			if (strRepoCategory == "REPOSITORY")
			{
				// 共有フォルダを使用する
				drs = dtProperties.Select("Property = 'REPOSITORY'");	// レポジトリロケーション
				// A stored REPOSITORY path is used only for VER_R6; with no row, VER_R6 re-reads
				// the delegate path. For other versions, the path set by Initialize stays.
				if (drs.Length == 0)
				{
					if (clsRepository.emRepositoryVer == global::ManagerTool.Common.Wrap.RepositoryVer.VER_R6)
					{
						if (_dgtGetFilePath != null)
						{
							txtFolderPath.Text = _dgtGetFilePath();
						}
					}
				}
				else
				{
					if (clsRepository.emRepositoryVer == global::ManagerTool.Common.Wrap.RepositoryVer.VER_R6)
					{
						txtFolderPath.Text = Convert.ToString(drs[0]["Value"]);
					}
				}
				// Enabled is set directly because Checked is already true from the designer.
				// Assigning the same value raises no CheckedChanged, so rdoLocal_CheckedChanged
				// would not enable the box.
				rdoUseFolder.Checked = true;
				txtFolderPath.Enabled = true;
			}
			else if (strRepoCategory == "REPOSITORYSERVICE")
			{
				// レポジトリサービスに接続する
				drs = dtProperties.Select("Property = 'RS_ADDRESS'");	// アドレス
				// A stored RS_ADDRESS is applied for every version. The clsRepository.Address
				// fallback applies only to VER_R6, and only when it is non-empty.
				if (drs.Length == 0)
				{
					if (clsRepository.emRepositoryVer == global::ManagerTool.Common.Wrap.RepositoryVer.VER_R6)
					{
						if (!string.IsNullOrEmpty(clsRepository.Address))
						{
							txtAddress.Text = clsRepository.Address;
						}
					}
				}
				else
				{
					txtAddress.Text = Convert.ToString(drs[0]["Value"]);
				}

				drs = dtProperties.Select("Property = 'RS_PORT'");		// ポート番号
				if (drs.Length == 0)
				{
					if (clsRepository.emRepositoryVer == global::ManagerTool.Common.Wrap.RepositoryVer.VER_R6)
					{
						txtPort.Text = clsRepository.PortNumber.ToString();
					}
				}
				else
				{
					string portStr = Convert.ToString(drs[0]["Value"]);
					int portNum = 0;
					bool parseErr = false;
					try
					{
						portNum = int.Parse(portStr);
					}
					catch (ArgumentException ex)
					{
						parseErr = true;
					}
					catch (FormatException ex)
					{
						parseErr = true;
					}
					catch (OverflowException ex)
					{
						parseErr = true;
					}
					// A stored port is kept only if it parses and lies in 0–65535. For example,
					// "8080" stays, while "70000" or "abc" clears the box, so chkInputdata later
					// reports it as empty.
					if (parseErr == false
						&& 0 <= portNum && portNum <= 65535)
					{
						this.txtPort.Text = portStr;
					}
					else
					{
						this.txtPort.Text = "";
					}
				}

				// Enabled is also set directly, so the boxes do not rely on the CheckedChanged
				// handler alone.
				rdoUseService.Checked = true;
				txtAddress.Enabled = true;
				txtPort.Enabled = true;

			}

		}

		/// <summary>
		/// 入力データのチェック
		/// </summary>
		/// <returns></returns>
		private bool chkInputdata()
		{

			// Checks run in order, and the first failure shows its message, focuses the field and
			// returns false. Format failures also select the text so the user can retype it.
			if (rdoUseService.Checked == true)
			{
				// アドレス入力チェック
				if (String.IsNullOrEmpty(this.txtAddress.Text))
				{
					MessageBox.Show(rGLS_ERR_SERVICE_EMPTY,
							Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					this.txtAddress.Focus();
					return false;
				}

				// アドレスフォーマットチェック
				if (Uri.CheckHostName(this.txtAddress.Text) == UriHostNameType.Unknown)
				{
					// Uri.CheckHostName returns Unknown for text that is not a DNS name or
					// IPv4/IPv6 address, such as text containing a space; "server01" passes.
					MessageBox.Show(rGLS_ERR_ADDRESS_INVALID, Gloss.GetDataString(1254),
										MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.txtAddress.Focus();
					this.txtAddress.SelectAll();
					return false;
				}

				// ポート番号入力チェック
				if (String.IsNullOrEmpty(this.txtPort.Text))
				{
					MessageBox.Show(rGLS_ERR_PORT_EMPTY,
							Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					this.txtPort.Focus();
					return false;
				}

				// ポート番号フォーマットチェック
				int portNum = 0;
				bool parseErr = false;
				try
				{
					portNum = int.Parse(this.txtPort.Text);
				}
				catch (ArgumentException ex)
				{
					parseErr = true;
				}
				catch (FormatException ex)
				{
					parseErr = true;
				}
				catch (OverflowException ex)
				{
					parseErr = true;
				}
				// This is the same range rule as DispDataSet. The key filter allows only digits,
				// but "99999" still fails here as out of range.
				if (parseErr != false || portNum < 0 || portNum > 65535)
				{
					MessageBox.Show(rGLS_ERR_PORT_INVALID, Gloss.GetDataString(1254),
										MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.txtPort.Focus();
					this.txtPort.SelectAll();
					return false;
				}
			}
			else
			{
				// 共有フォルダパス必須入力チェック
				if (String.IsNullOrEmpty(this.txtFolderPath.Text))
				{
					MessageBox.Show(rGLS_ERR_REPO_PATH_EMPTY,
							Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					this.txtFolderPath.Focus();
					return false;
				}

				// 共有フォルダパスフォーマットチェック
				// C:\\の場合 \ダメ / ダメ : * ? " < > | ダメ
				// \\からの場合 \ダメ / ダメ : * ? " < > | ダメ
				// \\___\　サーバー名部分 " / \ [ ] : | < > + = ; , ? * @ 空白ダメ
				char[] cs = Path.GetInvalidPathChars();		// .NET Frameworkの不正パス文字の定義
				// Characters rejected by the framework are caught first, before either path form
				// is examined.
				if (this.txtFolderPath.Text.IndexOfAny(cs) >= 0)
				{
					MessageBox.Show(rGLS_ERR_ADDRESS_INVALID, Gloss.GetDataString(1254),
										MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.txtFolderPath.Focus();
					this.txtFolderPath.SelectAll();
					return false;
				}

				// regPattern1 matches text starting with a backslash or '*'; a '*' anywhere is
				// then rejected by regPattern5. regPattern2 matches one drive letter followed by
				// ":\". regPattern4 checks the server and share prefix, and regPattern5 checks the
				// rest of the path.
				string regPattern1 = @"^[\\\\*\\\\]";
				string regPattern2 = @"^[a-zA-Z]{1,1}(:\\)";
				string regPattern4 = @"[""\*\+,/;:<=>\?\[\]\|]";
				string regPattern5 = @"[/:\*\?""<>\|]";

				if (Regex.IsMatch(this.txtFolderPath.Text, regPattern1))
				{
					if (Regex.IsMatch(this.txtFolderPath.Text, regPattern5) == false)
					{
						// This trims to the server and share part. For "\\srv\share\dir", ip is 5
						// and ip2 is 11, so ipString becomes "\\srv\share". With no third
						// backslash, the whole text is checked.
						int ip = this.txtFolderPath.Text.IndexOf('\\', 2);
						string ipString = this.txtFolderPath.Text;
						if (ip != -1)
						{
							int ip2 = this.txtFolderPath.Text.IndexOf('\\', ip + 1);
							if (ip2 != -1)
							{
								ipString = this.txtFolderPath.Text.Substring(0, ip2);
							}
						}
						if (Regex.IsMatch(ipString, regPattern4) == false)
						{
							// 正しいので何もしない
							return true;
						}
					}
				}
				else if (Regex.IsMatch(this.txtFolderPath.Text, regPattern2))
				{
					// Skipping "C:\" keeps its colon away from regPattern5. For example,
					// "C:\data\repo" leaves "data\repo" and passes, while "C:\a:b" fails.
					string ipString = this.txtFolderPath.Text.Substring(3);
					if (Regex.IsMatch(ipString, regPattern5) == false)
					{
						// 正しいので何もしない
						return true;
					}
				}

				// This is reached by relative paths such as "data\repo" and by any UNC or drive
				// path that failed a character check.
				MessageBox.Show(rGLS_ERR_ADDRESS_INVALID, Gloss.GetDataString(1254),
									MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.txtFolderPath.Focus();
				this.txtFolderPath.SelectAll();
				return false;

			}
			// Only the service branch gets here, because every path through the folder branch
			// returns earlier.
			return true;
		}

		//------------------------------------------
		// イベント
		//------------------------------------------
		private void btnCan_Click(object sender, EventArgs e)
		{
			// キャンセルボタンが押下された（画面最上段の組織と使用者を表示する画面へ遷移）
			if (MessageBox.Show(Gloss.GetDataString(1323), Gloss.GetDataString(1254),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				// Answering No keeps the page open and notifies nothing.
				return;
			}

			// 遷移元にキャンセルボタンが押されたことを通知する
			if (_dgtbtnNextForm != null)
			{
				// The code 0 tells the caller that the wizard was cancelled. Hide runs even when
				// no delegate is set.
				_dgtbtnNextForm(Location, 0);
			}

			// 画面を非表示にして終了
			Hide();
		}

		/// <summary>
		/// 「次へ」ボタン処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnNex_Click(object sender, EventArgs e)
		{
			// With no delegate, neither button does anything and the form stays visible.
			if (_dgtbtnNextForm != null)
			{
				// The designer wires the Back button to this handler too, so the sender's Name
				// tells the two apart.
				if (((Button)sender).Name == this.btnNex.Name)
				{
					// 入力チェック
					if (this.chkInputdata() != false)
					{
						_dgtbtnNextForm(Location, 1);
						/// <remarks>[次へ]ボタンが押下され、遷移先の画面の決定を呼び出し元に委ね、決定先を{1: 「レポジトリサービスリスト」画面}を示す整数にして、呼び出し元に通知します。</remarks>
					}
					else
					{
						return;
					}
				}
				else
				{
					// Back skips validation, so invalid input does not block leaving the page.
					_dgtbtnNextForm(Location, -1);
					/// <remarks>[戻る]ボタンが押下され、遷移先の画面の決定を呼び出し元に委ね、決定先を{-1: 「組織情報設定」画面}を示す整数にして、呼び出し元に通知します。</remarks>
				}

				// 画面を非表示にして終了
				Hide();
			}
		}

		/// <summary>
		/// [フォルダのロケーション指定]ラジオボタンのチェックマークが変更されたときに、
		/// [共有フォルダパス]入力テキストボックスとアドレスとポート番号のテキストボックスの有効状態を切り替え、有効／無効にする
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rdoLocal_CheckedChanged(object sender, EventArgs e)
		{
			// The handler is wired only to rdoUseFolder, but the two radios always change
			// together, so one event covers both states.
			this.txtFolderPath.Enabled = this.rdoUseFolder.Checked;
			this.txtAddress.Enabled = this.rdoUseService.Checked;
			this.txtPort.Enabled = this.rdoUseService.Checked;
		}

		/// <summary>
		/// [参照...]ボタンを押されても処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			// The dialog starts at the current path when one is typed. Cancelling leaves the text
			// unchanged.
			using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
			{
				folderDialog.Description = Gloss.GetDataString(1102);	//フォルダの参照
				if (this.txtFolderPath.Text.Length != 0)
				{
					folderDialog.SelectedPath = this.txtFolderPath.Text;
				}
				if (folderDialog.ShowDialog() == DialogResult.OK)
				{
					try
					{
						this.txtFolderPath.Text = folderDialog.SelectedPath;
					}
					catch (Exception ex)
					{
						string msg = Gloss.GetDataString(1421);
						MessageBox.Show(msg, "System Configuration Program", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

				}
			}
		}

		private void txtPort_KeyPress(object sender, KeyPressEventArgs e)
		{
			// 数字の場合はそのまま有効、それ以外はバックスペースが押されたときだけ有効
			if (e.KeyChar < '0' || e.KeyChar > '9')
			{
				// Backspace (0x08) is the only non-digit allowed through. Text that arrives
				// without keystrokes, such as a context-menu paste, is caught by
				// txtPort_TextChanged instead.
				if (e.KeyChar != 0x08)
				{
					e.Handled = true;
				}
			}
		}

		private void txtPort_TextChanged(object sender, EventArgs e)
		{
			// 半角英数以外が入力された場合はコントロールの内容を以前の状態に戻します。
			TextBox txt = (TextBox)sender;

			// The previous text is captured before the loop because each digit byte overwrites
			// _strPort with the whole current text. The revert must use the value from before this
			// change.
			string beforeTxt = this._strPort;

			// Under Encoding.Default, a full-width digit or any other multi-byte character yields
			// bytes outside 0x30–0x39, so it is reverted.
			byte[] bs = System.Text.Encoding.Default.GetBytes(txt.Text);		// byteに変換して文字数数える

			if (bs.Length == 0)
			{
				this._strPort = "";
			}
			foreach (byte bData in bs)
			{
				// 半角英数
				if (0x30 <= bData && bData <= 0x39)
				{
					this._strPort = txt.Text;
				}
				else
				{
					// Assigning Text raises TextChanged again with the restored digits. That
					// second call stores them back into _strPort and stops, since every byte then
					// passes.
					txt.Text = beforeTxt;
					break;
				}
			}
		}
	}
}
