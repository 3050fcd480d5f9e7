using System;
using System.IO;
using System.Text;
using System.Xml;
using ManagerTool.Management;
using ManagerTool.Module;
using ManagerTool.Repository;

namespace ManagerTool.ManagerToolXML
{
    /// <summary>
    /// The ManagerTool's XML files (singleton): the configuration file and the auto-download settings
    /// of each repository's packages, both under CommonApplicationData\Minoza\ODMSR6\ManagerTool, and the
    /// software and firmware lists kept in each repository's Softwares and Firmwares folders.
    /// </summary>
    public class MTManagerToolXML
    {
        #region Data definitions
        /// <summary>Folders of the files kept on this machine.</summary>
        private const string cMT_USER_FILE_SAVE_DIR_1 = "Minoza";
        private const string cMT_USER_FILE_SAVE_DIR_2 = "ManagerTool";
        private const string cMT_USER_FILE_SAVE_DIR_3 = "ODMSR6";

        /// <summary>Configuration file (R6).</summary>
        private const string cCONF_FILE_NAME = "ManagerToolCommonConfig.xml";
        /// <summary>Configuration file of the R5 ManagerTool, read once when no R6 file exists.</summary>
        private const string cR5_CONF_DIR = "DSSPlayerPro";
        private const string cR5_CONF_FILE_NAME = "ManagerToolConfig.xml";

        /// <summary>Auto-download settings of every repository's packages.</summary>
        private const string cDOWNLOAD_SETTING_FILE_NAME = "DownloadSetting.xml";
        private const string cXML_CREATE_ROOT_ELEMS = "ManagerToolManagementInfo";
        private const string cXML_REPOSITORY = "Repository";
        private const string cXML_ATB_ORDER = "order";
        private const string cXML_PACKAGE_LIST = "PackageList";
        private const string cXML_PACKAGE = "Package";
        private const string cXML_ATB_NAME = "name";
        private const string cXML_ATB_AUTO_DOWNLOAD = "AutoDownload";
        private const string cXML_REPOSITORY_SPECIFY_PATH = "/" + cXML_CREATE_ROOT_ELEMS + "/" + cXML_REPOSITORY + "[@" + cXML_ATB_ORDER + "='{0}']";
        private const string cXML_GROUP_PACK_LIST_SPECIFY_PATH = cXML_PACKAGE_LIST + "[@" + cXML_ATB_NAME + "='{0}']";

        /// <summary>Package lists in a repository.</summary>
        private const string cSOFTWARE_LIST_FILE_NAME = "SoftwareList.xml";
        private const string cFIRMWARE_LIST_FILE_NAME = "FirmwareList.xml";
        private const string cXML_SOFTWARE_LIST_ROOT = "software_list";
        private const string cXML_FIRMWARE_LIST_ROOT = "firmware_list";
        private const string cXML_ATB_BASE_URL = "base_url";

        private static object thisLock = new object();
        private static MTManagerToolXML _clsMTManagerToolXML = null;
        #endregion

        private MTManagerToolXML()
        {
        }

        #region Public methods
        public static MTManagerToolXML getInstance()
        {
            lock (thisLock)
            {
                if (_clsMTManagerToolXML == null)
                {
                    _clsMTManagerToolXML = new MTManagerToolXML();
                }
            }
            return _clsMTManagerToolXML;
        }

        /// <summary>
        /// Reads the configuration file.
        /// </summary>
        /// <exception cref="FileNotFoundException">no configuration file</exception>
        /// <exception cref="XmlException">the file is no XML</exception>
        public XmlDocument readConfiguration()
        {
            return loadConfFile(getAbsoluteConfFilePath());
        }

        /// <summary>
        /// Reads the R5 ManagerTool's configuration file (same root element), to carry its settings over.
        /// </summary>
        /// <exception cref="FileNotFoundException">no R5 configuration file</exception>
        public XmlDocument readR5Configuration()
        {
            return loadConfFile(getR5ConfFilePath());
        }

        /// <summary>
        /// Writes the configuration: merged into the existing file, or as it is when there is none.
        /// </summary>
        public void writeConfiguration(XmlDocument clsXmlDoc)
        {
            lock (thisLock)
            {
                string strConfFilePath = getAbsoluteConfFilePath();
                try
                {
                    XmlDocument readDoc = readConfiguration();
                    margeConfXml(clsXmlDoc.DocumentElement, readDoc, readDoc.DocumentElement);
                    readDoc.Save(strConfFilePath);
                }
                catch (FileNotFoundException)
                {
                    clsXmlDoc.Save(strConfFilePath);
                }
                catch (XmlException)
                {
                    clsXmlDoc.Save(strConfFilePath);
                }
            }
        }

        /// <summary>
        /// The absolute path of a file in the ManagerTool's folder of this machine; the folders are made
        /// when missing.
        /// </summary>
        public static string convAbsoluteFilePath(string strFileName)
        {
            string strDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), cMT_USER_FILE_SAVE_DIR_1);
            strDirPath = Path.Combine(strDirPath, cMT_USER_FILE_SAVE_DIR_3);
            strDirPath = Path.Combine(strDirPath, cMT_USER_FILE_SAVE_DIR_2);
            if (!Directory.Exists(strDirPath))
            {
                Directory.CreateDirectory(strDirPath);
            }
            return Path.Combine(strDirPath, strFileName);
        }

        /// <summary>
        /// The software modules listed in the repository (module elements) and, in strXMLPath, the base
        /// address they are downloaded from. Null when the repository has no list yet.
        /// </summary>
        public XmlNodeList readSoftwareListData(MTRepositoryManager clsRepository, out string strXMLPath)
        {
            lock (thisLock)
            {
                strXMLPath = string.Empty;
                XmlDocument clsDoc = loadListFile(getListFilePath(clsRepository, clsRepository.cFOLDER_SOFTWARES, cSOFTWARE_LIST_FILE_NAME));
                if (clsDoc == null)
                {
                    return null;
                }
                XmlAttribute clsUrl = clsDoc.DocumentElement.Attributes[cXML_ATB_BASE_URL];
                if (clsUrl != null)
                {
                    strXMLPath = clsUrl.Value;
                }
                return clsDoc.DocumentElement.SelectNodes(MTPackageManager.cMODULE_TAG);
            }
        }

        /// <summary>
        /// The firmware packages listed in the repository (package elements), null when there is no list yet.
        /// </summary>
        public XmlNodeList readFirmwareListData(MTRepositoryManager clsRepository)
        {
            lock (thisLock)
            {
                XmlDocument clsDoc = loadListFile(getListFilePath(clsRepository, clsRepository.cFOLDER_FIRMWARES, cFIRMWARE_LIST_FILE_NAME));
                if (clsDoc == null)
                {
                    return null;
                }
                return clsDoc.DocumentElement.SelectNodes(MTPackageManager.cPACKAGE_TAG);
            }
        }

        /// <summary>
        /// Writes a software category (its modules with their state and publish settings) into the
        /// repository's software list, and its auto-download setting into this machine's settings.
        /// </summary>
        public void writeSoftwareListData(MTPackage clsPackage, MTRepositoryManager clsRepository)
        {
            lock (thisLock)
            {
                string strPath = getListFilePath(clsRepository, clsRepository.cFOLDER_SOFTWARES, cSOFTWARE_LIST_FILE_NAME);
                XmlDocument clsDoc = loadListFile(strPath);
                if (clsDoc == null)
                {
                    clsDoc = createDocument(cXML_SOFTWARE_LIST_ROOT);
                }
                XmlElement clsRoot = clsDoc.DocumentElement;
                if (!string.IsNullOrEmpty(clsPackage.strBaseUrl))
                {
                    clsRoot.SetAttribute(cXML_ATB_BASE_URL, clsPackage.strBaseUrl);
                }
                else if (clsRoot.Attributes[cXML_ATB_BASE_URL] == null)
                {
                    clsRoot.SetAttribute(cXML_ATB_BASE_URL, string.Empty);
                }
                removeNamed(clsRoot, MTPackageManager.cMODULE_TAG, clsPackage.strName);
                foreach (MTModule clsModule in clsPackage.hstModules.Values)
                {
                    clsRoot.AppendChild(clsDoc.ImportNode(clsModule.toXml(), true));
                }
                saveListFile(clsDoc, strPath);
                writeAutoDownloadSetting(MTSoftwareManager.cGROUP_NAME, clsRepository.RepositoryOrder, clsPackage.strName, clsPackage.intAutoDownload);
            }
        }

        /// <summary>
        /// Writes a firmware package (its modules with their state and publish settings) into the
        /// repository's firmware list, and its auto-download setting into this machine's settings.
        /// </summary>
        public void writeFirmwareListData(MTPackage clsPackage, MTRepositoryManager clsRepository)
        {
            lock (thisLock)
            {
                string strPath = getListFilePath(clsRepository, clsRepository.cFOLDER_FIRMWARES, cFIRMWARE_LIST_FILE_NAME);
                XmlDocument clsDoc = loadListFile(strPath);
                if (clsDoc == null)
                {
                    clsDoc = createDocument(cXML_FIRMWARE_LIST_ROOT);
                }
                XmlElement clsRoot = clsDoc.DocumentElement;
                removeNamed(clsRoot, MTPackageManager.cPACKAGE_TAG, clsPackage.strName);
                if (clsPackage.strBaseUrl == null)
                {
                    clsPackage.strBaseUrl = string.Empty;
                }
                clsRoot.AppendChild(clsDoc.ImportNode(clsPackage.toXml(), true));
                saveListFile(clsDoc, strPath);
                writeAutoDownloadSetting(MTFirmwareManager.cGROUP_NAME, clsRepository.RepositoryOrder, clsPackage.strName, clsPackage.intAutoDownload);
            }
        }

        /// <summary>
        /// The auto-download settings of one package group ("Software" or "Firmware") of the repository
        /// of the given order: Package elements with name and AutoDownload attributes. Null when none are kept.
        /// </summary>
        public XmlNodeList readPackageListData(string strGroupName, int iRepositoryOrder)
        {
            lock (thisLock)
            {
                XmlDocument clsDoc = loadDownloadSetting();
                if (clsDoc == null)
                {
                    return null;
                }
                XmlNode clsList = clsDoc.SelectSingleNode(string.Format(cXML_REPOSITORY_SPECIFY_PATH, iRepositoryOrder) + "/"
                    + string.Format(cXML_GROUP_PACK_LIST_SPECIFY_PATH, strGroupName));
                if (clsList == null)
                {
                    return null;
                }
                return clsList.SelectNodes(cXML_PACKAGE);
            }
        }

        /// <summary>
        /// The auto-download setting (0 off, 1 on) of a package in a list of readPackageListData; 0 when
        /// the package is not in it.
        /// </summary>
        public int ReadAutoDownloadSetting(XmlNodeList clsPackageList, string strPackageName)
        {
            if (clsPackageList == null)
            {
                return (int)MTPackage.AutoDownload.downloadDisable;
            }
            foreach (XmlNode clsNode in clsPackageList)
            {
                XmlAttribute clsName = clsNode.Attributes[cXML_ATB_NAME];
                if (clsName == null || clsName.Value != strPackageName)
                {
                    continue;
                }
                int iValue;
                XmlAttribute clsValue = clsNode.Attributes[cXML_ATB_AUTO_DOWNLOAD];
                if (clsValue != null && int.TryParse(clsValue.Value, out iValue)
                    && Enum.IsDefined(typeof(MTPackage.AutoDownload), iValue))
                {
                    return iValue;
                }
                return (int)MTPackage.AutoDownload.downloadDisable;
            }
            return (int)MTPackage.AutoDownload.downloadDisable;
        }

        /// <summary>
        /// Moves the auto-download settings of the repository of order iOldOrder to order iNewOrder (a
        /// repository renumbered); iNewOrder 0 drops them (a repository removed).
        /// </summary>
        public static void convertAutoDownloadSettings(int iOldOrder, int iNewOrder)
        {
            lock (thisLock)
            {
                XmlDocument clsDoc = loadDownloadSetting();
                if (clsDoc == null || iOldOrder == iNewOrder)
                {
                    return;
                }
                XmlElement clsOld = (XmlElement)clsDoc.SelectSingleNode(string.Format(cXML_REPOSITORY_SPECIFY_PATH, iOldOrder));
                if (clsOld == null)
                {
                    return;
                }
                XmlNode clsTaken = clsDoc.SelectSingleNode(string.Format(cXML_REPOSITORY_SPECIFY_PATH, iNewOrder));
                if (clsTaken != null)
                {
                    clsTaken.ParentNode.RemoveChild(clsTaken);
                }
                if (iNewOrder == 0)
                {
                    clsOld.ParentNode.RemoveChild(clsOld);
                }
                else
                {
                    clsOld.SetAttribute(cXML_ATB_ORDER, iNewOrder.ToString());
                }
                clsDoc.Save(convAbsoluteFilePath(cDOWNLOAD_SETTING_FILE_NAME));
            }
        }
        #endregion

        #region Private methods
        private static XmlDocument loadConfFile(string strConfFilePath)
        {
            lock (thisLock)
            {
                if (!File.Exists(strConfFilePath))
                {
                    throw new FileNotFoundException(strConfFilePath);
                }
                XmlDocument clsXmlDoc = new XmlDocument();
                clsXmlDoc.Load(strConfFilePath);
                return clsXmlDoc;
            }
        }

        private static string getAbsoluteConfFilePath()
        {
            return convAbsoluteFilePath(cCONF_FILE_NAME);
        }

        private static string getR5ConfFilePath()
        {
            string strDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), cMT_USER_FILE_SAVE_DIR_1);
            strDirPath = Path.Combine(strDirPath, cR5_CONF_DIR);
            strDirPath = Path.Combine(strDirPath, cMT_USER_FILE_SAVE_DIR_2);
            return Path.Combine(strDirPath, cR5_CONF_FILE_NAME);
        }

        private static string getListFilePath(MTRepositoryManager clsRepository, string strFolder, string strFileName)
        {
            return Path.Combine(Path.Combine(clsRepository.strRepositoryPath, strFolder), strFileName);
        }

        /// <summary>Removes the strTag children of clsRoot whose name attribute is strName.</summary>
        private static void removeNamed(XmlElement clsRoot, string strTag, string strName)
        {
            foreach (XmlNode clsOld in clsRoot.SelectNodes(strTag))
            {
                XmlAttribute clsName = clsOld.Attributes[cXML_ATB_NAME];
                if (clsName != null && clsName.Value == strName)
                {
                    clsRoot.RemoveChild(clsOld);
                }
            }
        }

        private static XmlDocument createDocument(string strRoot)
        {
            XmlDocument clsDoc = new XmlDocument();
            clsDoc.AppendChild(clsDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            clsDoc.AppendChild(clsDoc.CreateElement(strRoot));
            return clsDoc;
        }

        /// <summary>A repository list file; null when it does not exist. A list that is no XML throws
        /// MTRepositoryFileFormatException.</summary>
        private static XmlDocument loadListFile(string strPath)
        {
            if (!File.Exists(strPath))
            {
                return null;
            }
            XmlDocument clsDoc = new XmlDocument();
            clsDoc.XmlResolver = null;
            try
            {
                clsDoc.Load(strPath);
            }
            catch (XmlException ex)
            {
                throw new MTRepositoryFileFormatException(ex, strPath);
            }
            return clsDoc;
        }

        private static void saveListFile(XmlDocument clsDoc, string strPath)
        {
            string strDir = Path.GetDirectoryName(strPath);
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            clsDoc.Save(strPath);
        }

        private static XmlDocument loadDownloadSetting()
        {
            string strPath = convAbsoluteFilePath(cDOWNLOAD_SETTING_FILE_NAME);
            if (!File.Exists(strPath))
            {
                return null;
            }
            XmlDocument clsDoc = new XmlDocument();
            clsDoc.XmlResolver = null;
            try
            {
                clsDoc.Load(strPath);
            }
            catch (XmlException)
            {
                return null;
            }
            return clsDoc;
        }

        private void writeAutoDownloadSetting(string strGroupName, int iRepositoryOrder, string strPackageName, int iAutoDownload)
        {
            XmlDocument clsDoc = loadDownloadSetting();
            if (clsDoc == null)
            {
                clsDoc = createDocument(cXML_CREATE_ROOT_ELEMS);
            }
            XmlElement clsRepo = (XmlElement)clsDoc.SelectSingleNode(string.Format(cXML_REPOSITORY_SPECIFY_PATH, iRepositoryOrder));
            if (clsRepo == null)
            {
                clsRepo = clsDoc.CreateElement(cXML_REPOSITORY);
                clsRepo.SetAttribute(cXML_ATB_ORDER, iRepositoryOrder.ToString());
                clsDoc.DocumentElement.AppendChild(clsRepo);
            }
            XmlElement clsList = (XmlElement)clsRepo.SelectSingleNode(string.Format(cXML_GROUP_PACK_LIST_SPECIFY_PATH, strGroupName));
            if (clsList == null)
            {
                clsList = clsDoc.CreateElement(cXML_PACKAGE_LIST);
                clsList.SetAttribute(cXML_ATB_NAME, strGroupName);
                clsRepo.AppendChild(clsList);
            }
            XmlElement clsPackage = null;
            foreach (XmlElement clsNode in clsList.SelectNodes(cXML_PACKAGE))
            {
                if (clsNode.GetAttribute(cXML_ATB_NAME) == strPackageName)
                {
                    clsPackage = clsNode;
                    break;
                }
            }
            if (clsPackage == null)
            {
                clsPackage = clsDoc.CreateElement(cXML_PACKAGE);
                clsPackage.SetAttribute(cXML_ATB_NAME, strPackageName);
                clsList.AppendChild(clsPackage);
            }
            clsPackage.SetAttribute(cXML_ATB_AUTO_DOWNLOAD, iAutoDownload.ToString());
            clsDoc.Save(convAbsoluteFilePath(cDOWNLOAD_SETTING_FILE_NAME));
        }

        /// <summary>
        /// Merges clsSource into clsTarget: attribute and text values are taken over, elements missing
        /// in the target are added.
        /// </summary>
        private void margeConfXml(XmlNode clsSource, XmlDocument xmlDoc, XmlNode clsTarget)
        {
            if (clsSource.Attributes != null)
            {
                foreach (XmlAttribute clsAttribute in clsSource.Attributes)
                {
                    ((XmlElement)clsTarget).SetAttribute(clsAttribute.Name, clsAttribute.Value);
                }
            }
            if (clsSource.SelectNodes("*").Count == 0)
            {
                clsTarget.InnerText = clsSource.InnerText;
                return;
            }
            foreach (XmlNode node in clsSource.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlNode targetXmlNode = clsTarget.SelectSingleNode(node.Name);
                    if (targetXmlNode != null)
                    {
                        margeConfXml(node, xmlDoc, targetXmlNode);
                    }
                    else
                    {
                        clsTarget.AppendChild(xmlDoc.ImportNode(node, true));
                    }
                }
            }
        }
        #endregion
    }
}
