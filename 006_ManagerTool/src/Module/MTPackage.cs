/*
 * Models a download package as a table of MTModule objects keyed by version string, plus an
 * auto-download flag, and converts it to and from a package XML element on top of PackageBase. The
 * static dlgSelectOpt_ functions test a module's state or version and are passed to getModule and
 * getModuleList to pick modules. Each module's evtChangeData is routed to changeModuleData, which
 * forwards it as this package's evtChangeData. The publish methods set blnEvent so the module
 * events they cause are dropped, and they raise one package event with no module at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using ManagerTool.Module;
using ManagerTool.Common.Wrap;

namespace ManagerTool.Module
{
  /// <summary>
  /// パッケージクラス
  /// </summary>
  public class MTPackage : PackageBase
  {
    private const string cPACKAGE_TAG     = "package";
    private const string cAUTO_DL_TAG     = "AutoDownload";
    private const string cDL_INTERVAL_TAG = "DownloadInterval";
    private const string cLASTUPDATE_TAG  = "LastUpdate";
    private const string cMODULE_TAG      = "module";
    private const int cINTERVAL_MIN       = 1;
    private const int cINTERVAL_MAX       = 99;

    public const string cAUTHORS                  = "Authors";
    public const string cTRANSCRIPTS              = "Transcriptionists";
    public const string cDSS_PLAYER               = "DSS Player Pro";
    public const string cODMS_DT_MODULE           = "ODMS R6 DM/TM";
    private const string cXML_FORMAT_INTERVAL     = "{0:00}";
    
    /// <summary>
    /// While true, changeModuleData ignores module events; it is set only for the duration of the
    /// three publish methods.
    /// </summary>
    private bool blnEvent = false;

    public enum AutoDownload
    {
      downloadDisable = 0,
      downloadEnable  = 1,
    }

    public delegate bool ChangeEventHandler(Object sender, EventArgs e);
    /// <summary>
    /// Predicate type for getModule and getModuleList; the one-argument dlgSelectOpt_ methods below
    /// match it directly.
    /// </summary>
    public delegate bool dlgSelectOpt(MTModule n);
    public static bool dlgSelectOpt_NonDownload(MTModule n)
    {
      if (n.intState == (int)MTModule.State.stateNonDownload) { return true; } else { return false; }
    }

    public static bool dlgSelectOpt_DownloadNow(MTModule n)
    {
      if (n.intState == (int)MTModule.State.stateDownloadNow) { return true; } else { return false; }
    }

    public static bool dlgSelectOpt_FailNonDownload(MTModule n)
    {
      if (n.intState == (int)MTModule.State.stateNonDownload || n.intState == (int)MTModule.State.stateDownloadFailure) { return true; } else { return false; }
    }

    /// <summary>
    /// A module counts as existing unless its state is stateRemove or stateUninstall.
    /// </summary>
    public static bool dlgSelectOpt_Exist(MTModule n)
    {
      if (n.intState != (int)MTModule.State.stateRemove && !(n.intState == (int)MTModule.State.stateUninstall)) { return true; } else { return false; }
    }

    /// <summary>
    /// Takes a version as a second argument, so it does not fit dlgSelectOpt and must be wrapped,
    /// for example in a lambda, before being passed to getModule. Unlike dlgSelectOpt_Version_All,
    /// it also requires dlgSelectOpt_Exist to hold.
    /// </summary>
    public static bool dlgSelectOpt_Version(MTModule n, string strVersion)
    {
      if (!dlgSelectOpt_Exist(n)) { return false; }
      return dlgSelectOpt_Version_All(n, strVersion);
    }

    public static bool dlgSelectOpt_Version_All(MTModule n, string strVersion)
    {
      if (n.strVersion == strVersion) { return true; } else { return false; }
    }

    public static bool dlgSelectOpt_DownloadSuccess(MTModule n)
    {
      if (n.intState == (int)MTModule.State.stateDownloadSuccessNonChoice || n.intState == (int)MTModule.State.stateDownloadSuccessChoice) { return true; } else { return false; }
    }

    public static bool dlgSelectOpt_InstallOrUninstall(MTModule n)
    {
      if (n.intState == (int)MTModule.State.stateDownloadSuccessNonChoice || n.intState == (int)MTModule.State.stateDownloadSuccessChoice || n.intState == (int)MTModule.State.stateUninstall) { return true; } else { return false; }
    }

    public static bool dlgSelectOpt_State(MTModule n, int intState, string strVersion)
    {
      if (n.strVersion == strVersion && n.intState == intState) { return true; } else { return false; }
    }

    /// <summary>
    /// Accepts only values defined in AutoDownload, 0 or 1; any other int throws
    /// ArgumentOutOfRangeException before the field changes. Every accepted set, even of an
    /// unchanged value, raises evtChangeData with a null module.
    /// </summary>
    public int intAutoDownload
    {
      get { return (int)_intAutoDownload; }
      set {
        if (! Enum.IsDefined(typeof(AutoDownload), value)) throw new ArgumentOutOfRangeException(value.ToString(), "value");
        _intAutoDownload = (AutoDownload)value;
        MTModule clsModule = null;
        OnChangeData(clsModule);
      }
    }
    private AutoDownload _intAutoDownload;

    private Hashtable _hstModules = new Hashtable();
    /// <summary>
    /// Overrides the base property with this class's own table. PackageBase.toXml reads its private
    /// field directly, so the modules held here are written by MTPackage.toXml instead.
    /// </summary>
    public override Hashtable hstModules
    {
      get { return _hstModules; }
    }

    /// <summary>
    /// Filled by MTCategory.strName.
    /// </summary>
    private Hashtable _hstTargetPublishGroup = new Hashtable();
    public Hashtable hstTargetPublishGroup
    {
      get { return _hstTargetPublishGroup; }
    }

    /// <summary>
    /// モジュール条件に一致するモジュールを取得
    /// </summary>
    /// <param name="dlgSelectOption">条件式</param>
    /// <returns>条件に一致するモジュール</returns>
    public MTModule getModule(dlgSelectOpt dlgSelectOption)
    {
      // Returns the first match in Hashtable enumeration order, which is not defined, so when
      // several modules match, the one returned is arbitrary. Returns null when none match.
      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        MTModule n = (MTModule)iEnum.Value;
        if (dlgSelectOption(n)) {
          return n;
        }
      }
      return null;
    }

    /// <summary>
    /// Replaces any module with the same strVersion, then subscribes to its change event and raises
    /// evtChangeData for it.
    /// </summary>
    public void addModule(MTModule clsModule)
    {
      if (! hstModules.ContainsKey(clsModule.strVersion)) {
        hstModules.Add(clsModule.strVersion, clsModule);
      }
      else {
        hstModules[clsModule.strVersion] = clsModule;
      }
      clsModule.evtChangeData += new MTModule.ChangeEventHandler(changeModuleData);
      OnChangeData(clsModule);
    }

    /// <summary>
    /// モジュール条件に一致するモジュールをリストで取得
    /// </summary>
    /// <param name="dlgSelectOption">条件式</param>
    /// <returns>条件に一致するモジュールリスト</returns>
    public System.Collections.Generic.Dictionary<string, MTModule> getModuleList(dlgSelectOpt dlgSelectOption)
    {
      // Keyed by strVersion like hstModules; an empty dictionary, not null, means nothing matched.
      System.Collections.Generic.Dictionary<string, MTModule> clsHashModule = new System.Collections.Generic.Dictionary<string, MTModule>();

      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        MTModule n = (MTModule)iEnum.Value;
        if (dlgSelectOption(n)) {
          clsHashModule.Add(n.strVersion, n);
        }
      }

      return clsHashModule;
    }

    /// <summary>
    /// 削除予定配布グループ・削除予定配布名を指定して、配布リストから該当ファイル名を削除する。
    /// </summary>
    /// <param name="strPublishGroup">削除予定配布グループ</param>
    /// <param name="strPublish">削除予定配布名</param>
    public bool removePublish(string strPublishGroup, string strPublish)
    {
      // Asks every module to remove the name, without stopping at the first success. The package
      // event is raised once if any module removed it.
      bool blnRet = false;
      blnEvent = true;
      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        MTModule clsModule = (MTModule)iEnum.Value;
        if (clsModule.removePublish(strPublishGroup, strPublish, true)) { blnRet = true; }
      }
      if (blnRet) {
        MTModule clsModule = null;
        OnChangeData(clsModule);
      }
      blnEvent = false;
      return blnRet;
    }

    /// <summary>
    /// 配布グループ・配布名を指定して、追加された配布ファイル名をライセンス情報に加える。
    /// </summary>
    /// <param name="strPublishGroup">追加予定配布グループ名</param>
    /// <param name="strPublish">追加予定配布名</param>
    public bool addPublish(string strPublishGroup, string strGroup, string strPublish)
    {
      bool blnRet = false;
      blnEvent = true;
      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        MTModule clsModule = (MTModule)iEnum.Value;
        // Modules named Patch take every new name. Other modules take it only when their publish
        // info for strPublishGroup lists strGroup.
        if (clsModule.strName == "Patch") {
          clsModule.addPublish(strPublishGroup, strPublish);
          blnRet = true;
        }
        else {
          PublishElement clsTarget = (PublishElement)clsModule.hstPublishInfo[strPublishGroup];
          if (clsTarget != null) {
            // Copies the entries into a list first, so the loop below, which calls addPublish,
            // walks a fixed snapshot.
            ArrayList accessor = new ArrayList();
            foreach (string strDictGroup in clsTarget.hstPublish) {
              accessor.Add(strDictGroup);
            }
            foreach (string strName in accessor) {
              if (strName == strGroup) {
                clsModule.addPublish(strPublishGroup, strPublish);
                blnRet = true;
              }
            }
          }
        }
      }
      if (blnRet) {
        MTModule clsModule = null;
        OnChangeData(clsModule);
      }
      blnEvent = false;
      return blnRet;
    }

    /// <summary>
    /// 削除予定配布グループ・削除予定配布名・追加予定配布名を指定して、配布リストのファイル名を変更する。
    /// </summary>
    /// <param name="strPublishGroup">配布グループ名</param>
    /// <param name="strOldPublish">削除予定配布名</param>
    /// <param name="strNewPublish">追加予定配布名</param>
    public bool updatePublish(string strPublishGroup, string strOldPublish, string strNewPublish)
    {
      // A module gets the new name only if it held the old one in that group, so this acts as a
      // rename per module.
      bool blnRet = false;
      blnEvent = true;
      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        MTModule clsModule = (MTModule)iEnum.Value;
        if (clsModule.removePublish(strPublishGroup, strOldPublish, false)) {
          clsModule.addPublish(strPublishGroup, strNewPublish);
          blnRet = true;
        }
      }
      if (blnRet) {
        MTModule clsModule = null;
        OnChangeData(clsModule);
      }
      blnEvent = false;
      return blnRet;
    }

    /// <summary>
    /// パッケージクラスを、XML形式で出力
    /// </summary>
    new public XmlNode toXml()
    {
      XmlDocument clsDocument = new XmlDocument();
      // base.toXml builds its element in a fresh XmlDocument, so that document is taken from
      // OwnerDocument. Appending a node from another document throws, which is why the children
      // below are created in or imported into it.
      XmlNode clsNode = base.toXml();
      clsDocument = clsNode.OwnerDocument;
      XmlElement clsAuto = clsDocument.CreateElement(cAUTO_DL_TAG);
      // Writes the flag as its number, 0 or 1, which setProperty parses back.
      clsAuto.InnerText = ((int)_intAutoDownload).ToString();
      clsNode.AppendChild(clsAuto);
      IDictionaryEnumerator iEnum = hstModules.GetEnumerator();
      MTModule clsModule;
      while (iEnum.MoveNext()) {
        clsModule = (MTModule)iEnum.Value;
        clsNode.AppendChild(clsDocument.ImportNode(clsModule.toXml(), true));
      }
      return clsNode;
    }

    /// <summary>
    /// XML形式を、パッケージクラスに格納
    /// </summary>
    new public void setProperty(XmlNode clsData)
    {
      // Ignores any node not named package; String.Compare here is case-sensitive.
      if (String.Compare(clsData.Name, cPACKAGE_TAG) == 0) {
        base.setProperty(clsData);

        _hstModules.Clear();
        MTModule clsModule;
        foreach (XmlNode clsNode in clsData.ChildNodes) {
          if (String.Compare(clsNode.Name, cAUTO_DL_TAG) == 0) {
            // Goes through the intAutoDownload setter, so a number other than 0 or 1 throws, and a
            // valid one raises evtChangeData.
            intAutoDownload = int.Parse(clsNode.InnerText);
          }
          if (string.Compare(clsNode.Name, cMODULE_TAG) == 0) {
            clsModule = new MTModule();
            clsModule.setProperty(clsNode);
            // Unlike addModule, Hashtable.Add throws ArgumentException when two module elements
            // share a version, and no event is raised for each loaded module.
            _hstModules.Add(clsModule.strVersion, clsModule);
            clsModule.evtChangeData += new MTModule.ChangeEventHandler(changeModuleData);
          }
        }
      }
    }

    /// <summary>
    /// モジュールのデータ更新通知
    /// </summary>
    /// <param name="sender">イベント発生元の配布モジュールクラス</param>
    /// <param name="e">イベント情報</param>
    public bool changeModuleData(Object sender, EventArgs e)
    {
      // Module events that arrive during the publish methods are dropped but reported as handled
      // with true.
      if (!blnEvent) {
        MTModule clsModule = (MTModule)sender;
        return OnChangeData(clsModule);
      }
      return true;
    }

    public event ChangeEventHandler evtChangeData;
    /// <summary>
    /// Returns false when nothing is subscribed, and otherwise the handler's result. The sender
    /// passed on is an UpdateModule carrying the module, which may be null, and this package.
    /// </summary>
    protected virtual bool OnChangeData(MTModule clsModule)
    {
      if (evtChangeData != null) {
        UpdateModule clsInfo = new UpdateModule();
        clsInfo.upModule = clsModule;
        clsInfo.upPackage = this;
        return evtChangeData(clsInfo, EventArgs.Empty);
      }
      return false;
    }
  }

  /// <summary>
  /// カテゴリークラス
  /// </summary>
  public class MTCategory : MTPackage
  {
    /// <summary>
    /// Declared with new, so it runs only through an MTCategory-typed reference, and
    /// PackageBase.setProperty sets the base property without reaching it. For the two names below,
    /// the target groups are reset to Authors and Transcriptionists, each with a null value.
    /// </summary>
    new public string strName
    {
      get { return base.strName; }
      set {
        base.strName = value;
        if (value == MTPackage.cDSS_PLAYER || value == MTPackage.cODMS_DT_MODULE) {
          hstTargetPublishGroup.Clear();
          hstTargetPublishGroup.Add(MTPackage.cAUTHORS, null);
          hstTargetPublishGroup.Add(MTPackage.cTRANSCRIPTS, null);
        }
      }
    }
  }
}
