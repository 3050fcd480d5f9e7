/*
 * Wraps two generations of an option-management library, R6 (OptionManagement) and R5
 * (OptionManagementR5), behind one API, with private switch helpers that translate the enums both
 * ways. Static methods open a short-lived library manager from a registry key built from a
 * repository order. Instance use starts with an Initialize overload, which stores a manager in
 * clsR6 or clsR5 and nulls the other. Every later instance method tries R6 first, then R5, and
 * throws ArgumentNullException when neither is set. Identifier objects fetched by the
 * Get...Identifier calls are cached in those holders, edited there, and handed back by the
 * Set...Identifier calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using DSS.DSSLogger;

namespace ManagerTool.Common.Wrap
{
    /// <summary>
    /// Instances carry state between calls: the most recent Initialize fixes which library
    /// generation is used, and fetched identifier objects stay in the holders until they are
    /// replaced. No member here takes a lock, so concurrent calls on one instance share the same
    /// holders without coordination.
    /// </summary>
    public class OptionManager
    {
        #region Constant Definition

        /// <summary>
        /// Composite format with a single {0} slot for the repository order, so String.Format with
        /// order 2 gives the same path ending in Repository\2. The static system-info getters
        /// always pass 1. DeleteFile, SetSystemInfo_strRepository and the Initialize overloads pass
        /// the caller's order.
        /// </summary>
        static private string strRegistryKeyFormat = "SOFTWARE\\Minoza\\ODMSR6\\System Configuration Program\\Repository\\{0}";

        #endregion

        /// <summary>
        /// Returns the R6 holder object itself rather than a fresh one. Callers, and MergeUserData
        /// on another instance, can therefore read and assign its manager and cached identifiers
        /// directly. There is no setter, so the holder reference is the one created with the
        /// instance.
        /// </summary>
        public MTOptionManagerData clsR6
        {
            get
            {
                return _clsR6;
            }
        }

        /// <summary>
        /// R5 counterpart of clsR6, returning the same holder object on every call, so that writes
        /// through it reach this instance's state.
        /// </summary>
        public MTOptionManagerDataR5 clsR5
        {
            get
            {
                return _clsR5;
            }
        }
        /// <summary>
        /// Holds the R6 library manager plus the cached author and transcriptionist identifiers. It
        /// is created empty, receives its manager from Initialize, and receives its identifiers
        /// from GetCfgIdAuthorIdentifier and GetCfgIdTranscriptionistIdentifier.
        /// </summary>
        private MTOptionManagerData _clsR6 = new MTOptionManagerData();
        /// <summary>
        /// R5 holder. Each Initialize branch that completes without an exception clears the other
        /// holder's manager, leaving only one generation active for dispatch.
        /// </summary>
        private MTOptionManagerDataR5 _clsR5 = new MTOptionManagerDataR5();
        /// <summary>
        /// File logger shared by the enum translators (for unmapped values), the Initialize
        /// overloads (for caught exceptions) and IsSupportProfileVersion (for rejected versions).
        /// </summary>
        private IDssLog logging = LogManager.GetFileLogger(ComponentType.NET);

        /// <summary>
        /// Does no setup. Every instance method that dispatches throws ArgumentNullException until
        /// one of the Initialize overloads has stored a library manager.
        /// </summary>
        public OptionManager()
        {

        }

        #region Type transform Method
        /// <summary>
        /// Maps the R6 library's Return onto this layer's Return case by case, using the same
        /// names. retValue starts as retError, so a value outside the five named cases is logged
        /// and reported as a plain error rather than passed through unmapped.
        /// </summary>
        private Return ConvertReturnValue(OptionManagement.Return enumReturn)
        {
            Return retValue = Return.retError;
            switch (enumReturn)
            {
                case OptionManagement.Return.retSuccess:
                    retValue = Return.retSuccess;
                    break;
                case OptionManagement.Return.retError:
                    retValue = Return.retError;
                    break;
                case OptionManagement.Return.retErrParam:
                    retValue = Return.retErrParam;
                    break;
                case OptionManagement.Return.retErrAccess:
                    retValue = Return.retErrAccess;
                    break;
                case OptionManagement.Return.retNoFile:
                    retValue = Return.retNoFile;
                    break;
                default:
                    // An enum variable can hold any integer of its underlying type, so this branch
                    // catches such values. retValue keeps its retError starting value.
                    logging.Error("Wrap.OptionManager", "ConvertReturnValue", "enumReturn can not convert.[{0}]", enumReturn);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Same mapping for the R5 library's Return. Its log tag ends in [R5], so entries from the
        /// two overloads can be told apart in the file log.
        /// </summary>
        private Return ConvertReturnValue(OptionManagementR5.Return enumReturn)
        {
            Return retValue = Return.retError;
            switch (enumReturn)
            {
                case OptionManagementR5.Return.retSuccess:
                    retValue = Return.retSuccess;
                    break;
                case OptionManagementR5.Return.retError:
                    retValue = Return.retError;
                    break;
                case OptionManagementR5.Return.retErrParam:
                    retValue = Return.retErrParam;
                    break;
                case OptionManagementR5.Return.retErrAccess:
                    retValue = Return.retErrAccess;
                    break;
                case OptionManagementR5.Return.retNoFile:
                    retValue = Return.retNoFile;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "ConvertReturnValue[R5]", "enumReturn can not convert.[{0}]", enumReturn);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Converts this layer's UserType into the R6 library's before it is passed to Initialize.
        /// Author and Transcriptionist map by name. Any other value is logged and falls back to
        /// Author, so Initialize still runs with an author user type instead of failing here.
        /// </summary>
        private OptionManagement.UserType GetUserType(UserType enumUserType)
        {
            OptionManagement.UserType retValue = OptionManagement.UserType.Author;
            switch (enumUserType)
            {
                case UserType.Author:
                    retValue = OptionManagement.UserType.Author;
                    break;
                case UserType.Transcriptionist:
                    retValue = OptionManagement.UserType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "GetUserType", "enumUserType can not convert.[{0}]", enumUserType);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// R5 version of GetUserType with the same fallback to Author and its own log tag. It is
        /// used by all three Initialize overloads on the R5 path.
        /// </summary>
        private OptionManagementR5.UserType GetUserTypeR5(UserType enumUserType)
        {
            OptionManagementR5.UserType retValue = OptionManagementR5.UserType.Author;
            switch (enumUserType)
            {
                case UserType.Author:
                    retValue = OptionManagementR5.UserType.Author;
                    break;
                case UserType.Transcriptionist:
                    retValue = OptionManagementR5.UserType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "GetUserTypeR5", "enumUserType can not convert.[{0}]", enumUserType);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Opposite direction, from the R5 library's UserType back to this layer's. Unknown values
        /// are logged under ConvertUserType[R5] and come back as Author.
        /// </summary>
        private UserType ConvertUserType(OptionManagementR5.UserType enumUserType)
        {
            UserType retValue = UserType.Author;
            switch (enumUserType)
            {
                case OptionManagementR5.UserType.Author:
                    retValue = UserType.Author;
                    break;
                case OptionManagementR5.UserType.Transcriptionist:
                    retValue = UserType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "ConvertUserType[R5]", "enumUserType can not convert.[{0}]", enumUserType);
                    break;
            }
            return retValue;
        }
        /// <summary>
        /// Opposite direction for R6. Like the R5 overload, it turns any value other than Author or
        /// Transcriptionist into Author after logging it.
        /// </summary>
        private UserType ConvertUserType(OptionManagement.UserType enumUserType)
        {
            UserType retValue = UserType.Author;
            switch (enumUserType)
            {
                case OptionManagement.UserType.Author:
                    retValue = UserType.Author;
                    break;
                case OptionManagement.UserType.Transcriptionist:
                    retValue = UserType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "ConvertUserType[R6]", "enumUserType can not convert.[{0}]", enumUserType);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Translates the user-management category for the R6 Initialize calls. User and Group map
        /// by name. Anything else is logged and treated as User, which is also the starting value.
        /// </summary>
        private OptionManagement.UserManagementCategory GetUserManagementCategory(UserManagementCategory enumUserManagementCategory)
        {
            OptionManagement.UserManagementCategory retValue = OptionManagement.UserManagementCategory.User;
            switch (enumUserManagementCategory)
            {
                case UserManagementCategory.User:
                    retValue = OptionManagement.UserManagementCategory.User;
                    break;
                case UserManagementCategory.Group:
                    retValue = OptionManagement.UserManagementCategory.Group;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "GetUserManagementCategory[R6]", "enumUserManagementCategory can not convert.[{0}]", enumUserManagementCategory);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// R5 version of the category translation, with the same User fallback and an [R5] log tag.
        /// </summary>
        private OptionManagementR5.UserManagementCategory GetUserManagementCategoryR5(UserManagementCategory enumUserManagementCategory)
        {
            OptionManagementR5.UserManagementCategory retValue = OptionManagementR5.UserManagementCategory.User;
            switch (enumUserManagementCategory)
            {
                case UserManagementCategory.User:
                    retValue = OptionManagementR5.UserManagementCategory.User;
                    break;
                case UserManagementCategory.Group:
                    retValue = OptionManagementR5.UserManagementCategory.Group;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "GetUserManagementCategory[R5]", "enumUserManagementCategory can not convert.[{0}]", enumUserManagementCategory);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Turns the R6 library's ProfileType into this layer's for GetProfileType. Here the
        /// fallback for an unmapped value is None, not Author as in the user-type helpers, so
        /// callers see "no profile type" rather than a guessed role.
        /// </summary>
        private ProfileType ConvertProfileType(OptionManagement.ProfileType enumProfileType)
        {
            ProfileType retValue = ProfileType.None;
            switch (enumProfileType)
            {
                case OptionManagement.ProfileType.None:
                    retValue = ProfileType.None;
                    break;
                case OptionManagement.ProfileType.Author:
                    retValue = ProfileType.Author;
                    break;
                case OptionManagement.ProfileType.Transcriptionist:
                    retValue = ProfileType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "ConvertProfileType[R6]", "enumProfileType can not convert.[{0}]", enumProfileType);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// R5 version used by GetProfileType. It logs under ConvertProfileType[R5] and also falls
        /// back to None.
        /// </summary>
        private ProfileType ConvertProfileTypeR5(OptionManagementR5.ProfileType enumProfileType)
        {
            ProfileType retValue = ProfileType.None;
            switch (enumProfileType)
            {
                case OptionManagementR5.ProfileType.None:
                    retValue = ProfileType.None;
                    break;
                case OptionManagementR5.ProfileType.Author:
                    retValue = ProfileType.Author;
                    break;
                case OptionManagementR5.ProfileType.Transcriptionist:
                    retValue = ProfileType.Transcriptionist;
                    break;
                default:
                    logging.Error("Wrap.OptionManager", "ConvertProfileType[R5]", "enumProfileType can not convert.[{0}]", enumProfileType);
                    break;
            }
            return retValue;
        }
        #endregion

        #region OptionManager Method
        /// <summary>
        ///  ファイル削除
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <param name="repositoryOrder"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        static public bool DeleteFile(RepositoryVer emRepositoryVer, int repositoryOrder, string strPath)
        {
            // The key is built before the version test because both library calls take it. For
            // example, order 3 selects the key ending in Repository\3.
            string strKey = String.Format(strRegistryKeyFormat, repositoryOrder);


            // Only VER_R6 goes to the R6 library. Every other RepositoryVer value takes the R5
            // path here, including values the Initialize overloads reject. The bool is whatever
            // the chosen library's static DeleteFile returns.
            if (emRepositoryVer == RepositoryVer.VER_R6)
            {
                return OptionManagement.OptionManager.DeleteFile(strPath, strKey);
            }
            else
            {
                return OptionManagementR5.OptionManager.DeleteFile(strPath, strKey);
            }
        }

        /// <summary>
        /// システム情報: ディレクトリパス取得
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <returns></returns>
        static public string GetSystemInfo_strPath(RepositoryVer emRepositoryVer)
        {
            // An empty string is the answer for R5 and the initial value for R6, because the
            // directory path is read only through the R6 library here.
            string retValue = "";

            if (emRepositoryVer == RepositoryVer.VER_R5)
            {
                return retValue;
            }

            // The repository order is fixed at 1 instead of coming from the caller, so this always
            // reads the first repository's key.
            string strKey = String.Format(strRegistryKeyFormat, 1);

            OptionManagement.OptionManager objOptManager = new OptionManagement.OptionManager(strKey);
            // PrepareOdSystemInfo runs before GetSystemInfo on the same manager object. All three
            // system-info methods in this class keep that order.
            objOptManager.PrepareOdSystemInfo();

            OptionManagement.OdSystemInfo info;
            objOptManager.GetSystemInfo(out info);

            // Only strPath is taken from the filled OdSystemInfo. The manager is a local variable
            // and is not kept after the method returns.
            retValue = info.strPath;

            return retValue;
        }

        /// <summary>
        /// システム情報: プロファイル一時フォルダ取得
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <returns></returns>
        static public string GetSystemInfo_strSCPProfileTempPath(RepositoryVer emRepositoryVer)
        {
            // As with the directory path, R5 yields an empty string without contacting either
            // library.
            string retValue = "";

            if (emRepositoryVer == RepositoryVer.VER_R5)
            {
                return retValue;
            }

            // This also uses repository order 1 regardless of which repository the caller works
            // with.
            string strKey = String.Format(strRegistryKeyFormat, 1);

            OptionManagement.OptionManager objOptManager = new OptionManagement.OptionManager(strKey);
            objOptManager.PrepareOdSystemInfo();

            OptionManagement.OdSystemInfo info;
            objOptManager.GetSystemInfo(out info);

            // The temporary profile folder is read from a property on the manager, not from info.
            // It is read after both preparation calls have run on that manager.
            retValue = objOptManager.strSCPProfileTempPath;

            return retValue;
        }

        /// <summary>
        /// システム情報: ディレクトリパス設定
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <param name="repositoryOrder"></param>
        /// <param name="strRepository"></param>
        /// <returns></returns>
        static public bool SetSystemInfo_strRepository(RepositoryVer emRepositoryVer, int repositoryOrder, string strRepository)
        {
            bool retValue = false;
            // Unlike the two getters, this setter uses the caller's repository order and handles
            // both library generations.
            string strKey = String.Format(strRegistryKeyFormat, repositoryOrder);
            if (emRepositoryVer == RepositoryVer.VER_R5)
            {
                OptionManagementR5.OptionManager objOptManager = new OptionManagementR5.OptionManager(strKey);
                objOptManager.PrepareOdSystemInfo();

                OptionManagementR5.OdSystemInfo info;
                objOptManager.GetSystemInfo(out info);

                // Read-modify-write: every other field of info is the one GetSystemInfo returned,
                // so writing info back changes only strRepository.
                info.strRepository = strRepository;
                objOptManager.SetSystemInfo(info);

                // True once SetSystemInfo has returned; the method has no path that yields false.
                // Nothing here catches exceptions, so a failure inside the library calls
                // propagates to the caller.
                retValue = true;
            }
            else
            {
                OptionManagement.OptionManager objOptManager = new OptionManagement.OptionManager(strKey);
                objOptManager.PrepareOdSystemInfo();

                OptionManagement.OdSystemInfo info;
                objOptManager.GetSystemInfo(out info);

                // Same read-modify-write on the R6 structure. Prepare, Get and then Set run in
                // that order, as in the R5 branch.
                info.strRepository = strRepository;
                objOptManager.SetSystemInfo(info);

                retValue = true;
            }
            return retValue;
        }

        /// <summary>
        /// オプションマネージャ　初期化
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <param name="repositoryOrder"></param>
        /// <param name="emUserCategory"></param>
        /// <param name="emUserType"></param>
        /// <param name="strProfileName"></param>
        /// <param name="strGroupName"></param>
        /// <param name="strSrcGroupName"></param>
        /// <param name="strSrcUserName"></param>
        /// <returns></returns>
        public Return Initialize(RepositoryVer emRepositoryVer, int repositoryOrder, UserManagementCategory emUserCategory, UserType emUserType, out string strProfileName, string strGroupName, string strSrcGroupName, string strSrcUserName)
        {
            // retError is the answer whenever the catch below runs, because retValue is assigned
            // only after a library Initialize returns.
            Return retValue = Return.retError;
            // The out parameter must be assigned on every path, including the exception path, so
            // it starts empty. Only the library's Initialize overwrites it.
            strProfileName = string.Empty;

            try
            {
                // The repository order selects the registry key, so the same wrapper can be
                // pointed at different repositories by later Initialize calls.
                string strKey = String.Format(strRegistryKeyFormat, repositoryOrder);

                if (emRepositoryVer == RepositoryVer.VER_R6)
                {
                    // A new library manager replaces any previous one. The cached author and
                    // transcriptionist identifiers in both holders are not cleared here; they stay
                    // until the next Get...Identifier call replaces them.
                    clsR6._clsOptionManager = new OptionManagement.OptionManager(strKey);

                    // Both enum arguments pass through the R6 translators, and the library's
                    // Return comes back through ConvertReturnValue. strGroupName, strSrcGroupName
                    // and strSrcUserName are passed unchanged, and strProfileName receives the
                    // library's out value.
                    retValue = ConvertReturnValue(clsR6._clsOptionManager.Initialize(GetUserManagementCategory(emUserCategory),
                                                                                    GetUserType(emUserType),
                                                                                    out strProfileName,
                                                                                    strGroupName,
                                                                                    strSrcGroupName,
                                                                                    strSrcUserName));
                    // Clearing the R5 manager after the call keeps dispatch on R6 only. If the
                    // library Initialize throws, this line is skipped: the new R6 manager is
                    // already stored and any earlier R5 manager remains, but R6 still wins
                    // dispatch because it is tested first.
                    clsR5._clsOptionManager = null;
                }
                else if (emRepositoryVer == RepositoryVer.VER_R5)
                {
                    // The R5 manager is built from the same key format as R6. Only the library
                    // type and the enum translators differ from the R6 branch.
                    clsR5._clsOptionManager = new OptionManagementR5.OptionManager(strKey);
                    // The R5 call takes the same six arguments in the same order, with the
                    // R5-specific translators producing the category and user type.
                    retValue = ConvertReturnValue(clsR5._clsOptionManager.Initialize(GetUserManagementCategoryR5(emUserCategory),
                                                                                   GetUserTypeR5(emUserType),
                                                                                   out strProfileName,
                                                                                   strGroupName,
                                                                                   strSrcGroupName,
                                                                                   strSrcUserName));
                    // Clearing the R6 manager is what makes the R5 branch reachable in later
                    // calls, because every dispatcher tests R6 first.
                    clsR6._clsOptionManager = null;
                }
                else
                {
                    //対応外のバージョンの場合（エラー)
                    clsR6._clsOptionManager = null;
                    // Both managers are cleared, so until another Initialize succeeds every
                    // dispatching method throws ArgumentNullException.
                    clsR5._clsOptionManager = null;

                    //let caller know this is not expected.
                    throw new ArgumentOutOfRangeException("emRepositoryVer", "Unsupported Type");
                }
            }
            catch (System.Exception ex)
            {
                // Catches everything in the try block, including the ArgumentOutOfRangeException
                // for an unsupported version. Only the message is logged and retError is returned,
                // so callers learn of the failure through the return value rather than through an
                // exception.
                logging.Error("Wrap.OptionManager", "Initialize", ex.Message);
            }
            return retValue;
        }

        /// <summary>
        /// オプションマネージャ　初期化
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <param name="repositoryOrder"></param>
        /// <param name="emUserCategory"></param>
        /// <param name="emUserType"></param>
        /// <param name="strProfileName"></param>
        /// <param name="strGroupName"></param>
        /// <returns></returns>
        public Return Initialize(RepositoryVer emRepositoryVer, int repositoryOrder, UserManagementCategory emUserCategory, UserType emUserType, out string strProfileName, string strGroupName)
        {
            // Same flow as the six-argument overload, but without the source group and source user
            // names. strProfileName again starts empty for the exception path.
            Return retValue = Return.retError;
            strProfileName = string.Empty;
            try
            {
                string strKey = String.Format(strRegistryKeyFormat, repositoryOrder);

                if (emRepositoryVer == RepositoryVer.VER_R6)
                {
                    clsR6._clsOptionManager = new OptionManagement.OptionManager(strKey);
                    // Calls the library's four-argument Initialize: category, user type, out
                    // profile name and group name. Its Return is mapped as in the other overloads.
                    retValue = ConvertReturnValue(clsR6._clsOptionManager.Initialize(GetUserManagementCategory(emUserCategory), GetUserType(emUserType), out strProfileName, strGroupName));
                    // Clears the R5 manager so that R6 alone answers later calls.
                    clsR5._clsOptionManager = null;
                }
                else if (emRepositoryVer == RepositoryVer.VER_R5)
                {
                    // R5 path of the four-argument overload, again replacing any earlier R5
                    // manager with a fresh one.
                    clsR5._clsOptionManager = new OptionManagementR5.OptionManager(strKey);
                    retValue = ConvertReturnValue(clsR5._clsOptionManager.Initialize(GetUserManagementCategoryR5(emUserCategory), GetUserTypeR5(emUserType), out strProfileName, strGroupName));
                    // Clears the R6 manager so that later dispatch reaches the R5 branch.
                    clsR6._clsOptionManager = null;
                }
                else
                {
                    //対応外のバージョンの場合（エラー)
                    clsR6._clsOptionManager = null;
                    // The unsupported-version branch leaves no active manager before throwing.
                    clsR5._clsOptionManager = null;
                    //let caller know this is not expected.
                    throw new ArgumentOutOfRangeException("emRepositoryVer", "Unsupported Type");
                }
            }
            catch (System.Exception ex)
            {
                // The Initialize[2] tag marks entries from this overload. As before, the exception
                // is logged and retError is returned.
                logging.Error("Wrap.OptionManager", "Initialize[2]", ex.Message);
            }
            return retValue;
        }

        /// <summary>
        /// オプションマネージャ　初期化
        /// </summary>
        /// <param name="emRepositoryVer"></param>
        /// <param name="repositoryOrder"></param>
        /// <param name="emUserCategory"></param>
        /// <param name="emUserType"></param>
        /// <param name="strProfileName"></param>
        /// <returns></returns>
        public Return Initialize(RepositoryVer emRepositoryVer, int repositoryOrder, UserManagementCategory emUserCategory, UserType emUserType, string strProfileName)
        {
            // Here strProfileName is an input passed to the library, not an out value, so nothing
            // needs to be assigned before the try block.
            Return retValue = Return.retError;
            try
            {
                string strKey = String.Format(strRegistryKeyFormat, repositoryOrder);

                if (emRepositoryVer == RepositoryVer.VER_R6)
                {
                    clsR6._clsOptionManager = new OptionManagement.OptionManager(strKey);
                    // The library's three-argument Initialize receives the translated category and
                    // user type together with the caller's profile name.
                    retValue = ConvertReturnValue(clsR6._clsOptionManager.Initialize(GetUserManagementCategory(emUserCategory), GetUserType(emUserType), strProfileName));
                    clsR5._clsOptionManager = null;
                }
                else if (emRepositoryVer == RepositoryVer.VER_R5)
                {
                    clsR5._clsOptionManager = new OptionManagementR5.OptionManager(strKey);
                    // R5 form of the same call, with the R5 translators supplying the enum
                    // arguments.
                    retValue = ConvertReturnValue(clsR5._clsOptionManager.Initialize(GetUserManagementCategoryR5(emUserCategory),
                        GetUserTypeR5(emUserType), strProfileName));
                    clsR6._clsOptionManager = null;
                }
                else
                {
                    //対応外のバージョンの場合（エラー)
                    clsR6._clsOptionManager = null;
                    // Both managers are cleared before the throw, as in the other overloads.
                    clsR5._clsOptionManager = null;
                    //let caller know this is not expected.
                    throw new ArgumentOutOfRangeException("emRepositoryVer", "Unsupported Type");
                }
            }
            catch (System.Exception ex)
            {
                // Logged under Initialize[3]. The caller receives retError.
                logging.Error("Wrap.OptionManager", "Initialize[3]", ex.Message);
            }
            return retValue;
        }

        /// <summary>
        /// モデル種別　取得
        /// </summary>
        /// <returns></returns>
        public uint GetModelType()
        {
            // 0 is only a starting value: each path either overwrites it from a library or throws.
            uint retValue = 0;
     
            if (clsR6._clsOptionManager != null)
            {
                // uiModelType is read through a cast to the library's IOptionManager interface,
                // the same pattern used by GetCfgIdAuthorIdentifier and ClearAllDeviceTransfer.
                retValue = ((OptionManagement.IOptionManager)clsR6._clsOptionManager).uiModelType;
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = ((OptionManagementR5.IOptionManager)clsR5._clsOptionManager).uiModelType;
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetModelType","OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// 作成者　ユーザ設定　取得
        /// </summary>
        /// <returns></returns>
        public Return GetCfgIdAuthorIdentifier()
        {
            // retError is returned only if the library's code maps to it. The uninitialized case
            // throws instead of returning a code.
            Return retValue = Return.retError;
            if (clsR6._clsOptionManager != null)
            {
                // The library fills clsR6._clsCfgIdAuthorIdentifier through the out argument and
                // replaces the cached object. The author field getters and setters, and
                // SetUserProperty, all work on that cached object, so they find no author data
                // until this call has run.
                retValue = ConvertReturnValue(((OptionManagement.IOptionManager)clsR6._clsOptionManager).GetCfgIdAuthorIdentifier(out clsR6._clsCfgIdAuthorIdentifier));
            }
            else if (clsR5._clsOptionManager != null)
            {
                // R5 version of the fetch, filling clsR5's cached author identifier in the same
                // way.
                retValue = ConvertReturnValue(((OptionManagementR5.IOptionManager)clsR5._clsOptionManager).GetCfgIdAuthorIdentifier(out clsR5._clsCfgIdAuthorIdentifier));
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetCfgIdAuthorIdentifier", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// 作成者　ユーザ設定　更新
        /// </summary>
        /// <returns></returns>
        public Return SetCfgIdAuthorIdentifier()
        {
            // Sends the cached author identifier back to the active library. Changes made by the
            // setters or by SetUserProperty exist only in that object until this call runs; Save
            // is a separate call.
            Return retValue = Return.retError;
            if (clsR6._clsOptionManager != null)
            {
                // Passes the whole cached object to the library, not just the changed fields.
                retValue = ConvertReturnValue(clsR6._clsOptionManager.SetCfgIdAuthorIdentifier(clsR6._clsCfgIdAuthorIdentifier));
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = ConvertReturnValue(clsR5._clsOptionManager.SetCfgIdAuthorIdentifier(clsR5._clsCfgIdAuthorIdentifier));
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetCfgIdAuthorIdentifier","OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// ユーザ編集機能  ユーザデータ設定
        /// </summary>
        /// <param name="user"></param>
        /// <param name="profileType"></param>
        /// <returns></returns>
        public Return SetUserProperty(OptionDialog.UserProperty user, ProfileType profileType)
        {
            // Stays retError when profileType is None, or when the matching identifier has not
            // been fetched, because then no Set...Identifier call runs. The profile-file step
            // after the branches still runs in those cases.
            Return retValue = Return.retError;

            if (clsR6._clsOptionManager != null)
            {
                // Author プロファイル設定
                if (profileType == ProfileType.Author)
                {
                    // Only a previously fetched author identifier is edited. The same nine user
                    // fields are copied for author and transcriptionist.
                    if (clsR6._clsCfgIdAuthorIdentifier != null)
                    {
                        clsR6._clsCfgIdAuthorIdentifier.strLoginID = user.UserName;
                        clsR6._clsCfgIdAuthorIdentifier.strFirstName = user.FirstName;
                        clsR6._clsCfgIdAuthorIdentifier.strLastName = user.LastName;
                        clsR6._clsCfgIdAuthorIdentifier.strFullName = user.FullName;
                        clsR6._clsCfgIdAuthorIdentifier.strPhoneNumber = user.TelephoneNumber;
                        clsR6._clsCfgIdAuthorIdentifier.strEmailAddress = user.EmailAddress;
                        clsR6._clsCfgIdAuthorIdentifier.strNetworkEnvironment = user.NetworkEnvironment;
                        clsR6._clsCfgIdAuthorIdentifier.strDepartment = user.Department;
                        clsR6._clsCfgIdAuthorIdentifier.strUserNotes  = user.Notes;
                        // Writes the edit back through the dispatching SetCfgIdAuthorIdentifier,
                        // which selects R6 again because its manager is set.
                        retValue = SetCfgIdAuthorIdentifier();
                    }
                }
                //　Transcriptionist プロファイル設定
                else if (profileType == ProfileType.Transcriptionist)
                {
                    // A transcriptionist identifier is edited only if
                    // GetCfgIdTranscriptionistIdentifier has cached one.
                    if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                    {
                        clsR6._clsCfgIdTranscriptionistIdentifier.strLoginID = user.UserName;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strFirstName = user.FirstName;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strLastName = user.LastName;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strFullName = user.FullName;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strPhoneNumber = user.TelephoneNumber;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strEmailAddress = user.EmailAddress;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strNetworkEnvironment = user.NetworkEnvironment;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strDepartment = user.Department;
                        clsR6._clsCfgIdTranscriptionistIdentifier.strUserNotes  = user.Notes;
                        // The write-back goes through the dispatching transcriptionist setter, and
                        // its mapped Return becomes this method's result.
                        retValue = SetCfgIdTranscriptionistIdentifier();
                    }
                }
            }
            //　R5.2
            else if (clsR5._clsOptionManager != null)
            {
                // Author プロファイル設定
                if (profileType == ProfileType.Author)
                {
                    // R5 author path, copying the same user fields into the R5 identifier object.
                    if (clsR5._clsCfgIdAuthorIdentifier != null)
                    {
                        clsR5._clsCfgIdAuthorIdentifier.strLoginID = user.UserName;
                        clsR5._clsCfgIdAuthorIdentifier.strFirstName = user.FirstName;
                        clsR5._clsCfgIdAuthorIdentifier.strLastName = user.LastName;
                        clsR5._clsCfgIdAuthorIdentifier.strFullName = user.FullName;
                        clsR5._clsCfgIdAuthorIdentifier.strPhoneNumber = user.TelephoneNumber;
                        clsR5._clsCfgIdAuthorIdentifier.strEmailAddress = user.EmailAddress;
                        clsR5._clsCfgIdAuthorIdentifier.strNetworkEnvironment = user.NetworkEnvironment;
                        clsR5._clsCfgIdAuthorIdentifier.strDepartment = user.Department;
                        clsR5._clsCfgIdAuthorIdentifier.strUserNotes = user.Notes;
                        // SetCfgIdAuthorIdentifier dispatches to R5 here because the R6 manager is
                        // null.
                        retValue = SetCfgIdAuthorIdentifier();
                    }
                }
                //　Transcriptionist プロファイル設定
                else if (profileType == ProfileType.Transcriptionist)
                {
                    // R5 transcriptionist path, guarded by the same check that an identifier has
                    // been fetched.
                    if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                    {
                        clsR5._clsCfgIdTranscriptionistIdentifier.strLoginID = user.UserName;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strFirstName = user.FirstName;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strLastName = user.LastName;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strFullName = user.FullName;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strPhoneNumber = user.TelephoneNumber;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strEmailAddress = user.EmailAddress;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strNetworkEnvironment = user.NetworkEnvironment;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strDepartment = user.Department;
                        clsR5._clsCfgIdTranscriptionistIdentifier.strUserNotes = user.Notes;
                        // The mapped Return from the R5 transcriptionist write-back is what the
                        // caller receives.
                        retValue = SetCfgIdTranscriptionistIdentifier();
                    }
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetUserProperty", "OptionManager was not initialized.");
            }

            // チェックインファイルの名前を、ユーザーログイン名に変更
            string profile = GetProfileName();
            // Keeps the old extension and replaces the file name with the login name. For example,
            // dir\old.xml with UserName user1 becomes user1.xml, and a null or empty UserName
            // leaves only the extension.
            string newName = user.UserName + Path.GetExtension(profile);
            // The new file goes into the same directory as the current profile, so only the file
            // name changes.
            string newProfile = Path.Combine(Path.GetDirectoryName(profile), newName);

            // An existing file with the new name is overwritten, so a second save for the same
            // login in the same folder replaces it. The original file is left in place.
            if (!string.Equals(Path.GetFullPath(profile), Path.GetFullPath(newProfile), StringComparison.OrdinalIgnoreCase))
            {
                // Runs only when the two full paths differ, compared without regard to case, so
                // renaming to the same name does not copy a file onto itself.
                File.Copy(profile, newProfile, true);
            }
            // The manager's profile name is switched to the login-named path whether or not a copy
            // happened, so later GetProfileName calls return the new path.
            SetProfileName(newProfile);

            // The result reflects only the identifier write-back. The file copy and the rename of
            // the profile path do not change it.
            return retValue;
        }

        /// <summary>
        /// トランスクリプショニスト設定情報　取得
        /// </summary>
        /// <returns></returns>
        public Return GetCfgIdTranscriptionistIdentifier()
        {
            // Same pattern as the author fetch: starts as retError and throws when no manager is
            // active.
            Return retValue = Return.retError;
            if (clsR6._clsOptionManager != null)
            {
                // Replaces clsR6._clsCfgIdTranscriptionistIdentifier with the library's out value.
                // All Transcript getters and setters, and the transcriptionist branch of
                // SetUserProperty, depend on this object.
                retValue = ConvertReturnValue(((OptionManagement.IOptionManager)clsR6._clsOptionManager).GetCfgIdTranscriptionistIdentifier(out clsR6._clsCfgIdTranscriptionistIdentifier));
            }
            else if (clsR5._clsOptionManager != null)
            {
                // R5 fetch into the R5 holder's cached transcriptionist identifier.
                retValue = ConvertReturnValue(((OptionManagementR5.IOptionManager)clsR5._clsOptionManager).GetCfgIdTranscriptionistIdentifier(out clsR5._clsCfgIdTranscriptionistIdentifier));
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetCfgIdTranscriptionistIdentifier", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// トランスクリプショニスト設定情報　更新
        /// </summary>
        /// <returns></returns>
        public Return SetCfgIdTranscriptionistIdentifier()
        {
            Return retValue = Return.retError;
            if (clsR6._clsOptionManager != null)
            {

                // Hands the cached transcriptionist identifier, with any edits, back to the R6
                // library and maps its Return.
                retValue = ConvertReturnValue(clsR6._clsOptionManager.SetCfgIdTranscriptionistIdentifier(clsR6._clsCfgIdTranscriptionistIdentifier));
            }
            else if (clsR5._clsOptionManager != null)
            {
                // R5 write-back of the cached transcriptionist identifier.
                retValue = ConvertReturnValue(clsR5._clsOptionManager.SetCfgIdTranscriptionistIdentifier(clsR5._clsCfgIdTranscriptionistIdentifier));
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetCfgIdTranscriptionistIdentifier", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// Merges another wrapper's library manager into this one, only within one generation. An
        /// R6 instance accepts only an R6 source, and an R5 instance only an R5 source. A
        /// mismatched or uninitialized source returns false without calling the library.
        /// </summary>
        public bool MergeUserData(OptionManager clsOptMgr)
        {
            bool retValue = false;
            if (clsR6._clsOptionManager != null)
            {
                // The source is read through its public clsR6 holder, so the source wrapper must
                // itself have been initialized for R6.
                if (clsOptMgr.clsR6._clsOptionManager != null)
                {
                    // Returns the library's bool unchanged. No Return mapping applies to merges.
                    retValue = clsR6._clsOptionManager.MergeUserData(clsOptMgr.clsR6._clsOptionManager);
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsOptMgr.clsR5._clsOptionManager != null)
                {
                    // R5 merge, likewise passing the library's bool straight through.
                    retValue = clsR5._clsOptionManager.MergeUserData(clsOptMgr.clsR5._clsOptionManager);
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("MergeUserData", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Creates a profile through the active manager and returns its bool. Unlike most calls, no
        /// Return conversion is involved.
        /// </summary>
        public bool CreateProfile()
        {
            bool retValue = false;
            if (clsR6._clsOptionManager != null)
            {
                retValue = clsR6._clsOptionManager.CreateProfile();
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = clsR5._clsOptionManager.CreateProfile();
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("CreateProfile", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// プロファイル設定　取得
        /// </summary>
        /// <returns></returns>
        public ProfileType GetProfileType()
        {
            // None is only a starting value: each active branch replaces it with the translated
            // library answer.
            ProfileType retValue = ProfileType.None;
            if (clsR6._clsOptionManager != null)
            {
                // The library's answer passes through ConvertProfileType, so an unmapped value
                // reaches callers as None.
                retValue = ConvertProfileType(clsR6._clsOptionManager.GetProfileType());
            }
            else if (clsR5._clsOptionManager != null)
            {
                // R5 answers pass through the separate R5 translator, with the same fallback to
                // None.
                retValue = ConvertProfileTypeR5(clsR5._clsOptionManager.GetProfileType());
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetProfileType", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// プロファイル設定　名称設定
        /// </summary>
        /// <param name="strProfilePath"></param>
        public void SetProfileName(string strProfilePath)
        {
            // Sets the profile path on whichever manager is active. SetUserProperty calls this
            // after copying the profile file to its login-named path.
            if (clsR6._clsOptionManager != null)
            {
                // Assigns the library manager's strProfileName property directly. No file is
                // touched here.
                clsR6._clsOptionManager.strProfileName = strProfilePath;
            }
            else if (clsR5._clsOptionManager != null)
            {
                clsR5._clsOptionManager.strProfileName = strProfilePath;
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetProfileName", "OptionManager was not initialized.");
            }
        }

        /// <summary>
        /// プロファイル設定　名称取得
        /// </summary>
        /// <returns></returns>
        public string GetProfileName()
        {
            // The empty-string start is always replaced, because each branch either reads the
            // active manager's name or throws.
            string retValue = string.Empty;

            if (clsR6._clsOptionManager != null)
            {
                // Returns the active manager's current strProfileName, including any value written
                // earlier by SetProfileName.
                retValue = clsR6._clsOptionManager.strProfileName;
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = clsR5._clsOptionManager.strProfileName;
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetProfileName", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// オプションデータ保存
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // Delegates to the active manager's Save and returns its bool. Identifier edits need
            // their Set...Identifier call first if they are to be handed to the library before
            // this call.
            bool retValue = false;
            if (clsR6._clsOptionManager != null)
            {
                // R6 Save result, returned as-is.
                retValue = clsR6._clsOptionManager.Save();
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = clsR5._clsOptionManager.Save();
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("Save", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: ユーザー名取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdAuthorIdentifier_LoginID()
        {
            // Returns the cached author login ID. An initialized manager with no fetched
            // identifier gives an empty string, and no manager at all throws.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR6._clsCfgIdAuthorIdentifier.strLoginID;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR5._clsCfgIdAuthorIdentifier.strLoginID;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_LoginID", "OptionManager was not initialized.");
            }

            // Reached when the active holder has no cached author identifier, so an empty string
            // also stands for "not fetched".
            return string.Empty;
        }

        /// <summary>
        /// 作成者設定情報: グループ名取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdAuthorIdentifier_GroupName()
        {
            // strGroupName is read, not strGroup; the two are separate fields with separate
            // setters below.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR6._clsCfgIdAuthorIdentifier.strGroupName;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR5._clsCfgIdAuthorIdentifier.strGroupName;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_GroupName", "OptionManager was not initialized.");
            }

            return string.Empty;
        }

        /// <summary>
        /// 作成者設定情報: モジュールバージョン取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdAuthorIdentifier_ModuleVersion()
        {
            // Returns the module version string stored on the cached author identifier, or an
            // empty string when none is cached.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR6._clsCfgIdAuthorIdentifier.strModuleVersion;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR5._clsCfgIdAuthorIdentifier.strModuleVersion;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_ModuleVersion", "OptionManager was not initialized.");
            }

            return string.Empty;
        }

        /// <summary>
        /// 作成者設定情報: パッチバージョン取得
        /// </summary>
        /// <returns></returns>
        public uint GetclsIdAuthorIdentifier_PatchVersion()
        {
            // Only the R6 identifier carries a patch version, so 0 is returned for every R5 call
            // and for R6 when no identifier is cached. A 0 result therefore covers those cases as
            // well as a stored 0.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR6._clsCfgIdAuthorIdentifier.uiPatchVersion;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                return 0;   // R5にはPatchVersion無し
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_PatchVersion", "OptionManager was not initialized.");
            }
            return 0;
        }

        /// <summary>
        /// 作成者設定情報: 最終開始日時取得
        /// </summary>
        /// <param name="lastStartedDateTime"></param>
        /// <returns></returns>
        public bool GetclsIdAuthorIdentifier_LastStartedDateTime(out DateTime lastStartedDateTime)
        {
            // false with the current local time in the out value is the result when no identifier
            // is cached. The time is meaningful only when true is returned.
            bool retValue = false;
            // An out parameter must be assigned before any return or throw, hence this placeholder
            // value.
            lastStartedDateTime = DateTime.Now;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    // Copies the stored value as-is; no time-zone or kind conversion happens here.
                    lastStartedDateTime = clsR6._clsCfgIdAuthorIdentifier.dtLastStartedDateTime;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    lastStartedDateTime = clsR5._clsCfgIdAuthorIdentifier.dtLastStartedDateTime;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_LastStartedDateTime", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: XMLドキュメント取得
        /// </summary>
        /// <returns></returns>
        public XmlNode GetclsIdAuthorIdentifier_XML_FirstChild()
        {
            // Returns the first child node of the cached author identifier's XML document, or null
            // when no identifier is cached.
            XmlNode retValue = null;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    // The node belongs to the cached identifier's XML, so changes made to it by
                    // the caller affect that cached object.
                    retValue = clsR6._clsCfgIdAuthorIdentifier.XML.FirstChild;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    retValue = clsR5._clsCfgIdAuthorIdentifier.XML.FirstChild;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_XML_FirstChild", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: 機能有効状態取得
        /// </summary>
        /// <returns></returns>
        public uint GetclsIdAuthorIdentifier_Enable()
        {

            // 0 is returned both when no identifier is cached and when the stored flag is 0.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR6._clsCfgIdAuthorIdentifier.uiEnable;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    return clsR5._clsCfgIdAuthorIdentifier.uiEnable;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdAuthorIdentifier_Enable", "OptionManager was not initialized.");
            }

            return 0;
        }

        /// <summary>
        /// 作成者設定情報: 機能有効状態設定
        /// </summary>
        /// <param name="uiEnable"></param>
        /// <returns></returns>
        public bool SetclsIdAuthorIdentifier_Enable(uint uiEnable)
        {
            // Changes only the cached identifier and reports whether one existed. The new value
            // reaches the library through SetCfgIdAuthorIdentifier.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    clsR6._clsCfgIdAuthorIdentifier.uiEnable = uiEnable;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    clsR5._clsCfgIdAuthorIdentifier.uiEnable = uiEnable;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdAuthorIdentifier_Enable", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: グループ設定
        /// </summary>
        /// <param name="strGroup"></param>
        /// <returns></returns>
        public bool SetclsIdAuthorIdentifier_Group(string strGroup)
        {
            // Sets strGroup, which is distinct from strGroupName. It returns false without effect
            // when no author identifier is cached.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    clsR6._clsCfgIdAuthorIdentifier.strGroup = strGroup;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    clsR5._clsCfgIdAuthorIdentifier.strGroup = strGroup;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdAuthorIdentifier_Group", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: グループ説明設定
        /// </summary>
        /// <param name="strGroupNotes"></param>
        /// <returns></returns>
        public bool SetclsIdAuthorIdentifier_GroupNotes(string strGroupNotes)
        {
            // Stores the group notes on the cached author identifier only. The library sees them
            // after SetCfgIdAuthorIdentifier.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    clsR6._clsCfgIdAuthorIdentifier.strGroupNotes = strGroupNotes;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    clsR5._clsCfgIdAuthorIdentifier.strGroupNotes = strGroupNotes;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdAuthorIdentifier_GroupNotes", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// 作成者設定情報: グループ名設定
        /// </summary>
        /// <param name="strGroupName"></param>
        /// <returns></returns>
        public bool SetclsIdAuthorIdentifier_GroupName(string strGroupName)
        {
            // Sets strGroupName, the field returned by GetclsIdAuthorIdentifier_GroupName, on the
            // cached author identifier.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdAuthorIdentifier != null)
                {
                    clsR6._clsCfgIdAuthorIdentifier.strGroupName = strGroupName;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdAuthorIdentifier != null)
                {
                    clsR5._clsCfgIdAuthorIdentifier.strGroupName = strGroupName;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdAuthorIdentifier_GroupName", "OptionManager was not initialized.");
            }

            return retValue;
        }


        /// <summary>
        /// Transcript: ユーザー名取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdTranscIdentifier_LoginID()
        {
            // Transcriptionist counterpart of the author login getter. An empty string means
            // either no cached identifier or a stored empty ID.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR6._clsCfgIdTranscriptionistIdentifier.strLoginID;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR5._clsCfgIdTranscriptionistIdentifier.strLoginID;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscIdentifier_LoginID", "OptionManager was not initialized.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Transcript: グループ名取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdTranscriptionistIdentifier_GroupName()
        {
            // Reads strGroupName from the cached transcriptionist identifier, falling back to an
            // empty string.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR6._clsCfgIdTranscriptionistIdentifier.strGroupName;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR5._clsCfgIdTranscriptionistIdentifier.strGroupName;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscriptionistIdentifier_GroupName", "OptionManager was not initialized.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Transcript: モジュールバージョン取得
        /// </summary>
        /// <returns></returns>
        public string GetclsIdTranscIdentifier_ModuleVersion()
        {
            // Returns the module version from the cached transcriptionist identifier, or an empty
            // string when none is cached.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR6._clsCfgIdTranscriptionistIdentifier.strModuleVersion;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR5._clsCfgIdTranscriptionistIdentifier.strModuleVersion;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscIdentifier_ModuleVersion", "OptionManager was not initialized.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Transcript: パッチバージョン取得
        /// </summary>
        /// <returns></returns>
        public uint GetclsIdTranscIdentifier_PatchVersion()
        {
            // As with the author getter, the R5 branch returns 0 without any check for a cached
            // identifier, and 0 also comes back when R6 has none.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR6._clsCfgIdTranscriptionistIdentifier.uiPatchVersion;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                return 0;   // R5にはPatchVersion無し
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscIdentifier_PatchVersion", "OptionManager was not initialized.");
            }
            return 0;
        }

        /// <summary>
        /// Transcript: 最終開始日時取得
        /// </summary>
        /// <param name="lastStartedDateTime"></param>
        /// <returns></returns>
        public bool GetclsIdTranscriptionistIdentifier_LastStartedDateTime(out DateTime lastStartedDateTime)
        {
            // Returns false and the current local time when no transcriptionist identifier is
            // cached. Only a true result carries a stored time.
            bool retValue = false;
            lastStartedDateTime = DateTime.Now;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    lastStartedDateTime = clsR6._clsCfgIdTranscriptionistIdentifier.dtLastStartedDateTime;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    lastStartedDateTime = clsR5._clsCfgIdTranscriptionistIdentifier.dtLastStartedDateTime;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscriptionistIdentifier_LastStartedDateTime", "OptionManager was not initialized.");
            }
            return retValue;
        }

        /// <summary>
        /// Transcript: XMLドキュメント取得
        /// </summary>
        /// <returns></returns>
        public XmlNode GetclsIdTranscIdentifier_XML_FirstChild()
        {
            // First child of the cached transcriptionist XML, or null when nothing has been
            // fetched.
            XmlNode retValue = null;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    retValue = clsR6._clsCfgIdTranscriptionistIdentifier.XML.FirstChild;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    retValue = clsR5._clsCfgIdTranscriptionistIdentifier.XML.FirstChild;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscIdentifier_XML_FirstChild", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Transcript: 機能有効状態取得
        /// </summary>
        /// <returns></returns>
        public uint GetclsIdTranscIdentifier_Enable()
        {

            // 0 covers both "no cached identifier" and a stored 0, as in the author version.
            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR6._clsCfgIdTranscriptionistIdentifier.uiEnable;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    return clsR5._clsCfgIdTranscriptionistIdentifier.uiEnable;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("GetclsIdTranscIdentifier_Enable", "OptionManager was not initialized.");
            }

            return 0;
        }

        /// <summary>
        /// Transcript: 機能有効状態設定
        /// </summary>
        /// <param name="uiEnable"></param>
        /// <returns></returns>
        public bool SetclsIdTranscIdentifier_Enable(uint uiEnable)
        {
            // Edits the cached transcriptionist flag only. SetCfgIdTranscriptionistIdentifier
            // hands it to the library.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR6._clsCfgIdTranscriptionistIdentifier.uiEnable = uiEnable;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR5._clsCfgIdTranscriptionistIdentifier.uiEnable = uiEnable;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdTranscIdentifier_Enable", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Transcript: グループ設定
        /// </summary>
        /// <param name="strGroup"></param>
        /// <returns></returns>
        public bool SetclsIdTranscriptionistIdentifier_Group(string strGroup)
        {
            // Sets strGroup, not strGroupName, on the cached transcriptionist identifier. It
            // returns false when none is cached.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR6._clsCfgIdTranscriptionistIdentifier.strGroup = strGroup;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR5._clsCfgIdTranscriptionistIdentifier.strGroup = strGroup;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdTranscriptionistIdentifier_Group", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Transcript: グループ説明設定
        /// </summary>
        /// <param name="strGroupNotes"></param>
        /// <returns></returns>
        public bool SetclsIdTranscriptionistIdentifier_GroupNotes(string strGroupNotes)
        {
            // Group notes change in the cached object only, until it is written back.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR6._clsCfgIdTranscriptionistIdentifier.strGroupNotes = strGroupNotes;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR5._clsCfgIdTranscriptionistIdentifier.strGroupNotes = strGroupNotes;
                    retValue = true;
                }
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdTranscriptionistIdentifier_GroupNotes", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Transcript: グループ名設定
        /// </summary>
        /// <param name="strGroupName"></param>
        /// <returns></returns>
        public bool SetclsIdTranscriptionistIdentifier_GroupName(string strGroupName)
        {
            // Sets the group name returned by GetclsIdTranscriptionistIdentifier_GroupName. The
            // result is false when no transcriptionist identifier is cached.
            bool retValue = false;

            if (clsR6._clsOptionManager != null)
            {
                if (clsR6._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR6._clsCfgIdTranscriptionistIdentifier.strGroupName = strGroupName;
                    retValue = true;
                }
            }
            else if (clsR5._clsOptionManager != null)
            {
                if (clsR5._clsCfgIdTranscriptionistIdentifier != null)
                {
                    clsR5._clsCfgIdTranscriptionistIdentifier.strGroupName = strGroupName;
                    retValue = true;
                }
                }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("SetclsIdTranscriptionistIdentifier_GroupName", "OptionManager was not initialized.");
            }

            return retValue;
        }

        /// <summary>
        /// Calls ClearAllDeviceTransfer on the active library through its IOptionManager interface
        /// and maps the Return. It does not touch the cached identifiers held here.
        /// </summary>
        public Return ClearAllDeviceTransfer()
        {
            Return retValue = Return.retError;
            if (clsR6._clsOptionManager != null)
            {
                retValue = ConvertReturnValue(((OptionManagement.IOptionManager)clsR6._clsOptionManager).ClearAllDeviceTransfer());
            }
            else if (clsR5._clsOptionManager != null)
            {
                retValue = ConvertReturnValue(((OptionManagementR5.IOptionManager)clsR5._clsOptionManager).ClearAllDeviceTransfer());
            }
            else
            {
                //let caller know this is not expected.
                throw new ArgumentNullException("ClearAllDeviceTransfer", "OptionManager was not initialized.");
            }
            return retValue;
        }
        
        /// <summary>
        /// プロファイルが対応するバージョンか確認する。
        /// 対応外：false
        /// </summary>
        /// <returns></returns>
        public bool IsSupportProfileVersion()
        {
            // R6 profiles are accepted without reading any version.
            if (clsR6._clsOptionManager != null)
            {
                // Ver6は、見ない
                return true;
            }

            // R5 profiles are accepted only when their major version is 5 or lower.
            if (clsR5._clsOptionManager != null)
            {
                // Ver5は見る
                string strVersion = string.Empty;
                ((OptionManagementR5.IOptionManager)clsR5._clsOptionManager).GetProfileVersion(out strVersion);
                // A missing version is rejected and the profile path is logged to identify the
                // file.
                if (string.IsNullOrEmpty(strVersion))
                {
                    logging.Error("Wrap.OptionManager", "IsSupportProfileVersion[R5]", "Profile version is empty.[{0}]", clsR5._clsOptionManager.strProfileName);
                    return false;
                }

                // Only the part before the first dot is used. 5.2 gives 5 and passes, 6.0 gives 6
                // and fails with a warning, and 4.9 gives 4 and passes, because only majors above
                // 5 are rejected.
                string[] strVerList = strVersion.Split('.');
                if (strVerList.Length == 0)
                {
                    logging.Error("Wrap.OptionManager", "IsSupportProfileVersion[R5]", "Profile version is corrupted.[{0}][{1}]", strVersion, clsR5._clsOptionManager.strProfileName);
                    return false;
                }

                // 5.Xであること
                try
                {
                    // A non-numeric major part, such as abc, makes Int32.Parse throw. The catch
                    // logs the profile name with the exception and reports the profile as
                    // unsupported.
                    int Ver = Int32.Parse(strVerList[0]);
                    if (Ver > 5)
                    {
                        logging.Warn("Wrap.OptionManager", "IsSupportProfileVersion[R5]", "Profile version is [{0}].[{1}]", strVersion, clsR5._clsOptionManager.strProfileName);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    logging.Error("Wrap.OptionManager", "IsSupportProfileVersion[R5]", clsR5._clsOptionManager.strProfileName, ex);
                    return false;
                }
                // Reached only for an R5 profile whose major version parsed as 5 or lower.
                return true;
            }
            //let caller know this is not expected.
            throw new ArgumentNullException("IsSupportProfileVersion", "OptionManager was not initialized.");
        }

        #endregion

        #region Function
        /// <summary>
        /// Parses text shaped like year-month-dayThour:minute:second.fraction, which is the shape
        /// ConvertDatetimeToStr writes. Null, empty or differently shaped text gives
        /// DateTime.MinValue instead of throwing.
        /// </summary>
        public static DateTime ConvertStrToDatetime(string value)
        {
            if (value == null || value == "")
            {
                return DateTime.MinValue;
            }

            // Turning the T into a dash lets one Split produce the three date parts plus the whole
            // time as a fourth part.
            List<string> dataDate = new List<string>(value.Replace('T', '-').Split('-'));

            // A missing T leaves three parts, and a dash-style offset or a negative year adds
            // extra parts; either way the count differs from 4 and the text is rejected.
            if (dataDate.Count != 4)
            {
                return DateTime.MinValue;
            }

            // The fourth part is split on colons into hour, minute and seconds-with-fraction.
            List<string> dataTime = new List<string>(dataDate[3].Split(':'));

            // A trailing offset written with a plus sign and colon adds a fourth time part, so it
            // is rejected here.
            if (dataTime.Count != 3)
            {
                return DateTime.MinValue;
            }

            //秒以下を分割する
            if (dataTime[2].LastIndexOf('.') < 0)
            {
                // Seconds without a fractional part, such as 06 on its own, are rejected even if
                // the rest is valid.
                return DateTime.MinValue;
            }
            // The split is at the last dot: 06.007 gives the fraction 007 here and leaves seconds
            // 06 on the next line.
            string Millisecond = dataTime[2].Substring(dataTime[2].LastIndexOf('.') + 1);
            dataTime[2] = dataTime[2].Substring(0, dataTime[2].LastIndexOf('.'));

            DateTime retValDate = DateTime.MinValue;

            try
            {
                int year = Int32.Parse(dataDate[0]);
                int Month = Int32.Parse(dataDate[1]);
                int Day = Int32.Parse(dataDate[2]);
                int Hour = Int32.Parse(dataTime[0]);
                int Minute = Int32.Parse(dataTime[1]);
                int Secound = Int32.Parse(dataTime[2]);
                // The fraction is read as a millisecond count with no scaling, so 007 and 7 both
                // mean 7 ms. A trailing letter such as Z makes this Parse throw.
                int Mseconds = Int32.Parse(Millisecond);

                // The constructor range-checks every component, including milliseconds above 999.
                // An exception from it or from any Parse is swallowed and leaves MinValue.
                retValDate = new DateTime(year, Month, Day, Hour, Minute, Secound, Mseconds);
            }
            catch (Exception)
            {
            }

            // MinValue is the result both for rejected shapes and for failed parsing, so callers
            // cannot tell the two apart from the return value.
            return retValDate;
        }

        /// <summary>
        /// MinValue maps to null, the reverse of ConvertStrToDatetime, which maps null and empty
        /// text back to MinValue.
        /// </summary>
        public static string ConvertDatetimeToStr(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return null;
            }

            // The s format writes year-month-day, a T and hour:minute:second with no offset, so
            // DateTimeKind and time zone are not kept.
            StringBuilder strData = new StringBuilder(dateTime.ToString("s"));
            strData.Append('.');
            // D03 pads to three digits. For example, 7 ms becomes 007 and the text ends in
            // :06.007, which ConvertStrToDatetime splits back into 6 s and 7 ms; ticks below one
            // millisecond are dropped.
            strData.Append(string.Format("{0:D03}", dateTime.Millisecond));

            return strData.ToString();
        }
        #endregion
    }
}
