/**
 *   @file  MTFirmwareManager.cs
 *   @brief  This module is for the class MTFirmwareManager.
 */

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

using ManagerTool.Common.Wrap;
using ManagerTool.Configuration;
using ManagerTool.Module;
using ManagerTool.ManagerToolXML;
using ManagerTool.Repository;

namespace ManagerTool.Management
{
    /**
     * @class MTFirmwareManager
     * @brief  Management class for MTDevice instance.
     */
    public class MTFirmwareManager : MTPackageManager
    {
        /// <summary>
        /// Name of this manager's package group; also the key for reading the package list and
        /// writing update XML entries for this group.
        /// </summary>
        public const string cGROUP_NAME = "Firmware";
        /// <summary>
        /// Extension of the files that this manager accepts as firmware modules to add.
        /// </summary>
        public const string cEXTENSION = "exe";
        /// <summary>
        /// Device model names; each one is compared exactly with a package's strName to decide
        /// which packages this manager keeps.
        /// </summary>
        public const string cDEVICE_7000 = "DS-7000";
        public const string DeviceModelDs5500 = "DS-5500";
        public const string cDEVICE_5000 = "DS-5000";
        public const string cDEVICE_3500 = "DS-3500";
        /// <summary>
        /// Extension given to the temporary INI file written beside the firmware executable while
        /// it is being inspected.
        /// </summary>
        private const string cRESOURCE_INI = "ini";
        private const string cRESOURCE_INI_BIN = "BIN";
        /// <summary>
        /// Resource name and type passed to FindResource; a leading '#' is the Win32 string form of
        /// an integer resource ID.
        /// </summary>
        private const string cRESOURCE_NUMBER = "#204";
        /// <summary>
        /// INI section names: package metadata is read from AppPackageInfo, and only the version is
        /// read from FIRMWARE.
        /// </summary>
        private const string cINI_TAG_APP = "AppPackageInfo";
        private const string cINI_TAG_FIRM = "FIRMWARE";

        /// <summary>
        /// Devices supported by an R6 repository; DS-5000 is in both lists, so CheckSupportPackage
        /// cannot decide its repository on its own.
        /// </summary>
        private readonly String[] ODMS_DEVICE_LIST = { cDEVICE_7000, DeviceModelDs5500, cDEVICE_5000, cDEVICE_3500 };
        /// <summary>
        /// Devices supported by any repository version other than R6.
        /// </summary>
        private readonly String[] R5_DEVICE_LIST = { cDEVICE_5000 };

        /// <summary>
        /// Win32 module and resource calls that makeModuleInstFromFile uses to read an embedded
        /// resource out of a firmware executable.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPTStr)] string lpLibFileName, IntPtr hFile, int dwFlags);

        [DllImport("kernel32")]
        static extern int FreeLibrary(IntPtr hLibModule);

        [DllImport("kernel32")]
        static extern IntPtr LoadResource(IntPtr hInstance, IntPtr hResInfo);

        [DllImport("kernel32")]
        static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        static extern IntPtr FindResource(IntPtr hInstance, [MarshalAs(UnmanagedType.LPTStr)] string lpName, [MarshalAs(UnmanagedType.LPTStr)] string lpType);

        [DllImport("kernel32")]
        static extern int SizeofResource(IntPtr hInstance, IntPtr hResInfo);

        [DllImport("kernel32")]
        static extern int FreeResource(IntPtr hResData);

        /// <summary>
        /// Win32 INI reader; it copies at most nSize - 1 characters plus a terminator, and on a
        /// missing key it copies lpDefault, here an empty string.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint GetPrivateProfileString(
            String lpApplicationName, String lpEntryName, String lpDefault,
            StringBuilder lpReturnedString, uint nSize, String lpFileName);

        /// <summary>
        /// Builds the device package table in two passes: first packages described in the
        /// repository's firmware list XML, then an empty placeholder for every supported device not
        /// found there, so each supported device name ends up with exactly one entry.
        /// </summary>
        public MTFirmwareManager(MTRepositoryManager clsRepository)
        {
            XmlNodeList clsXmlList;
            MTManagerToolXML clsDMMTXML = MTManagerToolXML.getInstance();
            MTDevice clsNewPackage = null;
            _clsRepository = clsRepository;

            // The repository version decides the supported set: R6 uses the four-model list; every
            // other version uses DS-5000 only.
            String[] arrDeviceList = R5_DEVICE_LIST;
            if(_clsRepository.emRepositoryVer == RepositoryVer.VER_R6) {
                arrDeviceList = ODMS_DEVICE_LIST;
            }

            // A null list skips the first pass, and every supported device is then created as a
            // placeholder below.
            clsXmlList = clsDMMTXML.readFirmwareListData(clsRepository);
            if(clsXmlList != null) {
                foreach(XmlNode clsXmlData in clsXmlList) {
                    // createPackageInst returns null on any parse error, so a malformed node is
                    // skipped rather than aborting construction.
                    if((clsNewPackage = (MTDevice)(createPackageInst(clsXmlData))) != null) {
                        foreach(String strDeviceName in arrDeviceList) {
                            if(strDeviceName.CompareTo(clsNewPackage.strName) == 0) {
                                clsNewPackage.evtChangeData += new MTPackage.ChangeEventHandler(changePackageData);
                                _hstPackageList.Add(clsNewPackage.strName, clsNewPackage);
                                break;
                            }
                        }
                    }
                }
            }
            _strPackageGroupName = cGROUP_NAME;
            // The auto-download setting for placeholders comes from this package list, looked up
            // by device name.
            clsXmlList = clsDMMTXML.readPackageListData(cGROUP_NAME, clsRepository.RepositoryOrder);

            // Placeholders have an empty base URL and no modules, but they are wired to
            // changePackageData like the loaded packages.
            foreach(String strDeviceName in arrDeviceList) {
                if(_hstPackageList.ContainsKey(strDeviceName) == false) {
                    clsNewPackage = new MTDevice();
                    clsNewPackage.strName = strDeviceName;
                    clsNewPackage.strBaseUrl = string.Empty;
                    clsNewPackage.evtChangeData += changePackageData;
                    clsNewPackage.intAutoDownload = clsDMMTXML.ReadAutoDownloadSetting(clsXmlList, clsNewPackage.strName);
                    _hstPackageList.Add(strDeviceName, clsNewPackage);
                }
            }
            _strAddFileType = cEXTENSION;
        }
        /// <summary>
        /// Decides whether a module may be added to the package named strPackageName: addUnmanaged
        /// when no package has that name, addDuplex when an equal module already exists in a live
        /// state, otherwise addPossible with clsNewPackage set to the target package.
        /// </summary>
        public override CheckAddRetrun checkAddFile(FileInfo objFile, String strPackageName, MTModule clsMTModule, out MTPackage clsNewPackage)
        {
            CheckAddRetrun emReturn = CheckAddRetrun.addPossible;
            ArrayList clsMatchPackage;
            MTPackage.dlgSelectOpt fnSearchModule = null;
            clsNewPackage = new MTPackage();
            // With no module to compare, this returns addPossible and leaves clsNewPackage as a
            // new, unregistered MTPackage.
            if(clsMTModule == null) {
                return emReturn;
            }
            clsMatchPackage = getPackageList(delegate(MTPackage obj) {
                if(obj.strName != strPackageName) return false;
                return true;
            });
            // Package names are the table keys, so at most one package matches.
            if(clsMatchPackage.Count == 0) {
                logging.Warn("FirmManager", "checkAddFile", "Return addUnmanaged!");
                return CheckAddRetrun.addUnmanaged;
            }
            // The first matching package decides the result; both branches return during its
            // iteration.
            foreach(MTPackage clsPackage in clsMatchPackage) {
                if (fnSearchModule == null) {
                    fnSearchModule = delegate(MTModule obj) {
                        return (obj.compareTo(clsMTModule) == true &&
                                (obj.intState != (int)MTModule.State.stateNonDownload && obj.intState != (int)MTModule.State.stateRemove && obj.intState != (int)MTModule.State.stateDownloadFailure)) ? true : false;
                    };
                }
                if(clsPackage.getModule(fnSearchModule) == null) {
                    clsNewPackage = clsPackage;
                    return CheckAddRetrun.addPossible;
                }
                else {
                    clsNewPackage = clsPackage;
                    return CheckAddRetrun.addDuplex;
                }
            }
            return CheckAddRetrun.addNonPackage;
        }

        /// <summary>
        /// Reads firmware metadata from an executable without running it: an embedded INI resource
        /// is copied to a temporary file, and GetPrivateProfileString reads the package name and
        /// module fields from it. Returns null with iErrorCode set on any failure, otherwise the
        /// new module with strPackageName filled in.
        /// </summary>
        public override MTModule makeModuleInstFromFile(FileInfo objFile, out string strPackageName, out CheckAddRetrun iErrorCode)
        {
            iErrorCode = CheckAddRetrun.addPossible;
            strPackageName = string.Empty;
            MTModule clsNewModule = new MTFirmUpdateModule();

            // ini 주소
            String iniFile = Path.ChangeExtension(objFile.FullName, cRESOURCE_INI);

            try {
                IntPtr Buffer = IntPtr.Zero;
                IntPtr ResData = IntPtr.Zero;
                IntPtr ResHandle = IntPtr.Zero;

                // 0x00000002 is LOAD_LIBRARY_AS_DATAFILE, which maps the file so that its
                // resources can be read without running any of its code.
                IntPtr DllHwnd = LoadLibraryEx(objFile.FullName, IntPtr.Zero, 0x00000002);

                if(DllHwnd != IntPtr.Zero) {
                    // A file that loads but lacks this resource is reported as addInvalid; a found
                    // resource that cannot be loaded or locked is reported as addUnmanaged.
                    ResHandle = FindResource(DllHwnd, cRESOURCE_NUMBER, cRESOURCE_INI_BIN);
                    if(ResHandle != IntPtr.Zero) {
                        ResData = LoadResource(DllHwnd, ResHandle);
                        if(ResData != IntPtr.Zero) {
                            Buffer = LockResource(ResData);
                            if(Buffer != IntPtr.Zero) {
                                // The resource is read as an ANSI string that ends at the first
                                // zero byte; anything after that byte is not copied.
                                string strReadData = Marshal.PtrToStringAnsi(Buffer);
                                using(FileStream objFileStream = File.Create(iniFile)) {
                                    // GetBytes writes no byte-order mark, so the INI file holds
                                    // plain UTF-8 text; File.Create overwrites any existing file
                                    // at iniFile.
                                    byte[] strArrByte = new System.Text.UTF8Encoding(true).GetBytes(strReadData);
                                    objFileStream.Write(strArrByte, 0, strArrByte.Length);
                                }
                            }
                            else {
                                logging.Warn("FirmManager", "makeModuleInstFromFile", "Return addUnmanaged:1");
                                iErrorCode = CheckAddRetrun.addUnmanaged;
                            }
                            FreeResource(ResData);
                        }
                        else {
                            logging.Warn("FirmManager", "makeModuleInstFromFile", "Return addUnmanaged:2");
                            iErrorCode = CheckAddRetrun.addUnmanaged;
                        }
                    }
                    else {
                        logging.Warn("FirmManager", "makeModuleInstFromFile", "Return addInvalid:1");
                        iErrorCode = CheckAddRetrun.addInvalid;
                    }
                    // The module is released on every path after a successful load, including
                    // those where the resource was not found.
                    FreeLibrary(DllHwnd);
                }
                else {
                    logging.Warn("FirmManager", "makeModuleInstFromFile", "Return addInvalid:2");
                    iErrorCode = CheckAddRetrun.addInvalid;
                }

                // This ends the call with null whenever a resource step above changed iErrorCode
                // from its initial addPossible.
                if(iErrorCode != 0) {
                    return null;
                }
                else {
                    StringBuilder sbBuffer = new StringBuilder();
                    // Values read into this buffer are cut to 63 characters; each read below
                    // overwrites the buffer, so each value is taken before the next call.
                    sbBuffer.Capacity = 64;
                    // The package name is the only required key: an empty or missing value gives
                    // addUnmanaged, so a file without it is never matched to a device.
                    GetPrivateProfileString(cINI_TAG_APP, cPACKAGE_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length == 0) {
                        logging.Warn("FirmManager", "makeModuleInstFromFile", "Return addUnmanaged:3");
                        iErrorCode = CheckAddRetrun.addUnmanaged;
                        return null;
                    } else {
                        strPackageName = sbBuffer.ToString();
                    }
                    // Optional fields: the version is read from the FIRMWARE section and the
                    // others from AppPackageInfo; a missing key leaves the module's default value.
                    GetPrivateProfileString(cINI_TAG_FIRM, cVERSION_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strVersion = sbBuffer.ToString();
                    }
                    GetPrivateProfileString(cINI_TAG_APP, cMODULE_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strName = sbBuffer.ToString();
                    }
                    GetPrivateProfileString(cINI_TAG_APP, cTYPE_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strType = sbBuffer.ToString();
                    }
                    GetPrivateProfileString(cINI_TAG_APP, cFILENAME_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strFilename = sbBuffer.ToString();
                    }
                    GetPrivateProfileString(cINI_TAG_APP, cEXTNAME_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strExtname = sbBuffer.ToString();
                    }
                    GetPrivateProfileString(cINI_TAG_APP, cPUBUSER_TAG, "", sbBuffer, (uint)sbBuffer.Capacity, iniFile);
                    if(sbBuffer.ToString().Length != 0) {
                        ((MTFirmUpdateModule)clsNewModule).strPubUser = sbBuffer.ToString();
                    }
                }
            }
            catch(Exception e) {
                // Any exception, including one from the native or file calls, is logged with the
                // file name and reported as addInvalid.
                iErrorCode = CheckAddRetrun.addInvalid;
                MTConfiguration.outErrorLog(e, objFile.Name);
                return null;
            }
            finally {
                // Runs on every path, so whatever file is at iniFile when the call ends is
                // deleted, including one that was there before the call.
                if(File.Exists(iniFile)) {
                    File.Delete(iniFile);
                }
            }
            return clsNewModule;
        }
        /// <summary>
        /// Parses one package node from repository XML; returns an empty list when the device is
        /// not supported by the current repository version, and null when parsing throws, so
        /// callers can tell "skip" from "failure".
        /// </summary>
        public override List<PackageBase> createPackageBase(XmlNode clsXmlData)
        {
            List<PackageBase> hstReturnPackageList;
            try {
                hstReturnPackageList = new List<PackageBase>();
                PackageBase clsNewPackage = new PackageBase();
                clsNewPackage.setProperty(clsXmlData);
                // Uses the same device list as the constructor, so both accept the same set of
                // packages.
                if(isSupportDevice(clsNewPackage.strName) == true) {
                    foreach(XmlNode clsModuleNode in clsXmlData.ChildNodes) {
                        if(clsModuleNode.NodeType != XmlNodeType.Comment) {
                            ModuleBase clsNewModule = new ModuleBase();
                            clsNewModule.setProperty(clsModuleNode);
                            // Modules of type "dmg" are dropped; the rest are keyed by version
                            // string, so two child nodes with the same version cannot both be
                            // stored.
                            if(clsNewModule.strType.CompareTo("dmg") != 0) {
                                clsNewPackage.hstModules.Add(clsNewModule.strVersion, clsNewModule);
                            }
                        }
                    }
                    hstReturnPackageList.Add(clsNewPackage);
                }
            }
            catch(FormatException e) {
                MTConfiguration.outErrorLog(e);
                hstReturnPackageList = null;
            }
            catch(NullReferenceException e) {
                MTConfiguration.outErrorLog(e);
                hstReturnPackageList = null;
            }
            catch(Exception e) {
                MTConfiguration.outErrorLog(e);
                hstReturnPackageList = null;
            }
            return hstReturnPackageList;
        }
        /// <summary>
        /// Copies a parsed PackageBase into an MTDevice, turning each ModuleBase into an
        /// MTFirmUpdateModule keyed by version, just as createPackageBase keyed it.
        /// </summary>
        public override MTPackage convPackage(PackageBase clsPackage)
        {
            MTDevice clsMTPackage = new MTDevice();
            clsMTPackage.strName = clsPackage.strName;
            clsMTPackage.strBaseUrl = clsPackage.strBaseUrl;

            IDictionaryEnumerator myEnumerator = clsPackage.hstModules.GetEnumerator();
            while(myEnumerator.MoveNext()) {
                ModuleBase clsModule = (ModuleBase)(myEnumerator.Value);
                MTFirmUpdateModule clsFirm = new MTFirmUpdateModule();
                clsFirm.strName = clsModule.strName;
                clsFirm.strVersion = clsModule.strVersion;
                clsFirm.strType = clsModule.strType;
                clsFirm.intPubUser = clsModule.intPubUser;
                clsFirm.strFilename = clsModule.strFilename;
                clsFirm.objRegtime = clsModule.objRegtime;
                clsFirm.strDescription = clsModule.strDescription;
                clsFirm.strExtname = clsModule.strExtname;
                // Modules coming from the repository start as not downloaded, whatever their
                // source state was.
                clsFirm.intState = (int)MTModule.State.stateNonDownload;
                clsFirm.strFilesize = clsModule.strFilesize;

                clsMTPackage.hstModules.Add(clsFirm.strVersion, clsFirm);
            }
            return clsMTPackage;
        }
        /// <summary>
        /// Writes an update XML entry for each module that dlgSelectOpt_Exist selects, in each
        /// package, under this manager's group name.
        /// </summary>
        public override void outputUpdateXML()
        {
            Dictionary<String, MTModule> hstSourceModuleList;

            foreach(MTPackage clsPackage in hstPackageList.Values) {
                hstSourceModuleList = clsPackage.getModuleList(new MTPackage.dlgSelectOpt(MTPackage.dlgSelectOpt_Exist));

                foreach(MTModule clsModule in hstSourceModuleList.Values) {
                    clsRepository.addModuleToPackageUpdateXML(strPackageGroupName, clsPackage, clsModule);
                }
            }
        }

        /// <summary>
        /// Adds a package only if no existing package compares equal to it; on success it wires
        /// change events, stores the package by name and raises appendPackageData so listeners
        /// learn of the addition.
        /// </summary>
        public override bool addPackage(MTPackage clsPackage)
        {
            ArrayList clsSearchPackage = getPackageList(delegate(MTPackage obj) {
                if(obj.compareTo(clsPackage) == true) return true;
                return false;
            });
            if(clsSearchPackage.Count != 0) {
                return false;
            }
            clsPackage.evtChangeData += new MTPackage.ChangeEventHandler(changePackageData);
            _hstPackageList.Add(clsPackage.strName, clsPackage);

            // appendPackageData is called directly with empty arguments to announce the new
            // package immediately.
            appendPackageData(clsPackage, EventArgs.Empty);
            return true;
        }
        /// <summary>
        /// Refreshes this instance in place from a freshly built manager: it merges modules of
        /// packages that exist in both, drops packages and module versions that are gone, adds new
        /// packages, and returns this, not the new instance.
        /// </summary>
        public override MTPackageManager renewInstance()
        {
            // The new manager rereads the repository and is used only as the source of current
            // data.
            MTPackageManager clsFM = new MTFirmwareManager(clsRepository);
            bool bChanged = false;
            List<String> lstRemoveModule = new List<String>();
            List<String> lstRemovePackage = new List<String>();
            bool bFound = false;

            foreach(MTDevice clsOldPackage in hstPackageList.Values) {
                foreach(MTDevice clsNewPackage in clsFM.hstPackageList.Values) {
                    if(clsOldPackage.strName == clsNewPackage.strName) {
                        bFound = true;
                        foreach(MTModule clsNewModule in clsNewPackage.hstModules.Values) {
                            // A version missing from the old package is added; a version present
                            // whose state differs from the new module's state has its state copied
                            // over.
                            if(clsOldPackage.getModule(obj => MTPackage.dlgSelectOpt_Version_All(obj, clsNewModule.strVersion)) == null) {
                                clsOldPackage.addModule(clsNewModule);
                            }
                            else if(clsOldPackage.getModule(obj => MTPackage.dlgSelectOpt_State(obj, clsNewModule.intState, clsNewModule.strVersion)) == null) {
                                // The module is indexed by version, which assumes the table key
                                // equals strVersion, as convPackage and createPackageBase store
                                // it.
                                MTModule clsModule = (MTModule)clsOldPackage.hstModules[clsNewModule.strVersion];
                                clsModule.intState = clsNewModule.intState;
                            }
                        }
                        // Removed versions are collected first, because removing entries while
                        // enumerating hstModules would invalidate the enumeration.
                        foreach(MTModule clsOldModule in clsOldPackage.hstModules.Values) {
                            if(clsNewPackage.getModule(obj => MTPackage.dlgSelectOpt_Version_All(obj, clsOldModule.strVersion)) == null) {
                                lstRemoveModule.Add(clsOldModule.strVersion);
                            }
                        }
                        // Only module removals set bChanged; additions and state updates above do
                        // not.
                        foreach(String strVersion in lstRemoveModule) {
                            clsOldPackage.hstModules.Remove(strVersion);
                            bChanged = true;
                        }
                        lstRemoveModule.Clear();
                    }
                }
                // bFound is shared across outer iterations, so it is reset after each package that
                // was matched.
                if(bFound == false) {
                    lstRemovePackage.Add(clsOldPackage.strName);
                }
                else {
                    bFound = false;
                }
            }
            // Packages are removed after the enumeration over hstPackageList ends, for the same
            // reason as the module list.
            foreach(String strName in lstRemovePackage) {
                hstPackageList.Remove(strName);
            }
            if(lstRemovePackage.Count != 0) {
                OnAppendData();
            }

            // New packages go through addPackage, which wires this instance's handler and raises
            // the append notification for each one.
            foreach(MTDevice clsNewPackage in clsFM.hstPackageList.Values) {
                bool bExist = false;
                foreach(MTDevice clsPackage in hstPackageList.Values) {
                    if(clsPackage.strName == clsNewPackage.strName) {
                        bExist = true;
                        break;
                    }
                }
                if(bExist == false) {
                    addPackage(clsNewPackage);
                }
            }
            // A single change notification covers all module removals made above.
            if(bChanged == true) {
                OnChangeData(null);
            }
            return this;
        }
        /// <summary>
        /// Tells which repository a device name needs, independent of the current repository:
        /// "DS-5000" gives addNeedSelectRepository (it is in both lists), "DS-7000" gives
        /// addNeedNewRepository, and an unknown name gives addUnmanaged.
        /// </summary>
        public override CheckAddRetrun CheckSupportPackage(string strPackageName)
        {
            CheckAddRetrun emReturn = CheckAddRetrun.addPossible;
            bool bisODMS = false;
            foreach(String strDeviceName in ODMS_DEVICE_LIST) {
                if(strPackageName.CompareTo(strDeviceName) == 0) {
                    bisODMS = true;
                    break;
                }
            }
            bool bisR5 = false;
            foreach(String strDeviceName in R5_DEVICE_LIST) {
                if(strPackageName.CompareTo(strDeviceName) == 0) {
                    bisR5 = true;
                    break;
                }
            }

            // addNeedOldRepository is returned only for a name that is in R5_DEVICE_LIST but not
            // in ODMS_DEVICE_LIST.
            if(bisODMS == true && bisR5 == true) {
                emReturn = CheckAddRetrun.addNeedSelectRepository;
            }
            else if(bisODMS == true) {
                emReturn = CheckAddRetrun.addNeedNewRepository;
            }
            else if(bisR5 == true) {
                emReturn = CheckAddRetrun.addNeedOldRepository;
            }
            else {
                logging.Warn("FirmManager", "CheckSupportPackage", "Return addUnmanaged");
                emReturn = CheckAddRetrun.addUnmanaged;
            }

            return emReturn;
        }

        #region private method
        /**
        * create package instance of firmware.
        * @param clsXmlData : Xml data about some package.
        * @return MTDevice instance.
        */
        protected MTPackage createPackageInst(XmlNode clsXmlData)
        {
            MTDevice clsNewPackage;
            try {
                clsNewPackage = new MTDevice();
                clsNewPackage.setProperty(clsXmlData);
                MTManagerToolXML clsDMMTXML = MTManagerToolXML.getInstance();
                XmlNodeList xmlPackageList;
                // The package list is read again for every node, to look up this device's
                // auto-download setting by name.
                xmlPackageList = clsDMMTXML.readPackageListData(cGROUP_NAME, clsRepository.RepositoryOrder);
                clsNewPackage.intAutoDownload = clsDMMTXML.ReadAutoDownloadSetting(xmlPackageList, clsNewPackage.strName);
            }
            catch(FormatException e) {
                MTConfiguration.outErrorLog(e);
                clsNewPackage = null;
            }
            catch(NullReferenceException e) {
                MTConfiguration.outErrorLog(e);
                clsNewPackage = null;
            }
            catch(Exception e) {
                MTConfiguration.outErrorLog(e);
                clsNewPackage = null;
            }
            return clsNewPackage;
        }

        /// <summary>
        /// Exact-match test of a device name against the list chosen by repository version, the
        /// same choice the constructor makes.
        /// </summary>
        private Boolean isSupportDevice(String strDeviceName)
        {
            String[] arrDeviceList = R5_DEVICE_LIST;
            if(_clsRepository.emRepositoryVer == RepositoryVer.VER_R6) {
                arrDeviceList = ODMS_DEVICE_LIST;
            } 

            foreach(String strDevice in arrDeviceList) {
                if(strDevice.CompareTo(strDeviceName) == 0) {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
