namespace ManagerTool.ManagerToolGUI
{
    partial class MTWizard4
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
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MTWizard4));
            this.lblExp1 = new System.Windows.Forms.Label();
            this.trvComponent = new System.Windows.Forms.TreeView();
            this.imgIco = new System.Windows.Forms.ImageList(this.components);
            this.cntxtNodes = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.inst = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.notinst = new System.Windows.Forms.ToolStripMenuItem();
            this.grpExp1 = new System.Windows.Forms.GroupBox();
            this.lblInp1 = new System.Windows.Forms.Label();
            this.grpExp2 = new System.Windows.Forms.GroupBox();
            this.lblExp3 = new System.Windows.Forms.Label();
            this.lblInp3 = new System.Windows.Forms.Label();
            this.lblInp2 = new System.Windows.Forms.Label();
            this.lblExp2 = new System.Windows.Forms.Label();
            this.cntxtNodes.SuspendLayout();
            this.grpExp1.SuspendLayout();
            this.grpExp2.SuspendLayout();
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
            this.lblExp1.AutoSize = true;
            this.lblExp1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExp1.Location = new System.Drawing.Point(39, 80);
            this.lblExp1.Name = "lblExp1";
            this.lblExp1.Size = new System.Drawing.Size(478, 16);
            this.lblExp1.TabIndex = 13;
            this.lblExp1.Text = "以下のDDS Player Pro の各機能をどのようにインストールするか選択してください。";
            // 
            // trvComponent
            // 
            this.trvComponent.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trvComponent.ImageIndex = 0;
            this.trvComponent.ImageList = this.imgIco;
            this.trvComponent.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.trvComponent.ItemHeight = 16;
            this.trvComponent.Location = new System.Drawing.Point(33, 101);
            this.trvComponent.Name = "trvComponent";
            this.trvComponent.SelectedImageIndex = 0;
            this.trvComponent.Size = new System.Drawing.Size(361, 220);
            this.trvComponent.TabIndex = 0;
            this.trvComponent.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvComponent_AfterSelect);
            this.trvComponent.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvComponent_NodeMouseClick);
            // 
            // imgIco
            // 
            this.imgIco.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgIco.ImageStream")));
            this.imgIco.TransparentColor = System.Drawing.Color.Transparent;
            this.imgIco.Images.SetKeyName(0, "InstallCompornent.png");
            this.imgIco.Images.SetKeyName(1, "NotInstallCompornent.png");
            // 
            // cntxtNodes
            // 
            this.cntxtNodes.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cntxtNodes.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inst,
            this.toolStripSeparator1,
            this.notinst});
            this.cntxtNodes.Name = "cntxtNodes";
            this.cntxtNodes.Size = new System.Drawing.Size(341, 54);
            // 
            // inst
            // 
            this.inst.Image = global::ManagerTool.Properties.Resources.Install;
            this.inst.Name = "inst";
            this.inst.Size = new System.Drawing.Size(340, 22);
            this.inst.Text = "This Featuire will be installed on local hard drive.";
            this.inst.Click += new System.EventHandler(this.inst_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(337, 6);
            // 
            // notinst
            // 
            this.notinst.Image = global::ManagerTool.Properties.Resources.NotInstall;
            this.notinst.Name = "notinst";
            this.notinst.Size = new System.Drawing.Size(340, 22);
            this.notinst.Text = "This feature will not be available.";
            this.notinst.Click += new System.EventHandler(this.notinst_Click);
            // 
            // grpExp1
            // 
            this.grpExp1.Controls.Add(this.lblInp1);
            this.grpExp1.Location = new System.Drawing.Point(400, 100);
            this.grpExp1.Name = "grpExp1";
            this.grpExp1.Size = new System.Drawing.Size(240, 141);
            this.grpExp1.TabIndex = 15;
            this.grpExp1.TabStop = false;
            this.grpExp1.Text = "Description";
            // 
            // lblInp1
            // 
            this.lblInp1.AutoEllipsis = true;
            this.lblInp1.Location = new System.Drawing.Point(6, 20);
            this.lblInp1.Name = "lblInp1";
            this.lblInp1.Size = new System.Drawing.Size(228, 108);
            this.lblInp1.TabIndex = 0;
            // 
            // grpExp2
            // 
            this.grpExp2.Controls.Add(this.lblExp3);
            this.grpExp2.Controls.Add(this.lblInp3);
            this.grpExp2.Controls.Add(this.lblInp2);
            this.grpExp2.Controls.Add(this.lblExp2);
            this.grpExp2.Location = new System.Drawing.Point(401, 247);
            this.grpExp2.Name = "grpExp2";
            this.grpExp2.Size = new System.Drawing.Size(240, 74);
            this.grpExp2.TabIndex = 15;
            this.grpExp2.TabStop = false;
            this.grpExp2.Text = "Size";
            // 
            // lblExp3
            // 
            this.lblExp3.Location = new System.Drawing.Point(6, 44);
            this.lblExp3.Name = "lblExp3";
            this.lblExp3.Size = new System.Drawing.Size(97, 22);
            this.lblExp3.TabIndex = 0;
            this.lblExp3.Text = "Total:";
            // 
            // lblInp3
            // 
            this.lblInp3.Location = new System.Drawing.Point(117, 44);
            this.lblInp3.Name = "lblInp3";
            this.lblInp3.Size = new System.Drawing.Size(97, 22);
            this.lblInp3.TabIndex = 0;
            this.lblInp3.Text = "MB";
            this.lblInp3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblInp2
            // 
            this.lblInp2.Location = new System.Drawing.Point(117, 23);
            this.lblInp2.Name = "lblInp2";
            this.lblInp2.Size = new System.Drawing.Size(97, 22);
            this.lblInp2.TabIndex = 0;
            this.lblInp2.Text = "MB";
            this.lblInp2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblExp2
            // 
            this.lblExp2.Location = new System.Drawing.Point(6, 23);
            this.lblExp2.Name = "lblExp2";
            this.lblExp2.Size = new System.Drawing.Size(97, 22);
            this.lblExp2.TabIndex = 0;
            this.lblExp2.Text = "Selected Feature:";
            // 
            // MTWizard4
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(660, 382);
            this.Controls.Add(this.grpExp2);
            this.Controls.Add(this.grpExp1);
            this.Controls.Add(this.trvComponent);
            this.Controls.Add(this.lblExp1);
            this.Name = "MTWizard4";
            this.Controls.SetChildIndex(this.lblExp1, 0);
            this.Controls.SetChildIndex(this.trvComponent, 0);
            this.Controls.SetChildIndex(this.grpExp1, 0);
            this.Controls.SetChildIndex(this.grpExp2, 0);
            this.cntxtNodes.ResumeLayout(false);
            this.grpExp1.ResumeLayout(false);
            this.grpExp2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblExp1;
        private System.Windows.Forms.TreeView trvComponent;
        private System.Windows.Forms.GroupBox grpExp1;
        private System.Windows.Forms.GroupBox grpExp2;
        private System.Windows.Forms.Label lblInp1;
        private System.Windows.Forms.Label lblExp3;
        private System.Windows.Forms.Label lblExp2;
        private System.Windows.Forms.ImageList imgIco;
        private System.Windows.Forms.Label lblInp3;
        private System.Windows.Forms.Label lblInp2;
        private System.Windows.Forms.ContextMenuStrip cntxtNodes;
        private System.Windows.Forms.ToolStripMenuItem inst;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem notinst;
    }
}
