/*
 * Wraps a failure during a module download, keeping the original exception's message and inner
 * exception along with the target URI and, optionally, the download thread that failed.
 */
using System;

namespace ManagerTool.Update
{
    /// <summary>
    /// アップデート時のDL関連例外
    /// </summary>
    class MTUpdaterDownloadException : Exception
    {
        /// <summary>
        /// 例外の発生したダウンロードのTargetURI
        /// </summary>
        private Uri _clsTargetURI;
        /// <summary>
        /// 例外の発生したダウンロードを行ったThreadオブジェクト
        /// </summary>
        private MTModuleDownloadThread _clsDownloader;

        public Uri TargetURI
        {
            get { return _clsTargetURI; }
        }
        public MTModuleDownloadThread Downloader
        {
            get { return _clsDownloader; }
        }

        #region コンストラクタ

        /// <summary>
        /// Private, so every instance must carry a source exception and a target URI.
        /// </summary>
        private MTUpdaterDownloadException()
        {
        }

        /// <summary>
        /// ex supplies both Message and InnerException. new Uri throws UriFormatException for a
        /// relative or unparseable string, so that error replaces this one.
        /// </summary>
        public MTUpdaterDownloadException(Exception ex, string strTargetUri)
            : base(ex.Message, ex)
        {
            this._clsTargetURI = new Uri(strTargetUri);
        }
        /// <summary>
        /// Stores the given Uri as is, without parsing.
        /// </summary>
        public MTUpdaterDownloadException(Exception ex, Uri clsTargetUri)
            : base(ex.Message, ex)
        {
            this._clsTargetURI = clsTargetUri;
        }
        /// <summary>
        /// Chains to the two-argument constructor for message and URI, then records the downloader.
        /// Downloader stays null when the shorter constructors are used.
        /// </summary>
        public MTUpdaterDownloadException(Exception ex, string strTargetUri, MTModuleDownloadThread clsDownloader)
            : this(ex, strTargetUri)
        {
            this._clsDownloader = clsDownloader;
        }
        public MTUpdaterDownloadException(Exception ex, Uri clsTargetUri, MTModuleDownloadThread clsDownloader)
            : this(ex, clsTargetUri)
        {
            this._clsDownloader = clsDownloader;
        }
        #endregion
    }
}
