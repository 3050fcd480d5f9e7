// Stand-in for the maker's profile library OptionManagement (and, built with R5 defined, OptionManagementR5):
// OptionMerge (import of settings between profiles) and GroupApplyProfile (a group's chosen settings onto a
// member). Settings are the children of a profile's information section other than ApplicationStatus
// (see OptionManager.cs). Only the members 006_ManagerTool calls.
using System;
using System.Collections;
using System.Xml;

#if R5
namespace OptionManagementR5
#else
namespace OptionManagement
#endif
{
    public class OptionMerge
    {
        /// <summary>Overwriting import: the destination takes all settings of the source and keeps its own identity.</summary>
        public bool Replace(OptionManager clsDst, OptionManager clsSrc)
        {
            if (clsDst == null || clsSrc == null || clsDst.Document == null || clsSrc.Document == null)
            {
                return false;
            }
            OptionManager.CopySettings(clsSrc.Document, clsSrc.emUserType, clsDst.Document, clsDst.emUserType);
            return true;
        }

        /// <summary>First import: the destination's settings go back to empty (the defaults).</summary>
        public bool Init(OptionManager clsDst)
        {
            if (clsDst == null || clsDst.Document == null)
            {
                return false;
            }
            XmlElement xmlInfo = OptionManager.GetOrCreate(clsDst.Document, OptionManager.InformationXPath(clsDst.emUserType));
            OptionManager.ClearSettings(xmlInfo);
            OptionManager.GetOrCreate(xmlInfo, "Option");
            OptionManager.GetOrCreate(xmlInfo, "DeviceTransfer");
            return true;
        }
    }

    public class GroupApplyProfile
    {
        /// <summary>
        /// Applies the group's settings chosen in tblGroupApply to a member: each key is a setting below the
        /// section's Option element (an element name or a relative XPath), applied when its value is true
        /// (bool, a non-zero number, or "1"/"true"). A setting the group lacks is removed from the member.
        /// </summary>
        public static bool Exec(OptionManager clsDst, OptionManager clsSrc, Hashtable tblGroupApply)
        {
            if (clsDst == null || clsSrc == null || clsDst.Document == null || clsSrc.Document == null || tblGroupApply == null)
            {
                return false;
            }
            XmlElement xmlDstOption = OptionManager.GetOrCreate(clsDst.Document, OptionManager.InformationXPath(clsDst.emUserType) + "/Option");
            XmlNode xmlSrcOption = clsSrc.Document.SelectSingleNode(OptionManager.InformationXPath(clsSrc.emUserType) + "/Option");
            foreach (DictionaryEntry entry in tblGroupApply)
            {
                string strKey = entry.Key as string;
                if (string.IsNullOrEmpty(strKey) || !IsApplied(entry.Value))
                {
                    continue;
                }
                XmlNode xmlSrcNode = (xmlSrcOption == null) ? null : xmlSrcOption.SelectSingleNode(strKey);
                XmlNode xmlDstNode = xmlDstOption.SelectSingleNode(strKey);
                if (xmlSrcNode == null)
                {
                    if (xmlDstNode != null)
                    {
                        xmlDstNode.ParentNode.RemoveChild(xmlDstNode);
                    }
                    continue;
                }
                XmlNode xmlNew = clsDst.Document.ImportNode(xmlSrcNode, true);
                if (xmlDstNode != null)
                {
                    xmlDstNode.ParentNode.ReplaceChild(xmlNew, xmlDstNode);
                }
                else
                {
                    xmlDstOption.AppendChild(xmlNew);
                }
            }
            return true;
        }

        private static bool IsApplied(object objValue)
        {
            if (objValue is bool)
            {
                return (bool)objValue;
            }
            if (objValue is int)
            {
                return (int)objValue != 0;
            }
            string strValue = (objValue == null) ? null : objValue.ToString();
            return strValue == "1" || string.Equals(strValue, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
