/*
 * Answers a client with the current redirect target. Execute copies the address and port from the
 * RedirectInfoEventArgs given to the constructor. GetResponseBody then renders them, the
 * negotiated version and the numeric result as a repo_service XML reply. Execute must run first;
 * otherwise the body carries a null address, port 0 and Error_Global.
 */
using System.Text;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    internal class CommandReturnRedirect : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;
        private RedirectInfoEventArgs redirectInfo;
        private string address;
        private int port;
        /// <summary>
        /// Starts as a failure, so a command that never executed reports 1000.
        /// </summary>
        private CommandResult result = CommandResult.Error_Global;

        internal CommandReturnRedirect(CommandParameters parameters, int requestedVersion, RedirectInfoEventArgs redirect)
        {
            commandParameters = parameters;
            // The version actually used is negotiated from the request's version and the single
            // supported version.
            executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
            redirectInfo = redirect;
        }

        public void Execute()
        {
            if (redirectInfo != null)
            {
                address = redirectInfo.Address;
                port = redirectInfo.Port;
                result = CommandResult.Success;
            }
            else
            {
                // With no redirect info, address stays null and port stays 0 in the body.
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
            sb.AppendLine("  <response command=\"redirect_rs\" version=\"" + XmlUtil.Esc(executeVersion.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <address>" + XmlUtil.Esc(address) + "</address>");
            sb.AppendLine("    <port>" + XmlUtil.Esc(port.ToString()) + "</port>");
            sb.AppendLine("  </data>");
            // The "D" format writes the number, not the name; for example, Error_InvalidParameter
            // becomes "1003".
            sb.AppendLine("  <result>" + XmlUtil.Esc(GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");
            return sb.ToString();
        }
    }
}
