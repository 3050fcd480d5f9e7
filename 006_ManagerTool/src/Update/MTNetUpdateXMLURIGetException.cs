using System;

namespace ManagerTool.Update {
  /// <summary>
  /// Thrown when the update XML address cannot be read from the update service's olservice.dat.
  /// </summary>
  class MTNetUpdateXMLURIGetException : Exception {
    private string _strFilePath;

    /// <summary>The olservice.dat path that was read.</summary>
    public string FilePath { get { return this._strFilePath; } }

    public MTNetUpdateXMLURIGetException(Exception ex, string strFilePath)
      : base(null, ex) {
      this._strFilePath = strFilePath;
    }
  }
}
