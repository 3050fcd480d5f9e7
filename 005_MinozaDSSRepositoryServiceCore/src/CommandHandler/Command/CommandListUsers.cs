/*
 * Answers the list_users request. CheckParameters reads the required type parameter, which picks
 * author or transcriptionist users, and the optional group parameter. Execute then takes a
 * snapshot of the matching user cache from CacheManager and keeps only users of that group when
 * one was given. It appends each user's node string for the executed version to userListSB.
 * GetResponseBody wraps those nodes, the type string and the numeric result in an XML reply, so it
 * must run after Execute.
 */
using System;
using System.Linq;
using System.Text;
using Minoza.DSS.RepositoryService.Core.Cache;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Data;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    internal class CommandListUsers : IRepositoryServiceCommand
    {
        private const int supportedVersion = 2;
        private int executeVersion;
        private CommandParameters commandParameters;

        private UserType type;
        private string groupName;
        private string strType;

        private CommandResult result = CommandResult.Error_Global;
        /// <summary>
        /// Collects the XML of every listed user during Execute; GetResponseBody inserts it
        /// unchanged and without escaping.
        /// </summary>
        private StringBuilder userListSB = new StringBuilder();

        public CommandListUsers(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (this.CheckParameters())
            {
                IdentifierCache<UserIdentifier> userCache = this.GetUserCache();
                // A null cache is reported as Error_ServiceInInitializing rather than as an empty
                // list.
                if (userCache != null)
                {
                    var userList = userCache.GetList();

                    if (this.groupName != null)
                    {
                        // The group match is exact and case-sensitive: group "Sales" does not
                        // match a user whose GroupName is "sales", and users with a null GroupName
                        // never match.
                        var query = userList.Where(kvp => this.groupName.Equals(kvp.Value.GroupName));

                        foreach (var kvp in query)
                        {
                            UserIdentifier user = kvp.Value;
                            this.userListSB.Append(user.ToNodeString(this.executeVersion));
                        }

                    }
                    else
                    {
                        // Without a group filter every cached user is listed, in the cache's
                        // sorted lower-case key order.
                        foreach (var kvp in userList)
                        {
                            UserIdentifier user = kvp.Value;
                            this.userListSB.Append(user.ToNodeString(this.executeVersion));
                        }
                    }

                    // An empty match still counts as Success and gives an empty userlist element.
                    this.result = CommandResult.Success;
                }
                else
                {
                    this.result = CommandResult.Error_ServiceInInitializing;
                }
            }
            else
            {
                this.result = CommandResult.Error_InvalidParameter;
            }
        }

        private IdentifierCache<UserIdentifier> GetUserCache()
        {
            IdentifierCache<UserIdentifier> userCache = null;
            // Only Author and Transcriptionist map to a cache; any other type value leaves the
            // cache null.
            if (this.type == UserType.Author)
            {
                userCache = CacheManager.Instance.DMUsers;
            }
            else if (this.type == UserType.Transcriptionist)
            {
                userCache = CacheManager.Instance.TMUsers;
            }
            return userCache;
        }

        public CommandResult GetResult()
        {
            return this.result;
        }

        public string GetResponseBody()
        {
            StringBuilder sbMsgBody = new StringBuilder();
            sbMsgBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sbMsgBody.AppendLine("<repo_service>");
            sbMsgBody.AppendLine("  <response command=\"list_users\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sbMsgBody.AppendLine("  <data>");
            // Echoes the type exactly as the client sent it, so a request with "AUTHOR" gets
            // "AUTHOR" back.
            sbMsgBody.AppendLine("    <type>" + XmlUtil.Esc(this.strType) + "</type>");
            sbMsgBody.AppendLine("    <userlist>");
            sbMsgBody.Append(this.userListSB.ToString());
            sbMsgBody.AppendLine("    </userlist>");
            sbMsgBody.AppendLine("  </data>");
            sbMsgBody.AppendLine("  <result>" + XmlUtil.Esc(this.result.ToString("D")) + "</result>");
            sbMsgBody.AppendLine("</repo_service>");
            return sbMsgBody.ToString();
        }

        private bool CheckParameters()
        {
            // Only versions 1 and 2 are accepted. Any other executed version fails the check, and
            // Execute then reports Error_InvalidParameter.
            if (this.executeVersion == 1 || this.executeVersion == 2)
            {
                try
                {
                    // The type comparison ignores case. Any exception while reading type also
                    // counts as an invalid parameter.
                    strType = this.commandParameters.GetValueString("type");
                    if (String.Compare(strType, "author", true) == 0)
                    {
                        this.type = UserType.Author;
                    }
                    else if (String.Compare(strType, "transcriptionist", true) == 0)
                    {
                        this.type = UserType.Transcriptionist;
                    }
                    else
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
                    // Group is optional: if reading it throws, groupName stays null and no filter
                    // is applied.
                    this.groupName = this.commandParameters.GetValueString("group");
                }
                catch
                {
                    this.groupName = null;
                }
                return true;
            }
            return false;
        }
    }
}
