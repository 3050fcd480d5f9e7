/*
====================================================================

  DCMCommandDeleteProfile.cs

====================================================================
 @class DCMCommandDeleteProfile
 @brief Delete DCMプロファイルコマンド

 @date  2014/02/19  新規作成
*/ 

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Minoza.DSS.RepositoryService.Core.Cache;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    /// <summary>
    /// Deletes one user profile named by the request's "target" parameter and reports the outcome
    /// as XML. Execute first runs CheckParameters, which accepts only version 1, requires a
    /// non-empty target and reads an optional lockid. With a lock ID it deletes through the stream
    /// held by LockedFileManagerDCM, otherwise through a new ProfileStreamDCM opened on the target
    /// name, then evicts the target from the DCMUsers cache. Every path through Execute stores a
    /// CommandResult in the inherited result field, which GetResult returns and GetResponseBody
    /// writes out, so Execute must run before either is read.
    /// </summary>
    internal class DCMCommandDeleteProfile : AbstractCommandProfile, IRepositoryServiceCommand
    {
        /// <summary>
        /// CheckParameters compares the requested version against this constant, so any version
        /// other than 1 ends as Error_InvalidParameter.
        /// </summary>
        private const int supportedVersion = 1;
        
        internal DCMCommandDeleteProfile(ProfileType type, CommandParameters parameters, int version)
            : base(type, parameters, version, supportedVersion)
        {
        }

        public void Execute()
        {
            if (CheckParameters())
            {
                try
                {
                    ProfileStreamDCM stream = null;

                    // needLock is true whenever a lockid parameter was read without an exception;
                    // an empty lock ID still falls through to opening the file by its target name.
                    if (needLock && !string.IsNullOrEmpty(lockID))
                    {
                        // get the locked file
                        stream = LockedFileManagerDCM.Instance.Get(lockID);
                        
                        // A lock ID that the manager no longer holds means the file is not deleted
                        // and the cache is left untouched.
                        if (stream == null)
                        {
                            // if lock is removed, cannot access locked file.
                            result = CommandResult.Error_LockIsRemoved;
                            return;
                        }
                    }
                    else
                    {
                        // create file instance
                        stream = new ProfileStreamDCM(targetName, true);
                    }

                    // delete file
                    stream.Delete();

                    // remove cache of target file
                    UpdateCache();
                    

                    // Reached only after both the delete and the cache eviction returned without
                    // throwing.
                    result = CommandResult.Success;
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from any call in the try block is reported as a
                    // parameter error rather than a file error.
                    result = CommandResult.Error_InvalidParameter;

                }
                catch
                {
                    // Every other exception, including a failure to delete, is reported as
                    // Error_FileIO.
                    result = CommandResult.Error_FileIO;
                }
            }
            else
            {
                // Wrong version, missing or empty target, or a target read that threw.
                result = CommandResult.Error_InvalidParameter;
            }

        }

        public CommandResult GetResult()
        {
            return result;
        }


        public string GetResponseBody()
        {
            StringBuilder entityBody = new StringBuilder();
            entityBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            entityBody.AppendLine("<repo_service>");
            // The version written back is the version the request asked for, escaped like every
            // other value.
            entityBody.AppendLine("  <response command=\"dcm_delete_user_profile\" version=\"" + XmlUtil.Esc(executeVersion.ToString()) + "\"/>");
            entityBody.AppendLine("  <data>");
            // targetName is set by CheckParameters, so the target stays empty if the version check
            // failed before reading it.
            entityBody.AppendLine("    <target>" + XmlUtil.Esc(targetName) + "</target>");
            entityBody.AppendLine("  </data>");
            // Format "D" writes the enum's integer value, not its name.
            entityBody.AppendLine("  <result>" + XmlUtil.Esc(result.ToString("D")) + "</result>");
            entityBody.AppendLine("</repo_service>");

            return entityBody.ToString();
       }

        /// <summary>
        /// Also fills targetName, lockID and needLock, which Execute and GetResponseBody read
        /// afterwards.
        /// </summary>
        private bool CheckParameters()
        {
            if (executeVersion == supportedVersion)
            {
                // get and check target parameter
                try
                {
                    // A missing parameter is treated as GetValueString throwing, which the catch
                    // turns into false.
                    targetName = commandParameters.GetValueString("target");

                    if (string.IsNullOrEmpty(targetName)) return false;

                }
                catch
                {
                    return false;
                }

                // get lockid parameter
                try
                {
                    // Any value that is read, even an empty one, marks the request as using a
                    // lock.
                    lockID = commandParameters.GetValueString("lockid");
                    needLock = true;
                }
                catch
                {
                    // An absent lockid is not an error; the file is then opened directly by name.
                    lockID = string.Empty;
                    needLock = false;
                }

                return true;
            }

            // Versions other than supportedVersion are rejected without reading any parameter.
            return false;
        }

        /// <summary>
        /// Removes the deleted user from the DCMUsers cache so later lookups through that cache no
        /// longer find the entry.
        /// </summary>
        private void UpdateCache()
        {
            IdentifierCache<XmlNode> userCache = CacheManagerDCM.Instance.DCMUsers;
            // Skipped when the cache manager has no user cache.
            if (userCache != null)
            {
                userCache.Remove(targetName);
            }
        }
    }
}
