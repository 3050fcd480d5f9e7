/*
 * Holds the state shared by the read and write profile commands: the profile kind, the request
 * parameters and the negotiated execute version. It also holds the target and lock fields that
 * each subclass fills in while checking its parameters.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;

    internal class AbstractCommandProfile
    {
        protected ProfileType profileType;
        protected CommandParameters commandParameters;
        protected int executeVersion;
        protected string targetName;
        protected bool needLock;
        protected string lockID;
        /// <summary>
        /// Stays Error_Global until a subclass's Execute or parameter check assigns a result.
        /// </summary>
        protected CommandResult result = CommandResult.Error_Global;

        internal AbstractCommandProfile(ProfileType type, CommandParameters parameters, int requestedVersion, int supportedVersion)
        {
            this.profileType = type;
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }
    }
}
