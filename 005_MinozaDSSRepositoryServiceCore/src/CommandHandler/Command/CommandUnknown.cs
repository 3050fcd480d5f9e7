/*
 * Answers a command given only by name and version. Execute does nothing, the result is always
 * Error_InvalidCommand, and the response echoes the received name and version in XML.
 */
using System.Text;

using Minoza.DSS.RepositoryService.Core.Util;
namespace Minoza.DSS.RepositoryService.Core.CommandHandler.Command
{
    class CommandUnknown : IRepositoryServiceCommand
    {
        string unknownCommand;
        int unknownVersion;

        internal CommandUnknown( string command, int version )
        {
            unknownCommand = command;
            unknownVersion = version;
        }

        public void Execute()
        {
        }

        public CommandResult GetResult()
        {
            return CommandResult.Error_InvalidCommand;
        }

        public string GetResponseBody()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            // Both values come straight from the request, so escaping keeps arbitrary text from
            // breaking the XML around them.
            sb.AppendLine("  <response command=\"" + XmlUtil.Esc(this.unknownCommand) + "\" version=\"" + XmlUtil.Esc(this.unknownVersion.ToString()) + "\"/>");
            sb.AppendLine("  <result>" + XmlUtil.Esc(this.GetResult().ToString("D")) + "</result>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
    }
}
