/*
 * Answers the get_updater_repository request. Execute reads the updater repository root path from
 * RepositoryManager's singleton into a field. GetResponseBody then wraps that path, the executed
 * version and the numeric result code in an XML reply. Execute must run first; until then the path
 * is unset and the result field still holds Error_Global.
 */
using System.Text;
using Minoza.DSS.RepositoryService.Core.Util;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Data;
using Minoza.DSS.RepositoryService.Core.Repository;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    internal class CommandGetUpdaterRepository : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;

        string strUpdaterFullPath;
        private CommandResult result = CommandResult.Error_Global;


        internal CommandGetUpdaterRepository(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // The version echoed in the reply is whatever CommandUtil decides from the client's
            // requested version and the supported version 1.
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            strUpdaterFullPath = RepositoryManager.Instance.UpdaterRepositoryRootPath;
            if (!string.IsNullOrEmpty(strUpdaterFullPath))
            {
                this.result = CommandResult.Success;
            }
            else
            {
                // A missing root path is not treated as an error: the reply reports
                // Success_NoTarget in place of Success.
                this.result = CommandResult.Success_NoTarget;
            }
        }

        public CommandResult GetResult()
        {
            return this.result;
        }

        public string GetResponseBody()
        {
            StringBuilder sbMsgBody = new StringBuilder();
            sbMsgBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sbMsgBody.AppendLine("<repo_service>");
            sbMsgBody.AppendLine("  <response command=\"get_updater_repository\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sbMsgBody.AppendLine("  <data>");
            sbMsgBody.AppendLine("    <path>" + XmlUtil.Esc(strUpdaterFullPath) + "</path>");
            sbMsgBody.AppendLine("  </data>");
            // Format "D" writes the result as its decimal enum value rather than its name.
            sbMsgBody.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sbMsgBody.AppendLine("</repo_service>");
            return sbMsgBody.ToString();
        }
    }
}
