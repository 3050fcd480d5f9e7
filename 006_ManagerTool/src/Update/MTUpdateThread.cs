/*
 * Abstract base for update checks run by a timer. The constructor connects the timer's evtTimeUp
 * to execAutoUpdate, builds the web proxy from the option configuration, subscribes to later proxy
 * changes, and reads the retry and timeout settings. Subclasses supply checkUpdate and
 * updateAction. The protected On* helpers raise the start, end, cancel and error events only when
 * they have subscribers, wrapping package and module details in MTDownloadEventArgs where given.
 */
using System;
using System.Net;
using System.IO;
using Microsoft.Win32;
using DSS.DSSLogger;
using ManagerTool.Common;
using ManagerTool.Module;
using ManagerTool.Configuration;

namespace ManagerTool.Update {
  public abstract class MTUpdateThread : MTTimerThread {
    #region 定数
    /// <summary>
    /// Timeouts are configured in seconds and multiplied by this value, so 30 becomes 30000
    /// milliseconds.
    /// </summary>
    protected const int cNETWORK_TIMEOUT_UNIT = 1000;//タイムアウト時間は外部から秒で指定したいので
    #endregion

    #region 変数
    /// <summary>
    /// Read once in the constructor, so later configuration changes do not reach an instance that
    /// already exists.
    /// </summary>
    protected readonly int intNetworkRetry;
    protected readonly int intNetworkTimeout;

    protected string _strThreadName; //識別用のスレッド名
    //Webアクセス用のProxy
    protected IWebProxy _Proxy = null;
    //ロガー
    IDssLog logging = LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.AUTO_UPDATER);
    #endregion

    #region プロパティ
    public string strThreadName {
      get { return _strThreadName; }
    }
    public IWebProxy Proxy {
      get { return _Proxy; }
      // A null value is replaced by a WebProxy with no address, so Proxy is never null after any
      // assignment.
      set {
        if (value != null) {
          _Proxy = value;
        } else {
          _Proxy = new WebProxy();
        }
      }
    }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// このクラスは抽象クラスなので継承先から呼ばれるコンストラクタのみ
    /// </summary>
    protected MTUpdateThread() {
      //更新確認のメソッドをセット
      this.evtTimeUp += new MTEventHandler(execAutoUpdate);
      // The proxy is built before the change event is subscribed, so it exists even if no change
      // ever fires. An unsupported proxy type makes this constructor throw.
      MTOptionConfiguration clsOpt = this.getOptionConfiguration();
      this.renewProxySetting(clsOpt);
      clsOpt.evtChangeProxy += new MTOptionConfiguration.MTEventHandler(this.evthndlProxyConfiguration_Change);
      MTOtherConfiguration clsOther = this.getOtherConfiguration();
      this.intNetworkRetry = clsOther.intNetworkRetry;
      this.intNetworkTimeout = clsOther.intNetworkTimeout * cNETWORK_TIMEOUT_UNIT;
    }
    #endregion

    #region メソッド

    #region 抽象メソッド
    /// <summary>
    /// バージョンチェック、更新可能情報の取得
    /// </summary>
    /// <returns></returns>
    public abstract bool checkUpdate();

    /// <summary>
    /// 更新実行メソッド
    /// </summary>
    /// <returns></returns>
    public abstract void updateAction();
    #endregion

    #region 継承メソッド
    /// <summary>
    /// Does nothing while MTMainForm.blnUpdate is set. Otherwise updateAction runs only when
    /// checkUpdate reports an update.
    /// </summary>
    public virtual void execAutoUpdate(object sender, EventArgs e) {
      if (ManagerTool.ManagerToolGUI.MTMainForm.blnUpdate) {//更新中フラグが立っているならアップデート
        return;
      }
      if (this.checkUpdate()) {
        this.updateAction();
      }
    }

    #endregion

    #region イベント処理
    #region 自動更新状況イベント
    // 以下のメソッド群はクラス継承先なのでインスタンスメソッドのままにしておきます
    /// <summary> 
    /// 自動アップデート開始を行う
    /// </summary> 
    protected virtual void OnStartDownload() {
      //startAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtStartAutoDownload == null) {
        return;
      }

      //startEndAutoUpdateの呼びだし
      this.evtStartAutoDownload(this, EventArgs.Empty);
    }

    /// <summary> 
    /// 自動アップデート開始を行う
    /// </summary> 
    protected virtual void OnStartDownload(MTDownloadEventArgs.DownloadStartType enumStrTyp, MTPackage clsPack, MTModule clsModule) {
      //startAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtStartAutoDownload == null) {
        return;
      }

      //開始パッケージ情報のセットと呼びだし
      MTDownloadEventArgs evtDwonload = new MTDownloadEventArgs(enumStrTyp, clsPack, clsModule);
      this.evtStartAutoDownload(this, evtDwonload);
    }

    /// <summary> 
    /// 自動アップデートの終了を行う 
    /// </summary> 
    protected virtual void OnEndDownload() {
      //endAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtEndAutoDownload == null) {
        return;
      }

      //startEndAutoUpdateの呼びだし
      this.evtEndAutoDownload(this, EventArgs.Empty);
    }

    /// <summary>
    /// 自動アップデートの終了を行う
    /// </summary> 
    protected virtual void OnEndDownload(MTDownloadEventArgs.DownloadStartType enumStrTyp, MTPackage clsPack, MTModule clsModule) {
      //endAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtEndAutoDownload == null) {
        return;
      }

      //配信終了パッケージ情報のセットと呼びだし
      MTDownloadEventArgs evtDwonload = new MTDownloadEventArgs(enumStrTyp, clsPack, clsModule);
      this.evtEndAutoDownload(this, evtDwonload);
    }

    /// <summary>
    /// 自動アップデートのキャンセルを行う
    /// </summary> 
    protected virtual void OnCancelDownload() {
      //canceledAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtCanceledAutoDownload == null) {
        return;
      }

      //startEndAutoUpdateの呼びだし
      this.evtCanceledAutoDownload(this, EventArgs.Empty);
    }

    /// <summary>
    /// 自動アップデートのキャンセルを行う
    /// </summary> 
    protected virtual void OnCancelDownload(MTDownloadEventArgs.DownloadStartType enumStrTyp, MTPackage clsPack, MTModule clsModule) {
      //canceledAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtCanceledAutoDownload == null) {
        return;
      }

      //配信終了パッケージ情報のセットと呼びだし
      MTDownloadEventArgs evtDwonload = new MTDownloadEventArgs(enumStrTyp, clsPack, clsModule);
      this.evtCanceledAutoDownload(this, evtDwonload);
    }

    #region エラー発生
    /// <summary>
    /// 自動アップデートのエラー発生を知らせる
    /// </summary> 
    protected virtual void OnErrorDownload(Exception ex) {
      //errorAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtErrorAutoDownload == null) {
        return;
      }

      // Wraps the exception so that subscribers get a standard ErrorEventArgs.
      this.evtErrorAutoDownload(this, new ErrorEventArgs(ex));
    }

    /// <summary>
    /// 自動アップデートのエラー発生を知らせる
    /// </summary> 
    protected virtual void OnErrorDownload(ErrorEventArgs arg) {
      //errorAutoUpdateDelegateイベントが未セットならreturn
      if (this.evtErrorAutoDownload == null) {
        return;
      }

      this.evtErrorAutoDownload(this, arg);
    }
    #endregion
    #endregion

    #region ProxyChangeに反応するメソッド
    /// <summary>
    /// Proxy情報を更新
    /// </summary>
    /// <param name="clsOptConf">MT設定情報</param>
    private void renewProxySetting(MTOptionConfiguration clsOptConf) {
      // Maps the three supported proxy types to a proxy. An unknown type is logged and rethrown.
      // Any other failure is logged and Proxy is set to null, which the setter turns into an empty
      // WebProxy, so work continues without a proxy.
      try {
        switch (clsOptConf.intNetProxyType) {
          case MTOptionConfiguration.NetworkProxy.IESetting: //IEの内容に従う
            this.Proxy = WebRequest.DefaultWebProxy;
            break;
          case MTOptionConfiguration.NetworkProxy.ProxyNotUse: //Proxy不使用
            this.Proxy = new WebProxy();
            break;
          case MTOptionConfiguration.NetworkProxy.UserSetting: //マニュアル設定
            this.Proxy = new WebProxy(clsOptConf.strNetProxyAddress, clsOptConf.intNetPortNum);
            break;
          default:
            throw new ArgumentOutOfRangeException("clsOptConf.intNetProxyType", "Not Support Proxy Type");
        }
      } catch (ArgumentOutOfRangeException arg) {
        string strMessage = string.Format("clsOptConf.intNetProxyType:Not Support Proxy Type[{0}].", clsOptConf.intNetProxyType);
        logging.Error("MTUpdateThread", "renewProxySetting", strMessage, arg);
        throw arg;
      } catch (Exception e) {
        logging.Error("MTUpdateThread", "renewProxySetting", "Proxy設定取得時にエラーが発生したためProxyを使用せずに処理を継続", e);
        this.Proxy = null;
      }
    }
    #endregion
    #region 設定取得
    /// <summary>
    /// MT用の設定情報を取得する共通メソッド
    /// </summary>
    /// <returns>共通用の設定情報へのポインタ</returns>
    protected MTOptionConfiguration getOptionConfiguration() {
      // Fetches the section from the configuration singleton on every call, so it reflects the
      // current settings.
      return MTConfiguration.getInstance().clsOption;
    }
    /// <summary>
    /// MT用の設定情報を取得する共通メソッド
    /// </summary>
    /// <returns>共通用の設定情報へのポインタ</returns>
    protected MTOtherConfiguration getOtherConfiguration() {
      return MTConfiguration.getInstance().clsOther;
    }
    #endregion
    /// <summary>
    /// プロキシ設定に変更があった場合、Proxy情報を再セットする。
    /// </summary>
    /// <param name="sender">MTOptionConfiguration.MTOptionProxyConfiguration型のオブジェクト</param>
    /// <param name="evt">空のギフト</param>
    protected virtual void evthndlProxyConfiguration_Change(object sender, EventArgs evt) {
      // The sender must be an MTOptionConfiguration, or the cast throws InvalidCastException.
      MTOptionConfiguration clsOptConf = (MTOptionConfiguration)sender;
      this.renewProxySetting(clsOptConf);
    }
    #endregion

    #region イベント定義
    /// <summary>
    /// Shared by the start, end and cancel events. Their arguments are either EventArgs.Empty or
    /// MTDownloadEventArgs.
    /// </summary>
    public delegate void dlgStartEndEvent(object sender, EventArgs e);
    #endregion

    #region イベント宣言
    /// <summary>
    /// 自動アップデートの開始時に送出
    /// </summary>
    public event dlgStartEndEvent evtStartAutoDownload;
    /// <summary>
    /// 自動アップデートの終了時に送出
    /// </summary>
    public event dlgStartEndEvent evtEndAutoDownload;
    /// <summary>
    /// 自動アップデートのキャンセル時に送出
    /// </summary>
    public event dlgStartEndEvent evtCanceledAutoDownload;
    /// <summary>
    /// 自動アップデートのエラー発生時に送出
    /// </summary>
    public event ErrorEventHandler evtErrorAutoDownload;
    #endregion
    #endregion
  }
}
