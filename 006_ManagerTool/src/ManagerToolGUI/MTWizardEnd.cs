/*
 * End page that reports the wizard outcome. Initialize switches Next to completion mode, hides
 * Back and Cancel, and shows the saved result. A caller can call WizardResult again with 1 or 2 to
 * change the middle line. Completion hides the page and calls _dgtfrmEnd with false.
 */
using System;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// ウィザードの終了画面
	/// </summary>
	public class MTWizardEnd : MTWizardBaseForm
	{
		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.Label lblExp3;

		public MTWizardEnd()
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
			NextBtnChange();
			ModeChenge();
			BackBtnNon();
			CancelBtnNon();
			WizardResult(0);
		}

		/// <summary>
		/// 終了画面の結果表示
		/// </summary>
		/// <param name="intResult">0:保存した, 1:キャンセルした, 2:保存に失敗した</param>
		public void WizardResult(int intResult)
		{
			lblExp1.Text = Gloss.GetDataString(1315);
			// Any value other than 1 or 2, for example 5, falls to the saved message.
			switch (intResult)
			{
				case 1:
					// On cancel the middle line is blank, while the heading and the closing line
					// are still shown.
					lblExp2.Text = string.Empty;
					break;
				case 2:
					lblExp2.Text = Gloss.GetDataString(1318);
					break;
				default:
					lblExp2.Text = Gloss.GetDataString(1331);
					break;
			}
			lblExp3.Text = Gloss.GetDataString(1332);
		}

		/// <summary>
		/// 完了：ウィザードを終える
		/// </summary>
		private void btnNex_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			if (_dgtfrmEnd != null)
			{
				// Passes false, unlike the confirmation page, which passes true to request the
				// save.
				_dgtfrmEnd(false);
			}
		}

		private void InitializeComponent()
		{
			this.lblExp1 = new System.Windows.Forms.Label();
			this.lblExp2 = new System.Windows.Forms.Label();
			this.lblExp3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
			// 
			// lblExp1
			// 
			this.lblExp1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp1.Location = new System.Drawing.Point(170, 30);
			this.lblExp1.Name = "lblExp1";
			this.lblExp1.Size = new System.Drawing.Size(470, 40);
			this.lblExp1.TabIndex = 0;
			// 
			// lblExp2
			// 
			this.lblExp2.Location = new System.Drawing.Point(170, 90);
			this.lblExp2.Name = "lblExp2";
			this.lblExp2.Size = new System.Drawing.Size(470, 60);
			this.lblExp2.TabIndex = 1;
			// 
			// lblExp3
			// 
			this.lblExp3.Location = new System.Drawing.Point(170, 330);
			this.lblExp3.Name = "lblExp3";
			this.lblExp3.Size = new System.Drawing.Size(470, 40);
			this.lblExp3.TabIndex = 2;
			// 
			// MTWizardEnd
			// 
			this.Controls.Add(this.lblExp1);
			this.Controls.Add(this.lblExp2);
			this.Controls.Add(this.lblExp3);
			this.Name = "MTWizardEnd";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
