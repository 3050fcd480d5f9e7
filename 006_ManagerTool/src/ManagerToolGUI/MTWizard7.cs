/*
 * Confirmation page that comes before the end screen. Initialize turns Next into a completion
 * button and sets the texts, applying the same R6 layout reduction as the other pages. Completion
 * hides the page, runs the _dgtfrmEnd(true) save callback, and then navigates with 1. Back
 * navigates with -1, or with -2 when profiles are local on R6. A confirmed Cancel navigates with
 * 0.
 */
using System;
using System.Windows.Forms;
using ManagerTool.Common.Wrap;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// 設定内容の確認画面（完了ボタンでMSTを保存する）
	/// </summary>
	public class MTWizard7 : MTWizardBaseForm
	{
		private System.Windows.Forms.Label lblExp1;

		public MTWizard7()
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
			// 次へは「完了」
			NextBtnChange();
			SetTopName(Gloss.GetDataString(1313));
			lblExp1.Text = Gloss.GetDataString(1314);
			if (this.clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
			{
				// リポジトリR6用の画面調整
				this.pnlTop.Height -= TOP_PANEL_REDUCE;
				this.pnlUnder.Height -= BOTTOM_PANEL_REDUCE;
				this.btnCan.Top -= BUTTON_MOVE_TO_TOP;
				this.btnNex.Top -= BUTTON_MOVE_TO_TOP;
				this.btnBak.Top -= BUTTON_MOVE_TO_TOP;
			}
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
		/// 完了：MSTを保存して終了画面へ。戻る：前の画面へ
		/// （R6でプロファイルをローカル管理する場合はリポジトリ画面を飛ばす）
		/// </summary>
		private void btnNex_Click(object sender, System.EventArgs e)
		{
			if (_dgtbtnNextForm == null)
			{
				return;
			}
			// The page is hidden before the save callback runs, so it is not visible while saving.
			this.Hide();
			if (((Button)sender).Name == btnNex.Name)
			{
				// 保存に失敗すると終了画面（保存失敗）が表示され、次の画面送りは範囲外になる
				if (_dgtfrmEnd != null)
				{
					_dgtfrmEnd(true);
				}
				_dgtbtnNextForm(this.Location, 1);
			}
			else
			{
				// A missing _dgtProfileLocal delegate counts as not local.
				bool blnLocal = (_dgtProfileLocal != null) && _dgtProfileLocal();
				// Example: a local profile on R6 gives -2, which steps back two pages; any other
				// combination gives -1.
				_dgtbtnNextForm(this.Location, (blnLocal && this.clsRepository.emRepositoryVer == RepositoryVer.VER_R6) ? -2 : -1);
			}
		}

		private void InitializeComponent()
		{
			this.lblExp1 = new System.Windows.Forms.Label();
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
			this.lblExp1.Size = new System.Drawing.Size(604, 60);
			this.lblExp1.TabIndex = 0;
			// 
			// MTWizard7
			// 
			this.Controls.Add(this.lblExp1);
			this.Name = "MTWizard7";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
