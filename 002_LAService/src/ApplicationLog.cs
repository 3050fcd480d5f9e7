using System;
using System.Diagnostics;

namespace LAService
{
    /// <summary>
    /// All entries go to the Windows Application log under source LAService; every public method
    /// ends in LogWrite.
    /// </summary>
    static class ApplicationLog
    {
        private const string _cLogType = "Application";
        private const string _cAppName = "LAService";

        /// <summary>
        /// クラス名
        /// </summary>
        public const string cClassLAService = "LAService";
        /// <summary>
        /// Names meant for the first argument of Error; callers also pass literal names directly.
        /// </summary>
        public const string cClassLAControl = "LAControlThread";
        public const string cClassLAReceiveChild = "LAReceiveChild";
        public const string cClassLAReceive = "LAReceiverThread";
        public const string cClassLASend = "LASenderThread";
        public const string cClassLAQuery = "LAQueryThread";
        public const string cClassLAQueue = "LAQueue";

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public const string cMemoryErrorMessage = "Memory Allocate Error";
        /// <summary>
        /// Fixed texts for the second argument of Error.
        /// </summary>
        public const string cThreadErrorMessage = "Thread Start Error";
        public const string cLicenseKeyErrorMessage = "License Key Error";
        public const string cAddAccountErrorMessage = "Not Add AcountXML";
        public const string cDelAccountErrorMessage = "Not Delete AccountXML";
        public const string cUpdateAccoutErrorMessage = "Not Update AccountXML";
        public const string cUpdateLicenseErrorMessage = "Not Update LicenseXML";
        public const string cReadLicenseXMLErrorMessage = "Not Read LicenseXML";
        public const string cReadAccountXMLErrorMessage = "Not Read AccountXML";
        public const string cHTTPAcceptErrorMessage = "Accept Error";
        public const string cHTTPSocketErrorMessage = "Socket Error";
        public const string cHTTPListenerErrorMessage = "Listener Error";
        public const string cHTTPRecvErrorMessage = "Receive Error";
        public const string cHTTPSendErrorMessage = "Send Error";
        public const string cHTTPRecvFormatErrorMessage = "Receive Data Format Error";
        public const string cDllLoadErrorMessage = "DLL Load Error";
        public const string cRegistReadErrorMessage = "Registry Read Error";

        private const string cServiceStartMessage = "Start";
        private const string cServiceStopMessage = "Stop";
        private const string cServiceErrorMessage = "Error：{0}\n\n{1}";
        private const string cServiceSendPublish = "Send\n\n{0}";
        private const string cServiceRecvPublish = "Receive\n\n{0}";

        /// <summary>
        /// イベントログ（アプリケーション）へのログ記録処理
        /// </summary>
        /// <remarks>
        /// ソース名は「LAService」固定 
        /// </remarks>
        private static void LogWrite(string strComment, EventLogEntryType IconTypeEnum)
        {
            try
            {
                // Each call builds and disposes its own EventLog, so no instance is shared between
                // the threads that log.
                EventLog objEventLog = new EventLog();
                objEventLog.Log = _cLogType;
                objEventLog.Source = _cAppName;
                // Under a source not yet registered, WriteEntry tries to create it, which needs
                // administrative rights. That, or an over-long message, throws, and the entry is
                // lost without trace.
                objEventLog.WriteEntry(_cAppName + " " + strComment, IconTypeEnum);
                objEventLog.Dispose();
            }
            catch (Exception)
            {
                // エラーは握りつぶす。ログを残せなくても止めない。
            }
        }

        public static void AppStart()
        {
            LogWrite(cServiceStartMessage, EventLogEntryType.Information);
        }

        public static void AppStop()
        {
            LogWrite(cServiceStopMessage, EventLogEntryType.Information);
        }

        public static void Error(String strFuncName, String strContents)
        {
            // Error("LAReceiverThread", cHTTPAcceptErrorMessage) writes "LAService
            // Error：LAReceiverThread", a blank line, then "Accept Error".
            LogWrite(String.Format(cServiceErrorMessage, strFuncName, strContents), EventLogEntryType.Error);
        }

        public static void LogSendCommand(String strContents)
        {
            // Whole request and response bodies are logged as Information entries.
            LogWrite(String.Format(cServiceSendPublish, strContents), EventLogEntryType.Information);
        }

        public static void LogReceiveCommand(String strContents)
        {
            LogWrite(String.Format(cServiceRecvPublish, strContents), EventLogEntryType.Information);
        }
    }
}
