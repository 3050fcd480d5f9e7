/*
 * Handles list_groups: it reads the "type" parameter, picks the author or transcriptionist group
 * cache, and serializes every cached group into an XML response. Execute must run before
 * GetResponseBody, since it fills groupListSB and result, which the body only reads. Parameter
 * checking and cache lookup each map their failure to a different result code. The response is
 * built even on failure, with an empty group list.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    using System.Collections.Generic;
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.Cache;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Data;
    using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
    using Minoza.DSS.RepositoryService.Core.Util;

    internal class CommandListGroups : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1; // Currently supported version of list_groups command is 1

        private int executeVersion;
        private CommandParameters commandParameters;

        private UserType type;
        private string typeName;

        /// <summary>
        /// Remains Error_Global only if Execute never runs; each Execute path overwrites it.
        /// </summary>
        private CommandResult result = CommandResult.Error_Global;
        /// <summary>
        /// Collects each group's XML node during Execute; left empty when any check fails.
        /// </summary>
        private StringBuilder groupListSB = new StringBuilder();

        public CommandListGroups(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (CheckParameters())
            {
                IdentifierCache<GroupIdentifier> grpCache = GetGroupCache();

                if (grpCache != null)
                {
                    // Groups are written in the order GetList returns them; no sorting happens
                    // here.
                    List<KeyValuePair<string, GroupIdentifier>> list = grpCache.GetList();
                    GroupIdentifier group;
                    foreach (KeyValuePair<string, GroupIdentifier> pair in list)
                    {
                        group = pair.Value;

                        // Can be replaced by comparator, but compare logic will be changed by version.
                        groupListSB.Append(group.ToNodeString(executeVersion));
                    }

                    result = CommandResult.Success;
                }
                else
                {
                    // A null cache is reported as the service still initializing, not as bad
                    // input.
                    result = CommandResult.Error_ServiceInInitializing;
                }
            }
            else
            {
                result = CommandResult.Error_InvalidParameter;
            }
        }

        /// <summary>
        /// Maps the parsed user type to its cache on CacheManager: Author to DMGroups,
        /// Transcriptionist to TMGroups; any other value yields null.
        /// </summary>
        private IdentifierCache<GroupIdentifier> GetGroupCache()
        {
            IdentifierCache<GroupIdentifier> grpCache = null;

            if (this.type == UserType.Author)
            {
                grpCache = CacheManager.Instance.DMGroups;
            }
            else if (this.type == UserType.Transcriptionist)
            {
                grpCache = CacheManager.Instance.TMGroups;
            }

            return grpCache;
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
            bodyBuilder.AppendLine("  <response command=\"list_groups\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString())+ "\"/>");
            bodyBuilder.AppendLine("  <data>");
            // typeName echoes the raw request value, so a rejected type such as "admin" still
            // appears here.
            bodyBuilder.AppendLine("    <type>" + XmlUtil.Esc(this.typeName) + "</type>");
            bodyBuilder.AppendLine("    <grouplist>");
            // Inserted without escaping, so the group nodes go in as markup.
            bodyBuilder.Append(this.groupListSB.ToString());
            bodyBuilder.AppendLine("    </grouplist>"); ;
            bodyBuilder.AppendLine("  </data>");
            bodyBuilder.AppendLine("  <result>" + XmlUtil.Esc(result.ToString("D")) + "</result>");
            bodyBuilder.AppendLine("</repo_service>");

            return bodyBuilder.ToString();
        }

        /// <summary>
        /// Accepts only an executeVersion equal to supportedVersion and a "type" of "author" or
        /// "transcriptionist" in any letter case, e.g. "Author" gives UserType.Author.
        /// </summary>
        private bool CheckParameters()
        {
            if (this.executeVersion == supportedVersion)
            {
                try
                {
                    // typeName is assigned before validation; a missing "type" key throws from the
                    // dictionary lookup and lands in the catch, leaving typeName null.
                    string type = this.typeName = this.commandParameters.GetValueString("type");
                    if (string.Compare(type, "author", true) == 0)
                    {
                        this.type = UserType.Author;
                    }
                    else if (string.Compare(type, "transcriptionist", true) == 0)
                    {
                        this.type = UserType.Transcriptionist;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
