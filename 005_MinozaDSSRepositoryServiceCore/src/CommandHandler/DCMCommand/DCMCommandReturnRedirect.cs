/*
 * Builds the dcm_redirect_rs reply, which gives a DCM client the address and port to use instead
 * of this service. The redirect target is handed in at construction. Execute copies its address
 * and port into fields, and GetResponseBody writes them with the executed version and numeric
 * result. Without a target the result is Error_InvalidParameter, the address stays null and the
 * port reads 0.
 */
using System.Text;
using Minoza.DSS.RepositoryService.Core.Util;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandReturnRedirect : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;

        /// <summary>
        /// The target is fixed when the command is built; Execute does not read it again from the
        /// redirect settings.
        /// </summary>
        private RedirectInfoEventArgs redirectInfo;
        private string address;
        private int port;

        private CommandResult result = CommandResult.Error_Global;

        internal DCMCommandReturnRedirect(CommandParameters parameters, int requestedVersion, RedirectInfoEventArgs redirect)
        {
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
            this.redirectInfo = redirect;
        }

        public void Execute()
        {
            if (this.redirectInfo != null)
            {
                this.address = this.redirectInfo.Address;
                this.port = this.redirectInfo.Port;
                this.result = CommandResult.Success;
            }
            else
            {
                this.result = CommandResult.Error_InvalidParameter;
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
            // The reply always names the command dcm_redirect_rs, whatever command the client
            // sent.
            sbMsgBody.AppendLine("  <response command=\"dcm_redirect_rs\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sbMsgBody.AppendLine("  <data>");
            sbMsgBody.AppendLine("    <address>" + XmlUtil.Esc(this.address) + "</address>");
            // The port is written as decimal integer text, so 8080 becomes "8080".
            sbMsgBody.AppendLine("    <port>" + XmlUtil.Esc(this.port.ToString()) + "</port>");
            sbMsgBody.AppendLine("  </data>");
            sbMsgBody.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sbMsgBody.AppendLine("</repo_service>");
            return sbMsgBody.ToString();
        }
    }
}
