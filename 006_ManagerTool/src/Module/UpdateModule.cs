/*
 * Pairs a package record with a module record for a single update. Both fields start as new empty
 * instances, so the properties are non-null until a caller assigns null.
 */
namespace ManagerTool.Module {
  //------------------------------------------------------------------------
  // 更新情報
  //  パッケージ情報＋モジュール情報
  //------------------------------------------------------------------------
  public class UpdateModule {
    public MTPackage upPackage {
      get { return _package; }
      set { _package = value; }
    }

    public MTModule upModule {
      get { return _module; }
      set { _module = value; }
    }

    private MTPackage _package = new MTPackage();
    private MTModule _module = new MTModule();

    public UpdateModule() {
    }
  }
}
