/*
 * Process-wide logger over the Windows Application event log. The static instance is built on
 * first use and registers the RepositoryService source on the local machine when it is missing. It
 * exposes three writers, for error, warning and information entries, which share one EventLog.
 * OutputLevel hands a single level to all three writers at once, and it starts at Error.
 */
using System.Diagnostics;

namespace Minoza.DSS.RepositoryService.Core.Log
{
    class RSLog
    {
        private const string logName = "Application";
        private const string machineName = ".";
        private const string source = "RepositoryService";

        private readonly EventLog eventLog;

        internal readonly EventLogWriter Error;
        internal readonly EventLogWriter Warning;
        internal readonly EventLogWriter Information;

        private static RSLog singleInstance = new RSLog();

        internal static RSLog Instance
        {
            get { return singleInstance; }
        }

        private LogLevel level = LogLevel.None;
        private LogLevel defaultOutputLevel = LogLevel.Error;

        private RSLog()
        {
            if (!EventLog.SourceExists(source, machineName))
            {
                EventSourceCreationData sourceData = new EventSourceCreationData(source, logName);
                EventLog.CreateEventSource(sourceData);
            }

            eventLog = new EventLog(logName, machineName, source);
            Error = new EventLogWriter(eventLog, LogLevel.Error, EventLogEntryType.Error);
            Warning = new EventLogWriter(eventLog, LogLevel.Warn, EventLogEntryType.Warning);
            Information = new EventLogWriter(eventLog, LogLevel.Info, EventLogEntryType.Information);

            // Goes through the setter so that each writer receives the level, not only the field.
            this.OutputLevel = defaultOutputLevel;
        }

        internal LogLevel OutputLevel
        {
            set
            {
                this.level = value;
                this.Error.OutputLevel = this.level;
                this.Warning.OutputLevel = this.level;
                this.Information.OutputLevel = this.level;
            }
        }

    }
}
