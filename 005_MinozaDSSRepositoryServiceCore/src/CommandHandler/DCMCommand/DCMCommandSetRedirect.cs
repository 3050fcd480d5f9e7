/*
 * Handles dcm_set_redirect_rs: it reads an address and optional port, then turns redirection on or
 * off in the CommandRedirectSettingsDCM singleton. A non-empty address sets new redirect info. An
 * empty address resets redirection only when the current mode is Redirect, and otherwise changes
 * nothing. The response echoes the parsed address and port with the result code, whether or not
 * the check passed.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.Util;

    internal class DCMCommandSetRedirect : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1; // Currently supported version of set_redirect_rs command is 1

        private int executeVersion;
        private CommandParameters commandParameters;

        private string address;
        private int port;

        /// <summary>
        /// Stays Error_Global only until Execute runs; every Execute path assigns it.
        /// </summary>
        private CommandResult result = CommandResult.Error_Global;

        internal DCMCommandSetRedirect(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            this.executeVersion = Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util.CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (CheckParameters())
            {
                RedirectInfoEventArgs curInfo = null;
                // Worked cases: current mode Redirect with an empty address resets; any mode with
                // a non-empty address replaces the redirect info; an empty address outside
                // Redirect mode leaves the settings as they are, yet still reports Success.
                if ((CommandRedirectSettingsDCM.Instance.GetCurrentState(out curInfo) == CommandMode.Redirect) && string.IsNullOrEmpty(this.address))
                {
                    CommandRedirectSettingsDCM.Instance.Reset();
                }
                else if (!string.IsNullOrEmpty(this.address))
                {
                    RedirectInfoEventArgs newInfo = new RedirectInfoEventArgs(this.address, this.port);
                    CommandRedirectSettingsDCM.Instance.SetRedirectInfo(newInfo);
                }

                result = CommandResult.Success;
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
            StringBuilder bodyBuilder = new StringBuilder();
            bodyBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            bodyBuilder.AppendLine("<repo_service>");
            bodyBuilder.AppendLine("  <response command=\"dcm_set_redirect_rs\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            bodyBuilder.AppendLine("  <data>");
            bodyBuilder.AppendLine("    <address>" + XmlUtil.Esc(this.address) + "</address>");
            bodyBuilder.AppendLine("    <port>" + XmlUtil.Esc(this.port.ToString()) + "</port>");
            bodyBuilder.AppendLine("  </data>");
            bodyBuilder.AppendLine("  <result>" + XmlUtil.Esc(GetResult().ToString("D")) + "</result>");
            bodyBuilder.AppendLine("</repo_service>");

            return bodyBuilder.ToString();
        }

        private bool CheckParameters()
        {
            // The "address" key is required, though its value may be empty; "port" is required
            // only when the address is non-empty.
            if (this.executeVersion == supportedVersion)
            {
                try
                {
                    this.address = this.commandParameters.GetValueString("address");
                }
                catch
                {
                    result = CommandResult.Error_InvalidParameter;
                    return false;
                }

                try
                {
                    // GetValueInteger throws for a missing key and for non-numeric text alike, so
                    // both cases take the catch below.
                    this.port = this.commandParameters.GetValueInteger("port");                    
                }
                catch
                {
                    // Port can be empty, otherwise pass
                    if (string.IsNullOrEmpty(this.address))
                    {
                        // An empty address means a reset, so the port is set to 0 and echoed as 0.
                        this.port = 0;
                    }
                    else
                    {
                        // With a non-empty address, a missing or unparsable port such as "80a"
                        // rejects the request.
                        result = CommandResult.Error_InvalidParameter;
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
