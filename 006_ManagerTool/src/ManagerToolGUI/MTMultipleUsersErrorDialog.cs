using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// Shows user-name and error-detail pairs. Set the strXxx properties before InitDisplayData,
    /// which copies them into the caption, label, button, columns and menu.
    /// </summary>
    public class MTMultipleUsersErrorDialog : Form
    {
        private const int cFILE_NAME_WIDTH = 120;
        private const int cRIGHT_MERGIN = 21;

        private bool needRefresh;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView itemListView;
        private string _strTitle = "";                                   // タイトル
        private string _strLabel = "";                                   // ラベル文字列
        private string _strOk = "";                                       // OKボタン文字列
        private string _strUserName = "";                               // ユーザ名カラム文字列
        private string _strDetail = "";                                   // エラー列カラム文字列
        private string _strCopy = "";                                   // コピーメニュー文字列

        public MTMultipleUsersErrorDialog()
        {
            InitializeComponent();

            needRefresh = false;
            // Keeps the dialog above other windows.
            this.TopMost = true;
        }

        public bool NeedRefresh
        {
            get { return needRefresh; }
        }

        public string strTitle
        {
            set { _strTitle = value; }
        }

        public string strLabel
        {
            set { _strLabel = value; }
        }

        public string strOk
        {
            set { _strOk = value; }
        }

        public string strUserName
        {
            set { _strUserName = value; }
        }

        public string strDetail
        {
            set { _strDetail = value; }
        }

        public string strCopy
        {
            set { _strCopy = value; }
        }

        /// <summary>
        /// 初期表示データの設定
        /// </summary>
        /// <param name="errorList">エラー一覧</param>
        public void InitDisplayData(List<KeyValuePair<string, string>> errorList)
        {
            // 表示文字列を設定
            this.Text = _strTitle;
            label1.Text = _strLabel;
            OKButton.Text = _strOk;

            // Call InitDisplayData only once, because each call adds two more columns and replaces
            // the context menu. With the designer width of 612 and the 120-wide first column, the
            // detail column is 612 - 120 - 21 = 471.
            itemListView.Columns.Add(_strUserName, cFILE_NAME_WIDTH);
            itemListView.Columns.Add(_strDetail, itemListView.Width - itemListView.Columns[0].Width - cRIGHT_MERGIN);

            ContextMenuStrip contextMenu = new ContextMenuStrip();
            ToolStripMenuItem menuText = new ToolStripMenuItem(_strCopy);
            contextMenu.Items.AddRange(new ToolStripMenuItem[] { menuText });
            menuText.Click += new EventHandler(menuCopy_Click);
            contextMenu.ShowImageMargin = false;		// 画像の表示はチェックを外す
            itemListView.ContextMenuStrip = contextMenu;

            // A null list still leaves the columns and the copy menu in place, with an empty list.
            if (errorList == null)
            {
                return;
            }

            // ListViewにデータ設定
            foreach (var item in errorList)
            {
                itemListView.Items.Add(item.Key);
                // The detail goes into the second column of the row just added. CopySelectedItems
                // reads it back as SubItems[1].
                itemListView.Items[itemListView.Items.Count - 1].SubItems.Add(item.Value);
            }
        }

        /// <summary>
        /// 選択中の項目をコピーする
        /// </summary>
        private void CopySelectedItems()
        {
            try
            {
                // Builds one line per selected row as name, tab, detail, with CRLF between rows
                // and none after the last. For example, two rows give
                // "user1\terr1\r\nuser2\terr2".
                string buf = string.Empty;							             // 取得文字列
                int srcount = itemListView.SelectedItems.Count;                // 選択中の項目数
                if (srcount > 0)
                {
                    for (int i = 0; i < srcount; i++)
                    {
                        ListViewItem item = itemListView.SelectedItems[i];
                        buf = buf + item.Text + "\t" + item.SubItems[1].Text;
                        // 改行挿入
                        if (i < srcount - 1)
                        {
                            buf += "\r\n";			// 改行コード
                        }
                    }
                }

                // クリップボードへの文字列書き込み
                Clipboard.SetDataObject(buf);					// クリップボードに文字列データを格納
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Form上のキー入力を処理
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escapeキーが押されたらダイアログを閉じる(フォーカス位置に関わらず)
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// コピーメニュークリック時のイベント
        /// </summary>
        private void menuCopy_Click(object sender, EventArgs e)
        {
            CopySelectedItems();
        }

        /// <summary>
        /// 選択中の項目をコピー
        /// </summary>
        private void itemListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The modifier test masks with Control, so Ctrl+Shift+C and Ctrl+Shift+A are handled
            // the same way.
            if(((e.Modifiers & Keys.Control) == Keys.Control) && (e.KeyCode == Keys.C))
            {
                CopySelectedItems();
            }
            else if(((e.Modifiers & Keys.Control) == Keys.Control) && (e.KeyCode == Keys.A))
            {
                // Selecting every row relies on MultiSelect, which the designer leaves at the
                // ListView default of true.
                for(int i=0; i<itemListView.Items.Count; i++)
                {
                    itemListView.Items[i].Selected = true;
                }
            }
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

        private void InitializeComponent()
        {
            this.OKButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.itemListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(549, 176);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 2;
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 15);
            this.label1.TabIndex = 0;
            // 
            // itemListView
            // 
            this.itemListView.FullRowSelect = true;
            this.itemListView.GridLines = true;
            this.itemListView.Location = new System.Drawing.Point(12, 43);
            this.itemListView.Name = "itemListView";
            this.itemListView.Size = new System.Drawing.Size(612, 127);
            this.itemListView.TabIndex = 1;
            this.itemListView.UseCompatibleStateImageBehavior = false;
            this.itemListView.View = System.Windows.Forms.View.Details;
            this.itemListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.itemListView_KeyDown);
            // 
            // MTMultipleUsersErrorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 211);
            this.Controls.Add(this.itemListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OKButton);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MTMultipleUsersErrorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
