using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using GlossaryLibrary;

namespace LicenseAccountConsole
{
    /// <summary>
    /// Dialog for entering and registering a serial number. It is closed with OK only after the
    /// service accepts the serial.
    /// </summary>
    public class LAFrmInputSerial : System.Windows.Forms.Form
    {        
        #region フィールド

        /// <summary>
        /// レジストリキー（参照専用）
        /// </summary>
        private const String cREGKEY_LMINSTALL = @"SOFTWARE\Minoza\ODMSR6\License Manager\Install";
        /// <summary>
        /// レジストリバリュー（ライセンスキー）
        /// </summary>
        private const String cREGVAL_LICENSEKEY = "LicenseKey";
        
        /// <summary>
        /// デザイン作成用
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// 入力したシリアルID格納用フィールド
        /// </summary>
        private TextBox txtInputSerialID;
        /// <summary>
        /// アイコン表示用
        /// </summary>
        private System.Windows.Forms.PictureBox pictureIcon;
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        private System.Windows.Forms.Button btnCansel;
        /// <summary>
        /// 登録ボタン
        /// </summary>
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// 入力をうながすラベル
        /// </summary>
        private System.Windows.Forms.Label lblDemandInput;

        /// <summary>
        /// 登録の可否を保持
        /// </summary>
        private bool _blnRegflg = false;
        /// <summary>
        /// 削除キーを押されているかを保持
        /// </summary>
        private bool _blnDelflg = false;

        /// <summary>
        /// 親フォームのインスタンスを格納
        /// </summary>
        private LAFrmMain clsParent = null;

        #endregion



        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.txtInputSerialID = new System.Windows.Forms.TextBox();
            this.pictureIcon = new System.Windows.Forms.PictureBox();
            this.btnCansel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblDemandInput = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // txtInputSerialID
            // 
            this.txtInputSerialID.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtInputSerialID.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInputSerialID.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtInputSerialID.Location = new System.Drawing.Point(57, 49);
            this.txtInputSerialID.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.txtInputSerialID.MaxLength = 24;
            this.txtInputSerialID.Name = "txtInputSerialID";
            this.txtInputSerialID.Size = new System.Drawing.Size(350, 22);
            this.txtInputSerialID.TabIndex = 7;
            this.txtInputSerialID.TextChanged += new System.EventHandler(this.txtInputSerialID_TextChanged);
            this.txtInputSerialID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInputSerialID_KeyDown);
            // 
            // pictureIcon
            // 
            this.pictureIcon.Image = global::LicenseAccountConsole.Properties.Resources.Info2;
            this.pictureIcon.Location = new System.Drawing.Point(12, 9);
            this.pictureIcon.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new System.Drawing.Size(35, 35);
            this.pictureIcon.TabIndex = 8;
            this.pictureIcon.TabStop = false;
            // 
            // btnCansel
            // 
            this.btnCansel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCansel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCansel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCansel.Location = new System.Drawing.Point(335, 84);
            this.btnCansel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnCansel.Name = "btnCansel";
            this.btnCansel.Size = new System.Drawing.Size(117, 25);
            this.btnCansel.TabIndex = 10;
            this.btnCansel.Text = "キャンセル(&C)";
            this.btnCansel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(212, 84);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(117, 25);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblDemandInput
            // 
            this.lblDemandInput.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDemandInput.Location = new System.Drawing.Point(53, 9);
            this.lblDemandInput.Name = "lblDemandInput";
            this.lblDemandInput.Size = new System.Drawing.Size(399, 35);
            this.lblDemandInput.TabIndex = 6;
            this.lblDemandInput.Text = "License Manager のシリアルナンバーを入力してください。";
            this.lblDemandInput.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LAFrmInputSerial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCansel;
            this.ClientSize = new System.Drawing.Size(464, 123);
            this.Controls.Add(this.txtInputSerialID);
            this.Controls.Add(this.pictureIcon);
            this.Controls.Add(this.btnCansel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblDemandInput);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LAFrmInputSerial";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "シリアルナンバーの入力";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.clsInputSerial_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// 登録ダイアログ表示
        /// </summary>
        /// <param name="Parent">親フォームのインスタンス</param>
        public LAFrmInputSerial(LAFrmMain Parent)
        {
            // Initialize reads the parent's text resources, so the parent must be stored first.
            clsParent = Parent;
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// ダイアログ設定設定
        /// </summary>
        private void Initialize()
        {
            this.Text = clsParent.clsCombase.InputSerialTitle;                    //フォーム名
            lblDemandInput.Text = clsParent.clsCombase.InputSerialLabel;        //ラベル
            btnOK.Text = clsParent.clsCombase.RegbtntxtOK;                      //登録ボタン
            btnCansel.Text = clsParent.clsCombase.RegbtntxtCansel;              //キャンセルボタン
        }

        /// <summary>
        /// F1キー押下でヘルプを表示
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 is always consumed, even when no help file path is set.
            if (keyData == Keys.F1)
            {
                if (!string.IsNullOrEmpty(clsParent.HelpFilePath))
                {
                    Help.ShowHelp(this, clsParent.HelpFilePath);
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region ボタン系処理
        /// <summary>
        /// OKボタンクリック処理
        /// チェック結果がＯＫであれば、画面を閉じる
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                //余計な文字を削除する
                String serchstr = txtInputSerialID.Text;
                // Hyphens come from the display grouping only, so they are stripped before the
                // check and before sending.
                serchstr = serchstr.Replace("-", "");

                // Null･キャンセルチェック
                if (String.IsNullOrEmpty(serchstr))
                {
                    MessageBox.Show(clsParent.clsCombase.InputSerialErr01, clsParent.clsCombase.FormNameMainTitel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }




                // 不正なシリアルは入力されていないかチェック
                if (clsParent.CheckLicenseKey(serchstr) == LAFrmMain.enumLicenseCheckResult.InvalidKey)
                {
                    MessageBox.Show(clsParent.clsCombase.InputSerialErr02, clsParent.clsCombase.FormNameMainTitel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }


                // シリアルID格納
                if (RegisterSerialID(serchstr))
                {
                    MessageBox.Show(clsParent.clsCombase.InputSerialMsgRegist, clsParent.clsCombase.FormNameMainTitel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Must be set before Close, because the FormClosed handler reactivates the
                    // parent only after a successful registration.
                    _blnRegflg = true;
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    MessageBox.Show(clsParent.clsCombase.InputSerialErr02, clsParent.clsCombase.FormNameMainTitel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(clsParent.clsCombase.InputSerialErr02, clsParent.clsCombase.FormNameMainTitel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// キャンセルボタンクリック処理
        /// </summary>
        private void btnCansel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Blocks keys that would put non-serial characters in the box. Pasted text gets past this
        /// filter.
        /// </summary>
        private void txtInputSerialID_KeyDown(object sender, KeyEventArgs e)
        {
            //入力不許可キーならハンドル
            if (
                (
                //入力不許可キーを記述
                e.KeyCode == Keys.Space ||          //スペースキー
                e.KeyCode == Keys.Multiply ||       //テンキーの*
                e.KeyCode == Keys.Add ||            //テンキーの+
                e.KeyCode == Keys.Separator ||      //テンキーの.
                e.KeyCode == Keys.Subtract ||       //テンキーの-
                e.KeyCode == Keys.Decimal ||        //テンキーの小数点
                e.KeyCode == Keys.Divide ||         //テンキーの/

                (int)e.KeyCode >= 0xA6 && (int)e.KeyCode <= 0xFE
                ) &&
                //以上が入力を不許可にするキー条件
                true
                )
            {
                //ハンドル
                e.SuppressKeyPress = true;
            }

            //Shiftキーが押されている場合
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift && (int)e.KeyCode >= 0x30 && (int)e.KeyCode <= 0x39)
            {
                e.SuppressKeyPress = true;
            }

            //Delキー, Bsキー押下の場合はフラグを立てる
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                _blnDelflg = true;
            }
        }

        /// <summary>
        /// Regroups the serial as typed: hyphens are stripped, at most 20 characters are kept, and
        /// a hyphen goes in after every 4, so 20 characters become 24 ("AAAA-BBBB-CCCC-DDDD-EEEE"),
        /// which matches MaxLength 24.
        /// </summary>
        private void txtInputSerialID_TextChanged(object sender, EventArgs e)
        {
            //カーソル位置記録
            TextBox tb = (TextBox)sender;
            int selNum = tb.SelectionStart;

            //ハイフン削除→文字再取得
            string str = tb.Text.Replace("-", "");

            // Anything past 20 characters, including pasted text, is dropped here.
            if (str.Length > 20)
            {
                str = str.Substring(0, 20);
            }

            // Each insert lengthens the string by one, so the positions are 4, 9, 14 and 19.
            // "ABCDEFGH" becomes "ABCD-EFGH" with no trailing hyphen, and 4 characters or fewer
            // get no hyphen at all.
            for (int num = 4; num < str.Length; num = num + 5)
            {
                str = str.Insert(num, "-");
                //挿入した位置でDelしてたらズレない
                if ((tb.SelectionStart - 1 == num && !_blnDelflg) || tb.SelectionStart == tb.Text.Length)
                {
                    selNum++;
                }
            }
            // The delete flag covers one text change only and must be cleared before Text is
            // reassigned below, because that assignment raises this handler again.
            _blnDelflg = false;

            //置き換え
            ((TextBox)sender).Text = str;
            //カーソル位置復元
            ((TextBox)sender).SelectionStart = selNum;
        }
        #endregion

        #region コンポーネントイベント（動的イベント）
        /// <summary>
        /// フォームのClosedイベント
        /// </summary>
        private void clsInputSerial_FormClosed(object sender, FormClosedEventArgs e)
        {
            //メインフォーム有効化
            if (_blnRegflg)
            {
                clsParent.clsCon.ParentActivate();
            }
        }
        #endregion


        #region メソッド系処理
        /// <summary>
        /// 通信開始してＸＭＬ書き込み
        /// </summary> 
        /// <returns>結果可否</returns>
        private bool XmlLicenseWriter(string strSerialID)
        {
            StringBuilder sb = new StringBuilder();

            //現在時刻を日時情報として設定
            DateTime dt = DateTime.Now;

            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.Append("<dss_service revision=\"0001\">");
            sb.Append("<request name=\"set_lm_licenses\"/>");
            sb.Append("<data>");
            sb.Append("<lid>");

            // With an empty serial the request still goes out, with an empty lid element.
            if (string.Empty != strSerialID)
            {
                sb.Append("<license>" + strSerialID + "</license>");
                sb.Append("<regtime>" + dt.ToString("yyyyMMdd") + "T" + dt.ToString("HHmmss") + "</regtime>");
            }

            sb.Append("</lid>");
            sb.Append("</data>");
            sb.Append("</dss_service>");

            // The serial is placed into the XML as entered. The regtime is local time in the form
            // yyyyMMddTHHmmss.
            return clsParent.clsCon.StartConnectToService(sb, false);
        }

        /// <summary>
        /// シリアルIDの登録
        /// </summary>
        /// <param name="strSerialID">シリアルID</param>
        /// <returns>登録可否</returns>
        private bool RegisterSerialID(string strSerialID)
        {
            bool blnResult = false;

            try
            {
                // Success needs both the send and a positive result check. Any failure, including
                // an exception, shows InputSerialErr03 and returns false.
                if (XmlLicenseWriter(strSerialID))      //接続完了、書き込み成功
                {
                    //結果チェック
                    if (clsParent.clsCon.GetResultCHK())
                    {
                        blnResult = true;
                    }
                } 
            }
            catch (Exception)
            {
                //例外は落とさずにキャンセルとして扱う
                blnResult = false;
            }

            if (!blnResult)
            {
                MessageBox.Show(clsParent.clsCombase.InputSerialErr03, clsParent.clsCombase.InputSerialTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return blnResult;
        }
        #endregion
    }
}
