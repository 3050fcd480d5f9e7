/*
 * Reports where the updater repository lives. Execute reads the root path from
 * RepositoryManagerDCM. A non-empty path yields Success, while a null or empty one yields
 * Success_NoTarget (1), which is still not an error. GetResponseBody wraps the path, the
 * negotiated version and the numeric result in a repo_service XML reply. Execute must run before
 * GetResponseBody, or the reply shows Error_Global (1000) and no path.
 */
using System.Text;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandGetUpdaterRepository : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;
        private string strUpdaterFullPath;
        /// <summary>
        /// Stays Error_Global until Execute assigns one of the two success values.
        /// </summary>
        private CommandResult result = CommandResult.Error_Global;

        internal DCMCommandGetUpdaterRepository(CommandParameters parameters, int requestedVersion)
        {
            commandParameters = parameters;
            executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            strUpdaterFullPath = RepositoryManagerDCM.Instance.UpdaterRepositoryRootPath;
            if (!string.IsNullOrEmpty (strUpdaterFullPath))
            {
                result = CommandResult.Success;
            }
            else
            {
                // An unset repository is reported as result 1 with the path left as read.
                result = CommandResult.Success_NoTarget;
            }
        }

        public CommandResult GetResult()
        {
            return result;
        }

        public string GetResponseBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <response command=\"dcm_get_updater_repository\" version=\"" + XmlUtil.Esc(executeVersion.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            // The path is escaped, so characters such as & or < in folder names cannot break the
            // XML.
            sb.AppendLine("    <path>" + XmlUtil.Esc(strUpdaterFullPath) + "</path>");
            sb.AppendLine("  </data>");
            sb.AppendLine("  <result>" + XmlUtil.Esc(GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");
            return sb.ToString();
        }
    }
}
