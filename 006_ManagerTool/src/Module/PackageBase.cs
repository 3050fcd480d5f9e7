/*
 * Base for package classes. It holds a name, a base URL and a table of ModuleBase objects,
 * compares two packages field by field, and reads and writes the name and base_url attributes of a
 * package XML element. The name ODMS R6 DM/TM is written as Dictation Management System R6 and
 * mapped back when read, so it survives a round trip.
 */
using System;
using System.Collections;
using System.Xml;

namespace ManagerTool.Module
{
  /// <summary>
  /// Packageクラスの基底クラス
  /// </summary>
  public class PackageBase
  {
    private const string cPACKAGE_TAG     = "package";
    private const string cNAME_NAME       = "name";
    private const string cBASE_URL_NAME   = "base_url";
    private const string cDSS_TREE_NAME_R6 = "ODMS R6 DM/TM";      //一時的なCWS配布リストでの処理方法
    private const string cPACKAGE_NAME_R6 = "Dictation Management System R6";
        
    /// <summary>
    /// 配布パッケージ名
    /// </summary>
    public string strName
    {
      get { return _strName; }
      set { _strName = value; }
    }
    private string _strName;
    /// <summary>
    /// ベースURL
    /// </summary>
    public string strBaseUrl
    {
      get { return _strBaseUrl; }
      set { _strBaseUrl = value; }
    }
    private string _strBaseUrl;
    /// <summary>
    /// モジュール群
    /// </summary>
    public virtual Hashtable hstModules
    {
      get { return _hstModules; }
      set { _hstModules = value; }
    }
    private Hashtable _hstModules = new Hashtable();

    /// <summary>
    /// クラスが持つプロパティを比較して一致しているかをチェック
    /// </summary>
    /// <param name="clsPackage">比較対象クラス</param>
    /// <returns>true=一致 false=不一致</returns>
    public bool compareTo(PackageBase clsPackage)
    {
      // Returns false at the first difference found, checked in this order: name, URL, module
      // count, a key missing from the other table, then ModuleBase.compareTo failing for a module.
      if (strName.CompareTo(clsPackage.strName) != 0) return false;
      if (strBaseUrl.CompareTo(clsPackage.strBaseUrl) != 0) return false;
      if (hstModules.Count != clsPackage.hstModules.Count) return false;
      IDictionaryEnumerator enumBase = hstModules.GetEnumerator();
      while (enumBase.MoveNext()) {
        if (! clsPackage.hstModules.ContainsKey(enumBase.Key)) return false;
        ModuleBase clsBase = (ModuleBase)enumBase.Value;
        ModuleBase clsModule = (ModuleBase)clsPackage.hstModules[enumBase.Key];
        if (! clsBase.compareTo(clsModule)) return false;
      }
      return true;
    }

    /// <summary>
    /// PackageBaseクラスをXML形式に変換
    /// </summary>
    /// <returns>XMLデータ</returns>
    public XmlNode toXml()
    {
      // The returned element belongs to this new document, which callers such as MTPackage.toXml
      // reach through OwnerDocument.
      XmlDocument clsDocument = new XmlDocument();
      XmlElement clsNode = clsDocument.CreateElement(cPACKAGE_TAG);
      if (cDSS_TREE_NAME_R6 == strName) { //一時的なCWS配布リストでの処理方法
        clsNode.SetAttribute(cNAME_NAME, cPACKAGE_NAME_R6);
      } else {
        clsNode.SetAttribute(cNAME_NAME, strName);
      }
      clsNode.SetAttribute(cBASE_URL_NAME, strBaseUrl);
      clsDocument.AppendChild(clsNode);
      // Reads the private field, not the virtual hstModules, so a derived override of that
      // property is not written here.
      IDictionaryEnumerator iEnum = _hstModules.GetEnumerator();
      while (iEnum.MoveNext()) {
        ModuleBase clsModule = (ModuleBase)iEnum.Value;
        clsNode.AppendChild(clsDocument.ImportNode(clsModule.toXml(), true));
      }
      return clsNode;
    }

    /// <summary>
    /// XML形式からPackageBaseクラスに変換
    /// </summary>
    public void setProperty(XmlNode clsData)
    {
      // Reads only the name and base_url attributes; module elements are read by derived classes
      // such as MTPackage.
      XmlNode clsNode = clsData.Attributes.GetNamedItem(cNAME_NAME);
      if (clsNode.Value == cPACKAGE_NAME_R6) {
        strName = cDSS_TREE_NAME_R6;  //一時的なCWS配布リストでの処理方法
      } else {
        strName = clsNode.Value;
      }
      XmlNode clsElement = clsData.Attributes.GetNamedItem(cBASE_URL_NAME);
      strBaseUrl = clsElement.Value;
    }
  }
}
