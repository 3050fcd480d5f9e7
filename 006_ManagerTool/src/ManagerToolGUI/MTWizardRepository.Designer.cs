namespace ManagerTool.ManagerToolGUI
{
	partial class MTWizardRepository
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblExp1 = new System.Windows.Forms.Label();
			this.rdoUseFolder = new System.Windows.Forms.RadioButton();
			this.lblExp2 = new System.Windows.Forms.Label();
			this.rdoUseService = new System.Windows.Forms.RadioButton();
			this.lblAddress = new System.Windows.Forms.Label();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtFolderPath = new System.Windows.Forms.TextBox();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
			this.pnlUnder.SuspendLayout();
			this.SuspendLayout();
			// 
			// picImage
			// 
			this.picImage.Location = new System.Drawing.Point(0, 0);
			this.picImage.Size = new System.Drawing.Size(151, 382);
			// 
			// btnCan
			// 
			this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
			// 
			// btnNex
			// 
			this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
			// 
			// btnBak
			// 
			this.btnBak.Click += new System.EventHandler(this.btnNex_Click);
			// 
			// pnlUnder
			// 
			this.pnlUnder.Location = new System.Drawing.Point(151, 327);
			this.pnlUnder.Size = new System.Drawing.Size(509, 55);
			// 
			// pnlTop
			// 
			this.pnlTop.Location = new System.Drawing.Point(151, 0);
			this.pnlTop.Size = new System.Drawing.Size(509, 71);
			// 
			// lblExp1
			// 
			this.lblExp1.AutoEllipsis = true;
			this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp1.Location = new System.Drawing.Point(20, 71);
			this.lblExp1.Name = "lblExp1";
			this.lblExp1.Size = new System.Drawing.Size(604, 49);
			this.lblExp1.TabIndex = 0;
			this.lblExp1.Text = "レポジトリの種類と、ロケーションを指定してください。";
			// 
			// rdoUseFolder
			// 
			this.rdoUseFolder.AutoSize = true;
			this.rdoUseFolder.Checked = true;
			this.rdoUseFolder.Location = new System.Drawing.Point(23, 121);
			this.rdoUseFolder.Name = "rdoUseFolder";
			this.rdoUseFolder.Size = new System.Drawing.Size(136, 19);
			this.rdoUseFolder.TabIndex = 1;
			this.rdoUseFolder.TabStop = true;
			this.rdoUseFolder.Text = "共有フォルダを使用する";
			this.rdoUseFolder.UseVisualStyleBackColor = true;
			this.rdoUseFolder.CheckedChanged += new System.EventHandler(this.rdoLocal_CheckedChanged);
			// 
			// lblExp2
			// 
			this.lblExp2.AutoEllipsis = true;
			this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblExp2.Location = new System.Drawing.Point(38, 140);
			this.lblExp2.Name = "lblExp2";
			this.lblExp2.Size = new System.Drawing.Size(575, 34);
			this.lblExp2.TabIndex = 2;
			this.lblExp2.Text = "Location of repository:";
			// 
			// rdoUseService
			// 
			this.rdoUseService.AutoSize = true;
			this.rdoUseService.Location = new System.Drawing.Point(23, 217);
			this.rdoUseService.Name = "rdoUseService";
			this.rdoUseService.Size = new System.Drawing.Size(158, 19);
			this.rdoUseService.TabIndex = 5;
			this.rdoUseService.Text = "レポジトリサービスに接続する";
			this.rdoUseService.UseVisualStyleBackColor = true;
			// 
			// lblAddress
			// 
			this.lblAddress.AutoEllipsis = true;
			this.lblAddress.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAddress.Location = new System.Drawing.Point(35, 239);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(107, 27);
			this.lblAddress.TabIndex = 6;
			this.lblAddress.Text = "Address:";
			// 
			// lblPort
			// 
			this.lblPort.AutoSize = true;
			this.lblPort.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPort.Location = new System.Drawing.Point(35, 281);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(36, 16);
			this.lblPort.TabIndex = 8;
			this.lblPort.Text = "Port:";
			// 
			// txtFolderPath
			// 
			this.txtFolderPath.Enabled = false;
			this.txtFolderPath.Location = new System.Drawing.Point(41, 165);
			this.txtFolderPath.MaxLength = 260;
			this.txtFolderPath.Name = "txtFolderPath";
			this.txtFolderPath.Size = new System.Drawing.Size(494, 21);
			this.txtFolderPath.TabIndex = 3;
			// 
			// txtAddress
			// 
			this.txtAddress.Enabled = false;
			this.txtAddress.Location = new System.Drawing.Point(148, 242);
			this.txtAddress.MaxLength = 260;
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(278, 21);
			this.txtAddress.TabIndex = 7;
			// 
			// txtPort
			// 
			this.txtPort.Enabled = false;
			this.txtPort.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.txtPort.Location = new System.Drawing.Point(148, 276);
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(65, 21);
			this.txtPort.TabIndex = 9;
			this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
			this.txtPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPort_KeyPress);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(540, 163);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(30, 25);
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// MTWizardRepository
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(660, 382);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.txtFolderPath);
			this.Controls.Add(this.rdoUseService);
			this.Controls.Add(this.rdoUseFolder);
			this.Controls.Add(this.lblExp2);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.lblExp1);
			this.Name = "MTWizardRepository";
			this.Controls.SetChildIndex(this.picImage, 0);
			this.Controls.SetChildIndex(this.pnlUnder, 0);
			this.Controls.SetChildIndex(this.pnlTop, 0);
			this.Controls.SetChildIndex(this.lblExp1, 0);
			this.Controls.SetChildIndex(this.lblAddress, 0);
			this.Controls.SetChildIndex(this.lblPort, 0);
			this.Controls.SetChildIndex(this.lblExp2, 0);
			this.Controls.SetChildIndex(this.rdoUseFolder, 0);
			this.Controls.SetChildIndex(this.rdoUseService, 0);
			this.Controls.SetChildIndex(this.txtFolderPath, 0);
			this.Controls.SetChildIndex(this.txtAddress, 0);
			this.Controls.SetChildIndex(this.txtPort, 0);
			this.Controls.SetChildIndex(this.btnBrowse, 0);
			((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
			this.pnlUnder.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblExp1;
		private System.Windows.Forms.RadioButton rdoUseFolder;
		private System.Windows.Forms.Label lblExp2;
		private System.Windows.Forms.RadioButton rdoUseService;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtFolderPath;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Button btnBrowse;
	}
}
