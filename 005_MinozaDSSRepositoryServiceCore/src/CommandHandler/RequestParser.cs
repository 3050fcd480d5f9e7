/*
 * Turns an XML request body into a command, a version and parameters. The command and version come
 * from attributes of repo_service/request, and each child element of repo_service/data becomes one
 * parameter. Parse builds the document first and then fills the three values. It returns false
 * only when the body is not well-formed XML. Missing pieces do not fail: they leave
 * command_unknown, version -1 or null parameters. Parse must be called before the properties are
 * read. CommandString and VersionString keep the raw attribute text, which is null when the
 * attribute is absent.
 */
using System.Xml;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal class RequestParser
    {
        private string entityBody;
        private RequestCommand commandType;
        /// <summary>
        /// -1 means the version attribute was missing or not an integer.
        /// </summary>
        private int commandVersion = -1;
        private CommandParameters commandParams;
        private string strCommand = string.Empty;
        private string strVersion = string.Empty;

        internal RequestCommand CommandType
        {
            get { return commandType; }
        }

        internal int CommandVersion
        {
            get { return commandVersion; }
        }

        internal CommandParameters CommandParams
        {
            get { return commandParams; }
        }

        internal string CommandString
        {
            get { return strCommand; }
        }

        internal string VersionString
        {
            get { return strVersion; }
        }

        internal RequestParser(string body)
        {
            entityBody = body;
        }

        internal bool Parse()
        {
            XmlDocument xmlDoc = BuildXmlDoc();
            if (xmlDoc != null)
            {
                commandType = ParseRequestCommand(xmlDoc);
                commandVersion = ParseCommandVersion(xmlDoc);
                commandParams = ParseCommandParameters(xmlDoc);
            }
            else
            {
                return false;
            }
            return true;
        }

        private XmlDocument BuildXmlDoc()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // LoadXml throws on a null or malformed body; any exception becomes a null
                // document, and Parse then returns false.
                xmlDoc.LoadXml(entityBody);
                return xmlDoc;
            }
            catch
            {
                return null;
            }
        }

        private RequestCommand ParseRequestCommand(XmlDocument xmlDoc)
        {
            try
            {
                XmlNode nodeRequest = xmlDoc.SelectSingleNode("repo_service/request");
                if (nodeRequest != null)
                {
                    strCommand = this.GetSpecifiedAttribute(nodeRequest, "command");
                    if (!string.IsNullOrEmpty(strCommand))
                    {
                        // Enum.Parse ignores case, so "LIST_USERS" gives list_users. It also
                        // accepts numeric text, so "7" gives list_users, and an undefined number
                        // yields an unnamed value instead of throwing.
                        RequestCommand command = (RequestCommand)System.Enum.Parse(
                                                    System.Type.GetType("Minoza.DSS.RepositoryService.Core.CommandHandler.RequestCommand"),
                                                    strCommand, true);
                        return command;
                    }
                }
            }
            catch
            {
                // An unknown name makes Enum.Parse throw, which ends up here as command_unknown.
                return RequestCommand.command_unknown;
            }
            return RequestCommand.command_unknown;
        }

        private int ParseCommandVersion(XmlDocument xmlDoc)
        {
            try
            {
                XmlNode nodeRequest = xmlDoc.SelectSingleNode("repo_service/request");
                if (nodeRequest != null)
                {
                    strVersion = this.GetSpecifiedAttribute(nodeRequest, "version");
                    if (!string.IsNullOrEmpty(strVersion))
                    {
                        int intVersion = -1;
                        // For example, "2" gives 2, while "v2" fails TryParse and falls through to
                        // -1.
                        if (int.TryParse(strVersion, out intVersion))
                        {
                            return intVersion;
                        }
                    }
                }
            }
            catch
            {
                return -1;
            }
            return -1;
        }

        private CommandParameters ParseCommandParameters(XmlDocument xmlDoc)
        {
            try
            {
                XmlNode nodeData = xmlDoc.SelectSingleNode("repo_service/data");
                // Without a data element, nodeData is null, so the exception is caught and the
                // method returns null parameters.
                XmlNodeList childNodes = nodeData.ChildNodes;
                if (childNodes != null)
                {
                    int count = childNodes.Count;
                    CommandParameters parameters = new CommandParameters();
                    for (int i = 0; i < count; i++)
                    {
                        XmlNode node = childNodes[i];
                        // The key is the element name and the value is all nested text, so
                        // <a><b>x</b></a> gives a = "x".
                        parameters.Add(node.Name, node.InnerText);
                    }
                    return parameters;
                }
            }
            catch
            { }
            return null;
        }

        private string GetSpecifiedAttribute(XmlNode node, string attributeName)
        {
            if (node != null && !string.IsNullOrEmpty(attributeName))
            {
                int iCountOfAttributes = node.Attributes.Count;
                for (int i = 0; i < iCountOfAttributes; i++)
                {
                    XmlAttribute attribute = node.Attributes[i];
                    // The attribute name is lowercased before comparing, so "Command" and
                    // "COMMAND" both match. Callers must pass the name in lowercase, and the first
                    // match wins.
                    if (attribute.Name.ToLower().Equals(attributeName))
                    {
                        return attribute.Value;
                    }
                }
            }
            return null;
        }
    }

}
