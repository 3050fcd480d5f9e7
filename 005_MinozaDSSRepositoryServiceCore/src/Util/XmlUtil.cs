/*
=========================================================

  XmlUtil.cs

==========================================================
 @class XmlUtil
 @brief Xmlユーティリティ
 @date  2014/03/31
*/
using System.Xml;
using System.Collections.Generic;
using System.Security;

namespace Minoza.DSS.RepositoryService.Core.Util
{
    /// <summary>
    /// Helpers that copy an XmlNode's attributes or child nodes into name-to-text dictionaries and
    /// escape text for XML. A null node gives an empty dictionary, which callers such as
    /// IdentifierCreater rely on to fail their lookups quietly.
    /// </summary>
    internal class XmlUtil
    {
        internal static Dictionary<string, string> GetAttributeDictionary(XmlNode node)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            if (node != null)
            {
                XmlAttributeCollection attr = node.Attributes;

                foreach (XmlAttribute att in attr)
                {
                    ret.Add(att.Name, att.Value);
                }
            }

            return ret;
        }

        internal static Dictionary<string, string> GetChildNodesDictionary(XmlNode node)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            if (node != null)
            {
                XmlNodeList nodeList = node.ChildNodes;

                foreach (XmlNode n in nodeList)
                {
                    // Every child node is included, text and comment nodes under names like
                    // "#text"; InnerText joins all descendant text, and two children sharing a
                    // name make Add throw ArgumentException.
                    ret.Add(n.Name, n.InnerText);
                }
            }

            return ret;
        }

        internal static string Esc(string rawStr)
        {
            // Replaces <, >, &, " and ' with XML entities; a null input returns null.
            return SecurityElement.Escape(rawStr);   
        }
    }
}
