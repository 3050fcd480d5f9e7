using System;
using System.Windows.Forms;
using ManagerTool.Configuration;
using System.IO;
using System.Threading;

namespace ManagerTool.ManagerToolGUI
{
	/// <summary>
	/// プログレスバーを表示するフォーム
	/// </summary>
	public partial class MTProgressDialog : Form
	{
		/// <summary>
		/// プログレスバー表示時にバックグラウンドで実装される処理のデリゲータイプ
		/// </summary>
		public delegate void DelegateAction();

		/// <summary>
		/// プログレスバーの隣のラベルに表示するメッセージのフォーマット文字列
		/// </summary>
		public String strMessageFormat { get; set; }

		private string _strMessageFormat = String.Empty;

		/// <summary>
		/// プログレスインスタンス
		/// </summary>
		private ProgressBar _prgProgress;

		/// <summary>
		/// バックグランドで実装する処理のスレッド
		/// </summary>
		private System.Threading.Thread _objBackGroundThread;

		/// <summary>
		/// バックグラウンドで実装する処理のデリゲータ
		/// </summary>
		private DelegateAction _dlgBackGroundAction;

		/// <summary>
		/// バックグラウンド処理で発生したエラー格納場所
		/// </summary>
		private System.Exception _clsThrowException;

		/// <summary>
		/// バックグラウンド処理から発生したエラーのイベント
		/// </summary>
		private event System.IO.ErrorEventHandler BackProcThrowError;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MTProgressDialog()
		{
			InitializeComponent();
			// The designer enables the cancel button; it is turned off because this dialog only
			// closes when the action ends.
			ucDlProgress.CancelButtonEnable = false;

			_prgProgress = ucDlProgress.Progress;

			// バックグラウンドで実装した処理からのエラー発生を捕捉するイベントの登録
			BackProcThrowError += new ErrorEventHandler(MTProgressDialog_BackProcThrowError);
		}
		/// <summary>
		/// バックグラウンド処理をスレッドで開始する
		/// </summary>
		private void DoAction()
		{
			// バックグラウンド処理で実行する処理が未設定
			if (_dlgBackGroundAction == null)
			{
				throw new InvalidOperationException("Delegate Property Not Set");
			}

			// バックグランド処理をスレッドで実行
			System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(this.doBackGroundAction);
			_objBackGroundThread = new System.Threading.Thread(threadStart);
			_objBackGroundThread.Name = "ManagerToolGUIMTProgressDialog - doBackGroundAction";	// スレッド名指定
			_objBackGroundThread.Start();
		}

		/// <summary>
		/// フォームを閉じる
		/// </summary>
		private void closeThis()
		{
			MethodInvoker action = delegate { Close(); };
			if (this.InvokeRequired)
			{
				this.Invoke(action);						// Form以外の方（スレッド）から実行された場合の処理
			}
			else
			{
				action();								// 通常処理
			}
		}

		#region === プロパティ ===
		/// <summary>
		/// バックグラウンド処理を実行しているスレッド
		/// </summary>
		public System.Threading.Thread BackGroundThread
		{
			get
			{
				return _objBackGroundThread;
			}

			set
			{
				_objBackGroundThread = value;
			}
		}

		/// <summary>
		/// プログレスバーの最大値
		/// </summary>
		public int MaxValue
		{
			get
			{
				return _prgProgress.Maximum;
			}
			set
			{
				MethodInvoker action = delegate { _prgProgress.Maximum = value; };
				if (this.InvokeRequired)
				{
					this.Invoke(action);						// Form以外の方（スレッド）から実行された場合の処理
				}
				else
				{
					action();								// 通常処理
				}
			}
		}
		/// <summary>
		/// プログレスバーの現在値
		/// </summary>
		public int NowValue
		{
			get
			{
				return _prgProgress.Value;
			}
			set
			{
				// ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum,
				// so set MaxValue before NowValue.
				MethodInvoker action = delegate { _prgProgress.Value = value; };
				if (this.InvokeRequired)
				{
					this.Invoke(action);						// Form以外の方（スレッド）から実行された場合の処理
				}
				else
				{
					action();								// 通常処理
				}
			}
		}
		/// <summary>
		/// 画面タイトル
		/// </summary>
		public string TitleText
		{
			get
			{
				return Text;
			}

			set
			{
				Text = value;
			}
		}
		/// <summary>
		/// プログレスバー表示時に実行されるデリゲート処理
		/// </summary>
		public DelegateAction BackGroundAction
		{
			set
			{
				_dlgBackGroundAction = value;
			}
		}
		/// <summary>
		/// ダイアログに表示するメッセージ
		/// </summary>
		public string DlgMessage
		{
			get
			{
				return ucDlProgress.DlgMessage;
			}
			set
			{
				ucDlProgress.DlgMessage = value;
			}
		}
		/// <summary>
		/// バックグラウンド処理から発生したエラー
		/// </summary>
		public System.Exception BGThrowException
		{
			get
			{
				return _clsThrowException;
			}
		}
		#endregion

		#region === オーバーライド ===
		/// <summary>
		/// コントロールボタンの表示非表示設定
		/// </summary>
		/// <returns>CreateParams</returns>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// 0x200 is the Win32 CS_NOCLOSE class style, which disables the close button and
				// system-menu Close so the user cannot dismiss the dialog while the action runs.
				cp.ClassStyle |= 0x200;
				return cp;
			}
		}
		#endregion

		#region === イベント ===
		private void MTProgressDialog_Shown(object sender, EventArgs e)
		{
			// The action starts in Shown rather than the constructor or Load because the window
			// handle must exist before the worker thread marshals calls through Invoke.
			DoAction();
		}
		
		/// <summary>
		/// バックグラウンドで実装した処理の実行
		/// </summary>
		private void doBackGroundAction()
		{
			try
			{
				// バックグラウンド処理の実行
				_dlgBackGroundAction();

				// プログレスバーの最大値を再設定する
				this.MaxValue = this.MaxValue;

				// Assigning DialogResult on a modal form ends ShowDialog; Yes means the action
				// returned without throwing.
				this.Invoke((MethodInvoker)delegate { this.DialogResult = DialogResult.Yes; });
			}
			catch (Exception ex)
			{
				// The exception is logged and handed to the caller here instead of propagating,
				// since an unhandled exception on a worker thread ends the whole process.
				MTConfiguration.outErrorLog(ex);
				// バックグラウンドで実装した処理からのエラー発生を捕捉するイベントの起動
				if (BackProcThrowError != null)
				{
					BackProcThrowError(this, new ErrorEventArgs(ex));
				}
			}
		}

		/// <summary>
		/// バックグラウンドで実装した処理からのエラー発生を捕捉するイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MTProgressDialog_BackProcThrowError(object sender, ErrorEventArgs e)
		{
			_clsThrowException = e.GetException();	// エラー情報の取得
			// The exception is stored before DialogResult is set, so the caller can read
			// BGThrowException as soon as ShowDialog returns No.
			MethodInvoker action = delegate { this.DialogResult = DialogResult.No; };	// フォームを閉じる
			if (this.InvokeRequired)
			{
				this.Invoke(action);						// Form以外の方（スレッド）から実行された場合の処理
			}
			else
			{
				action();								// 通常処理
			}
		}
		#endregion
	}
}
