namespace ManagerTool.ManagerToolGUI
{
    partial class MTWizard1
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblExp1 = new System.Windows.Forms.Label();
            this.rdoNew = new System.Windows.Forms.RadioButton();
            this.rdoEdit = new System.Windows.Forms.RadioButton();
            this.lblExp2 = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.btnBrow = new System.Windows.Forms.Button();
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
            // lblExp1
            // 
            this.lblExp1.AutoEllipsis = true;
            this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp1.Location = new System.Drawing.Point(44, 87);
            this.lblExp1.Name = "lblExp1";
            this.lblExp1.Size = new System.Drawing.Size(597, 39);
            this.lblExp1.TabIndex = 5;
            this.lblExp1.Text = "既存のMSTファイルを開いて以前の設定を変更するか、新しいMSTファイルを作成するか選択して" +
                "ください。";
            // 
            // rdoNew
            // 
            this.rdoNew.AutoSize = true;
            this.rdoNew.Checked = true;
            this.rdoNew.Location = new System.Drawing.Point(46, 124);
            this.rdoNew.Name = "rdoNew";
            this.rdoNew.Size = new System.Drawing.Size(166, 19);
            this.rdoNew.TabIndex = 0;
            this.rdoNew.TabStop = true;
            this.rdoNew.Text = "新しいMSTファイルを作成する";
            this.rdoNew.UseVisualStyleBackColor = true;
            // 
            // rdoEdit
            // 
            this.rdoEdit.AutoSize = true;
            this.rdoEdit.Location = new System.Drawing.Point(46, 146);
            this.rdoEdit.Name = "rdoEdit";
            this.rdoEdit.Size = new System.Drawing.Size(169, 19);
            this.rdoEdit.TabIndex = 1;
            this.rdoEdit.Text = "既存のMSTファイルを変更する";
            this.rdoEdit.UseVisualStyleBackColor = true;
            this.rdoEdit.CheckedChanged += new System.EventHandler(this.rdoEdit_CheckedChanged);
            // 
            // lblExp2
            // 
            this.lblExp2.AutoSize = true;
            this.lblExp2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp2.Location = new System.Drawing.Point(59, 169);
            this.lblExp2.Name = "lblExp2";
            this.lblExp2.Size = new System.Drawing.Size(162, 16);
            this.lblExp2.TabIndex = 5;
            this.lblExp2.Text = "MSTファイルの名前と場所:";
            // 
            // txtPath
            // 
            this.txtPath.BackColor = System.Drawing.SystemColors.Control;
            this.txtPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPath.Enabled = false;
            this.txtPath.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPath.Location = new System.Drawing.Point(59, 188);
            this.txtPath.Name = "txtPath";
            this.txtPath.ReadOnly = true;
            this.txtPath.Size = new System.Drawing.Size(490, 21);
            this.txtPath.TabIndex = 5;
            // 
            // btnBrow
            // 
            this.btnBrow.Enabled = false;
            this.btnBrow.Location = new System.Drawing.Point(555, 183);
            this.btnBrow.Name = "btnBrow";
            this.btnBrow.Size = new System.Drawing.Size(100, 30);
            this.btnBrow.TabIndex = 2;
            this.btnBrow.Text = "Browse...";
            this.btnBrow.UseVisualStyleBackColor = true;
            this.btnBrow.Click += new System.EventHandler(this.btnBrow_Click);
            // 
            // MTWizard1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 382);
            this.Controls.Add(this.btnBrow);
            this.Controls.Add(this.rdoEdit);
            this.Controls.Add(this.rdoNew);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.lblExp2);
            this.Controls.Add(this.lblExp1);
            this.Name = "MTWizard1";
            this.Controls.SetChildIndex(this.lblExp1, 0);
            this.Controls.SetChildIndex(this.lblExp2, 0);
            this.Controls.SetChildIndex(this.txtPath, 0);
            this.Controls.SetChildIndex(this.rdoNew, 0);
            this.Controls.SetChildIndex(this.rdoEdit, 0);
            this.Controls.SetChildIndex(this.btnBrow, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblExp1;
        private System.Windows.Forms.RadioButton rdoNew;
        private System.Windows.Forms.RadioButton rdoEdit;
        private System.Windows.Forms.Label lblExp2;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Button btnBrow;
    }
}
