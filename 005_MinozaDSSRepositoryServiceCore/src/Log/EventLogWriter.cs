/*
 * Writes text to a Windows event log under one fixed entry type, filtered by level. Each Write
 * overload turns its input into text and hands it to WriteEntry, which drops any failure. Inputs
 * are a plain message, a format string, an exception chain, or an RSInternalError alone or with an
 * exception or file name. The level of the next message is set through OutputLevel beforehand and
 * stays until set again. Only the two overloads that pair an error with an exception or file name
 * use the error's number as event ID; all others use 0.
 */
using System;
using System.Diagnostics;
using System.Text;
using Minoza.DSS.RepositoryService.Core.Common;

namespace Minoza.DSS.RepositoryService.Core.Log
{
    internal class EventLogWriter
    {
        private EventLog eventLog;
        private EventLogEntryType entryType;

        private LogLevel settingLevel = LogLevel.None;
        private LogLevel outputLevel = LogLevel.None;


        internal EventLogWriter(EventLog eLog, LogLevel lvl, EventLogEntryType entry)
        {
            this.eventLog = eLog;
            this.settingLevel = lvl;
            this.entryType = entry;
        }


        internal LogLevel OutputLevel
        {
            set { this.outputLevel = value; }
        }

        internal void Write(String msg)
        {
            // A message passes when outputLevel is less than or equal to settingLevel in enum
            // order. A message tagged with the writer's own level is therefore always written.
            if (this.outputLevel <= this.settingLevel)
            {
                this.WriteEntry(msg, 0);
            }
        }

        internal void Write(Exception ex)
        {
            if (this.outputLevel <= this.settingLevel)
            {
                String msg = Format(ex, 0);
                this.WriteEntry(msg, 0);
            }
        }

        internal void Write(RSInternalError err)
        {
            if (this.outputLevel <= this.settingLevel)
            {
                String msg = Format(err);
                this.WriteEntry(msg, 0);
            }
        }

        internal void Write(RSInternalError err, Exception ex)
        {
            if (this.outputLevel <= this.settingLevel)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Format(err));
                sb.AppendLine();
                sb.AppendLine(Format(ex, 0));
                String msg = sb.ToString();
                this.WriteEntry(msg, (int)err);
            }
        }

        internal void Write(RSInternalError err, String fileName)
        {
            if (this.outputLevel <= this.settingLevel)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Format(err));
                sb.AppendLine();
                // The file name is passed as an argument, not as the format, so any braces in it
                // print as they are. The line reads as a tab, then [Invalid profile], then the
                // name.
                sb.AppendLine(Format("\t[Invalid profile] {0}", fileName));
                String msg = sb.ToString();
                this.WriteEntry(msg, (int)err);
            }
        }

        internal void Write(String format, params object[] args)
        {
            if (this.outputLevel <= this.settingLevel)
            {
                // Only WriteEntry catches exceptions, so a format string whose placeholders do not
                // match args throws a FormatException out of this call.
                String msg = Format(format, args);
                this.WriteEntry(msg, 0);
            }
        }

        private void WriteEntry(String msg, int eventID)
        {
            // Any failure from the event log is swallowed, so logging never breaks the caller.
            // With no event log the message is simply dropped.
            try
            {
                if (this.eventLog != null)
                {
                    this.eventLog.WriteEntry(msg, this.entryType, eventID);
                }
            }
            catch
            {
            }
        }

        private static String Format(Exception ex, int indent)
        {
            String indentString = "";
            // Builds one tab per indent level: the outer exception gets none, its inner exception
            // one tab, the next inner exception two.
            for (int idx = 0; idx < indent; idx++)
            {
                indentString += "\t";
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(indentString + "[Exception:Message] " + ex.Message);
            sb.AppendLine(indentString + "[Exception:Source] " + ex.Source);
            sb.AppendLine(indentString + "[Exception:StackTrace] " + ex.StackTrace);
            if (ex.TargetSite != null)
            {
                sb.AppendLine(indentString + "[Exception:TargetSite.Module] " + ex.TargetSite.Module);
                if (ex.TargetSite.DeclaringType != null)
                {
                    sb.AppendLine(indentString + "[Exception:TargetSite.DeclaringType] " + ex.TargetSite.DeclaringType.FullName);
                }
                sb.AppendLine(indentString + "[Exception:TargetSite.Name] " + ex.TargetSite.Name);
            }

            Exception innerException = ex.InnerException;
            if (innerException != null)
            {
                // Recursion follows the whole InnerException chain, each level one tab deeper.
                sb.AppendLine(Format(innerException, ++indent));
            }

            return sb.ToString();
        }

        private static String Format(RSInternalError err)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Internal Error");
            // Gives the decimal value, then " : ", then the enum name. A value with no name shows
            // its number on both sides.
            sb.AppendLine(err.ToString("D") + " : " + err);
            return sb.ToString();
        }

        private static String Format(String format, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(format, args);
            return sb.ToString();
        }

    }
}
