/*
 * Handles an unlock request. It looks up the profile stream held under the given lock ID and calls
 * CancelClose on it. It reports success whether or not a stream was found, and echoes the lock ID
 * in an XML response.
 */
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    internal class CommandUnlockProfile : IRepositoryServiceCommand
    {
        const int supportedVersion = 1;

        int executeVersion;
        CommandParameters commandParameters;

        string strLockID;
        /// <summary>
        /// Stays Error_Global until Execute runs, so a response built before Execute reports that
        /// code.
        /// </summary>
        CommandResult result = CommandResult.Error_Global;

        internal CommandUnlockProfile(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            // CheckParameters later accepts only an executing version equal to supportedVersion.
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (this.CheckParameters() == true)
            {
                ProfileStream stream = LockedFileManager.Instance.Get(strLockID);
                if (stream != null)
                {
                    stream.CancelClose();
                    this.result = CommandResult.Success;
                }
                else
                {
                    // An unknown or already released lock ID is not treated as an error; the
                    // result only tells the caller that there was nothing to unlock.
                    this.result = CommandResult.Success_NoTarget;
                }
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
            builder.AppendLine(@"  <response command=""unlock_profile"" version=""" + XmlUtil.Esc(this.executeVersion.ToString()) + @"""/>");
            builder.AppendLine("  <data>");
            builder.AppendLine("    <lockid>" + XmlUtil.Esc(this.strLockID) + "</lockid>");
            builder.AppendLine("  </data>");
            builder.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            builder.AppendLine("</repo_service>");
            return builder.ToString();
        }

        bool CheckParameters()
        {
            if (this.executeVersion != supportedVersion)
            {
                return false;
            }

            try
            {
                // An empty lock ID is not rejected here and is passed to LockedFileManager as is.
                this.strLockID = this.commandParameters.GetValueString("lockid");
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
