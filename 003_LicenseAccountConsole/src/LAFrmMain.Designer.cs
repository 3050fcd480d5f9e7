namespace LicenseAccountConsole
{
    partial class LAFrmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LAFrmMain));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.FileTSItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FileLR = new System.Windows.Forms.ToolStripMenuItem();
            this.FileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.FileOption = new System.Windows.Forms.ToolStripMenuItem();
            this.SecuritytoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.FileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionTMItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDelAccount = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ActionRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewTSItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewAllUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewOnlineUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewOfflineUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ViewLargeIcons = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewSmallIcons = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewList = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewDetail = new System.Windows.Forms.ToolStripMenuItem();
            this.WindowTSItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WindowNewWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.WindowCascade = new System.Windows.Forms.ToolStripMenuItem();
            this.WindowTH = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpTSItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpContents = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.HelpInputSerial = new System.Windows.Forms.ToolStripMenuItem();
            this.legalNoticeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trademarksMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thirdPartySoftwareMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpAboutLicense = new System.Windows.Forms.ToolStripMenuItem();
            this.WindowArrangeIcons = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.TSbtnBack = new System.Windows.Forms.ToolStripButton();
            this.TSbtnForward = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.TSbtnShowHideSwitch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.TSbtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.TSbtnExportList = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.TSbtnHelp = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.Statuslbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileTSItem,
            this.ActionTMItem,
            this.ViewTSItem,
            this.WindowTSItem,
            this.HelpTSItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(980, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip1";
            // 
            // FileTSItem
            // 
            this.FileTSItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileLR,
            this.FileExport,
            this.toolStripSeparator1,
            this.FileOption,
            this.SecuritytoolStripMenuItem,
            this.toolStripSeparator8,
            this.FileExit});
            this.FileTSItem.Name = "FileTSItem";
            this.FileTSItem.Size = new System.Drawing.Size(51, 20);
            this.FileTSItem.Text = "ファイル";
            this.FileTSItem.DropDownOpened += new System.EventHandler(this.FileTSItem_DropDownOpened);
            // 
            // FileLR
            // 
            this.FileLR.Name = "FileLR";
            this.FileLR.Size = new System.Drawing.Size(171, 22);
            this.FileLR.Text = "&License Registraion";
            this.FileLR.Click += new System.EventHandler(this.FileLR_Click);
            // 
            // FileExport
            // 
            this.FileExport.Image = ((System.Drawing.Image)(resources.GetObject("FileExport.Image")));
            this.FileExport.Name = "FileExport";
            this.FileExport.Size = new System.Drawing.Size(171, 22);
            this.FileExport.Text = "E&xport List...";
            this.FileExport.Click += new System.EventHandler(this.FileExport_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(168, 6);
            // 
            // FileOption
            // 
            this.FileOption.Name = "FileOption";
            this.FileOption.Size = new System.Drawing.Size(171, 22);
            this.FileOption.Text = "&Options...";
            this.FileOption.Click += new System.EventHandler(this.FileOption_Click);
            // 
            // SecuritytoolStripMenuItem
            // 
            this.SecuritytoolStripMenuItem.Name = "SecuritytoolStripMenuItem";
            this.SecuritytoolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.SecuritytoolStripMenuItem.Click += new System.EventHandler(this.SecuritytoolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(168, 6);
            // 
            // FileExit
            // 
            this.FileExit.Name = "FileExit";
            this.FileExit.Size = new System.Drawing.Size(171, 22);
            this.FileExit.Text = "&Exit";
            this.FileExit.Click += new System.EventHandler(this.FileExit_Click);
            // 
            // ActionTMItem
            // 
            this.ActionTMItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ActionDelAccount,
            this.toolStripSeparator3,
            this.ActionRefresh});
            this.ActionTMItem.Name = "ActionTMItem";
            this.ActionTMItem.Size = new System.Drawing.Size(41, 20);
            this.ActionTMItem.Text = "操作";
            // 
            // ActionDelAccount
            // 
            this.ActionDelAccount.Enabled = false;
            this.ActionDelAccount.Name = "ActionDelAccount";
            this.ActionDelAccount.Size = new System.Drawing.Size(147, 22);
            this.ActionDelAccount.Text = "&Delete account";
            this.ActionDelAccount.Click += new System.EventHandler(this.ActionDelAccount_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(144, 6);
            // 
            // ActionRefresh
            // 
            this.ActionRefresh.Image = ((System.Drawing.Image)(resources.GetObject("ActionRefresh.Image")));
            this.ActionRefresh.Name = "ActionRefresh";
            this.ActionRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.ActionRefresh.Size = new System.Drawing.Size(147, 22);
            this.ActionRefresh.Text = "Refresh";
            this.ActionRefresh.Click += new System.EventHandler(this.ActionRefresh_Click);
            // 
            // ViewTSItem
            // 
            this.ViewTSItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewAllUsers,
            this.ViewOnlineUsers,
            this.ViewOfflineUsers,
            this.toolStripSeparator2,
            this.ViewLargeIcons,
            this.ViewSmallIcons,
            this.ViewList,
            this.ViewDetail});
            this.ViewTSItem.Name = "ViewTSItem";
            this.ViewTSItem.Size = new System.Drawing.Size(41, 20);
            this.ViewTSItem.Text = "表示";
            // 
            // ViewAllUsers
            // 
            this.ViewAllUsers.Name = "ViewAllUsers";
            this.ViewAllUsers.Size = new System.Drawing.Size(144, 22);
            this.ViewAllUsers.Text = "&All Users";
            this.ViewAllUsers.Click += new System.EventHandler(this.ViewAllUsers_Click);
            // 
            // ViewOnlineUsers
            // 
            this.ViewOnlineUsers.Name = "ViewOnlineUsers";
            this.ViewOnlineUsers.Size = new System.Drawing.Size(144, 22);
            this.ViewOnlineUsers.Text = "O&n-line Users";
            this.ViewOnlineUsers.Click += new System.EventHandler(this.ViewOnlineUsers_Click);
            // 
            // ViewOfflineUsers
            // 
            this.ViewOfflineUsers.Name = "ViewOfflineUsers";
            this.ViewOfflineUsers.Size = new System.Drawing.Size(144, 22);
            this.ViewOfflineUsers.Text = "O&ff-line Users";
            this.ViewOfflineUsers.Click += new System.EventHandler(this.ViewOfflineUsers_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(141, 6);
            // 
            // ViewLargeIcons
            // 
            this.ViewLargeIcons.Name = "ViewLargeIcons";
            this.ViewLargeIcons.Size = new System.Drawing.Size(144, 22);
            this.ViewLargeIcons.Text = "Lar&ge Icons";
            this.ViewLargeIcons.Click += new System.EventHandler(this.ViewLargeIcons_Click);
            // 
            // ViewSmallIcons
            // 
            this.ViewSmallIcons.Name = "ViewSmallIcons";
            this.ViewSmallIcons.Size = new System.Drawing.Size(144, 22);
            this.ViewSmallIcons.Text = "S&mall Icons";
            this.ViewSmallIcons.Click += new System.EventHandler(this.ViewSmallIcons_Click);
            // 
            // ViewList
            // 
            this.ViewList.Name = "ViewList";
            this.ViewList.Size = new System.Drawing.Size(144, 22);
            this.ViewList.Text = "&List";
            this.ViewList.Click += new System.EventHandler(this.ViewList_Click);
            // 
            // ViewDetail
            // 
            this.ViewDetail.Name = "ViewDetail";
            this.ViewDetail.Size = new System.Drawing.Size(144, 22);
            this.ViewDetail.Text = "&Detail";
            this.ViewDetail.Click += new System.EventHandler(this.ViewDetail_Click);
            // 
            // WindowTSItem
            // 
            this.WindowTSItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.WindowNewWindow,
            this.toolStripSeparator4,
            this.WindowCascade,
            this.WindowTH});
            this.WindowTSItem.Name = "WindowTSItem";
            this.WindowTSItem.Size = new System.Drawing.Size(60, 20);
            this.WindowTSItem.Text = "ウィンドウ";
            // 
            // WindowNewWindow
            // 
            this.WindowNewWindow.Name = "WindowNewWindow";
            this.WindowNewWindow.ShortcutKeyDisplayString = "";
            this.WindowNewWindow.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.WindowNewWindow.Size = new System.Drawing.Size(173, 22);
            this.WindowNewWindow.Text = "&New Window";
            this.WindowNewWindow.Click += new System.EventHandler(this.WindowNewWindow_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(170, 6);
            // 
            // WindowCascade
            // 
            this.WindowCascade.Name = "WindowCascade";
            this.WindowCascade.Size = new System.Drawing.Size(173, 22);
            this.WindowCascade.Text = "&Cascade";
            this.WindowCascade.Click += new System.EventHandler(this.WindowCascade_Click);
            // 
            // WindowTH
            // 
            this.WindowTH.Name = "WindowTH";
            this.WindowTH.Size = new System.Drawing.Size(173, 22);
            this.WindowTH.Text = "&Tile Horizontally";
            this.WindowTH.Click += new System.EventHandler(this.WindowTH_Click);
            // 
            // HelpTSItem
            // 
            this.HelpTSItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpContents,
            this.toolStripSeparator9,
            this.HelpInputSerial,
            this.legalNoticeMenuItem,
            this.HelpAboutLicense});
            this.HelpTSItem.Name = "HelpTSItem";
            this.HelpTSItem.Size = new System.Drawing.Size(46, 20);
            this.HelpTSItem.Text = "ヘルプ";
            // 
            // HelpContents
            // 
            this.HelpContents.Image = ((System.Drawing.Image)(resources.GetObject("HelpContents.Image")));
            this.HelpContents.Name = "HelpContents";
            this.HelpContents.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.HelpContents.Size = new System.Drawing.Size(190, 22);
            this.HelpContents.Text = "&Contents";
            this.HelpContents.Click += new System.EventHandler(this.HelpContents_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(187, 6);
            // 
            // HelpInputSerial
            // 
            this.HelpInputSerial.Name = "HelpInputSerial";
            this.HelpInputSerial.Size = new System.Drawing.Size(190, 22);
            this.HelpInputSerial.Text = "&Input Serial Number";
            this.HelpInputSerial.Click += new System.EventHandler(this.HelpInputSerial_Click);
            // 
            // legalNoticeMenuItem
            // 
            this.legalNoticeMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trademarksMenuItem,
            this.thirdPartySoftwareMenuItem});
            this.legalNoticeMenuItem.Name = "legalNoticeMenuItem";
            this.legalNoticeMenuItem.Size = new System.Drawing.Size(190, 22);
            // 
            // trademarksMenuItem
            // 
            this.trademarksMenuItem.Name = "trademarksMenuItem";
            this.trademarksMenuItem.Size = new System.Drawing.Size(65, 22);
            this.trademarksMenuItem.Click += new System.EventHandler(this.trademarksMenuItem_Click);
            // 
            // thirdPartySoftwareMenuItem
            // 
            this.thirdPartySoftwareMenuItem.Name = "thirdPartySoftwareMenuItem";
            this.thirdPartySoftwareMenuItem.Size = new System.Drawing.Size(65, 22);
            this.thirdPartySoftwareMenuItem.Click += new System.EventHandler(this.thirdPartySoftwareMenuItem_Click);
            // 
            // HelpAboutLicense
            // 
            this.HelpAboutLicense.Name = "HelpAboutLicense";
            this.HelpAboutLicense.Size = new System.Drawing.Size(190, 22);
            this.HelpAboutLicense.Text = "&About License Manager";
            this.HelpAboutLicense.Click += new System.EventHandler(this.HelpAboutLicense_Click);
            // 
            // WindowArrangeIcons
            // 
            this.WindowArrangeIcons.Name = "WindowArrangeIcons";
            this.WindowArrangeIcons.Size = new System.Drawing.Size(173, 22);
            this.WindowArrangeIcons.Text = "Arrange &Icons";
            this.WindowArrangeIcons.Click += new System.EventHandler(this.WindowArrangeIcons_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(22, 22);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSbtnBack,
            this.TSbtnForward,
            this.toolStripSeparator5,
            this.TSbtnShowHideSwitch,
            this.toolStripSeparator6,
            this.TSbtnRefresh,
            this.TSbtnExportList,
            this.toolStripSeparator7,
            this.TSbtnHelp});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(980, 29);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // TSbtnBack
            // 
            this.TSbtnBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnBack.Enabled = false;
            this.TSbtnBack.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnBack.Image")));
            this.TSbtnBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnBack.Name = "TSbtnBack";
            this.TSbtnBack.Size = new System.Drawing.Size(26, 26);
            this.TSbtnBack.Text = "BACK";
            this.TSbtnBack.Click += new System.EventHandler(this.TSbtnBack_Click);
            // 
            // TSbtnForward
            // 
            this.TSbtnForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnForward.Enabled = false;
            this.TSbtnForward.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnForward.Image")));
            this.TSbtnForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnForward.Name = "TSbtnForward";
            this.TSbtnForward.Size = new System.Drawing.Size(26, 26);
            this.TSbtnForward.Text = "Forward";
            this.TSbtnForward.Click += new System.EventHandler(this.TSbtnForward_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 29);
            // 
            // TSbtnShowHideSwitch
            // 
            this.TSbtnShowHideSwitch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnShowHideSwitch.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnShowHideSwitch.Image")));
            this.TSbtnShowHideSwitch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnShowHideSwitch.Name = "TSbtnShowHideSwitch";
            this.TSbtnShowHideSwitch.Size = new System.Drawing.Size(26, 26);
            this.TSbtnShowHideSwitch.Text = "Show/Hide Console Tree";
            this.TSbtnShowHideSwitch.Click += new System.EventHandler(this.TSbtnShowHideSwitch_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 29);
            // 
            // TSbtnRefresh
            // 
            this.TSbtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnRefresh.Image")));
            this.TSbtnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnRefresh.Name = "TSbtnRefresh";
            this.TSbtnRefresh.Size = new System.Drawing.Size(26, 26);
            this.TSbtnRefresh.Text = "Refresh";
            this.TSbtnRefresh.Click += new System.EventHandler(this.TSbtnRefresh_Click);
            // 
            // TSbtnExportList
            // 
            this.TSbtnExportList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnExportList.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnExportList.Image")));
            this.TSbtnExportList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnExportList.Name = "TSbtnExportList";
            this.TSbtnExportList.Size = new System.Drawing.Size(26, 26);
            this.TSbtnExportList.Text = "Export List";
            this.TSbtnExportList.Click += new System.EventHandler(this.TSbtnExportList_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 29);
            // 
            // TSbtnHelp
            // 
            this.TSbtnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSbtnHelp.Image = ((System.Drawing.Image)(resources.GetObject("TSbtnHelp.Image")));
            this.TSbtnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSbtnHelp.Name = "TSbtnHelp";
            this.TSbtnHelp.Size = new System.Drawing.Size(26, 26);
            this.TSbtnHelp.Text = "Help";
            this.TSbtnHelp.Click += new System.EventHandler(this.TSbtnHelp_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Statuslbl});
            this.statusStrip1.Location = new System.Drawing.Point(0, 597);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.statusStrip1.Size = new System.Drawing.Size(980, 22);
            this.statusStrip1.TabIndex = 5;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // Statuslbl
            // 
            this.Statuslbl.Name = "Statuslbl";
            this.Statuslbl.Size = new System.Drawing.Size(114, 17);
            this.Statuslbl.Text = "toolStripStatusLabel1";
            // 
            // LAFrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(980, 619);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "LAFrmMain";
            this.MdiChildActivate += new System.EventHandler(this.FrmMain_MdiChildActivate);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem FileTSItem;
        private System.Windows.Forms.ToolStripMenuItem ActionTMItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem FileExit;
        private System.Windows.Forms.ToolStripMenuItem ViewTSItem;
        private System.Windows.Forms.ToolStripMenuItem WindowTSItem;
        private System.Windows.Forms.ToolStripMenuItem HelpTSItem;
        private System.Windows.Forms.ToolStripMenuItem ActionRefresh;
        private System.Windows.Forms.ToolStripMenuItem ViewLargeIcons;
        private System.Windows.Forms.ToolStripMenuItem ViewList;
        private System.Windows.Forms.ToolStripMenuItem ViewDetail;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem WindowNewWindow;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem WindowCascade;
        private System.Windows.Forms.ToolStripMenuItem WindowTH;
        private System.Windows.Forms.ToolStripMenuItem WindowArrangeIcons;
        private System.Windows.Forms.ToolStripMenuItem HelpContents;
        private System.Windows.Forms.ToolStripMenuItem legalNoticeMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trademarksMenuItem;
        private System.Windows.Forms.ToolStripMenuItem thirdPartySoftwareMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpAboutLicense;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton TSbtnShowHideSwitch;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton TSbtnRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton TSbtnHelp;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem ViewSmallIcons;
        public System.Windows.Forms.ToolStripMenuItem ActionDelAccount;
        public System.Windows.Forms.ToolStripMenuItem ViewAllUsers;
        public System.Windows.Forms.ToolStripMenuItem ViewOnlineUsers;
        public System.Windows.Forms.ToolStripMenuItem ViewOfflineUsers;
        public System.Windows.Forms.ToolStripStatusLabel Statuslbl;
        public System.Windows.Forms.ToolStripButton TSbtnExportList;
        public System.Windows.Forms.ToolStripButton TSbtnBack;
        public System.Windows.Forms.ToolStripButton TSbtnForward;
        public System.Windows.Forms.ToolStripMenuItem FileLR;
        public System.Windows.Forms.ToolStripMenuItem FileExport;
        private System.Windows.Forms.ToolStripMenuItem FileOption;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem HelpInputSerial;
        private System.Windows.Forms.ToolStripMenuItem SecuritytoolStripMenuItem;
    }
}
