using System;
using System.Threading;
using System.Windows.Forms;
using ManagerTool.Configuration;
using Microsoft.Win32;
using System.IO;

namespace ManagerTool.Common
{
    /// <summary>
    /// Subクラスでタイマー処理を利用するための共通タイマークラス
    /// </summary>
    public abstract class MTTimerThread : IDisposable
    {

        /// <summary>
        /// タイマー開始後の初回実行時の最低待ち時間(ms指定)
        /// </summary>
        private const int cINT_FIRST_TIMEOUT_DELAY_TIME = 2000;

        /// <summary>
        /// 初回呼出しフラグ
        /// </summary>
        protected bool _blnCalledFirstStartFlg;

        private System.Threading.Timer _clsTimer;

        /// <summary>
        /// Timerクラスへ渡す定期実行間隔を上限値に丸めたかどうかを保持するフラグ
        /// </summary>
        private bool _blnTimeDueTimeOverFlow;

        /// <summary>
        /// 初回実行までの待ち時間を上限値に丸めたかどうかを保持するフラグ
        /// </summary>
        private bool _blnNextTimeUpOverFlow;

        /// <summary>
        /// イベント処理許可フラグ
        /// </summary>
        private bool _blnEnable;

        /// <summary>
        /// 閉じる要求フラグ:True閉じる要求がある場合
        /// </summary>
        private volatile bool _isCloseRequest;

        /// <summary>
        /// Set only while a tick's worker thread is running. It is volatile because it is read from
        /// timer thread-pool threads.
        /// </summary>
        private volatile bool blnTimerRunningFlg;


        /// <summary>
        /// サブクラスへ定期的にイベントを伝えるためのデリゲート
        /// </summary>
        public delegate void MTEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Invoked on the STA worker thread created per tick.
        /// </summary>
        private MTEventHandler _evtTimeUpHandler;

        /// <summary>
        /// サブクラスへ下位クラスで発生した例外を伝えるためのデリゲート
        /// </summary>
        public delegate void MTThreadEvtErrHandler(object sender, System.IO.ErrorEventArgs e);
        private MTThreadEvtErrHandler _evtTimerEventErrHandler;

        private MTEventHandler _evtFormCloseHandler;

        /// <summary>
        /// 待ち時間を取得する抽象メソッド
        /// </summary>
        protected abstract long getNextInterval();

        /// <summary>
        /// 定期的に処理を行うための実行間隔を取得する抽象メソッド
        /// </summary>
        protected abstract long getTimerInterval();

        /// <summary>
        /// イベント処理許可フラグ
        /// </summary>
        public bool blnEnable
        {
            get
            {
                return _blnEnable;
            }
        }

        /// <summary>
        /// コンストラクタ。タイマーを初期化する。
        /// </summary>
        protected MTTimerThread()
        {
            //外部からイベントハンドラが登録されてから、スレッドを開始するためコンストラクタではタイマーを停止状態で生成する
            this._clsTimer = new System.Threading.Timer(new TimerCallback(this.timerCallBackMethod), null, -1, -1);
        }

        /// <summary>
        /// 自動更新タイマーを開始する
        /// </summary>
        public void startAutoUpdate()
        {
            long lngInterval;
            long lngNextInterval;

            // Timer.Change(long, long) rejects values above 4294967294 ms. This is 2^32 =
            // 4294967296 minus 2 = 4294967294, and values at or above it are clamped to 4294967293
            // ms (about 49.7 days).
            long UINT_MAX = (long)(Math.Pow(2, 32)) - 2;

            _blnEnable = true;

            lngInterval = this.getTimerInterval();
            lngNextInterval = this.getNextInterval();

            //初回は最低待ち時間を保証する
            if ((!_blnCalledFirstStartFlg) && (lngNextInterval < cINT_FIRST_TIMEOUT_DELAY_TIME))
            {
                lngNextInterval = cINT_FIRST_TIMEOUT_DELAY_TIME;
            }
            _blnCalledFirstStartFlg = true;

            //Timerクラスが受け入れる上限値を超える場合は上限値に丸める。
            //丸めたかどうかは次のタイマー呼出し時に確認し再設定する。

            //丸めるのは定期的に動かす実行間隔
            if (lngInterval < UINT_MAX)
            {
                _blnTimeDueTimeOverFlow = false;
            }
            else
            {
                lngInterval = UINT_MAX - 1;
                _blnTimeDueTimeOverFlow = true;
            }

            //丸めるのは一回だけ動かす待ち時間
            if (lngNextInterval < UINT_MAX)
            {
                _blnNextTimeUpOverFlow = false;
            }
            else
            {
                lngNextInterval = UINT_MAX - 1;
                _blnNextTimeUpOverFlow = true;
            }
            // First fires after lngNextInterval ms, then every lngInterval ms.
            this._clsTimer.Change(lngNextInterval, lngInterval);
        }

        /// <summary>
        /// 自動更新タイマーを停止する
        /// </summary>
        public void stopAutoUpdate()
        {
            _blnEnable = false;
            //タイマー停止
            this._clsTimer.Change(-1, -1);
        }

        /// <summary>
        /// リソースを破棄する
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            //破棄済みのためファイナライザの呼出しを抑止する
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose処理をこの定義に記載。
        /// </summary>
        /// <param name="disposing">true : マネージドオブジェクトを破棄する</param>
        private void Dispose(bool disposing)
        {
            this._clsTimer.Dispose();
        }

        /// <summary>
        /// 閉じる要求プロパティに読み書き
        /// </summary>
        /// <value>閉じる要求フラグ:True閉じる要求がある場合</value>
        /// <returns>閉じる要求フラグ:True閉じる要求がある場合</returns>
        public bool IsCloseRequest
        {
            get
            {
                return _isCloseRequest;
            }
            set
            {
                _isCloseRequest = value;
            }
        }

        public bool TimerRunningFlg
        {
            get { return blnTimerRunningFlg; }
        }

        private void timerCallBackMethod(object o)
        {
            // A tick that arrives while a run is still in progress is dropped, not queued, so at
            // most one handler run is active at a time.
            if (!blnTimerRunningFlg)
            {
                try
                {
                    blnTimerRunningFlg = true;

                    System.Threading.Thread workObject = new System.Threading.Thread(innerEventHandler);
                    workObject.Name = "MTTimerThread - innerEventHandler";
                    // The handlers run on a single-threaded apartment thread, so they can use
                    // components that require STA. Thread-pool threads are MTA.
                    workObject.SetApartmentState(ApartmentState.STA);
                    workObject.Start(o);
                    // Join keeps this callback blocked until the run finishes, so the running flag
                    // covers the whole run.
                    workObject.Join();
                }
                finally
                {
                    blnTimerRunningFlg = false;
                    // A close request made during a run is forwarded only here, after the flag has
                    // been cleared. A request made while idle waits for the next tick to finish.
                    if (IsCloseRequest)
                    {
                        FormClose();
                        // The flag is reset after forwarding, so each request raises evtFormClose
                        // once.
                        IsCloseRequest = false;
                    }
                }
            }
        }

        /// <summary>
        /// Timerクラスから呼出されるメソッド
        /// </summary>
        /// <param name="o">タイマーから渡される状態オブジェクト</param>
        private void innerEventHandler(Object o)
        {
            try
            {
                //サブクラスがTimeUpイベントハンドラを登録している場合は
                //受け入れているクラスのメソッドを呼出す
                if (!_blnNextTimeUpOverFlow)
                {
                    if (_evtTimeUpHandler != null)
                    {
                        _evtTimeUpHandler(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is always logged, whether or not an error subscriber is attached.
                MTConfiguration.outErrorLog(ex);

                //サブクラスがエラーイベント処理を登録している場合は
                //受け入れているクラスのメソッドを呼出す
                if (_evtTimerEventErrHandler != null)
                {

                    // Subscribers receive the original exception wrapped in ErrorEventArgs. They
                    // are called on the worker thread.
                    _evtTimerEventErrHandler(this, new ErrorEventArgs(ex));
                }
            }
            finally
            {
                //Timerで丸めた場合は、Timerを再度設定する
                if (_blnNextTimeUpOverFlow | _blnTimeDueTimeOverFlow)
                {
                    // Rearming reads both intervals again. Because _blnCalledFirstStartFlg is
                    // already set, the 2000 ms minimum is not applied here.
                    startAutoUpdate();
                }
            }
        }

        /// <summary>
        /// サブクラスへ定期的にイベントを伝えるイベントハンドラ
        /// </summary>
        public event MTEventHandler evtTimeUp
        {
            add
            {
                MTEventHandler eventHandler_Old = this._evtTimeUpHandler;
                MTEventHandler eventHandler_Assumed;

                // Lock-free add: if another thread replaced the delegate between the read and the
                // exchange, the loop retries with the new value. The other accessors below follow
                // the same pattern.
                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTEventHandler eventHandler_New = (MTEventHandler)Delegate.Combine(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTEventHandler>(ref this._evtTimeUpHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
            remove
            {
                MTEventHandler eventHandler_Old = this._evtTimeUpHandler;
                MTEventHandler eventHandler_Assumed;

                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTEventHandler eventHandler_New = (MTEventHandler)Delegate.Remove(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTEventHandler>(ref this._evtTimeUpHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
        }

        /// <summary>
        /// サブクラスへ下位クラスで発生した例外を伝えるイベントハンドラ
        /// </summary>
        public event MTThreadEvtErrHandler evtTimerEventErr
        {
            add
            {
                MTThreadEvtErrHandler eventHandler_Old = this._evtTimerEventErrHandler;
                MTThreadEvtErrHandler eventHandler_Assumed;

                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTThreadEvtErrHandler eventHandler_New = (MTThreadEvtErrHandler)Delegate.Combine(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTThreadEvtErrHandler>(ref this._evtTimerEventErrHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
            remove
            {
                MTThreadEvtErrHandler eventHandler_Old = this._evtTimerEventErrHandler;
                MTThreadEvtErrHandler eventHandler_Assumed;

                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTThreadEvtErrHandler eventHandler_New = (MTThreadEvtErrHandler)Delegate.Remove(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTThreadEvtErrHandler>(ref this._evtTimerEventErrHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
        }

        /// <summary>
        /// サブクラスへ、フォーム終了のイベント発行を伝えるイベントハンドラ
        /// </summary>
        public event MTEventHandler evtFormClose
        {
            add
            {
                MTEventHandler eventHandler_Old = this._evtFormCloseHandler;
                MTEventHandler eventHandler_Assumed;

                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTEventHandler eventHandler_New = (MTEventHandler)Delegate.Combine(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTEventHandler>(ref this._evtFormCloseHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
            remove
            {
                MTEventHandler eventHandler_Old = this._evtFormCloseHandler;
                MTEventHandler eventHandler_Assumed;

                do
                {
                    eventHandler_Assumed = eventHandler_Old;
                    MTEventHandler eventHandler_New = (MTEventHandler)Delegate.Remove(eventHandler_Assumed, value);
                    eventHandler_Old = Interlocked.CompareExchange<MTEventHandler>(ref this._evtFormCloseHandler, eventHandler_New, eventHandler_Assumed);
                } while (eventHandler_Old != eventHandler_Assumed);
            }
        }

        private void FormClose()
        {
            if (_evtFormCloseHandler != null)
            {
                // This runs on the timer callback thread, not the UI thread, and e is always null.
                // Form handlers must marshal to the UI thread themselves and must not use e.
                this._evtFormCloseHandler(this, null);
            }
        }
    }
}
