/*
 * Checks a software-update XML for a newer Manager Tool version and builds downloaders for its
 * description file or cab package. checkUpdate records the check time, restarts the timer, fetches
 * the XML, picks the highest-versioned matching module and compares it with the running version.
 * When the module is newer, it stores the module and the package base URL, and
 * getUpdaterDownloader requires both. Timer intervals come from the option interval, counted in
 * weeks. Unlike the base class, the timer handler only raises evtConfirmedNewVersion and installs
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using System.IO;
using DSS.DSSLogger;
using ManagerTool.Configuration;
using ManagerTool.Module;
using ManagerTool.Common;

namespace ManagerTool.Update {
  public class MTManagerToolUpdateThread : MTUpdateThread {
    #region enum
    public enum DownloadTarget {
      DescriptionFile,
      UpdaterModule
    }
    #endregion
    #region 定数
    /// <summary>
    /// Converts the option interval into days. For example, an interval of 2 gives 14 days.
    /// </summary>
    private const int cAUTO_START_INTERVAL_UNIT = 7;//日単位
    /// <summary>
    /// Selects every Manager Tool module node under the named package. More than one node may
    /// match.
    /// </summary>
    private const string cMT_MODULE_INFO_XPATH = "software_update/package[@name='Dictation Management System R6']/module[@name='Manager Tool']";
    private const string cMT_PACKAGE_URI_XPATH = "software_update/package[@name='Dictation Management System R6']/@base_url";
    #endregion

    #region フィールド
    //インスタンス作成の際に指定する変数
    private string _strNewManagerToolBaseUri = null;
    /// <summary>
    /// Set only when checkUpdate finds a newer version. A later check that finds nothing newer
    /// leaves the earlier values in place.
    /// </summary>
    private ModuleBase _clsNewManagerToolInfo = null;
    #endregion

    #region プロパティ
    public ModuleBase clsNewManagerToolInfo {
      get { return _clsNewManagerToolInfo; }
    }
    #endregion

    #region コンストラクタ
    /// <summary>
    /// 引数なしのコンストラクタは定義しない。
    /// </summary>
    private MTManagerToolUpdateThread() {
    }
    public MTManagerToolUpdateThread(string strThreadName) {
      this._strThreadName = strThreadName;
    }
    #endregion

    #region メソッド

    #region 記述的なメソッド
    public override bool checkUpdate() {
      //1. 量間隔の更新取得
      MTOtherConfiguration clsOther = MTConfiguration.getInstance().clsOther;
      // The timestamp is updated and the timer restarted before the network fetch. If the fetch
      // throws, the timestamp is already updated.
      if (clsOther.dtmManagerToolLastUpdate == null) {
        clsOther.dtmManagerToolLastUpdate = new MTDTMClass();
      } else {
        clsOther.dtmManagerToolLastUpdate.setNowDTM();
      }

      //2. 次回アップデート確認時間設定
      this.startAutoUpdate();

      //ビジネスロジック
      //3. 設定取得
      //4. 取得したXMLの解析予約呼び出し
      XmlDocument xmlSoftwareUpdate = MTPackageUpdateThread.getNetUpdateXml(MTPackageUpdateThread.PackageType.Software, this.Proxy, intNetworkRetry, intNetworkTimeout);


      //5. アップデート対象の取得
      XmlNodeList xmllistModule = xmlSoftwareUpdate.SelectNodes(cMT_MODULE_INFO_XPATH);
      // The first matching node creates the candidate. Each later node is parsed into the work
      // object and replaces the candidate only when its version is strictly higher, so the first
      // of several equal versions is kept.
      ModuleBase clsCompareManagerToolInfo = null;
      ModuleBase clsWorkManagerToolInfo = new ModuleBase();

      foreach (XmlNode nodeManagerToolInfo in xmllistModule) {
        if (clsCompareManagerToolInfo != null) {
          clsWorkManagerToolInfo.setProperty(nodeManagerToolInfo);
          if (ModuleBase.compareVersion(clsCompareManagerToolInfo.strVersion, clsWorkManagerToolInfo.strVersion) < 0) {
            clsCompareManagerToolInfo.setProperty(nodeManagerToolInfo);
          }
        } else {
          clsCompareManagerToolInfo = new ModuleBase();
          clsCompareManagerToolInfo.setProperty(nodeManagerToolInfo);
        }
      }



      //5. 現在のバージョン取得
      string strApplicationVersion = Application.ProductVersion;
      strApplicationVersion = strApplicationVersion.Split('.')[0] + "." +
                              strApplicationVersion.Split('.')[1] + "." +
                              strApplicationVersion.Split('.')[2];

      //5. 更新判断
      //   新しいバージョンならことを把持したフラグをTrue
      if (clsCompareManagerToolInfo != null && ModuleBase.compareVersion(clsCompareManagerToolInfo.strVersion, strApplicationVersion) > 0) {
        this._clsNewManagerToolInfo = clsCompareManagerToolInfo;
        this._strNewManagerToolBaseUri = xmlSoftwareUpdate.SelectSingleNode(cMT_PACKAGE_URI_XPATH).InnerText;
        return true;
      } else {
        return false;
      }


    }

    /// <summary>
    /// このクラスは更新確認のみを行うので何もしないメソッドになります
    /// </summary>
    public override void updateAction() {
      //何もしない
    }

    /// <summary>
    /// Call only after checkUpdate has returned true. The download URI is the base URL with the
    /// file name appended directly, so the base URL must already end with its separator. The local
    /// path is the share directory, a separator, and the same file name.
    /// </summary>
    public MTManagerToolUpdateDownloader getUpdaterDownloader(DownloadTarget enumTarget) {
      if (_clsNewManagerToolInfo == null) {
        throw new InvalidOperationException("New version is not chekced.");
      }
      StringBuilder sbdDownloadUri = new StringBuilder(this._strNewManagerToolBaseUri);
      StringBuilder sbdFullFilePath = new StringBuilder(MTConfiguration.getShareDirFilePath());
      sbdFullFilePath.Append(Path.DirectorySeparatorChar);
      string strShareDirPath = sbdFullFilePath.ToString();

      switch (enumTarget) {
        case DownloadTarget.DescriptionFile:
          sbdDownloadUri.Append(this._clsNewManagerToolInfo.strDescription);
          sbdFullFilePath.Append(this._clsNewManagerToolInfo.strDescription);
          break;
        case DownloadTarget.UpdaterModule:
          // Before the new cab package is downloaded, every other .cab in the share directory is
          // removed, leaving at most the file that is about to be written.
          DeleteOldVersionDL_File(sbdFullFilePath.ToString(), this._clsNewManagerToolInfo.strFilename);
          sbdDownloadUri.Append(this._clsNewManagerToolInfo.strFilename);
          sbdFullFilePath.Append(this._clsNewManagerToolInfo.strFilename);
          break;
        default:
          throw new ArgumentOutOfRangeException("enumTarget");
      }

      string strNewManagerToolUri = sbdDownloadUri.ToString();
      string strFullFilePath = sbdFullFilePath.ToString();
      // Rejects file names that resolve outside the share directory, such as one containing "..\".
      if (!isInDirectory(strShareDirPath, strFullFilePath)) {
        throw new InvalidOperationException("Download file path is outside the share directory.");
      }

      return new MTManagerToolUpdateDownloader(strNewManagerToolUri, strFullFilePath) {
        Proxy = this.Proxy,
        Timeout = this.intNetworkTimeout,
        Retry = this.intNetworkRetry
      };
    }

    /// <summary>
    /// Normalizes both paths and forces a trailing separator on the directory, so C:\Share\ does
    /// not match C:\ShareX\a.cab. The file must be longer than the directory, so the directory
    /// itself fails. C:\Share\..\a.cab resolves to C:\a.cab and returns false.
    /// </summary>
    private static bool isInDirectory(string strDirPath, string strFilePath) {
      string strFullDir = Path.GetFullPath(strDirPath);
      if (!strFullDir.EndsWith(Path.DirectorySeparatorChar.ToString())) {
        strFullDir += Path.DirectorySeparatorChar;
      }
      string strFullFile = Path.GetFullPath(strFilePath);
      return strFullFile.Length > strFullDir.Length &&
             strFullFile.StartsWith(strFullDir, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// strDirFullPath ends with a separator, so removing its length leaves the bare file name. That
    /// name is compared with the latest file name without regard to case.
    /// </summary>
    private bool DeleteOldVersionDL_File(string strDirFullPath, string strLatestFileName) {
      //cabの取得
      //比較処理
      //最新以外のものを削除
      try {
        foreach (string strFileName in Directory.EnumerateFiles(strDirFullPath, "*.cab")) {
          string strWorkFileName = strFileName.Remove(0, strDirFullPath.Length);
          if (String.Compare(strWorkFileName, strLatestFileName, true) != 0 && File.Exists(strFileName)) {
            try {
              File.Delete(strFileName);
            } catch (Exception ex) {
              MTConfiguration.outErrorLog(ex);
              continue;
            }
          }
        }
      } catch (Exception ex) {
        MTConfiguration.outErrorLog(ex);
        return false;
      }
      return true;
    }
    #endregion
    #region overrideメソッド
    /// <summary>
    /// 自動更新間隔を計算して返す
    /// </summary>
    /// <returns></returns>
    protected override long getNextInterval() {
      MTOtherConfiguration clsOther = MTConfiguration.getInstance().clsOther;
      MTOptionConfiguration clsOpt = MTConfiguration.getInstance().clsOption;

      //1. 次回アップデート時間が未定義なら0(=すぐに更新処理を実行する)を返します
      if (clsOther.dtmManagerToolLastUpdate == null) {
        return 0;
      }

      //2. 最終アップデート時間 + オプションで指定された日数を加算
      DateTime dtmNextUpdate;
      MTDTMClass dtmNow = new MTDTMClass();
      //2-1. もし将来を指している場合には現在時刻を最終更新とする
      if (clsOther.dtmManagerToolLastUpdate > dtmNow) {
        clsOther.dtmManagerToolLastUpdate = dtmNow;
        return 0;
      }

      dtmNow = clsOther.dtmManagerToolLastUpdate;
      // Example: an interval of 1 with a last check 3 days ago gives a next check 7 days after
      // that check, so about 4 days in milliseconds is returned. A past due time returns 0.
      dtmNextUpdate = dtmNow.dtmValue.AddDays(clsOpt.intAutoUpdateInterval * cAUTO_START_INTERVAL_UNIT);
      //オーバーフロー対策
      try {
        //3. 現在時刻から最終アップデート時間 + オプションで指定された日数の差分の時間を返す
        TimeSpan diff = dtmNextUpdate.Subtract(DateTime.Now);
        if (diff.TotalMilliseconds < 0) {
          return 0;
        } else {
          return (long)diff.TotalMilliseconds;
        }
      } catch (ArgumentOutOfRangeException) {
        return 0;
      }
    }

    /// <summary>
    /// オプションで指定された間隔を自動更新のタイマー間隔として返します
    /// </summary>
    /// <returns></returns>
    protected override long getTimerInterval() {
      MTOptionConfiguration clsOpt = MTConfiguration.getInstance().clsOption;

      //1. 現在の時間から注入された間隔日を足して差分を求める
      DateTime dtmCompare = new DateTime();
      // Starts from DateTime's zero value and measures the span added, which gives the interval in
      // milliseconds. For example, 1 gives 604,800,000.
      TimeSpan s = (dtmCompare.AddDays(clsOpt.intAutoUpdateInterval * cAUTO_START_INTERVAL_UNIT) ).Subtract(dtmCompare);
      return (long)s.TotalMilliseconds;
    }

    /// <summary>
    /// 実行時に通知処理が必要なので継承メソッドにも処理を加える
    /// </summary>
    /// <param name="sender">MTManagerToolUpdateThread</param>
    /// <param name="e">呼びだし元で指定したEventArgs</param>
    public override void execAutoUpdate(object sender, EventArgs e) {
      //イベントの実行
      if (!checkUpdate()) {
        return;
      }
      if (this.evtConfirmedNewVersion != null) {
        this.evtConfirmedNewVersion(this, EventArgs.Empty);
      }
    }
    #endregion

    #region イベント定義
    public delegate void dlgConfirmedNewVersionEvent(object sender, EventArgs e);
    #endregion

    #region イベント宣言
    /// <summary>
    /// 新しいバージョンが確認された場合に送出
    /// </summary>
    public event dlgConfirmedNewVersionEvent evtConfirmedNewVersion;
    #endregion
    #endregion
  }
}
