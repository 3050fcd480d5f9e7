// Stand-in for the maker's profile library OptionManagement (and, built with R5 defined, OptionManagementR5):
// its result codes, kinds, system information, the identifier records of a profile and IOptionManager.
// Only the members 006_ManagerTool (Common/Wrap) calls.
using System;
using System.Xml;

#if R5
namespace OptionManagementR5
#else
namespace OptionManagement
#endif
{
    /// <summary>Result of a library call.</summary>
    public enum Return
    {
        retSuccess = 0,
        retError = 1,
        retErrParam = 2,
        retErrAccess = 3,
        retNoFile = 4,
    }

    /// <summary>Which half of a profile is worked on: Profile/IdInformation/Property/Author or .../Transcriptionist.</summary>
    public enum UserType
    {
        Author = 1,
        Transcriptionist = 2,
    }

    /// <summary>A user profile (type="1", UserIdentifier) or a group profile (type="2", GroupIdentifier).</summary>
    public enum UserManagementCategory
    {
        User = 1,
        Group = 2,
    }

    /// <summary>The halves a profile file holds.</summary>
    [Flags]
    public enum ProfileType
    {
        None = 0,
        Author = 1,
        Transcriptionist = 2,
    }

    /// <summary>
    /// System information: strPath is the folder of the running program, strRepository the repository folder
    /// (value "Path" of the repository's registry key).
    /// </summary>
    public struct OdSystemInfo
    {
        public string strPath;
        public string strRepository;
    }

    /// <summary>
    /// The identification of one half of a profile: the user (or group) fields of
    /// Profile/IdInformation/Property/{Author|Transcriptionist} and the ApplicationStatus of its information section.
    /// </summary>
    public abstract class CfgIdIdentifier
    {
        /// <summary>type attribute: 1 user, 2 group.</summary>
        public UserManagementCategory emCategory = UserManagementCategory.User;
        /// <summary>enable attribute (0 or 1).</summary>
        public uint uiEnable;
        public string strLoginID = string.Empty;
        public string strFirstName = string.Empty;
        public string strLastName = string.Empty;
        public string strFullName = string.Empty;
        public string strPhoneNumber = string.Empty;
        public string strEmailAddress = string.Empty;
        public string strNetworkEnvironment = string.Empty;
        public string strDepartment = string.Empty;
        public string strUserNotes = string.Empty;
        /// <summary>The group a user belongs to (UserIdentifier/Group).</summary>
        public string strGroup = string.Empty;
        /// <summary>A group profile's name and notes (GroupIdentifier/Name, Notes).</summary>
        public string strGroupName = string.Empty;
        public string strGroupNotes = string.Empty;
        public string strModuleVersion = string.Empty;
#if !R5
        public uint uiPatchVersion;
#endif
        public DateTime dtLastStartedDateTime = DateTime.MinValue;
        /// <summary>A copy of the half's element (Author or Transcriptionist) as read: its FirstChild is that element.</summary>
        public XmlDocument XML = new XmlDocument();
    }

    public class CfgIdAuthorIdentifier : CfgIdIdentifier
    {
    }

    public class CfgIdTranscriptionistIdentifier : CfgIdIdentifier
    {
    }

    /// <summary>The calls the wrapper makes through the interface.</summary>
    public interface IOptionManager
    {
        /// <summary>Profile/@ModelType.</summary>
        uint uiModelType { get; }
        Return GetCfgIdAuthorIdentifier(out CfgIdAuthorIdentifier clsIdentifier);
        Return GetCfgIdTranscriptionistIdentifier(out CfgIdTranscriptionistIdentifier clsIdentifier);
        /// <summary>Empties the DeviceTransfer settings of the profile's half.</summary>
        Return ClearAllDeviceTransfer();
#if R5
        /// <summary>Profile/@Version.</summary>
        Return GetProfileVersion(out string strVersion);
#endif
    }
}
