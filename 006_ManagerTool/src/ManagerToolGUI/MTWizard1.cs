/*
 * Runs the first step of the MST-file wizard, where the user picks between making a new MST file
 * and editing an existing one. Initialize must be called first to set the language and localized
 * texts. On Next, the choice is checked, stored in FrmData, and passed to _dgtfrmDispSetting when
 * it has changed since the last Next. Then _dgtbtnNextForm is told which way to go.
 * intSelectChange and strMstFilePath remember the last choice that was applied, so repeated Next
 * presses only reload when something changed.
 */
using System;
using System.Windows.Forms;
using System.IO;
using ManagerTool.Common;
using ManagerTool.Common.Wrap;
using System.IO.Pipes;

namespace ManagerTool.ManagerToolGUI
{
    public partial class MTWizard1 : MTWizardBaseForm
    {
        #region 定数

        /// <summary>
        /// FrmData key for the bool "new file" choice; shared with whatever reads FrmData later.
        /// </summary>
        private const string cWIZARD1A = "WIZARD1A";
        /// <summary>
        /// FrmData key for the MST path text.
        /// </summary>
        private const string cWIZARD1B = "WIZARD1B";

        //コントロール位置調整用定数
        private const int CONTROL_MOVE_TO_LEFT = 15;

        #endregion

        #region メンバー変数

        /// <summary>
        /// Last applied rdoNew state as 0 or 1; starts at -1 so it matches neither, forcing the
        /// first Next to call _dgtfrmDispSetting.
        /// </summary>
        private int intSelectChange = -1;
        private string strMstFilePath = "";

        #endregion
        
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MTWizard1()
        {
            InitializeComponent();
        }

        #endregion

        #region パブリック関数

        //--------------------------------------------------
        //  言語設定
        //--------------------------------------------------
        public void Initialize(string strLang)
        {
            // Language must be set before initText and the Gloss lookups so they use the chosen
            // language.
            Language = strLang;
            initText();

            SetTopName(Gloss.GetDataString(1264));
            lblExp1.Text = Gloss.GetDataString(1265);
            rdoNew.Text = Gloss.GetDataString(1266);
            rdoEdit.Text = Gloss.GetDataString(1267);
            lblExp2.Text = Gloss.GetDataString(1268);
            btnBrow.Text = Gloss.GetDataString(1269);

            //R6の場合はコントロールのサイズを縮小する
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                // The shifts are relative to the current layout, e.g. lblExp1.Left goes from 44 to
                // 29, so each call of Initialize under R6 moves the controls again.
                this.pnlTop.Height -= 20;
                this.pnlUnder.Height -= 8;
                this.btnCan.Top -= 4;
                this.btnNex.Top -= 4;
                this.btnBak.Top -= 4;
                this.lblExp1.Left -= CONTROL_MOVE_TO_LEFT;
                this.rdoNew.Left -= CONTROL_MOVE_TO_LEFT;
                this.rdoEdit.Left -= CONTROL_MOVE_TO_LEFT;
                this.lblExp2.Left -= CONTROL_MOVE_TO_LEFT;
                this.txtPath.Left -= CONTROL_MOVE_TO_LEFT;
                this.btnBrow.Left -= CONTROL_MOVE_TO_LEFT;
            }
        }
        #endregion

        #region プライベート関数

        //--------------------------------------------------
        //  入力データチェック
        //--------------------------------------------------
        private bool chkInputdata()
        {
            // Only edit mode is validated; with rdoNew checked the method always returns true.
            if (rdoEdit.Checked)
            {
                if (txtPath.Text == "")
                {
                    MessageBox.Show(Gloss.GetDataString(1320), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                else
                {
                    // Compares the last three characters case-insensitively, so "setup.mst" passes
                    // as "MST".
                    if (txtPath.Text.Substring(txtPath.Text.Length - 3, 3).ToUpper() != "MST")
                    {
                        MessageBox.Show(Gloss.GetDataString(1321), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    if (!File.Exists(txtPath.Text))
                    {
                        MessageBox.Show(Gloss.GetDataString(1322), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }
            }

            return true;
        }

        //--------------------------------------------------
        //  データ保存
        //--------------------------------------------------
        private void SaveDispData()
        {
            string strKey;

            // Each key is overwritten if present or added if not, so repeated Next presses keep
            // one entry per key.
            strKey = cWIZARD1A;
            if (FrmData.ContainsKey(strKey))
            {
                FrmData[strKey] = rdoNew.Checked;
            }
            else
            {
                FrmData.Add(strKey, rdoNew.Checked);
            }
            strKey = cWIZARD1B;
            if (FrmData.ContainsKey(strKey))
            {
                FrmData[strKey] = this.txtPath.Text;
            }
            else
            {
                FrmData.Add(strKey, this.txtPath.Text);
            }
        }

        //--------------------------------------------------
        //  リロード処理用の画面データの取得
        //--------------------------------------------------
        private bool WizardReadDispdata()
        {
            //DSSインストール方式が変更されたか、MSTファイル名が変更された場合は、画面の再読み込み要求を送信する
            if ((Convert.ToInt32(rdoNew.Checked) == intSelectChange) == false)
            {
                //既存のMSTファイルを読み込む
                if (rdoEdit.Checked == true)
                {
                    // 1 asks for the existing MST file to be loaded; a false result stops the
                    // wizard here without updating the remembered state.
                    if (_dgtfrmDispSetting(1) == false)
                    {
                        return false;
                    }
                }
                else
                {
                    // The new-file case passes 0 and its result is not checked, so only the edit
                    // case can block moving on.
                    _dgtfrmDispSetting(0);
                }
            }
            else if (rdoEdit.Checked == true && strMstFilePath != txtPath.Text)
            {
                if (_dgtfrmDispSetting(1) == false)
                {
                    return false;
                }
            }

            // Recorded only after success, so a failed load is retried on the next Next.
            intSelectChange = Convert.ToInt32(rdoNew.Checked);
            strMstFilePath = txtPath.Text;

            return true;
        }

        #endregion

        #region イベント関数
        private void rdoEdit_CheckedChanged(object sender, EventArgs e)
        {
            // Path and Browse are usable only in edit mode; txtPath is read-only, so its text
            // comes from the Browse dialog.
            if (rdoEdit.Checked)
            {
                btnBrow.Enabled = true;
                txtPath.Enabled = true;
            }
            else
            {
                btnBrow.Enabled = false;
                txtPath.Enabled = false;
            }
        }

        private void btnCan_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Gloss.GetDataString(1323), Gloss.GetDataString(1254),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            // 0 tells the handler the wizard was cancelled.
            if (_dgtbtnNextForm != null)
                _dgtbtnNextForm(Location, 0);
            this.Hide();
        }

        /// <summary>
        /// Also handles btnBak, which the designer wires to this method. When _dgtbtnNextForm is
        /// null, the click does nothing.
        /// </summary>
        private void btnNex_Click(object sender, System.EventArgs e)
        {
            int intNextCtrl;

            //--------------------------------------------------
            //  入力データチェック
            //--------------------------------------------------
            if (_dgtbtnNextForm != null)
            {
                this.Enabled = false;   // スレッド内部でアプリケーションキューの処理をする。
                        			    // TabControl使用アプリケーションでは次の画面コントロールを
                        			    // フォーカスできないため、子画面が閉じる前に親画面(Mainフォーム)を選択不能にする。
                if (((Button)sender).Name == btnNex.Name)
                {
                    intNextCtrl = 1;
                    // Validation, saving and reloading run only for Next; Back skips them and
                    // passes -1.
                    if (chkInputdata())
                    {
                        this.SaveDispData();
                        if (!WizardReadDispdata())
                        {
                            MessageBox.Show(Gloss.GetDataString(1343), Gloss.GetDataString(1254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            this.Enabled = true;
                            // Each failure path re-enables the form before returning, or the
                            // window would stay disabled.
                            this.btnBrow.Focus();
                            return;
                        }

                    }
                    else
                    {
                        this.Enabled = true;
                        this.btnBrow.Focus();
                        return;
                    }
                }
                else
                {
                    intNextCtrl = -1;
                }

                if (this._dgtbtnNextForm != null)
                {
                    this._dgtbtnNextForm(Location, intNextCtrl);
                }
                // Processes pending messages raised by the handler before the form is re-enabled
                // and hidden.
                Application.DoEvents();

                this.Enabled = true;  //親画面(Mainフォーム)選択可
                this.Hide();
            }
        }

        private void btnBrow_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog cDialog = new OpenFileDialog();
            cDialog.Title = Gloss.GetDataString(1271);

            //入力欄にパスがなくGetDataFileが設定されていればInitialDirectoryに設定
            if (this.txtPath.Text == "" && this._dgtGetFilePath != null)
            {
                cDialog.InitialDirectory = this._dgtGetFilePath();
            }
            cDialog.Filter = Gloss.GetDataString(1270);

            if (cDialog.ShowDialog() == DialogResult.OK)
            {
                // A cancelled dialog leaves the previous path unchanged.
                this.txtPath.Text = cDialog.FileName;
            }
            cDialog.Dispose();
        }

        #endregion
    }
}
