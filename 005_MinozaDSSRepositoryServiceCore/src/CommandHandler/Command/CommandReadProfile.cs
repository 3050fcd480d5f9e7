/*
 * Handles read_user_profile and read_group_profile: it validates the target and optional lock
 * flag, reads the whole profile file, and returns it Base64 encoded in XML. When a lock is asked
 * for, the open stream is handed to LockedFileManager under a fresh GUID, returned as lockid so a
 * later write can pick up that stream. CheckParameters fills the inherited fields, Execute sets
 * result, and GetResponseBody only reads them.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    using System;
    using System.IO;
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Repository;
    using Minoza.DSS.RepositoryService.Core.Util;

    internal class CommandReadProfile : AbstractCommandProfile, IRepositoryServiceCommand
    {
        private const int supportedVersion = 1; // Currently supported version of read_profile command is 1

        /// <summary>
        /// Stays null when ReadAll returns null or throws.
        /// </summary>
        private string b64Profile;
        /// <summary>
        /// The raw "lock" text as sent, echoed back even when it does not mean true.
        /// </summary>
        private string lockValue;

        public CommandReadProfile(ProfileType type, CommandParameters parameters, int version)
            : base(type, parameters, version, supportedVersion)
        {
        }

        public void Execute()
        {
            if (CheckParameters())
            {
                try
                {
                    ProfileStream ps = new ProfileStream(this.profileType, this.targetName, needLock);
                    byte[] data = ps.ReadAll();

                    if (data != null)
                    {
                        b64Profile = Convert.ToBase64String(data);
                    }

                    // Only a locked read keeps its stream registered; the GUID is the lockid the
                    // write command looks up to write through the same stream.
                    if (needLock)
                    {
                        lockID = Guid.NewGuid().ToString();
                        LockedFileManager.Instance.Set(lockID, ps);
                    }

                    result = CommandResult.Success;
                }
                catch
                {
                    // Any failure while opening, reading or registering maps to Error_FileIO.
                    result = CommandResult.Error_FileIO;
                }
            }
            else
            {
                // Reached on a version mismatch too, where CheckParameters returns false without
                // setting result.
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
            bodyBuilder.AppendLine("  <response command=\"" + XmlUtil.Esc(GetCommandString()) + "\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            bodyBuilder.AppendLine("  <data>");
            bodyBuilder.AppendLine("    <target>" + XmlUtil.Esc(this.targetName) + "</target>");
            // A request without "lock" gets an empty lock element.
            bodyBuilder.AppendLine("    <lock>" + XmlUtil.Esc(this.lockValue) + "</lock>");
            if (needLock)
            {
                bodyBuilder.AppendLine("    <lockid>" + XmlUtil.Esc(this.lockID) + "</lockid>");
            }
            bodyBuilder.AppendLine("    <profile>" + XmlUtil.Esc(this.b64Profile) + "</profile>");
            bodyBuilder.AppendLine("  </data>");
            bodyBuilder.AppendLine("  <result>" + XmlUtil.Esc(this.result.ToString("D")) + "</result>");
            bodyBuilder.AppendLine("</repo_service>");

            return bodyBuilder.ToString();
        }

        private bool CheckParameters()
        {
            if (this.executeVersion == supportedVersion)
            {
                try
                {
                    this.targetName = this.commandParameters.GetValueString("target");
                    // Rejects any target whose full path falls outside the profile directory for
                    // this profile type.
                    if (!IsTargetInRepository())
                    {
                        result = CommandResult.Error_InvalidParameter;
                        return false;
                    }
                }
                catch
                {
                    result = CommandResult.Error_InvalidParameter;
                    return false;
                }

                // The "lock" parameter is optional: a missing key throws and is caught, leaving
                // needLock false and lockValue null; "yes", "true" or "1" in any case turn the
                // lock on, anything else such as "no" leaves it off.
                try
                {
                    this.lockValue = this.commandParameters.GetValueString("lock");
                    this.needLock = this.commandParameters.GetValueBoolean("lock");
                }
                catch
                {
                    this.needLock = false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsTargetInRepository()
        {
            try
            {
                string basePath = this.profileType == ProfileType.Group ? RepositoryManager.Instance.GroupProfileRepositoryPath : RepositoryManager.Instance.UserProfileRepositoryPath;
                // The single trailing separator keeps a sibling with a longer name from passing,
                // e.g. base ...\User\ does not prefix ...\User2\x.
                string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments, so "..\Group\g1" under the User base becomes
                // ...\UserProfiles\Group\g1 and the prefix test fails; a rooted target replaces
                // the base in Combine and fails the same way.
                string targetFull = Path.GetFullPath(Path.Combine(baseFull, this.targetName));
                return targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private string GetCommandString()
        {
            // Any profile type other than User is reported as read_group_profile.
            RequestCommand requestCmd = this.profileType == ProfileType.User ? RequestCommand.read_user_profile : RequestCommand.read_group_profile;

            return requestCmd.ToString();
        }
    }
}
