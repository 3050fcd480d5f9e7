using System;
using System.IO;
using System.Threading;
using ManagerTool.Module;

using com.pelnotia.Update;
using System.Net;
using System.Text;

namespace ManagerTool.Update
{
    /// <summary>
    /// Module downloader in asynchronous
    /// </summary>
    public class MTModuleDownloadThread : Downloader, IDisposable
    {
        /// <summary>
        /// A function in the State property, the behavior of the Download method (Module, Description acquisition)
        /// </summary>
        public enum DownloaderState
        {
            /// <summary>
            /// Module
            /// </summary>
            DownloadModule,

            /// <summary>
            /// Description
            /// </summary>
            DownloadDescriptionFile
        };

        /// <summary>
        /// Type of start the download in the new thread
        /// </summary>
        public enum DownloadStartType
        {
            /// <summary>
            /// Automatic Startup
            /// </summary>
            AutoStart,
            /// <summary>
            /// Manual Startup
            /// </summary>
            ManualStart
        };

        #region Member Fiels

        /// <summary>
        /// Type of start-down new thread
        /// </summary>
        private DownloadStartType _StartType = DownloadStartType.AutoStart;

        /// <summary>
        /// The method behavior of the Download
        /// </summary>
        private DownloaderState _enumState;

        /// <summary>
        /// FileInfo of the temporary file placed just before the execution of the installation
        /// </summary>
        private FileInfo _clsTmpFileInfo = null;

        /// <summary>
        /// Download location 
        /// </summary>
        private string _strURI = null;

        /// <summary>
        /// Repository information for download target
        /// </summary>
        private MTPackage _clsPackage = null;

        /// <summary>
        /// Module Information for Download Targets
        /// </summary>
        private MTModule _clsModule = null;

        /// <summary>
        /// Downloading thread 
        /// </summary>
        private Thread _clsDownloadingThread = null;

        /// <summary>
        /// Is called cancel
        /// </summary>
        private bool _CancellCalled = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of startup 
        /// </summary>
        public DownloadStartType StartType
        {
            get
            {
                return _StartType;
            }
        }

        /// <summary>
        /// Gets the method behavior of the Download
        /// </summary>
        public DownloaderState State
        {
            get
            {
                return _enumState;
            }
        }

        /// <summary>
        /// Gets the FileInfo of the temporary file placed just before the execution of the installation
        /// </summary>
        public FileInfo TmpFileInfo
        {
            get
            {
                // The constructor creates the temp file, so this already names an existing empty
                // file before any download starts.
                return _clsTmpFileInfo;
            }
        }

        /// <summary>
        /// Gets the download location
        /// </summary>
        public string URI
        {
            get
            {
                return _strURI;
            }
        }

        /// <summary>
        /// Gets the saved repository information for the download target
        /// </summary>
        public MTPackage Package
        {
            get
            {
                return _clsPackage;
            }
        }

        /// <summary>
        /// The module information to download load targets
        /// </summary>
        public MTModule Module
        {
            get
            {
                return _clsModule;
            }
        }

        /// <summary>
        /// Gets the downloading thread
        /// </summary>
        public Thread DownloadingThread
        {
            get
            {
                // Set only by startDownload; it stays null when startDownloadAndWaitForEnd is
                // used.
                return _clsDownloadingThread;
            }
        }

        /// <summary>
        /// Gets the cancel is called
        /// </summary>
        /// <value>true:キャンセルが呼ばれている場合 false:未知</value>
        public bool CancelCalled
        {
            get
            {
                // Set only by Cancel and never reset.
                return _CancellCalled;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// I disable the default constructor in order to hide the default constructor
        /// </summary>
        private MTModuleDownloadThread() { }

        /// <summary>
        /// Initializes a new instance of the MTModuleDownloadThread class to the specified settings
        /// </summary>
        /// <param name="clsPackage">Repository information</param>
        /// <param name="clsModule">Module information</param>
        /// <param name="enumState">The method behavior of the Download
        /// (Module, Description acquisition) method of DownloadThread</param>
        /// <param name="enumStartTyp">To specify whether the start manually start typing</param>
        internal MTModuleDownloadThread(MTPackage clsPackage, MTModule clsModule, DownloaderState enumState, DownloadStartType enumStartTyp)
        {
            // Validation comes before the temp file is created, so a rejected argument leaves no
            // file behind. A null clsPackage or clsModule surfaces as NullReferenceException, not
            // ArgumentNullException.
            _clsPackage = clsPackage;   // Repository information 
            _clsModule = clsModule;     // Module information 
            _enumState = enumState;     // state 
            _StartType = enumStartTyp;  // Different expressions to automatic and manual

            // Only one repository to access with the multiple thread but passing the data only
            // are not initializing the repository with new object at the constructor of the thread.

            // Pre-settings Download location
            if (string.IsNullOrEmpty(Package.strBaseUrl))
            {
                // An empty base URL is also reported as ArgumentNullException.
                throw new ArgumentNullException("clsPackage", "BaseUrl is Null or Empty");
            }
            // Configure to append a delimiter at the end if no delimiter at the end of the URL
            StringBuilder strCombineURI = new StringBuilder(Package.strBaseUrl);
            // A slash is added only when missing, e.g. "base/repo" plus "a.zip" gives
            // "base/repo/a.zip". A file name that itself starts with a slash is not trimmed.
            if (('/') != strCombineURI[strCombineURI.Length - 1])
            {
                strCombineURI.Append('/');
            }

            // State was assigned just above, so it equals enumState.
            switch (State)
            {
                case DownloaderState.DownloadModule:                 // モジュール取得
                    // モジュールファイル名が無い場合は例外
                    if (string.IsNullOrEmpty(this.Module.strFilename))
                    {
                        throw new ArgumentNullException("clsModule", "FileName is Null or Empty");
                    }
                    strCombineURI.Append(this.Module.strFilename);
                    break;

                case DownloaderState.DownloadDescriptionFile:      // 説明ファイル取得
                    // 説明ファイル名が無い場合は例外
                    if (string.IsNullOrEmpty(this.Module.strDescription))
                    {
                        throw new ArgumentNullException("clsModule", "Description is Null or Empty");
                    }
                    strCombineURI.Append(this.Module.strDescription);
                    break;

                default:                                                // 処理指定
                    // The message carries the numeric value of the unknown state.
                    throw new ArgumentOutOfRangeException("enumState", ((int)enumState).ToString());
            }
            _strURI = strCombineURI.ToString();

            // Save for File Download
            // As it is not different from a security perspective in the D:\Temp folder
            // File.GetTempFilePath() file name may leak keeping, the system will make one place randomly configured
            _clsTmpFileInfo = new FileInfo(Path.GetTempFileName());
            

            //  Register the event handler for eight events of Downloader class (Download complete, there is no data to download, the downloader for cancellation requests, etc.)
            // There is an event called when there is a download request has become
            
            // Download to forward the notification to the caller the ProgressInitEvent - Registration event handler to be called at the start
            base.ProgressInitEvent += new DownloadEventHandler(
                this.MTModuleDownloadThread_ProgressInitEvent);
            // ProgressFinishedEvent - Registration event handler to be called at the end of the process the download
            base.ProgressFinishedEvent += new DownloadEventHandler(
                this.MTModuleDownloadThread_ProgressFinishedEvent);
            // DownloadErrorEvent - Registration event handler to be called when the error that can not be recovered has occurred
            base.DownloadErrorEvent += new DownloadEventHandler(MTModuleDownloadThread_DownloadErrorEvent);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Cancel the Download
        /// </summary>
        new public void Cancel()
        {
            // The flag is set before the base cancel. The finished event that follows is then
            // reported as a cancellation rather than as an error or completion.
            _CancellCalled = true;

            //  And cancel the Download
            base.Cancel();
        }

        /// <summary>
        /// Delete the Download temporary files tree
        /// </summary>
        public void Dispose()
        {
            // Only the temp file is deleted. An UnauthorizedAccessException becomes an IOException
            // naming the file; other delete failures propagate unchanged.
            if (this._clsTmpFileInfo != null && this._clsTmpFileInfo.Exists)
            {
                // If the temporary file exists, Delete 
                if (null != _clsTmpFileInfo)
                {
                    if (_clsTmpFileInfo.Exists)
                    {
                        try
                        {
                            _clsTmpFileInfo.Delete();
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Different somehow delete the file, file, and meaningless in the path to
                            // I will to throw out the exception because it is. 
                            throw new IOException(
                                string.Format("Failed in the file delete({0})", _clsTmpFileInfo.FullName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start a new thread and call onto the Download method.
        /// Returns to the caller without waiting.
        /// </summary>
        public void startDownload()
        {
            // Throw the exception if it is not registered in all the necessary event handler
            if (null == DownloadFinishedEvent || null == DownloadErrorEvent || null == DownloadCanseledEvent)
            {
                // DownloadInitEvent is optional; the other three must have handlers. Only
                // startDownload checks this.
                throw new InvalidOperationException("The event handler is not registered.");
            }

            // Start the download
            _clsDownloadingThread = new Thread(new ThreadStart(callBaseDownloadMethod));
            _clsDownloadingThread.Name = "MTModuleDownloadThread - callBaseDownloadMethod";

            // Download part for the line so to lower the priority, so to be able to respond also pasted exe if you want to stop

            DownloadingThread.Priority = ThreadPriority.Lowest;
            // A new Thread is a foreground thread by default, so the process stays alive until the
            // download ends. Calling this again starts a second download to the same temp file and
            // replaces DownloadingThread.
            DownloadingThread.Start();
        }

        /// <summary>
        /// Start the download on a new thread and waits for the download with the End
        /// Throw an exception if there is a download error
        /// </summary>
        public void startDownloadAndWaitForEnd()
        {
            // callBaseDownloadMethod method called once at the end of the download and to leave
            callBaseDownloadMethod();
        }


        /// <summary>
        /// Call the download method of the parent class
        /// Do not specify the MaxLength
        /// </summary>
        private void callBaseDownloadMethod()
        {
            // This runs on the calling thread, so from startDownloadAndWaitForEnd it blocks until
            // Download returns. No MaxLength is passed.
            base.Download(this.URI, this.TmpFileInfo.FullName);
        }


        /// <summary>
        /// Handles download processing termination event
        /// Call the event if the termination of the event registered Module Download - canseled, download complete, error, if it has been the end of the
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Occurred event data</param>
        private void MTModuleDownloadThread_ProgressFinishedEvent(object sender, DownloadEventArgs args)
        {

            // Precedence runs in this order: cancellation, even if an exception is present; then
            // an exception; then a short download. Success is reported only if none of these
            // apply.
            if (_CancellCalled)
            {
                // Cancel call
                if (null != DownloadCanseledEvent)
                {
                    DownloadCanseledEvent(this, args);
                }
            }
            else if (null != args.Exception)
            {
                // Error Occurrence
                if (null != DownloadErrorEvent)
                {
                    DownloadErrorEvent(this, args);
                }

            }
            else if (args.MaxLength > args.CurrentLength)
            {
                // Download is not complete (if, for example, the cable was removed during the download)
                if (null != DownloadErrorEvent)
                {
                    // For example, MaxLength 1000 with CurrentLength 600 counts as a failed
                    // transfer, while equal lengths count as complete. The new args carry only
                    // target and path, so the lengths are not passed on.
                    DownloadEventArgs clsArgs = new DownloadEventArgs(
                        args.TargetUri, args.FilePath);
                    WebException clsEx = new WebException(
                        "Downloaded File Size Is Mismatch", WebExceptionStatus.ReceiveFailure);
                    clsArgs.Exception = clsEx;
                    DownloadErrorEvent(this, clsArgs);
                }
            }
            else if (null != DownloadFinishedEvent)
            {
                // Download complete
                DownloadFinishedEvent(this, args);
            }
        }


        /// <summary>
        /// Handles the download start event. 
        /// I call the Module, Download Event - Start event if registered at the start
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Occurred event data</param>
        private void MTModuleDownloadThread_ProgressInitEvent(object sender, DownloadEventArgs args)
        {
            // This relays with this object as sender rather than the base sender, so handlers can
            // reach Module and Package.
            if (null != DownloadInitEvent)
            {
                DownloadInitEvent(this, args);
            }
        }

        /// <summary>
        /// Handling Download error event
        /// It will and DownloadFinishedEvent if a problem occurs in the URI and DownloadErrorEvent, 
        /// but error as well as the DownloadFinishedEvent you can be aware that the 
        /// To suppress the DoubleCall, for you, it's waiting for the MTModuleDownloadThread_ProgressFinishedEvent
        /// </summary> 
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Occurred event data</param>
        private void MTModuleDownloadThread_DownloadErrorEvent(object sender, DownloadEventArgs args)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs at the beginning of the download
        /// </summary>
        public event DownloadEventHandler DownloadInitEvent;

        /// <summary>
        /// Occurs at the time a successful termination in the middle of the download, and all termination of the download processing
        /// </summary>
        public event DownloadEventHandler DownloadFinishedEvent;

        /// <summary>
        /// Occurs when you cancel the download
        /// </summary>
        public event DownloadEventHandler DownloadCanseledEvent;

        /// <summary>
        /// Occurs when a download error
        /// </summary>
        public event DownloadEventHandler DownloadErrorEvent;

        #endregion
    }
}
