// Stand-in for the maker's logging library SOLLATRA.SOLLATRALogger: the same file logger as DSS.DSSLogger
// (FileLogger.cs) under its other name. Only the members 006_ManagerTool calls.
using System;

namespace SOLLATRA.SOLLATRALogger
{
    /// <summary>The program parts that write a log; each has its own file.</summary>
    public enum ComponentType
    {
        ManagerTool,
    }

    /// <summary>The same calls as DSS.DSSLogger.IDssLog.</summary>
    public interface ISollatraLog : DSS.DSSLogger.IDssLog
    {
    }

    public static class LogManager
    {
        /// <summary>The logger of a component; it writes to the same file as DSS.DSSLogger's logger of that name.</summary>
        public static ISollatraLog GetFileLogger(ComponentType enComponent)
        {
            return DSS.DSSLogger.FileLogger.Get(enComponent.ToString());
        }
    }
}
