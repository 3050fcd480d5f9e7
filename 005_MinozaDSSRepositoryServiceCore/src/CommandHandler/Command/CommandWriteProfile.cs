/*
 * Handles write_user_profile and write_group_profile: it checks the target and Base64 profile
 * parameters, decodes the profile and overwrites the file, then registers the written path with
 * CacheManager. A write either reuses the stream a locked read left in LockedFileManager, found by
 * the "lockid" parameter, or opens its own stream with the lock flag set. Execute sets result from
 * the outcome, and GetResponseBody echoes only the target and that result.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    using System;
    using System.IO;
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.Cache;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Repository;
    using Minoza.DSS.RepositoryService.Core.Util;

    internal class CommandWriteProfile : AbstractCommandProfile, IRepositoryServiceCommand
    {
        private const int supportedVersion = 1; // Currently supported version of set proifile is 1

        private string b64Profile;

        public CommandWriteProfile(ProfileType type, CommandParameters parameters, int version)
            : base(type, parameters, version, supportedVersion)
        {
        }

        public void Execute()
        {
            // There is no else branch: on a version mismatch CheckParameters leaves result at the
            // inherited Error_Global, while bad or missing parameters set Error_InvalidParameter
            // themselves.
            if (CheckParameters())
            {
                try
                {
                    ProfileStream ps = null;

                    // A "lockid" key that is present but empty sets needLock yet fails this test,
                    // so the write opens its own stream as if unlocked.
                    if (needLock && !string.IsNullOrEmpty(lockID))
                    {
                        // Get also removes the entry, so each lock ID serves one write; an unknown
                        // or already used ID yields null.
                        ps = LockedFileManager.Instance.Get(lockID);
                        if (ps == null)
                        {
                            // Reported as locked rather than as bad input, and nothing is written.
                            result = CommandResult.Error_FileIsLocked;
                            return;
                        }
                    }
                    else
                    {
                        ps = new ProfileStream(profileType, targetName, true);    // Need w-lock
                    }
                    // Invalid Base64 throws here and is reported as a file IO error. The stream is
                    // closed first, as for a locked write it is no longer in the lock manager.
                    try
                    {
                        byte[] data = Convert.FromBase64String(b64Profile);
                        ps.Overwrite(data);
                    }
                    catch
                    {
                        ps.Close();
                        throw;
                    }
                    ps.Close();

                    // Update cache
                    string profilePath = ps.GetProfileFullPath();
                    // An exception from GetProfileFullPath or the cache update is caught below and
                    // reported as Error_FileIO even though the file has already been written.
                    UpdateCache(profilePath);

                    result = CommandResult.Success;
                }
                catch
                {
                    result = CommandResult.Error_FileIO;
                }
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
                    this.b64Profile = this.commandParameters.GetValueString("profile");
                    // Both "target" and "profile" are required and must be non-empty; the target
                    // must also resolve inside the profile directory for this type.
                    if (string.IsNullOrEmpty(targetName) || string.IsNullOrEmpty(b64Profile) || !IsTargetInRepository())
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

                try
                {
                    // The presence of the "lockid" key alone sets needLock; a missing key throws
                    // and the catch clears both fields.
                    lockID = commandParameters.GetValueString("lockid");
                    needLock = true;
                }
                catch
                {
                    lockID = string.Empty;
                    needLock = false;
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
                // Same containment test as the read command: the base gets exactly one trailing
                // separator so that ...\Group\ does not prefix ...\Group2\x.
                string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Rooted targets and ".." segments that climb out resolve outside the base here
                // and fail the prefix test.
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
            // Any profile type other than User is reported as write_group_profile.
            RequestCommand requestCmd = this.profileType == ProfileType.User ? RequestCommand.write_user_profile : RequestCommand.write_group_profile;

            return requestCmd.ToString();
        }

        /// <summary>
        /// Registers the written file path with the cache matching the profile type; any other type
        /// updates nothing.
        /// </summary>
        private void UpdateCache(string profilePath)
        {
            if (this.profileType == ProfileType.Group)
            {
                CacheManager.Instance.RegisterGroupProfile(profilePath);
            }
            else if (this.profileType == ProfileType.User)
            {
                CacheManager.Instance.RegisterUserProfile(profilePath);
            }
        }
    }
}
