/*
 * Log severities in rising order; None uses Int32.MaxValue, so it is above every other level.
 */
using System;

namespace Minoza.DSS.RepositoryService.Core.Log
{
    internal enum LogLevel
    {
        Info = 10,
        Warn = 20,
        Error = 30,
        None = Int32.MaxValue
    }
}
