namespace ManagerTool.ManagerToolGUI
{
    partial class MTProgressDialog
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
            this.ucDlProgress = new ManagerTool.ManagerToolGUI.UpdateService.MTDownloadProgressUC();
            this.SuspendLayout();
            // 
            // ucDlProgress
            // 
            this.ucDlProgress.BackColor = System.Drawing.SystemColors.Control;
            this.ucDlProgress.CancelButtonEnable = true;
            this.ucDlProgress.DlgMessage = null;
            this.ucDlProgress.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ucDlProgress.Location = new System.Drawing.Point(-16, 0);
            this.ucDlProgress.Name = "ucDlProgress";
            this.ucDlProgress.Size = new System.Drawing.Size(418, 104);
            this.ucDlProgress.TabIndex = 0;
            // 
            // MTProgressDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(394, 65);
            this.Controls.Add(this.ucDlProgress);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Shown += new System.EventHandler(this.MTProgressDialog_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 進捗管理Control
        /// </summary>
        private UpdateService.MTDownloadProgressUC ucDlProgress;
    }
}
