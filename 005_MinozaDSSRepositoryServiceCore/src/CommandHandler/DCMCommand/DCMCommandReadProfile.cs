/*
 * Reads a whole DCM profile file and returns it Base64-encoded in an XML response, optionally
 * keeping the stream under a new lock ID. The returned lock ID is what a later DCM write request
 * passes as lockid to find this stream in LockedFileManagerDCM. The stream therefore stays
 * registered after this command ends.
 */
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;
using System;
using System.Text;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandReadProfile : AbstractCommandProfile,IRepositoryServiceCommand
    {
        const int supportedVersion = 1;

        string b64Profile;

        public DCMCommandReadProfile(ProfileType type, CommandParameters parameters, int version)
            :base(type,parameters,version,supportedVersion)
        {
        }

        public void Execute()
        {
            if(this.CheckParameters() == true)
            {
                try
                {
                    ProfileStreamDCM stream = new ProfileStreamDCM(targetName, needLock);
                    byte[] profile = stream.ReadAll();
                    // If ReadAll returns null, b64Profile is left null and the response carries no
                    // encoded profile.
                    if (profile != null)
                    {
                        this.b64Profile = System.Convert.ToBase64String(profile);
                    }
                    // The lock is registered only after a successful read, so a failed read never
                    // leaves a lock ID registered. Each request gets a fresh GUID.
                    if (this.needLock == true)
                    {
                        this.lockID = Guid.NewGuid().ToString();
                        LockedFileManagerDCM.Instance.Set(lockID, stream);
                    }
                    this.result = CommandResult.Success;
                }
                catch (System.IO.FileNotFoundException)
                { 
                    // A missing profile file is reported as a success with no target, not as an
                    // I/O error.
                    this.result = CommandResult.Success_NoTarget;
                }
                catch (ArgumentException)
                {
                    // These specific catches must come before the general catch, which maps every
                    // other failure to Error_FileIO.
                    this.result = CommandResult.Error_InvalidParameter;
                }
                catch
                {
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
            // The command name is always the user form, whatever ProfileType the command was built
            // with.
            builder.AppendLine(@"  <response command=""dcm_read_user_profile"" version=""" + XmlUtil.Esc(this.executeVersion.ToString()) + @"""/>");
            builder.AppendLine("  <data>");
            builder.AppendLine("    <target>" + XmlUtil.Esc(this.targetName) + "</target>");
            // The lockid element appears whenever locking was requested, even if the read failed.
            if (this.needLock)
            {
                builder.AppendLine("    <lockid>" + XmlUtil.Esc(this.lockID) + "</lockid>");
            }
            builder.AppendLine("    <profile>" + XmlUtil.Esc(this.b64Profile) + "</profile>");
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
                if (string.IsNullOrEmpty(this.targetName) == true)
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
                // lock is optional: any exception from GetValueBoolean leaves the read unlocked.
                this.needLock = this.commandParameters.GetValueBoolean("lock");
            }
            catch
            {
                this.needLock = false;
            }

            return true;
        }
    }
}
