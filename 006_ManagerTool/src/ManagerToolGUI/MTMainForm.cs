/*
 * Runs the program's main MDI window: it starts the application, can keep it alive in the
 * notification area, and routes events between the repository watch threads, the update threads
 * and the three management task forms. The constructor follows a fixed order: load the localized
 * strings, check the license, run the optional application login, read the repository and option
 * settings, check repository access, build the task forms, start the watch and update threads, and
 * then apply the saved window and option settings. Worker threads report progress, errors and
 * download start or end through public handlers here, which marshal onto the UI thread with Invoke
 * when a window handle exists. Closing either hides the form to the tray or waits for the watch
 * threads to stop; after that, dispose() saves the window state and the configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Principal;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using DSS.DSSLogger;

using ManagerTool.Common;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.ManagerToolGUI.UpdateService;
using ManagerTool.Repository;
using ManagerTool.Update;
using ManagerTool.ManagerToolXML;

using VersionDialog;
using DSS.CommonGUILib;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
    /// MTメインフォーム
	/// </summary>
	public class MTMainForm : Form
    {
        /// <summary>
        /// One static logger is shared by every instance. Each call passes the class and method
        /// name as plain strings, so log lines do not depend on reflection.
        /// </summary>
        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.SystemConfigurationProgram);
        /// <summary>
        /// Signature of evtAllEndAutoUpdate, which endingAutoUpdate raises once the running
        /// download count falls back to zero.
        /// </summary>
        protected delegate void MTEventHandler(object sender, System.EventArgs e);

        // プレビューファイル拡張子
        private const String cFILE_EXTENSION_LINK = ".lnk";
        private const String cFILE_EXTENSION_ICON = ".ico";
        /// <summary>
        /// Thread name passed to the MTManagerToolUpdateThread constructor in initialTimerThread.
        /// </summary>
        private const String cTHREAD_NAME_MT_UPDATE = @"ManagerToolUpdateThread";
        /// <summary>
        /// Fixed English text, because it is shown when initTextByGloss fails before any localized
        /// string has been loaded. The constructor's FileNotFoundException branch uses it.
        /// </summary>
        private const String cDIALOG_ERR_GLOS_FILE_NOT_FOUND = @"Language File Not Found...";
        /// <summary>
        /// File name that getHelpFilePath appends after the language folder to locate the compiled
        /// help file.
        /// </summary>
        public const String cHELP_FILE = @"SystemConfigurationProgram.chm";
        public const String cAPP_NAME = @"System Configuration Program";
        /// <summary>
        /// Subfolder of the executable's directory. It holds one folder per language name, and both
        /// the help file and the legal notice text files are looked up there.
        /// </summary>
        public const String cLANGUAGE_FOLDER = @"i18n";
        private const int CSIDL_COMMON_PROGRAMS = 0x0017;
        private const int CSIDL_PROGRAMS = 0x0002;    // Start Menu\Programs 
        private const int CSIDL_COMMON_APPDATA = 0x0023;
        private const string cHELP_SHORTCUT_FOLDER = @"Minoza Manager Tool";
        private const string cHELP_SHORTCUT_EXT = ".lnk";

        // Repaoitory Progress値調整
        private const int cREPO_PROGRESS_ADJUST_VALUE = 15;

        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Windowメッセージ受渡し用の定数定義
        /// </summary>
        public const UInt32 WM_USER = 0x4000;
        /// <summary>
        /// Private window message equal to WM_USER plus one (0x4001). WndProc treats it as a
        /// request to show the window again while it is hidden in background mode.
        /// </summary>
        public const UInt32 WM_SHOWWINDOWEX = WM_USER + 1;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr pIcon);

        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);


        #region Windows フォーム デザイナで生成されたコード 

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。 
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MTMainForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.taskBarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.taskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showInputSerialDialogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.legalNoticesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trademarksMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thirdPartySoftwareMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutManagerToolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stpActionBar = new System.Windows.Forms.ToolStrip();
            this.stpStatus = new System.Windows.Forms.StatusStrip();
            this.stpStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.stpStatusImage = new System.Windows.Forms.ToolStripStatusLabel();
            this.ntfyTaskIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmenuTaskIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.titmMainWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.titmExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrTrayDLIconAnime = new System.Windows.Forms.Timer(this.components);
            this.stpTaskBar = new System.Windows.Forms.ToolStrip();
            this.imlStatusAnime = new System.Windows.Forms.ImageList(this.components);
            this.tmrStatusAnime = new System.Windows.Forms.Timer(this.components);
            this.imlTaskAnime = new System.Windows.Forms.ImageList(this.components);
            this.SecuritytoolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.menuMain.SuspendLayout();
            this.stpStatus.SuspendLayout();
            this.cmenuTaskIcon.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent,100F));
            this.tableLayoutPanel1.Controls.Add(this.menuMain,0,0);
            this.tableLayoutPanel1.Controls.Add(this.stpActionBar,0,1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(672, 55);
            this.tableLayoutPanel1.TabIndex = 6;
            //
            // menuMain
            //
            this.menuMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuMain.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.taskToolStripMenuItem,
            this.actionToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Size = new System.Drawing.Size(672, 24);
            this.menuMain.TabIndex = 0;
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.SecuritytoolStripMenuItem2,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.fileToolStripMenuItem.ShowShortcutKeys = false;
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.fileToolStripMenuItem.Text = "&File";
            //
            // optionsToolStripMenuItem
            //
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.ShowShortcutKeys = false;
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.optionsToolStripMenuItem.Text = "&Options...";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShowShortcutKeys = false;
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarToolStripMenuItem,
            this.statusBarToolStripMenuItem,
            this.taskBarToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.ShowShortcutKeys = false;
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(45, 20);
            this.viewToolStripMenuItem.Text = "&View";
            //
            // toolBarToolStripMenuItem
            //
            this.toolBarToolStripMenuItem.Checked = true;
            this.toolBarToolStripMenuItem.CheckOnClick = true;
            this.toolBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolBarToolStripMenuItem.Name = "toolBarToolStripMenuItem";
            this.toolBarToolStripMenuItem.ShowShortcutKeys = false;
            this.toolBarToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.toolBarToolStripMenuItem.Text = "&Tool Bar";
            this.toolBarToolStripMenuItem.CheckedChanged += new System.EventHandler(this.toolBarToolStripMenuItem_CheckedChanged);
            //
            // statusBarToolStripMenuItem
            //
            this.statusBarToolStripMenuItem.Checked = true;
            this.statusBarToolStripMenuItem.CheckOnClick = true;
            this.statusBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.statusBarToolStripMenuItem.Name = "statusBarToolStripMenuItem";
            this.statusBarToolStripMenuItem.ShowShortcutKeys = false;
            this.statusBarToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.statusBarToolStripMenuItem.Text = "&Status Bar";
            this.statusBarToolStripMenuItem.CheckedChanged += new System.EventHandler(this.statusBarToolStripMenuItem_CheckedChanged);
            //
            // taskBarToolStripMenuItem
            //
            this.taskBarToolStripMenuItem.Checked = true;
            this.taskBarToolStripMenuItem.CheckOnClick = true;
            this.taskBarToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.taskBarToolStripMenuItem.Name = "taskBarToolStripMenuItem";
            this.taskBarToolStripMenuItem.ShowShortcutKeys = false;
            this.taskBarToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.taskBarToolStripMenuItem.Text = "T&ask Bar";
            this.taskBarToolStripMenuItem.CheckedChanged += new System.EventHandler(this.taskBarToolStripMenuItem_CheckedChanged);
            //
            // taskToolStripMenuItem
            //
            this.taskToolStripMenuItem.Name = "taskToolStripMenuItem";
            this.taskToolStripMenuItem.ShowShortcutKeys = false;
            this.taskToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
            this.taskToolStripMenuItem.Text = "&Task";
            //
            // actionToolStripMenuItem
            //
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.ShowShortcutKeys = false;
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.actionToolStripMenuItem.Text = "&Action";
            //
            // helpToolStripMenuItem
            //
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.toolStripSeparator1,
            this.checkForUpdatesToolStripMenuItem,
            this.showInputSerialDialogToolStripMenuItem,
            this.legalNoticesMenuItem,
            this.aboutManagerToolToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.ShowShortcutKeys = false;
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(45, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            //
            // contentsToolStripMenuItem
            //
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            this.contentsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.contentsToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.contentsToolStripMenuItem.Text = "&Contents";
            this.contentsToolStripMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(183, 6);
            //
            // checkForUpdatesToolStripMenuItem
            //
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.ShowShortcutKeys = false;
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for &Updates...";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            //
            // showInputSerialDialogToolStripMenuItem
            //
            this.showInputSerialDialogToolStripMenuItem.Name = "showInputSerialDialogToolStripMenuItem";
            this.showInputSerialDialogToolStripMenuItem.ShowShortcutKeys = false;
            this.showInputSerialDialogToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.showInputSerialDialogToolStripMenuItem.Text = "&Input Serial Number...";
            this.showInputSerialDialogToolStripMenuItem.Click += new System.EventHandler(this.showInputSerialDialogToolStripMenuItem_Click);
            //
            // legalNoticesMenuItem
            //
            this.legalNoticesMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trademarksMenuItem,
            this.thirdPartySoftwareMenuItem});
            this.legalNoticesMenuItem.Name = "legalNoticeMenuItem";
            this.legalNoticesMenuItem.Size = new System.Drawing.Size(65, 22);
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
            // aboutManagerToolToolStripMenuItem
            //
            this.aboutManagerToolToolStripMenuItem.Name = "aboutManagerToolToolStripMenuItem";
            this.aboutManagerToolToolStripMenuItem.ShowShortcutKeys = false;
            this.aboutManagerToolToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.aboutManagerToolToolStripMenuItem.Text = "&About Manager Tool";
            this.aboutManagerToolToolStripMenuItem.Click += new System.EventHandler(this.aboutManagerToolToolStripMenuItem_Click);
            //
            // stpActionBar
            //
            this.stpActionBar.AutoSize = false;
            this.stpActionBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stpActionBar.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stpActionBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.stpActionBar.ImageScalingSize = new System.Drawing.Size(22, 22);
            this.stpActionBar.Location = new System.Drawing.Point(0, 24);
            this.stpActionBar.Name = "stpActionBar";
            this.stpActionBar.Size = new System.Drawing.Size(672, 31);
            this.stpActionBar.TabIndex = 1;
            //
            // stpStatus
            //
            this.stpStatus.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stpStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stpStatusLabel,
            this.stpStatusImage});
            this.stpStatus.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.stpStatus.Location = new System.Drawing.Point(0, 514);
            this.stpStatus.Name = "stpStatus";
            this.stpStatus.Size = new System.Drawing.Size(672, 22);
            this.stpStatus.TabIndex = 3;
            //
            // stpStatusLabel
            //
            this.stpStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.stpStatusLabel.Name = "stpStatusLabel";
            this.stpStatusLabel.Size = new System.Drawing.Size(0, 17);
            this.stpStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // stpStatusImage
            //
            this.stpStatusImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.stpStatusImage.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.stpStatusImage.Name = "stpStatusImage";
            this.stpStatusImage.Size = new System.Drawing.Size(0, 17);
            this.stpStatusImage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // ntfyTaskIcon
            //
            this.ntfyTaskIcon.ContextMenuStrip = this.cmenuTaskIcon;
            this.ntfyTaskIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("ntfyTaskIcon.Icon")));
            this.ntfyTaskIcon.Text = "System Configuration Program";
            this.ntfyTaskIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ntfyTaskIcon_MouseDoubleClick);
            //
            // cmenuTaskIcon
            //
            this.cmenuTaskIcon.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmenuTaskIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.titmMainWindowToolStripMenuItem,
            this.titmExitToolStripMenuItem});
            this.cmenuTaskIcon.Name = "cmenuTaskIcon";
            this.cmenuTaskIcon.Size = new System.Drawing.Size(123, 48);
            //
            // titmMainWindowToolStripMenuItem
            //
            this.titmMainWindowToolStripMenuItem.Name = "titmMainWindowToolStripMenuItem";
            this.titmMainWindowToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.titmMainWindowToolStripMenuItem.Text = "画面表示";
            this.titmMainWindowToolStripMenuItem.Click += new System.EventHandler(this.titmMainWindowToolStripMenuItem_Click);
            //
            // titmExitToolStripMenuItem
            //
            this.titmExitToolStripMenuItem.Name = "titmExitToolStripMenuItem";
            this.titmExitToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.titmExitToolStripMenuItem.Text = "終了";
            this.titmExitToolStripMenuItem.Click += new System.EventHandler(this.titmExitToolStripMenuItem_Click);
            //
            // tmrTrayDLIconAnime
            //
            this.tmrTrayDLIconAnime.Tick += new System.EventHandler(this.tmrTrayDLIconAnime_Tick);
            //
            // stpTaskBar
            //
            this.stpTaskBar.AutoSize = false;
            this.stpTaskBar.CanOverflow = false;
            this.stpTaskBar.Dock = System.Windows.Forms.DockStyle.Left;
            this.stpTaskBar.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stpTaskBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.stpTaskBar.ImageScalingSize = new System.Drawing.Size(80, 60);
            this.stpTaskBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.stpTaskBar.Location = new System.Drawing.Point(0, 55);
            this.stpTaskBar.Name = "stpTaskBar";
            this.stpTaskBar.Size = new System.Drawing.Size(82, 459);
            this.stpTaskBar.TabIndex = 10;
            //
            // imlStatusAnime
            //
            this.imlStatusAnime.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlStatusAnime.ImageStream")));
            this.imlStatusAnime.TransparentColor = System.Drawing.Color.White;
            this.imlStatusAnime.Images.SetKeyName(0, "01.png");
            this.imlStatusAnime.Images.SetKeyName(1, "02.png");
            this.imlStatusAnime.Images.SetKeyName(2, "03.png");
            this.imlStatusAnime.Images.SetKeyName(3, "04.png");
            this.imlStatusAnime.Images.SetKeyName(4, "05.png");
            this.imlStatusAnime.Images.SetKeyName(5, "06.png");
            this.imlStatusAnime.Images.SetKeyName(6, "07.png");
            this.imlStatusAnime.Images.SetKeyName(7, "08.png");
            this.imlStatusAnime.Images.SetKeyName(8, "09.png");
            this.imlStatusAnime.Images.SetKeyName(9, "10.png");
            this.imlStatusAnime.Images.SetKeyName(10, "11.png");
            this.imlStatusAnime.Images.SetKeyName(11, "12.png");
            this.imlStatusAnime.Images.SetKeyName(12, "13.png");
            this.imlStatusAnime.Images.SetKeyName(13, "14.png");
            this.imlStatusAnime.Images.SetKeyName(14, "15.png");
            this.imlStatusAnime.Images.SetKeyName(15, "16.png");
            //
            // tmrStatusAnime
            //
            this.tmrStatusAnime.Tick += new System.EventHandler(this.tmrStatusAnime_Tick);
            //
            // imlTaskAnime
            //
            this.imlTaskAnime.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlTaskAnime.ImageStream")));
            this.imlTaskAnime.TransparentColor = System.Drawing.Color.Transparent;
            this.imlTaskAnime.Images.SetKeyName(0, "01.png");
            this.imlTaskAnime.Images.SetKeyName(1, "02.png");
            this.imlTaskAnime.Images.SetKeyName(2, "03.png");
            this.imlTaskAnime.Images.SetKeyName(3, "04.png");
            this.imlTaskAnime.Images.SetKeyName(4, "05.png");
            this.imlTaskAnime.Images.SetKeyName(5, "06.png");
            this.imlTaskAnime.Images.SetKeyName(6, "07.png");
            this.imlTaskAnime.Images.SetKeyName(7, "08.png");
            this.imlTaskAnime.Images.SetKeyName(8, "09.png");
            this.imlTaskAnime.Images.SetKeyName(9, "10.png");
            this.imlTaskAnime.Images.SetKeyName(10, "11.png");
            this.imlTaskAnime.Images.SetKeyName(11, "12.png");
            this.imlTaskAnime.Images.SetKeyName(12, "13.png");
            this.imlTaskAnime.Images.SetKeyName(13, "14.png");
            this.imlTaskAnime.Images.SetKeyName(14, "15.png");
            this.imlTaskAnime.Images.SetKeyName(15, "16.png");
            //
            // SecuritytoolStripMenuItem2
            // 
            this.SecuritytoolStripMenuItem2.Name = "SecuritytoolStripMenuItem2";
            this.SecuritytoolStripMenuItem2.Size = new System.Drawing.Size(152, 22);
            this.SecuritytoolStripMenuItem2.Text = "&Security...";
            this.SecuritytoolStripMenuItem2.Click += new System.EventHandler(this.SecuritytoolStripMenuItem2_Click);
            //
            // MTMainForm
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(672, 536);
            this.Controls.Add(this.stpTaskBar);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.stpStatus);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuMain;
            this.MinimumSize = new System.Drawing.Size(500, 450);
            this.Name = "MTMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "System Configuration program";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MTMainForm_FormClosing);
            this.SizeChanged += new EventHandler(MTMainForm_SizeChanged);
            this.Move += new EventHandler(MTMainForm_Move);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.stpStatus.ResumeLayout(false);
            this.stpStatus.PerformLayout();
            this.cmenuTaskIcon.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Top menu items in designer order: 0 File, 1 View, 2 Task, 3 Action, 4 Help. The code
        /// that disables or re-enables the UI addresses indexes 1 to 4 only, so File stays usable
        /// and Options can still be opened while no repository is reachable.
        /// </summary>
        private System.Windows.Forms.MenuStrip menuMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStrip stpActionBar;
        private System.Windows.Forms.StatusStrip stpStatus;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem taskToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolBarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusBarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem taskBarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem legalNoticesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trademarksMenuItem;
        private System.Windows.Forms.ToolStripMenuItem thirdPartySoftwareMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutManagerToolToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showInputSerialDialogToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip cmenuTaskIcon;
        private System.Windows.Forms.ToolStripMenuItem titmMainWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem titmExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripStatusLabel stpStatusLabel;
        private System.Windows.Forms.Timer tmrTrayDLIconAnime;
        /// <summary>
        /// Holds one button per management task, with separators between them. Each button's Name
        /// is the task name; changeManageTask and initMDIChild use that name as the key into Items.
        /// </summary>
        private System.Windows.Forms.ToolStrip stpTaskBar;
        /// <summary>
        /// Tray icon. Its Visible state is also used by FormClosing to re-derive _blnBackGround
        /// after the user declines to exit.
        /// </summary>
        protected internal System.Windows.Forms.NotifyIcon ntfyTaskIcon;
        private System.Windows.Forms.ImageList imlStatusAnime;
        /// <summary>
        /// Second item of stpStatus. The animation handlers address it as Items[1], so the designer
        /// item order of the status strip must not change.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel stpStatusImage;
        private System.Windows.Forms.Timer tmrStatusAnime;
        private System.Windows.Forms.ImageList imlTaskAnime;
        private System.Windows.Forms.ToolStripMenuItem SecuritytoolStripMenuItem2;

        #endregion

        /// <summary>
        /// プログラムの管理タスクのリスト
        /// </summary>
        private Dictionary<String, IMTManagerTask> _hstManageTaskList = new Dictionary<string, IMTManagerTask>();

        /// <summary>
        /// タスクメニューのリスト
        /// </summary>
        private Dictionary<String, ToolStripMenuItem> _aryTaskMenuControls = new Dictionary<String, ToolStripMenuItem>();

        /// <summary>
        /// action(ダウンロード)機能実行中スレッド数管理
        /// </summary>
        public static bool blnUpdate;

        /// <summary>
        /// protected 先ほどまでアクティブだった画面を保持するメンバ
        /// </summary>
        private IMTManagerTask _objActiveTask;

        /// <summary>
        /// メインフォーム更新スレッド
        /// </summary>
        private MTManagerToolUpdateThread _clsMTAutoUpdateThread;

        /// <summary>
        /// downloadアニメーションスレッドの管理
        /// </summary>
        private int _intRunningUpdateCnt;

        /// <summary>
        /// protected バックグランド状態
        /// </summary>
        private Boolean _blnBackGround;
        /// <summary>
        /// Set by the Windows end-session query, or just before a close driven by an update.
        /// FormClosing then skips both hiding and waiting and goes straight to dispose().
        /// </summary>
        private Boolean _blnWindsShutdown;
        /// <summary>
        /// Index of the next imlTaskAnime frame shown in the tray; it wraps to 0 after the last
        /// image.
        /// </summary>
        private Int32 _intTrayAnimeIconIdx;
        /// <summary>
        /// Localized name loaded in initTextByGloss.
        /// </summary>
        private string _strHelpShortcutName = string.Empty;

        /// <summary>
        /// protected メインフォームの表示状態
        /// </summary>
        private Boolean _blnDispMode = true;

        /// <summary>
        /// アプリケーションのログインユーザ
        /// </summary>
        private string _appLoginUser = "";

        // サイズを保持する(最小化の時はサイズを変更しない)
        private System.Drawing.Size _sizeWindowsFormSize = new Size(800, 600);
        // 位置を保持する(最小化の時は位置を変更しない)
        private System.Drawing.Point _poWindowsFormLocation = new System.Drawing.Point(0, 0);

        /// <summary>
        /// Language picked in the options dialog. It is only recorded here and written into the
        /// saved configuration by dispose(), so it takes effect at the next start; until then the
        /// options dialog is pre-filled with it.
        /// </summary>
        private string _changeLanguage;

        /// <summary>
        /// Current frame of the status strip animation in imlStatusAnime.
        /// </summary>
        private int intStatusImageIndex = 0;

        // 終了待ちポップアップのメッセージ
        private string _popmessageClosingWait = string.Empty;

        /// <summary>
        /// Passed as the sender to animetionStatusBar. aniStart starts the timer at frame 0, aniEnd
        /// stops it and shows the completion image, aniNon only clears the image and leaves the
        /// timer running, and aniFail (or any other value) stops the timer and clears the image.
        /// </summary>
        public enum StatusAnime
        {
            aniNon = 0,
            aniStart = 1,
            aniEnd = 2,
            aniFail = 3,
        }

        // RepositoryProgresValueのリスト
        public Dictionary<string, int> hstRepoProgressValue
        {
            // Progress per repository name for the repository check bar. Entries are added by
            // stpRepoProgressBarAdd and removed by stpRepoProgressBarRemove; the bar and its label
            // leave the status strip when the dictionary becomes empty. All access happens under
            // objRepoProgressLock.
            get { return _hstRepoProgressValue; }
        }
        private Dictionary<string, int> _hstRepoProgressValue = new Dictionary<string,int>();

        #region メッセージボックスに表示する文言の定義
        /// <summary>
        /// Every localized string below is assigned in initTextByGloss. The ones without an
        /// initializer stay null until then, which is why the constructor checks
        /// rGLS_DLG_ERR_CONF_FILE_DATA for null before using it.
        /// </summary>
        private string rGLS_DLG_MT_NOT_UPDATE;
        private string rGLS_DLG_MT_UPDATE;
        private string rGLS_DLG_MT_UPDATE_FILESIZE;
        private string rGLS_DLG_MT_ERR_CHK_UPDT;
        private string rGLS_DLG_MT_ERR_DOWNLOAD;
        private string rGLS_DLG_ERR_REPO_ACCESS;
        private string rGLS_DLG_ERR_REPO_FILE_FORMAT;
        private string rGLS_DLG_ERR_NEW_REPO_ACCESS;
        private string rGLS_DLG_OPT_MOVE_REPO_PATH;
        private string rGLS_DLG_ERR_CONF_FILE_DATA;
        private string rGLS_DLG_ERR_CONF_FILE_ACCESS;
        private string rGLS_DLG_EXIT_DOWNLOADING;
        private string rGLS_DLG_ERR_ADD_AUTO_START;
        private string rGLS_DLG_ERR_REMOVE_AUTO_START;
        private string rGLS_DLG_ERR_CTRL_FILE;
        private string rGLS_DLG_ERR_NOT_FOND_CTRL_FILE;
        private string rGLS_DLG_ERR_STARTUP_REPOSITORY_ACCESS;
        private string rGLS_DLG_REPO_COPY_MSG_FORMAT;
        private string rGLS_DLG_ERR_SHARE_FOLDER;
        private string rGLS_DLG_ERR_NOT_ACCESS;
        private string rGLS_DLG_ERR_NOR_WRITE;
        private string rGLS_DLG_MESSAGE_RESTART;
        private string rGLS_DLG_ERR_FIND_ILLEGAL_PROFILE;
        private string rGLS_DLG_ERR_DELETE_ILLEGAL_PROFILE;

        private string rGLS_BALLOON_MSG;
        private string rGLS_BALLOON_TITLE;
        private string rGLS_DLG_ERR_CANT_MAKE_ALL_USER_SHORTCUT = "";
        private string rGLS_DLG_ERR_CANT_GET_REPO_INFO = "";
        private string rGLS_DLG_INFO_FREE_TRIAL_REMAIN_DAYS = "";
        private string rGLS_DLG_ERR_FREE_TRIAL_EXPIRED = "";
        private string rGLS_DLG_ERR_DISK_FREE_SPACE = "";
        private string rGLS_STATUS_BAR_CHECKING_REPO = "";

        private string rGLS_DLG_TRIAL_PERIOD_IS_OVER = "";
        private string rGLS_DLG_ERR_YOU_MUST_ADMIN_PRIV = "";
        private string rGLS_DLG_ERR_PASSOWRD_INCORRECT = "";

        // NotifyIcon「リポジトリにアクセスできない」バルーンのメッセージ
        private string rGLS_NOT_REPOSITORY_ACCESS_BALLOON;
        /// <summary>
        /// Set once the tray "show window" item has confirmed repository access and raised
        /// evtInitializeFinished; after that, show requests only run a watch pass. The constructor
        /// resets it to false whenever background run is not Off.
        /// </summary>
        private Boolean _blnBGRepository = false;

        #endregion

        #region タスクバー用コントロールの定義
        /// <summary>
        /// Download progress bar shared by the software and firmware tasks through their progress
        /// events. It is added to and removed from the status strip on demand.
        /// </summary>
        private ToolStripProgressBar _stpProgressBar = new ToolStripProgressBar();
        /// <summary>
        /// Repository check progress bar. stpRepoProgressBarAdd inserts it at index 3, directly
        /// after its label at index 2.
        /// </summary>
        private ToolStripProgressBar _stpRepoProgressBar = new ToolStripProgressBar();
        /// <summary>
        /// Label shown to the left of the repository bar. Its left margin is computed so that the
        /// label and bar sit toward the right of the status strip.
        /// </summary>
        private ToolStripLabel _stpLabel = new ToolStripLabel();
        #endregion

        
        /// <summary>
        /// MTMainFormコンストラクタ.
        /// </summary>
        public MTMainForm()
        {
            // Must run first: the following lines and initTextByGloss set properties on the
            // controls the designer creates.
            InitializeComponent();

            // アイコンを差替え
            Bitmap wrkIcon = Properties.Resources.ManagerTool;
            // Replaces the designer icon with one built from a resource bitmap. The bitmap is
            // disposed once its icon handle has been obtained.
            IntPtr hIcon = wrkIcon.GetHicon();
            this.Icon = Icon.FromHandle(hIcon);
            wrkIcon.Dispose();
            // The status strip's image list becomes imlStatusAnime, so that frames can be picked
            // by index, and the animation slot Items[1] is pushed to the right edge.
            stpStatus.ImageList = this.imlStatusAnime;
            stpStatus.Items[1].Alignment = ToolStripItemAlignment.Right;

            // The splash form stays up until CloseSplash near the end of construction. While it
            // exists, showMTDialog uses it as the owner of every message box so that dialogs
            // appear above it.
            MTSplashForm Splashform = MTSplashForm.ShowSplash();
            Splashform.Show();
            try
            {
                // Localized text must load before anything else, because every later error dialog
                // uses these strings.
                initTextByGloss();
            }
            catch (FileNotFoundException err)
            {
                // initTextByGloss throws FileNotFoundException when the selected language is not
                // installed. The fixed English message is shown and the exception rethrown, so the
                // form is never constructed.
                logging.Fatal("MTMainForm", "MTMainForm", "initTextByGloss threw a FileNotFoundException.", err);

                // The dialog title is the executable's file name without its extension.
                string title = Path.GetFileNameWithoutExtension(MTConfiguration.getCurrentPath());
                MessageBox.Show(cDIALOG_ERR_GLOS_FILE_NOT_FOUND, title, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
            catch (Exception err)
            {
                // For any other failure, the localized configuration-data message is used if it
                // was loaded before the failure; otherwise a fixed English sentence is shown.
                logging.Fatal("MTMainForm", "MTMainForm", "initTextByGloss threw an Exception.", err);

                string title = Path.GetFileNameWithoutExtension(MTConfiguration.getCurrentPath());
                string message = (this.rGLS_DLG_ERR_CONF_FILE_DATA != null) ? this.rGLS_DLG_ERR_CONF_FILE_DATA
                    : @"Can't access System Configuration Program setting file.";
                MessageBox.Show(message, title, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Rethrowing aborts construction of the form.
                throw;
            }

            // ライセンス状態の確認
            if (licenseCheck() == emLicenseMode.InvalidLicense)
            {
                // With an invalid license the loaded license library is freed before construction
                // is aborted, so _hDLL is back to 0.
                if (_hDLL != 0)
                {
                    FreeLibrary(_hDLL);
                    _hDLL = 0;
                }
                // The constructor throws, so the caller gets no form.
                logging.Fatal("MTMainForm", "MTMainForm", "Init error.");
                throw new ApplicationException("License is invalid.");
            }


            // アプリケーションログインを参照
            try
            {
                // The user list comes from a registry key under ClassesRoot. IsNeedAuth decides
                // whether the login dialog is shown at all.
                AppUserList userList = new AppUserList(@"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}\ProgID");
                if (userList.IsNeedAuth())
                {
                    // アプリケーションログインをShow
                    bool login = false;
                    // Modal login dialog centered on screen. Only an OK result records the user
                    // name and lets startup continue.
                    using (AppLoginDialog dlg = new AppLoginDialog(userList))
                    {
                        dlg.StartPosition = FormStartPosition.CenterScreen;
                        DialogResult res = dlg.ShowDialog();
                        if (res == DialogResult.OK)
                        {
                            // ログインユーザを保存
                            _appLoginUser = dlg.UserInfo.UserName;
                            login = true;
                        }
                    }

                    // A cancelled or failed login is handled like an invalid license: the library
                    // is freed and construction stops with an ApplicationException.
                    if (!login)
                    {
                        if (_hDLL != 0)
                        {
                            FreeLibrary(_hDLL);
                            _hDLL = 0;
                        }
                        logging.Fatal("MTMainForm", "MTMainForm", "Init error.");
                        throw new ApplicationException("AppLoginId is invalid.");
                    }
                }
                else
                {
                    // ログインが不要な場合は、管理者ログインと等価として扱う
                    _appLoginUser = "Admin";
                }
            }
            catch (UnauthorizedAccessException uerr)
            {
                // If reading the user list is denied, startup continues only when the process is
                // not an administrator and the Data0 subkey does not exist yet; _appLoginUser then
                // stays empty. In every other case the exception propagates.
                if (!this.IsAnAdministrator()
                    && Registry.ClassesRoot.OpenSubKey(@"CLSID\{4762527D-52FB-4078-8D1C-F6F2951A61C1}\ProgID\Data0") == null)
                {
                    // 管理者権限が無くても、ログインがまだ設定されていなければ(Adminを書き込めない)、ログインダイアログをスキップして起動
                    // 設定されたログインが読めない時は、ログインを飛ばさず起動しない
                }
                else
                {
                    throw uerr;
                }
            }


            // objConfig must be non-null after the try. Every recoverable catch below therefore
            // calls getInstance again after reporting the error.
            MTConfiguration objConfig = null;
            // リポジトリを監視するクラスの初期化
            try
            {
                // Repository settings are read before the configuration instance. Format, XML and
                // IO errors lead to the configuration-data dialog, access errors to the access
                // dialog, and an MTRepositoryException is fatal.
                MTRepositoryManagers manager = MTRepositoryManagers.getInstance();
                manager.ReadRepositorySetting();

                objConfig = MTConfiguration.getInstance();
            }
            catch (ArgumentException)
            {
                showErrDlgConfFileFormat();
                objConfig = MTConfiguration.getInstance();   // 再作成によるエラー隠しこみ
            }
            catch (System.Xml.XmlException)
            {
                showErrDlgConfFileFormat();
                objConfig = MTConfiguration.getInstance();   // 再作成によるエラー隠しこみ
            }
            catch (IOException)  // エクセプションを分けてメッセージを共通形態で通知する
            {
                showErrDlgConfFileFormat();
                objConfig = MTConfiguration.getInstance();   // 再作成によるエラー隠しこみ
            }
            catch (UnauthorizedAccessException)
            {
                showErrDlgConfFileAccess();
                objConfig = MTConfiguration.getInstance();   // 再作成によるエラー隠しこみ
            }
            catch (MTRepositoryException mtREx)
            {
                logging.Fatal("MTMainForm", "MTMainForm", "MTRepositoryException caught. ", mtREx);
                // Without repository information the program cannot run, so the error is shown and
                // rethrown.
                showMTDialog(rGLS_DLG_ERR_CANT_GET_REPO_INFO, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }

            {
                // REPOSITORY SHARE FOLDERのチェック
                List<MTRepositoryManager> hstRepoManagers = MTRepositoryManagers.GetAllRepositoryManager();
                // Each repository that is not ODMS_Service gets its shared folder checked. A
                // failed check only shows a warning, and startup continues.
                foreach (MTRepositoryManager clsManager in hstRepoManagers)
                {
                    if (clsManager.emRepositoryType != RepositoryType.ODMS_Service)
                    {
                        if (!MTRepositoryManager.CheckShareFolder(clsManager.strRepositoryPath))
                        {
                            showMTDialog(rGLS_DLG_ERR_SHARE_FOLDER, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }

                // DSSOutputlog has an empty body, so these timing markers produce no output.
                DSSOutputlog(this.ToString(), "MTMainForm", "■■■時間計測開始地点A■■■");
                // getAccessRepository disables most of the UI and clears _blnDispMode when no
                // repository is usable. Its return value is not used further here.
                int intResult = getAccessRepository();
                // When background run is not Off, the flag is cleared so the first "show window"
                // from the tray checks repository access again.
                if (MTConfiguration.getInstance().clsOption.intBackgroundRun != MTOptionConfiguration.BackGround.Off)
                {
                    _blnBGRepository = false;
                }

                // MTメインフォームの表示準備
                initializeFormLayout();
                // initMDIChild runs on Shown, after the task buttons exist, to select the saved
                // task. The window handle is then created eagerly so that worker threads calling
                // the handlers here can use Invoke before the form is first shown.
                Shown += new EventHandler(initMDIChild);

                // 別スレッドから呼ばれた時にInvokeするため、ハンドルを先に作成
                if (!this.IsHandleCreated)
                {
                    // To Become IsHandleCreated
                    this.CreateHandle();
                }

                // 管理タスクを各管理画面ごと作成
                try
                {
                    // The three task forms are built before initialTimerThread. The
                    // reflectConfiguration call that follows needs the update thread created
                    // there, so this order must be kept.
                    initialManagementTask();
                }
                catch (Exception err)
                {
                    // Any failure while building the tasks is logged, reported with the
                    // control-file dialog and rethrown, so the form is not created.
                    logging.Fatal("MTMainForm", "MTMainForm", "initialManagementTask threw an Exception. ", err);
                    showErrDlgControlFileFormat();
                    throw;
                }

                // リポジトリを監視／自動更新スレッドの実行
                initialTimerThread();

                // ウィンドウのコンフィグを適応
                reflectWindowConfiguration(objConfig.clsWindow);

                
                // スプラッシュウィンドウのクローズ
                MTSplashForm.CloseSplash();

                // 設定を反映させる
                this.reflectConfiguration(null, objConfig.clsOption);

                // 初期化成功をクライアントに通知する
                if (evtInitializeFinished != null)
                {
                    // Subscribers run here at the end of startup. A repository access exception
                    // from one of them is fatal and is shown with its path; any other exception
                    // from a subscriber is ignored.
                    try
                    {
                        // Arguments built without a repository, unlike the path-change case in
                        // reflectRepositoryPathChange, which passes the changed repository.
                        InitializeFinishedEventArgs e = new InitializeFinishedEventArgs();
                        evtInitializeFinished(this, e);
                    }
                    catch (MTRepositoryAccessException repoEx)
                    {
                        string strMsg = rGLS_DLG_ERR_STARTUP_REPOSITORY_ACCESS +
                            Environment.NewLine + repoEx.strPath;
                        showMTDialog(strMsg, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        throw;
                    }
                    catch (Exception) 
                    {
                        // クライアント側の例外は無視する
                    }
                }
            }

            // Checking for updates is offered only when the current Windows identity is in the
            // Administrators role.
            checkForUpdatesToolStripMenuItem.Enabled = IsAnAdministrator();

            DSSOutputlog(this.ToString(), "MTMainForm", "■■■時間計測終了地点A■■■");
        }

        /// <summary>
        /// Timing and trace hook with an empty body, so calls to it have no effect.
        /// </summary>
        internal static void DSSOutputlog(string objName, string methodName, string logging)
        {
        }

        /*====================================================================*/
        //-----------------     外部イベントハンドラ       ---------------------
        /*====================================================================*/
        /// <summary>
        /// ウィンドメッセージの取得
        /// </summary>
        /// <param name="m">ウィンドメッセージ</param>
        /// <remarks>ウィンドウメッセージのの取得をします。</remarks>
        protected override void WndProc(ref Message m)
        {
            // 0x0011 is the Windows end-session query. Recording it lets FormClosing close the
            // form during logoff or shutdown instead of hiding it in the tray.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                // シャットダウンの問い合わせ
                _blnWindsShutdown = true;
            }
            // The private show message has an effect only when the window is hidden and background
            // mode is on. Each repository first gets an immediate watch pass, and then the window
            // becomes visible.
            if (m.Msg == (Int32)WM_SHOWWINDOWEX)
            {
                if (!this.Visible && this._blnBackGround)
                {
                    List<MTRepositoryManager> hstRepoManagers = 
                        MTRepositoryManagers.GetAllRepositoryManager();
                    foreach (MTRepositoryManager clsManager in hstRepoManagers)
                    {
                        clsManager.clsRepoWatchThread.doTimerProc();
                    }
                    this.Visible = true;
                }
            }
            // The base handler always runs, so both messages keep their default processing.
            base.WndProc(ref m);
        }

        // 別スレッドからコールされる
        public void startingAutoUpdate(Object sender, EventArgs evt)
        {
            // Called on update threads. Only the transition from 0 to 1 in background mode calls
            // setTrayIcon, and because the count is then nonzero that call switches the tray icon
            // to its animation.
            _intRunningUpdateCnt++;
            if (_intRunningUpdateCnt == 1 && this._blnBackGround)
            {
                MethodInvoker mi = delegate()
                { setTrayIcon(); };
                // Without a window handle Invoke cannot be used, so the tray update runs directly
                // on the calling thread.
                if (!this.IsHandleCreated)
                {
                    // バックグランド起動時など、
                    // フォームハンドルを作っていない場合は
                    // あえて非同期処理をしない
                    mi();
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(mi);
                    }
                    else
                    {
                        mi();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of startingAutoUpdate. Example: two downloads start (count 1, then 2); the first
        /// end leaves 1 and does nothing; the second end reaches 0, restores the static tray icon
        /// if in background, and raises evtAllEndAutoUpdate.
        /// </summary>
        public void endingAutoUpdate(Object sender, EventArgs evt)
        {
            _intRunningUpdateCnt--;
            if (_intRunningUpdateCnt == 0)
            {
                if (this._blnBackGround)
                {
                    MethodInvoker mi = delegate()
                    { setTrayIcon(); };
                    if (!this.IsHandleCreated)
                    {
                        mi();
                    }
                    else
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(mi);
                        }
                        else
                        {
                            mi();
                        }
                    }
                }
                // イベントハンドラが定義されていたら呼び出す
                if (this.evtAllEndAutoUpdate != null)
                {
                    // Raised whenever the count reaches zero, whether or not the form is in
                    // background mode.
                    this.evtAllEndAutoUpdate(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// アップデートアクション処理
        /// </summary>
        /// <param name="sender">ソース</param>
        /// <param name="e">引数</param>
        /// <returns>実行の成否</returns>
        /// <remarks>update Button押下時の動作です</remarks>
        public Boolean updateManagerTool(Object sender, EventArgs e)
        {
            // blnRet is captured by the delegate. Invoke runs it synchronously on the UI thread,
            // so the dialog result is known before the method returns. The result is true only
            // when the confirm-update dialog closes with OK.
            Boolean blnRet = false;
            MTManagerToolUpdateThread mainformUpdateThread = this._clsMTAutoUpdateThread;
            // The dialog starts in ConfirmUpdate state and is given the shared update thread. The
            // using block disposes it after the possibly marshalled ShowDialog returns.
            using (MTUpdateServiceDialog dlgMTUpdater =
                new MTUpdateServiceDialog(mainformUpdateThread, MTUpdateServiceDialog.Status.ConfirmUpdate))
            {
                MethodInvoker mi = delegate()
                {
                    DialogResult aw = dlgMTUpdater.ShowDialog(this);
                    if (aw == DialogResult.OK)
                    {
                        //終了。　アップデート可
                        blnRet = true;
                    }
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
            return blnRet;
        }
        /// <summary>
        /// Handler for the update thread's new-version event. On a confirmed update it sets the
        /// shutdown flag, so FormClosing neither hides to the tray nor waits, and then closes the
        /// form on the UI thread.
        /// </summary>
        public void evthndlUpdateManagerTool(Object sender, EventArgs e)
        {
            if (updateManagerTool(sender, e) == true)
            {
                // フォームを閉じて抜ける
                this._blnWindsShutdown = true;
                MethodInvoker mi = delegate()
                { this.Close(); };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
        }
        /// <summary>
        /// アップデートコマンド実行処理
        /// </summary>
        /// <returns>実行の成否</returns>
        /// <remarks>MTマネージャの手動アップデートを行います</remarks>
        public Boolean cmdManagerToolUpdate()
        {
            // Manual update from the Help menu. The dialog is created without an initial status
            // and is shown directly, because the caller is already on the UI thread.
            MTManagerToolUpdateThread mainformUpdateThread = this._clsMTAutoUpdateThread;
            DialogResult aw = System.Windows.Forms.DialogResult.Cancel;
            using (MTUpdateServiceDialog dlgMTUpdater = new MTUpdateServiceDialog(mainformUpdateThread))
            {
                aw = dlgMTUpdater.ShowDialog(this);
            }
            if (aw == DialogResult.OK)
            {
                //終了。　アップデート可
                return true;
            }
            return false;
        }

        /// <summary>
        /// リポジトリ監視中に発生した例外のハンドリング
        /// </summary>
        /// <param name="sender">ソース</param>
        /// <param name="e">イベンド</param>
        /// <remarks>リポジトリを監視が失敗した時にエクセプションを受け取ります</remarks>
        public void errcatchRepositoryWatch(Object sender, System.IO.ErrorEventArgs e)
        {
            // The sender must be the MTRepositoryWatchThread that failed. Its watching is stopped
            // first, so no further errors arrive while the dialog is open.
            MTRepositoryWatchThread clsRWT = (MTRepositoryWatchThread)sender;

            // リポジトリの監視を終了する
            clsRWT.stopAutoUpdate();

            DialogResult dlgRes = DialogResult.Ignore;
            try
            {
                // The wrapped exception is logged and then rethrown, so that the catch clauses
                // below can pick a dialog by exception type.
                MTConfiguration.outErrorLog(e.GetException());
                throw e.GetException();
            }
            catch (MTRepositoryAccessException repoAEx)
            {
                // Access failure: the active task is reactivated and the user chooses Abort, Retry
                // or Ignore for the reported path.
                MethodInvoker mi = delegate()
                {
                    if (_objActiveTask != null)
                    {
                        _objActiveTask.active();
                    }
                    dlgRes = showErrDlgRepositoryAccess_Question(repoAEx.strPath);
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
            catch (MTRepositoryServiceException repoSEx)
            {
                // Service failure: the dialog names the repository service. In disabled display
                // mode only OK is offered, and the result is treated as Abort.
                MethodInvoker mi = delegate()
                {
                    if (_objActiveTask != null)
                    {
                        _objActiveTask.active();
                    }
                    dlgRes = showErrDlgRepositoryServiceNotWork(repoSEx.strName);
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
            catch (MTRepositorySameIDException repoSidEx)
            {
                // Duplicate profile ID: the error is logged with the repository name and reported.
                // The method returns without reaching the switch, so watching stays stopped.
                logging.Error("MTMainForm", "errcatchRepositoryWatch", 
                    clsRWT.clsRepository.Name, repoSidEx);
                MethodInvoker mi = delegate()
                { showErrDlgRepositorySameID();};
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
                // 後処理を行わないのでここでリターン
                return;
            }
            catch (MTRepositoryFileFormatException repoFFE)
            {
                // File format error: the same question dialog is shown, but its answer is
                // discarded and the method returns, so watching stays stopped.
                MethodInvoker mi = delegate()
                {
                    showErrDlgRepositoryAccess_Question(repoFFE.strFilePath);
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
                return;
            }
            catch (Exception) 
            {
                // Any other exception: the question dialog is shown without a path (a null path
                // leaves only the message and a line break).
                MethodInvoker mi = delegate()
                { dlgRes = showErrDlgRepositoryAccess_Question(null); };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
            // Ignore resumes periodic watching, Retry runs one immediate check in error mode, and
            // Abort leaves the watcher stopped while the program keeps running. Any other result,
            // such as None, throws.
            switch (dlgRes) 
            {
                case DialogResult.Ignore:
                    // リポジトリ監視再開
                    clsRWT.startAutoUpdate();
                    break;
                case DialogResult.Retry:
                    // リポジトリチェック
                    clsRWT.doTimerProcInError();
                    break;
                case DialogResult.Abort:
                    // 監視は停止したまま、プログラムの停止はしない
                    break;
                default:
                    throw new ArgumentOutOfRangeException(dlgRes.ToString(),
                        "It is argument not support.");
            }
        }

        /// <summary>
        /// Status情報の変化処理
        /// </summary>
        /// <param name="s">Statusに書かれたもの</param>
        /// <param name="e">イベント</param>
        /// <remarks>Statusの情報が変化したことを監視します</remarks>
        public void changedStatusBar(Object s, EventArgs e)
        {
            // The sender carries the new status text. When the repository label is on the strip
            // and the status text was empty until now, the label's left margin shrinks by the text
            // width plus 15 so both fit. Example: text 120 px wide, margin 400 → 400 − 135 = 265.
            String strStatus = (String)s;

            if (stpStatus.Items.Contains(this._stpLabel) &&
                stpStatusLabel.Text.Length == 0)
            {
                Graphics g = stpStatus.CreateGraphics();
                SizeF s1 = g.MeasureString(strStatus, stpStatus.Font);
                Padding ms = this._stpLabel.Margin;
                ms.Left = ms.Left - ((int)s1.Width + cREPO_PROGRESS_ADJUST_VALUE);
                this._stpLabel.Margin = ms;
            }

            stpStatusLabel.Text = (String)s;

        }
        /// <summary>
        /// Status情報の変化処理(アニメ)
        /// </summary>
        /// <param name="s">Statusアニメフラグに書かれたもの</param>
        /// <param name="e">イベント</param>
        /// <remarks>Statusの情報が変化したことを監視してアニメメーションの開始、終了を行います</remarks>
        public void animetionStatusBar(Object s, EventArgs e)
        {
            // The sender carries a StatusAnime value. Timer and image changes are marshalled to
            // the UI thread when needed.
            StatusAnime sttAnime = (StatusAnime)s;
            MethodInvoker mi = delegate()
            {
                if (sttAnime == StatusAnime.aniStart)
                {
                    this.tmrStatusAnime.Start();
                    // aniStart restarts the cycle at frame 0 both on screen and in
                    // intStatusImageIndex, which tmrStatusAnime_Tick advances.
                    stpStatus.Items[1].Image = stpStatus.ImageList.Images[0];
                    this.intStatusImageIndex = 0;
                }
                else if (sttAnime == StatusAnime.aniEnd)
                {
                    this.tmrStatusAnime.Stop();
                    stpStatus.Items[1].Image = global::ManagerTool.Properties.Resources.CompDownload;
                }
                else if (sttAnime == StatusAnime.aniNon)
                {
                    stpStatus.Items[1].Image = null;
                }
                else
                {
                    this.tmrStatusAnime.Stop();
                    stpStatus.Items[1].Image = null;
                }
            };
            if (this.InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        public void changedActionList(Object s, EventArgs e)
        {
            // The sender is the task whose action list changed. The Action menu and the toolbar
            // are rebuilt from scratch, so no control of the previous task survives the switch.
            IMTManagerTask objIas = (IMTManagerTask)s;
            // Actionリストから、MainFormのBarにコントロールを作成する

            // クリア
            this.actionToolStripMenuItem.DropDown.Items.Clear();
            this.stpActionBar.Items.Clear();

            foreach (MTTaskActionElem menuelm in objIas.hstActionList.Values)
            {
                // Invisible elements are skipped entirely. A separator element adds a separator to
                // both the toolbar and the menu.
                if (menuelm.blnVisible)
                {
                    if (menuelm.isSeparate())
                    {
                        //ToolStripSeparatorの登録
                        this.stpActionBar.Items.Add(new ToolStripSeparator());
                        this.actionToolStripMenuItem.DropDown.Items.Add(new ToolStripSeparator());
                    }
                    else
                    {
                        // Every visible action gets a menu item. The item's Name is the action
                        // name, which clsMenuItem_Click later uses as the lookup key.
                        ToolStripMenuItem coDownMenuItem = new ToolStripMenuItem();
                        coDownMenuItem.Name = menuelm.strActionName;
                        coDownMenuItem.Text = menuelm.strActionName;
                        coDownMenuItem.Image = menuelm.objIcon;
                        coDownMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                        coDownMenuItem.Click += new EventHandler(this.clsMenuItem_Click);

                        // The matching toolbar button shows only the image. It is added only when
                        // the element's blnToolbar flag is set.
                        ToolStripButton coDownButton = new ToolStripButton();
                        coDownButton.Name = menuelm.strActionName;
                        coDownButton.Text = menuelm.strActionName;
                        coDownButton.Image = menuelm.objIcon;
                        coDownButton.AutoSize = true;
                        coDownButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                        coDownButton.Click += new EventHandler(this.clsMenuItem_Click);

                        // Actions that are not enabled stay visible but disabled in both places.
                        if (!menuelm.isEnable())
                        {
                            // 利用不可な機能の場合は、メニューボタンを無効にする
                            coDownMenuItem.Enabled = false;
                            coDownButton.Enabled = false;
                        }

                        if (menuelm.blnToolbar)
                        {
                            this.stpActionBar.Items.Add(coDownButton);
                        }
                        this.actionToolStripMenuItem.DropDown.Items.Add(coDownMenuItem);
                    }
                }
            }
        }
        private void clsMenuItem_Click(object sender, EventArgs e)
        {
            // 項目名から割り当てたアクションを実行
            ToolStripItem item = (ToolStripItem)sender;
            // Finds the action by the clicked item's Name in the active task's list. The lookup
            // therefore relies on the names set in changedActionList, and action names must be
            // unique within a task.
            MTTaskActionElem elm = this._objActiveTask.hstActionList[item.Name];
            if (elm != null)
            {
                try
                {
                    elm.action();
                }
                catch (Exception)
                {
                    // 例外が起こっても呼び出し元でcatchしている為、ここでは何もしない
                }
            }
        }

        /// <summary>
        /// NotifyIcon用のバルーンヘルプをポップアップさせるイベント
        /// </summary>
        /// <param name="s">送信元</param>
        /// <param name="e">イベント</param>
        public void showBalloon(Object s, EventArgs e)
        {
            // The balloon stays for 10000 ms with the localized title and message. It is
            // marshalled because callers may run on worker threads.
            MethodInvoker mi = delegate()
            {
                ntfyTaskIcon.ShowBalloonTip(10000, rGLS_BALLOON_TITLE, rGLS_BALLOON_MSG, ToolTipIcon.Info);
            };
            if (this.InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        /// <summary>
        /// ヘルプファイルのパスを取得
        /// </summary>
        /// <returns></returns>
        public static String getHelpFileBaseDirPath()
        {
            // バイナリと同じパスに存在する前提
            return System.Windows.Forms.Application.ExecutablePath;
        }

        /// <summary>
        /// Public entry to the repository check. Like the constructor's call, it may disable the UI
        /// as a side effect.
        /// </summary>
        public int CheckRepositoryAccess()
        {
            return getAccessRepository();
        }

        /*====================================================================*/
        //---------------------     内部メソッド       -------------------------
        /*====================================================================*/
        /// <summary>
        /// ダイアログ用の汎用メソッド 戻り値有り
        /// </summary>
        /// <param name="info">表示するメッセージ</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <returns>ユーザの回答</returns>
        internal DialogResult showMTDialog(String info, MessageBoxButtons button, MessageBoxIcon icon)
        {
            // Result holder captured by the delegate. Invoke is synchronous, so it holds the
            // user's answer before the method returns.
            DialogResult clsDlgRes = DialogResult.None;
            MethodInvoker mi = delegate()
            {
                IWin32Window obj;
                // While the splash form exists it owns the message box, so the box is not hidden
                // behind it; otherwise this form is the owner. The caption is always the form's
                // title.
                if (MTSplashForm.Form == null)
                {
                    obj = this;
                }
                else
                {
                    obj = MTSplashForm.Form;
                }
                clsDlgRes = MessageBox.Show(obj, info, this.Text, button, icon);
            };
            if (this.InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi();
            }
            return clsDlgRes;
        }
        /// <summary>
        /// Same as showMTDialog, but with an explicit default button.
        /// </summary>
        internal DialogResult showMTDialogWithDefButton(String info, MessageBoxButtons button, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            DialogResult clsDlgRes = DialogResult.None;
            MethodInvoker mi = delegate()
            {
                IWin32Window obj;
                if (MTSplashForm.Form == null)
                {
                    obj = this;
                }
                else
                {
                    obj = MTSplashForm.Form;
                }
                clsDlgRes = MessageBox.Show(obj, info, this.Text, button, icon, defaultButton);
            };
            if (this.InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi();
            }
            return clsDlgRes;
        }



        /// <summary>
        /// ダイアログ用の汎用メソッド　設定ファイルの操作に失敗
        /// </summary>
        internal void showErrDlgConfFileFormat()
        {
            // Shown when the configuration file cannot be parsed or read during startup or when
            // saving it fails on format grounds.
            showMTDialog(rGLS_DLG_ERR_CONF_FILE_DATA, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgConfFileAccess()
        {
            showMTDialog(rGLS_DLG_ERR_CONF_FILE_ACCESS, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgControlFileFormat()
        {
            showMTDialog(rGLS_DLG_ERR_CTRL_FILE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgNotFoundControlFile()
        {
            showMTDialog(rGLS_DLG_ERR_NOT_FOND_CTRL_FILE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgRepositoryAccess(String strFilePath)
        {
            // Only the file name of the path is shown. Example: "C:\repo\a.xml" appears as "a.xml"
            // under the localized message.
            String message = rGLS_DLG_ERR_REPO_ACCESS + Environment.NewLine + Path.GetFileName(strFilePath);
            showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgRepositoryFileFormat(String strFilePath)
        {
            String message = rGLS_DLG_ERR_REPO_FILE_FORMAT;
            // The file name is appended only when a path was given; otherwise just the message is
            // shown.
            if (!String.IsNullOrEmpty(strFilePath))
            {
                message += Environment.NewLine + Path.GetFileName(strFilePath);
            }
            showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        internal void showErrDlgRepositoryDiskFull(String strPath)
        {
            // Appends only the last path segment to the localized free-space message.
            String message = this.rGLS_DLG_ERR_DISK_FREE_SPACE + Environment.NewLine
                + Path.GetFileName(strPath);
            showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// MTMainFormの言語状態を確認して、
        /// 一部、初期化を入れ替える
        /// </summary>
        private void initializeFormLayout()
        {
            // Reads the configured language once at startup. For Russian, the task bar is widened
            // from the designer's 82 px to 110 px, keeping its height.
            MTOptionConfiguration objOption = MTConfiguration.getInstance().clsOption;
            String strLang = objOption.strLanguage;
            if (strLang == MTOptionConfiguration.Language.RUS.ToString())
            {
                // ロシア語の場合はサイズを広げる
                this.stpTaskBar.Size =
                    new System.Drawing.Size(110, stpTaskBar.Size.Height);
            }

        }

        /// <summary>
        /// 管理タスクを切り替える
        /// </summary>
        /// <param name="strTaskName">切り替え先のタスク名</param>
        private void changeManageTask(String strTaskName)
        {
            // 非アクティブ vs アクティブ管理タスクのイベントの接続
            if (_objActiveTask != null)
            {
                // The previous task's status and action handlers are detached before switching, so
                // only one task drives the bars at a time; notActive lets that task react to
                // losing focus.
                _objActiveTask.evtStatusBarChange -= new dlgSubChangeStatusBar(this.changedStatusBar);
                _objActiveTask.evtActionBarChange -= new dlgSubChangeActionBar(this.changedActionList);
                _objActiveTask.notActive();
            }
            // The name must be a key of _hstManageTaskList; a missing name throws
            // KeyNotFoundException from the dictionary.
            _objActiveTask = _hstManageTaskList[strTaskName];
            _objActiveTask.evtStatusBarChange += new dlgSubChangeStatusBar(this.changedStatusBar);
            _objActiveTask.evtActionBarChange += new dlgSubChangeActionBar(this.changedActionList);

            _objActiveTask.active();

            // メニューのタスク選択チェック処理
            foreach (ToolStripItem menu in stpTaskBar.Items)
            {
                // Every task button is unchecked, then only the active one is checked by its Name
                // key. dispose() later reads this checked state to save the selected task.
                ToolStripButton button = menu as ToolStripButton;
                if (button != null)
                {
                    button.Checked = false;
                }
            }
            ((ToolStripButton)stpTaskBar.Items[_objActiveTask.strTaskName]).Checked = true;
            // The Task menu check marks follow the same rule: exactly one checked entry, the
            // active one.
            foreach (ToolStripMenuItem menu in _aryTaskMenuControls.Values)
            {
                menu.Checked = false;
                menu.CheckState = CheckState.Unchecked;
            }
            ToolStripMenuItem activeTaskMenu = _aryTaskMenuControls[_objActiveTask.strTaskName];
            activeTaskMenu.Checked = true;
            activeTaskMenu.CheckState = CheckState.Checked;

            //コントロールのサイズ設定を行っていないのであれば行う
            if (_objActiveTask.blnControlsInit == false)
            {
                _objActiveTask.SetControlsSize();
            }
        }

        /// <summary>
        /// ウィンドウのコンフィグから値を反映させる
        /// </summary>
        private void reflectWindowConfiguration(MTWindowConfiguration objWinConf)
        {
            // Applies the saved size and position before the form is shown.
            this.Width = objWinConf.intSizeWidth;
            this.Height = objWinConf.intSizeHeight;
            Point objPoint = new Point();
            objPoint.X = objWinConf.intPositionX;
            objPoint.Y = objWinConf.intPositionY;
            this.Location = objPoint;
            
            // ビューメニュー
            if (objWinConf.intViewToolBar == MTWindowConfiguration.BarView.hide)
            {
                // The designer starts each bar checked, so only the hide case needs handling.
                // Unchecking raises the CheckedChanged handler, which hides the bar.
                toolBarToolStripMenuItem.Checked = false;
            }
            if (objWinConf.intViewStatusBar == MTWindowConfiguration.BarView.hide)
            {
                statusBarToolStripMenuItem.Checked = false;
            }
            if (objWinConf.intViewTaskBar == MTWindowConfiguration.BarView.hide)
            {
                taskBarToolStripMenuItem.Checked = false;
            }

        }

        /// <summary>
        /// メインフォームの設定を反映させる
        /// </summary>
        /// <param name="objMastOptConf">反映元</param>
        /// <param name="objNewOpt">反映値</param>
        /// <remarks>反映元イコール反映値    を行いたい時はnull
        ///          反映元に変更点のある項目だけ反映したい時は反映値を記入</remarks>
        private void reflectConfiguration(MTOptionConfiguration objMastOptConf, MTOptionConfiguration objNewOpt)
        {
            // A null master means startup. The live option object becomes the master, and
            // background run, auto update, auto start and language are applied unconditionally
            // from objNewOpt; proxy settings, intervals and the package start time are skipped.
            // With a master, only fields that differ are copied and applied.
            bool blnUpdateNoticeOldEnabled = false;

            // オプション設定の更新
            if (objMastOptConf == null)
            {
                blnUpdateNoticeOldEnabled = true;
                objMastOptConf = MTConfiguration.getInstance().clsOption;
            }

            if (blnUpdateNoticeOldEnabled ||
                objMastOptConf.intBackgroundRun != objNewOpt.intBackgroundRun)
            {
                // Background on shows the tray icon and checks repository access for the balloon
                // without stopping watchers. Background off removes the icon.
                objMastOptConf.intBackgroundRun = objNewOpt.intBackgroundRun;
                if (objMastOptConf.intBackgroundRun == MTOptionConfiguration.BackGround.On)
                {
                    setTrayIcon();
                    ShowBalloon( /* stopWatch */false);
                }
                else
                {
                    removeTrayIcon();
                }
            }

            if (blnUpdateNoticeOldEnabled == false)
            {
                // A new proxy type resets type, address and port together. If the type is
                // unchanged and is UserSetting, they are reset only when the address or port
                // differs.
                if (objMastOptConf.intNetProxyType != objNewOpt.intNetProxyType)
                {
                    objMastOptConf.setProxyProperty(objNewOpt.intNetProxyType,
                            objNewOpt.strNetProxyAddress, objNewOpt.intNetPortNum);
                }
                else if (objMastOptConf.intNetProxyType == MTOptionConfiguration.NetworkProxy.UserSetting)
                {
                    if (objMastOptConf.intNetPortNum != objNewOpt.intNetPortNum ||
                        objMastOptConf.strNetProxyAddress != objNewOpt.strNetProxyAddress)
                    {
                        objMastOptConf.setProxyProperty(objNewOpt.intNetProxyType,
                            objNewOpt.strNetProxyAddress, objNewOpt.intNetPortNum);
                    }
                }
            }

            if (blnUpdateNoticeOldEnabled == false &&
                objMastOptConf.intAutoUpdateInterval != objNewOpt.intAutoUpdateInterval)
            {
                objMastOptConf.intAutoUpdateInterval = objNewOpt.intAutoUpdateInterval;
            }

            if (blnUpdateNoticeOldEnabled ||
                objMastOptConf.intAutoUpdate != objNewOpt.intAutoUpdate)
            {
                // The auto-update option directly starts or stops the update thread created in
                // initialTimerThread.
                objMastOptConf.intAutoUpdate = objNewOpt.intAutoUpdate;
                if (objMastOptConf.intAutoUpdate == MTOptionConfiguration.AutoUpdate.On)
                {
                    _clsMTAutoUpdateThread.startAutoUpdate();
                }
                else
                {
                    _clsMTAutoUpdateThread.stopAutoUpdate();
                }
            }
            if (blnUpdateNoticeOldEnabled ||
                objMastOptConf.intAutoStart != objNewOpt.intAutoStart)
            {
                // Auto start creates or removes the startup shortcut. When that fails, the error
                // is reported and the flag reverted, so the saved option matches what exists on
                // disk.
                objMastOptConf.intAutoStart = objNewOpt.intAutoStart;
                if (objMastOptConf.intAutoStart == MTOptionConfiguration.AutoStart.On)
                {
                    // Start UpにMTマネージャのショートカットを追加
                    try
                    {
                        setAutoStartUp();
                    }
                    catch (Exception err)
                    {
                        logging.Error("MTMainForm", "reflectConfiguration", "setAutoStartUp threw an Exception.", err);
                        showErrDlgAddAutoStartUp();
                        // 失敗したので設定を戻す
                        objMastOptConf.intAutoStart = MTOptionConfiguration.AutoStart.Off;
                    }
                }
                else
                {
                    try
                    {
                        removeAutoStartUp();
                    }
                    catch (Exception)
                    {
                        // Start UpからMTマネージャを削除できない報告
                        showErrDlgRemoveAutoStartUp();
                        // 失敗したので設定を戻す
                        objMastOptConf.intAutoStart = MTOptionConfiguration.AutoStart.On;
                    }
                    // 自動起動でなく手動を上書きした場合はウインドウを見えるようにする。
                    if (blnUpdateNoticeOldEnabled)
                    {
                        // At startup with auto start off, the window is shown and activated here.
                        // With auto start on, this method does not show it.
                        this.Show();
                        this.Activate();
                    }
                }
            }

            if (blnUpdateNoticeOldEnabled ||
                _changeLanguage != objNewOpt.strLanguage)
            {
                // The language is only remembered; dispose() writes it into the configuration.
                _changeLanguage = objNewOpt.strLanguage;
            }

            if (blnUpdateNoticeOldEnabled == false)
            {
                // The package update interval and start time are copied when they differ. This
                // block runs only when a master was passed in.
                if (objMastOptConf.intPackageUpdateInterval != objNewOpt.intPackageUpdateInterval)
                {
                    objMastOptConf.intPackageUpdateInterval = objNewOpt.intPackageUpdateInterval;
                }
                if (blnUpdateNoticeOldEnabled  ||
                    !objMastOptConf.timPackageUpdateStartTime.tmsValue.Equals(objNewOpt.timPackageUpdateStartTime.tmsValue))
                {
                    objMastOptConf.timPackageUpdateStartTime = objNewOpt.timPackageUpdateStartTime;
                }
            }
        }

        /// <summary>
        /// notifyiconにリポジトリにアクセスできないものがあることを示すバルーンを表示させるかをチェック
        /// notifyiconにリポジトリにアクセスできないものがあることを示すバルーンを表示
        /// </summary>
        /// <param name="bStopWatch">リポジトリに接触できなかった場合、
        ///                          リポジトリ監視スレッドを停止するならtrue</param>
        private void ShowBalloon(bool bStopWatch)
        {
            // Each repository is checked with CheckRepositoryAccess. Any nonzero result shows the
            // inaccessible-repository balloon for 1000 ms, and with bStopWatch set, that
            // repository's running watcher is stopped.
            bool bShowBalloon = false;
            List<MTRepositoryManager> hstRepoMan = MTRepositoryManagers.GetAllRepositoryManager();
            foreach (MTRepositoryManager mtManager in hstRepoMan) 
            {
                String repoPath = mtManager.strRepositoryPath;
                if (mtManager.CheckRepositoryAccess(repoPath) != 0)
                {
                    bShowBalloon = true;
                    if (bStopWatch)
                    {
                        bool blnWatchThreadOn = mtManager.clsRepoWatchThread.blnEnable;
                        if (blnWatchThreadOn)
                        {
                            mtManager.clsRepoWatchThread.stopAutoUpdate();
                        }
                    }
                }
            }
            if (bShowBalloon)
            {
                ntfyTaskIcon.BalloonTipText = rGLS_NOT_REPOSITORY_ACCESS_BALLOON;
                ntfyTaskIcon.ShowBalloonTip(1000);
            }
        }


        /// <summary>
        /// リポジトリパス変更指示の動作
        /// </summary>
        /// <param name="clsRepository">リポジトリ</param>
        /// <param name="strNewPath">新しく追加するリポジトリパス</param>
        /// <param name="clsRepoSetting"></param>
        /// <returns>成功したらTrue</returns>
        private bool reflectRepositoryPathChange(
            MTRepositoryManager clsRepository, String strNewPath, MTRepositorySetting clsRepoSetting)
        {
            // Overload that always allows the copy confirmation dialog.
            return reflectRepositoryPathChange(clsRepository, strNewPath, true, clsRepoSetting);
        }

        /// <summary>
        /// リポジトリパス変更指示の動作
        /// </summary>
        /// <param name="clsRepository">リポジトリ</param>
        /// <param name="strNewPath">新しく追加するリポジトリパス</param>
        /// <param name="bolCopyDlg">コピーダイアログの出力可否</param>
        /// <param name="clsRepoSetting"></param>
        /// <returns>成功したらTrue</returns>
        private bool reflectRepositoryPathChange(
            MTRepositoryManager clsRepository, String strNewPath, bool bolCopyDlg, MTRepositorySetting clsRepoSetting)
        {
            // パスを取得し、格納パスとの比較を行う
            if (clsRepository.strRepositoryPath == strNewPath)
            {
                // 変更する必要なしなので、ダイアログの終了
                // ただし、名前の変更はあるかもしれない
                string mastname = clsRepository.clsRepoSetting.strName;
                // Same path: only the setting fields are copied, and they are registered under the
                // old name so that a rename takes effect. The download settings XML is then
                // rebuilt for the unchanged path.
                clsRepository.clsRepoSetting.strAddress = clsRepoSetting.strAddress;
                clsRepository.clsRepoSetting.strName = clsRepoSetting.strName;
                clsRepository.clsRepoSetting.PortNumber = clsRepoSetting.PortNumber;
                clsRepository.clsRepoSetting.Type = clsRepoSetting.Type;
                clsRepository.clsRepoSetting.Interval = clsRepoSetting.Interval;
                MTRepositoryManagers.ChangeRepositoryInfo(mastname, clsRepository.clsRepoSetting);

                // AutoDownloadSettings.xmlの作成
                clsRepository.createFolderTree2(clsRepository.strRepositoryPath);
            }
            else
            {
                // リポジトリの格納パスの作成
                if (!Directory.Exists(clsRepository.strRepositoryPath))
                {
                    // The old directory does not exist, so there is nothing to copy. The new path
                    // is adopted and saved: through OptionManager when no setting object was
                    // given, otherwise through ChangeRepositoryInfo under the old name.
                    clsRepository.strRepositoryPath = strNewPath;
                    if (clsRepoSetting == null)
                    {
                        OptionManager.SetSystemInfo_strRepository(clsRepository.emRepositoryVer, clsRepository.RepositoryOrder, strNewPath);
                    }
                    else
                    {
                        string mastname = clsRepository.clsRepoSetting.strName;
                        clsRepository.clsRepoSetting.strAddress = clsRepoSetting.strAddress;
                        clsRepository.clsRepoSetting.strName = clsRepoSetting.strName;
                        clsRepository.clsRepoSetting.PortNumber = clsRepoSetting.PortNumber;
                        clsRepository.clsRepoSetting.Type = clsRepoSetting.Type;
                        clsRepository.clsRepoSetting.Interval = clsRepoSetting.Interval;
                        MTRepositoryManagers.ChangeRepositoryInfo(mastname, clsRepository.clsRepoSetting);
                    }
                    
                    // 使用不可状態の解除
                    menuMain.Items[1].Enabled = true;
                    // The UI disabled by getAccessRepository is re-enabled, because the repository
                    // now has a path.
                    menuMain.Items[2].Enabled = true;
                    menuMain.Items[3].Enabled = true;
                    menuMain.Items[4].Enabled = true;
                    stpTaskBar.Enabled = true;
                    stpActionBar.Enabled = true;
                    // The MDI client area is found by its runtime type name. The first match is
                    // enabled and the loop stops.
                    for (int i = 0; i < this.Controls.Count; i++)
                    {
                        if (this.Controls[i].GetType().ToString() == @"System.Windows.Forms.MdiClient")
                        {
                            this.Controls[i].Enabled = true;
                            break;
                        }
                    }

                    // タイマーイベントの起動
                    clsRepository.clsRepoWatchThread.blnRepositoryPathChange = true;
                    // The path-change flag is set before a timer pass is forced, so the watch
                    // thread knows the path moved. Listeners then get evtInitializeFinished with
                    // this repository, and display mode is restored.
                    clsRepository.clsRepoWatchThread.execTimeUpEvent(this, EventArgs.Empty);

                    // 初期化完了を通知
                    if (evtInitializeFinished != null)
                    {
                        InitializeFinishedEventArgs e = new InitializeFinishedEventArgs(clsRepository);
                        evtInitializeFinished(this, e);
                    }

                    this._blnDispMode = true;
                    return true;
                }
                else
                {
                    // The old directory exists. Without the dialog nothing is copied; with it,
                    // only Yes copies the data.
                    bool blnRepoDataCopy;

                    // コピーするのかしないのか
                    if (!bolCopyDlg)
                    {
                        // コピー処理をしない
                        blnRepoDataCopy = false;

                    }
                    else
                    {
                        DialogResult clsDlgRes =
                            showMTDialog(rGLS_DLG_OPT_MOVE_REPO_PATH, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (clsDlgRes == DialogResult.Yes)
                        {
                            blnRepoDataCopy = true;
                        }
                        else
                        {
                            blnRepoDataCopy = false;
                        }
                    }



                    // リポジトリ監視スレッドの停止
                    bool blnWatchThreadOn = clsRepository.clsRepoWatchThread.blnEnable;
                    // The watcher is paused during the move and restarted in the finally block
                    // only if it was running before.
                    if (blnWatchThreadOn)
                    {
                        clsRepository.clsRepoWatchThread.stopAutoUpdate();
                    }

                    Cursor aryPrevCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        // リポジトリの格納パスのコピー
                        String strMastPath = clsRepository.strRepositoryPath;

                        using (MTProgressDialog frmProgress = new MTProgressDialog())
                        {
                            // フォームを超える事柄はinvokeRequiredを使わないといけない

                            int intFileCopyCounter = 0;

                            frmProgress.TitleText = this.Text;
                            // The progress maximum is the number of files GetFilesMostDeep finds
                            // under the old path. Example: 40 files; after the third copy event
                            // the dialog shows 3 of 40 through the localized format.
                            frmProgress.MaxValue = MTDirectory.GetFilesMostDeep(strMastPath).Length;
                            EventHandler copyEvt =
                                delegate(object sender, EventArgs e)
                                {
                                    // FileCopyEvent is static, so events raised on other threads
                                    // are ignored by comparing against the dialog's background
                                    // thread.
                                    if (frmProgress.BackGroundThread == System.Threading.Thread.CurrentThread)
                                    {
                                        ++intFileCopyCounter;
                                        frmProgress.NowValue = intFileCopyCounter;
                                        int iMax = frmProgress.MaxValue;
                                        frmProgress.DlgMessage =
                                            String.Format(rGLS_DLG_REPO_COPY_MSG_FORMAT, intFileCopyCounter.ToString(), iMax.ToString());
                                    }
                                };
                            MTRepositoryManager.FileCopyEvent += copyEvt;
                            try
                            {
                                // changeRepositoryPath runs on the dialog's background thread. Any
                                // result other than Yes rethrows the exception the dialog
                                // captured: an MTRepositoryAccessException is caught below and
                                // makes the method return false, and other exception types
                                // propagate to the caller.
                                frmProgress.BackGroundAction = delegate()
                                {
                                    clsRepository.changeRepositoryPath(strMastPath, strNewPath, blnRepoDataCopy);
                                };

                                DialogResult dlgRes = frmProgress.ShowDialog(this);
                                if (dlgRes != DialogResult.Yes)
                                {
                                    throw frmProgress.BGThrowException;
                                }
                            }
                            finally
                            {
                                // The static handler is removed in any case, so later copies do
                                // not update a disposed dialog.
                                MTRepositoryManager.FileCopyEvent -= copyEvt;
                            }
                        }

                        // The new path is recorded and saved only after the copy succeeded.
                        clsRepository.strRepositoryPath = strNewPath;
                        if (clsRepoSetting == null)
                        {
                            OptionManager.SetSystemInfo_strRepository(clsRepository.emRepositoryVer, clsRepository.RepositoryOrder, strNewPath);
                        }
                        else
                        {
                            string mastname = clsRepository.clsRepoSetting.strName;
                            clsRepository.clsRepoSetting.strAddress = clsRepoSetting.strAddress;
                            clsRepository.clsRepoSetting.strName = clsRepoSetting.strName;
                            clsRepository.clsRepoSetting.PortNumber = clsRepoSetting.PortNumber;
                            clsRepository.clsRepoSetting.Type = clsRepoSetting.Type;
                            clsRepository.clsRepoSetting.Interval = clsRepoSetting.Interval;
                            MTRepositoryManagers.ChangeRepositoryInfo(mastname, clsRepository.clsRepoSetting);
                        }

                        // When data was copied, the update XML of each enabled group is
                        // regenerated for the new location.
                        if (blnRepoDataCopy)
                        {
                            clsRepository.createAllEnableGroupXUpdateXML();
                        }

                        // リポジトリパスの情報が変わったことをリポジトリ監視スレッドに伝える
                        clsRepository.clsRepoWatchThread.blnRepositoryPathChange = true;
                        // Tells the watch thread the path changed and forces a pass against the
                        // new location.
                        clsRepository.clsRepoWatchThread.execTimeUpEvent(this, EventArgs.Empty);
                    }
                    catch (MTRepositoryAccessException repoAEx)
                    {
                        // The failure is logged and reported, and false is returned; the finally
                        // block still restores the cursor and the watcher.
                        MTConfiguration.outErrorLog(repoAEx);
                        showErrDlgNewRepositoryAccess();
                        return false;
                    }
                    finally
                    {
                        // リポジトリ監視スレッドの再開
                        Cursor.Current = aryPrevCursor;
                        if (blnWatchThreadOn)
                        {
                            clsRepository.clsRepoWatchThread.startAutoUpdate();
                        }
                    }

                    // 表示モードでない場合は再起動を促す
                    if (!this._blnDispMode)
                    {
                        // In disabled display mode the user is asked to restart after the path
                        // change.
                        showMTDialog(rGLS_DLG_MESSAGE_RESTART, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// リポジトリサービスのアドレス変更処理
        /// </summary>
        private bool repositoryServiceAddressChange(
            MTRepositoryManager clsRepository, MTRepositorySetting clsNewRepoSetting)
        {
            // Address and port are compared case-insensitively. A match means no copy is needed,
            // and if the repository is also available with a non-empty path, only the settings are
            // saved.
            Cursor aryPrevCursor = Cursor.Current;
            try
            {
                String mastname = clsRepository.clsRepoSetting.strName;
                String strMastPath = clsRepository.strRepositoryPath;
                bool bDiffrentAddrOrPath = true;
                bool bEnabledRepository = false;
                if (String.Compare(clsRepository.Address, clsNewRepoSetting.strAddress, true) == 0 &&
                    clsRepository.PortNumber == clsNewRepoSetting.PortNumber)
                {
                    bDiffrentAddrOrPath = false;
                    if (clsRepository.blnAvailable && 
                        !String.IsNullOrEmpty(clsRepository.strRepositoryPath))
                    {
                        bEnabledRepository = true;
                    }
                }
                else
                {
                    // コピーするのかしないのか
                    DialogResult clsDlgRes =
                        showMTDialog(rGLS_DLG_OPT_MOVE_REPO_PATH, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    // A different address asks whether to copy. On Yes, profiles, software and
                    // firmware files are copied to the other repository under a progress dialog.
                    if (clsDlgRes == DialogResult.Yes)
                    {
                        using (MTProgressDialog frmProgress = new MTProgressDialog())
                        {
                            // フォームを超える事柄はinvokeRequiredを使わないといけない
                            int intProfileCopyCounter = 0;
                            frmProgress.TitleText = this.Text;
                            // The progress maximum is the profile count plus the files in the
                            // software and firmware folders. Example: 10 profiles, 5 software
                            // files and 3 firmware files give 18 steps.
                            frmProgress.MaxValue = clsRepository.clsUserManagers.GetTotalCountOfProfiles(null, false);
                            String strBinPath = clsRepository.strRepositoryPath + Path.DirectorySeparatorChar +
                                clsRepository.cFOLDER_SOFTWARES;
                            frmProgress.MaxValue += MTDirectory.GetFilesMostDeep(strBinPath).Length;
                            String strFirmPath = clsRepository.strRepositoryPath + Path.DirectorySeparatorChar + 
                                clsRepository.cFOLDER_FIRMWARES;
                            frmProgress.MaxValue += MTDirectory.GetFilesMostDeep(strFirmPath).Length;
                            EventHandler copyEvt =
                                delegate(object sender, EventArgs e)
                                {
                                    if (frmProgress.BackGroundThread == System.Threading.Thread.CurrentThread)
                                    {
                                        ++intProfileCopyCounter;
                                        frmProgress.NowValue = intProfileCopyCounter;
                                        int iMax = frmProgress.MaxValue;
                                        frmProgress.DlgMessage =
                                            String.Format(rGLS_DLG_REPO_COPY_MSG_FORMAT, intProfileCopyCounter.ToString(), iMax.ToString());
                                    }
                                };
                            MTRepositoryManager.FileCopyEvent += copyEvt;
                            try
                            {
                                frmProgress.BackGroundAction = delegate()
                                {
                                    clsRepository.CopyProfileToAnotherRepository(clsNewRepoSetting);
                                };

                                DialogResult dlgRes = frmProgress.ShowDialog(this);
                                if (dlgRes != DialogResult.Yes)
                                {
                                    // A failed copy rethrows the captured exception. A
                                    // MTRepositoryServiceException makes the method return false;
                                    // other types propagate.
                                    throw frmProgress.BGThrowException;
                                }
                            }
                            finally
                            {
                                MTRepositoryManager.FileCopyEvent -= copyEvt;
                            }
                        }
                    }
                }

                // アドレスを変更し監視を始める
                clsRepository.clsRepoSetting.strAddress = clsNewRepoSetting.strAddress;
                // The settings are always overwritten and registered under the old name, whether
                // or not anything was copied.
                clsRepository.clsRepoSetting.strName = clsNewRepoSetting.strName;
                clsRepository.clsRepoSetting.PortNumber = clsNewRepoSetting.PortNumber;
                clsRepository.clsRepoSetting.Type = clsNewRepoSetting.Type;
                clsRepository.clsRepoSetting.Interval = clsNewRepoSetting.Interval;
                Cursor.Current = Cursors.WaitCursor;
                MTRepositoryManagers.ChangeRepositoryInfo(mastname, clsRepository.clsRepoSetting);

                // A repository not yet considered usable (new address, or same address but
                // unavailable) is redirected when the address changed. A failed redirect is only
                // logged. The service is then reinitialized, a watch pass is forced and the
                // download settings XML is rebuilt.
                if (!bEnabledRepository)
                {
                    if (bDiffrentAddrOrPath)
                    {
                        if (!clsRepository.SetRedirectToRS(clsNewRepoSetting.strAddress,
                            clsNewRepoSetting.PortNumber))
                        {
                            logging.Error("MTMainForm", "repositoryServiceAddressChange",
                                "SetRedirectToRS failed.  [IP={0}, PORT={1}].",
                                clsNewRepoSetting.strAddress,
                                clsNewRepoSetting.PortNumber);
                        }
                    }
                    clsRepository.InitialRepositoryService(false);
                    clsRepository.clsRepoWatchThread.blnRepositoryPathChange = true;
                    clsRepository.clsRepoWatchThread.doTimerProc();

                    // AutoDownloadSettings.xmlの作成
                    clsRepository.createAllEnableGroupXUpdateXML();
                }
            }
            catch (MTRepositoryServiceException svcEx)
            {
                MTConfiguration.outErrorLog(svcEx);
                showErrDlgNewRepositoryAccess();
                return false;
            }
            finally
            {
                // The cursor is restored on every path, including the early false return.
                Cursor.Current = aryPrevCursor;
            }
            return true;
        }

        /// <summary>
        /// マネージャタスクを追加
        /// </summary>
        /// <param name="mgtManagerTsk">追加するマネージャタスク</param>
        private void addTask(IMTManagerTask mgtManagerTsk)
        {
            // One-based position of the new task. Every task after the first is preceded by a
            // separator on the task bar.
            int intLocalTaskNum = _hstManageTaskList.Count + 1;
            // taskメニューにボタンを配置
            if (intLocalTaskNum > 1)
            {
                // 範囲の区切りを貼る
                stpTaskBar.Items.Add(new ToolStripSeparator());
            }
            // Spaces in the task name become line breaks, so multi-word names stack under the
            // icon. The button's Name keeps the original task name and serves as the lookup key.
            ToolStripButton tsb = new ToolStripButton(
                mgtManagerTsk.strTaskName.Replace(' ', '\n'), mgtManagerTsk.objTaskIcon, evtTaskIcon_Click);
            tsb.ToolTipText = mgtManagerTsk.strTaskName;
            tsb.Name = mgtManagerTsk.strTaskName;
            tsb.ImageScaling = ToolStripItemImageScaling.None;
            tsb.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            tsb.TextImageRelation = TextImageRelation.ImageAboveText;
            stpTaskBar.Items.Add(tsb);

            // Dictionary.Add throws on a duplicate task name, so task names must be unique.
            _hstManageTaskList.Add(mgtManagerTsk.strTaskName, mgtManagerTsk);

            int intMenuLocalTaskNum = this._aryTaskMenuControls.Count + 1;
            // The menu shortcut is Ctrl plus the position digit. For the three tasks built by
            // initialManagementTask this gives Ctrl+1, Ctrl+2 and Ctrl+3.
            Keys keyTaskNumber = (Keys)Enum.Parse(typeof(Keys),
                @"D" + intMenuLocalTaskNum.ToString());
            ToolStripMenuItem tmsmi = new ToolStripMenuItem(mgtManagerTsk.strTaskMenuString);
            tmsmi.CheckOnClick = false;
            tmsmi.Checked = false;
            tmsmi.CheckState = CheckState.Unchecked;
            tmsmi.Name = mgtManagerTsk.strTaskName;
            tmsmi.ShortcutKeys = Keys.Control | keyTaskNumber;
            tmsmi.AutoSize = true;
            tmsmi.Click += new EventHandler(this.taskToolStripMenuItem_Click);
            // 管理リストに入れる
            this._aryTaskMenuControls.Add(tmsmi.Name, tmsmi);
            // メニューダイアログへtaskメニューを配置
            this.taskToolStripMenuItem.DropDownItems.Add(tmsmi);
        }

        /// <summary>
        /// タスクトレイアイコンを設定する．  
        /// </summary>
        /// <remarks>
        /// downloadの状態によって挙動を変更する。
        /// </remarks>
        private void setTrayIcon()
        {
            // With no download running the animation stops and the static application icon is
            // shown; otherwise the animation timer starts. In both cases background mode is marked
            // and the icon made visible.
            if (_intRunningUpdateCnt == 0)
            {
                tmrTrayDLIconAnime.Enabled = false;
                IntPtr hIcon = global::ManagerTool.Properties.Resources.Application.GetHicon();
                ntfyTaskIcon.Icon = Icon.FromHandle(hIcon);
            }
            else
            {
                tmrTrayDLIconAnime.Enabled = true;
            }

            _blnBackGround = true;
            ntfyTaskIcon.Visible = true;
        }

        private void removeTrayIcon()
        {
            // Stops the animation, hides the icon and leaves background mode, so the next close
            // really closes.
            tmrTrayDLIconAnime.Enabled = false;
            ntfyTaskIcon.Visible = false;
            _blnBackGround = false;
        }


        /// <summary>
        /// スレッドインスタンス破棄メソッド．  
        /// </summary>
        /// <remarks>
        /// downloadスレッドを含むスレッドを破棄します。
        /// </remarks>
        private bool dispose()
        {
            // Called from FormClosing once closing is allowed. The window is hidden first, then
            // the tasks are disposed.
            this.Visible = false;

            foreach (IMTManagerTask objMgtManagerTsk in _hstManageTaskList.Values)
            {
                objMgtManagerTsk.dispose();
            }
            // downloadスレッド終了
            if (this._intRunningUpdateCnt != 0)
            {
                // スレッドクローズ要求を出す
                MTUpdateManager managerUpdateThread = MTUpdateManager.getInstance();
                // Update threads are stopped and disposed only when a download is running;
                // otherwise they are left as they are.
                foreach (MTUpdateThread clsScriptThread in managerUpdateThread.hstUpdateThreads.Values)
                {
                    clsScriptThread.stopAutoUpdate();
                    clsScriptThread.Dispose();
                }
            }

            // ウィンドウ設定の保存
            MTConfiguration objConf = MTConfiguration.getInstance();
            MTWindowConfiguration objWinConf = objConf.clsWindow;
            // The remembered bounds are saved instead of the current ones, so a minimized window
            // stores its last normal size and position.
            objWinConf.intSizeWidth = this._sizeWindowsFormSize.Width;
            objWinConf.intSizeHeight = this._sizeWindowsFormSize.Height;
            objWinConf.intPositionX = this._poWindowsFormLocation.X;
            objWinConf.intPositionY = this._poWindowsFormLocation.Y;
            if (this.toolBarToolStripMenuItem.Checked)
            {
                objWinConf.intViewToolBar = MTWindowConfiguration.BarView.show;
            }
            else
            {
                objWinConf.intViewToolBar = MTWindowConfiguration.BarView.hide;
            }
            if (this.statusBarToolStripMenuItem.Checked)
            {
                objWinConf.intViewStatusBar = MTWindowConfiguration.BarView.show;
            }
            else
            {
                objWinConf.intViewStatusBar = MTWindowConfiguration.BarView.hide;
            }
            if (this.taskBarToolStripMenuItem.Checked)
            {
                objWinConf.intViewTaskBar = MTWindowConfiguration.BarView.show;
            }
            else
            {
                objWinConf.intViewTaskBar = MTWindowConfiguration.BarView.hide;
            }

            // Counts task buttons up to and including the checked one, giving a one-based index.
            // Example: second button checked → 2. If none is checked, the count ends at the number
            // of buttons. initMDIChild subtracts 1 when restoring.
            int taskNum = 0;
            foreach (ToolStripItem menu in stpTaskBar.Items)
            {
                ToolStripButton button = menu as ToolStripButton;
                if (button != null)
                {
                    taskNum++;
                    if (button.Checked)
                    {
                        break;
                    }
                }
            }
            // Enum.Parse accepts a numeric string even when no member has that value.
            objWinConf.intSelectedTask = (MTWindowConfiguration.Task)Enum.Parse(
                typeof(MTWindowConfiguration.Task), taskNum.ToString());

            // コンフィグファイル保存
            MTOptionConfiguration objOpt = objConf.clsOption;
            // A pending language change is written only if it differs from the stored one.
            if (_changeLanguage != null &&
                _changeLanguage != objOpt.strLanguage)
            {
                objOpt.strLanguage = _changeLanguage;
            }

            // The license library is freed before saving.
            if (_hDLL != 0)
            {
                FreeLibrary(_hDLL);
                _hDLL = 0;
            }

            try
            {
                // Save errors are logged and reported, and false is returned; FormClosing ignores
                // the return value, so closing proceeds anyway.
                objConf.saveConfiguration();
            }
            catch (UnauthorizedAccessException ucex)
            {
                MTConfiguration.outErrorLog(ucex);
                showErrDlgConfFileAccess();
                return false;
            }
            catch (System.IO.IOException IOex)
            {
                MTConfiguration.outErrorLog(IOex);
                showErrDlgConfFileAccess();
                return false;
            }
            catch (System.Xml.XmlException Xmlex)
            {
                MTConfiguration.outErrorLog(Xmlex);
                showMTDialog(rGLS_DLG_ERR_CONF_FILE_DATA, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 管理machine、Software、Firmwareの初期化
        /// </summary>
        private void initialManagementTask()
        {
            // The order user, software, firmware sets the task button order, the Ctrl+digit
            // shortcuts and the meaning of the saved task index. Only software and firmware are
            // wired to the shared download progress bar.
            this.addTask(new MTUserForm(this));
            MTSoftwareForm objTskSoft = new MTSoftwareForm(this);
            // 共通化するプログレスバーをタスク側で参照出来るようにする
            objTskSoft.evtProgressBarAdd += new dlgProgressBarAddEventHandler(stpProgressBarAdd);
            objTskSoft.evtProgressBarRemove += new dlgProgressBarRemoveEventHandler(stpProgressBarRemove);
            objTskSoft.evtProgressBarValue += new dlgProgressBarSetValueEventHandler(stpProgressBarSetValue);
            this.addTask(objTskSoft);
            MTFirmwareForm objTskFirm = new MTFirmwareForm(this);
            // 共通化するプログレスバーをタスク側で参照出来るようにする
            objTskFirm.evtProgressBarAdd += new dlgProgressBarAddEventHandler(stpProgressBarAdd);
            objTskFirm.evtProgressBarRemove += new dlgProgressBarRemoveEventHandler(stpProgressBarRemove);
            objTskFirm.evtProgressBarValue += new dlgProgressBarSetValueEventHandler(stpProgressBarSetValue);
            this.addTask(objTskFirm);
        }

        /// <summary>
        /// 管理machine、Software、Firmwareのタイマースレッド初期化
        /// </summary>
        private void initialTimerThread()
        {
            // Runs only once; later calls return immediately.
            if (this._clsMTAutoUpdateThread != null)
            {
                return;
            }

            // スレッドの管理
            MTUpdateManager mgrMTThread = MTUpdateManager.getInstance();

            // 管理スレッドの加入
            this._clsMTAutoUpdateThread = new MTManagerToolUpdateThread(cTHREAD_NAME_MT_UPDATE);

            //MainFormは各スレッドの状態の管理を行う
            this._clsMTAutoUpdateThread.evtConfirmedNewVersion += 
                new MTManagerToolUpdateThread.dlgConfirmedNewVersionEvent(evthndlUpdateManagerTool);
            // 管理スレッドの終了時にMainFormの終了フローを実行する
            this._clsMTAutoUpdateThread.evtFormClose += new MTTimerThread.MTEventHandler(
                this.titmExitToolStripMenuItem_Click);
            // Registering with MTUpdateManager puts this thread into hstUpdateThreads, so the
            // handler loop below includes it.
            mgrMTThread.addUpdateThread(this._clsMTAutoUpdateThread);

            //AutoUpdateタイマースタート
            List<MTRepositoryManager> allREPO = MTRepositoryManagers.GetAllRepositoryManager();
            foreach (MTRepositoryManager clsRepoManager in allREPO)
            {
                // Watch threads are created and started only for repositories that do not have one
                // yet.
                if (clsRepoManager.clsRepoWatchThread == null)
                {
                    // リポジトリを監視するスレッドの加入
                    RegisterEventInRepository(clsRepoManager);
                    clsRepoManager.clsRepoWatchThread.startAutoUpdate();
                }
            }

            //MainFormは各スレッドの状態の管理を行う
            foreach (MTUpdateThread thread in mgrMTThread.hstUpdateThreads.Values)
            {
                // 開始時
                thread.evtStartAutoDownload += new MTUpdateThread.dlgStartEndEvent(this.startingAutoUpdate);
                // 終了時
                thread.evtEndAutoDownload += new MTUpdateThread.dlgStartEndEvent(this.endingAutoUpdate);
                // Cancel and error also go to endingAutoUpdate, so each start must be matched by
                // exactly one end, cancel or error for the count to return to zero. Only threads
                // registered at this moment get these handlers.
                thread.evtCanceledAutoDownload += new MTUpdateThread.dlgStartEndEvent(this.endingAutoUpdate);
                // エラー終了時
                thread.evtErrorAutoDownload += new ErrorEventHandler(this.endingAutoUpdate);
            }
        }


        /// <summary>
        /// スタートアップへ設置
        /// </summary>
        /// <returns>自動起動登録の成否がセットされています</returns>
        private bool setAutoStartUp()
        {
            // The shortcut name is the executable name without extension plus ".lnk", placed in
            // the all-users Startup folder. Example: "Tool.exe" becomes "Tool.lnk".
            string myPath = MTConfiguration.getCurrentPath();
            string myName = Path.GetFileNameWithoutExtension(myPath);

            string startupLnk = myName + cFILE_EXTENSION_LINK;
            string startupShortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), startupLnk);

            // 既存リンクを削除する
            if (File.Exists(startupShortcut))
            {
                // Any existing shortcut is deleted first, so the new one always points at the
                // current executable.
                File.Delete(startupShortcut);
            }
            // リンクファイルの作成
            bool blnSaved = true;
            try
            {
                this.SaveStartupShortcut(startupShortcut);
            }
            catch (Exception err)
            {
                logging.Error("MTMainForm", "setAutoStartUp", "SaveStartupShortcut threw an Exception.", err);
                // When the all-users shortcut cannot be written, the user is told and the per-user
                // Startup folder is used instead. Exceptions from that fallback propagate to
                // reflectConfiguration, which reverts the option. Otherwise the method returns
                // true.
                blnSaved = false;
            }
            if (blnSaved == false)
            {
                // 個人のスタートアップを対象に変更する
                string tmpMsg = string.Format(rGLS_DLG_ERR_CANT_MAKE_ALL_USER_SHORTCUT, Environment.UserName);
                showMTDialog(tmpMsg, MessageBoxButtons.OK, MessageBoxIcon.Information);

                startupShortcut = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Startup), startupLnk);
                if (File.Exists(startupShortcut))
                {
                    File.Delete(startupShortcut);
                }
                this.SaveStartupShortcut(startupShortcut);
            }
            return true;
        }
        private void SaveStartupShortcut(String strShortcutPath)
        {
            // The shortcut targets the current executable, works in its directory and opens a
            // normal window.
            string myPath = MTConfiguration.getCurrentPath();
            ShellLink lnkFile = new ShellLink();
            lnkFile.TargetPath = myPath;
            lnkFile.WorkingDirectory = Path.GetDirectoryName(myPath);
            lnkFile.DisplayMode = 1;    // SW_SHOWNORMAL
            lnkFile.Save(strShortcutPath);
        }

        /// <summary>
        /// スタートアップから登録を解除する
        /// </summary>
        /// <returns>自動起動解除の成否がセットされています</returns>
        private bool removeAutoStartUp()
        {
            // Both the all-users and the per-user Startup folders are cleaned.
            string myPath = MTConfiguration.getCurrentPath();
            string myName = Path.GetFileNameWithoutExtension(myPath);
            string startupLnk = myName + cFILE_EXTENSION_LINK;
            string startupShortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), startupLnk);

            // 既存リンクを削除する
            Exception exAllUser = null;
            bool blnRemoved = false;
            try
            {
                if (File.Exists(startupShortcut))
                {
                    File.Delete(startupShortcut);
                    blnRemoved = true;
                }
            }
            catch (Exception err)
            {
                // An all-users failure is stored rather than thrown, so the per-user shortcut is
                // still removed; it is rethrown afterwards.
                exAllUser = err;
            }

            startupShortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Startup), startupLnk);
            if (File.Exists(startupShortcut))
            {
                File.Delete(startupShortcut);
                blnRemoved = true;
            }
            if (exAllUser != null)
            {
                throw exAllUser;
            }

            // True when at least one shortcut was deleted; false when none existed.
            return blnRemoved;
        }

        /// <summary>
        /// 言語のgls化
        /// </summary>
        private void initTextByGloss()
        {
            // Loading the configuration may fail. That exception is kept until the strings are
            // loaded, so the constructor's catch can still show a localized message.
            Exception exStored = null;
            try
            {
                MTConfiguration objConfig = MTConfiguration.getInstance(); // 本クラスコンフィグはmgtConfigから参照
            }
            catch (Exception err)
            {
                exStored = err;
            }

            // 設定情報にて言語の変更を行う
            MTOptionConfiguration objOption = MTConfiguration.getInstance().clsOption;
            // The language code comes from the options. If the configuration failed to load, this
            // second getInstance call is what supplies the option object.
            String strLang = objOption.strLanguage;

            // MTメインフォーム
            GlossaryLibrary.api i18nEngin = new GlossaryLibrary.OlyDataEscCodeCnv();

            // Opens the glossary for the language. The result decides whether any localized text
            // is available.
            GlossaryLibrary.OlyDataKeep.GlossaryResult gr = i18nEngin.OlyCreateGlossInstance(
                global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, strLang);

            // 言語ファイルがない時の処理
            string message = string.Empty;
            string title = string.Empty;
            bool blnHasException = true;
            // Broken or missing definitions show a localized message and loading continues. A
            // language that is not installed shows fixed English text and then throws
            // FileNotFoundException.
            switch (gr)
            {
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.FILE_IS_BROKEN:
                    message = i18nEngin.GetDataString(1372); //1372 A definition file is broken. \nRe-install-ment recommendation.
                    title = i18nEngin.GetDataString(1373);
                    break;
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.ELEMENT_NOT_FOUND:
                    message = i18nEngin.GetDataString(1371); //1371 A definition file is not found. \nRe-install-ment recommendation.
                    title = i18nEngin.GetDataString(1373);
                    break;
                case GlossaryLibrary.OlyDataKeep.GlossaryResult.NOT_INSTALLED:
                    message = "Your specified language is not installed in your PC.\nPlease reinstall System Configuration Program.";
                    title = "Error";
                    blnHasException = false;
                    break;
                default:
                    break;
            }
            // The dialog appears only when one of the error cases set a message.
            if (!String.IsNullOrEmpty(message))  // メッセージがある時にDialogを出す
            {
                System.Windows.Forms.MessageBox.Show(message, title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (!blnHasException)
            {
                throw new FileNotFoundException();
            }

            // Form
            this.Text = i18nEngin.GetDataString(1000);
            this.fileToolStripMenuItem.Text = i18nEngin.GetDataString(1005);
            this.optionsToolStripMenuItem.Text = i18nEngin.GetDataString(1006);
            this.SecuritytoolStripMenuItem2.Text = i18nEngin.GetDataString(1432);  // Security 
            this.exitToolStripMenuItem.Text = i18nEngin.GetDataString(1007);
            this.viewToolStripMenuItem.Text = i18nEngin.GetDataString(1008);
            this.toolBarToolStripMenuItem.Text = i18nEngin.GetDataString(1009);
            this.statusBarToolStripMenuItem.Text = i18nEngin.GetDataString(1010);
            this.taskBarToolStripMenuItem.Text = i18nEngin.GetDataString(1011);
            this.taskToolStripMenuItem.Text = i18nEngin.GetDataString(1012);
            this.actionToolStripMenuItem.Text = i18nEngin.GetDataString(1017);
            this.helpToolStripMenuItem.Text = i18nEngin.GetDataString(1032);
            this.contentsToolStripMenuItem.Text = i18nEngin.GetDataString(1033);
            this.contentsToolStripMenuItem.ShortcutKeyDisplayString = i18nEngin.GetDataString(1034);
            this.checkForUpdatesToolStripMenuItem.Text = i18nEngin.GetDataString(1035);
            this.legalNoticesMenuItem.Text = i18nEngin.GetDataString(1447);  // Legal notices
            this.trademarksMenuItem.Text = i18nEngin.GetDataString(1448);  // Trademarks
            this.thirdPartySoftwareMenuItem.Text = i18nEngin.GetDataString(1449);  // 3rd party software
            this.aboutManagerToolToolStripMenuItem.Text = i18nEngin.GetDataString(1036);
            this.showInputSerialDialogToolStripMenuItem.Text = i18nEngin.GetDataString(1413);  // Input Serial Number
            // The tray tooltip mirrors the localized window title.
            this.ntfyTaskIcon.Text = this.Text;
            this.titmMainWindowToolStripMenuItem.Text = i18nEngin.GetDataString(1134);
            this.titmExitToolStripMenuItem.Text = i18nEngin.GetDataString(1135);

            // MTメインフォーム用メッセージ
            rGLS_DLG_MT_NOT_UPDATE = i18nEngin.GetDataString(1137);
            rGLS_DLG_MT_UPDATE = i18nEngin.GetDataString(1138);
            rGLS_DLG_MT_UPDATE_FILESIZE = i18nEngin.GetDataString(1139);
            rGLS_DLG_MT_ERR_CHK_UPDT = i18nEngin.GetDataString(1140);
            rGLS_DLG_MT_ERR_DOWNLOAD = i18nEngin.GetDataString(1141);
            rGLS_DLG_ERR_REPO_ACCESS = i18nEngin.GetDataString(1166);
            rGLS_DLG_ERR_REPO_FILE_FORMAT = i18nEngin.GetDataString(1190);
            rGLS_DLG_ERR_NEW_REPO_ACCESS = i18nEngin.GetDataString(1188);
            rGLS_DLG_OPT_MOVE_REPO_PATH = i18nEngin.GetDataString(1161);
            rGLS_DLG_ERR_CONF_FILE_DATA = i18nEngin.GetDataString(1174);
            rGLS_DLG_EXIT_DOWNLOADING = i18nEngin.GetDataString(1184);
            rGLS_DLG_ERR_CONF_FILE_ACCESS = i18nEngin.GetDataString(1173);
            rGLS_DLG_ERR_ADD_AUTO_START = i18nEngin.GetDataString(1185);
            rGLS_DLG_ERR_REMOVE_AUTO_START = i18nEngin.GetDataString(1187);
            rGLS_DLG_ERR_CTRL_FILE = i18nEngin.GetDataString(1171);
            rGLS_DLG_ERR_NOT_FOND_CTRL_FILE = i18nEngin.GetDataString(1169);
            rGLS_BALLOON_MSG = i18nEngin.GetDataString(1227);
            rGLS_BALLOON_TITLE = i18nEngin.GetDataString(1243);
            rGLS_DLG_ERR_STARTUP_REPOSITORY_ACCESS = i18nEngin.GetDataString(1338);
            rGLS_DLG_REPO_COPY_MSG_FORMAT = i18nEngin.GetDataString(1342);
            _strHelpShortcutName = i18nEngin.GetDataString(1337);
            rGLS_DLG_ERR_SHARE_FOLDER = i18nEngin.GetDataString(1345);
            rGLS_DLG_ERR_NOT_ACCESS = i18nEngin.GetDataString(1346);
            rGLS_DLG_ERR_NOR_WRITE = i18nEngin.GetDataString(1347);
            rGLS_DLG_MESSAGE_RESTART = i18nEngin.GetDataString(1225);
            rGLS_NOT_REPOSITORY_ACCESS_BALLOON = i18nEngin.GetDataString(1358);
            _popmessageClosingWait = i18nEngin.GetDataString(1370);
            rGLS_DLG_ERR_FIND_ILLEGAL_PROFILE = i18nEngin.GetDataString(1375);
            rGLS_DLG_ERR_DELETE_ILLEGAL_PROFILE = i18nEngin.GetDataString(1376);
            rGLS_DLG_ERR_CANT_MAKE_ALL_USER_SHORTCUT = i18nEngin.GetDataString(1186);  // Can't make a shortcut for all user. Made a shortcut for your username[{0}].
            rGLS_DLG_ERR_CANT_GET_REPO_INFO = i18nEngin.GetDataString(1175);  // Can't get the Path of Repository.
            rGLS_DLG_INFO_FREE_TRIAL_REMAIN_DAYS = i18nEngin.GetDataString(1414);  // Number of remaining days in this trial is {0} days.
            rGLS_DLG_ERR_FREE_TRIAL_EXPIRED = i18nEngin.GetDataString(1415);  // You cannot use this software because the trial period is expired.
            rGLS_DLG_ERR_DISK_FREE_SPACE = i18nEngin.GetDataString(1431);  // There are not enough free space on the disk.
            rGLS_STATUS_BAR_CHECKING_REPO = i18nEngin.GetDataString(1405);  // Checking repository access ...
            rGLS_DLG_TRIAL_PERIOD_IS_OVER = i18nEngin.GetDataString(1454);
            rGLS_DLG_ERR_YOU_MUST_ADMIN_PRIV = i18nEngin.GetDataString(1433);  // You cannot add users because you don't have administrator privileges.
            rGLS_DLG_ERR_PASSOWRD_INCORRECT = i18nEngin.GetDataString(1437);

            // リポジトリ管理の共通文言
            MTRepositoryManager.strAUTHORS_STR = i18nEngin.GetDataString(1040);
            MTRepositoryManager.strTRANSRS_STR = i18nEngin.GetDataString(1041);

            // The deferred configuration exception is raised only after all strings are in place.
            if (exStored != null)
            {
                throw exStored;
            }
        }

        private void showErrDlgCheckMTUpdate()
        {
            showMTDialog(rGLS_DLG_MT_ERR_CHK_UPDT, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void showErrDlgDownloadMTUpdater()
        {
            showMTDialog(rGLS_DLG_MT_ERR_DOWNLOAD, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void showErrDlgAddAutoStartUp()
        {
            showMTDialog(rGLS_DLG_ERR_ADD_AUTO_START, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void showErrDlgRemoveAutoStartUp()
        {
            showMTDialog(rGLS_DLG_ERR_REMOVE_AUTO_START, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void showErrDlgNewRepositoryAccess()
        {
            showMTDialog(rGLS_DLG_ERR_NEW_REPO_ACCESS, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private DialogResult showErrDlgRepositoryAccess_Question(String strFilePath)
        {
            // Unlike showErrDlgRepositoryAccess, the full path is appended, not just the file
            // name.
            String message = rGLS_DLG_ERR_REPO_ACCESS + Environment.NewLine + strFilePath;
            return showMTDialog(message, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Information);
        }
        private DialogResult showErrDlgRepositorySameID()
        {
            String message = rGLS_DLG_ERR_FIND_ILLEGAL_PROFILE
                + Environment.NewLine + rGLS_DLG_ERR_DELETE_ILLEGAL_PROFILE;
            return showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.None);
        }
        private DialogResult showErrDlgRepositoryServiceNotWork(String strRepositoryName)
        {
            String message = rGLS_DLG_ERR_STARTUP_REPOSITORY_ACCESS + Environment.NewLine + strRepositoryName;
            // In disabled display mode only OK is offered and Abort is returned, so the watcher
            // stays stopped.
            if (!_blnDispMode)
            {
                showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return DialogResult.Abort;
            }
            return showMTDialog(message, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Information);
        }

        private void cmdHelp(Int32 intContext)
        {
            // An empty path from getHelpFilePath means nothing is shown.
            String strPath = getHelpFilePath();
            if (String.IsNullOrEmpty(strPath))
            {
                return;
            }

            // htmlヘルプファイルの表示 
            Help.ShowHelp(new Control(), strPath, HelpNavigator.TopicId, intContext.ToString());
        }

        private String getHelpFilePath()
        {
            try
            {
                // Builds <exe directory>\i18n\<language>\ followed by the help file name. Any
                // exception yields an empty string.
                String strPath = Path.GetDirectoryName(getHelpFileBaseDirPath());
                strPath = Path.Combine(strPath, cLANGUAGE_FOLDER);
                strPath = Path.Combine(strPath, MTConfiguration.getInstance().clsOption.strLanguage);
                strPath = Path.Combine(strPath, cHELP_FILE);
                return strPath;
            }
            catch (Exception)
            {
            }
            return String.Empty;
        }

        /// <summary>
        /// リポジトリにアクセスできるかをチェック
        /// </summary>
        /// <returns>アクセスできないリポジトリがあれば3、なければ0</returns>
        private int getAccessRepository()
        {
            // The result stays 0 unless some repository fails. bolActionErr stays true until at
            // least one repository is found usable.
            int intResult = 0;
            bool bolActionErr = true;
            List<MTRepositoryManager> hstRepoManagers =
                MTRepositoryManagers.GetAllRepositoryManager();

            foreach(MTRepositoryManager mgrRepo in hstRepoManagers)
            {
                // A service repository counts as usable when the service answers and a path is
                // known. Otherwise the result becomes 3.
                if (mgrRepo.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    if (mgrRepo.CheckRepositoryServiceAvailable())
                    {
                        if (String.IsNullOrEmpty(mgrRepo.strRepositoryPath))
                        {
                            intResult = 3;
                        }
                        else
                        {
                            bolActionErr = false;
                        }
                    }
                    else
                    {
                        intResult = 3;
                    }
                }
                else
                {
                    int ret = 0;
                    String strRepoPath = mgrRepo.strRepositoryPath;
                    // A file repository counts as usable when CheckRepositoryAccess returns 0. Its
                    // redirect file is then deleted and the folder tree recreated; an access
                    // exception there sets the result to 3, but the repository still counts as
                    // usable.
                    ret = mgrRepo.CheckRepositoryAccess(strRepoPath);
                    if (ret == 0)
                    {
                        try
                        {
                            mgrRepo.DeleteRedirectFile(strRepoPath);
                            mgrRepo.createFolderTree2(strRepoPath);
                        }
                        catch (MTRepositoryAccessException)
                        {
                            intResult = 3;
                        }
                    }
                    if (ret != 0)
                    {
                        intResult = 3;
                    }
                    else
                    {
                        bolActionErr = false;
                    }
                }
            }

            //チェック判定
            if (bolActionErr == true)
            {
                // 使用不可状態の変更
                menuMain.Items[1].Enabled = false;
                menuMain.Items[2].Enabled = false;
                menuMain.Items[3].Enabled = false;
                menuMain.Items[4].Enabled = false;

                stpTaskBar.Enabled = false;
                stpActionBar.Enabled = false;

                for (int i = 0; i < this.Controls.Count; i++)
                {
                    if (this.Controls[i].GetType().ToString() == @"System.Windows.Forms.MdiClient")
                    {
                        this.Controls[i].Enabled = false;
                        break;
                    }
                }

                _blnDispMode = false;
            }

            return intResult;
        }

        public bool RegisterEventInRepository(MTRepositoryManager clsRepository)
        {
            // Always creates a new watch thread, replacing any existing one, and wires the error,
            // close and repository progress handlers of this form. Always returns true.
            clsRepository.clsRepoWatchThread = new MTRepositoryWatchThread(clsRepository);

            // 監視スレッドでエラーが起きた時の処理
            clsRepository.clsRepoWatchThread.evtTimerEventErr += new MTTimerThread.MTThreadEvtErrHandler(this.errcatchRepositoryWatch);

            // 監視スレッドの終了時にメインの終了処理を呼び出す
            clsRepository.clsRepoWatchThread.evtFormClose += new MTTimerThread.MTEventHandler(this.titmExitToolStripMenuItem_Click);
            // 監視スレッドのリポジトリチェック開始と終了をバーに表示する
            // バーの追加と削除
            clsRepository.clsRepoWatchThread.evRepotProgressBarAdd += new MTRepositoryWatchThread.RepoProgressBarAddEventHandler(this.stpRepoProgressBarAdd);
            clsRepository.clsRepoWatchThread.evtRepoProgressBarValue += new MTRepositoryWatchThread.RepoProgressBarSetValueEventHandler(this.stpRepoProgressBarSetValue);
            clsRepository.clsRepoWatchThread.evtRepoProgressBarRemove += new MTRepositoryWatchThread.RepoProgressBarRemoveEventHandler(this.stpRepoProgressBarRemove);

            return true;
        }
        public bool UnregisterEventInRepository(MTRepositoryManager clsRepository)
        {
            // Detaches the same handlers, stops and disposes the watch thread, and deletes the
            // profile folder of service repositories. The thread field itself is not cleared here;
            // FormClosing sets it to null.
            clsRepository.clsRepoWatchThread.evtTimerEventErr -= new MTTimerThread.MTThreadEvtErrHandler(this.errcatchRepositoryWatch);
            clsRepository.clsRepoWatchThread.evtFormClose -= new MTTimerThread.MTEventHandler(this.titmExitToolStripMenuItem_Click);
            clsRepository.clsRepoWatchThread.evRepotProgressBarAdd -= new MTRepositoryWatchThread.RepoProgressBarAddEventHandler(this.stpRepoProgressBarAdd);
            clsRepository.clsRepoWatchThread.evtRepoProgressBarValue -= new MTRepositoryWatchThread.RepoProgressBarSetValueEventHandler(this.stpRepoProgressBarSetValue);
            clsRepository.clsRepoWatchThread.evtRepoProgressBarRemove -= new MTRepositoryWatchThread.RepoProgressBarRemoveEventHandler(this.stpRepoProgressBarRemove);

            bool blnWatchThreadOn = clsRepository.clsRepoWatchThread.blnEnable;
            if (blnWatchThreadOn)
            {
                clsRepository.clsRepoWatchThread.stopAutoUpdate();
            }
            clsRepository.clsRepoWatchThread.Dispose();

            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                clsRepository.DeleteProfileFolderForRS();
            }

            return true;
        }

        public void stpProgressBarAdd()
        {
            // The download bar has a fixed size of 95×16 and sits at the right. If the repository
            // label is shown, its margin shrinks by 95 + 15 = 110 px so both fit.
            this._stpProgressBar.Size = new System.Drawing.Size(95, 16);
            this._stpProgressBar.Alignment = ToolStripItemAlignment.Right;

            if (this.stpStatus.Items.Contains(this._stpLabel))
            {
                Padding ms = this._stpLabel.Margin;
                ms.Left = ms.Left - (this._stpProgressBar.Size.Width 
                    + cREPO_PROGRESS_ADJUST_VALUE);
                this._stpLabel.Margin = ms;
            }

            this.stpStatus.Items.Add(this._stpProgressBar);
        }

        public void stpProgressBarRemove()
        {
            // Removing the bar leaves the label margin as it is.
            this.stpStatus.Items.Remove(this._stpProgressBar);
        }

        public void stpProgressBarSetValue(int value)
        {
            // Sets the value directly without marshalling. ProgressBar rejects values outside
            // Minimum to Maximum.
            this._stpProgressBar.Value = value;
        }


        /// <summary>
        /// Serializes the three repository progress methods. Because Invoke waits, the calling
        /// thread holds the lock until the UI update is done.
        /// </summary>
        private object objRepoProgressLock = new object();

        public void stpRepoProgressBarAdd(string strRepositoryName)
        {
            lock (this.objRepoProgressLock)
            {
                MethodInvoker invMI = delegate()
                {
                    // The first repository to start a check adds the label and bar and raises
                    // evtRepoCheckState(true); later ones only add their own entry.
                    if (!this.stpStatus.Items.Contains(this._stpLabel))
                    {
                        this._stpLabel.Text = rGLS_STATUS_BAR_CHECKING_REPO;
                        this._stpRepoProgressBar.Size = new System.Drawing.Size(95, 16);

                        // StatusBar中央に_labelを置くための座標計算
                        Graphics gh = this.stpStatus.CreateGraphics();
                        SizeF size = gh.MeasureString(this._stpLabel.Text, this.stpStatus.Font);
                        // Left margin = strip width − 95 − label text width − status label width −
                        // 25. Example: 672 − 95 − 150 − 0 − 25 = 402. With the download bar
                        // present, another 95 + 15 is subtracted.
                        int leftMargin = this.stpStatus.Size.Width
                            - this._stpRepoProgressBar.Size.Width
                            - (int)size.Width
                            - stpStatusLabel.Width
                            - 25;
                        if (this.stpStatus.Items.Contains(this._stpProgressBar))
                        {
                            leftMargin -= this._stpProgressBar.Size.Width + cREPO_PROGRESS_ADJUST_VALUE;
                        }
                        this._stpLabel.Margin = new Padding(leftMargin, 3, 1, 1);

                        // The label and bar are inserted at indexes 2 and 3, after the status text
                        // and the animation image.
                        this.stpStatus.Items.Insert(2, this._stpLabel);

                        this._stpRepoProgressBar.Value = 0;
                        this.stpStatus.Items.Insert(3, this._stpRepoProgressBar);

                        if (this.evtRepoCheckState != null)
                        {
                            this.evtRepoCheckState(true);
                        }
                    }

                    // Each repository starts at 0. A second Add for the same name keeps the
                    // existing value.
                    if (!hstRepoProgressValue.ContainsKey(strRepositoryName))
                    {
                        hstRepoProgressValue.Add(strRepositoryName, 0);
                    }
                };

                if (this.IsHandleCreated == false)
                {
                    invMI();
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(invMI);
                    }
                    else
                    {
                        invMI();
                    }
                }
            }
        }

        public void stpRepoProgressBarSetValue(string strRepositoryName, int value)
        {
            lock (this.objRepoProgressLock)
            {
                MethodInvoker invMI = delegate()
                {
                    // Updates for unknown names are ignored. With exactly two entries the bar
                    // shows their average. Example: A at 40 and B at 80 → (40 + 80) / 2 = 60. With
                    // one entry, or three or more, the caller's own value is shown.
                    if (hstRepoProgressValue.ContainsKey(strRepositoryName))
                    {
                        int repoVal = value;
                        if (hstRepoProgressValue.Count == 2)
                        {
                            hstRepoProgressValue[strRepositoryName] = value;
                            foreach(KeyValuePair<string, int> kv in hstRepoProgressValue)
                            {
                                if (strRepositoryName.CompareTo(kv.Key) != 0)
                                {
                                    repoVal += kv.Value;
                                    break;
                                }
                            }
                            repoVal /= 2;
                        }

                        this._stpRepoProgressBar.Value = repoVal;
                    }
                };

                if (this.IsHandleCreated == false)
                {
                    invMI();
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(invMI);
                    }
                    else
                    {
                        invMI();
                    }
                }
            }
        }

        public void stpRepoProgressBarRemove(string strRepositoryName)
        {
            lock (this.objRepoProgressLock)
            {
                MethodInvoker invMI = delegate()
                {
                    // Removing an unknown name does nothing. When the last entry goes, the bar and
                    // label leave the strip and evtRepoCheckState(false) is raised.
                    this.hstRepoProgressValue.Remove(strRepositoryName);
                    if (this.hstRepoProgressValue.Count == 0)
                    {
                        this.stpStatus.Items.Remove(this._stpRepoProgressBar);
                        this.stpStatus.Items.Remove(this._stpLabel);

                        if (this.evtRepoCheckState != null)
                        {
                            this.evtRepoCheckState(false);
                        }
                    }
                };

                if (this.IsHandleCreated == false)
                {
                    invMI();
                }
                else
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(invMI);
                    }
                    else
                    {
                        invMI();
                    }
                }
            }
        }

        /// <summary>
        /// Returned by licenseCheck. The constructor aborts only on InvalidLicense.
        /// </summary>
        public enum emLicenseMode
        {
            LicensedMode = 0,
            FreeTrialMode = 1,
            TrialPeriodOver = 2,
            InvalidLicense = 3
        }
        public delegate void InitializeFinishedHandler(object sender, InitializeFinishedEventArgs e);
        /// <summary>
        /// Raised at the end of startup, when the tray's show-window item confirms access, and when
        /// a repository gets its first path.
        /// </summary>
        public event InitializeFinishedHandler evtInitializeFinished;
        public delegate void NotifyRepositoryCheckStateHandler(bool bCheckingNow);
        /// <summary>
        /// True when repository checking becomes visible on the status strip, false when it ends.
        /// </summary>
        public event NotifyRepositoryCheckStateHandler evtRepoCheckState;
        protected event MTEventHandler evtAllEndAutoUpdate;

        public delegate int dlgCheckRepositoryAccess();
        public delegate bool dlgManagerToolUpdate();
        internal delegate void dlgNoReturnMTDialog();
        internal delegate DialogResult dlgOneParamMTDialog(string info);
        internal delegate void dlgOneParamNoReturnMTDialog(string info);
        public delegate void dlgProgressBarAddEventHandler();
        public delegate void dlgProgressBarRemoveEventHandler();
        public delegate void dlgProgressBarSetValueEventHandler(int value);
        internal delegate DialogResult dlgShowMTDialog();
        internal delegate DialogResult dlgShowMTDialogBase(string info, MessageBoxButtons button, MessageBoxIcon icon);
        internal delegate DialogResult dlgShowMTDialogWithDefButtonBase(string info, MessageBoxButtons button, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
        public delegate void dlgSubChangeActionBar(object sender, EventArgs e);
        public delegate void dlgSubChangeConfiguration();
        public delegate void dlgSubChangeStatusBar(object sender, EventArgs e);

        /// <summary>
        /// The module handle is kept as an int; 0 means loading failed.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int LoadLibrary(string lpLibFileName);
        [DllImport("kernel32")]
        public static extern bool FreeLibrary(int hLibModule);
        /// <summary>
        /// Called with an integer instead of a name, which makes GetProcAddress look the export up
        /// by ordinal.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(int hModule, int lpProcName);

        #region Windowsメッセージの定義
        /// <summary>
        /// Windows query sent before logoff or shutdown; WndProc watches for it.
        /// </summary>
        private static int WM_QUERYENDSESSION = 0x0011;
        #endregion

        /// <summary>
        /// Closing-wait popup, created once when closing must wait for watch threads.
        /// </summary>
        private DSS.CommonGUILib.PopupProcess _pop = null;


        /// <summary>
        /// Function-pointer signatures for exports of the license library, bound by InitializeDll
        /// through Marshal.GetDelegateForFunctionPointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int dlgGetFunction(ref IntPtr strChkDat);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool dlgCheckLicense(byte[] buf);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int dlgGetTrialFunction(uint funcNum, ref IntPtr strChkDat);

        private delegate int dlgFuncType();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int dlgFuncType1(ref int lastSpan);


        /// <summary>
        /// Filled by InitializeDll. The three trial delegates may stay null when the library does
        /// not supply them, and licenseCheck checks all three before using them.
        /// </summary>
        private static dlgGetFunction GetFunction = null;
        private static dlgCheckLicense CheckLicense = null;
        private static dlgGetTrialFunction GetTrialsFunction = null;
        private static dlgFuncType _funcFreeTrialCheck = null;
        private static dlgFuncType1 _funcFreeTrialLastDate = null;
        private static dlgFuncType1 _funcFreeTrialElapsedDays = null;
        /// <summary>
        /// Library file loaded by InitializeDll and named in the CheckHash log message when
        /// missing.
        /// </summary>
        private static readonly string cDllFileName = "dsslcw.dll";
        /// <summary>
        /// 0 means not loaded. The handle is freed and reset on an invalid license, a failed login,
        /// a load error inside InitializeDll and in dispose().
        /// </summary>
        private static int _hDLL = 0;
        /// <summary>
        /// Export ordinals passed to GetProcAddress.
        /// </summary>
        private static readonly int cGetFunctionNumber = 35;
        private static readonly int cGetFreeTrialFunctionNumber = 65;

        /// <summary>
        /// DLLの機能番号の定義
        /// </summary>
        enum dllFuncNo : uint
        {
            /// <summary>
            /// Function numbers passed to the trial lookup export. Only eFreeTrialChk,
            /// eFreeTrialLastDate and eFreeTrialElapsedDays are requested here.
            /// </summary>
            eFreeTrialChk = 0,
            eFreeTrialInstall = 1,
            eInstall = 2,
            eWorkGroupChk = 3,
            eUninstall = 4,
            eCleanup = 5,
            eRegisterServer = 6,
            eUnregisterServer = 7,
            eWorkGroupModeOk = 8,
            eFreeTrialLastDate = 9,
            eWorkGroupLastDate = 10,
            eInstallDate = 11,
            eExtendTrialPeriod = 12,
            eFreeTrialElapsedDays = 13
        }
        /// <summary>
        /// The trial check's integer return is cast to this enum. licenseCheck treats Fatal and
        /// TrialOver the same way.
        /// </summary>
        public enum FreeTrialResult : uint
        {
            OK = 0,
            Fatal = 0x80001005,
            TrialOver = 0x80040010
        }

        /// <summary>
        /// タスクバーのアイコン押下時の処理
        /// </summary>
        protected virtual void evtTaskIcon_Click(object sender, System.EventArgs e)
        {
            // The sender's Name is the task name. The task switches only when it differs from the
            // active one, so clicking the current task does nothing.
            ToolStripButton button = (ToolStripButton)sender;
            string taskName = button.Name;
            if (this._objActiveTask == null || this._objActiveTask.strTaskName != taskName)
            {
                this.changeManageTask(button.Name);
            }
        }

        private void MTMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ordinary close in background mode: it is cancelled and the window just hides to the
            // tray.
            if (!this._blnWindsShutdown)
            {
                if (_blnBackGround)
                {
                    // バックグランドフラグが建っていたら、
                    // バックグランドへ逃げていく
                    e.Cancel = true;
                    this.Visible = false;
                    return;
                }
                else
                {
                    // Downloads in progress: the user confirms first, and No cancels the close.
                    if (this._intRunningUpdateCnt != 0)
                    {
                        // 自動更新中は終了してよいか問う
                        DialogResult dlgres =
                            showMTDialog(rGLS_DLG_EXIT_DOWNLOADING, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dlgres == DialogResult.No)
                        {
                            e.Cancel = true;
                            // DIALOGに来る時にIconが隠されるから
                            _blnBackGround = this.ntfyTaskIcon.Visible;
                            return;
                        }
                    }
                }
                // リポジトリ監視スレッドが動作中の場合は終了を待つ
                bool bolWatchThreadRunning = false;
                // Each watch thread is asked to close and stopped. Those already idle are
                // unregistered and cleared; if any timer is still running, the close is cancelled,
                // the window hidden and a wait popup shown. Each watch thread's evtFormClose is
                // wired to titmExitToolStripMenuItem_Click, which closes again.
                List<MTRepositoryManager> allRepositories = MTRepositoryManagers.GetAllRepositoryManager();
                foreach (MTRepositoryManager repo in allRepositories)
                {
                    if (repo.clsRepoWatchThread != null)
                    {
                        // Quit
                        repo.clsRepoWatchThread.IsCloseRequest = true;
                        repo.clsRepoWatchThread.stopAutoUpdate();
                        if (repo.clsRepoWatchThread.TimerRunningFlg)
                        {
                            // Still running
                            bolWatchThreadRunning = true;
                        }
                        else
                        {
                            // Stopped
                            this.UnregisterEventInRepository(repo);
                            repo.clsRepoWatchThread = null;
                        }
                    }
                }
                // 待機中の表示
                if (bolWatchThreadRunning)
                {
                    this.Cursor = Cursors.WaitCursor;
                    e.Cancel = true;
                    this.Visible = false;
                    // The popup is created once, centered on this form and kept topmost.
                    if (this._pop == null)
                    {
                        this._pop = new PopupProcess();
                        _pop.UseWaitCursor = true;
                        _pop.SetLocationCenter(this);
                        _pop.ProcessMessage = this._popmessageClosingWait;
                        _pop.PictureBoxImage = global::ManagerTool.Properties.Resources.status_anim;
                        _pop.Show();
                        _pop.TopMost = true;
                        _pop.TopLevel = true;
                    }
                    return;
                }
            }

            // Reached on shutdown, on an update close, or once nothing blocks closing; saves state
            // and configuration.
            this.dispose();
        }

        private void initMDIChild(object sender, System.EventArgs e)
        {
            MTWindowConfiguration objWinConf = MTConfiguration.getInstance().clsWindow;
            // The saved task is one-based, so 1 is subtracted to get a zero-based button index.
            // findPos also counts separators. Example with [button, separator, button, separator,
            // button] and saved task 2: findPos ends at 2, the second button.
            int taskNum = (int)objWinConf.intSelectedTask - 1;
            int comps = 0;
            int findPos = 0;
            foreach (ToolStripItem menu in stpTaskBar.Items)
            {
                if (menu as ToolStripButton != null)
                {
                    if (comps == taskNum)
                    {
                        break;
                    }
                    comps++;
                }
                findPos++;
            }
            // A saved index beyond the available buttons selects no task.
            if (findPos >= stpTaskBar.Items.Count)
            {
                // tasklistが既知なものと異なる場合は計算しようがないのでスルー
                return;
            }

            this.changeManageTask(stpTaskBar.Items[findPos].Name);
        }

        private void optionsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MTConfiguration objConf = MTConfiguration.getInstance();
            // Before the dialog opens, every watcher is paused and its download-setting event
            // disconnected. Each of the three outcomes below either restores them or closes the
            // program.
            using (MTOptionForm ofrmOption = new MTOptionForm(this))
            {
                // 监视对象仓库暂时停掉监视程序
                List<MTRepositoryManager> hstRepoManagers = MTRepositoryManagers.GetAllRepositoryManager();
                foreach (MTRepositoryManager clsManager in hstRepoManagers)
                {
                    clsManager.DisconnectDownloadSettingEvent();
                    clsManager.clsRepoWatchThread.stopAutoUpdate();
                }

                // The dialog edits a copy of the options, pre-filled with any pending language.
                MTOptionConfiguration objOpt = objConf.clsOption.getCopy();
                if (_changeLanguage != null)
                {
                    objOpt.strLanguage = _changeLanguage;
                }
                ofrmOption.show(this, objOpt, _blnDispMode);

                // Optionの更新があった時
                if (ofrmOption.clsLocConfiguration != null)
                {
                    bool blnRepoCheck = false;

                    // 通しナンバーの変更箇所をチェックし、すでに登録されているリポジトリを
                    // 上書きしてしまわないように気をつけて再登録する
                    int intRepoOrder = 1;
                    
                    //各リポジトリにorderを設定
                    List<MTRepositoryManager> managers = MTRepositoryManagers.GetAllRepositoryManagerSortByOrder();
                    // Existing repositories, in current order, are matched to the dialog's list by
                    // RepositoryOrder and renumbered 1, 2, 3… Example: repositories 1, 2, 3 with 2
                    // deleted → 1 stays, 2 is removed (XML 2→0), and 3 becomes 2, clearing
                    // registry entry 3 and converting XML 3→2.
                    foreach (MTRepositoryManager mtManager in managers)
                    {
                        bool blnFoundRepo = false;
                        foreach (MTRepositoryManager newManager in ofrmOption.aryRepositories)
                        {
                            if (mtManager.RepositoryOrder == newManager.RepositoryOrder)
                            {
                                if (mtManager.clsRepoSetting.Order > intRepoOrder)
                                {
                                    //OptionManagerを整理
                                    MTRepositoryManagers.RegistryClear(mtManager.RepositoryOrder);
                                    //DownloadSetting.xmlを整理
                                    MTManagerToolXML.convertAutoDownloadSettings(mtManager.RepositoryOrder, intRepoOrder);
                                }
                                mtManager.clsRepoSetting.Order = intRepoOrder;

                                // Service repositories change address; the others change path.
                                if (mtManager.emRepositoryType == RepositoryType.ODMS_Service)
                                {
                                    this.repositoryServiceAddressChange(mtManager, newManager.clsRepoSetting);
                                }
                                else
                                {
                                    this.reflectRepositoryPathChange(mtManager, newManager.strRepositoryPath, 
                                        newManager.clsRepoSetting);
                                }

                                mtManager.ConnectDownloadSettingEvent();

                                // A watcher that is not enabled gets one immediate pass.
                                bool bolThreadOn = mtManager.clsRepoWatchThread.blnEnable;
                                if (!bolThreadOn)
                                {
                                    mtManager.clsRepoWatchThread.doTimerProc();
                                }
                                intRepoOrder++;
                                blnRepoCheck = true;
                                blnFoundRepo = true;
                                break;
                            }
                        }
                        // A repository missing from the dialog's list is unregistered from every
                        // task and from this form, then removed, and its download settings are
                        // converted to order 0.
                        if (!blnFoundRepo)
                        {
                            // Listから除去
                            foreach (IMTManagerTask objTask in _hstManageTaskList.Values)
                            {
                                objTask.UnregisterEventInRepository(mtManager);
                            }
                            this.UnregisterEventInRepository(mtManager);
                            MTRepositoryManagers.RemoveRepositoryManager(mtManager.Name);
                            //DownloadSetting.xmlを整理
                            MTManagerToolXML.convertAutoDownloadSettings(mtManager.RepositoryOrder, 0);
                            blnRepoCheck = true;
                        }
                    }

                    // 新規追加(オーダー0)のリポジトリ情報を保存しておく
                    foreach (MTRepositoryManager newManager in ofrmOption.aryRepositories)
                    {
                        // Order 0 marks a repository added in the dialog. It gets the next number,
                        // is saved and loaded, and is then fetched back by name.
                        if (newManager.RepositoryOrder == 0)
                        {
                            // orderが未設定ならば、通し番号最後を入れておく。
                            newManager.clsRepoSetting.Order = intRepoOrder;
                            MTRepositoryManagers.ChangeRepositoryInfo("", newManager.clsRepoSetting);
                            // 設定ファイルからリポジトリをロードする。
                            MTRepositoryManagers.AddRepository(newManager.clsRepoSetting);
                            MTRepositoryManager newRepoManager
                                = MTRepositoryManagers.GetRepositoryManager(newManager.Name);

                            if (newRepoManager.emRepositoryType == RepositoryType.ODMS ||
                                newRepoManager.emRepositoryType == RepositoryType.R5)
                            {
                                // Local repositories get their redirect file deleted and the
                                // folder tree created. If writing fails, the error names the path,
                                // the repository is removed again and the loop moves on.
                                try
                                {
                                    // redirect.xmlの削除
                                    newRepoManager.DeleteRedirectFile(newRepoManager.strRepositoryPath);
                                    newRepoManager.createFolderTree2(newRepoManager.strRepositoryPath);
                                }
                                catch (MTRepositoryAccessException)
                                {
                                    String message = String.Format(
                                        this.rGLS_DLG_ERR_NOR_WRITE, newRepoManager.strRepositoryPath);
                                    showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    MTRepositoryManagers.RemoveRepositoryManager(newRepoManager.Name);
                                    blnRepoCheck = true;
                                    continue;
                                }
                            }

                            // 管轄クラスへイベント登録し、監視を実行する
                            foreach (IMTManagerTask objTask in this._hstManageTaskList.Values)
                            {
                                // New repositories are registered with each task and with this
                                // form, then get an immediate watch pass.
                                objTask.RegisterEventInRepository(newRepoManager);
                            }
                            this.RegisterEventInRepository(newRepoManager);
                            newRepoManager.clsRepoWatchThread.doTimerProc();
                            intRepoOrder++;
                            blnRepoCheck = true;
                        }
                    }

                    // If the UI was disabled for lack of repositories, it is re-enabled after the
                    // change.
                    if (this.menuMain.Items[1].Enabled == false)
                    {
                        // 使用不可状態の解除
                        this.menuMain.Items[1].Enabled = true;
                        this.menuMain.Items[2].Enabled = true;
                        this.menuMain.Items[3].Enabled = true;
                        this.menuMain.Items[4].Enabled = true;

                        this.stpTaskBar.Enabled = true;
                        this.stpActionBar.Enabled = true;

                        for (int i = 0; i < this.Controls.Count; i++)
                        {
                            if (this.Controls[i].GetType().ToString() == @"System.Windows.Forms.MdiClient")
                            {
                                this.Controls[i].Enabled = true;
                                break;
                            }
                        }
                        this._blnDispMode = true;
                    }

                    // The active task is reactivated after any repository change so that it
                    // reloads.
                    if (blnRepoCheck && _objActiveTask != null)
                    {
                        this._objActiveTask.active();
                    }

                    // オプション設定の更新
                    MTConfiguration objMain = MTConfiguration.getInstance();
                    MTOptionConfiguration objOptMast = objMain.clsOption;
                    // The new options are merged into the master configuration, then saved. Save
                    // errors are reported but do not stop the program.
                    this.reflectConfiguration(objOptMast, ofrmOption.clsLocConfiguration);

                    try
                    {
                        objMain.saveConfiguration();
                    }
                    catch (UnauthorizedAccessException arex)
                    {
                        MTConfiguration.outErrorLog(arex);
                        showErrDlgConfFileAccess();
                    }
                    catch (System.IO.IOException ioex)
                    {
                        MTConfiguration.outErrorLog(ioex);
                        showErrDlgConfFileAccess();
                    }
                    catch (System.Xml.XmlException xmlex)
                    {
                        MTConfiguration.outErrorLog(xmlex);
                        showErrDlgConfFileAccess();
                    }

                }
                else if (ofrmOption.blnDoUpdate)
                {
                    // 強制アップデートの場合、アプリケーションは再起動される
                    _blnBackGround = false;

                    // フォームを閉じて抜ける
                    MethodInvoker mi = delegate()
                    {
                        _blnWindsShutdown = true;
                        this.Close();
                    };
                    if (this.InvokeRequired)
                    {
                        this.Invoke(mi);
                    }
                    else
                    {
                        mi();
                    }
                }
                else
                {
                    // 停止していた監視を再開する
                    List<MTRepositoryManager> managers = MTRepositoryManagers.
                        GetAllRepositoryManagerSortByOrder();
                    // Dialog cancelled: download-setting events are reconnected and paused
                    // watchers restarted.
                    foreach (MTRepositoryManager mtManager in managers)
                    {
                        mtManager.ConnectDownloadSettingEvent();
                        bool blnWatchThreadOn = mtManager.clsRepoWatchThread.blnEnable;
                        if (!blnWatchThreadOn)
                        {
                            mtManager.clsRepoWatchThread.startAutoUpdate();
                        }
                    }
                }

            }
        }

        private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Goes through FormClosing, so in background mode this only hides the window.
            this.Close();
        }

        private void toolBarToolStripMenuItem_CheckedChanged(object sender, System.EventArgs e)
        {
            // The sender is the View menu item; its check state shows or hides the action toolbar.
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            if (menu.Checked)
            {
                stpActionBar.Show();
            }
            else
            {
                stpActionBar.Hide();
            }
        }

        private void statusBarToolStripMenuItem_CheckedChanged(object sender, System.EventArgs e)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            if (menu.Checked)
            {
                this.stpStatus.Show();
            }
            else
            {
                this.stpStatus.Hide();
            }
        }

        private void taskBarToolStripMenuItem_CheckedChanged(object sender, System.EventArgs e)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            if (menu.Checked)
            {
                // Checking the item shows the task bar again, calling Hide before Show.
                this.stpTaskBar.Hide();
                this.stpTaskBar.Show();
            }
            else
            {
                this.stpTaskBar.Hide();
            }
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // When the manual update is accepted, background mode is cleared and the form closes
            // with the shutdown flag set.
            if (cmdManagerToolUpdate())
            {
                // 強制的に処理を終了する
                _blnBackGround = false;

                // フォームを閉じて抜ける
                MethodInvoker mi = delegate()
                {
                    _blnWindsShutdown = true;
                    this.Close();
                };
                if (this.InvokeRequired)
                {
                    this.Invoke(mi);
                }
                else
                {
                    mi();
                }
            }
        }

        private void taskToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The sender's Name is the task name set in addTask.
            ToolStripDropDownItem menu = (ToolStripDropDownItem)sender;

            string taskName = menu.Name;
            if (this._objActiveTask == null || this._objActiveTask.strTaskName != taskName)
            {
                this.changeManageTask(menu.Name);
            }
        }

        private void contentsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Opens help for the active task's context ID.
            this.cmdHelp(this._objActiveTask.intContextID);
        }

        private void trademarksMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Errors while opening the notice file are ignored.
                this.ShowTrademarks();
            }
            catch (Exception)
            {
                // ignore error
            }
        }

        private void thirdPartySoftwareMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.ShowThirdPartySoftware();
            }
            catch (Exception)
            {
                // ignore error
            }
        }

        private void aboutManagerToolToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MTOptionConfiguration objOption = MTConfiguration.getInstance().clsOption;
            // The version dialog uses the configured language.
            VersionForm newForm = new VersionForm(objOption.strLanguage);
            newForm.ShowDialog();
        }

        private void showInputSerialDialogToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MTOptionConfiguration objOption = MTConfiguration.getInstance().clsOption;
            // A successful key entry hides this menu item; the validation handler is attached only
            // while the dialog is open.
            using (MTLKeyInputForm f = new MTLKeyInputForm(objOption.strLanguage))
            {
                f.CheckLicense += new MTLKeyInputForm.CheckLicenseKey(CheckLicenseKey);
                 //ライセンス認証成功
                 if (f.ShowDialog() == DialogResult.OK)
                 {
                     this.showInputSerialDialogToolStripMenuItem.Visible = false;
                 }

                f.CheckLicense -= new MTLKeyInputForm.CheckLicenseKey(CheckLicenseKey);
            }
        }

        /// <summary>
        /// NotifyIconメニュー
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void titmMainWindowToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // First show from background: if getAccessRepository returns 0, listeners are
            // notified, the check is remembered, a watch pass runs, the window appears and the UI
            // is re-enabled. On failure the window is still shown.
            if (_blnBGRepository == false)
            {
                // リポジトリにアクセスできるかチェック
                if (this.getAccessRepository() == 0)
                {
                    // 初期化完了を通知
                    if (evtInitializeFinished != null)
                    {
                        InitializeFinishedEventArgs evt = new InitializeFinishedEventArgs();
                        evtInitializeFinished(this, evt);
                    }
                    _blnBGRepository = true;

                    List<MTRepositoryManager> hstRepoManagers = MTRepositoryManagers.GetAllRepositoryManager();
                    foreach (MTRepositoryManager clsManager in hstRepoManagers)
                    {
                        clsManager.clsRepoWatchThread.doTimerProc();
                    }
                    this.Visible = true;

                    // 使用不可状態の解除
                    this.menuMain.Items[1].Enabled = true;
                    this.menuMain.Items[2].Enabled = true;
                    this.menuMain.Items[3].Enabled = true;
                    this.menuMain.Items[4].Enabled = true;
                    this.stpTaskBar.Enabled = true;
                    this.stpActionBar.Enabled = true;
                    for (int i = 0; i < this.Controls.Count; i++)
                    {
                        if (this.Controls[i].GetType().ToString() == @"System.Windows.Forms.MdiClient")
                        {
                            this.Controls[i].Enabled = true;
                            break;
                        }
                    }
                }
                else
                {
                    // アクセスできなくても画面は表示する
                    this.Visible = true;
                }
            }
            else
            {
                // リポジトリにアクセスできるかチェック
                List<MTRepositoryManager> hstRepoManagers = MTRepositoryManagers.GetAllRepositoryManager();
                // After the first successful check, showing only runs a watch pass for each
                // repository and makes the window visible.
                foreach (MTRepositoryManager clsManager in hstRepoManagers)
                {
                    clsManager.clsRepoWatchThread.doTimerProc();
                }
                this.Visible = true;
            }
        }

        private void titmExitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // バックグランドフラグを下ろすことでCloseメッセージをフック
            _blnBackGround = false;

            // フォームを閉じて抜ける
            MethodInvoker mi = delegate()
            {
                // With background mode cleared just before, this Close is not turned into a hide.
                // Watch threads use this handler too, through evtFormClose.
                this.Close();
            };
            if (this.InvokeRequired)
            {
                this.Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        private void ntfyTaskIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon behaves like the "show window" menu item.
            titmMainWindowToolStripMenuItem_Click(sender, e);
        }

        private void tmrTrayDLIconAnime_Tick(object sender, System.EventArgs e)
        {
            // The current frame is copied, made transparent and turned into the tray icon, after
            // which the temporary handle and bitmap are released. The index wraps after the last
            // of the 16 frames.
            Bitmap wrkIcon = new Bitmap(imlTaskAnime.Images[_intTrayAnimeIconIdx]);
            wrkIcon.MakeTransparent();
            IntPtr hIcon = wrkIcon.GetHicon();
            this.ntfyTaskIcon.Icon = Icon.FromHandle(hIcon);
            DestroyIcon(hIcon);
            wrkIcon.Dispose();

            _intTrayAnimeIconIdx++;
            if (_intTrayAnimeIconIdx >= imlTaskAnime.Images.Count)
                _intTrayAnimeIconIdx = 0;
        }

        private void tmrStatusAnime_Tick(object sender, EventArgs e)
        {
            // Cycles 0 to 15: after index 15 the next tick goes back to 0.
            intStatusImageIndex++;
            if (intStatusImageIndex > cREPO_PROGRESS_ADJUST_VALUE)
            {
                intStatusImageIndex = 0;
            }
            this.stpStatus.Items[1].Image = this.stpStatus.ImageList.Images[intStatusImageIndex];
        }

        private void MTMainForm_Move(object sender, EventArgs e)
        {
            // Size and position are recorded only when not minimized, so dispose() saves normal
            // bounds.
            if (this.WindowState != FormWindowState.Minimized)
            {
                // サイズを更新する
                _sizeWindowsFormSize = this.Size;
                // 位置を更新する
                _poWindowsFormLocation.X = this.Location.X;
                _poWindowsFormLocation.Y = this.Location.Y;
            }
        }

        private void MTMainForm_SizeChanged(object sender, EventArgs e)
        {
            // Same rule as MTMainForm_Move, applied on resize.
            if (this.WindowState != FormWindowState.Minimized)
            {
                // サイズを更新する
                _sizeWindowsFormSize = this.Size;
                // 位置を更新する
                _poWindowsFormLocation.X = this.Location.X;
                _poWindowsFormLocation.Y = this.Location.Y;
            }
        }
        #region Licenseチェック
        /// <summary>
        /// ライセンスキー判定処理
        /// </summary>
        /// <returns>ライセンス状態</returns>
        private emLicenseMode licenseCheck()
        {
            //ライセンスキーを取得し、所定の機能を解錠する
            string licenseKey = MTLKeyInputForm.GetLicenseKey();
            // A stored key is accepted only if it is exactly 20 characters and passes
            // CheckLicenseKey. An invalid stored key is logged and leads straight to the key input
            // form, without checking the trial.
            if ( !string.IsNullOrEmpty(licenseKey))
            {
                if( licenseKey.Length == 20 && CheckLicenseKey(licenseKey) )
                {
                    // ライセンスキーが発行されているので、所定の機能を解錠する
                    this.showInputSerialDialogToolStripMenuItem.Visible = false;
                    return emLicenseMode.LicensedMode;
                }
                MTMainForm.logging.Warn("MTMainForm", "init main", "Stored license key is invalid.");
            }
            else if ( InitializeDll() == true ) 
            {
                //無料体験チェック
                if (_funcFreeTrialCheck != null && _funcFreeTrialLastDate != null
                    && _funcFreeTrialElapsedDays != null)
                {
                    // No stored key: if the library and all three trial functions are present, the
                    // trial state decides the outcome; OK shows the remaining days and returns
                    // FreeTrialMode.
                    FreeTrialResult res = (FreeTrialResult)_funcFreeTrialCheck.Invoke();
                    switch (res)
                    {
                        case FreeTrialResult.OK:
                            logging.Info("MTMainForm", "FreeTrialCheck", "フリートライアル期間内");
                            ShowTrialRestDate();
                            return emLicenseMode.FreeTrialMode;
                        case FreeTrialResult.Fatal:
                        case FreeTrialResult.TrialOver:
                            logging.Info("MTMainForm", "FreeTrialCheck", "フリートライアル期限切れ");
                            // Starts at 60 in case the library leaves the value unchanged. Above
                            // 59 days, the expired message is shown and the key form follows.
                            // Otherwise the user is asked: No returns InvalidLicense, Yes goes on
                            // to the key form.
                            int intDayPassed = 60;
                            _funcFreeTrialElapsedDays(ref intDayPassed);
                            if (intDayPassed > 59)
                            {
                                showMTDialog(this.rGLS_DLG_ERR_FREE_TRIAL_EXPIRED, MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }
                            else if (showMTDialog(this.rGLS_DLG_TRIAL_PERIOD_IS_OVER,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                                == DialogResult.No)
                            {
                                return emLicenseMode.InvalidLicense;
                            }
                            break;
                    }
                }
                else
                {
                    // If the trial functions are missing, the key form is shown.
                    logging.Info("MTMainForm", "licenseCheck", "Function is not found in dll.");
                }
            }

            MTOptionConfiguration objOption = MTConfiguration.getInstance().clsOption;
            // Last step: a valid key entered here gives LicensedMode, anything else
            // InvalidLicense. The handler is detached on both paths.
            using (MTLKeyInputForm f = new MTLKeyInputForm(objOption.strLanguage))
            {
                f.CheckLicense += new MTLKeyInputForm.CheckLicenseKey(CheckLicenseKey);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    //ライセンス認証成功
                    this.showInputSerialDialogToolStripMenuItem.Visible = false;
                    f.CheckLicense -= new MTLKeyInputForm.CheckLicenseKey(CheckLicenseKey);
                    return emLicenseMode.LicensedMode;
                }
                else
                {
                    f.CheckLicense -= new MTLKeyInputForm.CheckLicenseKey(CheckLicenseKey);
                }
            }

            //起動不可
            return emLicenseMode.InvalidLicense;
        }

        /// <summary>
        /// DLLに関数の情報を取得
        /// </summary>
        /// <returns></returns>
        private static bool InitializeDll() 
        {
            try
            {
                // Idempotent: once the library is loaded, later calls return true at once.
                if (_hDLL != 0)
                {
                    return true;
                }
                _hDLL = LoadLibrary(cDllFileName);
                if (_hDLL == 0)
                {
                    logging.Error("MTMainForm", "InitializeDll", "Dll is not found.");
                    return false;
                }

                // The export at ordinal cGetFunctionNumber returns, through its ref argument, the
                // pointer bound to CheckLicense.
                IntPtr hFunctionAddress = GetProcAddress(_hDLL, cGetFunctionNumber);
                GetFunction = (dlgGetFunction)Marshal.GetDelegateForFunctionPointer(
                    hFunctionAddress, typeof(dlgGetFunction));


                IntPtr strChkDt = IntPtr.Zero;
                GetFunction.Invoke(ref strChkDt);

                CheckLicense = (dlgCheckLicense)Marshal.GetDelegateForFunctionPointer(
                    strChkDt, typeof(dlgCheckLicense));

                // The trial lookup export returns function pointers by number. Each missing
                // pointer ends setup with true, leaving that delegate and all later ones null.
                hFunctionAddress = GetProcAddress(_hDLL, cGetFreeTrialFunctionNumber);
                GetTrialsFunction = (dlgGetTrialFunction)Marshal.GetDelegateForFunctionPointer(
                    hFunctionAddress, typeof(dlgGetTrialFunction));

                strChkDt = IntPtr.Zero;
                GetTrialsFunction.Invoke((uint)dllFuncNo.eFreeTrialChk, ref strChkDt);
                if (strChkDt == IntPtr.Zero)
                {
                    return true;
                }
                _funcFreeTrialCheck = (dlgFuncType)Marshal.GetDelegateForFunctionPointer(
                    strChkDt, typeof(dlgFuncType));

                // free trial last date
                IntPtr hFreeTrialLastDate = IntPtr.Zero;
                GetTrialsFunction.Invoke((uint)dllFuncNo.eFreeTrialLastDate, ref hFreeTrialLastDate);
                if (hFreeTrialLastDate == IntPtr.Zero)
                {
                    return true;
                }
                _funcFreeTrialLastDate = (dlgFuncType1)Marshal.GetDelegateForFunctionPointer(
                    hFreeTrialLastDate, typeof(dlgFuncType1));

                // 経過日数を取得
                IntPtr hFreeTrialElapsedDays = IntPtr.Zero;
                GetTrialsFunction.Invoke((uint)dllFuncNo.eFreeTrialElapsedDays, ref hFreeTrialElapsedDays);
                if (hFreeTrialElapsedDays == IntPtr.Zero)
                {
                    return true;
                }
                _funcFreeTrialElapsedDays = (dlgFuncType1)Marshal.GetDelegateForFunctionPointer(
                    hFreeTrialElapsedDays, typeof(dlgFuncType1));


            }
            catch (Exception Ex)
            {
                // Any exception is logged, the library freed and false returned.
                logging.Error("MTMainForm", "InitializeDll", Ex.Message);
                if (_hDLL != 0)
                {
                    FreeLibrary(_hDLL);
                    _hDLL = 0;
                }
            }

            return (_hDLL != 0);
        }

		/// <summary>
		/// Dllを使ってキーを確認する
		/// </summary>
		/// <param name="strLicenseKey"></param>
		/// <returns></returns>
        public static bool CheckHash(string strLicenseKey)
        {
            bool bRet = false;
            try
            {
                // The key's ASCII bytes are passed to the library's check function. A load failure
                // or any exception gives false.
                if (InitializeDll())
                {
                    Byte[] sBuffer = new Byte[1024];
                    sBuffer = System.Text.Encoding.ASCII.GetBytes(strLicenseKey);
                    bRet = CheckLicense(sBuffer);
                }
                else
                {
                    logging.Error("MTMainForm", "CheckHash", "[{0}] is not found.", cDllFileName);
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// ライセンスキーのチェック
        /// </summary>
        /// <param name="strLicenseKey">入力されたライセンスキー</param>
        /// <returns></returns>
        public static bool CheckLicenseKey(string strLicenseKey)
        {
                bool rc = false;
                try
                {
                    // Rejects in order: null or empty, length other than 20, prefix other than
                    // "RS2", and characters 8 to 15 equal to "09999999". Only a key that passes
                    // all of these reaches the library hash check.
                    if (String.IsNullOrEmpty(strLicenseKey))
                    {
                        rc = false;
                    }
                    else if (strLicenseKey.Length != 20)           // 暗号化済みライセンスキーの文字数不一致
                    {
                        rc = false;
                    }
                    else if (strLicenseKey.Substring(0, 3) != "RS2")        // シリアル番号が異なる
                    {
                        rc = false;
                    }
                    else if (strLicenseKey.Substring(8, 8) == "09999999")    // ワークグループライセンス
                    {
                        rc = false;
                    }
                    else if (CheckHash(strLicenseKey))
                    {
                        rc = true;
                    }
                    else
                    {
                        rc = false;
                    }
                }
                catch (Exception ex)
                {
                    MTMainForm.logging.Error("MTMainForm", "CheckLicenseKey", ex.Message);
                    rc = false;
                }

                return rc;
        }

        private bool FreeTrialCheck()
        {
            bool rc;
            try
            {
                // OK shows the remaining days and returns true. Fatal, TrialOver and unknown
                // results return false, and TrialOver also reports expiry. A null delegate throws,
                // which the catch turns into false.
                FreeTrialResult res = (FreeTrialResult)_funcFreeTrialCheck.Invoke();
                switch (res)
                {
                    case FreeTrialResult.OK:
                        logging.Info("MTMainForm", "FreeTrialCheck", "60日未満");
                        ShowTrialRestDate();
                        rc = true;
                        break;
                    case FreeTrialResult.Fatal:
                        logging.Info("MTMainForm", "FreeTrialCheck", "異常終了");
                        rc = false;
                        break;
                    case FreeTrialResult.TrialOver:
                        logging.Info("MTMainForm", "FreeTrialCheck", "60日以上");
                        showMTDialog(this.rGLS_DLG_ERR_FREE_TRIAL_EXPIRED, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        rc = false;
                        break;
                    default:
                        rc = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                logging.Fatal("MTMainForm", "FreeTrialCheck", "異常", ex);
                rc = false;
            }

            return rc;
        }

        /// <summary>
        /// トライアル期間の残り日数を表示する
        /// </summary>
        private void ShowTrialRestDate() 
        {
            // Remaining days come from the last-date function, or 0 when it is missing, and are
            // formatted into the localized message.
            int _intRemainDays = 0;
            if (_funcFreeTrialLastDate != null)
            {
                _funcFreeTrialLastDate(ref _intRemainDays);
            }
            string message = string.Format(rGLS_DLG_INFO_FREE_TRIAL_REMAIN_DAYS, _intRemainDays.ToString());
            showMTDialog(message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        #endregion // Licenseチェック

        private bool IsAnAdministrator()
        {
            // Checks the current Windows identity against the built-in Administrators role. Under
            // UAC filtering, a non-elevated process gets false.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void ShowTrademarks()
        {
            // The language-specific text file is opened with its default shell association. An
            // empty path does nothing.
            string legalNoticeFilePath = this.GetLegalNoticeFilePath("Trademarks.txt");
            if (String.IsNullOrEmpty(legalNoticeFilePath))
            {
                return;
            }

            System.Diagnostics.Process.Start(legalNoticeFilePath);
        }

        private void ShowThirdPartySoftware()
        {
            // Same as ShowTrademarks, for the third-party software notice.
            string legalNoticeFilePath = this.GetLegalNoticeFilePath("ThirdPartySoftware.txt");
            if (String.IsNullOrEmpty(legalNoticeFilePath))
            {
                return;
            }

            System.Diagnostics.Process.Start(legalNoticeFilePath);
        }

        public string GetLegalNoticeFilePath(string legalNoticeFileName)
        {
            try
            {
                string strPath = Path.GetDirectoryName(getHelpFileBaseDirPath());
                strPath = Path.Combine(strPath, cLANGUAGE_FOLDER);
                strPath = Path.Combine(strPath, MTConfiguration.getInstance().clsOption.strLanguage);
                strPath = Path.Combine(strPath, legalNoticeFileName);
                return strPath;
            }
            catch (Exception)
            {
            }
            return String.Empty;
        }

        private void SecuritytoolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Only administrators can open the user settings dialog; others see the privilege
            // warning.
            if (IsAnAdministrator())
            {
                using (AppUserSettingDialog dlg = new AppUserSettingDialog(this._appLoginUser))
                {
                    dlg.StartPosition = FormStartPosition.CenterScreen;
                    dlg.ShowDialog();
                    string newLoginUser = dlg.LoginUser;
                    // The login user is replaced only when the name differs ignoring case.
                    if (this._appLoginUser.ToUpper() != newLoginUser.ToUpper())
                    {
                        this._appLoginUser = newLoginUser;
                    }
                }
            }
            else
            {
                showMTDialog(rGLS_DLG_ERR_YOU_MUST_ADMIN_PRIV,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
