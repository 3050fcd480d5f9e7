/*
 * Shows a borderless, topmost window with the product name and version while the program starts,
 * and keeps it in a single static field. ShowSplash closes any earlier splash, then creates, shows
 * and paints a new one. CloseSplash clears the field first and then closes and disposes the
 * window, so Form returns null from that point on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// 起動中に表示するスプラッシュウィンドウ（製品名とバージョン）
    /// </summary>
    /// <remarks>表示中は Form がそのウィンドウを返し、メッセージボックスの親になる。</remarks>
    public class MTSplashForm : Form
    {
        /// <summary>
        /// Holds at most one splash at a time: ShowSplash replaces it and CloseSplash sets it back
        /// to null.
        /// </summary>
        private static MTSplashForm _frmSplash;

        /// <summary>表示中のスプラッシュ（無ければnull）</summary>
        public static MTSplashForm Form
        {
            get { return _frmSplash; }
        }

        /// <summary>
        /// スプラッシュを表示する（起動処理はメッセージを処理しないので、ここで描画まで済ませる）
        /// </summary>
        public static MTSplashForm ShowSplash()
        {
            CloseSplash();
            _frmSplash = new MTSplashForm();
            _frmSplash.Show();
            Application.DoEvents();
            return _frmSplash;
        }

        /// <summary>
        /// スプラッシュを閉じる
        /// </summary>
        public static void CloseSplash()
        {
            MTSplashForm frm = _frmSplash;
            // The field is cleared before Close, so Form never returns a window that is being
            // closed. Calling this twice, or before any ShowSplash, does nothing.
            _frmSplash = null;
            if (frm != null && !frm.IsDisposed)
            {
                frm.Close();
                frm.Dispose();
            }
        }

        /// <summary>
        /// Private, so a splash can only be created through ShowSplash, which keeps the static
        /// field up to date. Two labels are placed in a 400x140 client area centred on the screen.
        /// </summary>
        private MTSplashForm()
        {
            Label lblName = new Label();
            Label lblVersion = new Label();
            lblName.Text = Application.ProductName;
            lblName.Font = new Font("Arial", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblName.Location = new Point(20, 40);
            lblName.Size = new Size(360, 30);
            lblVersion.Text = "Version " + Application.ProductVersion;
            lblVersion.Location = new Point(20, 80);
            lblVersion.Size = new Size(360, 20);
            Controls.Add(lblName);
            Controls.Add(lblVersion);
            BackColor = Color.White;
            ClientSize = new Size(400, 140);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Name = "MTSplashForm";
        }
    }
}
