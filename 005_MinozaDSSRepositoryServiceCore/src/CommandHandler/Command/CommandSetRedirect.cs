/*
 * Handles the set_redirect_rs command. The constructor settles which version to run, and Execute
 * reads address and port from the request parameters and applies them to the shared
 * CommandRedirectSettings singleton. GetResponseBody echoes both values back in XML together with
 * the numeric result. Execute must run before GetResponseBody, because Execute fills in the echoed
 * values and the result; until then the result stays Error_Global.
 */
using System.Text;
using Minoza.DSS.RepositoryService.Core.Util;
using CommandUtil = Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    class CommandSetRedirect : IRepositoryServiceCommand
    {
        #region Implementation of IRepositoryServiceCommand

        public void Execute()
        {
            // Check the parameters
            if (this.CheckParameters())
            {
                RedirectInfoEventArgs current = null;
                // If the address is empty and CommomandMode is Redirect(When RS receives command without address,it deactivates redirect)
                if (CommandRedirectSettings.Instance.GetCurrentState(out current) == CommandMode.Redirect &&
                    string.IsNullOrEmpty(address))
                {
                    CommandRedirectSettings.Instance.Reset();
                }
                // If the address is not empty,set redirect information
                else if (!string.IsNullOrEmpty(address))
                {
                    // The port goes on exactly as read; no range check is made at this point.
                    RedirectInfoEventArgs rd = new RedirectInfoEventArgs(address, port);
                    CommandRedirectSettings.Instance.SetRedirectInfo(rd);
                }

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
            sb.AppendLine("  <response command=\"set_redirect_rs\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <address>" + XmlUtil.Esc(this.address) + "</address>");
            sb.AppendLine("    <port>" + XmlUtil.Esc(this.port.ToString()) + "</port>");
            sb.AppendLine("  </data>");
            // ToString("D") writes the enum's numeric value rather than its name.
            sb.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }

        #endregion
        private const int supportedVersion = 1;
        private int executeVersion;
        CommandParameters commandParameters;

        private string address;
        private int port;

        private CommandResult result = CommandResult.Error_Global;

        internal CommandSetRedirect(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // Example: a request for version 3 runs as version 1; a request for version 0 stays 0,
            // which CheckParameters then rejects.
            this.executeVersion = CommandUtil.CommandUtil.DecideExecuteVersion(requestedVersion, CommandSetRedirect.supportedVersion);
        }

        private bool CheckParameters()
        {
            // Only the exact supported version reads parameters; any lower version, such as 0,
            // fails without touching address or port.
            if (this.executeVersion == supportedVersion)
            {
                try
                {
                    this.address = this.commandParameters.GetValueString("address");
                    this.port = this.commandParameters.GetValueInteger("port");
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
