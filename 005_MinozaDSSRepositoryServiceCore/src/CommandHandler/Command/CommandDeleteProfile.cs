/*
 * Deletes one user or group profile file and then drops its entries from the DM and TM identifier
 * caches. Execute first validates the parameters. It then uses either the stream held under a lock
 * ID or a freshly opened one, deletes the file and updates the caches. It records a result code
 * that GetResult and GetResponseBody report.
 */
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Cache;
using Minoza.DSS.RepositoryService.Core.Util;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    internal class CommandDeleteProfile:AbstractCommandProfile,IRepositoryServiceCommand
    {
        const int supportedVersion = 1;

        internal CommandDeleteProfile(ProfileType type, CommandParameters parameters, int version)
            :base(type,parameters,version,supportedVersion) 
        {
        }

        public void Execute()
        {
            if (this.CheckParameters() == true)
            {
                try
                {
                    ProfileStream profileStream;
                    // A lockid parameter that is present but empty sets needLock yet fails this
                    // test, so the delete goes through a new stream instead of a locked one.
                    if (this.needLock == true && string.IsNullOrEmpty(this.lockID) == false)
                    {
                        profileStream = LockedFileManager.Instance.Get(this.lockID);
                        if (profileStream == null)
                        {
                            // The lock ID is not known to LockedFileManager, so nothing is deleted
                            // and the caches are left alone.
                            this.result = CommandResult.Error_LockIsRemoved;
                            return;
                        }
                    }
                    else
                    { 
                        profileStream = new ProfileStream(profileType, targetName, true);
                    }

                    profileStream.Delete();
                    this.UpdateCache();
                    this.result = CommandResult.Success;
                }
                catch
                {
                    // Any exception from opening, deleting or the cache update ends up here as
                    // Error_FileIO, so Success is set only when all three have finished.
                    this.result = CommandResult.Error_FileIO;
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
            builder.AppendLine(@"  <response command=""" + XmlUtil.Esc(this.GetCommandString()) + @""" version=""" + XmlUtil.Esc(this.executeVersion.ToString()) + @"""/>");
            builder.AppendLine("  <data>");
            builder.AppendLine("    <target>" + XmlUtil.Esc(this.targetName) + "</target>");
            builder.AppendLine("  </data>");
            // ToString("D") writes the result as its underlying number rather than its member
            // name.
            builder.AppendLine("  <result>" + XmlUtil.Esc(this.result.ToString("D")) + "</result>");
            builder.AppendLine("</repo_service>");
            return builder.ToString();
        }

        bool CheckParameters()
        {
            // Any executing version other than 1 fails validation.
            if (this.executeVersion != supportedVersion)
            {
                return false;
            }

            try
            {
                this.targetName = this.commandParameters.GetValueString("target");
                if (string.IsNullOrEmpty(this.targetName) == true)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            try
            {
                // lockid is optional. An exception from GetValueString is taken to mean the
                // parameter is absent, and the delete then runs without a lock.
                this.lockID = this.commandParameters.GetValueString("lockid");
                this.needLock = true;
            }
            catch
            {
                this.lockID = string.Empty;
                this.needLock = false;
            }

            return true;
        }

        string GetCommandString()
        {
            // Any profile type other than User is reported as the group command.
            RequestCommand requestComm = (profileType == ProfileType.User) ? RequestCommand.delete_user_profile : RequestCommand.delete_group_profile;
            return requestComm.ToString();
        }

        void UpdateCache()
        {
            if (profileType == ProfileType.Group)
            {
                // The accessors return null until the background build has finished that half, and
                // in that case the cache update is skipped.
                var dmCache = CacheManager.Instance.DMGroups;
                if (dmCache != null)
                {
                    dmCache.Remove(this.targetName);
                }

                var tmCache = CacheManager.Instance.TMGroups;
                if (tmCache != null)
                {
                    tmCache.Remove(this.targetName);
                }
            }
            else
            {
                var dmCache = CacheManager.Instance.DMUsers;
                if (dmCache != null)
                {
                    dmCache.Remove(this.targetName);
                }

                var tmCache = CacheManager.Instance.TMUsers;
                if (tmCache != null)
                {
                    tmCache.Remove(this.targetName);
                }
            }
        }
    }
}
