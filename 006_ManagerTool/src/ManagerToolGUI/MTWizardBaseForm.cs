using System.IO;
using System.Collections;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GlossaryLibrary;

using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Repository;
using ManagerTool.ManagerToolGUI;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// MTWizardBaseForm の概要の説明です。
	/// </summary>
	public class MTWizardBaseForm : System.Windows.Forms.Form
	{
		//ヘルプ機能追加　PhaseⅡ
		private const string				cHELP_CONTEXT_ID = "204110";

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.PictureBox picImage;
        protected internal System.Windows.Forms.Button btnCan;
        protected internal System.Windows.Forms.Button btnNex;
        protected internal System.Windows.Forms.Button btnBak;
		protected System.Windows.Forms.Panel pnlUnder;
		protected System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Label lblTopname;

		/// <summary>
		/// Pixel amounts that pages subtract for the R6 repository layout.
		/// </summary>
		protected const int TOP_PANEL_REDUCE    = 20;
		protected const int BOTTOM_PANEL_REDUCE = 8;
		protected const int BUTTON_MOVE_TO_TOP  = 4;

		private Hashtable omfrmData = new Hashtable();

		private api glossary = new OlyDataEscCodeCnv();

		public Hashtable FrmData
		{
			get { return omfrmData; }
			set { omfrmData = value; }
		}

		/// <summary>
		/// Button codes sent by the pages shown here: 0 for cancel, 1 or 2 for next, -1 for back.
		/// </summary>
		protected btnNextFormEventHandler _dgtbtnNextForm;
		public event btnNextFormEventHandler btnNextForm 
		{ 
			add{_dgtbtnNextForm += value;}
			remove{_dgtbtnNextForm -= value;}
		}

		protected frmEndEventHandler _dgtfrmEnd;
		public event frmEndEventHandler frmEnd 
		{ 
			add{_dgtfrmEnd += value;}
			remove{_dgtfrmEnd -= value;}
		}

		protected GetFilePathEventHandler _dgtGetFilePath;
		public event GetFilePathEventHandler GetFilePath 
		{ 
			add{_dgtGetFilePath += value;}
			remove{_dgtGetFilePath -= value;}
		}

		protected frmDispSettingEventHandler  _dgtfrmDispSetting;
		public event frmDispSettingEventHandler frmDispSetting
		{ 
			add{_dgtfrmDispSetting += value;}
			remove{_dgtfrmDispSetting -= value;}
		}

		protected ProfileManagementEventHandler _dgtProfileLocal;
		public event ProfileManagementEventHandler ProfileLocal
		{ 
			add{_dgtProfileLocal += value;}
			remove{_dgtProfileLocal -= value;}
		}

		private DataSet _dsetMsiTables;
		public DataSet MsiTables 
		{
			get { return _dsetMsiTables; }
			set { _dsetMsiTables = value; }
		}

		public string Language
		{
			// Set this before initText or any caption lookup, because it creates the glossary
			// instance that GetDataString reads.
			set {glossary.OlyCreateGlossInstance(Properties.Resources.cGLOSSARY_FILE_KEY, value);}
		}

		public api Gloss
		{
			get { return glossary; }
		}

		private MTRepositoryManager _clsRepository;

		public MTRepositoryManager clsRepository
		{
			get { return _clsRepository; }
			set { _clsRepository = value; }
		}

		public MTWizardBaseForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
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

		#region コードエディタで変更
		private void InitializeComponent() {
            this.pnlUnder = new System.Windows.Forms.Panel();
            this.btnCan = new System.Windows.Forms.Button();
            this.btnNex = new System.Windows.Forms.Button();
            this.btnBak = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblTopname = new System.Windows.Forms.Label();
            this.picImage = new System.Windows.Forms.PictureBox();
            this.pnlUnder.SuspendLayout();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlUnder
            // 
            this.pnlUnder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlUnder.Controls.Add(this.btnCan);
            this.pnlUnder.Controls.Add(this.btnNex);
            this.pnlUnder.Controls.Add(this.btnBak);
            this.pnlUnder.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlUnder.Location = new System.Drawing.Point(0, 408);
            this.pnlUnder.Name = "pnlUnder";
            this.pnlUnder.Size = new System.Drawing.Size(660, 55);
            this.pnlUnder.TabIndex = 96;
            // 
            // btnCan
            // 
            this.btnCan.Location = new System.Drawing.Point(554, 12);
            this.btnCan.Name = "btnCan";
            this.btnCan.Size = new System.Drawing.Size(86, 30);
            this.btnCan.TabIndex = 99;
            this.btnCan.Text = "Cancel";
            this.btnCan.UseVisualStyleBackColor = true;
            // 
            // btnNex
            // 
            this.btnNex.Location = new System.Drawing.Point(462, 12);
            this.btnNex.Name = "btnNex";
            this.btnNex.Size = new System.Drawing.Size(86, 30);
            this.btnNex.TabIndex = 98;
            this.btnNex.Text = "Next";
            this.btnNex.UseVisualStyleBackColor = true;
            // 
            // btnBak
            // 
            this.btnBak.Location = new System.Drawing.Point(370, 12);
            this.btnBak.Name = "btnBak";
            this.btnBak.Size = new System.Drawing.Size(86, 30);
            this.btnBak.TabIndex = 97;
            this.btnBak.Text = "Back";
            this.btnBak.UseVisualStyleBackColor = true;
            // 
            // pnlTop
            // 
            this.pnlTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTop.Controls.Add(this.lblTopname);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(660, 71);
            this.pnlTop.TabIndex = 1;
            // 
            // lblTopname
            // 
            this.lblTopname.BackColor = System.Drawing.Color.White;
            this.lblTopname.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTopname.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTopname.Location = new System.Drawing.Point(0, 0);
            this.lblTopname.Name = "lblTopname";
            this.lblTopname.Size = new System.Drawing.Size(658, 69);
            this.lblTopname.TabIndex = 0;
            this.lblTopname.Text = "   1234";
            this.lblTopname.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTopname.UseMnemonic = false;
            // 
            // picImage
            // 
            this.picImage.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.picImage.BackgroundImage = global::ManagerTool.Properties.Resources.MST_Customization_Wizard;
            this.picImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.picImage.Location = new System.Drawing.Point(0, 71);
            this.picImage.Name = "picImage";
            this.picImage.Size = new System.Drawing.Size(151, 337);
            this.picImage.TabIndex = 2;
            this.picImage.TabStop = false;
            this.picImage.Visible = false;
            // 
            // MTWizardBaseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 463);
            this.Controls.Add(this.picImage);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlUnder);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTWizardBaseForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Customize Installation Wizard";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.MTWizardBaseForm_HelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MTWizardBaseForm_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MTWizardBaseForm_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MTWizardBaseForm_KeyDown);
            this.pnlUnder.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// 画面名をセットする
		/// </summary>
		/// <param name="strName">セットする画面名</param>
		protected void SetTopName(string strName)
		{
			StringBuilder strSetName = new StringBuilder();
			// The three leading spaces indent the caption from the label edge, as in the designer
			// placeholder.
			strSetName.Append("   ");
			strSetName.Append(strName);
			lblTopname.Text = strSetName.ToString();
		}

		/// <summary>
		/// スタートウィザード、終了ウィザード表示モードに変更
		/// </summary>
		protected void ModeChenge()
		{
			pnlTop.Visible = false;
			picImage.Visible = true;
		}

		/// <summary>
		/// Backボタンは押せなくする
		/// </summary>
		protected void BackBtnNon()
		{
			btnBak.Enabled = false;
		}
		/// <summary>
		/// Cancelボタンは押せなくする
		/// </summary>
		protected void CancelBtnNon()
		{
			btnCan.Enabled = false;
		}
		protected void NextBtnChange()
		{
			// initText resets this caption, so call this after initText.
			btnNex.Text = glossary.GetDataString(1258);
		}

		#region キャプション
		/// <summary>
		/// 初期キャプション設定
		/// </summary>
		protected void initText()
		{
			btnBak.Text = glossary.GetDataString(1255);
			btnNex.Text = glossary.GetDataString(1256);
			btnCan.Text = glossary.GetDataString(1257);
			this.Text = glossary.GetDataString(1254);
		}
		#endregion

		/// <summary>
		/// 終了処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MTWizardBaseForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Ordinary pages (top panel visible) and the start page ask before closing. ModeChenge
			// hides the top panel, so other start/end-mode pages close without asking. Answering
			// No keeps the form open; Yes reports button code 0, the same code the Cancel button
			// sends.
			if ((pnlTop.Visible == true) || (this.Name == "MTWizardStart"))
			{
				if (System.Windows.Forms.MessageBox.Show(glossary.GetDataString(1323), glossary.GetDataString(1254), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					e.Cancel = true;
					return;
				}
				if (_dgtbtnNextForm != null)
				{
					_dgtbtnNextForm(this.Location,0);
				}
			}
			else if(this.Name == "MTWizardEnd")
			{
				// The end page closes without confirmation and reports frmEnd(false).
				if (_dgtfrmEnd != null)
				{
					_dgtfrmEnd(false);
				}
			}
		}

		//ヘルプ機能追加　PhaseⅡ	CHM本体の場所は、MMCの場所と同じと仮定した

		/// <summary>
		/// アプリケーションのヘルプを表示
		/// </summary>
		private void showHelp()
		{
			// GetDirectoryName drops the last segment, so the base path must name a file in the
			// folder holding i18n. For example, D:\App\tool.msc gives
			// D:\App\i18n\<language>\SystemConfigurationProgram.chm.
			string hltBaseDir = System.IO.Path.GetDirectoryName(MTMainForm.getHelpFileBaseDirPath());	//ヘルプファイルのベースディレクトリ取得

			hltBaseDir = System.IO.Path.Combine(hltBaseDir, "i18n");		//ヘルプファイルフォルダパスを生成
			hltBaseDir = System.IO.Path.Combine(hltBaseDir, MTConfiguration.getInstance().clsOption.strLanguage);	//ヘルプファイルフォルダパスを生成
			hltBaseDir = System.IO.Path.Combine(hltBaseDir, "SystemConfigurationProgram.chm");	//ヘルプファイルフルパスを生成
			System.Windows.Forms.Help.ShowHelp(new Control(), hltBaseDir, HelpNavigator.TopicId, cHELP_CONTEXT_ID);

		}
		
		private void MTWizardBaseForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			showHelp();
			// Cancelling skips the default context-help cursor mode, so the help button opens the
			// topic directly.
			e.Cancel = true;
		}

		private void MTWizardBaseForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			showHelp();
		}

		private void MTWizardBaseForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is set in the designer, so Escape reaches the form before the focused
			// control. When Cancel is disabled, Escape presses Next instead.
			if(e.KeyCode == Keys.Escape)
			{
				if(btnCan.Enabled)
				{
					btnCan.PerformClick();
				}
				else
				{
					btnNex.PerformClick();
				}
			}
		}
	}
}
