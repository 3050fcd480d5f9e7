namespace LicenseAccountConsole
{
    partial class LAFrmConsole
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合はtrue、破棄されない場合はfalse。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LAFrmConsole));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treeView = new System.Windows.Forms.TreeView();
            this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
            this.lvwAccount = new System.Windows.Forms.ListView();
            this.colAccountName = new System.Windows.Forms.ColumnHeader();
            this.colPCName = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colAccessDate = new System.Windows.Forms.ColumnHeader();
            this.colAccountModuleName = new System.Windows.Forms.ColumnHeader();
            this.ContexMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmsDelAccount = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList32 = new System.Windows.Forms.ImageList(this.components);
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.lvwLicense = new System.Windows.Forms.ListView();
            this.colLicenseKey = new System.Windows.Forms.ColumnHeader();
            this.colLicense = new System.Windows.Forms.ColumnHeader();
            this.colLicenseModuleName = new System.Windows.Forms.ColumnHeader();
            this.colRegistrationDate = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.ContexMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.treeView);
            this.splitContainer.Panel1MinSize = 0;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.lvwAccount);
            this.splitContainer.Panel2.Controls.Add(this.lvwLicense);
            this.splitContainer.Size = new System.Drawing.Size(936, 466);
            this.splitContainer.SplitterDistance = 231;
            this.splitContainer.SplitterWidth = 3;
            this.splitContainer.TabIndex = 0;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.imageListTreeView;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 0;
            this.treeView.Size = new System.Drawing.Size(231, 466);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // imageListTreeView
            // 
            this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
            this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeView.Images.SetKeyName(0, "ApplicationIcon16.png");
            this.imageListTreeView.Images.SetKeyName(1, "005.png");
            this.imageListTreeView.Images.SetKeyName(2, "004.png");
            this.imageListTreeView.Images.SetKeyName(3, "DSSProR5Application.png");
            this.imageListTreeView.Images.SetKeyName(4, "ODMSApplication.png");
            // 
            // lvwAccount
            // 
            this.lvwAccount.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colAccountName,
            this.colPCName,
            this.colStatus,
            this.colAccessDate,
            this.colAccountModuleName});
            this.lvwAccount.ContextMenuStrip = this.ContexMenuStrip;
            this.lvwAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwAccount.LargeImageList = this.imageList32;
            this.lvwAccount.Location = new System.Drawing.Point(0, 0);
            this.lvwAccount.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.lvwAccount.MultiSelect = false;
            this.lvwAccount.Name = "lvwAccount";
            this.lvwAccount.Size = new System.Drawing.Size(702, 466);
            this.lvwAccount.SmallImageList = this.imageList16;
            this.lvwAccount.TabIndex = 1;
            this.lvwAccount.UseCompatibleStateImageBehavior = false;
            this.lvwAccount.View = System.Windows.Forms.View.Details;
            this.lvwAccount.Visible = false;
            this.lvwAccount.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwAccount_ColumnClick);
            this.lvwAccount.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.AccountListViewItemSelectionChanged);
            this.lvwAccount.SelectedIndexChanged += new System.EventHandler(this.lvwAccount_SelectedIndexChanged);
            this.lvwAccount.Click += new System.EventHandler(this.lvwAccount_Click);
            this.lvwAccount.Enter += new System.EventHandler(this.lvwAccount_Enter);
            this.lvwAccount.Leave += new System.EventHandler(this.AccountListViewItemNoSelect);
            // 
            // colAccountName
            // 
            this.colAccountName.Text = "アカウント名";
            this.colAccountName.Width = 160;
            // 
            // colPCName
            // 
            this.colPCName.Text = "PC名";
            this.colPCName.Width = 190;
            // 
            // colStatus
            // 
            this.colStatus.Text = "状態";
            this.colStatus.Width = 90;
            // 
            // colAccessDate
            // 
            this.colAccessDate.Text = "アクセス日時";
            this.colAccessDate.Width = 150;
            // 
            // colAccountModuleName
            // 
            this.colAccountModuleName.Text = "モジュール名";
            this.colAccountModuleName.Width = 130;
            // 
            // ContexMenuStrip
            // 
            this.ContexMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmsDelAccount});
            this.ContexMenuStrip.Name = "cmsDelAccount";
            this.ContexMenuStrip.Size = new System.Drawing.Size(149, 26);
            // 
            // cmsDelAccount
            // 
            this.cmsDelAccount.Enabled = false;
            this.cmsDelAccount.Name = "cmsDelAccount";
            this.cmsDelAccount.Size = new System.Drawing.Size(148, 22);
            this.cmsDelAccount.Text = "アカウントの削除";
            this.cmsDelAccount.Click += new System.EventHandler(this.cmsDelAccount_Click);
            // 
            // imageList32
            // 
            this.imageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
            this.imageList32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList32.Images.SetKeyName(0, "LicneseKey.png");
            this.imageList32.Images.SetKeyName(1, "011_Author32.png");
            this.imageList32.Images.SetKeyName(2, "012_Typist32.png");
            // 
            // imageList16
            // 
            this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
            this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16.Images.SetKeyName(0, "005.png");
            this.imageList16.Images.SetKeyName(1, "011_Author.png");
            this.imageList16.Images.SetKeyName(2, "012_Typist.png");
            // 
            // lvwLicense
            // 
            this.lvwLicense.AllowDrop = true;
            this.lvwLicense.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colLicenseKey,
            this.colLicense,
            this.colLicenseModuleName,
            this.colRegistrationDate});
            this.lvwLicense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwLicense.LargeImageList = this.imageList32;
            this.lvwLicense.Location = new System.Drawing.Point(0, 0);
            this.lvwLicense.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.lvwLicense.Name = "lvwLicense";
            this.lvwLicense.Size = new System.Drawing.Size(702, 466);
            this.lvwLicense.SmallImageList = this.imageList16;
            this.lvwLicense.TabIndex = 0;
            this.lvwLicense.UseCompatibleStateImageBehavior = false;
            this.lvwLicense.View = System.Windows.Forms.View.Details;
            this.lvwLicense.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwLicense_ColumnClick);
            this.lvwLicense.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwLicense_DragDrop);
            this.lvwLicense.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvwLicense_DragEnter);
            // 
            // colLicenseKey
            // 
            this.colLicenseKey.Text = "ライセンスキー";
            this.colLicenseKey.Width = 200;
            // 
            // colLicense
            // 
            this.colLicense.Text = "ライセンス数";
            this.colLicense.Width = 130;
            // 
            // colLicenseModuleName
            // 
            this.colLicenseModuleName.Text = "モジュール名";
            this.colLicenseModuleName.Width = 160;
            // 
            // colRegistrationDate
            // 
            this.colRegistrationDate.Text = "登録日時";
            this.colRegistrationDate.Width = 160;
            // 
            // LAFrmConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(936, 466);
            this.Controls.Add(this.splitContainer);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "LAFrmConsole";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Resize += new System.EventHandler(this.LAFrmConsole_Resize);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ContexMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.ListView lvwAccount;
        public System.Windows.Forms.ListView lvwLicense;
        public System.Windows.Forms.ToolStripMenuItem cmsDelAccount;
        private System.Windows.Forms.ColumnHeader colLicenseKey;
        private System.Windows.Forms.ColumnHeader colLicense;
        private System.Windows.Forms.ColumnHeader colRegistrationDate;
        private System.Windows.Forms.ColumnHeader colAccountName;
        private System.Windows.Forms.ColumnHeader colPCName;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colAccessDate;
        private System.Windows.Forms.ImageList imageListTreeView;
        private System.Windows.Forms.ImageList imageList16;
        private System.Windows.Forms.ImageList imageList32;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ColumnHeader colAccountModuleName;
        private System.Windows.Forms.ColumnHeader colLicenseModuleName;
        private System.Windows.Forms.ContextMenuStrip ContexMenuStrip;

        private System.ComponentModel.BackgroundWorker _bgWorker;
        private LAProgressDialog _progressDlg;
    }
}
