/*
 * Shows the opening page of a wizard: Initialize sets the language, fills three labels with
 * localized strings chosen by repository version, and in VER_R6 also shifts the controls and swaps
 * the image. Next and Cancel pass the window location to the callback in _dgtbtnNextForm, with 1
 * for next or 0 for exit, then hide the form.
 */
namespace ManagerTool.ManagerToolGUI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using ManagerTool.Common.Wrap;
	using ManagerTool.Properties;

	public class MTWizardStart : MTWizardBaseForm
	{
		/// <summary>
		/// Pixels that each explanation label shifts left in the VER_R6 layout.
		/// </summary>
		private const int CONTROL_MOVE_TO_LEFT = 15;

		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.Label lblExp3;
		
		private System.ComponentModel.IContainer components;

		public MTWizardStart()
		{
			InitializeComponent();
		}

		public void Initialize(string strLang)
		{
			Language = strLang;
			initText();
			ModeChenge();
			BackBtnNon();

			// Control 位置調整
			if (clsRepository.emRepositoryVer == RepositoryVer.VER_R6) {
				// The bottom panel shrinks by 8, and the three buttons rise by 4, half of that
				// shrink.
				this.pnlUnder.Height = this.pnlUnder.Height - 8;
				this.btnCan.Top = this.btnCan.Top - 4;
				this.btnNex.Top = this.btnNex.Top - 4;
				this.btnBak.Top = this.btnBak.Top - 4;

				this.lblExp1.Text = Gloss.GetDataString(1261);
				this.lblExp2.Text = Gloss.GetDataString(1262);
				// 左へ移動
				this.lblExp1.Left = this.lblExp1.Left - CONTROL_MOVE_TO_LEFT;
				this.lblExp2.Left = this.lblExp2.Left - CONTROL_MOVE_TO_LEFT;
				this.lblExp3.Left = this.lblExp3.Left - CONTROL_MOVE_TO_LEFT;

				// 画像変更
				this.picImage.BackgroundImage = Resources.ODMS_MST_Customization_Wizard;
			}
			else {
				this.lblExp1.Text = Gloss.GetDataString(1259);
				this.lblExp2.Text = Gloss.GetDataString(1260);
			}
			this.lblExp3.Text = Gloss.GetDataString(1263);
		}

		private void btnCan_Click(object sender, System.EventArgs e)
		{
			// 終了するか確認メッセージを表示
			if (MessageBox.Show(Gloss.GetDataString(1323), Gloss.GetDataString(1254),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				// Answering No keeps the form open and skips the callback.
				return;
			}

			// 左ボタンコールバック実行
			if (_dgtbtnNextForm != null)
			{
				// 終了
				_dgtbtnNextForm(this.Location, 0);
			}

			// 自信を非表示にする。
			this.Hide();
		}

		/// <summary>
		/// Unlike Cancel, this hides the form only when a callback is set, so with none the click
		/// does nothing.
		/// </summary>
		private void btnNex_Click(object sender, System.EventArgs e)
		{
			//右ボタンコールバック実行
			if (_dgtbtnNextForm != null)
			{
				//次の画面を呼ぶ
				_dgtbtnNextForm(this.Location, 1);

				// 自信を非表示にする。
				this.Hide();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Initialize replaces the label text set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblExp1 = new System.Windows.Forms.Label();
			this.lblExp2 = new System.Windows.Forms.Label();
			this.lblExp3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCan
			// 
			this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
			// 
			// btnNex
			// 
			this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
			// 
			// lblExp1
			// 
			this.lblExp1.AutoSize = true;
			this.lblExp1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp1.Location = new System.Drawing.Point(194, 25);
			this.lblExp1.Name = "lblExp1";
			this.lblExp1.Size = new System.Drawing.Size(297, 19);
			this.lblExp1.TabIndex = 3;
			this.lblExp1.Text = "Customize Installation Wizard へようこそ";
			// 
			// lblExp2
			// 
			this.lblExp2.AutoEllipsis = true;
			this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp2.Location = new System.Drawing.Point(195, 102);
			this.lblExp2.Name = "lblExp2";
			this.lblExp2.Size = new System.Drawing.Size(446, 141);
			this.lblExp2.TabIndex = 4;
			this.lblExp2.Text = "このウィザードでは DSS Player Pro R5 Installer 向けの Windows Installer\r\nTransform" +
				"(MSTファイル)を作成できます。MSTファイルを作成することにより、DSS\r\nPlayer Pro R5" +
				" をネットワーク経由でサイレントインストールを行う時のインストーラの\r\n動作をカスタマイズできます。\r\n";
			// 
			// lblExp3
			// 
			this.lblExp3.AutoEllipsis = true;
			this.lblExp3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp3.Location = new System.Drawing.Point(195, 256);
			this.lblExp3.Name = "lblExp3";
			this.lblExp3.Size = new System.Drawing.Size(446, 68);
			this.lblExp3.TabIndex = 4;
			this.lblExp3.Text = "続行するには〔Next〕をクリックしてください。";
			// 
			// MTWizardStart
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(660, 382);
			this.Controls.Add(this.lblExp3);
			this.Controls.Add(this.lblExp2);
			this.Controls.Add(this.lblExp1);
			this.Name = "MTWizardStart";
			this.Controls.SetChildIndex(this.lblExp1, 0);
			this.Controls.SetChildIndex(this.lblExp2, 0);
			this.Controls.SetChildIndex(this.lblExp3, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
