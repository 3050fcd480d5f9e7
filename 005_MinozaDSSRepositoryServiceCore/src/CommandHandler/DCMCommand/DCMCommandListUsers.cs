/*
 * Answers the dcm_list_users request. Execute checks that the executed version is 1 and takes a
 * snapshot of CacheManagerDCM's DCMUsers cache of XML nodes. It then appends each node's inner XML
 * on its own line. GetResponseBody wraps those lines, the version and the numeric result in an XML
 * reply. There is no type or group parameter, so every cached DCM user is returned.
 */
using System.Text;
using System.Xml;
using Minoza.DSS.RepositoryService.Core.Cache;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command.Util;
using Minoza.DSS.RepositoryService.Core.Data;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand
{
    internal class DCMCommandListUsers : IRepositoryServiceCommand
    {
        private const int supportedVersion = 1;
        private int executeVersion;
        private CommandParameters commandParameters;

        private CommandResult result = CommandResult.Error_Global;
        private StringBuilder userListSB = new StringBuilder();

        public DCMCommandListUsers(CommandParameters parameters, int requestedVersion)
        {
            this.commandParameters = parameters;
            this.executeVersion = CommandUtil.DecideExecuteVersion(requestedVersion, supportedVersion);
        }

        public void Execute()
        {
            if (this.CheckParameters())
            {
                IdentifierCache<XmlNode> userCache = this.GetUserCache();
                // A null cache is reported as Error_ServiceInInitializing instead of an empty
                // list.
                if (userCache != null)
                {
                    var userList = userCache.GetList();
                    // Users come out in the cache's sorted lower-case key order.
                    foreach (var kvp in userList)
                    {
                        XmlNode user = kvp.Value;
                        // InnerXml leaves out the node's own tag: a node
                        // <user><name>a</name></user> contributes only <name>a</name>.
                        this.userListSB.AppendLine(user.InnerXml);
                    }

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

        private IdentifierCache<XmlNode> GetUserCache()
        {
            return CacheManagerDCM.Instance.DCMUsers;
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
            sbMsgBody.AppendLine("  <response command=\"dcm_list_users\" version=\"" + XmlUtil.Esc(this.executeVersion.ToString()) + "\"/>");
            sbMsgBody.AppendLine("  <data>");
            sbMsgBody.AppendLine("    <userlist>");
            // AppendLine adds one more line break after the collected users, so an empty cache
            // still yields a blank line inside userlist.
            sbMsgBody.AppendLine(this.userListSB.ToString());
            sbMsgBody.AppendLine("    </userlist>");
            sbMsgBody.AppendLine("  </data>");
            sbMsgBody.AppendLine("  <result>" + XmlUtil.Esc(this.result.ToString("D")) + "</result>");
            sbMsgBody.AppendLine("</repo_service>");
            return sbMsgBody.ToString();
        }

        private bool CheckParameters()
        {
            // Any executed version other than 1 fails the check, and Execute then reports
            // Error_InvalidParameter.
            if (this.executeVersion == supportedVersion)
            {
                return true;
            }
            return false;
        }
    }
}
