// Stand-in for the maker's profile library OptionManagement (and, built with R5 defined, OptionManagementR5):
// OptionManager reads and writes one profile XML file in the format the Repository Service (005) parses:
//   Profile[@Version][@ModelType]
//     IdInformation/Property/{Author|Transcriptionist}[@type 1 user / 2 group][@enable 0/1]
//       /UserIdentifier (LoginID FirstName LastName FullName EmailAddress PhoneNumber Department NetworkEnvironment Group Notes)
//       /GroupIdentifier (Name Notes)
//     {AuthorInformation|TranscriptionInformation}
//       /ApplicationStatus (ModuleVersion PatchVersion LastStartedDateTime), /Option (settings), /DeviceTransfer (settings)
// A repository (value "Path" of the registry key given to the constructor) keeps its profiles as 005 does:
// <Path>/R6/UserProfiles/User/<login>.xml and <Path>/R6/UserProfiles/Group/<group>.xml (R5: <Path>/R5/...).
// A profile name with a folder is used as it is; a bare name is looked up there.
// New profiles are written at once to strSCPProfileTempPath as tmp<guid>.xml; SetCfgId* change the profile in
// memory, Save (or CreateProfile) writes it to strProfileName. Only the members 006_ManagerTool calls.
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

#if R5
namespace OptionManagementR5
#else
namespace OptionManagement
#endif
{
    public class OptionManager : IOptionManager
    {
#if R5
        internal const string cPROFILE_VERSION = "5.2.0";
        internal const string cGENERATION_FOLDER = "R5";
#else
        internal const string cPROFILE_VERSION = "6.0.0";
        internal const string cGENERATION_FOLDER = "R6";
#endif
        private const string cREG_VAL_PATH = "Path";
        private const string cDATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

        private readonly string _strRegKey;
        private OdSystemInfo _stSystemInfo;
        private bool _blnSystemInfoPrepared;
        private XmlDocument _xmlProfile;
        private UserType _emUserType = UserType.Author;
        private UserManagementCategory _emCategory = UserManagementCategory.User;

        /// <param name="strRegKey">HKLM key of the repository (holds "Path").</param>
        public OptionManager(string strRegKey)
        {
            _strRegKey = strRegKey;
        }

        /// <summary>Full path of the profile file worked on.</summary>
        public string strProfileName { get; set; }

        /// <summary>Folder for profiles being made or handed on (created on use).</summary>
        public string strSCPProfileTempPath
        {
            get { return Path.Combine(Path.GetTempPath(), "SCPProfile"); }
        }

        #region System information
        public Return PrepareOdSystemInfo()
        {
            string strBase = AppDomain.CurrentDomain.BaseDirectory;
            _stSystemInfo.strPath = strBase.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            _stSystemInfo.strRepository = ReadRepositoryPath(_strRegKey) ?? string.Empty;
            _blnSystemInfoPrepared = true;
            return Return.retSuccess;
        }

        public Return GetSystemInfo(out OdSystemInfo stInfo)
        {
            if (!_blnSystemInfoPrepared)
            {
                PrepareOdSystemInfo();
            }
            stInfo = _stSystemInfo;
            return Return.retSuccess;
        }

        /// <summary>Writes strRepository back to the repository's registry key as "Path".</summary>
        public Return SetSystemInfo(OdSystemInfo stInfo)
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(_strRegKey))
                {
                    rk.SetValue(cREG_VAL_PATH, stInfo.strRepository ?? string.Empty);
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException || ex is System.Security.SecurityException)
            {
                return Return.retErrAccess;
            }
            _stSystemInfo = stInfo;
            _blnSystemInfoPrepared = true;
            return Return.retSuccess;
        }

        private static string ReadRepositoryPath(string strRegKey)
        {
            if (string.IsNullOrEmpty(strRegKey))
            {
                return null;
            }
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegKey))
            {
                object obj = (rk == null) ? null : rk.GetValue(cREG_VAL_PATH);
                return (obj == null) ? null : obj.ToString();
            }
        }
        #endregion

        #region Profile files
        /// <summary>Where a profile name lies: a name with a folder as it is, a bare name in the repository's folder.</summary>
        internal string ResolveProfilePath(string strName, UserManagementCategory emCategory)
        {
            if (Path.IsPathRooted(strName) || strName.IndexOfAny(new char[] { '/', '\\' }) >= 0)
            {
                return strName;
            }
            string strRepository = ReadRepositoryPath(_strRegKey);
            if (string.IsNullOrEmpty(strRepository))
            {
                return null;
            }
            string strFolder = Path.Combine(Path.Combine(Path.Combine(strRepository, cGENERATION_FOLDER), "UserProfiles"),
                emCategory == UserManagementCategory.Group ? "Group" : "User");
            if (string.IsNullOrEmpty(Path.GetExtension(strName)))
            {
                strName += ".xml";
            }
            return Path.Combine(strFolder, strName);
        }

        /// <summary>Deletes a profile file; true only when a file was deleted.</summary>
        public static bool DeleteFile(string strPath, string strRegKey)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return false;
            }
            try
            {
                string strFile = new OptionManager(strRegKey).ResolveProfilePath(strPath, UserManagementCategory.User);
                if (strFile == null || !File.Exists(strFile))
                {
                    return false;
                }
                File.Delete(strFile);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>A new profile of the kind, seeded from the group's profile when the group has one.</summary>
        public Return Initialize(UserManagementCategory emCategory, UserType emUserType, out string strProfileName, string strGroupName)
        {
            return InitializeNew(emCategory, emUserType, out strProfileName, strGroupName, null, null);
        }

        /// <summary>A new profile whose settings are copied from a source group (for a group) or source user (for a user).</summary>
        public Return Initialize(UserManagementCategory emCategory, UserType emUserType, out string strProfileName,
            string strGroupName, string strSrcGroupName, string strSrcUserName)
        {
            return InitializeNew(emCategory, emUserType, out strProfileName, strGroupName, strSrcGroupName, strSrcUserName);
        }

        /// <summary>Opens an existing profile.</summary>
        public Return Initialize(UserManagementCategory emCategory, UserType emUserType, string strProfileName)
        {
            _emCategory = emCategory;
            _emUserType = emUserType;
            _xmlProfile = null;
            if (string.IsNullOrEmpty(strProfileName))
            {
                return Return.retErrParam;
            }
            string strPath = ResolveProfilePath(strProfileName, emCategory);
            if (strPath == null || !File.Exists(strPath))
            {
                return Return.retNoFile;
            }
            XmlDocument xmlDoc;
            Return emRet = LoadProfile(strPath, out xmlDoc);
            if (emRet != Return.retSuccess)
            {
                return emRet;
            }
            _xmlProfile = xmlDoc;
            this.strProfileName = strPath;
            return Return.retSuccess;
        }

        private Return InitializeNew(UserManagementCategory emCategory, UserType emUserType, out string strProfileName,
            string strGroupName, string strSrcGroupName, string strSrcUserName)
        {
            strProfileName = string.Empty;
            _emCategory = emCategory;
            _emUserType = emUserType;
            _xmlProfile = null;

            // the profile the settings come from: the copy source, else the group's own profile if it has one
            string strSeed = null;
            bool blnSeedRequired = false;
            if (emCategory == UserManagementCategory.User && !string.IsNullOrEmpty(strSrcUserName))
            {
                strSeed = ResolveProfilePath(strSrcUserName, UserManagementCategory.User);
                blnSeedRequired = true;
            }
            else if (emCategory == UserManagementCategory.Group && !string.IsNullOrEmpty(strSrcGroupName))
            {
                strSeed = ResolveProfilePath(strSrcGroupName, UserManagementCategory.Group);
                blnSeedRequired = true;
            }
            else if (emCategory == UserManagementCategory.User && !string.IsNullOrEmpty(strGroupName))
            {
                strSeed = ResolveProfilePath(strGroupName, UserManagementCategory.Group);
            }

            XmlDocument xmlDoc = CreateSkeleton(emCategory, emUserType);
            if (strSeed != null && File.Exists(strSeed))
            {
                XmlDocument xmlSeed;
                Return emRet = LoadProfile(strSeed, out xmlSeed);
                if (emRet != Return.retSuccess)
                {
                    return emRet;
                }
                CopySettings(xmlSeed, emUserType, xmlDoc, emUserType);
            }
            else if (blnSeedRequired)
            {
                return Return.retNoFile;
            }

            if (emCategory == UserManagementCategory.User && !string.IsNullOrEmpty(strGroupName))
            {
                XmlElement xmlUser = (XmlElement)xmlDoc.SelectSingleNode(HalfXPath(emUserType) + "/UserIdentifier");
                SetChildText(xmlUser, "Group", strGroupName);
            }

            string strPath = Path.Combine(strSCPProfileTempPath, "tmp" + Guid.NewGuid().ToString("N") + ".xml");
            if (!WriteProfile(xmlDoc, strPath))
            {
                return Return.retErrAccess;
            }
            _xmlProfile = xmlDoc;
            this.strProfileName = strPath;
            strProfileName = strPath;
            return Return.retSuccess;
        }

        /// <summary>Writes a profile that is not yet there; false if strProfileName already exists or cannot be written.</summary>
        public bool CreateProfile()
        {
            if (_xmlProfile == null || string.IsNullOrEmpty(strProfileName) || File.Exists(strProfileName))
            {
                return false;
            }
            return WriteProfile(_xmlProfile, strProfileName);
        }

        /// <summary>Writes the profile to strProfileName.</summary>
        public bool Save()
        {
            if (_xmlProfile == null || string.IsNullOrEmpty(strProfileName))
            {
                return false;
            }
            return WriteProfile(_xmlProfile, strProfileName);
        }

        private static Return LoadProfile(string strPath, out XmlDocument xmlDoc)
        {
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(strPath);
            }
            catch (XmlException)
            {
                xmlDoc = null;
                return Return.retError;
            }
            catch (FileNotFoundException)
            {
                xmlDoc = null;
                return Return.retNoFile;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                xmlDoc = null;
                return Return.retErrAccess;
            }
            if (xmlDoc.DocumentElement == null || xmlDoc.DocumentElement.Name != "Profile")
            {
                xmlDoc = null;
                return Return.retError;
            }
            return Return.retSuccess;
        }

        private static bool WriteProfile(XmlDocument xmlDoc, string strPath)
        {
            try
            {
                string strDir = Path.GetDirectoryName(strPath);
                if (!string.IsNullOrEmpty(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = new UTF8Encoding(false);
                using (XmlWriter writer = XmlWriter.Create(strPath, settings))
                {
                    xmlDoc.Save(writer);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }
        #endregion

        #region Profile contents
        internal static string HalfXPath(UserType emUserType)
        {
            return "Profile/IdInformation/Property/" + (emUserType == UserType.Transcriptionist ? "Transcriptionist" : "Author");
        }

        internal static string InformationXPath(UserType emUserType)
        {
            return "Profile/" + (emUserType == UserType.Transcriptionist ? "TranscriptionInformation" : "AuthorInformation");
        }

        internal XmlDocument Document { get { return _xmlProfile; } }
        internal UserType emUserType { get { return _emUserType; } }

        private static XmlDocument CreateSkeleton(UserManagementCategory emCategory, UserType emUserType)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement xmlRoot = xmlDoc.CreateElement("Profile");
            xmlRoot.SetAttribute("Version", cPROFILE_VERSION);
            xmlRoot.SetAttribute("ModelType", "0");
            xmlDoc.AppendChild(xmlRoot);
            XmlElement xmlHalf = GetOrCreate(xmlDoc, HalfXPath(emUserType));
            xmlHalf.SetAttribute("type", ((int)emCategory).ToString());
            xmlHalf.SetAttribute("enable", "1");
            if (emCategory == UserManagementCategory.Group)
            {
                XmlElement xmlGroup = GetOrCreate(xmlHalf, "GroupIdentifier");
                SetChildText(xmlGroup, "Name", string.Empty);
                SetChildText(xmlGroup, "Notes", string.Empty);
            }
            else
            {
                XmlElement xmlUser = GetOrCreate(xmlHalf, "UserIdentifier");
                foreach (string strName in s_aryUserFields)
                {
                    SetChildText(xmlUser, strName, string.Empty);
                }
            }
            XmlElement xmlInfo = GetOrCreate(xmlDoc, InformationXPath(emUserType));
            XmlElement xmlStatus = GetOrCreate(xmlInfo, "ApplicationStatus");
            SetChildText(xmlStatus, "ModuleVersion", string.Empty);
#if !R5
            SetChildText(xmlStatus, "PatchVersion", string.Empty);
#endif
            SetChildText(xmlStatus, "LastStartedDateTime", string.Empty);
            GetOrCreate(xmlInfo, "Option");
            GetOrCreate(xmlInfo, "DeviceTransfer");
            return xmlDoc;
        }

        private static readonly string[] s_aryUserFields = new string[] {
            "LoginID", "FirstName", "LastName", "FullName", "EmailAddress", "PhoneNumber",
            "Department", "NetworkEnvironment", "Group", "Notes" };

        /// <summary>The element at a path of plain names below a node, made where missing.</summary>
        internal static XmlElement GetOrCreate(XmlNode xmlParent, string strPath)
        {
            XmlDocument xmlDoc = (xmlParent as XmlDocument) ?? xmlParent.OwnerDocument;
            XmlNode xmlNode = xmlParent;
            foreach (string strName in strPath.Split('/'))
            {
                XmlNode xmlChild = xmlNode.SelectSingleNode(strName);
                if (xmlChild == null)
                {
                    xmlChild = xmlNode.AppendChild(xmlDoc.CreateElement(strName));
                }
                xmlNode = xmlChild;
            }
            return (XmlElement)xmlNode;
        }

        private static void SetChildText(XmlElement xmlParent, string strName, string strValue)
        {
            GetOrCreate(xmlParent, strName).InnerText = strValue ?? string.Empty;
        }

        private static string ChildText(XmlNode xmlParent, string strName)
        {
            XmlNode xmlChild = (xmlParent == null) ? null : xmlParent.SelectSingleNode(strName);
            return (xmlChild == null) ? string.Empty : xmlChild.InnerText;
        }

        /// <summary>The settings of an information section: every child but ApplicationStatus.</summary>
        internal static void CopySettings(XmlDocument xmlSrc, UserType emSrcType, XmlDocument xmlDst, UserType emDstType)
        {
            XmlElement xmlDstInfo = GetOrCreate(xmlDst, InformationXPath(emDstType));
            ClearSettings(xmlDstInfo);
            XmlNode xmlSrcInfo = xmlSrc.SelectSingleNode(InformationXPath(emSrcType));
            if (xmlSrcInfo == null)
            {
                return;
            }
            foreach (XmlNode xmlChild in xmlSrcInfo.ChildNodes)
            {
                if (xmlChild.NodeType == XmlNodeType.Element && xmlChild.Name != "ApplicationStatus")
                {
                    xmlDstInfo.AppendChild(xmlDst.ImportNode(xmlChild, true));
                }
            }
        }

        internal static void ClearSettings(XmlElement xmlInfo)
        {
            for (int i = xmlInfo.ChildNodes.Count - 1; i >= 0; i--)
            {
                if (xmlInfo.ChildNodes[i].Name != "ApplicationStatus")
                {
                    xmlInfo.RemoveChild(xmlInfo.ChildNodes[i]);
                }
            }
        }

        uint IOptionManager.uiModelType
        {
            get
            {
                uint uiModel = 0;
                if (_xmlProfile != null && _xmlProfile.DocumentElement != null)
                {
                    uint.TryParse(_xmlProfile.DocumentElement.GetAttribute("ModelType"), out uiModel);
                }
                return uiModel;
            }
        }

        Return IOptionManager.GetCfgIdAuthorIdentifier(out CfgIdAuthorIdentifier clsIdentifier)
        {
            clsIdentifier = null;
            if (_xmlProfile == null)
            {
                return Return.retError;
            }
            clsIdentifier = new CfgIdAuthorIdentifier();
            ReadIdentifier(clsIdentifier, UserType.Author);
            return Return.retSuccess;
        }

        Return IOptionManager.GetCfgIdTranscriptionistIdentifier(out CfgIdTranscriptionistIdentifier clsIdentifier)
        {
            clsIdentifier = null;
            if (_xmlProfile == null)
            {
                return Return.retError;
            }
            clsIdentifier = new CfgIdTranscriptionistIdentifier();
            ReadIdentifier(clsIdentifier, UserType.Transcriptionist);
            return Return.retSuccess;
        }

        public Return SetCfgIdAuthorIdentifier(CfgIdAuthorIdentifier clsIdentifier)
        {
            return WriteIdentifier(clsIdentifier, UserType.Author);
        }

        public Return SetCfgIdTranscriptionistIdentifier(CfgIdTranscriptionistIdentifier clsIdentifier)
        {
            return WriteIdentifier(clsIdentifier, UserType.Transcriptionist);
        }

        private void ReadIdentifier(CfgIdIdentifier clsId, UserType emType)
        {
            XmlElement xmlHalf = _xmlProfile.SelectSingleNode(HalfXPath(emType)) as XmlElement;
            clsId.emCategory = _emCategory;
            if (xmlHalf != null)
            {
                clsId.emCategory = (xmlHalf.GetAttribute("type") == "2") ? UserManagementCategory.Group : UserManagementCategory.User;
                uint.TryParse(xmlHalf.GetAttribute("enable"), out clsId.uiEnable);
                XmlNode xmlUser = xmlHalf.SelectSingleNode("UserIdentifier");
                clsId.strLoginID = ChildText(xmlUser, "LoginID");
                clsId.strFirstName = ChildText(xmlUser, "FirstName");
                clsId.strLastName = ChildText(xmlUser, "LastName");
                clsId.strFullName = ChildText(xmlUser, "FullName");
                clsId.strEmailAddress = ChildText(xmlUser, "EmailAddress");
                clsId.strPhoneNumber = ChildText(xmlUser, "PhoneNumber");
                clsId.strDepartment = ChildText(xmlUser, "Department");
                clsId.strNetworkEnvironment = ChildText(xmlUser, "NetworkEnvironment");
                clsId.strGroup = ChildText(xmlUser, "Group");
                clsId.strUserNotes = ChildText(xmlUser, "Notes");
                XmlNode xmlGroup = xmlHalf.SelectSingleNode("GroupIdentifier");
                clsId.strGroupName = ChildText(xmlGroup, "Name");
                clsId.strGroupNotes = ChildText(xmlGroup, "Notes");
                clsId.XML.AppendChild(clsId.XML.ImportNode(xmlHalf, true));
            }
            XmlNode xmlStatus = _xmlProfile.SelectSingleNode(InformationXPath(emType) + "/ApplicationStatus");
            clsId.strModuleVersion = ChildText(xmlStatus, "ModuleVersion");
#if !R5
            uint.TryParse(ChildText(xmlStatus, "PatchVersion"), out clsId.uiPatchVersion);
#endif
            DateTime dt;
            clsId.dtLastStartedDateTime = DateTime.TryParseExact(ChildText(xmlStatus, "LastStartedDateTime"), cDATETIME_FORMAT,
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt) ? dt : DateTime.MinValue;
        }

        private Return WriteIdentifier(CfgIdIdentifier clsId, UserType emType)
        {
            if (clsId == null)
            {
                return Return.retErrParam;
            }
            if (_xmlProfile == null)
            {
                return Return.retError;
            }
            XmlElement xmlHalf = GetOrCreate(_xmlProfile, HalfXPath(emType));
            xmlHalf.SetAttribute("type", ((int)clsId.emCategory).ToString());
            xmlHalf.SetAttribute("enable", clsId.uiEnable.ToString());
            if (clsId.emCategory == UserManagementCategory.Group)
            {
                XmlNode xmlOld = xmlHalf.SelectSingleNode("UserIdentifier");
                if (xmlOld != null)
                {
                    xmlHalf.RemoveChild(xmlOld);
                }
                XmlElement xmlGroup = GetOrCreate(xmlHalf, "GroupIdentifier");
                SetChildText(xmlGroup, "Name", clsId.strGroupName);
                SetChildText(xmlGroup, "Notes", clsId.strGroupNotes);
            }
            else
            {
                XmlNode xmlOld = xmlHalf.SelectSingleNode("GroupIdentifier");
                if (xmlOld != null)
                {
                    xmlHalf.RemoveChild(xmlOld);
                }
                XmlElement xmlUser = GetOrCreate(xmlHalf, "UserIdentifier");
                SetChildText(xmlUser, "LoginID", clsId.strLoginID);
                SetChildText(xmlUser, "FirstName", clsId.strFirstName);
                SetChildText(xmlUser, "LastName", clsId.strLastName);
                SetChildText(xmlUser, "FullName", clsId.strFullName);
                SetChildText(xmlUser, "EmailAddress", clsId.strEmailAddress);
                SetChildText(xmlUser, "PhoneNumber", clsId.strPhoneNumber);
                SetChildText(xmlUser, "Department", clsId.strDepartment);
                SetChildText(xmlUser, "NetworkEnvironment", clsId.strNetworkEnvironment);
                SetChildText(xmlUser, "Group", clsId.strGroup);
                SetChildText(xmlUser, "Notes", clsId.strUserNotes);
            }
            XmlElement xmlStatus = GetOrCreate(_xmlProfile, InformationXPath(emType) + "/ApplicationStatus");
            SetChildText(xmlStatus, "ModuleVersion", clsId.strModuleVersion);
#if !R5
            SetChildText(xmlStatus, "PatchVersion", clsId.uiPatchVersion == 0 ? string.Empty : clsId.uiPatchVersion.ToString());
#endif
            SetChildText(xmlStatus, "LastStartedDateTime", clsId.dtLastStartedDateTime == DateTime.MinValue ? string.Empty
                : clsId.dtLastStartedDateTime.ToString(cDATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture));
            return Return.retSuccess;
        }

        /// <summary>Which halves the profile holds enabled.</summary>
        public ProfileType GetProfileType()
        {
            ProfileType emType = ProfileType.None;
            if (_xmlProfile == null)
            {
                return emType;
            }
            XmlElement xmlAuthor = _xmlProfile.SelectSingleNode(HalfXPath(UserType.Author)) as XmlElement;
            if (xmlAuthor != null && xmlAuthor.GetAttribute("enable") == "1")
            {
                emType |= ProfileType.Author;
            }
            XmlElement xmlTrans = _xmlProfile.SelectSingleNode(HalfXPath(UserType.Transcriptionist)) as XmlElement;
            if (xmlTrans != null && xmlTrans.GetAttribute("enable") == "1")
            {
                emType |= ProfileType.Transcriptionist;
            }
            return emType;
        }

        Return IOptionManager.ClearAllDeviceTransfer()
        {
            if (_xmlProfile == null)
            {
                return Return.retError;
            }
            XmlElement xmlTransfer = GetOrCreate(_xmlProfile, InformationXPath(_emUserType) + "/DeviceTransfer");
            while (xmlTransfer.HasChildNodes)
            {
                xmlTransfer.RemoveChild(xmlTransfer.FirstChild);
            }
            return Return.retSuccess;
        }

#if R5
        Return IOptionManager.GetProfileVersion(out string strVersion)
        {
            strVersion = string.Empty;
            if (_xmlProfile == null || _xmlProfile.DocumentElement == null)
            {
                return Return.retError;
            }
            strVersion = _xmlProfile.DocumentElement.GetAttribute("Version");
            return Return.retSuccess;
        }
#endif

        /// <summary>
        /// Takes the user data of another profile: its IdInformation and the ApplicationStatus of its sections,
        /// keeping this profile's settings.
        /// </summary>
        public bool MergeUserData(OptionManager clsSrc)
        {
            if (clsSrc == null || clsSrc._xmlProfile == null || _xmlProfile == null)
            {
                return false;
            }
            XmlNode xmlSrcId = clsSrc._xmlProfile.SelectSingleNode("Profile/IdInformation");
            if (xmlSrcId == null)
            {
                return false;
            }
            XmlElement xmlRoot = _xmlProfile.DocumentElement;
            XmlNode xmlOldId = xmlRoot.SelectSingleNode("IdInformation");
            XmlNode xmlNewId = _xmlProfile.ImportNode(xmlSrcId, true);
            if (xmlOldId != null)
            {
                xmlRoot.ReplaceChild(xmlNewId, xmlOldId);
            }
            else
            {
                xmlRoot.PrependChild(xmlNewId);
            }
            foreach (UserType emType in new UserType[] { UserType.Author, UserType.Transcriptionist })
            {
                XmlNode xmlSrcStatus = clsSrc._xmlProfile.SelectSingleNode(InformationXPath(emType) + "/ApplicationStatus");
                if (xmlSrcStatus == null)
                {
                    continue;
                }
                XmlElement xmlInfo = GetOrCreate(_xmlProfile, InformationXPath(emType));
                XmlNode xmlOldStatus = xmlInfo.SelectSingleNode("ApplicationStatus");
                XmlNode xmlNewStatus = _xmlProfile.ImportNode(xmlSrcStatus, true);
                if (xmlOldStatus != null)
                {
                    xmlInfo.ReplaceChild(xmlNewStatus, xmlOldStatus);
                }
                else
                {
                    xmlInfo.PrependChild(xmlNewStatus);
                }
            }
            return true;
        }
        #endregion
    }
}
