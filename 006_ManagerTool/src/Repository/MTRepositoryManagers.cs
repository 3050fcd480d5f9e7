/*
 * Keeps one shared table of repository managers, keyed by repository name, and mirrors it to
 * numbered registry slots under HKEY_LOCAL_MACHINE. getInstance must run before the static members
 * that use the table (add, get, remove and list), because they read it through the singleton field
 * without a check. ReadRepositorySetting walks the slots from 1, turns each into an
 * MTRepositorySetting and hands it to AddRepository, which builds, initializes and stores a
 * manager. ChangeRepositoryInfo, RemoveRepositoryManager and RegistryClear rewrite or blank a slot
 * chosen by Order. The list getters return new lists sorted by type or by slot order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using DSS.DSSLogger;

namespace ManagerTool.Repository
{
    public class MTRepositoryManagers
    {
        /// <summary>
        /// Formatted with a 1-based slot number, so slot 2 opens the key ending in Repository\2.
        /// The same number is stored as each setting's Order.
        /// </summary>
        public const string cREG_REPO_KEY_BASE = @"SOFTWARE\Minoza\ODMSR6\System Configuration Program\Repository\{0}";
        public const string cREG_REPO_VAL_PATH = "Path";

        private const string cREG_REPO_VAL_NAME = "Name";
        private const string cREG_REPO_VAL_TYPE = "Type";
        private const string cREG_REPO_VAL_ADDRESS = "Address";
        private const string cREG_REPO_VAL_PORT = "Port";
        private const string cREG_REPO_VAL_INTERVAL = "Interval";

        private const string cREG_REPO_KEY_R5BASE = @"SOFTWARE\Minoza\DSSPlayerPro\System Configuration Program\Repository";

        private const string cREPO_R5_DEFAULT_NAME = "R5 Repository";

        /// <summary>
        /// Slot count that must exist: ReadRepositorySetting throws if slot 1 or 2 is missing, and
        /// RepositoryAddRegistry scans only these two.
        /// </summary>
        private const int _cMAX_REGISTORY = 2;

        /// <summary>
        /// Created lazily by getInstance; the static members dereference it without a null check.
        /// </summary>
        private static MTRepositoryManagers _clsRepositoryManagers = null;
        /// <summary>
        /// Keyed by repository name, which must be unique because Dictionary.Add rejects a
        /// duplicate key.
        /// </summary>
        private Dictionary<string, MTRepositoryManager> _hstManagerCls;
        public Dictionary<string, MTRepositoryManager> hstManagerCls
        {
            get { return _hstManagerCls; }
        }
        public static int MAX_REPOSITORY { get { return _cMAX_REGISTORY; } }

        private static IDssLog logging = LogManager.GetFileLogger(ComponentType.TOOL);

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, whereas GetRepositoryManager returns
        /// null instead.
        /// </summary>
        public MTRepositoryManager this[string strKey]
        {
            get { return _hstManagerCls[strKey]; }
        }

        private MTRepositoryManagers()
        {

        }

        /// <summary>
        /// On the first call, creates the instance and its empty table, and creates a working
        /// folder under the user's temp path, including any missing parents. Later calls return the
        /// same instance and read nothing from the registry.
        /// </summary>
        public static MTRepositoryManagers getInstance()
        {
            if (_clsRepositoryManagers == null)
            {
                _clsRepositoryManagers = new MTRepositoryManagers();
                _clsRepositoryManagers._hstManagerCls = new Dictionary<string, MTRepositoryManager>();
                StringBuilder strSCPDIR = new StringBuilder(Path.GetTempPath());
                strSCPDIR.Append(@"Minoza\SCP\");
                if (!Directory.Exists(strSCPDIR.ToString()))
                {
                    Directory.CreateDirectory(strSCPDIR.ToString());
                }
            }
            return _clsRepositoryManagers;
        }

        /// <summary>
        /// Records an R5 repository path in the first usable slot. Slots 1 and 2 are scanned in
        /// order, and a missing key is skipped. At the first open key: a missing or unparsable Type
        /// stops the scan. NONE receives the path, the default R5 name, type R5, the default
        /// interval, port 0 and an empty address. R5 stops without writing. ODMS stops only when
        /// its Path matches. Any other case moves on to the next slot.
        /// </summary>
        public static void RepositoryAddRegistry(string strR5RepositoryPath)
        {
            try
            {
                for (int iIndex = 1; iIndex <= _cMAX_REGISTORY; iIndex++)
                {
                    string strRegPath = string.Format(cREG_REPO_KEY_BASE, iIndex);
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegPath, true);
                    if (rk != null)
                    {
                        object objFeedRepoType = rk.GetValue(cREG_REPO_VAL_TYPE);
                        if (objFeedRepoType == null)
                        {
                            return;
                        }
                        UInt32 uiFeedRepoType = 0;
                        if (!UInt32.TryParse(objFeedRepoType.ToString(), out uiFeedRepoType))
                        {
                            return;
                        }

                        if (uiFeedRepoType == (UInt32)RepositoryType.NONE)
                        {
                            rk.SetValue(cREG_REPO_VAL_PATH, strR5RepositoryPath);
                            rk.SetValue(cREG_REPO_VAL_NAME, cREPO_R5_DEFAULT_NAME);
                            rk.SetValue(cREG_REPO_VAL_TYPE, (uint)RepositoryType.R5, RegistryValueKind.DWord);
                            rk.SetValue(cREG_REPO_VAL_INTERVAL, MTRepositorySetting.cDEF_REPO_INTERVAL, RegistryValueKind.DWord);
                            rk.SetValue(cREG_REPO_VAL_PORT, 0, RegistryValueKind.DWord);
                            rk.SetValue(cREG_REPO_VAL_ADDRESS, "");

                            return;
                        }
                        else
                        {
                            if (uiFeedRepoType == (UInt32)RepositoryType.R5)
                            {
                                return;
                            }
                            else if (uiFeedRepoType == (UInt32)RepositoryType.ODMS)
                            {
                                objFeedRepoType = rk.GetValue(cREG_REPO_VAL_PATH);
                                if (objFeedRepoType == null)
                                {
                                    continue;
                                }
                                // Trailing backslashes are trimmed and case is ignored, so
                                // "C:\Repo\" matches "c:\repo" and the scan stops without writing.
                                string strReposFolderPath = objFeedRepoType.ToString().TrimEnd('\\');
                                string strSelPath = strR5RepositoryPath.TrimEnd('\\');
                                if (!strSelPath.Equals(strReposFolderPath, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so the caller gets no return value or
                // exception to show failure.
                logging.Error("MTRepositoryManagers", "RepositoryAddRegistry", "Exception caught!", ex);
                return;
            }
        }

        /// <summary>
        /// Overwrites the slot numbered by the new setting's Order with its values; Path is left
        /// unchanged for ODMS_Service. Returns false when the slot key is missing or any exception
        /// occurs, and true otherwise.
        /// </summary>
        public static bool ChangeRepositoryInfo(string strOldRepositoryName, MTRepositorySetting clsRepositoryNewSetting)
        {
            try
            {
                string strRegPath = string.Format(cREG_REPO_KEY_BASE, clsRepositoryNewSetting.Order);
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegPath, true);
                if (rk != null)
                {
                    rk.SetValue(cREG_REPO_VAL_NAME, clsRepositoryNewSetting.strName);
                    rk.SetValue(cREG_REPO_VAL_TYPE, (UInt32)clsRepositoryNewSetting.Type, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_INTERVAL, (UInt32)clsRepositoryNewSetting.Interval, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_PORT, clsRepositoryNewSetting.PortNumber, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_ADDRESS, clsRepositoryNewSetting.strAddress);
                    if (clsRepositoryNewSetting.Type != RepositoryType.ODMS_Service)
                    {
                        rk.SetValue(cREG_REPO_VAL_PATH, clsRepositoryNewSetting.strFolder);
                    }
                    // The entry is re-keyed under the manager's own Name, not the new setting's
                    // name. If that Name is already a key, Add throws and the method returns false
                    // after the registry values have been written.
                    if (clsRepositoryNewSetting.strName.CompareTo(strOldRepositoryName) != 0)
                    {
                        //+ clsRepositoryNewSetting.strName has been changed.
                        bool bContainsKey = _clsRepositoryManagers._hstManagerCls.ContainsKey(strOldRepositoryName);
                        if (bContainsKey)
                        {
                            MTRepositoryManager clsTmp = _clsRepositoryManagers._hstManagerCls[strOldRepositoryName];
                            _clsRepositoryManagers._hstManagerCls.Remove(strOldRepositoryName);
                            _clsRepositoryManagers._hstManagerCls.Add(clsTmp.Name, clsTmp);
                        }
                    }
                    rk = null;
                }
                else
                {
                    //+ key not exist.
                    return false;
                }
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a manager from the setting. An ODMS_Service repository first runs
        /// InitialRepositoryService(false), then every type runs Initialize. The manager is stored
        /// under the setting's name only after initialization returns. A duplicate or null name
        /// makes Add throw an ArgumentException or ArgumentNullException, which is logged and
        /// returns false. Other exception types reach the caller.
        /// </summary>
        public static bool AddRepository(MTRepositorySetting clsRepositorySetting)
        {
            bool bRet = false;

            try
            {

                MTRepositoryManager clsManager = new MTRepositoryManager(clsRepositorySetting);
                if (clsManager.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    clsManager.InitialRepositoryService(false);
                    clsManager.Initialize();
                }
                else
                {
                    clsManager.Initialize();
                }
                _clsRepositoryManagers._hstManagerCls.Add(clsRepositorySetting.strName, clsManager);
                bRet = true;
            }
            catch (ArgumentNullException ex)
            {
                logging.Error("MTRepositoryManagers", "AddRepository", "ArgumentNullException", ex);
            }
            catch (ArgumentException ex)
            {
                logging.Error("MTRepositoryManagers", "AddRepository", "ArgumentException", ex);
            }

            return bRet;
        }

        /// <summary>
        /// A null or empty name returns the first manager the table enumerates, or null when the
        /// table is empty. A known name returns its manager, and an unknown name returns null.
        /// </summary>
        public static MTRepositoryManager GetRepositoryManager(string strRepositoryName)
        {
            MTRepositoryManager clsManager = null;
            if (string.IsNullOrEmpty(strRepositoryName))
            {
                // Returns on the first pass, so only the first enumerated value is used;
                // Dictionary does not define its enumeration order.
                foreach (MTRepositoryManager clsValue in _clsRepositoryManagers._hstManagerCls.Values)
                {
                    clsManager = clsValue;
                    return clsManager;
                }
            }

            try
            {
                bool bContainsKey = _clsRepositoryManagers._hstManagerCls.ContainsKey(strRepositoryName);
                if (bContainsKey)
                {
                    clsManager = _clsRepositoryManagers._hstManagerCls[strRepositoryName];
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            return clsManager;
        }

        /// <summary>
        /// Blanks the slot numbered by the manager's RepositoryOrder, then removes the table entry;
        /// a missing registry key still lets the entry be removed. Returns false for a null or
        /// empty name and for a name not in the table.
        /// </summary>
        public static bool RemoveRepositoryManager(string strRepositoryName)
        {
            if (string.IsNullOrEmpty(strRepositoryName))
            {
                return false;
            }
            bool bRet = false;
            try
            {
                MTRepositoryManager clsManager = null;
                bool bContainsKey = _clsRepositoryManagers._hstManagerCls.ContainsKey(strRepositoryName);
                if (bContainsKey)
                {
                    clsManager = _clsRepositoryManagers._hstManagerCls[strRepositoryName];
                    string strRegPath = string.Format(cREG_REPO_KEY_BASE, clsManager.RepositoryOrder);
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegPath, true);
                    if (rk != null)
                    {
                        rk.SetValue(cREG_REPO_VAL_PATH, "");
                        rk.SetValue(cREG_REPO_VAL_NAME, "");
                        rk.SetValue(cREG_REPO_VAL_TYPE, (UInt32)0, RegistryValueKind.DWord);
                        rk.SetValue(cREG_REPO_VAL_INTERVAL, (UInt32)0, RegistryValueKind.DWord);
                        rk.SetValue(cREG_REPO_VAL_PORT, 0, RegistryValueKind.DWord);
                        rk.SetValue(cREG_REPO_VAL_ADDRESS, "");
                    }
                    bRet = _clsRepositoryManagers._hstManagerCls.Remove(strRepositoryName);
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }

            return bRet;
        }

        /// <summary>
        /// SortRepository orders by Type, descending. List.Sort is not stable, so managers with
        /// equal types may come back in any order.
        /// </summary>
        public static List<MTRepositoryManager> GetAllRepositoryManager()
        {
            List<MTRepositoryManager> lstRepositoryManager = new List<MTRepositoryManager>();
            foreach (MTRepositoryManager clsValue in _clsRepositoryManagers._hstManagerCls.Values)
            {
                lstRepositoryManager.Add(clsValue);
            }
            if (lstRepositoryManager.Count > 1)
            {
                lstRepositoryManager.Sort(new Comparison<MTRepositoryManager>(SortRepository));
            }
            
            return lstRepositoryManager;
        }

        /// <summary>
        /// Ascending by Order, so slot 1 comes before slot 2.
        /// </summary>
        public static List<MTRepositoryManager> GetAllRepositoryManagerSortByOrder()
        {
            List<MTRepositoryManager> lstRepositoryManager = new List<MTRepositoryManager>();
            foreach (MTRepositoryManager clsValue in _clsRepositoryManagers._hstManagerCls.Values)
            {
                lstRepositoryManager.Add(clsValue);
            }
            if (lstRepositoryManager.Count > 1)
            {
                lstRepositoryManager.Sort(new Comparison<MTRepositoryManager>(SortByOrder));
            }
            return lstRepositoryManager;
        }

        /// <summary>
        /// Loads the configured slots into the table, starting at 1. A missing key at slot 1 or 2
        /// throws. A missing key past MAX_REPOSITORY ends the loop, and so does a Type of NONE, so
        /// slots after the first NONE are never read. For example, slot 1 of type R5 and slot 2 of
        /// type NONE add one manager and stop. Any failure is logged with strDetail naming the
        /// failing step and rethrown as MTRepositoryException; otherwise the result is true.
        /// </summary>
        public bool ReadRepositorySetting()
        {
            int iIndex = 1;
            string strDetail = "";
            try
            {
                while(true)
                {
                    bool bRet = false;

                    string strRegPath = string.Format(cREG_REPO_KEY_BASE, iIndex);
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegPath);
                    if (rk == null)
                    {
                        if (iIndex <= MAX_REPOSITORY)
                        {
                            // strDetail still holds the previous step's text here, or is empty on
                            // the first slot.
                            throw new Exception("OpenSubKey returned null." + strDetail);
                        }
                        else
                        {
                            break;
                        }
                    }

                    strDetail = "MTRepositorySetting's new failed";
                    MTRepositorySetting clsSetting = new MTRepositorySetting();

                    #region set order
                    // Post-increment: this slot keeps its own number as Order, and the next pass
                    // opens the following key.
                    clsSetting.Order = iIndex++;
                    #endregion

                    #region Type
                    strDetail = cREG_REPO_VAL_TYPE;
                    object objRegValue = rk.GetValue(cREG_REPO_VAL_TYPE);
                    if (objRegValue == null)
                    {
                        throw new Exception("GetValue returned null." + strDetail);
                    }
                    UInt32 uiRegType = 0;
                    if (!UInt32.TryParse(objRegValue.ToString(), out uiRegType))
                    {
                        throw new Exception("TryParse returned false." +  strDetail);
                    }
                    // Any parsed number is cast, even one that matches no enum member; only NONE
                    // is tested here.
                    clsSetting.Type = (RepositoryType)uiRegType;
                    if (clsSetting.Type == RepositoryType.NONE)
                    {
                        strDetail = "RepositoryType.NONE is found.";
                        break;
                    }
                    #endregion

                    #region Name
                    strDetail = cREG_REPO_VAL_NAME;
                    objRegValue = rk.GetValue(cREG_REPO_VAL_NAME);
                    if (objRegValue == null)
                    {
                        throw new Exception("GetValue returned null." + strDetail);
                    }
                    clsSetting.strName = objRegValue.ToString();
                    #endregion

                    #region Folder
                    strDetail = cREG_REPO_VAL_PATH;
                    objRegValue = rk.GetValue(cREG_REPO_VAL_PATH);
                    if (objRegValue == null)
                    {
                        throw new Exception("TryParse returned false." + strDetail);
                    }
                    clsSetting.strFolder = objRegValue.ToString();
                    #endregion

                    #region Address
                    strDetail = cREG_REPO_VAL_ADDRESS;
                    objRegValue = rk.GetValue(cREG_REPO_VAL_ADDRESS);
                    if (objRegValue == null)
                    {
                        throw new Exception("GetValue returned false." + strDetail);
                    }
                    clsSetting.strAddress = objRegValue.ToString();

                    #endregion

                    #region Port
                    strDetail = cREG_REPO_VAL_PORT;
                    objRegValue = rk.GetValue(cREG_REPO_VAL_PORT);
                    if (objRegValue == null)
                    {
                        throw new Exception("GetValue returned false." + strDetail);
                    }
                    uiRegType = 0;

                    if (!UInt32.TryParse(objRegValue.ToString(), out uiRegType))
                    {
                        throw new Exception("TryParse returned false." + strDetail);
                    }
                    // Parsed as unsigned, then cast; in the default unchecked context, values
                    // above int.MaxValue become negative.
                    clsSetting.PortNumber = (int)uiRegType;
                    #endregion

                    #region Interval
                    strDetail = cREG_REPO_VAL_INTERVAL;
                    objRegValue = rk.GetValue(cREG_REPO_VAL_INTERVAL);
                    if (objRegValue == null)
                    {
                        throw new Exception("GetValue returned false." + strDetail);
                    }
                    uiRegType = 0;
                    if (!UInt32.TryParse(objRegValue.ToString(), out uiRegType))
                    {
                        throw new Exception("TryParse returned false." + strDetail);
                    }
                    clsSetting.Interval = (int)uiRegType;

                    #endregion

                    #region Repository manager
                    strDetail = "MTRepositoryManagers.AddRepository";
                    // A failed add, such as a second slot with the same name, aborts the whole
                    // load.
                    bRet = MTRepositoryManagers.AddRepository(clsSetting);
                    if (!bRet)
                    {
                        throw new Exception("MTRepositoryManagers.AddRepository returned false");
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                string strErr = string.Format("Error Detail is [{0}]", strDetail);
                logging.Error("MTRepositoryManagers", "ReadRepositorySetting", strErr, ex);
                throw new MTRepositoryException(ex);
            }
            return true;
        }

        /// <summary>
        /// Writes the same blank values as RemoveRepositoryManager to slot iOrder but leaves the
        /// table untouched. Returns false when the key is missing or any exception occurs.
        /// </summary>
        public static bool RegistryClear(int iOrder)
        {
            try
            {
                string strRegPath = string.Format(cREG_REPO_KEY_BASE, iOrder);
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegPath, true);
                if (rk != null)
                {
                    rk.SetValue(cREG_REPO_VAL_PATH, "");
                    rk.SetValue(cREG_REPO_VAL_NAME, "");
                    rk.SetValue(cREG_REPO_VAL_TYPE, (UInt32)0, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_INTERVAL, (UInt32)0, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_PORT, 0, RegistryValueKind.DWord);
                    rk.SetValue(cREG_REPO_VAL_ADDRESS, "");
                    rk = null;
                }
                else
                {
                    //+ key not exist.
                    return false;
                }
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #region Local Function
        private static int SortRepository(MTRepositoryManager lhs, MTRepositoryManager rhs)
        {
            // Reversed subtraction gives descending order: for lhs type 1 and rhs type 2 the
            // result is 1, so type 2 sorts first.
            return ((int)rhs.clsRepoSetting.Type) - ((int)lhs.clsRepoSetting.Type);
        }

        private static int SortByOrder(MTRepositoryManager lhs, MTRepositoryManager rhs)
        {
            // Positive when lhs has the higher Order, so slot 1 sorts before slot 2.
            return lhs.clsRepoSetting.Order - rhs.clsRepoSetting.Order;
        }
        #endregion

    }

}
