/*
 * Answers the get_rs_state request with a fixed success. Execute does no work and GetResult always
 * returns Success, so the response carries only the version chosen by
 * CommandUtil.DecideExecuteVersion and that result.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
    using Minoza.DSS.RepositoryService.Core.Util;

    internal class CommandGetState : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1; // Currently supported version of get_rs_state command is 1

        private int executeVersion;
        private CommandParameters commandParameters;

        internal CommandGetState(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // Only echoed in the response; GetResult does not depend on it.
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
        }

        public CommandResult GetResult()
        {
            return CommandResult.Success;
        }

        public string GetResponseBody()
        {
            StringBuilder bodyBuilder = new StringBuilder();
            bodyBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            bodyBuilder.AppendLine("<repo_service>");
            bodyBuilder.AppendLine("  <response command=\"get_rs_state\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString())+ "\"/>");
            // The "D" format writes the enum's numeric value rather than its name, so the result
            // element holds Success as a number.
            bodyBuilder.AppendLine("  <result>" + XmlUtil.Esc(GetResult().ToString("D")) + "</result>");
            bodyBuilder.AppendLine("</repo_service>");

            return bodyBuilder.ToString();
        }
    }
}
