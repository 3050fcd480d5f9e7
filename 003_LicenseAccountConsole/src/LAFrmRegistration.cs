using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace LicenseAccountConsole
{
	/// <summary>
	/// ライセンス入力画面(Rev5.4)
	/// </summary>
	public class LAFrmRegistration : System.Windows.Forms.Form
	{

        /// <summary>
        /// This is the help topic for this dialog, used by both F1 and the title-bar help button.
        /// </summary>
        private const int cHELP_CONTEXT_ID = 501030;
		
		//Form は、IDisposable を実装します。
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		//Windows フォーム デザイナで必要です。
		private System.ComponentModel.IContainer components;
		
		//メモ : 以下のプロシージャは、Windows フォーム デザイナで必要です。
		//Windows フォーム デザイナを使用して変更できます。
		//コード エディタは使用しないでください。
		private System.Windows.Forms.Label lblDemandInput;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCansel;
		private System.Windows.Forms.PictureBox pictureIcon;
		private System.Windows.Forms.TextBox txtInputLicenseDM1;
		private System.Windows.Forms.Label lblDM;
		private System.Windows.Forms.TextBox txtInputLicenseTM1;
		private System.Windows.Forms.Label lblTM;
        private System.Windows.Forms.Label lblOpenLicenseDat;
        private System.Windows.Forms.Button btnOpenLicenseDat;

        private bool _blnRegflg;
        private bool _blnDelflg;
        private LAFrmMain clsParent;

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.lblDemandInput = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCansel = new System.Windows.Forms.Button();
			this.txtInputLicenseDM1 = new System.Windows.Forms.TextBox();
			this.lblDM = new System.Windows.Forms.Label();
			this.txtInputLicenseTM1 = new System.Windows.Forms.TextBox();
			this.lblTM = new System.Windows.Forms.Label();
			this.pictureIcon = new System.Windows.Forms.PictureBox();
			this.lblOpenLicenseDat = new System.Windows.Forms.Label();
			this.btnOpenLicenseDat = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)this.pictureIcon).BeginInit();
			this.SuspendLayout();
			//
			//lblDemandInput
			//
			this.lblDemandInput.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDemandInput.Location = new System.Drawing.Point(55, 9);
			this.lblDemandInput.Name = "lblDemandInput";
			this.lblDemandInput.Size = new System.Drawing.Size(412, 35);
			this.lblDemandInput.TabIndex = 0;
			this.lblDemandInput.Text = "入れ替えるマルチライセンスキーを入力してください。";
			this.lblDemandInput.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			//btnOK
			//
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;

			this.btnOK.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnOK.Location = new System.Drawing.Point(227, 232);
			this.btnOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(117, 25);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			//btnCansel
			//
			this.btnCansel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCansel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCansel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCansel.Location = new System.Drawing.Point(350, 232);
			this.btnCansel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnCansel.Name = "btnCansel";
			this.btnCansel.Size = new System.Drawing.Size(117, 25);
			this.btnCansel.TabIndex = 5;
			this.btnCansel.Text = "キャンセル(&C)";
			this.btnCansel.UseVisualStyleBackColor = true;
			this.btnCansel.Click += new System.EventHandler(this.btnCansel_Click);
			//
			//txtInputLicenseDM1
			//
			this.txtInputLicenseDM1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtInputLicenseDM1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtInputLicenseDM1.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtInputLicenseDM1.Location = new System.Drawing.Point(58, 73);
			this.txtInputLicenseDM1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtInputLicenseDM1.MaxLength = 24;
			this.txtInputLicenseDM1.Name = "txtInputLicenseDM1";
			this.txtInputLicenseDM1.Size = new System.Drawing.Size(362, 22);
			this.txtInputLicenseDM1.TabIndex = 1;
			//
			//lblDM
			//
			this.lblDM.AutoSize = true;
			this.lblDM.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDM.Location = new System.Drawing.Point(55, 54);
			this.lblDM.Name = "lblDM";
			this.lblDM.Size = new System.Drawing.Size(101, 15);
			this.lblDM.TabIndex = 6;
			this.lblDM.Text = "Dictation Module:";
			//
			//txtInputLicenseTM1
			//
			this.txtInputLicenseTM1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtInputLicenseTM1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtInputLicenseTM1.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtInputLicenseTM1.Location = new System.Drawing.Point(58, 132);
			this.txtInputLicenseTM1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.txtInputLicenseTM1.MaxLength = 24;
			this.txtInputLicenseTM1.Name = "txtInputLicenseTM1";
			this.txtInputLicenseTM1.Size = new System.Drawing.Size(362, 22);
			this.txtInputLicenseTM1.TabIndex = 2;
			//
			//lblTM
			//
			this.lblTM.AutoSize = true;
			this.lblTM.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTM.Location = new System.Drawing.Point(55, 113);
			this.lblTM.Name = "lblTM";
			this.lblTM.Size = new System.Drawing.Size(125, 15);
			this.lblTM.TabIndex = 7;
			this.lblTM.Text = "Transcription Module:";
			//
			//pictureIcon
			//
			this.pictureIcon.Image = (System.Drawing.Image)Properties.Resources.Info2;
			this.pictureIcon.Location = new System.Drawing.Point(14, 9);
			this.pictureIcon.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.pictureIcon.Name = "pictureIcon";
			this.pictureIcon.Size = new System.Drawing.Size(35, 35);
			this.pictureIcon.TabIndex = 3;
			this.pictureIcon.TabStop = false;
			//
			// lblOpenLicenseDat
			//
			this.lblOpenLicenseDat.AutoSize = true;
			this.lblOpenLicenseDat.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblOpenLicenseDat.Location = new System.Drawing.Point(55, 172);
			this.lblOpenLicenseDat.Name = "lblOpenLicenseDat";
			this.lblOpenLicenseDat.Size = new System.Drawing.Size(268, 15);
			this.lblOpenLicenseDat.TabIndex = 8;
			this.lblOpenLicenseDat.Text = "You can also load license IDs from License.dat:";
			//
			// btnOpenLicenseDat
			//
			this.btnOpenLicenseDat.Location = new System.Drawing.Point(58, 190);
			this.btnOpenLicenseDat.Name = "btnOpenLicenseDat";
			this.btnOpenLicenseDat.Size = new System.Drawing.Size(164, 26);
			this.btnOpenLicenseDat.TabIndex = 3;
			this.btnOpenLicenseDat.Text = "Open License.dat";
			this.btnOpenLicenseDat.UseVisualStyleBackColor = true;
			this.btnOpenLicenseDat.Click += new System.EventHandler(this.btnOpenLicenseDat_Click);
			//
			//LAFrmRegistration
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.btnCansel;
			this.ClientSize = new System.Drawing.Size(479, 270);
			this.Controls.Add(this.btnOpenLicenseDat);
			this.Controls.Add(this.lblOpenLicenseDat);
			this.Controls.Add(this.lblTM);
			this.Controls.Add(this.txtInputLicenseTM1);
			this.Controls.Add(this.lblDM);
			this.Controls.Add(this.txtInputLicenseDM1);
			this.Controls.Add(this.pictureIcon);
			this.Controls.Add(this.btnCansel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblDemandInput);
			this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LAFrmRegistration";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "マルチライセンスの設定";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(LAFrmRegistration_HelpButtonClicked);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.clsRegistration_FormClosed);
			((System.ComponentModel.ISupportInitialize)this.pictureIcon).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <remarks></remarks>
        /// 
		public LAFrmRegistration(LAFrmMain Parent)
		{
			//この呼出しは、Windows フォーム デザイナで必要です。
            clsParent = Parent;
            
            // clsParent is set first because Initialize reads its resource strings. Initialize
            // needs the controls, so it runs after InitializeComponent.
            InitializeComponent();

            Initialize();

			//コンポーネント初期化の後に、初期化を追加します。
			this.txtInputLicenseDM1.TextChanged += new EventHandler(this.txtInputLicense_TextChanged);
			this.txtInputLicenseTM1.TextChanged += new EventHandler(this.txtInputLicense_TextChanged);

			this.txtInputLicenseDM1.KeyDown += new KeyEventHandler(this.txtInputLicense_KeyDown);
			this.txtInputLicenseTM1.KeyDown += new KeyEventHandler(this.txtInputLicense_KeyDown);
			
		}

        /// <summary>
        /// リソースより各表示文字列を取得し、Viewの各要素にセットする
        /// </summary>
        /// <remarks></remarks>
        private void Initialize()
        {
            this.Text = clsParent.clsCombase.FormNameRegistration;
            this.lblDemandInput.Text = clsParent.clsCombase.Reglbl;
            this.btnOK.Text = clsParent.clsCombase.RegbtntxtOK;
            this.btnCansel.Text = clsParent.clsCombase.RegbtntxtCansel;
            this.btnOpenLicenseDat.Text = clsParent.clsCombase.RegbtntxtOpen;
            this.lblOpenLicenseDat.Text = clsParent.clsCombase.ReglblLicensedat;
        }

        
        /// <summary>
        /// キー操作をキャッチする
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 is consumed even when no help file is set, so it never reaches other handlers.
            if (keyData == Keys.F1)
            {
                if (!String.IsNullOrEmpty(clsParent.HelpFilePath))
                {
                    Help.ShowHelp(this, clsParent.HelpFilePath, HelpNavigator.TopicId, cHELP_CONTEXT_ID.ToString());
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
		
		#region "イベント処理"
		/// <summary>
		/// OKボタンのクリック時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks></remarks>
		private void btnOK_Click(System.Object sender, System.EventArgs e)
		{
            string strInputLicenseDM = null;
            string strInputLicenseTM = null;

			bool blnChkDM = false;
			bool blnChkTM = false;
			bool blnRegMultiLicense = false;
			
			//入力値を保持
            strInputLicenseDM = this.txtInputLicenseDM1.Text.Replace("-", "");
            strInputLicenseTM = this.txtInputLicenseTM1.Text.Replace("-", "");

			// The flag means "wrong length". A key must have exactly 20 characters once hyphens
			// are removed. An empty field is exempt, but both fields empty is rejected below.
			if (strInputLicenseDM.Length != 20) {
				blnChkDM = true;
			}
			
			if (strInputLicenseTM.Length != 20) {
				blnChkTM = true;
			}
			
			if (strInputLicenseDM == "") {
				blnChkDM = false;
			}
			
			if (strInputLicenseTM == "") {
				blnChkTM = false;
			}
			
			if (blnChkDM) {
				if (blnChkTM) {
					MessageBox.Show(clsParent.clsCombase.ModuleNameBoth + "\r\n" + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			
			if (blnChkDM && !blnChkTM) {
				MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + "\r\n" + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameDictation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			if (!blnChkDM) {
				if (blnChkTM) {
					MessageBox.Show(clsParent.clsCombase.ModuleNameTranscription + "\r\n" + clsParent.clsCombase.SYSmessageLicenseWarning, clsParent.clsCombase.ModuleNameTranscription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			if (strInputLicenseDM == "" && strInputLicenseTM == "") {
				MessageBox.Show(clsParent.clsCombase.SYSmessageLicenseNonInput, clsParent.clsCombase.ModuleNameBoth, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			//***チェック項目ここから
			try {
				bool blnIdRegistFlag = false; //運用モードチェックフラグ
				
				// A non-empty key is exactly 20 characters by this point, so Substring(0, 3) and
				// Substring(2, 1) cannot run past the end.
				if (!string.IsNullOrEmpty(strInputLicenseDM)) {
					// A third character of "6" in either key marks a request for the operating
					// mode. Such a key is refused unless CheckOperatingMode() returns 0.
					if (strInputLicenseDM.Substring(2, 1) == "6") {
						blnIdRegistFlag = true;
					}
					if ((strInputLicenseDM.Substring(0, 3) != "RD5") && (strInputLicenseDM.Substring(0, 3) != "RD6")) {
						MessageBox.Show(clsParent.clsCombase.ModuleNameDictation + " " + clsParent.clsCombase.SYSERRL02, clsParent.clsCombase.ModuleNameDictation, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return;
					}
				}
				
				if (!string.IsNullOrEmpty(strInputLicenseTM)) {
					if (strInputLicenseTM.Substring(2, 1) == "6") {
						blnIdRegistFlag = true;
					}
					if ((strInputLicenseTM.Substring(0, 3) != "RT5") && (strInputLicenseTM.Substring(0, 3) != "RT6")) {
						MessageBox.Show(clsParent.clsCombase.ModuleNameTranscription + " " + clsParent.clsCombase.SYSERRL02, clsParent.clsCombase.ModuleNameTranscription, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return;
					}
				}
				
				//運用保守モードではありませんエラー
				if (blnIdRegistFlag && clsParent.CheckOperatingMode() != 0) {
					//入力している製品証1または2から運用保守モードに切り替えようとした場合
					MessageBox.Show(clsParent.clsCombase.SYSERRL08, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				
				//ライセンス情報をサービスへ送信
				blnRegMultiLicense = XmlLicenseWriter(strInputLicenseDM, strInputLicenseTM);
				
				if (blnRegMultiLicense) {
					// A false result shows nothing here, and the dialog stays open.
					if (clsParent.clsCon.GetResultCHK(strInputLicenseDM, strInputLicenseTM)) {
						//登録完了
						MessageBox.Show(clsParent.clsCombase.SYSMessageRegistration, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
						// FormClosed reads this flag and activates the parent only after a
						// successful registration.
						_blnRegflg = true;
						Close();
					}
				} else {
					MessageBox.Show(clsParent.clsCombase.SYSERRC04, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}
				
				
			} catch (Exception) {
				//例外エラー
				MessageBox.Show(clsParent.clsCombase.SYSERRL03, clsParent.clsCombase.strSYSmessageLicenseTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			
			
		}

		/// <summary>
		/// キャンセルボタンのクリック時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks></remarks>
		private void btnCansel_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// 使用不可文字キーのイベント(コントロールのKeyDownイベント)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks></remarks>
		private void txtInputLicense_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space) {
				e.SuppressKeyPress = true;
			}

			if (e.KeyCode == Keys.Multiply || e.KeyCode == Keys.Add || e.KeyCode == Keys.Separator || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.Decimal) {
				//テンキーの「*」、「+」、「,」、「-」、「.」無効
				e.SuppressKeyPress = true;
			}
			
			if (e.KeyCode == Keys.Divide) {
				// テンキーの「/」無効
				e.SuppressKeyPress = true;
			}
			
			// This range covers the OEM punctuation keys, including the main-keyboard minus. Typed
			// input is therefore only letters and digits, and every hyphen comes from the
			// formatter.
			if (e.KeyCode >= Keys.BrowserBack && e.KeyCode <= Keys.OemClear) {
				// 記号キー等の無効
				e.SuppressKeyPress = true;
			}
			
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) {
				//シフトキーと「0」-「9」無効
				if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)) {
					e.SuppressKeyPress = true;
				}
			}
			
			// Read by the TextChanged handler to keep the caret from jumping over a hyphen after a
			// deletion.
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) {
				// Delキー、BackSpaceキー押下チェック
				_blnDelflg = true;
			}
		}
		#endregion
		#region "その他"
		/// <summary>
		/// テキストが変更されたときの「-」を付加する処理(コントロールのTextChangedイベント)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <remarks></remarks>
        private void txtInputLicense_TextChanged(object sender, EventArgs e)
        {
            // Reformats on every edit. Hyphens are stripped, the key is cut to 20 characters, and
            // a hyphen is put before every fourth character that has one after it. 20 characters
            // become "AAAA-BBBB-CCCC-DDDD-EEEE" (24, the MaxLength). 17 characters become
            // "AAAA-BBBB-CCCC-DDDD-E". 16 characters end without a trailing hyphen.
            TextBox targetTextBox = (TextBox)sender;
            int startCursor = targetTextBox.SelectionStart;
            string _str = targetTextBox.Text.Replace("-", "");

            if (_str.Length > 20)
            {
                _str = _str.Substring(0, 20);
            }

            // The step is 5 because each insert lengthens the string by one. The bound is re-read
            // each pass, so the hyphen at 19 is added only when a 17th character exists.
            for (int idx = 4; idx < _str.Length; idx += 5)
            {
                _str = _str.Insert(idx, "-");

                // The caret moves past a new hyphen only when it sat just after that spot while
                // typing, or when it was at the end. Delete and BackSpace leave it in place.
                if (((targetTextBox.SelectionStart - 1) == idx && !_blnDelflg) || (targetTextBox.SelectionStart == targetTextBox.Text.Length))
                {
                    startCursor++;
                }
            }
            // The flag is cleared here so it covers a single edit. It is cleared before Text is
            // set below, so the call that assignment causes sees it false.
            _blnDelflg = false;

            ((TextBox)sender).Text = _str;
            ((TextBox)sender).SelectionStart = startCursor;
        }


        /// <summary>
        /// フォームクローズ後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void clsRegistration_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This runs on every close path, including Cancel and Escape.
            clsParent.FileLR.Enabled = true;

            if (_blnRegflg)
            {
                clsParent.clsCon.ParentActivate();
            }
        }

        
        /// <summary>
        /// ライセンス情報を送信
        /// </summary>
        /// <param name="strLicenseDataDM">DictationModuleライセンス</param>
        /// <param name="strLicenseDataTM">TranscriptionModuleライセンス</param>
        /// <returns>True:成功、False:失敗</returns>
        /// <remarks>証コードのみ送信</remarks>
        private bool XmlLicenseWriter(string strLicenseDataDM, string strLicenseDataTM)
        {
            StringBuilder xmlText = new StringBuilder();
            DateTime regDateTime = DateTime.Now;

            // xml組立初期化
            xmlText.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            xmlText.Append("<dss_service revision=\"0001\">");

            // 追記用
            xmlText.Append("<request name=\"set_all_licenses\"/>");
            xmlText.Append("<data>");
            // Both lid elements are always written, DM first and TM second. An absent key leaves
            // its lid empty, so the position tells the modules apart.
            xmlText.Append("<lid>");
            if (strLicenseDataDM != "")
            {
                xmlText.Append("<license>" + strLicenseDataDM + "</license>");
                // The format is yyyyMMdd, "T", HHmmss: 15 characters. Both keys take the same
                // regDateTime, so their times match.
                xmlText.Append("<regtime>" + regDateTime.ToString("yyyyMMdd") + "T" + regDateTime.ToString("HHmmss") + "</regtime>");
            }
            xmlText.Append("</lid>");
            xmlText.Append("<lid>");
            if (strLicenseDataTM != "")
            {
                xmlText.Append("<license>" + strLicenseDataTM + "</license>");
                xmlText.Append("<regtime>" + regDateTime.ToString("yyyyMMdd") + "T" + regDateTime.ToString("HHmmss") + "</regtime>");
            }
            xmlText.Append("</lid>");
            xmlText.Append("</data>");
            xmlText.Append("</dss_service>");

            return clsParent.clsCon.StartConnectToService(xmlText, false);
        }
		#endregion

        #region Additions to provide convenience to users

        /// <summary>
        /// 'License.dat' を読み込むボタンが押されたときに、
        /// ファイルを開いて (見つかれば) DM/TM の登録情報を読み込む。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenLicenseDat_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "DAT FILE(*.dat)|*.dat";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string dmLicense;
                string tmLicense;

                // The filter does not stop a typed file name, so the extension is checked again
                // here.
                if (System.IO.Path.GetExtension(dlg.FileName.ToLower())
                        == ".dat")
                {
                    // 0 means the read succeeded. Only non-empty values replace a field, so a file
                    // holding one key leaves the other field as typed. Assigning Text runs the
                    // hyphen formatter.
                    if (clsParent.ReadLicenseDat(dlg.FileName, out dmLicense,
                            out tmLicense)
                            == 0)
                    {
                        if (!string.IsNullOrEmpty(dmLicense))
                        {
                            this.txtInputLicenseDM1.Text = dmLicense;
                        }
                        if (!string.IsNullOrEmpty(tmLicense))
                        {
                            this.txtInputLicenseTM1.Text = tmLicense;
                        }
                    }
                    else
                    {
                        MessageBox.Show(clsParent.clsCombase.SYSERRL09,
                            clsParent.clsCombase.strSYSmessageLicenseTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }

            dlg.Dispose();
        }

        #endregion

        private void LAFrmRegistration_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!String.IsNullOrEmpty(clsParent.HelpFilePath))
            {
                Help.ShowHelp(this, clsParent.HelpFilePath, HelpNavigator.TopicId, cHELP_CONTEXT_ID.ToString());
            }
            // Cancelling stops the form from entering the question-mark help mode. Help is shown
            // directly instead.
            e.Cancel = true;
        }

	}
}
