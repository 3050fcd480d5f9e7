using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ManagerTool.Common.Wrap;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// Wizard step that collects where the MST file is saved. The chosen path is read back through
    /// MstFilePath.
    /// </summary>
    public class MTWizard2 : ManagerTool.ManagerToolGUI.MTWizardBaseForm
    {
        // 定数定義
        private const string cWIZARD1A = "WIZARD1A";
        private const string cWIZARD1B = "WIZARD1B";
        private const string cWIZARD2A = "WIZARD2A";
        private const int CONTROL_MOVE_TO_LEFT = 20;


        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnBrow;
        private System.Windows.Forms.Label lblExp1;
        private System.Windows.Forms.Label lblExp2;
        private System.Windows.Forms.TextBox txtPath;

        /// <summary>
        /// The text box is read-only, so this value comes only from Load, DispDataSet or the Browse
        /// dialog.
        /// </summary>
        public string MstFilePath
        {
            get { return this.txtPath.Text; }
        }


        public MTWizard2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call once per instance. The R6 branch subtracts from the current positions, so each
        /// further call would move the controls again.
        /// </summary>
        public void Initialize(string strLang)
        {
            this.Language = strLang;
            this.initText();
            this.SetTopName(Gloss.GetDataString(1272));
            this.btnBrow.Text = Gloss.GetDataString(1275);
            this.lblExp1.Text = Gloss.GetDataString(1273);
            this.lblExp2.Text = Gloss.GetDataString(1274);

            // R6の場合はレイアウトを調整
            if (clsRepository.emRepositoryVer == RepositoryVer.VER_R6)
            {
                // With CONTROL_MOVE_TO_LEFT = 20, the top panel loses 20, the bottom panel loses
                // 8, the three buttons rise by 4 and the content controls shift 20 to the left.
                pnlTop.Height -= CONTROL_MOVE_TO_LEFT;
                pnlUnder.Height -= (CONTROL_MOVE_TO_LEFT - 12);
                btnCan.Top -= (CONTROL_MOVE_TO_LEFT - 16);
                btnNex.Top -= (CONTROL_MOVE_TO_LEFT - 16);
                btnBak.Top -= (CONTROL_MOVE_TO_LEFT - 16);

                btnBrow.Left -= CONTROL_MOVE_TO_LEFT;
                lblExp1.Left -= CONTROL_MOVE_TO_LEFT;
                lblExp2.Left -= CONTROL_MOVE_TO_LEFT;
                txtPath.Left -= CONTROL_MOVE_TO_LEFT;
            }
        }


        /// <summary>
        /// Always replaces the shown path with the default. Load, by contrast, fills it only when
        /// the box is empty.
        /// </summary>
        public void DispDataSet()
        {
            this.txtPath.Text = this.GetMsiMstPath();
        }


        private bool chkInputdata()
        {
            if (this.txtPath.Text == "")
            {
                MessageBox.Show(
                    Gloss.GetDataString(1320),
                    Gloss.GetDataString(1254),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );
                return false;
            }

            // Only the last three characters are compared, ignoring case, so for example
            // "C:\work\out.Mst" passes.
            if (this.txtPath.Text.Substring((this.txtPath.Text.Length - 3), 3).ToUpper() != "MST")
            {
                MessageBox.Show(
                    Gloss.GetDataString(1321),
                    Gloss.GetDataString(1254),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );
                return false;
            }

            // The browse dialog has OverwritePrompt off, so this Yes/No is the only confirmation
            // before an existing file is overwritten. No keeps the user on this step.
            if (File.Exists(this.txtPath.Text))
            {
                if (MessageBox.Show(
                        Gloss.GetDataString(1324),
                        Gloss.GetDataString(1254),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question
                    ) == DialogResult.Yes)
                {
                    return true;
                }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Choosing No leaves the step open. Yes reports 0 to the wizard and hides the form.
        /// </summary>
        private void btnCan_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(
                    Gloss.GetDataString(1323),
                    Gloss.GetDataString(1254),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                ) == DialogResult.No)
                return;

            if (this._dgtbtnNextForm != null)
            {
                this._dgtbtnNextForm(this.Location, 0);
            }
            this.Hide();
        }

        /// <summary>
        /// Handles both Next and Back, since btnBak is wired here too, and the sender's name tells
        /// them apart. Only Next validates and reports 1. Back reports -1 without checks. With no
        /// _dgtbtnNextForm set, neither button does anything.
        /// </summary>
        private void btnNex_Click(object sender, EventArgs e)
        {
            if (this._dgtbtnNextForm != null)
            {
                if (((Button)sender).Name == this.btnNex.Name)
                {
                    if (this.chkInputdata())
                    {
                        this._dgtbtnNextForm(this.Location, 1);
                    }
                    else
                    {
                        // Focus goes to Browse because the path box is read-only.
                        this.btnBrow.Focus();
                        return;
                    }
                }
                else
                {
                    this._dgtbtnNextForm(this.Location, -1);
                }
                this.Hide();
            }
        }

        private void MTWizard2_Load(object sender, EventArgs e)
        {
            if (this.txtPath.Text == "")
            {
                this.txtPath.Text = this.GetMsiMstPath();
            }
        }


        /// <summary>
        /// When FrmData[WIZARD1A] is true, the path comes from the _dgtGetFilePath delegate, and
        /// stays empty if no delegate is set. Otherwise it is the value stored under WIZARD1B.
        /// </summary>
        private string GetMsiMstPath()
        {
            string strMstPath = "";
            if (Convert.ToBoolean(this.FrmData[cWIZARD1A]))
            {
                if (this._dgtGetFilePath != null)
                {
                    strMstPath = this._dgtGetFilePath();
                }
            }
            else
            {
                strMstPath = Convert.ToString(this.FrmData[cWIZARD1B]);
            }
            return strMstPath;
        }

        private void btnBrow_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.OverwritePrompt = false;					// 既存のファイルを指定したときに確認するか
            saveFileDialog1.Title = Gloss.GetDataString(1330);	// タイトル

            // The dialog opens in the folder of the current path, e.g. "C:\work\a.mst" gives
            // "C:\work".
            if (txtPath.Text != "")
            {
                int index = txtPath.Text.LastIndexOf(Convert.ToChar("\\"));
                saveFileDialog1.InitialDirectory = txtPath.Text.Remove(index);
            }
            saveFileDialog1.Filter = Gloss.GetDataString(1276);

            // The file name is pre-filled from the last path segment, e.g. "a.mst".
            string[] tmp = txtPath.Text.Split(Convert.ToChar("\\"));
            saveFileDialog1.FileName = tmp[tmp.Length - 1];

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.txtPath.Text = saveFileDialog1.FileName;
            }
            saveFileDialog1.Dispose();
        }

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

        #region Form Designer
        private void InitializeComponent()
        {
            this.btnBrow = new System.Windows.Forms.Button();
            this.lblExp1 = new System.Windows.Forms.Label();
            this.lblExp2 = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnCan
            // 
            this.btnCan.Click += new System.EventHandler(this.btnCan_Click);
            // 
            // btnNex
            // 
            this.btnNex.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // btnBak
            // 
            this.btnBak.Click += new System.EventHandler(this.btnNex_Click);
            // 
            // btnBrow
            // 
            this.btnBrow.Location = new System.Drawing.Point(555, 158);
            this.btnBrow.Name = "btnBrow";
            this.btnBrow.Size = new System.Drawing.Size(100, 30);
            this.btnBrow.TabIndex = 0;
            this.btnBrow.Text = "Browse...";
            this.btnBrow.UseVisualStyleBackColor = true;
            this.btnBrow.Click += new System.EventHandler(this.btnBrow_Click);
            // 
            // lblExp1
            // 
            this.lblExp1.AutoEllipsis = true;
            this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp1.Location = new System.Drawing.Point(56, 89);
            this.lblExp1.Name = "lblExp1";
            this.lblExp1.Size = new System.Drawing.Size(585, 54);
            this.lblExp1.TabIndex = 11;
            this.lblExp1.Text = "保存するMSTファイルの名前と場所を指定してください。既存のMSTファイルと同じ名前と場所を指定した場合は、\r\n既存のMSTファイルに上書き保存します。";
            // 
            // lblExp2
            // 
            this.lblExp2.AutoSize = true;
            this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp2.Location = new System.Drawing.Point(56, 147);
            this.lblExp2.Name = "lblExp2";
            this.lblExp2.Size = new System.Drawing.Size(162, 16);
            this.lblExp2.TabIndex = 12;
            this.lblExp2.Text = "MSTファイルの名前と場所:";
            // 
            // txtPath
            // 
            this.txtPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPath.Location = new System.Drawing.Point(59, 163);
            this.txtPath.Name = "txtPath";
            this.txtPath.ReadOnly = true;
            this.txtPath.Size = new System.Drawing.Size(490, 21);
            this.txtPath.TabIndex = 97;
            // 
            // MTWizard2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 382);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.lblExp2);
            this.Controls.Add(this.lblExp1);
            this.Controls.Add(this.btnBrow);
            this.Name = "MTWizard2";
            this.Load += new System.EventHandler(this.MTWizard2_Load);
            this.Controls.SetChildIndex(this.btnBrow, 0);
            this.Controls.SetChildIndex(this.lblExp1, 0);
            this.Controls.SetChildIndex(this.lblExp2, 0);
            this.Controls.SetChildIndex(this.txtPath, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #endregion
    }
}
