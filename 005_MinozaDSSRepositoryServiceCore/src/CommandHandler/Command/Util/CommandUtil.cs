using System;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util
{
    //
    // Helper functions shared by the commands
    //
    static class CommandUtil
    {
        /// <summary>
        /// Choose a version to be executed between requestedVersion and supportedVersion.Returns smaller among them.
        /// </summary>
        /// <param name="requestedVersion">The version of command request.</param>
        /// <param name="supportedVersion">Supported Version.</param>
        /// <returns>Executed Version.</returns>
        internal static int DecideExecuteVersion(int requestedVersion, int supportedVersion)
        {
            int executeVersion = 0;
            
            // Result is min(requestedVersion, supportedVersion). Requested 3 with supported 1
            // gives 1. Requested 0 gives 0, and callers comparing against 1 then reject it.
            if (requestedVersion <= supportedVersion)
            {
                executeVersion = requestedVersion;
            }
            else
            {
                executeVersion = supportedVersion;
            }

            return executeVersion;
        }
    }
}
