using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DSS.DSSLogger;
using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Management;
using ManagerTool.Module;
using ManagerTool.Update;
using ManagerTool.User;

namespace ManagerTool.Repository
{
    /// <summary>
    /// One repository: a shared folder (R5, ODMS) or a Repository Service (ODMS_Service) reached over
    /// HTTP. It holds the repository's user managers, software and firmware managers and firmware
    /// update thread, and does every read and write of profiles, package files and update XMLs.
    ///
    /// Folder repository layout (ODMS; R5 has R5 in place of R6):
    ///   &lt;path&gt;\R6\UserProfiles\User\&lt;login ID&gt;.xml, ...\Group\&lt;group name&gt;.xml   profiles
    ///   &lt;path&gt;\Softwares\&lt;module file&gt; (a cabinet unpacked, an .msi copied beside)  software files
    ///   &lt;path&gt;\Firmwares\&lt;module file&gt;                                          firmware files
    ///   &lt;path&gt;\{Softwares|Firmwares}\UpdateInfo\...                             update XMLs
    ///   &lt;path&gt;\Redirect.xml                                                   left where data moved away
    /// A Repository Service repository keeps its profiles in the service; they are copied to a local
    /// folder (same layout, under the temp folder) to be read and written, and its package files lie
    /// in the service's updater repository folder.
    /// </summary>
    public class MTRepositoryManager
    {
        #region Constants
        private const string cFOLDER_R5 = "R5";
        private const string cFOLDER_R6 = "R6";
        private const string cFOLDER_USER_PROFILES = "UserProfiles";
        private const string cFOLDER_USER = "User";
        private const string cFOLDER_GROUP = "Group";
        private const string cFOLDER_UPDATE_INFO = "UpdateInfo";
        private const string cPROFILE_EXTENSION = ".xml";
        private const string cREDIRECT_FILE_NAME = "Redirect.xml";
        private const string cSOFTWARE_UPDATE_FILE_NAME = "SoftwareUpdate.xml";
        private const string cFIRMWARE_UPDATE_FILE_NAME = "FirmwareUpdate.xml";
        private const string cSCP_TEMP_FOLDER_1 = "Minoza";
        private const string cSCP_TEMP_FOLDER_2 = "SCP";
        private const string cCAB_EXTENSION = ".cab";
        private const string cMSI_EXTENSION = ".msi";

        private const string cRS_TYPE_AUTHOR = "author";
        private const string cRS_TYPE_TRANSCRIPTIONIST = "transcriptionist";
        private const int cLIST_USERS_VERSION = 2;

        /// <summary>Names of the two user managers, as shown (the GUI sets them from its texts).</summary>
        public static string strAUTHORS_STR = MTUserManagers.cAUTHORS_STR;
        public static string strTRANSRS_STR = MTUserManagers.cTRANSRS_STR;
        #endregion

        #region Fields
        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.TOOL);

        private MTRepositorySetting _clsRepoSetting;
        private string _strRSUpdaterPath = string.Empty;
        private bool _blnAvailable = true;
        private MTUserManagers _clsUserManagers;
        private MTSoftwareManager _clsMTSoftwareManager;
        private MTFirmwareManager _clsMTFirmwareManager;
        private MTPackageUpdateThread _clsMTFirmwareUpdateThread;
        private MTRepositoryWatchThread _clsRepoWatchThread;
        private bool _blnDownloadSettingConnected;
        /// <summary>Lock IDs of the service profiles read with a lock, by "User/target" or "Group/target".</summary>
        private Dictionary<string, string> _hstLockID = new Dictionary<string, string>();
        private object _objXmlLock = new object();

        /// <summary>Raised after each file NetworkFileCopy has copied (progress of copies).</summary>
        public static event EventHandler FileCopyEvent;
        #endregion

        #region Constructor
        public MTRepositoryManager(MTRepositorySetting clsRepoSetting)
        {
            _clsRepoSetting = clsRepoSetting;
        }
        #endregion

        #region Properties
        public MTRepositorySetting clsRepoSetting
        {
            get { return _clsRepoSetting; }
        }

        public string Name
        {
            get { return _clsRepoSetting.strName; }
        }

        public string Address
        {
            get { return _clsRepoSetting.strAddress; }
        }

        public int PortNumber
        {
            get { return _clsRepoSetting.PortNumber; }
        }

        public int RepositoryOrder
        {
            get { return _clsRepoSetting.Order; }
        }

        /// <summary>Watch interval in seconds.</summary>
        public int Interval
        {
            get { return _clsRepoSetting.Interval; }
        }

        public RepositoryType emRepositoryType
        {
            get { return _clsRepoSetting.Type; }
        }

        public RepositoryVer emRepositoryVer
        {
            get { return _clsRepoSetting.Type == RepositoryType.R5 ? RepositoryVer.VER_R5 : RepositoryVer.VER_R6; }
        }

        /// <summary>False while the repository could not be checked.</summary>
        public bool blnAvailable
        {
            get { return _blnAvailable; }
            set { _blnAvailable = value; }
        }

        /// <summary>
        /// The repository folder: the shared folder, or for a Repository Service its updater
        /// repository folder (empty until the service told it).
        /// </summary>
        public string strRepositoryPath
        {
            get
            {
                if (emRepositoryType == RepositoryType.ODMS_Service)
                {
                    return _strRSUpdaterPath;
                }
                return _clsRepoSetting.strFolder;
            }
            set
            {
                if (emRepositoryType == RepositoryType.ODMS_Service)
                {
                    _strRSUpdaterPath = value;
                }
                else
                {
                    _clsRepoSetting.strFolder = value;
                }
            }
        }

        public string cFOLDER_SOFTWARES
        {
            get { return "Softwares"; }
        }

        public string cFOLDER_FIRMWARES
        {
            get { return "Firmwares"; }
        }

        public MTUserManagers clsUserManagers
        {
            get { return _clsUserManagers; }
        }

        public MTSoftwareManager clsMTSoftwareManager
        {
            get { return _clsMTSoftwareManager; }
        }

        public MTFirmwareManager clsMTFirmwareManager
        {
            get { return _clsMTFirmwareManager; }
        }

        public MTPackageUpdateThread clsMTFirmwareUpdateThread
        {
            get { return _clsMTFirmwareUpdateThread; }
        }

        /// <summary>The watch thread; the main form creates and registers it.</summary>
        public MTRepositoryWatchThread clsRepoWatchThread
        {
            get { return _clsRepoWatchThread; }
            set { _clsRepoWatchThread = value; }
        }
        #endregion

        #region Initialisation
        /// <summary>
        /// Creates the repository's user managers, software and firmware managers and the firmware
        /// update thread (which starts its timer).
        /// </summary>
        public void Initialize()
        {
            _clsUserManagers = new MTUserManagers(this);
            _clsMTSoftwareManager = new MTSoftwareManager(this);
            _clsMTFirmwareManager = new MTFirmwareManager(this);
            _clsMTFirmwareUpdateThread = new MTPackageUpdateThread(_clsMTFirmwareManager);
            _blnDownloadSettingConnected = true;
        }

        /// <summary>
        /// Asks the Repository Service for its updater repository folder, which becomes
        /// strRepositoryPath, and prepares the local folder its profiles are copied to. False when the
        /// service does not answer; with blnThrowException it throws MTRepositoryServiceException instead.
        /// </summary>
        public bool InitialRepositoryService(bool blnThrowException)
        {
            Directory.CreateDirectory(getProfileFolder(MTProfileClass.Type.User));
            Directory.CreateDirectory(getProfileFolder(MTProfileClass.Type.Group));
            OptionManager.SetSystemInfo_strRepository(emRepositoryVer, RepositoryOrder, getRSProfileRoot());
            try
            {
                int iResult;
                XmlNode clsData = getRSClient().Request("get_updater_repository", 1, null, out iResult);
                if (iResult == MTRepositoryServiceClient.cRESULT_SUCCESS && clsData != null)
                {
                    XmlNode clsPath = clsData.SelectSingleNode("path");
                    _strRSUpdaterPath = clsPath == null ? string.Empty : clsPath.InnerText;
                }
                else
                {
                    _strRSUpdaterPath = string.Empty;
                }
                return true;
            }
            catch (Exception ex)
            {
                logging.Error("MTRepositoryManager", "InitialRepositoryService", "Repository Service [" + Name + "] does not answer.", ex);
                _strRSUpdaterPath = string.Empty;
                if (blnThrowException)
                {
                    throw new MTRepositoryServiceException(ex, Name);
                }
                return false;
            }
        }

        /// <summary>Takes the option's download setting changes to the firmware update thread again.</summary>
        public void ConnectDownloadSettingEvent()
        {
            if (_clsMTFirmwareUpdateThread == null || _blnDownloadSettingConnected)
            {
                return;
            }
            MTConfiguration.getInstance().clsOption.evtChangeDownloadSetting
                += new MTOptionConfiguration.MTEventHandler(_clsMTFirmwareUpdateThread.evthndlModuleAutoDownloadSetting_Change);
            _blnDownloadSettingConnected = true;
        }

        /// <summary>Stops taking the option's download setting changes to the firmware update thread.</summary>
        public void DisconnectDownloadSettingEvent()
        {
            if (_clsMTFirmwareUpdateThread == null || !_blnDownloadSettingConnected)
            {
                return;
            }
            MTConfiguration.getInstance().clsOption.evtChangeDownloadSetting
                -= new MTOptionConfiguration.MTEventHandler(_clsMTFirmwareUpdateThread.evthndlModuleAutoDownloadSetting_Change);
            _blnDownloadSettingConnected = false;
        }
        #endregion

        #region Access checks
        /// <summary>
        /// 0 when the repository can be used: the folder exists and can be written, or the Repository
        /// Service answers. 1 no folder, 2 not writable, 3 service not answering.
        /// </summary>
        public int CheckRepositoryAccess(string strPath)
        {
            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                return CheckRepositoryServiceAvailable() ? 0 : 3;
            }
            return checkFolderAccess(strPath);
        }

        /// <summary>True when this repository's Repository Service answers get_rs_state with success.</summary>
        public bool CheckRepositoryServiceAvailable()
        {
            return CheckRepositoryServiceAvailable(Address, PortNumber);
        }

        /// <summary>True when the Repository Service at strAddress:iPort answers get_rs_state with success.</summary>
        public static bool CheckRepositoryServiceAvailable(string strAddress, int iPort)
        {
            try
            {
                int iResult;
                new MTRepositoryServiceClient(strAddress, iPort).Request("get_rs_state", 1, null, out iResult);
                return iResult == MTRepositoryServiceClient.cRESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                logging.Warn("MTRepositoryManager", "CheckRepositoryServiceAvailable", "[" + strAddress + ":" + iPort + "] " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Whether a repository folder can be reached (a share is a folder here): 0 it can, 1 it does
        /// not exist, 2 it cannot be written. The window handle is for a log-on prompt, not needed here.
        /// </summary>
        public static int CheckNetworkAccess(string strPath, IntPtr hWnd)
        {
            return checkFolderAccess(strPath);
        }

        /// <summary>Whether the repository folder exists (a shared folder stands as a plain folder here).</summary>
        public static bool CheckShareFolder(string strPath)
        {
            return !string.IsNullOrEmpty(strPath) && Directory.Exists(strPath);
        }

        private static int checkFolderAccess(string strPath)
        {
            if (string.IsNullOrEmpty(strPath) || !Directory.Exists(strPath))
            {
                return 1;
            }
            string strProbe = Path.Combine(strPath, Path.GetRandomFileName());
            try
            {
                File.WriteAllText(strProbe, string.Empty);
                File.Delete(strProbe);
            }
            catch (Exception)
            {
                return 2;
            }
            return 0;
        }
        #endregion

        #region Folders
        /// <summary>
        /// Makes the repository's folders (profiles, software, firmware) under strPath.
        /// </summary>
        /// <exception cref="MTRepositoryAccessException">they cannot be made</exception>
        public void createFolderTree2(string strPath)
        {
            try
            {
                string strProfiles = getProfileRoot(strPath);
                Directory.CreateDirectory(Path.Combine(strProfiles, cFOLDER_USER));
                Directory.CreateDirectory(Path.Combine(strProfiles, cFOLDER_GROUP));
                Directory.CreateDirectory(Path.Combine(Path.Combine(strPath, cFOLDER_SOFTWARES), cFOLDER_UPDATE_INFO));
                Directory.CreateDirectory(Path.Combine(Path.Combine(strPath, cFOLDER_FIRMWARES), cFOLDER_UPDATE_INFO));
            }
            catch (Exception ex)
            {
                throw new MTRepositoryAccessException(ex, strPath);
            }
        }

        /// <summary>Deletes the redirect file that a move of the repository left in strPath.</summary>
        /// <exception cref="MTRepositoryAccessException">it cannot be deleted</exception>
        public void DeleteRedirectFile(string strPath)
        {
            string strFile = Path.Combine(strPath, cREDIRECT_FILE_NAME);
            try
            {
                if (File.Exists(strFile))
                {
                    File.Delete(strFile);
                }
            }
            catch (Exception ex)
            {
                throw new MTRepositoryAccessException(ex, strFile);
            }
        }

        /// <summary>
        /// Moves the repository from strOldPath to strNewPath: makes the folders there, copies every
        /// file when blnDataCopy (FileCopyEvent for each) and leaves a redirect file in the old folder.
        /// The caller then sets strRepositoryPath.
        /// </summary>
        public void changeRepositoryPath(string strOldPath, string strNewPath, bool blnDataCopy)
        {
            createFolderTree2(strNewPath);
            if (blnDataCopy && Directory.Exists(strOldPath))
            {
                copyFolder(strOldPath, strNewPath);
            }
            if (Directory.Exists(strOldPath))
            {
                try
                {
                    XmlDocument clsDoc = new XmlDocument();
                    clsDoc.AppendChild(clsDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
                    XmlElement clsRoot = clsDoc.CreateElement("Redirect");
                    XmlElement clsPath = clsDoc.CreateElement("Path");
                    clsPath.InnerText = strNewPath;
                    clsRoot.AppendChild(clsPath);
                    clsDoc.AppendChild(clsRoot);
                    clsDoc.Save(Path.Combine(strOldPath, cREDIRECT_FILE_NAME));
                }
                catch (Exception ex)
                {
                    throw new MTRepositoryAccessException(ex, strOldPath);
                }
            }
        }

        /// <summary>Copies one file (overwriting) and raises FileCopyEvent.</summary>
        public static void NetworkFileCopy(string strSrcFile, string strDstFile)
        {
            string strDir = Path.GetDirectoryName(strDstFile);
            if (!string.IsNullOrEmpty(strDir) && !Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            File.Copy(strSrcFile, strDstFile, true);
            EventHandler evt = FileCopyEvent;
            if (evt != null)
            {
                evt(null, EventArgs.Empty);
            }
        }

        private static void copyFolder(string strSrc, string strDst)
        {
            foreach (string strFile in Directory.GetFiles(strSrc, "*", SearchOption.AllDirectories))
            {
                if (string.Compare(Path.GetFileName(strFile), cREDIRECT_FILE_NAME, true) == 0)
                {
                    continue;
                }
                string strRelative = strFile.Substring(strSrc.TrimEnd(Path.DirectorySeparatorChar).Length + 1);
                ThreadFuncNetworkFileCopy clsCopy = new ThreadFuncNetworkFileCopy(strFile, Path.Combine(strDst, strRelative));
                clsCopy.NetworkFileCopy();
                if (clsCopy.ExceptionDetail != null)
                {
                    throw new MTRepositoryAccessException(clsCopy.ExceptionDetail, strDst);
                }
            }
        }

        /// <summary>The path, relative to the repository folder, of a package's files for the custom installation wizard.</summary>
        public string GetWizardPaht(string strGroupName, MTPackage clsPackage)
        {
            return "\\" + getPackageFolderName(strGroupName) + "\\";
        }

        /// <summary>The profile root folder of a folder repository at strPath.</summary>
        private string getProfileRoot(string strPath)
        {
            string strGeneration = emRepositoryVer == RepositoryVer.VER_R5 ? cFOLDER_R5 : cFOLDER_R6;
            return Path.Combine(Path.Combine(strPath, strGeneration), cFOLDER_USER_PROFILES);
        }

        /// <summary>The local folder a Repository Service's profiles are copied to.</summary>
        private string getRSProfileRoot()
        {
            return Path.Combine(Path.Combine(Path.Combine(Path.GetTempPath(), cSCP_TEMP_FOLDER_1), cSCP_TEMP_FOLDER_2), "Repository" + RepositoryOrder);
        }

        /// <summary>The folder of user or group profiles (for a Repository Service, its local copy).</summary>
        private string getProfileFolder(MTProfileClass.Type enumType)
        {
            string strRoot = emRepositoryType == RepositoryType.ODMS_Service
                ? getProfileRoot(getRSProfileRoot()) : getProfileRoot(strRepositoryPath);
            return Path.Combine(strRoot, enumType == MTProfileClass.Type.Group ? cFOLDER_GROUP : cFOLDER_USER);
        }

        private string getProfilePath(MTProfileClass.Type enumType, string strKey)
        {
            return Path.Combine(getProfileFolder(enumType), strKey + cPROFILE_EXTENSION);
        }

        /// <summary>Deletes the local folder a Repository Service's profiles were copied to.</summary>
        public void DeleteProfileFolderForRS()
        {
            string strRoot = getRSProfileRoot();
            try
            {
                if (Directory.Exists(strRoot))
                {
                    Directory.Delete(strRoot, true);
                }
            }
            catch (Exception ex)
            {
                logging.Warn("MTRepositoryManager", "DeleteProfileFolderForRS", strRoot, ex);
            }
        }
        #endregion

        #region Profiles
        /// <summary>
        /// A new profile (user or group of the given kind) from the profile library, for the user to
        /// fill in; strGroupName is the group it is made in.
        /// </summary>
        public Return CreateOptionManager(UserManagementCategory emCategory, UserType emUserType, out string strProfileName,
            string strGroupName, out OptionManager clsOptionManager)
        {
            clsOptionManager = new OptionManager();
            return clsOptionManager.Initialize(emRepositoryVer, RepositoryOrder, emCategory, emUserType, out strProfileName, strGroupName);
        }

        /// <summary>
        /// A new profile copied from the group strSrcGroupName or the user strSrcUserName.
        /// </summary>
        public Return CreateOptionManager(UserManagementCategory emCategory, UserType emUserType, out string strProfileName,
            string strGroupName, string strSrcGroupName, string strSrcUserName, out OptionManager clsOptionManager)
        {
            clsOptionManager = new OptionManager();
            return clsOptionManager.Initialize(emRepositoryVer, RepositoryOrder, emCategory, emUserType, out strProfileName,
                strGroupName, strSrcGroupName, strSrcUserName);
        }

        /// <summary>
        /// The repository's profile of a pooled user or group, opened in the profile library. For a
        /// Repository Service it is fetched first (with a lock when bWithLock, kept for the next write).
        /// </summary>
        /// <exception cref="OptionManagerInitializeException">the library cannot open it</exception>
        public OptionManager getRpoProfile(MTUserManager.ManagerType enumManagerType, MTProfileClass clsProfile, bool bWithLock)
        {
            MTProfileClass.Type enumType = clsProfile.isGroup() ? MTProfileClass.Type.Group : MTProfileClass.Type.User;
            string strPath;
            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                strPath = readProfileFromRS(enumType, clsProfile.getKeyStr(), bWithLock);
            }
            else if (!string.IsNullOrEmpty(clsProfile.strFileName) && File.Exists(clsProfile.strFileName)
                && samePath(Path.GetDirectoryName(clsProfile.strFileName), getProfileFolder(enumType)))
            {
                strPath = clsProfile.strFileName;
            }
            else
            {
                strPath = getProfilePath(enumType, clsProfile.getKeyStr());
            }
            return openProfile(strPath, enumType, getUserType(enumManagerType));
        }

        /// <summary>
        /// Stores a user profile in the repository as &lt;login ID&gt;.xml (for a Repository Service also
        /// sent to it); clsProfile then names that file.
        /// </summary>
        public void createUserProfile(ref OptionManager clsProfile)
        {
            loadIdentifiers(clsProfile);
            string strLoginID = getLoginID(clsProfile);
            storeProfile(clsProfile, getProfilePath(MTProfileClass.Type.User, strLoginID));
            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                SetUserProfileToRS(strLoginID);
            }
        }

        /// <summary>
        /// Stores a group profile in the repository as &lt;group name&gt;.xml (for a Repository Service
        /// also sent to it); clsProfile then names that file.
        /// </summary>
        public void createGroupProfile(ref OptionManager clsProfile)
        {
            loadIdentifiers(clsProfile);
            string strGroupName = getGroupName(clsProfile);
            storeProfile(clsProfile, getProfilePath(MTProfileClass.Type.Group, strGroupName));
            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                SetGroupProfileToRS(strGroupName);
            }
        }

        /// <summary>
        /// Removes a user or group from one manager. A profile that also holds the other kind (author
        /// and transcriptionist) keeps its file with this kind disabled; otherwise the file goes.
        /// </summary>
        public void deleteProfile(MTProfileClass clsProfile, MTUserManager.ManagerType enumManagerType)
        {
            MTProfileClass.Type enumType = clsProfile.isGroup() ? MTProfileClass.Type.Group : MTProfileClass.Type.User;
            string strKey = clsProfile.getKeyStr();
            OptionManager clsOptMan = getRpoProfile(enumManagerType, clsProfile, false);
            string strPath = clsOptMan.GetProfileName();
            loadIdentifiers(clsOptMan);

            bool blnOtherKind = enumManagerType == MTUserManager.ManagerType.Authors
                ? clsOptMan.GetclsIdTranscIdentifier_Enable() == 1
                : clsOptMan.GetclsIdAuthorIdentifier_Enable() == 1;
            if (blnOtherKind)
            {
                if (enumManagerType == MTUserManager.ManagerType.Authors)
                {
                    clsOptMan.SetclsIdAuthorIdentifier_Enable(0);
                    clsOptMan.SetCfgIdAuthorIdentifier();
                }
                else
                {
                    clsOptMan.SetclsIdTranscIdentifier_Enable(0);
                    clsOptMan.SetCfgIdTranscriptionistIdentifier();
                }
                if (!clsOptMan.Save())
                {
                    throw new MTRepositoryAccessException(strPath);
                }
                if (emRepositoryType == RepositoryType.ODMS_Service)
                {
                    writeProfileToRS(enumType, strKey);
                }
                return;
            }

            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                deleteProfileInRS(enumType, strKey);
                if (File.Exists(strPath))
                {
                    File.Delete(strPath);
                }
            }
            else if (!OptionManager.DeleteFile(emRepositoryVer, RepositoryOrder, strPath) && File.Exists(strPath))
            {
                throw new MTRepositoryAccessException(strPath);
            }
        }

        /// <summary>
        /// Stores an edited profile under its new name (login ID or group name) and removes the old
        /// file. For a Repository Service the new profile is sent; the old group is deleted there,
        /// an old user is left to the caller.
        /// </summary>
        public void renameProfile(MTProfileClass clsOldProfile, MTProfileClass clsNewProfile, ref OptionManager clsProfile,
            MTUserManager.ManagerType enumManagerType)
        {
            MTProfileClass.Type enumType = clsOldProfile.isGroup() ? MTProfileClass.Type.Group : MTProfileClass.Type.User;
            string strOldPath = clsProfile.GetProfileName();
            string strNewPath = getProfilePath(enumType, clsNewProfile.getKeyStr());
            storeProfile(clsProfile, strNewPath);
            if (!samePath(strOldPath, strNewPath) && File.Exists(strOldPath))
            {
                File.Delete(strOldPath);
            }
            string strOldRepoPath = getProfilePath(enumType, clsOldProfile.getKeyStr());
            if (!samePath(strOldRepoPath, strNewPath) && File.Exists(strOldRepoPath))
            {
                File.Delete(strOldRepoPath);
            }
            clsNewProfile.strFileName = strNewPath;
            clsNewProfile.dtFileDateTime = File.GetLastWriteTime(strNewPath);

            if (emRepositoryType == RepositoryType.ODMS_Service)
            {
                writeProfileToRS(enumType, clsNewProfile.getKeyStr());
                if (enumType == MTProfileClass.Type.Group
                    && string.Compare(clsOldProfile.getKeyStr(), clsNewProfile.getKeyStr(), true) != 0)
                {
                    deleteProfileInRS(enumType, clsOldProfile.getKeyStr());
                }
            }
        }

        /// <summary>
        /// Converts a profile opened in the library to a pool entry of the given type (MTUserProfile or
        /// MTGroupProfile), from the author half if the profile holds one, else the transcriptionist half.
        /// </summary>
        public static MTProfileClass convertRepoProfileToLoProfile(OptionManager clsOptionManager, Type type)
        {
            loadIdentifiers(clsOptionManager);
            return convertProfile(clsOptionManager, type, mainHalf(clsOptionManager));
        }

        /// <summary>
        /// Takes a user into a group (or out of any, clsGroupProfile null): the user's profile names
        /// the group; with blnReplace the group's settings overwrite the user's. Saved; returned.
        /// </summary>
        public static OptionManager UpdateUserProfileFromGroupChange(OptionManager clsGroupProfile, OptionManager clsUserProfile,
            bool blnReplace)
        {
            loadIdentifiers(clsUserProfile);
            string strGroupName = string.Empty;
            string strGroupNotes = string.Empty;
            if (clsGroupProfile != null)
            {
                loadIdentifiers(clsGroupProfile);
                strGroupName = getGroupName(clsGroupProfile);
                strGroupNotes = getGroupNotes(clsGroupProfile);
                if (blnReplace)
                {
                    OptionMerge.Replace(clsUserProfile, clsGroupProfile);
                    loadIdentifiers(clsUserProfile);
                }
            }
            setUserGroup(clsUserProfile, strGroupName, strGroupNotes);
            clsUserProfile.Save();
            return clsUserProfile;
        }

        /// <summary>
        /// Passes an edited group on to one of its users: the group's name and notes, and the settings
        /// chosen in tblGroupApply (or, with none chosen and isGroupReplace, all of the group's).
        /// Returned unsaved; the caller stores it.
        /// </summary>
        public static OptionManager UpdateUserProfileFromGroupEdit(OptionManager clsGroupProfile, OptionManager clsUserProfile,
            Hashtable tblGroupApply, bool isGroupReplace)
        {
            loadIdentifiers(clsGroupProfile);
            if (tblGroupApply != null && tblGroupApply.Count > 0)
            {
                GroupApplyProfile.Exec(clsUserProfile, clsGroupProfile, tblGroupApply);
            }
            else if (isGroupReplace)
            {
                OptionMerge.Replace(clsUserProfile, clsGroupProfile);
            }
            loadIdentifiers(clsUserProfile);
            setUserGroup(clsUserProfile, getGroupName(clsGroupProfile), getGroupNotes(clsGroupProfile));
            return clsUserProfile;
        }

        /// <summary>
        /// Copies every profile of this Repository Service to the one the new setting names, and the
        /// package files of this updater repository to the new one's (FileCopyEvent for each).
        /// </summary>
        public void CopyProfileToAnotherRepository(MTRepositorySetting clsNewRepoSetting)
        {
            MTRepositoryServiceClient clsFrom = getRSClient();
            MTRepositoryServiceClient clsTo = new MTRepositoryServiceClient(clsNewRepoSetting.strAddress, clsNewRepoSetting.PortNumber);
            Dictionary<string, MTProfileClass.Type> hstDone = new Dictionary<string, MTProfileClass.Type>(StringComparer.OrdinalIgnoreCase);
            foreach (MTUserManager clsUserManager in _clsUserManagers.hstManagerCls.Values)
            {
                foreach (MTProfileClass clsProfile in clsUserManager.getLoGroupProfileList(MTUserManager.dlgSelOpt_All))
                {
                    copyProfileBetweenRS(clsFrom, clsTo, MTProfileClass.Type.Group, clsProfile.getKeyStr(), hstDone, clsNewRepoSetting.strName);
                }
                foreach (MTProfileClass clsProfile in clsUserManager.getLoUserProfileList(MTUserManager.dlgSelOpt_All))
                {
                    copyProfileBetweenRS(clsFrom, clsTo, MTProfileClass.Type.User, clsProfile.getKeyStr(), hstDone, clsNewRepoSetting.strName);
                }
            }

            int iResult;
            XmlNode clsData = clsTo.Request("get_updater_repository", 1, null, out iResult);
            XmlNode clsPath = clsData == null ? null : clsData.SelectSingleNode("path");
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS || clsPath == null || string.IsNullOrEmpty(clsPath.InnerText)
                || string.IsNullOrEmpty(strRepositoryPath))
            {
                return;
            }
            foreach (string strFolder in new string[] { cFOLDER_SOFTWARES, cFOLDER_FIRMWARES })
            {
                string strSrc = Path.Combine(strRepositoryPath, strFolder);
                if (Directory.Exists(strSrc))
                {
                    copyFolder(strSrc, Path.Combine(clsPath.InnerText, strFolder));
                }
            }
        }

        private void copyProfileBetweenRS(MTRepositoryServiceClient clsFrom, MTRepositoryServiceClient clsTo,
            MTProfileClass.Type enumType, string strKey, Dictionary<string, MTProfileClass.Type> hstDone, string strNewName)
        {
            string strDoneKey = enumType + "/" + strKey;
            if (hstDone.ContainsKey(strDoneKey))
            {
                return;
            }
            hstDone.Add(strDoneKey, enumType);
            string strKind = enumType == MTProfileClass.Type.Group ? "group" : "user";
            int iResult;
            XmlNode clsData = clsFrom.Request("read_" + strKind + "_profile", 1,
                MTRepositoryServiceClient.Params("target", strKey, "lock", "no"), out iResult);
            XmlNode clsProfile = clsData == null ? null : clsData.SelectSingleNode("profile");
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS || clsProfile == null)
            {
                throw new MTRepositoryServiceException(Name);
            }
            clsTo.Request("write_" + strKind + "_profile", 1,
                MTRepositoryServiceClient.Params("target", strKey, "profile", clsProfile.InnerText), out iResult);
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS)
            {
                throw new MTRepositoryServiceException(strNewName);
            }
            EventHandler evt = FileCopyEvent;
            if (evt != null)
            {
                evt(null, EventArgs.Empty);
            }
        }

        #endregion

        #region Profile lists
        /// <summary>
        /// The users or groups (type MTUserProfile / MTGroupProfile) of one kind in the folder
        /// repository. A file unchanged since the entry in lstLocal was read gives that entry again.
        /// </summary>
        public List<MTProfileClass> getProfileList(Type type, MTUserManager.ManagerType enumManagerType, List<MTProfileClass> lstLocal)
        {
            MTProfileClass.Type enumType = type == typeof(MTGroupProfile) ? MTProfileClass.Type.Group : MTProfileClass.Type.User;
            UserType enumUserType = getUserType(enumManagerType);
            List<MTProfileClass> lstProfiles = new List<MTProfileClass>();
            string strFolder = getProfileFolder(enumType);
            if (!Directory.Exists(strFolder))
            {
                throw new MTRepositoryAccessException(strFolder);
            }
            string[] aryFiles = Directory.GetFiles(strFolder, "*" + cPROFILE_EXTENSION);
            Array.Sort(aryFiles, StringComparer.OrdinalIgnoreCase);
            foreach (string strFile in aryFiles)
            {
                MTUserProfile clsProbe = new MTUserProfile();
                clsProbe.strFileName = strFile;
                clsProbe.dtFileDateTime = File.GetLastWriteTime(strFile);
                MTProfileClass clsLocal = lstLocal == null ? null : lstLocal.Find(delegate(MTProfileClass n) { return n.SameFile(clsProbe); });
                if (clsLocal != null)
                {
                    lstProfiles.Add(clsLocal);
                    continue;
                }
                try
                {
                    OptionManager clsOptMan = openProfile(strFile, enumType, enumUserType);
                    if (!isKindEnabled(clsOptMan, enumUserType))
                    {
                        continue;
                    }
                    MTProfileClass clsProfile = convertProfile(clsOptMan, type, enumUserType);
                    lstProfiles.Add(clsProfile);
                }
                catch (OptionManagerInitializeException ex)
                {
                    logging.Warn("MTRepositoryManager", "getProfileList", "Profile cannot be read: " + strFile + " " + ex.clsRet);
                }
                catch (MTRepositoryFileFormatException ex)
                {
                    logging.Warn("MTRepositoryManager", "getProfileList", "Profile cannot be read: " + ex.strFilePath);
                }
            }
            return lstProfiles;
        }

        /// <summary>
        /// The users (list_users version 2) or groups (list_groups) of one kind that the Repository
        /// Service holds.
        /// </summary>
        public List<MTProfileClass> getProfileListFromRS(Type type, MTUserManager.ManagerType enumManagerType)
        {
            bool blnGroup = type == typeof(MTGroupProfile);
            string strType = enumManagerType == MTUserManager.ManagerType.Authors ? cRS_TYPE_AUTHOR : cRS_TYPE_TRANSCRIPTIONIST;
            string strTopGroup = enumManagerType == MTUserManager.ManagerType.Authors ? MTUserManagers.cAUTHORS_STR : MTUserManagers.cTRANSRS_STR;
            int iResult;
            XmlNode clsData;
            try
            {
                clsData = getRSClient().Request(blnGroup ? "list_groups" : "list_users", blnGroup ? 1 : cLIST_USERS_VERSION,
                    MTRepositoryServiceClient.Params("type", strType), out iResult);
            }
            catch (Exception ex)
            {
                throw new MTRepositoryServiceException(ex, Name);
            }
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS || clsData == null)
            {
                throw new MTRepositoryServiceException(Name);
            }

            List<MTProfileClass> lstProfiles = new List<MTProfileClass>();
            if (blnGroup)
            {
                foreach (XmlNode clsNode in clsData.SelectNodes("grouplist/Group"))
                {
                    MTGroupProfile clsGroup = new MTGroupProfile();
                    clsGroup.clsGroupIdentifier.strName = childText(clsNode, "Name");
                    clsGroup.clsGroupIdentifier.strNotes = childText(clsNode, "Notes");
                    clsGroup.clsUserIdentifier.strLoginID = clsGroup.clsGroupIdentifier.strName;
                    clsGroup.strTopGroupName = strTopGroup;
                    clsGroup.intEnable = MTProfileClass.Enable.On;
                    clsGroup.IsSupportVersion = true;
                    lstProfiles.Add(clsGroup);
                }
            }
            else
            {
                foreach (XmlNode clsNode in clsData.SelectNodes("userlist/User"))
                {
                    MTUserProfile clsUser = new MTUserProfile();
                    UserIdentifier clsId = clsUser.clsUserIdentifier;
                    clsId.strLoginID = childText(clsNode, "LoginID");
                    clsId.strFirstName = childText(clsNode, "FirstName");
                    clsId.strLastName = childText(clsNode, "LastName");
                    clsId.strFullName = childText(clsNode, "FullName");
                    clsId.strEmailAddress = childText(clsNode, "EmailAddress");
                    clsId.strPhoneNumber = childText(clsNode, "PhoneNumber");
                    clsId.strDepartment = childText(clsNode, "Department");
                    clsId.strNetworkEnv = childText(clsNode, "NetworkEnvironment");
                    clsId.strGroup = childText(clsNode, "Group");
                    clsId.strNotes = childText(clsNode, "Notes");
                    clsId.strModuleVersion = childText(clsNode, "ModuleVersion");
                    clsId.strPatchVersion = childText(clsNode, "PatchVersion");
                    clsId.dtLastStartedDateTime = OptionManager.ConvertStrToDatetime(childText(clsNode, "LastStartedDateTime"));
                    clsUser.clsGroupIdentifier.strName = clsId.strGroup;
                    clsUser.clsGroupIdentifier.strNotes = string.Empty;
                    clsUser.strTopGroupName = strTopGroup;
                    clsUser.intEnable = MTProfileClass.Enable.On;
                    clsUser.IsSupportVersion = true;
                    lstProfiles.Add(clsUser);
                }
            }
            return lstProfiles;
        }

        /// <summary>Entries of the repository list whose file the local list does not have.</summary>
        public List<MTProfileClass> selectAddedUserList(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstRepository.FindAll(delegate(MTProfileClass r)
            {
                return !lstLocal.Exists(delegate(MTProfileClass l) { return l.ExistFile(r); });
            });
        }

        /// <summary>Entries of the local list whose file the repository no longer has.</summary>
        public List<MTProfileClass> selectDeletedUserList(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstLocal.FindAll(delegate(MTProfileClass l)
            {
                return !lstRepository.Exists(delegate(MTProfileClass r) { return r.ExistFile(l); });
            });
        }

        /// <summary>Entries of the repository list whose file changed since the local entry was read.</summary>
        public List<MTProfileClass> selectUpdatedUserList(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstRepository.FindAll(delegate(MTProfileClass r)
            {
                return lstLocal.Exists(delegate(MTProfileClass l) { return l.UpdateFile(r); });
            });
        }

        /// <summary>Entries of the service's list whose key (login ID, group name) the local list lacks.</summary>
        public List<MTProfileClass> selectAddedUserListRS(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstRepository.FindAll(delegate(MTProfileClass r)
            {
                return !lstLocal.Exists(delegate(MTProfileClass l) { return sameKey(l, r); });
            });
        }

        /// <summary>Entries of the local list whose key the service no longer lists.</summary>
        public List<MTProfileClass> selectDeletedUserListRS(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstLocal.FindAll(delegate(MTProfileClass l)
            {
                return !lstRepository.Exists(delegate(MTProfileClass r) { return sameKey(l, r); });
            });
        }

        /// <summary>Entries of the service's list whose local entry of the same key differs in content.</summary>
        public List<MTProfileClass> selectUpdatedUserListRS(List<MTProfileClass> lstRepository, List<MTProfileClass> lstLocal)
        {
            return lstRepository.FindAll(delegate(MTProfileClass r)
            {
                return lstLocal.Exists(delegate(MTProfileClass l) { return sameKey(l, r) && !l.Equals(r); });
            });
        }

        private static bool sameKey(MTProfileClass l, MTProfileClass r)
        {
            return string.Compare(l.getKeyStr(), r.getKeyStr(), true) == 0;
        }

        private static string childText(XmlNode clsNode, string strName)
        {
            XmlNode clsChild = clsNode.SelectSingleNode(strName);
            return clsChild == null ? string.Empty : clsChild.InnerText;
        }
        #endregion

        #region Repository Service profiles
        /// <summary>Sends the local copy of a user profile to the Repository Service (write_user_profile).</summary>
        public void SetUserProfileToRS(string strLoginID)
        {
            writeProfileToRS(MTProfileClass.Type.User, strLoginID);
        }

        /// <summary>Sends the local copy of a group profile to the Repository Service (write_group_profile).</summary>
        public void SetGroupProfileToRS(string strGroupName)
        {
            writeProfileToRS(MTProfileClass.Type.Group, strGroupName);
        }

        /// <summary>Deletes a user profile in the Repository Service (delete_user_profile).</summary>
        public void DeleteUserProfileInRS(string strLoginID)
        {
            deleteProfileInRS(MTProfileClass.Type.User, strLoginID);
        }

        /// <summary>
        /// Tells this Repository Service to send its clients on to the service at strAddress:iPort
        /// (set_redirect_rs). True when it took it.
        /// </summary>
        public bool SetRedirectToRS(string strAddress, int iPort)
        {
            try
            {
                int iResult;
                getRSClient().Request("set_redirect_rs", 1,
                    MTRepositoryServiceClient.Params("address", strAddress, "port", iPort.ToString()), out iResult);
                return iResult == MTRepositoryServiceClient.cRESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                logging.Error("MTRepositoryManager", "SetRedirectToRS", "[" + strAddress + ":" + iPort + "]", ex);
                return false;
            }
        }

        private MTRepositoryServiceClient getRSClient()
        {
            return new MTRepositoryServiceClient(Address, PortNumber);
        }

        private static string rsKind(MTProfileClass.Type enumType)
        {
            return enumType == MTProfileClass.Type.Group ? "group" : "user";
        }

        /// <summary>Fetches a profile from the service into its local copy; returns the copy's path.</summary>
        private string readProfileFromRS(MTProfileClass.Type enumType, string strKey, bool blnLock)
        {
            int iResult;
            XmlNode clsData;
            try
            {
                clsData = getRSClient().Request("read_" + rsKind(enumType) + "_profile", 1,
                    MTRepositoryServiceClient.Params("target", strKey, "lock", blnLock ? "yes" : "no"), out iResult);
            }
            catch (Exception ex)
            {
                throw new MTRepositoryServiceException(ex, Name);
            }
            XmlNode clsProfile = clsData == null ? null : clsData.SelectSingleNode("profile");
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS || clsProfile == null || string.IsNullOrEmpty(clsProfile.InnerText))
            {
                throw new MTRepositoryServiceException(Name);
            }
            string strLockKey = enumType + "/" + strKey;
            lock (_hstLockID)
            {
                XmlNode clsLockID = clsData.SelectSingleNode("lockid");
                if (blnLock && clsLockID != null)
                {
                    _hstLockID[strLockKey] = clsLockID.InnerText;
                }
            }
            string strPath = getProfilePath(enumType, strKey);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllBytes(strPath, Convert.FromBase64String(clsProfile.InnerText));
            return strPath;
        }

        private void writeProfileToRS(MTProfileClass.Type enumType, string strKey)
        {
            string strPath = getProfilePath(enumType, strKey);
            sendLockedProfileCommand("write_" + rsKind(enumType) + "_profile", enumType, strKey,
                MTRepositoryServiceClient.Params("target", strKey, "profile", Convert.ToBase64String(File.ReadAllBytes(strPath))));
        }

        private void deleteProfileInRS(MTProfileClass.Type enumType, string strKey)
        {
            sendLockedProfileCommand("delete_" + rsKind(enumType) + "_profile", enumType, strKey,
                MTRepositoryServiceClient.Params("target", strKey));
        }

        /// <summary>
        /// Sends a write or delete of a profile, with the lock ID of its locked read if one is held (used up
        /// by it). A profile the service no longer has counts as done for a delete.
        /// </summary>
        private void sendLockedProfileCommand(string strCommand, MTProfileClass.Type enumType, string strKey,
            List<KeyValuePair<string, string>> lstParams)
        {
            string strLockKey = enumType + "/" + strKey;
            lock (_hstLockID)
            {
                string strLockID;
                if (_hstLockID.TryGetValue(strLockKey, out strLockID))
                {
                    lstParams.Add(new KeyValuePair<string, string>("lockid", strLockID));
                    _hstLockID.Remove(strLockKey);
                }
            }
            int iResult;
            try
            {
                getRSClient().Request(strCommand, 1, lstParams, out iResult);
            }
            catch (Exception ex)
            {
                throw new MTRepositoryServiceException(ex, Name);
            }
            if (iResult != MTRepositoryServiceClient.cRESULT_SUCCESS && iResult != MTRepositoryServiceClient.cRESULT_SUCCESS_NO_TARGET)
            {
                throw new MTRepositoryServiceException(Name);
            }
        }
        #endregion

        #region Profile helpers
        private static UserType getUserType(MTUserManager.ManagerType enumManagerType)
        {
            return enumManagerType == MTUserManager.ManagerType.Authors ? UserType.Author : UserType.Transcriptionist;
        }

        private OptionManager openProfile(string strPath, MTProfileClass.Type enumType, UserType enumUserType)
        {
            UserManagementCategory emCategory = enumType == MTProfileClass.Type.Group ? UserManagementCategory.Group : UserManagementCategory.User;
            OptionManager clsOptMan = new OptionManager();
            Return emReturn = clsOptMan.Initialize(emRepositoryVer, RepositoryOrder, emCategory, enumUserType, strPath);
            if (emReturn != Return.retSuccess)
            {
                logging.Error("MTRepositoryManager", "openProfile", "[{0}] cannot be opened: {1}.", strPath, emReturn);
                throw new OptionManagerInitializeException(emReturn, emCategory, enumUserType, strPath);
            }
            loadIdentifiers(clsOptMan);
            return clsOptMan;
        }

        /// <summary>Loads both halves' identifiers into the wrapper (a half the profile lacks stays empty).</summary>
        private static void loadIdentifiers(OptionManager clsOptMan)
        {
            clsOptMan.GetCfgIdAuthorIdentifier();
            clsOptMan.GetCfgIdTranscriptionistIdentifier();
        }

        private static bool isKindEnabled(OptionManager clsOptMan, UserType enumUserType)
        {
            return enumUserType == UserType.Author
                ? clsOptMan.GetclsIdAuthorIdentifier_Enable() == 1
                : clsOptMan.GetclsIdTranscIdentifier_Enable() == 1;
        }

        private static MTProfileClass convertProfile(OptionManager clsOptMan, Type type, UserType enumUserType)
        {
            MTProfileClass clsProfile = type == typeof(MTGroupProfile) ? (MTProfileClass)new MTGroupProfile() : new MTUserProfile();
            string strPath = clsOptMan.GetProfileName();
            if (!fillFromIdentifier(clsOptMan, enumUserType, clsProfile))
            {
                throw new MTRepositoryFileFormatException(strPath);
            }
            clsProfile.strTopGroupName = enumUserType == UserType.Author ? MTUserManagers.cAUTHORS_STR : MTUserManagers.cTRANSRS_STR;
            if (clsProfile.isGroup())
            {
                clsProfile.clsUserIdentifier.strLoginID = clsProfile.clsGroupIdentifier.strName;
            }
            else
            {
                clsProfile.clsGroupIdentifier.strName = clsProfile.clsUserIdentifier.strGroup;
                clsProfile.clsGroupIdentifier.strNotes = string.Empty;
            }
            DateTime dtLastStarted;
            uint uiPatchVersion;
            if (enumUserType == UserType.Author)
            {
                clsProfile.clsUserIdentifier.strModuleVersion = clsOptMan.GetclsIdAuthorIdentifier_ModuleVersion() ?? string.Empty;
                uiPatchVersion = clsOptMan.GetclsIdAuthorIdentifier_PatchVersion();
                clsOptMan.GetclsIdAuthorIdentifier_LastStartedDateTime(out dtLastStarted);
            }
            else
            {
                clsProfile.clsUserIdentifier.strModuleVersion = clsOptMan.GetclsIdTranscIdentifier_ModuleVersion() ?? string.Empty;
                uiPatchVersion = clsOptMan.GetclsIdTranscIdentifier_PatchVersion();
                clsOptMan.GetclsIdTranscriptionistIdentifier_LastStartedDateTime(out dtLastStarted);
            }
            clsProfile.clsUserIdentifier.strPatchVersion = uiPatchVersion == 0 ? string.Empty : uiPatchVersion.ToString();
            clsProfile.clsUserIdentifier.dtLastStartedDateTime = dtLastStarted;
            clsProfile.intEnable = MTProfileClass.Enable.On;
            clsProfile.IsSupportVersion = clsOptMan.IsSupportProfileVersion();
            clsProfile.strFileName = strPath;
            if (!string.IsNullOrEmpty(strPath) && File.Exists(strPath))
            {
                clsProfile.dtFileDateTime = File.GetLastWriteTime(strPath);
            }
            return clsProfile;
        }

        /// <summary>
        /// Fills a pool entry from the loaded identifier of one half (R6 or R5 library); false when it is
        /// not loaded. The two libraries' identifier classes have the same fields.
        /// </summary>
        private static bool fillFromIdentifier(OptionManager clsOptMan, UserType enumUserType, MTProfileClass clsProfile)
        {
            object clsId;
            if (clsOptMan.clsR6._clsOptionManager != null)
            {
                clsId = enumUserType == UserType.Author
                    ? (object)clsOptMan.clsR6._clsCfgIdAuthorIdentifier : clsOptMan.clsR6._clsCfgIdTranscriptionistIdentifier;
            }
            else if (clsOptMan.clsR5._clsOptionManager != null)
            {
                clsId = enumUserType == UserType.Author
                    ? (object)clsOptMan.clsR5._clsCfgIdAuthorIdentifier : clsOptMan.clsR5._clsCfgIdTranscriptionistIdentifier;
            }
            else
            {
                return false;
            }
            if (clsId == null)
            {
                return false;
            }
            Func<string, string> field = delegate(string strName)
            {
                return (string)clsId.GetType().GetField(strName).GetValue(clsId) ?? string.Empty;
            };
            UserIdentifier clsUser = clsProfile.clsUserIdentifier;
            clsUser.strLoginID = field("strLoginID");
            clsUser.strFirstName = field("strFirstName");
            clsUser.strLastName = field("strLastName");
            clsUser.strFullName = field("strFullName");
            clsUser.strEmailAddress = field("strEmailAddress");
            clsUser.strPhoneNumber = field("strPhoneNumber");
            clsUser.strDepartment = field("strDepartment");
            clsUser.strNetworkEnv = field("strNetworkEnvironment");
            clsUser.strGroup = field("strGroup");
            clsUser.strNotes = field("strUserNotes");
            clsProfile.clsGroupIdentifier.strName = field("strGroupName");
            clsProfile.clsGroupIdentifier.strNotes = field("strGroupNotes");
            return true;
        }

        /// <summary>The half a profile is known by: the author half if enabled, else the transcriptionist half.</summary>
        private static UserType mainHalf(OptionManager clsOptMan)
        {
            return clsOptMan.GetclsIdAuthorIdentifier_Enable() == 1 || clsOptMan.GetclsIdTranscIdentifier_Enable() != 1
                ? UserType.Author : UserType.Transcriptionist;
        }

        /// <summary>The identification of a profile's main half; a profile with no name of its kind is refused.</summary>
        private static MTProfileClass mainIdentity(OptionManager clsOptMan, bool blnGroup)
        {
            MTProfileClass clsProfile = blnGroup ? (MTProfileClass)new MTGroupProfile() : new MTUserProfile();
            if (!fillFromIdentifier(clsOptMan, mainHalf(clsOptMan), clsProfile) || string.IsNullOrEmpty(clsProfile.getKeyStr()))
            {
                throw new MTRepositoryFileFormatException(clsOptMan.GetProfileName());
            }
            return clsProfile;
        }

        private static string getLoginID(OptionManager clsOptMan)
        {
            return mainIdentity(clsOptMan, false).getKeyStr();
        }

        /// <summary>A group profile's name (GroupIdentifier/Name of its main half).</summary>
        private static string getGroupName(OptionManager clsOptMan)
        {
            return mainIdentity(clsOptMan, true).getKeyStr();
        }

        private static string getGroupNotes(OptionManager clsOptMan)
        {
            return mainIdentity(clsOptMan, true).clsGroupIdentifier.strNotes;
        }

        /// <summary>Sets the group a user profile belongs to, in each half it holds.</summary>
        private static void setUserGroup(OptionManager clsOptMan, string strGroupName, string strGroupNotes)
        {
            if (clsOptMan.GetclsIdAuthorIdentifier_Enable() == 1)
            {
                clsOptMan.SetclsIdAuthorIdentifier_Group(strGroupName);
                clsOptMan.SetclsIdAuthorIdentifier_GroupName(strGroupName);
                clsOptMan.SetclsIdAuthorIdentifier_GroupNotes(strGroupNotes);
                clsOptMan.SetCfgIdAuthorIdentifier();
            }
            if (clsOptMan.GetclsIdTranscIdentifier_Enable() == 1)
            {
                clsOptMan.SetclsIdTranscriptionistIdentifier_Group(strGroupName);
                clsOptMan.SetclsIdTranscriptionistIdentifier_GroupName(strGroupName);
                clsOptMan.SetclsIdTranscriptionistIdentifier_GroupNotes(strGroupNotes);
                clsOptMan.SetCfgIdTranscriptionistIdentifier();
            }
        }

        /// <summary>Saves a profile to strPath (the library then names that file).</summary>
        private void storeProfile(OptionManager clsOptMan, string strPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            clsOptMan.SetProfileName(strPath);
            bool blnSaved;
            try
            {
                blnSaved = clsOptMan.Save();
            }
            catch (IOException ex)
            {
                throw toRepositoryException(ex, strPath);
            }
            if (!blnSaved)
            {
                throw new MTRepositoryAccessException(strPath);
            }
        }

        private static bool samePath(string strPath1, string strPath2)
        {
            if (string.IsNullOrEmpty(strPath1) || string.IsNullOrEmpty(strPath2))
            {
                return false;
            }
            return string.Compare(Path.GetFullPath(strPath1), Path.GetFullPath(strPath2), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>A full disk as MTRepositoryDiskFullException, anything else as MTRepositoryAccessException.</summary>
        private static MTRepositoryException toRepositoryException(IOException ex, string strPath)
        {
            const int cHRESULT_DISK_FULL = unchecked((int)0x80070070);
            const int cHRESULT_HANDLE_DISK_FULL = unchecked((int)0x80070027);
            if (System.Runtime.InteropServices.Marshal.GetHRForException(ex) == cHRESULT_DISK_FULL
                || System.Runtime.InteropServices.Marshal.GetHRForException(ex) == cHRESULT_HANDLE_DISK_FULL)
            {
                return new MTRepositoryDiskFullException(ex, strPath);
            }
            return new MTRepositoryAccessException(ex, strPath);
        }
        #endregion

        #region Package files
        private string getPackageFolderName(string strGroupName)
        {
            return strGroupName == MTFirmwareManager.cGROUP_NAME ? cFOLDER_FIRMWARES : cFOLDER_SOFTWARES;
        }

        /// <summary>The folder of a group's module files (their names carry the version, so one folder holds all packages).</summary>
        public string getPackageFolder(string strGroupName, MTPackage clsPackage)
        {
            return Path.Combine(strRepositoryPath, getPackageFolderName(strGroupName));
        }

        /// <summary>
        /// Stores a module's file (downloaded or added) in the repository's package folder under the
        /// module's file name; a software cabinet is also unpacked, a software .msi also copied, into a
        /// folder of the file's name beside it (for the install wizard).
        /// </summary>
        public void addPackageFile(string strGroupName, MTPackage clsPackage, MTModule clsModule, FileInfo clsFile)
        {
            string strFileName = string.IsNullOrEmpty(clsModule.strFilename) ? clsFile.Name : clsModule.strFilename;
            string strFolder = getPackageFolder(strGroupName, clsPackage);
            string strDest = Path.Combine(strFolder, strFileName);
            storePackageFile(clsFile, strDest);
            if (strGroupName == MTSoftwareManager.cGROUP_NAME
                && string.Compare(Path.GetExtension(strFileName), cCAB_EXTENSION, true) == 0)
            {
                string strUnpack = Path.Combine(strFolder, Path.GetFileNameWithoutExtension(strFileName));
                try
                {
                    Directory.CreateDirectory(strUnpack);
                    com.pelnotia.Update.Utility.DoUncompress(strDest, strUnpack);
                }
                catch (Exception ex)
                {
                    throw new MTRepositoryFileFormatException(ex, strDest);
                }
            }
            else if (strGroupName == MTSoftwareManager.cGROUP_NAME
                && string.Compare(Path.GetExtension(strFileName), cMSI_EXTENSION, true) == 0)
            {
                storePackageFile(clsFile, Path.Combine(Path.Combine(strFolder, Path.GetFileNameWithoutExtension(strFileName)), strFileName));
            }
        }

        /// <summary>Stores a module's description file in the repository's package folder.</summary>
        public void addDescriptionFile(string strGroupName, MTPackage clsPackage, MTModule clsModule, FileInfo clsFile)
        {
            string strFileName = string.IsNullOrEmpty(clsModule.strDescription) ? clsFile.Name : clsModule.strDescription;
            storePackageFile(clsFile, Path.Combine(getPackageFolder(strGroupName, clsPackage), strFileName));
        }

        private void storePackageFile(FileInfo clsFile, string strDest)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strDest));
                File.Copy(clsFile.FullName, strDest, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new MTRepositoryAccessException(ex, strDest);
            }
            catch (IOException ex)
            {
                throw toRepositoryException(ex, strDest);
            }
        }
        #endregion

        #region Update XMLs
        /// <summary>
        /// Enters a firmware (or other non-software group) module into its package's update XML
        /// (&lt;folder&gt;\UpdateInfo\FirmwareUpdate.xml, firmware_update/package/module, the layout of the
        /// update server's list); a removed or uninstalled module is taken out.
        /// </summary>
        public void addModuleToPackageUpdateXML(string strGroupName, MTPackage clsPackage, MTModule clsModule)
        {
            bool blnFirmware = strGroupName == MTFirmwareManager.cGROUP_NAME;
            string strPath = Path.Combine(Path.Combine(Path.Combine(strRepositoryPath, getPackageFolderName(strGroupName)), cFOLDER_UPDATE_INFO),
                blnFirmware ? cFIRMWARE_UPDATE_FILE_NAME : cSOFTWARE_UPDATE_FILE_NAME);
            writePackageUpdateXML(strPath, blnFirmware ? "firmware_update" : "software_update", clsPackage.strName, clsPackage.strBaseUrl, clsModule);
        }

        /// <summary>
        /// Enters a software module into the software update XML (&lt;Softwares&gt;\UpdateInfo\SoftwareUpdate.xml,
        /// software_update/package[@name=this repository's product]/module); a removed or uninstalled
        /// module is taken out.
        /// </summary>
        public void addSoftModuleToPackageUpdateXML(MTPackage clsPackage, MTModule clsModule)
        {
            string strPath = Path.Combine(Path.Combine(Path.Combine(strRepositoryPath, cFOLDER_SOFTWARES), cFOLDER_UPDATE_INFO), cSOFTWARE_UPDATE_FILE_NAME);
            string strPackageName = _clsMTSoftwareManager != null ? _clsMTSoftwareManager.cPACKAGE_NAME : clsPackage.strName;
            writePackageUpdateXML(strPath, "software_update", strPackageName, clsPackage.strBaseUrl, clsModule);
        }

        private void writePackageUpdateXML(string strPath, string strRoot, string strPackageName, string strBaseUrl, MTModule clsModule)
        {
            lock (_objXmlLock)
            {
                XmlDocument clsDoc = loadOrCreate(strPath, strRoot);
                XmlElement clsPackageNode = null;
                foreach (XmlElement clsNode in clsDoc.DocumentElement.SelectNodes(MTPackageManager.cPACKAGE_TAG))
                {
                    if (clsNode.GetAttribute(MTPackageManager.cNAME_TAG) == strPackageName)
                    {
                        clsPackageNode = clsNode;
                        break;
                    }
                }
                if (clsPackageNode == null)
                {
                    clsPackageNode = clsDoc.CreateElement(MTPackageManager.cPACKAGE_TAG);
                    clsPackageNode.SetAttribute(MTPackageManager.cNAME_TAG, strPackageName);
                    clsDoc.DocumentElement.AppendChild(clsPackageNode);
                }
                clsPackageNode.SetAttribute(MTPackageManager.cURL_TAG, strBaseUrl ?? string.Empty);
                foreach (XmlElement clsNode in clsPackageNode.SelectNodes(MTPackageManager.cMODULE_TAG))
                {
                    if (clsNode.GetAttribute(MTPackageManager.cNAME_TAG) == clsModule.strName
                        && clsNode.GetAttribute(MTPackageManager.cVERSION_TAG) == clsModule.strVersion)
                    {
                        clsPackageNode.RemoveChild(clsNode);
                    }
                }
                if (MTPackage.dlgSelectOpt_Exist(clsModule))
                {
                    clsPackageNode.AppendChild(clsDoc.ImportNode(((ModuleBase)clsModule).toXml(), true));
                }
                saveXml(clsDoc, strPath);
            }
        }

        /// <summary>
        /// Writes the update XML of one user or group (strPublish) of a top group: the modules of the
        /// package manager published to it, each with what the client is to do (install / uninstall).
        /// File: &lt;folder&gt;\UpdateInfo\&lt;top group&gt;\&lt;name&gt;.xml.
        /// </summary>
        public void createGroupXUpdateXML(string strTopGroupName, string strPublish, MTPackageManager clsPackageManager)
        {
            if (clsPackageManager == null || string.IsNullOrEmpty(strPublish))
            {
                return;
            }
            string strPath = getGroupXUpdateXMLPath(clsPackageManager.strPackageGroupName, strTopGroupName, strPublish);
            lock (_objXmlLock)
            {
                XmlDocument clsDoc = new XmlDocument();
                clsDoc.AppendChild(clsDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
                XmlElement clsRoot = clsDoc.CreateElement(clsPackageManager.strPackageGroupName == MTFirmwareManager.cGROUP_NAME
                    ? "firmware_update" : "software_update");
                clsRoot.SetAttribute("group", strTopGroupName);
                clsRoot.SetAttribute(MTPackageManager.cNAME_TAG, strPublish);
                clsDoc.AppendChild(clsRoot);
                foreach (MTPackage clsPackage in clsPackageManager.hstPackageList.Values)
                {
                    XmlElement clsPackageNode = null;
                    foreach (MTModule clsModule in clsPackage.hstModules.Values)
                    {
                        if (!clsModule.havePublish(strTopGroupName, strPublish))
                        {
                            continue;
                        }
                        string strAction;
                        if (clsModule.intState == (int)MTModule.State.stateUninstall)
                        {
                            strAction = MTModule.cDESCRIPT_UNINSTALL;
                        }
                        else if (clsModule.intState == (int)MTModule.State.stateDownloadSuccessNonChoice
                            || clsModule.intState == (int)MTModule.State.stateDownloadSuccessChoice)
                        {
                            strAction = MTModule.cDESCRIPT_INSTALL;
                        }
                        else
                        {
                            continue;
                        }
                        if (clsPackageNode == null)
                        {
                            clsPackageNode = clsDoc.CreateElement(MTPackageManager.cPACKAGE_TAG);
                            clsPackageNode.SetAttribute(MTPackageManager.cNAME_TAG, clsPackage.strName);
                            clsRoot.AppendChild(clsPackageNode);
                        }
                        XmlElement clsModuleNode = (XmlElement)clsDoc.ImportNode(((ModuleBase)clsModule).toXml(), true);
                        XmlElement clsActionNode = clsDoc.CreateElement("action");
                        clsActionNode.InnerText = strAction;
                        clsModuleNode.AppendChild(clsActionNode);
                        clsPackageNode.AppendChild(clsModuleNode);
                    }
                }
                saveXml(clsDoc, strPath);
            }
        }

        /// <summary>Deletes the software and firmware update XMLs of a user or group.</summary>
        public void deleteGroupXUpdateXML(string strTopGroupName, string strPublish)
        {
            deleteGroupXUpdateXML(strTopGroupName, strPublish, string.Empty, MTProfileClass.Type.User);
        }

        /// <summary>
        /// Deletes the software and firmware update XMLs of strPublish (a user, or a group with
        /// enumType Group) in a top group.
        /// </summary>
        public void deleteGroupXUpdateXML(string strTopGroupName, string strPublish, string strGroupName, MTProfileClass.Type enumType)
        {
            if (string.IsNullOrEmpty(strPublish))
            {
                return;
            }
            foreach (string strPackageGroup in new string[] { MTSoftwareManager.cGROUP_NAME, MTFirmwareManager.cGROUP_NAME })
            {
                string strPath = getGroupXUpdateXMLPath(strPackageGroup, strTopGroupName, strPublish);
                lock (_objXmlLock)
                {
                    if (File.Exists(strPath))
                    {
                        File.Delete(strPath);
                    }
                }
            }
        }

        /// <summary>Writes the update XMLs of every enabled user and group of both user managers.</summary>
        public void createAllEnableGroupXUpdateXML()
        {
            if (_clsUserManagers == null)
            {
                return;
            }
            foreach (MTUserManager clsUserManager in _clsUserManagers.hstManagerCls.Values)
            {
                List<MTProfileClass> lstProfiles = new List<MTProfileClass>();
                lstProfiles.AddRange(clsUserManager.getLoGroupProfileList(MTUserManager.dlgSelOpt_All).ConvertAll(MTUserManager.dlgConvertListToProf));
                lstProfiles.AddRange(clsUserManager.getLoUserProfileList(MTUserManager.dlgSelOpt_All).ConvertAll(MTUserManager.dlgConvertListToProf));
                foreach (MTProfileClass clsProfile in lstProfiles)
                {
                    createGroupXUpdateXML(clsUserManager.strTopGroupName, clsProfile.getKeyStr(), _clsMTSoftwareManager);
                    createGroupXUpdateXML(clsUserManager.strTopGroupName, clsProfile.getKeyStr(), _clsMTFirmwareManager);
                }
            }
        }

        private string getGroupXUpdateXMLPath(string strPackageGroup, string strTopGroupName, string strPublish)
        {
            string strFolder = Path.Combine(Path.Combine(Path.Combine(strRepositoryPath, getPackageFolderName(strPackageGroup)), cFOLDER_UPDATE_INFO), strTopGroupName);
            return Path.Combine(strFolder, strPublish + cPROFILE_EXTENSION);
        }

        private static XmlDocument loadOrCreate(string strPath, string strRoot)
        {
            XmlDocument clsDoc = new XmlDocument();
            clsDoc.XmlResolver = null;
            if (File.Exists(strPath))
            {
                try
                {
                    clsDoc.Load(strPath);
                    if (clsDoc.DocumentElement != null && clsDoc.DocumentElement.Name == strRoot)
                    {
                        return clsDoc;
                    }
                }
                catch (XmlException ex)
                {
                    throw new MTRepositoryFileFormatException(ex, strPath);
                }
                clsDoc = new XmlDocument();
            }
            clsDoc.AppendChild(clsDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            clsDoc.AppendChild(clsDoc.CreateElement(strRoot));
            return clsDoc;
        }

        private static void saveXml(XmlDocument clsDoc, string strPath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                clsDoc.Save(strPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new MTRepositoryAccessException(ex, strPath);
            }
            catch (IOException ex)
            {
                throw toRepositoryException(ex, strPath);
            }
        }
        #endregion
    }
}
