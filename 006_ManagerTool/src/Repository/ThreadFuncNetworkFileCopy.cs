using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// This class is a thread class for network file copy.
    /// </summary>
    public class ThreadFuncNetworkFileCopy    
    {
        /// <summary>
        /// Set only by the public constructor; the protected one leaves both paths null.
        /// </summary>
        private String _strSrcFile;
        private String _strDstFile;
        private Exception ex = null;

        /// <summary>
        /// 스레드에서 NetworkCopy 과정에서 Exception 이 발생할 경우 외부에서 Exception 정보를 참조하기
        /// 위해 이 프로퍼티를 이용할 수 있다.
        /// </summary>
        public Exception ExceptionDetail
        {
            get { return ex; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        protected ThreadFuncNetworkFileCopy()
        {

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="strSrcFile">source file name with network UNC format.</param>
        /// <param name="strDstFile">target file name with network UNC format.</param>
        public ThreadFuncNetworkFileCopy(String strSrcFile, String strDstFile)
        {
            this._strSrcFile = strSrcFile;
            this._strDstFile = strDstFile;
        }

        /// <summary>
        /// => Thread function
        /// 
        /// actual method to call MTRepositoryManager.NetworkFileCopy method
        /// </summary>
        public void NetworkFileCopy()
        {
            // Runs on a worker thread, so every exception from the copy is caught here; an
            // uncaught one would end the process instead of being recorded.
            try
            {
                MTRepositoryManager.NetworkFileCopy(_strSrcFile, _strDstFile);   
            }
            catch (Exception e)
            {
                // Stored so the owner can read ExceptionDetail once the thread has finished; the
                // exception is not rethrown, so a failed copy ends the thread normally and
                // ExceptionDetail staying null means no failure was caught.
                this.ex = e;

                // Both paths go into the log message so a failed copy can be traced to its source
                // and target without the caller's context.
                String strMsg = String.Format("src[{0}], dst[{1}]", _strSrcFile, _strDstFile);

                DSS.DSSLogger.IDssLog clsLog = DSS.DSSLogger.LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.SystemConfigurationProgram);
                clsLog.Error("ThreadFuncNetworkFileCopy", "NetworkFileCopy", strMsg, e);
            }
        }
    }
}
