// Stand-in for the maker's logging library DSS.DSSLogger (and, through SollatraLogger.cs, SOLLATRA.SOLLATRALogger):
// LogManager.GetFileLogger(component) hands out a logger that appends one line per call to a log file of that
// component. Only the members 006_ManagerTool calls.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace DSS.DSSLogger
{
    /// <summary>The program parts that write a log; each has its own file.</summary>
    public enum ComponentType
    {
        AUTO_UPDATER,
        ManagerTool,
        NET,
        ODMSAppInstall,
        ODMSService,
        OptionManager,
        SystemConfigurationProgram,
        TELF_USER_DEFINE_00,
        TOOL,
    }

    /// <summary>Log calls: class name, method name, then the message (a format with its arguments, or with an exception).</summary>
    public interface IDssLog
    {
        void Fatal(string strClass, string strMethod, string strMessage);
        void Fatal(string strClass, string strMethod, string strMessage, Exception ex);
        void Fatal(string strClass, string strMethod, string strFormat, params object[] args);
        void Error(string strClass, string strMethod, string strMessage);
        void Error(string strClass, string strMethod, string strMessage, Exception ex);
        void Error(string strClass, string strMethod, string strFormat, params object[] args);
        void Warn(string strClass, string strMethod, string strMessage);
        void Warn(string strClass, string strMethod, string strMessage, Exception ex);
        void Warn(string strClass, string strMethod, string strFormat, params object[] args);
        void Info(string strClass, string strMethod, string strMessage);
        void Info(string strClass, string strMethod, string strMessage, Exception ex);
        void Info(string strClass, string strMethod, string strFormat, params object[] args);
    }

    public static class LogManager
    {
        /// <summary>The logger of a component; it writes to &lt;log folder&gt;/&lt;component&gt;.log.</summary>
        public static IDssLog GetFileLogger(ComponentType enComponent)
        {
            return FileLogger.Get(enComponent.ToString());
        }
    }

    /// <summary>
    /// Appends "time [LEVEL] (thread) Class.Method: message" lines to one file per component. The folder is
    /// LocalApplicationData/Minoza/DSSLog. A logger never throws: a line that cannot be written is dropped.
    /// </summary>
    internal sealed class FileLogger : IDssLog, SOLLATRA.SOLLATRALogger.ISollatraLog
    {
        private static readonly System.Collections.Generic.Dictionary<string, FileLogger> s_loggers =
            new System.Collections.Generic.Dictionary<string, FileLogger>();
        private static readonly object s_fileLock = new object();

        private readonly string _strPath;

        private FileLogger(string strPath)
        {
            _strPath = strPath;
        }

        internal static string LogFolder
        {
            get
            {
                return Path.Combine(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minoza"), "DSSLog");
            }
        }

        internal static FileLogger Get(string strComponent)
        {
            lock (s_loggers)
            {
                FileLogger logger;
                if (!s_loggers.TryGetValue(strComponent, out logger))
                {
                    logger = new FileLogger(Path.Combine(LogFolder, strComponent + ".log"));
                    s_loggers.Add(strComponent, logger);
                }
                return logger;
            }
        }

        private void Write(string strLevel, string strClass, string strMethod, string strMessage, Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            sb.Append(" [").Append(strLevel).Append("] (").Append(Thread.CurrentThread.ManagedThreadId).Append(") ");
            sb.Append(strClass).Append('.').Append(strMethod).Append(": ").Append(strMessage);
            if (ex != null)
            {
                sb.Append(Environment.NewLine).Append(ex.ToString());
            }
            sb.Append(Environment.NewLine);
            try
            {
                lock (s_fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_strPath));
                    File.AppendAllText(_strPath, sb.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // a log line must never break the caller
            }
        }

        private static string Format(string strFormat, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return strFormat;
            }
            try
            {
                return string.Format(strFormat, args);
            }
            catch (FormatException)
            {
                return strFormat + " " + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
            }
        }

        public void Fatal(string strClass, string strMethod, string strMessage) { Write("FATAL", strClass, strMethod, strMessage, null); }
        public void Fatal(string strClass, string strMethod, string strMessage, Exception ex) { Write("FATAL", strClass, strMethod, strMessage, ex); }
        public void Fatal(string strClass, string strMethod, string strFormat, params object[] args) { Write("FATAL", strClass, strMethod, Format(strFormat, args), null); }
        public void Error(string strClass, string strMethod, string strMessage) { Write("ERROR", strClass, strMethod, strMessage, null); }
        public void Error(string strClass, string strMethod, string strMessage, Exception ex) { Write("ERROR", strClass, strMethod, strMessage, ex); }
        public void Error(string strClass, string strMethod, string strFormat, params object[] args) { Write("ERROR", strClass, strMethod, Format(strFormat, args), null); }
        public void Warn(string strClass, string strMethod, string strMessage) { Write("WARN", strClass, strMethod, strMessage, null); }
        public void Warn(string strClass, string strMethod, string strMessage, Exception ex) { Write("WARN", strClass, strMethod, strMessage, ex); }
        public void Warn(string strClass, string strMethod, string strFormat, params object[] args) { Write("WARN", strClass, strMethod, Format(strFormat, args), null); }
        public void Info(string strClass, string strMethod, string strMessage) { Write("INFO", strClass, strMethod, strMessage, null); }
        public void Info(string strClass, string strMethod, string strMessage, Exception ex) { Write("INFO", strClass, strMethod, strMessage, ex); }
        public void Info(string strClass, string strMethod, string strFormat, params object[] args) { Write("INFO", strClass, strMethod, Format(strFormat, args), null); }
    }
}
