/*
 * Exception that carries an optional file path along with an inner exception. Constructors that
 * take no path store an empty string.
 */
using System;

namespace ManagerTool.Update {
  /// <summary>
  /// 取得対象のnetupdate.xmlがversion.txtのパスが不当な生時にスローされる例外クラス
  /// </summary>
  class MTNetUpdateXMLGetException : Exception {
    private string _strFilePath;

    public string FilePath { get { return this._strFilePath; } }

    public MTNetUpdateXMLGetException() : base() {
      this._strFilePath = string.Empty;
    }

    /// <summary>
    /// Passing a null message makes Exception supply its default message text.
    /// </summary>
    public MTNetUpdateXMLGetException(Exception ex)
      : base(null, ex) {
      this._strFilePath = string.Empty;
    }

    public MTNetUpdateXMLGetException(Exception ex, string strFilePath)
      : base(null, ex) {
        this._strFilePath = strFilePath;
    }

    public MTNetUpdateXMLGetException(string strFilePath) {
      this._strFilePath = strFilePath;
    }
  }
}
