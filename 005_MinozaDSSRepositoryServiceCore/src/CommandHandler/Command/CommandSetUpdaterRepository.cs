/*
 * Handles the set_updater_repository command. The constructor fixes the version to run, Execute
 * reads the path parameter and hands it to RepositoryManager, and GetResponseBody returns the path
 * and the numeric result as XML. Call Execute first; before it the result is Error_Global and the
 * path is null.
 */
using System.Text;

using CommandUtil = Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using RepositoryHelper = Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    class CommandSetUpdaterRepository : IRepositoryServiceCommand
    {
        #region Implementation of IRepositoryServiceCommand

        public void Execute()
        {
            // 1. Check the parameters
            if (this.CheckParameters())
            {
                // The return value of the change call is ignored, so the command reports Success
                // whenever the path parameter could be read, whatever the repository does with it.
                RepositoryHelper.RepositoryManager.Instance.ChangeUpdaterRepositoryRootPath(this.updaterRepositoryPath);
                this.result = CommandResult.Success;
            }
            else
            {
                result = CommandResult.Error_InvalidParameter;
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
            sb.AppendLine(
                "  <response command=\"set_updater_repository\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) +
                "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <path>" + XmlUtil.Esc(this.updaterRepositoryPath) + "</path>");
            sb.AppendLine("  </data>");
            sb.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }

        #endregion
        private const int supportedVersion = 1;
        private int executeVersion;
        CommandParameters commandParameters;

        private string updaterRepositoryPath;

        private CommandResult result = CommandResult.Error_Global;

        internal CommandSetUpdaterRepository(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // The smaller of the requested and supported versions runs, so a request for version 2
            // runs as version 1.
            this.executeVersion = CommandUtil.CommandUtil.DecideExecuteVersion(requestedVersion, CommandSetUpdaterRepository.supportedVersion);
        }

        private bool CheckParameters()
        {
            // Versions below 1 never read the path and end as Error_InvalidParameter.
            if (this.executeVersion == supportedVersion)
            {
                try
                {
                    this.updaterRepositoryPath = this.commandParameters.GetValueString("path");
                }
                catch
                {
                    this.result = CommandResult.Error_InvalidParameter;
                    return false;
                }

                return true;
            }
            return false;
        }
    }
}
