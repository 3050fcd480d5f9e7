namespace LicenseAccountConsole
{
    partial class LAFrmVersionInfo
    {
        /// <summary>
        /// 必要なデザイナー変数です。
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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LAFrmVersionInfo));
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlLicense = new System.Windows.Forms.Panel();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.lblUserID = new System.Windows.Forms.Label();
            this.grpWarning = new System.Windows.Forms.GroupBox();
            this.lblWarningDetail = new System.Windows.Forms.Label();
            this.lblWarning = new System.Windows.Forms.Label();
            this.lblModuleName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblDetailTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.pnlLicense.SuspendLayout();
            this.grpWarning.SuspendLayout();
            this.SuspendLayout();
            // 
            // picIcon
            // 
            this.picIcon.Image = global::LicenseAccountConsole.Properties.Resources._001_32;
            this.picIcon.Location = new System.Drawing.Point(29, 31);
            this.picIcon.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(37, 40);
            this.picIcon.TabIndex = 0;
            this.picIcon.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(402, 31);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(86, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pnlLicense
            // 
            this.pnlLicense.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlLicense.Controls.Add(this.lblCompanyName);
            this.pnlLicense.Controls.Add(this.lblUserID);
            this.pnlLicense.Location = new System.Drawing.Point(16, 128);
            this.pnlLicense.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlLicense.Name = "pnlLicense";
            this.pnlLicense.Size = new System.Drawing.Size(472, 58);
            this.pnlLicense.TabIndex = 2;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.AutoSize = true;
            this.lblCompanyName.Location = new System.Drawing.Point(3, 15);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(292, 15);
            this.lblCompanyName.TabIndex = 9;
            this.lblCompanyName.Text = "Company name :!!Pending!! Minoza Imaging Corp.";
            //
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(91, 48);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(89, 15);
            this.lblVersion.TabIndex = 5;
            this.lblVersion.Text = "Version 1.0.0.0";
            // 
            // lblUserID
            // 
            this.lblUserID.AutoSize = true;
            this.lblUserID.Location = new System.Drawing.Point(3, 0);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Size = new System.Drawing.Size(111, 15);
            this.lblUserID.TabIndex = 8;
            this.lblUserID.Text = "User ID :12345678";
            // 
            // grpWarning
            // 
            this.grpWarning.Controls.Add(this.lblWarningDetail);
            this.grpWarning.Controls.Add(this.lblWarning);
            this.grpWarning.Location = new System.Drawing.Point(16, 194);
            this.grpWarning.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpWarning.Name = "grpWarning";
            this.grpWarning.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpWarning.Size = new System.Drawing.Size(472, 103);
            this.grpWarning.TabIndex = 3;
            this.grpWarning.TabStop = false;
            // 
            // lblWarningDetail
            // 
            this.lblWarningDetail.AutoEllipsis = true;
            this.lblWarningDetail.Location = new System.Drawing.Point(75, 19);
            this.lblWarningDetail.Name = "lblWarningDetail";
            this.lblWarningDetail.Size = new System.Drawing.Size(359, 80);
            this.lblWarningDetail.TabIndex = 11;
            this.lblWarningDetail.Text = resources.GetString("lblWarningDetail.Text");
            //
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.Location = new System.Drawing.Point(10, 19);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(56, 15);
            this.lblWarning.TabIndex = 10;
            this.lblWarning.Text = "Warning:\r\n";
            this.lblWarning.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblModuleName
            // 
            this.lblModuleName.AutoSize = true;
            this.lblModuleName.Location = new System.Drawing.Point(91, 18);
            this.lblModuleName.Name = "lblModuleName";
            this.lblModuleName.Size = new System.Drawing.Size(102, 15);
            this.lblModuleName.TabIndex = 4;
            this.lblModuleName.Text = "License Manager";
            // 
            // lblCopyright
            // 
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.Location = new System.Drawing.Point(91, 78);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(292, 15);
            this.lblCopyright.TabIndex = 6;
            this.lblCopyright.Text = "Copyright(C) 2008- MINOZA IMAGING CORP.";
            // 
            // lblDetailTitle
            // 
            this.lblDetailTitle.AutoSize = true;
            this.lblDetailTitle.Location = new System.Drawing.Point(27, 109);
            this.lblDetailTitle.Name = "lblDetailTitle";
            this.lblDetailTitle.Size = new System.Drawing.Size(161, 15);
            this.lblDetailTitle.TabIndex = 7;
            this.lblDetailTitle.Text = "This products is licensed to:";
            // 
            // LAFrmVersionInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(500, 310);
            this.Controls.Add(this.lblDetailTitle);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblModuleName);
            this.Controls.Add(this.grpWarning);
            this.Controls.Add(this.pnlLicense);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.picIcon);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LAFrmVersionInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Manager Version";
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.pnlLicense.ResumeLayout(false);
            this.pnlLicense.PerformLayout();
            this.grpWarning.ResumeLayout(false);
            this.grpWarning.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel pnlLicense;
        private System.Windows.Forms.GroupBox grpWarning;
        private System.Windows.Forms.Label lblModuleName;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblDetailTitle;
        private System.Windows.Forms.Label lblUserID;
        private System.Windows.Forms.Label lblCompanyName;
        private System.Windows.Forms.Label lblWarning;
        private System.Windows.Forms.Label lblWarningDetail;
    }
}
