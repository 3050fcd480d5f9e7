/*
 * Changes the DCM updater repository root to the path given in the request and echoes that path in
 * an XML response.
 */
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandSetUpdaterRepository : IRepositoryServiceCommand
    {
        const int supportedVersion = 1;

        int executeVersion;
        CommandParameters commandParameters;

        string updaterRepositoryPath;
        /// <summary>
        /// Stays Error_Global until Execute sets a result.
        /// </summary>
        CommandResult result = CommandResult.Error_Global;

        internal DCMCommandSetUpdaterRepository(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (this.CheckParameters() == true)
            {
                // The path is passed on without any check for emptiness or existence. There is no
                // try block, so an exception from this call propagates out of Execute before
                // result is set.
                RepositoryManagerDCM.Instance.ChangeUpdaterRepositoryRootPath(this.updaterRepositoryPath);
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
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>");
            builder.AppendLine("<repo_service>");
            builder.AppendLine(@"  <response command=""dcm_set_updater_repository"" version=""" + XmlUtil.Esc(this.executeVersion.ToString()) + @"""/>");
            builder.AppendLine("  <data>");
            builder.AppendLine("    <path>" + XmlUtil.Esc(this.updaterRepositoryPath) + "</path>");
            builder.AppendLine("  </data>");
            builder.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            builder.AppendLine("</repo_service>");
            return builder.ToString();
        }

        bool CheckParameters()
        {
            // Only an executing version equal to 1 passes.
            if (executeVersion != supportedVersion)
            {
                return false;
            }

            try
            {
                // An empty path is accepted. Only an exception from GetValueString, taken as a
                // missing parameter, fails validation.
                this.updaterRepositoryPath = this.commandParameters.GetValueString("path");
            }
            catch
            {
                this.result = CommandResult.Error_InvalidParameter;
                return false;
            }

            return true;
        }
    }
}
