/*
 * Downloads an update file from a target URI to a local path, or reuses the file if one already
 * exists there. Download checks the path first. When a file is present, it skips the network and
 * raises ProgressNoDL_InitEvent at 100 percent, waits one second, then raises
 * ProgressNoDL_FinishedEvent with the same arguments. Otherwise it defers to the base Downloader.
 */
using System;
using com.pelnotia.Update;
using System.IO;
using System.Threading;

namespace ManagerTool.Update {
    public class MTManagerToolUpdateDownloader : Downloader {

        /// <summary>
        /// 다운로드 파일을 경로
        /// </summary>
        private string _DownloadFilePath;
        public string DownloadFilePath {
            get { return _DownloadFilePath; }
            set { _DownloadFilePath = value; }
        }

        private string _TargetUri;
        public string TargetUri {
            get { return _TargetUri; }
            set { _TargetUri = value; }
        }

        /// <summary>
        /// 쓰레드 초기화 이벤트를 던짐
        /// </summary>
        public event DownloadEventHandler ProgressNoDL_InitEvent;

        /// <summary>
        /// 쓰레드 완료/종료 이벤트를 던짐
        /// </summary>
        public event DownloadEventHandler ProgressNoDL_FinishedEvent;

        #region public void MTManagerToolUpdateDownloader() // Constructor
        private MTManagerToolUpdateDownloader() {
        }
        /// <summary>
        /// An empty URI is rejected but an empty path is accepted. File.Exists returns false for an
        /// empty path, so Download then takes the base download route.
        /// </summary>
        public MTManagerToolUpdateDownloader(string strTargetUri, string clsDownloadPath) {
            if (String.IsNullOrEmpty(strTargetUri)) {
                throw new ArgumentNullException("strTargetUri");
            }
            if (clsDownloadPath == null) {
                throw new ArgumentNullException("clsDownloadPath");
            }

            _TargetUri = strTargetUri;
            _DownloadFilePath = clsDownloadPath;
        }
        #endregion public void MTManagerToolUpdateDownloader() // Constructor

        public void Download() {
            if (File.Exists(_DownloadFilePath.ToString())) {
                UseDownloadedFile(_TargetUri, _DownloadFilePath.ToString());
            } else {
                base.Download(_TargetUri, _DownloadFilePath.ToString());
            }
        }

        /// <summary>
        /// 이미 target에 대한 파일이 다운로드가 되어있을 경우 그 파일을 이용함.
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="filePath"></param>
        private void UseDownloadedFile(string requestUri, string filePath) {
            // new Uri throws UriFormatException for a relative or malformed string, before either
            // event fires.
            Uri destinationUri = new Uri(requestUri);

            DownloadEventArgs downloadArg = new DownloadEventArgs(destinationUri, filePath);
            if (this.ProgressNoDL_InitEvent != null) {
                // Percentage is set only when an init subscriber exists. The finished event
                // receives this same object, so it sees the value set here only in that case.
                downloadArg.Percentage = 100;
                this.ProgressNoDL_InitEvent(this, downloadArg);
            }

            // Blocks the calling thread for one second whether or not anyone subscribes.
            Thread.Sleep(1000);

            if (this.ProgressNoDL_FinishedEvent != null) {
                this.ProgressNoDL_FinishedEvent(this, downloadArg);
            }
        }
    }
}
