/*
 * Wizard page for entering the install folder that is stored as the MSI property DEST. Initialize
 * sets the localized texts, fills the box from the _dgtGetFilePath delegate when one is set, and
 * compacts the layout for R6 repositories. DispDataSet later refills the box from the Property or
 * PropertyMST table. Next validates the text before it calls _dgtbtnNextForm with 1. Back passes
 * -1 and a confirmed Cancel passes 0, and all three then hide the page.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using ManagerTool.Common.Wrap;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// インストール先フォルダの設定画面（MSIプロパティ DEST）
	/// </summary>
	public class MTWizard5 : MTWizardBaseForm
	{
		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.TextBox txtInp1;

		/// <summary>
		/// インストール先フォルダ（空ならパッケージの既定値のまま）
		/// </summary>
		public string Path
		{
			// Returns the raw box text, which may not yet have passed chkInputdata.
			get { return txtInp1.Text; }
		}

		public MTWizard5()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="strLang">表示言語</param>
		public void Initialize(string strLang)
		{
			Language = strLang;
			initText();
			SetTopName(Gloss.GetDataString(1293));
			lblExp1.Text = Gloss.GetDataString(1294);
			lblExp2.Text = Gloss.GetDataString(1295);
			if (_dgtGetFilePath != null)
			{
				txtInp1.Text = _dgtGetFilePath();
			}
			if (this.clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
			{
				// リポジトリR6用の画面調整
				this.pnlTop.Height -= TOP_PANEL_REDUCE;
				// These sizes are reduced from their current values, so each call to Initialize on
				// the same instance reduces them again.
				this.pnlUnder.Height -= BOTTOM_PANEL_REDUCE;
				this.btnCan.Top -= BUTTON_MOVE_TO_TOP;
				this.btnNex.Top -= BUTTON_MOVE_TO_TOP;
				this.btnBak.Top -= BUTTON_MOVE_TO_TOP;
			}
		}

		/// <summary>
		/// フォームにデータテーブルの内容を表示する
		/// </summary>
		/// <param name="intMode">0:MSIの内容,1:MSTの内容</param>
		public void DispDataSet(int intMode)
		{
			// Only 0 selects the MSI table; any other value, such as 2, reads PropertyMST.
			DataTable dtbProperty = MsiTables.Tables[(intMode == 0) ? "Property" : "PropertyMST"];
			// If several DEST rows match, only the first one is used.
			DataRow[] dtrChkProperty = dtbProperty.Select("Property = 'DEST'");
			if (dtrChkProperty.Length == 0)
			{
				// MSTに無ければパッケージの既定のインストール先
				if (_dgtGetFilePath != null)
				{
					txtInp1.Text = _dgtGetFilePath();
				}
			}
			else
			{
				// Convert.ToString turns a DBNull value into an empty string, which chkInputdata
				// then rejects on Next.
				txtInp1.Text = Convert.ToString(dtrChkProperty[0]["Value"]);
			}
		}

		/// <summary>
		/// 入力チェック
		/// </summary>
		/// <returns>入力値OK(True)</returns>
		private bool chkInputdata()
		{
			// Blocks Next when the box is empty, even though Path treats empty as the package
			// default.
			if (txtInp1.Text == "")
			{
				MessageBox.Show(Gloss.GetDataString(1325), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			// Only characters that are invalid anywhere in a path are checked; the folder is not
			// checked for existence.
			if (txtInp1.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
			{
				MessageBox.Show(Gloss.GetDataString(1326), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtInp1.SelectAll();
				return false;
			}
			return true;
		}

		private void btnCan_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(Gloss.GetDataString(1323), Gloss.GetDataString(1254), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			if (_dgtbtnNextForm != null)
			{
				_dgtbtnNextForm(this.Location, 0);
			}
			this.Hide();
		}

		/// <summary>
		/// 次へ／戻る（送り元のボタン名で区別）
		/// </summary>
		private void btnNex_Click(object sender, System.EventArgs e)
		{
			if (_dgtbtnNextForm != null)
			{
				// Back is wired to this handler too, so the button name decides the direction.
				if (((Button)sender).Name == btnNex.Name)
				{
					if (!chkInputdata())
					{
						txtInp1.Focus();
						return;
					}
					_dgtbtnNextForm(this.Location, 1);
				}
				else
				{
					_dgtbtnNextForm(this.Location, -1);
				}
				// Without a navigator delegate, the click does nothing and the page stays visible.
				this.Hide();
			}
		}

		private void InitializeComponent()
		{
			this.lblExp1 = new System.Windows.Forms.Label();
			this.lblExp2 = new System.Windows.Forms.Label();
			this.txtInp1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
			this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
			this.btnBak.Click += new System.EventHandler(this.btnNex_Click);
			// 
			// lblExp1
			// 
			this.lblExp1.AutoEllipsis = true;
			this.lblExp1.Location = new System.Drawing.Point(37, 90);
			this.lblExp1.Name = "lblExp1";
			this.lblExp1.Size = new System.Drawing.Size(604, 40);
			this.lblExp1.TabIndex = 0;
			// 
			// txtInp1
			// 
			this.txtInp1.Location = new System.Drawing.Point(40, 135);
			this.txtInp1.Name = "txtInp1";
			this.txtInp1.Size = new System.Drawing.Size(580, 22);
			this.txtInp1.TabIndex = 1;
			// 
			// lblExp2
			// 
			this.lblExp2.AutoEllipsis = true;
			this.lblExp2.Location = new System.Drawing.Point(37, 170);
			this.lblExp2.Name = "lblExp2";
			this.lblExp2.Size = new System.Drawing.Size(604, 40);
			this.lblExp2.TabIndex = 2;
			// 
			// MTWizard5
			// 
			this.Controls.Add(this.lblExp1);
			this.Controls.Add(this.txtInp1);
			this.Controls.Add(this.lblExp2);
			this.Name = "MTWizard5";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
