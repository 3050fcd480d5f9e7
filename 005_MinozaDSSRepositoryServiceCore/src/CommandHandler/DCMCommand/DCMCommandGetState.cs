/*
 * Answers the dcm_get_rs_state command with a fixed Success result. Execute does no work and
 * commandParameters is stored but never read, so the reply carries only the chosen version and the
 * numeric Success code.
 */
using System.Text;

using CommandUtil = Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using RepositoryHelper = Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    class DCMCommandGetState : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;

        internal DCMCommandGetState(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // A request for version 5 is answered as version 1. A request for 0 is answered as 0
            // and still gets Success, because no version check follows.
            this.executeVersion = CommandUtil.CommandUtil.DecideExecuteVersion(requestedVersion, DCMCommandGetState.supportedVersion);
        }

        #region Implementation of IRepositoryServiceCommand

        public void Execute()
        {
           
        }

        public CommandResult GetResult()
        {
            return CommandResult.Success;
        }

        public string GetResponseBody()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <response command=\"dcm_get_rs_state\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sb.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
