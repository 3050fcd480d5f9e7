/*
 * Writes a Base64-encoded profile from the request over a DCM profile file and then re-registers
 * that file in the DCM user cache. The stream is either the one kept by an earlier locked read,
 * found by its lock ID, or a new one opened for the target. The stream is closed after a
 * successful write and also when decoding or writing fails. Results are recorded for GetResult and
 * the XML response.
 */
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Cache;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;
using System;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandWriteProfile : AbstractCommandProfile,IRepositoryServiceCommand
    {
        const int supportedVersion = 1;

        string b64Profile;

        public DCMCommandWriteProfile(ProfileType type, CommandParameters parameters, int version)
            : base(type, parameters, version, supportedVersion) 
        {
        }

        public void Execute()
        {
            if (CheckParameters())
            {
                try
                {
                    ProfileStreamDCM stream;
                    // A lockid that is present but empty fails this test and falls through to a
                    // new stream, as in the delete command.
                    if (this.needLock == true && string.IsNullOrEmpty(this.lockID) == false)
                    {
                        stream = LockedFileManagerDCM.Instance.Get(this.lockID);
                        if (stream == null)
                        {
                            // Error_FileIsLocked is reported when the lock ID is not registered in
                            // LockedFileManagerDCM.
                            this.result = CommandResult.Error_FileIsLocked;
                            return;
                        }
                    }
                    else
                    { 
                        stream = new ProfileStreamDCM(targetName, true);
                    }
                    byte[] profile = null;
                    try
                    {
                        // Malformed Base64, such as text whose length is not a multiple of four,
                        // is caught here. Valid four-character input like QUJD decodes to three
                        // bytes.
                        profile = System.Convert.FromBase64String(this.b64Profile);
                    }
                    catch
                    {
                        this.result = CommandResult.Error_FailToDecodeBase64;
                        stream.Close();
                        return;
                    }

                    if (profile != null)
                    {
                        try
                        {
                            stream.Overwrite(profile);
                        }
                        catch
                        {
                            // Closing before the rethrow means the stream is closed even when
                            // Overwrite fails. The outer catches then choose the result code.
                            stream.Close();
                            throw;
                        }
                        stream.Close();

                        // The full path is read after Close and handed to the DCM cache, not the
                        // target name.
                        string newProfilePath = stream.GetProfileFullPath();
                        this.UpdateCache(newProfilePath);

                        this.result = CommandResult.Success;
                    }
                    else
                    {
                        this.result = CommandResult.Error_FileIO;
                    }
                }
                catch (System.ArgumentException)
                { 
                    this.result = CommandResult.Error_InvalidParameter;
                }
                catch
                {
                    this.result = CommandResult.Error_FileIO;
                }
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
            builder.AppendLine(@"  <response command=""dcm_write_user_profile"" version=""" + XmlUtil.Esc(this.executeVersion.ToString()) + @"""/>");
            builder.AppendLine("  <data>");
            builder.AppendLine("    <target>" + XmlUtil.Esc(this.targetName) + "</target>");
            builder.AppendLine("  </data>");
            builder.AppendLine("  <result>" + XmlUtil.Esc(this.result.ToString("D")) + "</result>");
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
                this.targetName = this.commandParameters.GetValueString("target");
                this.b64Profile = this.commandParameters.GetValueString("profile");
                // Both target and profile are required. An empty profile is rejected here, before
                // decoding, so this command cannot write a zero-byte profile.
                if (string.IsNullOrEmpty(this.targetName) == true ||
                    string.IsNullOrEmpty(this.b64Profile) == true)
                {
                    this.result = CommandResult.Error_InvalidParameter;
                    return false;
                }
            }
            catch
            {
                this.result = CommandResult.Error_InvalidParameter;
                return false;
            }

            try
            {
                // lockid is optional; an exception from GetValueString means the write runs
                // without a lock.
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

        void UpdateCache(string profilePath)
        {
            // CacheManagerDCM receives the full file path here, unlike the delete command, which
            // uses the target name.
            CacheManagerDCM.Instance.RegisterUserProfile(profilePath);
        }
    }
}
