using System;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    public class MTModulePropertyDialogForm : Form
    {
        protected const string cXPATH_RSS_TEMPLATE        = "/minoza-rss-top/rss-template";
        protected const string cXPATH_RSS_DESCRIPTION     = "channel/item/title/p";
        protected const string cNODE_ATTRIBUTE_LANG       = "lang";

        private string _strName;
        private string _strVersion;
        private string _strSize;
        private string _strLanguage;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblPackageName;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblTxtName;
        private System.Windows.Forms.Label lblTxtVersion;
        private System.Windows.Forms.Panel pnlView;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblTxtSize;

        private UpdateService.MTXmlViewerUC _clsXmlVwUC = new UpdateService.MTXmlViewerUC();

        private MTModulePropertyDialogForm()
        {
            InitializeComponent();

            _clsXmlVwUC.Size = pnlView.Size;
            this.pnlView.Controls.Add(this._clsXmlVwUC);

            _clsXmlVwUC.Visible = true;

            _strSize = null;
        }

        /// <summary>
        /// コンストラクタ
        /// RSS情報を指定する
        /// <param name="objDoc">RSS情報</param>
        /// <param name="strLang">出力言語</param>
        /// </summary>
        public MTModulePropertyDialogForm(System.Xml.XmlDocument objDoc, string strLang) : this()
        {
            _strLanguage = strLang;
            _clsXmlVwUC.xdocData = objDoc;
        }

        public string strName
        {
            get
            {
                return _strName;
            }
            set
            {
                _strName = value;
            }
        }

        public string strVersion
        {
            get
            {
                return _strVersion;
            }
            set
            {
                _strVersion = value;
            }
        }

        public string strSize
        {
            get
            {
                return _strSize;
            }
            set
            {
                _strSize = value;
            }
        }

        private void MTSoftwarePropertyDialogForm_Load(object sender, EventArgs e)
        {
            textSet();

            lblTxtName.Text = _strName;
            lblTxtVersion.Text = _strVersion;

            // サイズのある場合のみ
            if (_strSize != null)
            {
                lblTxtSize.Text = _strSize;
            }
            else
            {
                lblTxtSize.Visible = false;
                lblSize.Visible = false;
                lblVersion.Top = lblVersion.Top + 11;
                lblTxtVersion.Top = lblTxtVersion.Top + 11;

                // フィルタリング対応
                if (_strLanguage.CompareTo("SVE") == 0)
                {
                    _strLanguage = "ENU";
                }
            }

            _clsXmlVwUC.strLanguage = _strLanguage;
            _clsXmlVwUC.showHtml();

            return;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 各ウィンドウの日本語テキスト切り出し
        /// </summary>
        private void textSet()
        {
            // DLLリソース宣言
            GlossaryLibrary.api OlyApi = new GlossaryLibrary.OlyDataEscCodeCnv();
            GlossaryLibrary.OlyDataKeep.GlossaryResult result = OlyApi.OlyCreateGlossInstance(global::ManagerTool.Properties.Resources.cGLOSSARY_FILE_KEY, _strLanguage);

            // 用語を取得できていない場合は、以下を抜ける
            if (result != GlossaryLibrary.OlyDataKeep.GlossaryResult.FATAL)
            {
                Text = OlyApi.GetDataString(1203);
                lblPackageName.Text = OlyApi.GetDataString(1204);
                lblVersion.Text = OlyApi.GetDataString(1207);
                lblDescription.Text = OlyApi.GetDataString(1208);
                btnOK.Text = OlyApi.GetDataString(1001);
                lblSize.Text = OlyApi.GetDataString(1205);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPackageName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblTxtName = new System.Windows.Forms.Label();
            this.lblTxtVersion = new System.Windows.Forms.Label();
            this.pnlView = new System.Windows.Forms.Panel();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblTxtSize = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPackageName
            // 
            this.lblPackageName.AutoSize = true;
            this.lblPackageName.Location = new System.Drawing.Point(20, 18);
            this.lblPackageName.Name = "lblPackageName";
            this.lblPackageName.Size = new System.Drawing.Size(0, 15);
            this.lblPackageName.TabIndex = 0;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(20, 36);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(0, 15);
            this.lblVersion.TabIndex = 1;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(20, 74);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(0, 15);
            this.lblDescription.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(344, 370);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(87, 26);
            this.btnOK.TabIndex = 4;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblTxtName
            // 
            this.lblTxtName.AutoSize = true;
            this.lblTxtName.Location = new System.Drawing.Point(141, 20);
            this.lblTxtName.Name = "lblTxtName";
            this.lblTxtName.Size = new System.Drawing.Size(0, 15);
            this.lblTxtName.TabIndex = 6;
            // 
            // lblTxtVersion
            // 
            this.lblTxtVersion.AutoSize = true;
            this.lblTxtVersion.Location = new System.Drawing.Point(141, 36);
            this.lblTxtVersion.Name = "lblTxtVersion";
            this.lblTxtVersion.Size = new System.Drawing.Size(0, 15);
            this.lblTxtVersion.TabIndex = 7;
            // 
            // pnlView
            // 
            this.pnlView.Location = new System.Drawing.Point(22, 91);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new System.Drawing.Size(409, 265);
            this.pnlView.TabIndex = 8;
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(20, 54);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(0, 15);
            this.lblSize.TabIndex = 9;
            // 
            // lblTxtSize
            // 
            this.lblTxtSize.AutoSize = true;
            this.lblTxtSize.Location = new System.Drawing.Point(141, 54);
            this.lblTxtSize.Name = "lblTxtSize";
            this.lblTxtSize.Size = new System.Drawing.Size(0, 15);
            this.lblTxtSize.TabIndex = 10;
            // 
            // MTModulePropertyDialogForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(453, 408);
            this.Controls.Add(this.lblTxtSize);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.pnlView);
            this.Controls.Add(this.lblTxtVersion);
            this.Controls.Add(this.lblTxtName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblPackageName);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTModulePropertyDialogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MTSoftwarePropertyDialogForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
