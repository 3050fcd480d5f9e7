using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using ManagerTool.Properties;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// シリアル番号入力画面クラス
    /// </summary>
    public class MTLKeyInputForm : Form
    {
        /// <summary>
        /// The serial is read from and written to this key under HKEY_LOCAL_MACHINE. Writing there
        /// needs administrator rights.
        /// </summary>
        private const string cREG_SCP_KEY_INSTALL = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Install";
        private const string cREG_SCP_VAL_LKEY = "LicenseKey";
        /// <summary>
        /// The serial is exactly 20 characters once hyphens are removed. It is shown as five groups
        /// of four joined by hyphens, which makes 24 characters and matches MaxLength 24.
        /// </summary>
        private const int cSERIAL_MAX_ORDER = 20;

        /// <summary>
        /// Receives the hyphen-free 20-character key and returns whether it is accepted. With no
        /// handler attached, OK never saves.
        /// </summary>
        public delegate bool CheckLicenseKey(string strLicenseKey);

        public event CheckLicenseKey CheckLicense;

        #region フィールド
        // シリアル番号入力画面メッセージ
        private string rGLS_DLG_INFO_SUCCESS = "";           // 保存完了
        private string rGLS_DLG_ERR_EMPTY = "";               // ライセンスキー入力未完了
        private string rGLS_DLG_ERR_INVALID = "";             // シリアル番号入力誤り
        private string rGLS_DLG_ERR_FAILED_WRITE = "";        // シリアルナンバーの書き込み失敗
        #endregion

        #region デリゲート
        #endregion

        #region メンバ
        /// <summary>
        /// Set by KeyDown on Delete or Backspace and cleared by the next TextChanged, so the cursor
        /// logic can tell a deletion from typing.
        /// </summary>
        private bool _blnDelflg;
        private GlossaryLibrary.api glossary;
        #endregion

        #region 隠蔽データ
        private DSS.DSSLogger.IDssLog logging = DSS.DSSLogger.LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.TELF_USER_DEFINE_00);
        #endregion

        #region コントロール
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureIcon;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtInputLicense;
        private System.Windows.Forms.Label lblDemandInput;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTLKeyInputForm(string strLanguage)
        {
            // initTextByGloss must run first, because CheckControlEnable reads glossary.
            InitializeComponent();
            initTextByGloss(strLanguage);
            CheckControlEnable();
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Returns an empty string when the key or the value is missing. It is static, so callers
        /// can read the stored serial without creating the form.
        /// </summary>
        public static string GetLicenseKey()
        {
            var rkeyInstall = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                cREG_SCP_KEY_INSTALL);

            if (rkeyInstall == null)
            {
                return string.Empty;
            }

            var value = rkeyInstall.GetValue(cREG_SCP_VAL_LKEY);

            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        #endregion

        #region Private method
        private void initTextByGloss(string strSystemLanguage)
        {
            glossary = new GlossaryLibrary.OlyDataEscCodeCnv();
            glossary.OlyCreateGlossInstance(
                Resources.cGLOSSARY_FILE_KEY, strSystemLanguage);

            // タイトル
            this.Text = glossary.GetDataString(1407);
            this.lblDemandInput.Text = glossary.GetDataString(1408);
            this.btnOK.Text = glossary.GetDataString(1001);
            this.btnCancel.Text = glossary.GetDataString(1002);

            // シリアル番号入力画面メッセージ
            this.rGLS_DLG_INFO_SUCCESS = glossary.GetDataString(1409);
            this.rGLS_DLG_ERR_EMPTY = glossary.GetDataString(1410);
            this.rGLS_DLG_ERR_INVALID = glossary.GetDataString(1411);
            this.rGLS_DLG_ERR_FAILED_WRITE = glossary.GetDataString(1412);
        }

        /// <summary>
        /// For a user outside Administrators, the form is view-only: OK and the text box are
        /// disabled, an extra line is added to the prompt, and Cancel still works.
        /// </summary>
        private void CheckControlEnable()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            bool administratorsRole = principal.IsInRole(WindowsBuiltInRole.Administrator);
            //ログインユーザが管理者でない場合は操作を制限(MT075030)
            if (!administratorsRole)
            {
                this.btnOK.Enabled = false;
                txtInputLicense.Enabled = false;
                this.lblDemandInput.Text = glossary.GetDataString(1408) + Environment.NewLine + glossary.GetDataString(1377);
            }
        }

        /// <summary>
        /// シリアル番号をレジストリに書き込む
        /// </summary>
        /// <param name="strSerialNumber">シリアル番号</param>
        private bool writeSerialNumInRegistry(string strSerialNumber)
        {
            // The key is opened writable but never created here. A missing key is turned into an
            // exception so it takes the same path as a write failure: it is logged, a message is
            // shown, and false is returned.
            try
            {
                //Registryキー
                Microsoft.Win32.RegistryKey rkRepository = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    cREG_SCP_KEY_INSTALL, true);
                if (rkRepository == null)
                {
                    throw new System.ArgumentNullException(
                        "MTLKeyInputForm.writeSerialNumInRegistry", "rkRepository is null.");
                }
                rkRepository.SetValue(cREG_SCP_VAL_LKEY, strSerialNumber);
            }
            catch (Exception e)
            {
                logging.Error("MTLKeyInputForm", "writeSerialNumInRegistry", e.Message);
                MessageBox.Show(
                    rGLS_DLG_ERR_FAILED_WRITE,
                    "System Configuration Program",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand
                );
                this.txtInputLicense.Focus();
                return false;
            }

            return true;
        }
        #endregion


        #region イベント実装
        /// <summary>
        /// OKボタンのクリックイベント
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.txtInputLicense.Text.Length == 0)
            {
                MessageBox.Show(
                    rGLS_DLG_ERR_EMPTY,
                    "System Configuration Program",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );

                this.txtInputLicense.Focus();
                return;
            }

            // The hyphens added for display are stripped, so the value checked and stored is 20
            // bare characters, e.g. "ABCD-EFGH-IJKL-MNOP-QRST" gives "ABCDEFGHIJKLMNOPQRST".
            string strLicense = this.txtInputLicense.Text.Replace("-", "");

            if (strLicense.Length != cSERIAL_MAX_ORDER)
            {
                MessageBox.Show(
                    rGLS_DLG_ERR_INVALID,
                    "System Configuration Program",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );

                this.txtInputLicense.Focus();
                this.txtInputLicense.SelectAll();
                return;
            }
            // The key reaches the registry only when a handler exists and returns true.
            if (CheckLicense != null)
            {
                if(CheckLicense(strLicense) == false)
                {
                    MessageBox.Show(
                        rGLS_DLG_ERR_INVALID,
                        "System Configuration Program",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation
                    );

                    this.txtInputLicense.Focus();
                    this.txtInputLicense.SelectAll();
                    return;
                }
            }
            else
            {
                //コンのMT075030(xml情報初期化)で条件チェックをしていないので、察せずに画面を返す
                //(xmlは8桁～10桁までが有効な文字列のものがセットされている)
                this.txtInputLicense.Focus();
                this.txtInputLicense.SelectAll();
                return;
            }

            // レジストリに保存する
            if (!this.writeSerialNumInRegistry(strLicense))
            {
                this.txtInputLicense.Focus();
                this.txtInputLicense.SelectAll();
                return;
            }

            MessageBox.Show(
                rGLS_DLG_INFO_SUCCESS,
                "System Configuration Program",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );

            // Only the success path sets DialogResult, which closes a modal dialog. Every failure
            // above leaves it open.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// キャンセルボタンのクリックイベント
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region ハンドル実装

        /// <summary>
        /// MTMW-00001-01対応
        /// 文字列変更時のイベント
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void txtInputLicense_TextChanged(object sender, EventArgs e)
        {
            // Reformats on every change, including pastes that KeyDown cannot filter: it strips
            // hyphens, truncates to 20 and inserts a hyphen after every fourth character. For
            // example, "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ".
            TextBox tb = (TextBox)sender;


            //カーソルの場所を保持する
            int idx = tb.SelectionStart;

            //-を除去した文字列
            string str = tb.Text.Replace("-", "");

            //文字数を超えている場合は最大文字列の際も削除する
            if (str.Length > cSERIAL_MAX_ORDER)
            {
                str = str.Substring(0, cSERIAL_MAX_ORDER);
            }

            //5文字ごとに-を挿入
            for (int i = 4; i < str.Length; i += 5)
            {
                //テキストボックスに挿入
                str = str.Insert(i, "-");

                //カーソルの位置が最後の場合はさらに１文字移動
                if (((tb.SelectionStart - 1 == i) && (_blnDelflg == false)) ||
                     (tb.SelectionStart == tb.Text.Length))
                {
                    // The cursor moves one extra place for each hyphen inserted just before it,
                    // unless the edit was a deletion, or when it was at the end of the text. For
                    // example, typing the fifth character at the end turns "ABCDE" with the cursor
                    // at 5 into "ABCD-E" with the cursor at 6.
                    idx++;
                }
            }

            _blnDelflg = false;

            ((TextBox)sender).Text = str;
            ((TextBox)sender).SelectionStart = idx;
        }

        /// <summary>
        /// MTMW-00001-01対応
        /// テキスト入力時のキー制御を行う
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void txtInputLicense_KeyDown(object sender, KeyEventArgs e)
        {
            //スペース
            //*+-.
            //SHIFT+数値
            if (e.KeyCode == Keys.Space									||
                e.KeyCode == Keys.Multiply							||
                e.KeyCode == Keys.Add									||
                e.KeyCode == Keys.Separator							||
                e.KeyCode == Keys.Subtract							||
                e.KeyCode == Keys.Decimal								||
                e.KeyCode == Keys.Divide								||
                (e.KeyCode >= Keys.BrowserBack && e.KeyCode <= Keys.OemClear)||
                ((ModifierKeys & Keys.Shift)== Keys.Shift) && (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9))
            {
                // This blocks space, the numpad operators, the Browser-to-OemClear range (which
                // holds the punctuation keys, including the minus key) and Shift+digit. A hyphen
                // therefore never comes from the keyboard, only from TextChanged.
                // CharacterCasing.Upper uppercases letters.
                e.SuppressKeyPress = true;
            }

            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                _blnDelflg = true;
            }
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MTLKeyInputForm));
            this.pictureIcon = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtInputLicense = new System.Windows.Forms.TextBox();
            this.lblDemandInput = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureIcon
            // 
            this.pictureIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureIcon.Image")));
            this.pictureIcon.Location = new System.Drawing.Point(12, 22);
            this.pictureIcon.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new System.Drawing.Size(35, 35);
            this.pictureIcon.TabIndex = 4;
            this.pictureIcon.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(340, 110);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(117, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(217, 110);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(117, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtInputLicense
            // 
            this.txtInputLicense.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtInputLicense.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInputLicense.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtInputLicense.Location = new System.Drawing.Point(61, 74);
            this.txtInputLicense.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtInputLicense.MaxLength = 24;
            this.txtInputLicense.Name = "txtInputLicense";
            this.txtInputLicense.Size = new System.Drawing.Size(362, 22);
            this.txtInputLicense.TabIndex = 1;
            this.txtInputLicense.TextChanged += new System.EventHandler(this.txtInputLicense_TextChanged);
            this.txtInputLicense.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInputLicense_KeyDown);
            // 
            // lblDemandInput
            // 
            this.lblDemandInput.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDemandInput.Location = new System.Drawing.Point(57, 9);
            this.lblDemandInput.Name = "lblDemandInput";
            this.lblDemandInput.Size = new System.Drawing.Size(400, 61);
            this.lblDemandInput.TabIndex = 14;
            this.lblDemandInput.Text = "SCPのシリアルナンバーを入力してください。";
            this.lblDemandInput.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MTLKeyInputForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 149);
            this.Controls.Add(this.lblDemandInput);
            this.Controls.Add(this.txtInputLicense);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.pictureIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTLKeyInputForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MTLKeyInputForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
