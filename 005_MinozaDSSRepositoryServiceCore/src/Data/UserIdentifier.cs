/*
=================================================

  UserIdentifier.cs

===================================================
 @class UserIdentifier
 @brief ユーザ識別情報の保持とパース。

 DccProfile.xml内の「IdInformation/Property」ノードをキャッシュとして保持する。
 また、入力パス毎の入力識別情報だけではなく、パース処理で一緒に作成されるユーザ氏名情報も保持する。

 @date  2014/01/31  新規作成
*/

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Security;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.Data
{
    /// <summary>
    /// Holds one user's identity and application-status values read from a profile XML document,
    /// and writes them back as a User XML fragment. IdentifierCreater builds these objects from an
    /// XmlDocument for the Author or the Transcriptionist role. For each role the type and enable
    /// attributes on Profile/IdInformation/Property/&lt;role&gt; decide whether a user (type "1")
    /// or a group (type "2") is read. The user's child elements fill the identity fields, and the
    /// role's ApplicationStatus section fills the version fields. Absent elements leave the
    /// matching fields null, and ToNodeString writes output version 1 or 2, where 2 adds
    /// PatchVersion.
    /// </summary>
    internal class UserIdentifier : ICachedObject
    {
        /// <summary>
        /// Fixed by the constructor; the LoginID property has no setter.
        /// </summary>
        private string loginID;

        // User情報
        private string firstName;
        private string lastName;
        private string fullName;
        private string emailAddress;
        private string phoneNumber;
        private string department;
        private string networkEnvironment;
        /// <summary>
        /// Filled from the user's Group child element and the only group value ToNodeString writes.
        /// </summary>
        private string groupName = null;
        /// <summary>
        /// Set only through the Group property; IdentifierCreater fills GroupName, not this
        /// reference.
        /// </summary>
        private GroupIdentifier groupRef = null; // we need only reference to Group.
        private string notes;

        // AppStatus情報
        private string moduleVersion;
        private string lastStartedDateTime;
        private string patchVersion;

        private string profilePath;
        /// <summary>
        /// Changed only by the ProfilePath setter, and only when the file exists at that moment.
        /// </summary>
        private DateTime timeStamp;

        internal UserIdentifier(string id)
        {
            loginID = id;
        }

        internal string LoginID
        {
            get { return loginID; }
        }

        internal string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        internal string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }
        internal string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }
        internal string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }
        internal string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }
        internal string Department
        {
            get { return department; }
            set { department = value; }
        }
        internal string NetworkEnvironment
        {
            get { return networkEnvironment; }
            set { networkEnvironment = value; }
        }

        internal string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        internal GroupIdentifier Group
        {
            get { return groupRef; }
            set { groupRef = value; }
        }

        internal string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        internal string ModuleVersion
        {
            get { return moduleVersion; }
            set { moduleVersion = value; }
        }
        internal string LastStartedDateTime
        {
            get { return lastStartedDateTime; }
            set { lastStartedDateTime = value; }
        }
        internal string PatchVersion
        {
            get { return patchVersion; }
            set { patchVersion = value; }
        }

        internal string ProfilePath
        {
            get { return profilePath; }
            // Storing a path also records the file's last write time, so setting it again
            // refreshes the time stamp.
            set
            {
                profilePath = value;
                // File-system errors are swallowed; the path is stored even when its time stamp
                // cannot be read.
                try
                {
                    // For a missing file the previous time stamp is kept.
                    if (File.Exists(profilePath))
                    {
                        timeStamp = File.GetLastWriteTime(profilePath);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A null field gives an empty element, for example &lt;Notes&gt;&lt;/Notes&gt;, because
        /// Esc returns null and string concatenation treats null as empty.
        /// </summary>
        public string ToNodeString(int outputVersion)
        {
            StringBuilder sb = new StringBuilder();
            // Version 1 has no PatchVersion element.
            if (outputVersion == 1)
            {
                sb.AppendLine("      <User>");
                sb.AppendLine("        <LoginID>" + XmlUtil.Esc(loginID) + "</LoginID>");
                sb.AppendLine("        <FirstName>" + XmlUtil.Esc(firstName) + "</FirstName>");
                sb.AppendLine("        <LastName>" + XmlUtil.Esc(lastName) + "</LastName>");
                sb.AppendLine("        <FullName>" + XmlUtil.Esc(fullName) + "</FullName>");
                sb.AppendLine("        <EmailAddress>" + XmlUtil.Esc(emailAddress) + "</EmailAddress>");
                sb.AppendLine("        <PhoneNumber>" + XmlUtil.Esc(phoneNumber) + "</PhoneNumber>");
                sb.AppendLine("        <Department>" + XmlUtil.Esc(department) + "</Department>");
                sb.AppendLine("        <NetworkEnvironment>" + XmlUtil.Esc(networkEnvironment) + "</NetworkEnvironment>");
                // A null GroupName is written as an empty Group element.
                sb.AppendLine("        <Group>" + XmlUtil.Esc(GroupName != null ? GroupName : "") + "</Group>");
                sb.AppendLine("        <Notes>" + XmlUtil.Esc(notes) + "</Notes>");
                sb.AppendLine("        <ModuleVersion>" + XmlUtil.Esc(moduleVersion) + "</ModuleVersion>");
                sb.AppendLine("        <LastStartedDateTime>" + XmlUtil.Esc(lastStartedDateTime) + "</LastStartedDateTime>");
                sb.AppendLine("      </User>");
            }
            else if (outputVersion == 2)
            {
                sb.AppendLine("      <User>");
                sb.AppendLine("        <LoginID>" + XmlUtil.Esc(loginID) + "</LoginID>");
                sb.AppendLine("        <FirstName>" + XmlUtil.Esc(firstName) + "</FirstName>");
                sb.AppendLine("        <LastName>" + XmlUtil.Esc(lastName) + "</LastName>");
                sb.AppendLine("        <FullName>" + XmlUtil.Esc(fullName) + "</FullName>");
                sb.AppendLine("        <EmailAddress>" + XmlUtil.Esc(emailAddress) + "</EmailAddress>");
                sb.AppendLine("        <PhoneNumber>" + XmlUtil.Esc(phoneNumber) + "</PhoneNumber>");
                sb.AppendLine("        <Department>" + XmlUtil.Esc(department) + "</Department>");
                sb.AppendLine("        <NetworkEnvironment>" + XmlUtil.Esc(networkEnvironment) + "</NetworkEnvironment>");
                sb.AppendLine("        <Group>" + XmlUtil.Esc(GroupName != null ? GroupName : "") + "</Group>");
                sb.AppendLine("        <Notes>" + XmlUtil.Esc(notes) + "</Notes>");
                sb.AppendLine("        <ModuleVersion>" + XmlUtil.Esc(moduleVersion) + "</ModuleVersion>");
                sb.AppendLine("        <PatchVersion>" + XmlUtil.Esc(patchVersion) + "</PatchVersion>");
                sb.AppendLine("        <LastStartedDateTime>" + XmlUtil.Esc(lastStartedDateTime) + "</LastStartedDateTime>");
                sb.AppendLine("      </User>");
            }

            // Any outputVersion other than 1 or 2 returns an empty string.
            return sb.ToString();
        }
    }

    /// <summary>
    /// Reads user and group identifiers for the Author and Transcriptionist roles out of one
    /// profile document; the DM methods read the Author branch and the TM methods read the
    /// Transcriptionist branch.
    /// </summary>
    internal class IdentifierCreater
    {
        /// <summary>
        /// May be null, in which case every getter returns null without touching XPath.
        /// </summary>
        XmlDocument xmlDoc = null;

        internal IdentifierCreater(XmlDocument xml)
        {
            xmlDoc = xml;
        }

        internal GroupIdentifier GetDMGroupIdentifier()
        {
            if (xmlDoc == null) return null;

            // The role node supplies the type and enable attributes; its GroupIdentifier child
            // supplies the group values.
            XmlNode authorNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Author");
            XmlNode groupNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Author/GroupIdentifier");
            
            return GetGroupIdentifier(authorNode, groupNode);
        }

        internal GroupIdentifier GetTMGroupIdentifier()
        {
            if (xmlDoc == null) return null;

            XmlNode transcriptionistNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Transcriptionist");
            XmlNode groupNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Transcriptionist/GroupIdentifier");
            
            return GetGroupIdentifier(transcriptionistNode, groupNode);
        }


        /// <summary>
        /// Returns a group only when the role node has type="2" and enable="1" and the group node
        /// has a Name child; a null node gives an empty dictionary, so the checks fail and null is
        /// returned.
        /// </summary>
        private GroupIdentifier GetGroupIdentifier(XmlNode typeNode, XmlNode groupNode) 
        {
            Dictionary<string, string> attr = XmlUtil.GetAttributeDictionary(typeNode);
            string type, enable;

            // The comparisons are exact string matches, so type="02" or enable="true" fail; a role
            // node with type="1" yields a user instead, never both from one node.
            if (attr.TryGetValue("type", out type) && attr.TryGetValue("enable", out enable) && type.Equals("2") && enable.Equals("1"))
            {
                // Two child elements with the same name make this call throw ArgumentException,
                // which is not caught here.
                Dictionary<string, string> node = XmlUtil.GetChildNodesDictionary(groupNode);
                string nameStr;
                if (node.TryGetValue("Name", out nameStr))
                {
                    GroupIdentifier ret = new GroupIdentifier(nameStr);
                    // Notes is null when the group node has no Notes child.
                    ret.Notes = GetParameter(node, "Notes");

                    return ret;
                }
            }

            return null;
        }


        internal UserIdentifier GetDMUserIdentifier()
        {
            if (xmlDoc == null) return null;

            XmlNode authorNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Author");
            XmlNode userNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Author/UserIdentifier");
            // Application status comes from AuthorInformation, a branch separate from
            // IdInformation.
            XmlNode appStatus = xmlDoc.SelectSingleNode("Profile/AuthorInformation/ApplicationStatus");
            
            return GetUserIdentifier(authorNode, userNode, appStatus);
        }

        internal UserIdentifier GetTMUserIdentifier()
        {
            if (xmlDoc == null) return null;

            XmlNode transcriptionistNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Transcriptionist");
            XmlNode userNode = xmlDoc.SelectSingleNode("Profile/IdInformation/Property/Transcriptionist/UserIdentifier");
            // The Transcriptionist's application status lives under TranscriptionInformation.
            XmlNode appStatus = xmlDoc.SelectSingleNode("Profile/TranscriptionInformation/ApplicationStatus");
            
            return GetUserIdentifier(transcriptionistNode, userNode, appStatus);
        }

        /// <summary>
        /// Same checks as GetGroupIdentifier but requiring type="1"; for example &lt;Author
        /// type="1" enable="1"&gt; with a LoginID child produces a user, while enable="0" produces
        /// null.
        /// </summary>
        private UserIdentifier GetUserIdentifier(XmlNode typeNode, XmlNode userNode, XmlNode appStatus)
        {
            Dictionary<string, string> attr = XmlUtil.GetAttributeDictionary(typeNode);
            string type, enable;

            if (attr.TryGetValue("type", out type) && attr.TryGetValue("enable", out enable) && type.Equals("1") && enable.Equals("1"))
            {
                Dictionary<string, string> node = XmlUtil.GetChildNodesDictionary(userNode);
                string loginID;
                
                // Only LoginID is required; an empty <LoginID/> still succeeds with an empty
                // string, because InnerText is "".
                if(node.TryGetValue("LoginID", out loginID))
                {
                    UserIdentifier ret = new UserIdentifier(loginID);
                    ret.FirstName = GetParameter(node, "FirstName");
                    ret.LastName = GetParameter(node, "LastName");
                    ret.FullName = GetParameter(node, "FullName");
                    ret.EmailAddress = GetParameter(node, "EmailAddress");
                    ret.PhoneNumber = GetParameter(node, "PhoneNumber");
                    ret.Department = GetParameter(node, "Department");
                    ret.NetworkEnvironment = GetParameter(node, "NetworkEnvironment");
                    ret.Notes = GetParameter(node, "Notes");
                    ret.GroupName = GetParameter(node, "Group");

                    // A missing ApplicationStatus node gives an empty dictionary, so
                    // ModuleVersion, LastStartedDateTime and PatchVersion stay null.
                    Dictionary<string, string> appStatusDict = XmlUtil.GetChildNodesDictionary(appStatus);
                    ret.ModuleVersion = GetParameter(appStatusDict, "ModuleVersion");
                    ret.LastStartedDateTime = GetParameter(appStatusDict, "LastStartedDateTime");
                    ret.PatchVersion = GetParameter(appStatusDict, "PatchVersion");
                    

                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a null dictionary, an empty key or an absent key, so a missing element
        /// never throws.
        /// </summary>
        private string GetParameter(Dictionary<string, string> dict, string key)
        {
            if(dict != null && !string.IsNullOrEmpty(key))
            {
                string ret = null;
				if (dict.TryGetValue(key, out ret))
				{
					return ret;
				}
            }

            return null;
        }
    }
}
