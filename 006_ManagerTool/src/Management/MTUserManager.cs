/*
 * Keeps in-memory pools of user and group profiles for one manager kind, which is parsed from the
 * top group name, and keeps them in step with the repository object. The public add, update,
 * delete and move methods first act on the repository: they create, rename or delete profiles, and
 * call SetUserProfileToRS or similar when the repository type is ODMS_Service. They then change
 * the pools through the protected addLoProfile and deleteLoProfile overloads. Key lookups scan the
 * pools case-insensitively and treat entries marked Enable.Off as absent. Each user records its
 * group only as a name string, so deleting or renaming a group walks the user pool to detach or
 * relabel its members. Listeners hear of changes through evtChangeProfile, where a null profile
 * means a bulk change, and of per-member progress through evtWorkedCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagerTool.Common;
using ManagerTool.Common.Wrap;
using ManagerTool.Repository;
using ManagerTool.User;

namespace ManagerTool.Management
{
    /// <summary>
    ///  ユーザー単位、グループ単位の情報を保持するクラス
    ///  このクラスを使ってユーザー情報を取得する
    /// </summary>
    public class MTUserManager
    {

        #region 定数
        /// <summary>
        ///  Managerの種類
        /// </summary>
        public enum ManagerType
        {
          /// <summary>
          /// The constructor maps the top group name onto these member names with Enum.Parse, which
          /// is case-sensitive by default, so a name matching neither member makes construction
          /// throw.
          /// </summary>
          Authors = 1,
          Transcriptionists = 2
        }
        #endregion

        #region フィールド
        /// <summary>
        /// Pooled users keyed by getKeyStr(); the dictionary uses the default case-sensitive
        /// comparer, while getLoUserProfile finds keys by a case-insensitive scan.
        /// </summary>
        private Dictionary<string,MTUserProfile> _hstUserProfilePool = new Dictionary<string,MTUserProfile>();
        /// <summary>
        /// Pooled groups keyed by getKeyStr(); users point at these entries only through the group
        /// name stored in clsUserIdentifier.strGroup.
        /// </summary>
        private Dictionary<string,MTGroupProfile> _hstGroupProfilePool = new Dictionary<string,MTGroupProfile>();
        private string _strTopGroupName;
        private ManagerType _enumManagerType;
        private MTRepositoryManager _clsRepository;
        /// <summary>
        /// Raised with one profile after a single add, update, delete or group exit, and with null
        /// after addLoProfile(List, true) has added at least one item.
        /// </summary>
        public event dlgChangeEventHandler evtChangeProfile;
        public delegate void dlgChangeEventHandler(MTUserManager sender, MTProfileClass n);
        /// <summary>
        /// Raised once per member user while a group update rewrites the members, with a running
        /// count that starts at 1.
        /// </summary>
        public event dlgWorkedCountHandler evtWorkedCount;
        public delegate void dlgWorkedCountHandler(MTUserManager sender, int iCount);
        /// <summary>
        /// Predicate type for getLoUserProfileList and getLoGroupProfileList; it receives every
        /// pooled entry and returns true to keep it.
        /// </summary>
        public delegate bool dlgSelectOpt(MTProfileClass n);
        #endregion

        #region プロパティ
        /// <summary>
        /// ユーザーのハッシュテーブル
        /// </summary>
        public Dictionary<string, MTUserProfile> hstUserProfilePool
        {
            get { return this._hstUserProfilePool; }
            // Replacing the dictionary swaps the pool that every other method reads and writes,
            // because they all go through the same field.
            set { this._hstUserProfilePool = value; }
        }
        /// <summary>
        /// グループのハッシュテーブル
        /// </summary>
        public Dictionary<string, MTGroupProfile> hstGroupProfilePool
        {
            get { return this._hstGroupProfilePool; }
            // Replacing this dictionary changes which groups addLoProfile(MTUserProfile, bool)
            // treats as existing; users whose group is missing from it are detached.
            set { this._hstGroupProfilePool = value; }
        }
        /// <summary>
        /// トップグループ名
        /// </summary>
        public string strTopGroupName
        {
            get { return this._strTopGroupName; }
        }
        /// <summary>
        /// MgrとAuthorマネージャの区別
        /// </summary>
        public ManagerType enumManagerType
        {
            get { return this._enumManagerType; }
        }
        /// <summary>
        /// リポジトリインスタンス
        /// </summary>
        public MTRepositoryManager clsRepository
        { get { return this._clsRepository; } }
        #endregion

        #region メソッド

        #region コンストラクタ
        /// <summary>
        ///  コンストラクタ インスタンスを生成しない
        /// </summary>
        private MTUserManager()
        {
        }

        /// <summary>
        ///  コンストラクタ 対象リストをプールに登録する
        /// </summary>
        /// <param name="strTopGroupName">トップグループ名</param>
        /// <param name="aryProfile">対象リストコレクションクラス</param>
        /// <param name="clsRepository">リポジトリクラス</param>
        public MTUserManager(string strTopGroupName, List<MTProfileClass> aryProfile, MTRepositoryManager clsRepository)
        {
            // The repository and the manager type must be set before the initial load, because
            // adding a user whose group is not pooled calls getRpoProfile with enumManagerType.
            this._clsRepository = clsRepository;
            this._strTopGroupName = strTopGroupName;
            this._enumManagerType = (ManagerType)Enum.Parse(typeof(ManagerType), strTopGroupName);
            // The initial load raises its bulk event before any caller can subscribe, so it
            // reaches no handler; MTRepositorySameIDException can still escape the constructor
            // after the pools have been filled.
            this.addLoProfile(aryProfile, true);
        }
        #endregion

        #region 一覧情報操作
        /// <summary>
        ///  リポジトリからのユーザー一覧とグループ一覧を１つづつ取得してユーザーハッシュにセットする
        /// </summary>
        /// <param name="aryAddUsers">登録リスト</param>
        /// <param name="isDoEvent">変更イベント使用フラグ</param>
        public void addLoProfile(List<MTProfileClass> aryAddUsers, bool isDoEvent)
        {
            // count is the number of items actually pooled; an item rejected with
            // ArgumentException is not counted.
            int   count  = 0;
            bool bRepositorySameIDFlag  = false;
            // Items are pooled in list order. A user whose group appears later in the list finds
            // that group missing, and addLoProfile(MTUserProfile, bool) then detaches the user
            // from it.
            foreach (MTProfileClass clsProfile in aryAddUsers)
            {
                // A duplicate group throws ArgumentException from addLoProfile(MTGroupProfile,
                // bool). That item is skipped silently and the rest of the list is still
                // processed.
                try
                {
                    if (clsProfile.isGroup())
                    {
                        // Events are suppressed per item so that listeners get a single bulk
                        // notification after the loop.
                        addLoProfile((MTGroupProfile)clsProfile, false);
                        count++;
                    }
                    else
                    {
                        // A false return means an old or new profile file with the same key was
                        // deleted. That user is still counted, and the whole batch is reported
                        // once all items are done.
                        if (addLoProfile((MTUserProfile)clsProfile, false) == false)
                        {
                            bRepositorySameIDFlag = true;
                        }
                        count++;
                    }
                }
                catch (ArgumentException)
                {

                }
            }
            // The bulk event, with a null profile, fires only when something was pooled and the
            // caller asked for events.
            if (0 < count)
            {
                if (isDoEvent)
                {
                    sendChangeDataEvent(null);
                }
            }
            // The exception is thrown after the pools and listeners have been updated, so callers
            // that catch it still see every pooled item.
            if (bRepositorySameIDFlag)
                throw new MTRepositorySameIDException();
        }

        /// <summary>
        /// オプションマネージャからユーザー情報を登録
        /// </summary>
        /// <param name="clsProfile">オプションマネージャ</param>
        public MTUserProfile addUserProfile(OptionManager clsProfile)
        {
            //対象ユーザープロファイルに変換する
            MTUserProfile clsUser = (MTUserProfile)MTRepositoryManager.convertRepoProfileToLoProfile(clsProfile, typeof(MTUserProfile));

            // 以前から同じキーがプールにあるか確認
            MTUserProfile clsOldUser = getLoUserProfile(clsUser.getKeyStr());
            // getLoUserProfile already returns null for Off entries, so any non-null result means
            // an active user whose key matches case-insensitively.
            if (clsOldUser != null && clsOldUser.intEnable != MTProfileClass.Enable.Off)// Off以外ならプールにある。
            {
                throw new ArgumentException("It is already in the UserPool", clsUser.getKeyStr());
            }

            // リポジトリに情報を登録
            string strWorkFile = clsProfile.GetProfileName();
            // strWorkFile was read before this call because clsProfile is passed by ref, and
            // GetProfileName() afterwards gives the stored profile's name used below.
            clsRepository.createUserProfile(ref clsProfile);

            if (clsRepository.emRepositoryType != RepositoryType.ODMS_Service)
            {
                //VersionUp情報取得用にファイル情報を引き継ぎ
                clsUser.strFileName = clsProfile.GetProfileName();
                // The timestamp comes from the file the repository just wrote, so it matches the
                // stored profile and not the temporary working copy.
                clsUser.dtFileDateTime = new System.IO.FileInfo(clsProfile.GetProfileName()).LastWriteTime;
                // the working copy it was made from (SCPProfile temp folder) is no longer needed
                OptionManager.DeleteFile(clsRepository.emRepositoryVer, clsRepository.RepositoryOrder, strWorkFile);
            }
            // ユーザー情報をプールに登録    
            clsUser.intEnable = MTProfileClass.Enable.On;
            // ユーザー情報に、グループ情報を格納
            clsUser.clsUserIdentifier.strGroup = clsUser.clsGroupIdentifier.strName;

            // Pools the user and raises a change event. If the user's group is not pooled, this
            // call also clears the group on the repository profile; its file-deletion result is
            // not checked here.
            this.addLoProfile(clsUser); //addLoProfile内でプーリング処理

            // The returned object is the same instance now held in the user pool.
            return clsUser;
        }

        /// <summary>
        /// オプションマネージャからグループ情報を登録
        /// </summary>
        /// <param name="clsProfile">オプションマネージャ</param>
        public MTGroupProfile addGroupProfile(OptionManager clsProfile)
        {
            //対象グループプロファイルに変換する
            MTGroupProfile clsGroup = (MTGroupProfile)MTRepositoryManager.convertRepoProfileToLoProfile(clsProfile, typeof(MTGroupProfile));

            // 以前から同じキーがプールにあるか確認
            MTGroupProfile clsOldGroup = getLoGroupProfile(clsGroup.getKeyStr());
            // getLoGroupProfile returns null for Off entries, so a non-null result is an active
            // group whose key matches case-insensitively.
            if (clsOldGroup != null && clsOldGroup.intEnable != MTProfileClass.Enable.Off)// Off以外ならプールにある。
            {
                throw new ArgumentException("It is already in the GroupPool", clsGroup.getKeyStr());
            }

            // リポジトリに情報を登録
            clsRepository.createGroupProfile(ref clsProfile);

            if (clsRepository.emRepositoryType != RepositoryType.ODMS_Service)
            {
                //VersionUp情報取得用にファイル情報を引き継ぎ
                clsGroup.strFileName = clsProfile.GetProfileName();
                System.IO.FileInfo clsInfo = new System.IO.FileInfo(clsProfile.GetProfileName());
                // The recorded file time is the stored group file's last write time.
                clsGroup.dtFileDateTime = clsInfo.LastWriteTime;
            }
            else
            {
                // With the service repository no file information is kept; instead the group's
                // login ID is set to its own name, as UpdateGroupProfile also does.
                clsGroup.clsUserIdentifier.strLoginID = clsGroup.clsGroupIdentifier.strName;
            }
            // グループ情報をプールに登録    
            clsGroup.intEnable = MTProfileClass.Enable.On;

            // The duplicate check above has already passed, so this call throws only if an active
            // group with the same key appeared in between.
            this.addLoProfile(clsGroup); //addLoProfile内でプーリング処理

            // The returned group is the pooled instance with Enable.On.
            return clsGroup;
        }

        /// <summary>
        ///  プールに格納されているユーザー一覧とグループ一覧を1つずつ削除済みにする
        ///  グループの場合であれば、グループに属するユーザー全てのグループをなしにする
        /// </summary>
        /// <param name="aryDeleteUsers">削除リスト</param>
        public void deleteLoProfile(List<MTProfileClass> aryDeleteUsers)
        {
            // Each group's members are detached before the group leaves the pool, because
            // membership is matched by name against the group key.
            List<MTUserProfile> aryDelUser;
            foreach (MTProfileClass pfile in aryDeleteUsers)
            {
                //グループ削除の場合であれば、
                if (pfile.isGroup())
                {
                    // グループ配下のプロファイルを取出し、グループなしに変更
                    string strProfileKey = pfile.getKeyStr();
                    // Members are users that are Enable.On and whose strGroup equals the group key
                    // exactly, with case-sensitive string equality.
                    aryDelUser = getLoUserProfileList(delegate(MTProfileClass n) { return dlgSelOpt_BelongsGroup(n, strProfileKey); });
                    foreach (MTUserProfile cfile in aryDelUser)
                    {
                        // exitFromGroup rewrites each member's repository profile and clears its
                        // local group fields, raising one change event per member.
                        exitFromGroup(cfile);
                    }
                    // Removes the group only from the pool and marks it Off; this list overload
                    // makes no repository delete call.
                    deleteLoProfile((MTGroupProfile)pfile);
                }
                else
                {
                    // Users are marked Off and removed from the pool, raising one change event
                    // each.
                    deleteLoProfile((MTUserProfile)pfile);
                }
            }

        }

        /// <summary>
        /// 更新をした場合に、ハッシュテーブルの情報を更新
        /// </summary>
        /// <param name="aryUpdateUsers">更新リスト</param>
        public void updateLoProfile(List<MTProfileClass> aryUpdateUsers)
        {
            // Entries are overwritten or added under their exact key, without a case-insensitive
            // match, repository call or change event.
            foreach (MTProfileClass clsProfile in aryUpdateUsers)
            {
                if (clsProfile.isGroup())
                {
                    this._hstGroupProfilePool[clsProfile.getKeyStr()] = (MTGroupProfile)clsProfile;
                }
                else
                {
                    this._hstUserProfilePool[clsProfile.getKeyStr()] = (MTUserProfile)clsProfile;
                }
            }
        }
        #endregion

        #region リポジトリ情報操作
        /// <summary>
        /// ユーザー情報を削除する
        /// </summary>
        /// <param name="clsProfile">削除対象ユーザー情報</param>
        public void deleteProfile(MTUserProfile clsProfile)
        {
            //enumManagerTypeで区別しているのは、データベースから消すテーブルを分けるため
            clsRepository.deleteProfile(clsProfile, this.enumManagerType);
            // The repository delete runs first; if it throws, the pool keeps the user unchanged.
            deleteLoProfile(clsProfile);
        }

        /// <summary>
        /// グループ情報を削除する
        /// </summary>
        /// <param name="clsProfile">削除対象グループ情報</param>
        public void deleteProfile(MTGroupProfile clsProfile)
        {
            // グループ配下のプロファイルを取出し、グループなしに変更
            string strProfileKey = clsProfile.getKeyStr();
            // Members are detached in the repository and in the pool before the group itself is
            // deleted, so none of them is left pointing at a missing group name.
            List<MTUserProfile> aryDelUser = getLoUserProfileList(delegate(MTProfileClass n) { return dlgSelOpt_BelongsGroup(n, strProfileKey); });
            foreach (MTUserProfile cfile in aryDelUser)
            {
                exitFromGroup(cfile);
            }
            //リポジトリ内削除処理
            clsRepository.deleteProfile(clsProfile, this.enumManagerType);
            //プールからの削除処理
            deleteLoProfile(clsProfile);
        }
        #endregion

        #region ユーザー移動

       /// <summary>
        /// 指定ユーザーを指定グループに移動
        /// </summary>
        /// <param name="strTopGroupName">対象トップグループ名</param>
        /// <param name="strTargetGroup">所属先グループ名</param>
        /// <param name="clsProfile">移動先プロファイル</param>
        /// <param name="blnReplaceFlag">同一OPTION項目の上書き(差分しか上書きしない)</param>
       public void moveToGroup(string strTopGroupName, string strTargetGroup, MTUserProfile clsProfile, bool blnReplaceFlag)
        {
            // 変更前のプロファイルを取得
            MTUserProfile clsOldProfile ;
            // Stays null when no active group matches strTargetGroup; getProfile then returns null
            // for it.
            MTGroupProfile clsGroupProfile;

            //対象ユーザーのオプションマネージャ取り出し
            OptionManager cloOP = getProfile(clsProfile,false);

            // 配属の予定のグループのオプションマネージャを取り出し
            clsGroupProfile  = getLoGroupProfile(strTargetGroup);
            // A null option manager here is passed on to UpdateUserProfileFromGroupChange, the
            // same value that exitFromGroup passes when it removes a user's group.
            OptionManager cloNewGroupOP = getProfile(clsGroupProfile,false);

            // グループ変更に合わせてユーザーのオプションを更新
            cloOP = MTRepositoryManager.UpdateUserProfileFromGroupChange(cloNewGroupOP, cloOP, blnReplaceFlag);

            // Only the service repository calls SetUserProfileToRS, after which it removes the
            // group profile file read above from the local disk if it exists.
            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                clsRepository.SetUserProfileToRS(clsProfile.getKeyStr());
                if (cloNewGroupOP != null)
                {
                    string strGroupPath = cloNewGroupOP.GetProfileName();
                    #region 削除処理追加
                    if (System.IO.File.Exists(strGroupPath))
                    {
                        System.IO.File.Delete(strGroupPath);    //転送後に削除する
                    }
                    #endregion
                }
            }

            // ユーザー情報プロファイルを退避して、現状の配属XMLを消す処理の準備
            clsOldProfile = getLoUserProfile(clsProfile.getKeyStr());
            // Requires the user to be active in the pool: getLoUserProfile returns null otherwise,
            // and this dereference would then throw.
            string strUserName = clsOldProfile.getKeyStr();

            // 現状の配属XMLを消す処理
            clsRepository.deleteGroupXUpdateXML(strTopGroupName, strUserName, string.Empty, MTProfileClass.Type.User);

            // 配信予約から、現状プロファイルが対象になっている箇所を回収して、誤配信を防止
            // MTPackageManagerを継承したクラスで処理が切り分けられているので
            // 継承したクラスのポインタを作って処理で分岐する
            MTPackageManager clsManager;
            // Publish entries naming this user are removed from the firmware manager and then the
            // software manager, so nothing queued under the old group reaches the user.
            clsManager = clsRepository.clsMTFirmwareManager;
            clsManager.deletePublishGroup(strTopGroupName, strUserName);

            // MTSoftwareManager、MTFirmwareManager
            clsManager = clsRepository.clsMTSoftwareManager;
            clsManager.deletePublishGroup(strTopGroupName, strUserName);

            // ユーザー情報のグループを出力先のグループにする。
            clsOldProfile.clsUserIdentifier.strGroup = strTargetGroup;

            // 新たな配属XMLを配置する。
            // バージョンタイプが指定されていない場合に配置する。
            if (String.IsNullOrEmpty(clsProfile.clsUserIdentifier.strModuleVersion))
            {
               // New publish entries under the target group are added only for users without a
               // module version; users with one get no publish entries for the new group.
               clsManager = clsRepository.clsMTSoftwareManager;
               clsManager.addPublishGroup(strTopGroupName, strTargetGroup, clsProfile.getKeyStr());
               clsManager = clsRepository.clsMTFirmwareManager;
               clsManager.addPublishGroup(strTopGroupName, strTargetGroup, clsProfile.getKeyStr());
            }

            // Assignment XML is recreated for both managers in every case, whether or not publish
            // entries were added above.
            clsRepository.createGroupXUpdateXML(strTopGroupName, clsOldProfile.getKeyStr(), clsRepository.clsMTSoftwareManager);
            clsRepository.createGroupXUpdateXML(strTopGroupName, clsOldProfile.getKeyStr(), clsRepository.clsMTFirmwareManager);

            // 変更イベントを起こす
            sendChangeDataEvent(clsOldProfile);
        }
        #endregion

        #region UserProfile取得系

        /// <summary>
        /// ユーザーKeyを指定し、ユーザープロファイルを返す
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public MTUserProfile getLoUserProfile(string strKey)
        {
            MTUserProfile clsProfile;
            bool isExists = false;
            // An empty pool gives null before the key is touched; with a non-empty pool a null key
            // throws on ToUpper().
            if (this.hstUserProfilePool.Count == 0)
                return null;
            // ユーザー名を大文字小文字の区別なく検索
            foreach (string strItem in this.hstUserProfilePool.Keys)
            {
                // Linear scan comparing upper-cased keys, so "alice" finds the pooled key "Alice".
                // When two keys differ only by case, the one enumerated first wins.
                if (string.Compare(strItem.ToUpper(), strKey.ToUpper()) == 0)
                {
                    isExists = true;
                    // The stored spelling of the key replaces the caller's so that the indexer
                    // below, which is case-sensitive, finds the entry.
                    strKey = strItem;
                    break;
                }
            }
            if (!isExists) return null;
            // Entries marked Off stay invisible to lookups even if they are still in the
            // dictionary.
            clsProfile = this.hstUserProfilePool[strKey];
            //削除済みの場合はnullを返す
            if (clsProfile.intEnable == MTProfileClass.Enable.Off)
                return null;
            return clsProfile;
        }
        
        /// <summary>
        /// デリゲートを渡して、渡されたデリゲートで
        /// UserProfileだけをふるいにかけてリストにして返す
        /// </summary>
        /// <param name="dlgSelectOption"></param>
        /// <returns></returns>
        public List<MTUserProfile> getLoUserProfileList(dlgSelectOpt dlgSelectOption)
        {
            // 戻り値用配列初期化
            List<MTUserProfile> aryUserProfiles = new List<MTUserProfile>();
            //戻り値がtrueの場合のみ結果を配列に入れる
            foreach (MTUserProfile aryUserProfile in hstUserProfilePool.Values)
            {
                // The predicate sees every pooled entry, including Off ones; dlgSelOpt_All and the
                // filters built on it drop those, while dlgSelOpt_True_All keeps them.
                if (dlgSelectOption.Invoke(aryUserProfile))
                {
                    aryUserProfiles.Add(aryUserProfile);
                }
            }
            return aryUserProfiles;
        }
        #endregion

        #region GroupProfile取得系

        /// <summary>
        ///  グループKeyを指定し、グループプロファイルを返す
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public MTGroupProfile getLoGroupProfile(string strKey)
        {
            MTGroupProfile clsProfile;
            // グループ一致フラグ
            bool tIsExists = false;
            // Same lookup as getLoUserProfile: null on an empty pool, otherwise a case-insensitive
            // scan over the keys.
            if (this._hstGroupProfilePool.Count == 0)
                return null;
            // グループ名を大文字小文字の区別なく検索
            foreach (string strItem in this._hstGroupProfilePool.Keys)
            {
                if (String.Compare(strItem.ToUpper(), strKey.ToUpper()) == 0)
                {
                    tIsExists = true;
                    strKey = strItem;
                    break;
                }
            }
            if (!tIsExists) return null;
            // The stored key spelling found by the scan is used for the case-sensitive indexer.
            clsProfile = this._hstGroupProfilePool[strKey];
            // Groups marked Off are treated as absent, which lets addGroupProfile and
            // UpdateGroupProfile reuse their names.
            if (clsProfile.intEnable == MTProfileClass.Enable.Off)
                return null;
            return clsProfile;
        }

        /// <summary>
        /// デリゲートを渡して、渡されたデリゲートで
        /// GroupProfileだけをふるいにかけてリストにして返す
        /// </summary>
        /// <param name="dlgSelectOption"></param>
        /// <returns></returns>
        public List<MTGroupProfile> getLoGroupProfileList(dlgSelectOpt dlgSelectOption)
        {
            // 戻り値用配列初期化
            List<MTGroupProfile> aryGroupProfiles = new List<MTGroupProfile>();
            //戻り値がtrueの場合のみ結果を配列に入れる
            foreach (MTGroupProfile aryGroupProfile in hstGroupProfilePool.Values)
            {
                // As with users, filtering of Off entries is left entirely to the predicate.
                if (dlgSelectOption.Invoke(aryGroupProfile))
                {
                    aryGroupProfiles.Add(aryGroupProfile);
                }
            }
            return aryGroupProfiles;
        }
        #endregion

        #region オプションマネージャの取得系

        /// <summary>
        ///  空のOptionMangerを返す
        /// </summary>
        public OptionManager getDefaultProfile(string strKeyGroupName, MTProfileClass.Type enumType, out string strProfileName)
        {
            UserType enumUserType;
            // Authors maps to UserType.Author; every other manager type, which here means
            // Transcriptionists, maps to UserType.Transcriptionist.
            if (this.enumManagerType == ManagerType.Authors)
                enumUserType = UserType.Author;
            else
                enumUserType = UserType.Transcriptionist;

            UserManagementCategory emCategory;
            // Any type other than Group is handled as User.
            if (enumType == MTProfileClass.Type.Group)
                emCategory = UserManagementCategory.Group;
            else
                emCategory = UserManagementCategory.User;

            //リポジトリからプロファイルを取得
            OptionManager cloOptMan = null;
            // The repository assigns strProfileName even if the call fails, so the out value is
            // set when the exception below is thrown.
            Return emReturn = clsRepository.CreateOptionManager(emCategory, enumUserType, out strProfileName, strKeyGroupName, out cloOptMan);

            if (emReturn != Return.retSuccess)
            {
                // Any result other than retSuccess becomes an exception carrying the result code,
                // the category, the user type and the group name.
                throw new OptionManagerInitializeException(emReturn, emCategory, enumUserType, strKeyGroupName);
            }

            return cloOptMan;
        }

        /// <summary>
        /// Builds an option manager copied from an existing profile. strSrcName fills the
        /// group-name argument for groups or the user-name argument for users, and the other
        /// argument stays "". For example, Group with "G1" passes ("G1", "").
        /// </summary>
        public OptionManager getCopyProfile(string strKeyGroupName, MTProfileClass.Type enumType, out string strProfileName, string strSrcName)
        {
            string strGroupName2 = "";
            string strUserName = "";
            UserType enumUserType;
            // Same mapping of manager type to user type as getDefaultProfile.
            if (this.enumManagerType == ManagerType.Authors)
                enumUserType = UserType.Author;
            else
                enumUserType = UserType.Transcriptionist;

            UserManagementCategory emCategory;
            if (enumType == MTProfileClass.Type.Group)
            {
                emCategory = UserManagementCategory.Group;
                strGroupName2 = strSrcName;
            }
            else
            {
                emCategory = UserManagementCategory.User;
                strUserName = strSrcName;
            }

            //リポジトリからプロファイルを取得
            OptionManager cloOptMan = null;
            Return emReturn = clsRepository.CreateOptionManager(emCategory, enumUserType, out strProfileName,
                                            strKeyGroupName, strGroupName2, strUserName, out cloOptMan);

            if (emReturn != Return.retSuccess)
            {
                // The failure exception reports the key group name but not strSrcName.
                throw new OptionManagerInitializeException(emReturn, emCategory, enumUserType, strKeyGroupName);
            }

            return cloOptMan;
        }


        /// <summary>
        /// 登録・編集のために使う、ユーザー情報またはグループ情報が紐づくオプションマネージャを返却
        /// </summary>
        /// <param name="clsProfile"></param>
        public OptionManager getProfile(MTProfileClass clsProfile, bool bWithLock)
        {
            // A null profile gives null without a repository call; moveToGroup relies on this when
            // the target group is not found.
            if (clsProfile == null)
            {
                return null;
            }

            // bWithLock is passed through to the repository.
            return clsRepository.getRpoProfile(enumManagerType, clsProfile, bWithLock);
        }

        #endregion

        #region 情報更新系

        /// <summary>
        /// 引数に渡されたユーザー名、グループ名を元にリポジトリ情報とリプール情報の変更
        /// </summary>
        /// <param name="clsLoProfile"></param>
        /// <param name="clsRepoProfile"></param>
        /// <param name="clsRepoOldProfile"></param>
        /// <returns></returns>
        public MTUserProfile updateProfile(MTUserProfile clsLoProfile, OptionManager clsRepoProfile, OptionManager clsRepoOldProfile)
        {
            //引数で渡されたクラス情報を元に、変換してユーザー情報として使う値が保管されたクラスを生成
            MTUserProfile clsNewLoProfile = (MTUserProfile)MTRepositoryManager.convertRepoProfileToLoProfile(clsRepoProfile, typeof(MTUserProfile));
            //新規と旧ユーザー名が一致する場合
            if (clsLoProfile.getKeyStr() == clsNewLoProfile.getKeyStr())
            {
                // This branch is reached only when the old and new keys are equal including case.
                // The pool entry is replaced in place, and the service repository is told about it
                // first.
                if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    clsRepository.SetUserProfileToRS(clsNewLoProfile.getKeyStr());
                }
                //プール情報を書き換える
                this._hstUserProfilePool[clsNewLoProfile.getKeyStr()] = clsNewLoProfile;
                // Listeners receive the new instance, not the one passed in as clsLoProfile.
                sendChangeDataEvent(clsNewLoProfile);
            }
            else
            {
                // Case-only renames such as "bob" to "Bob" skip the duplicate check, because the
                // case-insensitive lookup would only find the user being renamed.
                if (String.Compare(clsLoProfile.getKeyStr(), clsNewLoProfile.getKeyStr(), true) != 0)
                {
                    if (getLoUserProfile(clsNewLoProfile.getKeyStr()) != null)
                    {
                        // プールに存在する場合は重複エラー
                        throw new ArgumentException("It is already in the UserPool", clsNewLoProfile.getKeyStr());
                    }
                }

                // In this overload the repository rename runs only for the service repository;
                // other repository types only get the pool changes below.
                if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    // clsRepoProfile is passed by ref, so the rename can replace the option
                    // manager the caller holds.
                    clsRepository.renameProfile(clsLoProfile, clsNewLoProfile, ref clsRepoProfile, this.enumManagerType);

                    // RealServerの方変更処理
                    if (clsRepoOldProfile != null)
                    {
                        // With an old profile, the RS entry under the old key is set again; with
                        // none it is deleted under the old key.
                        clsRepository.SetUserProfileToRS(clsLoProfile.getKeyStr());
                    }
                    else
                    {
                        clsRepository.DeleteUserProfileInRS(clsLoProfile.getKeyStr());
                    }

                }

                //（変更前のユーザー名で）もともと持っていたプロファイルの情報を削除して
                deleteLoProfile(clsLoProfile);
                //（変更後のユーザー名で）新たにプロファイルを再登録
                addLoProfile(clsNewLoProfile);
            }
            // In the rename branch two change events have fired: one for the removed old key and
            // one for the newly pooled profile.
            return clsNewLoProfile;
        }

        /// <summary>
        /// 引数に渡されたユーザー名、グループ名を元にリポジトリ情報とリプール情報の変更
        /// </summary>
        /// <param name="clsLoProfile"></param>
        /// <param name="clsRepoProfile"></param>
        /// <returns></returns>
        public MTUserProfile updateProfile(MTUserProfile clsLoProfile, OptionManager clsRepoProfile)
        {
            //引数で渡されたクラス情報を元に、変換してユーザー情報として使う値が保管されたクラスを生成
            MTUserProfile clsNewLoProfile = (MTUserProfile)MTRepositoryManager.convertRepoProfileToLoProfile(clsRepoProfile, typeof(MTUserProfile));
            //新規と旧ユーザー名が一致する場合
            if (clsLoProfile.getKeyStr() == clsNewLoProfile.getKeyStr())
            {
                // Same-key handling matches the three-argument overload: optional service update,
                // in-place replacement and one change event.
                if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    clsRepository.SetUserProfileToRS(clsNewLoProfile.getKeyStr());
                }
                //プール情報を書き換える
                this._hstUserProfilePool[clsNewLoProfile.getKeyStr()] = clsNewLoProfile;
                sendChangeDataEvent(clsNewLoProfile);
            }
            else
            {
                if (String.Compare(clsLoProfile.getKeyStr(), clsNewLoProfile.getKeyStr(), true) != 0)
                {
                    // The duplicate check runs only for renames that are not case-only.
                    if (getLoUserProfile(clsNewLoProfile.getKeyStr()) != null)
                    {
                        // プールに存在する場合は重複エラー
                        throw new ArgumentException("It is already in the UserPool", clsNewLoProfile.getKeyStr());
                    }
                }

                // Unlike the three-argument overload, this one renames in the repository for every
                // repository type and makes no RS calls in the rename branch.
                clsRepository.renameProfile(clsLoProfile, clsNewLoProfile, ref clsRepoProfile, this.enumManagerType);

                //（変更前のユーザー名で）もともと持っていたプロファイルの情報を削除して
                deleteLoProfile(clsLoProfile);
                //（変更後のユーザー名で）新たにプロファイルを再登録
                addLoProfile(clsNewLoProfile);
            }
            return clsNewLoProfile;
        }
        /// <summary>
        /// グループのプロファイルを更新する
        /// </summary>
        /// <param name="clsLoProfile"></param>
        /// <param name="clsRepoProfile"></param>
        /// <returns></returns>
        public MTGroupProfile UpdateGroupProfile(MTGroupProfile clsLoProfile, OptionManager clsRepoProfile, Hashtable tblGroupApply)
        {
            // Passes the caller's apply table and always sets isGroupReplace true.
            return UpdateGroupProfile(clsLoProfile, clsRepoProfile, tblGroupApply, true, false);
        }

        /// <summary>
        /// グループのプロファイルを更新する (Group名変更用)
        /// </summary>
        /// <param name="clsLoProfile"></param>
        /// <param name="clsRepoProfile"></param>
        /// <returns></returns>
        public MTGroupProfile UpdateGroupProfile(MTGroupProfile clsLoProfile, OptionManager clsRepoProfile)
        {
            // Used for renames: an empty apply table and isGroupReplace false.
            return UpdateGroupProfile(clsLoProfile, clsRepoProfile, new Hashtable(), false, false);
        }

        /// <summary>
        /// グループのプロファイルを更新する (Group移動用Group更新用)
        /// </summary>
        /// <param name="clsLoProfile"></param>
        /// <param name="clsRepoProfile"></param>
        /// <returns></returns>
        public MTGroupProfile UpdateGroupProfile(MTGroupProfile clsLoProfile, OptionManager clsRepoProfile, bool isGroupReplace)
        {
            // Passes an empty apply table and the caller's isGroupReplace.
            return UpdateGroupProfile(clsLoProfile, clsRepoProfile, new Hashtable(), isGroupReplace, true);
        }

        /// <summary>
        /// Applies an edited group profile: members of the old name get the group settings written
        /// to their repository profiles and are relabeled. The group profile is then saved, and the
        /// group is either renamed or replaced in the pool.
        /// </summary>
        private MTGroupProfile UpdateGroupProfile(MTGroupProfile clsLoProfile, OptionManager clsRepoProfile, Hashtable tblGroupApply, bool isGroupReplace, bool isGroupMove)
        {
            string strOldGroupName;
            string strNewGroupName;
            //引数で渡されたクラス情報を元に、変換してグループ情報として使う値が保管されたクラスを生成
            MTGroupProfile clsNewLoProfile = (MTGroupProfile)MTRepositoryManager.convertRepoProfileToLoProfile(clsRepoProfile, typeof(MTGroupProfile));

            strOldGroupName = clsLoProfile.getKeyStr();
            strNewGroupName = clsNewLoProfile.getKeyStr();
            

            // Renames that differ only in case skip the duplicate check.
            if (String.Compare(strOldGroupName, strNewGroupName, true) != 0)
            {
                if (getLoGroupProfile(clsNewLoProfile.getKeyStr()) != null)
                {
                    // プールに存在する場合は重複エラー
                    throw new ArgumentException("It is already in the GroupPool", clsNewLoProfile.getKeyStr());
                }
            }

            // 所属ユーザーを取得する
            List<MTUserProfile> aryUserProfile = getLoUserProfileList(delegate(MTProfileClass n) { return dlgSelOpt_BelongsGroup(n, strOldGroupName); });
            int count = 0;
            // Members are found under the old name before any relabeling, so every active member
            // is processed once.
            foreach (MTUserProfile clsUserProfile in aryUserProfile)
            {
                // ユーザー情報からリポジトリ情報を取ってくる
                OptionManager clsUserOptMan = this.clsRepository.getRpoProfile(enumManagerType, clsUserProfile, false);

                // グループ情報を反映
                clsUserOptMan = MTRepositoryManager.UpdateUserProfileFromGroupEdit(clsRepoProfile, clsUserOptMan, tblGroupApply, isGroupReplace);

                // ユーザー情報を更新
                clsRepository.createUserProfile(ref clsUserOptMan);

                //グループ名を変更
                clsUserProfile.clsUserIdentifier.strGroup = strNewGroupName;
                count++;
                // For three members, listeners receive counts 1, 2 and 3 in that order.
                sendWorkedCountEvent(count);
            }

            // The group's device transfer entries are cleared and the profile saved only after all
            // members have been rewritten from it.
            clsRepoProfile.ClearAllDeviceTransfer();
            clsRepoProfile.Save();
            
            // グループ情報を更新
            if (strOldGroupName != strNewGroupName)
            {
                // This branch runs for any difference, case included, because the comparison above
                // it is case-sensitive; members already carry the new name when the group is
                // re-pooled.
                clsRepository.renameProfile(clsLoProfile, clsNewLoProfile, ref clsRepoProfile, this.enumManagerType);
                deleteLoProfile(clsLoProfile);
                addLoProfile(clsNewLoProfile);
            }
            else
            {
                // For the service repository the new group is sent with SetGroupProfileToRS, then
                // its login ID is set to the group name, as in addGroupProfile.
                if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                {
                    clsRepository.SetGroupProfileToRS(clsNewLoProfile.getKeyStr());
                    clsNewLoProfile.clsUserIdentifier.strLoginID = clsNewLoProfile.clsGroupIdentifier.strName;

                }
                // The pooled group is replaced by the new instance and one change event reports
                // it.
                this._hstGroupProfilePool[strNewGroupName] = clsNewLoProfile;
                sendChangeDataEvent(clsNewLoProfile);
            }
            return clsNewLoProfile;
        }
        #endregion

        #region 閉じる（初期化）
        /// <summary>
        /// アプリ側のプロファイルの情報を全て破棄する。
        /// </summary>
        public void initProfile()
        {
            // Both pools are emptied with no events and no repository calls.
            this._hstGroupProfilePool.Clear();
            this._hstUserProfilePool.Clear();
        }
        #endregion

        #region デリゲート絞込み系(何がしたいかで命名)　

        /// <summary>
        /// (団体共通で使う) デリゲート処理項目、nullでなければすべて対象
        ///  引数の中身はなんにも弄らないででOK
        /// </summary>
        public static bool dlgSelOpt_True_All(MTProfileClass n)
        {
            // Selects every non-null entry, including those marked Off.
            if (n == null) { return false; }
            return true;
        }

        /// <summary>
        /// (団体共通で使う) デリゲート処理項目、引数の有効フラグに従って、最初に切る
        ///  引数の中身はなんにも弄らないででOK
        /// </summary>
        public static bool dlgSelOpt_All(MTProfileClass n)
        {
            // Only entries with Enable.On pass; a null argument throws on the property access.
            if (n.intEnable == MTProfileClass.Enable.On)
                return true;
            return false;
        }

        /// <summary>
        /// デリゲート処理項目 ユーザー情報取得に使い、グループに所属していないユーザーを取得
        ///  引数の中身はなんにも弄らないででOK
        /// </summary>
        public static bool dlgSelOpt_NotBelongGroup(MTProfileClass n)
        {
            //有効フラグを走らせる
            if (!dlgSelOpt_All(n)) { return false; }
            // 渡されたプロファイルクラスの中に、所属グループ名がなければtrue
            if (string.IsNullOrEmpty(n.clsUserIdentifier.strGroup))
            {
                // Both null and empty group names count as no group.
                return true;
            }
            return false;
        }

        /// <summary>
        /// デリゲート処理項目 ユーザー情報取得に使い、指定グループに所属するユーザー取得
        /// </summary>
        public static bool dlgSelOpt_BelongsGroup(MTProfileClass n, string strGroupName)
        {
            //有効フラグを走らせる
            if (!dlgSelOpt_All(n)) { return false; }
            // 渡されたプロファイルクラスの中のユーザー情報が、渡されたグループ情報と一致していたらtrue
            if (n.clsUserIdentifier.strGroup == strGroupName)
            {
                // Ordinal, case-sensitive match, so a user in "Sales" is not selected for "SALES".
                return true;
            }

            return false;
        }

        /// <summary>
        /// convertを呼び出すデリゲートの型通りの無名関数的な
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static MTProfileClass dlgConvertListToProf(object n)
        {
            // A plain cast; an object that is not a MTProfileClass throws InvalidCastException.
            return (MTProfileClass)n;
        }

        /// <summary>
        /// 変更時のイベントを実行する
        /// </summary>
        /// <param name="n"></param>
        public void sendChangeDataEvent(MTProfileClass n)
        {
            // With no subscribers nothing happens; a null n is how bulk loads are reported.
            if (evtChangeProfile != null)
            {
                evtChangeProfile(this, n);
            }
        }

        /// <summary>
        /// 処理件数のイベントを実行する
        /// </summary>
        /// <param name="iCount"></param>
        public void sendWorkedCountEvent(int iCount)
        {
            if (evtWorkedCount != null)
            {
                // Handlers run synchronously inside the group update loop.
                evtWorkedCount(this, iCount);
            }
        }

        #endregion

        #region プール操作
        /// <summary>
        ///  ハッシュにユーザー一覧を追加する。
        /// </summary>
        /// <param name="clsProfile">追加データ</param>
        protected void addLoProfile(MTUserProfile clsProfile)
        {
            // The boolean result, which reports a deleted duplicate file, is discarded here.
            addLoProfile(clsProfile, true);
        }
        /// <summary>
        /// Pools one user and returns false when a profile file was deleted because of a key
        /// collision, true otherwise.
        /// </summary>
        protected bool addLoProfile(MTUserProfile clsProfile, bool isDoEvent)
        {
            bool bRet = true;
            // A user whose group name is not an exact key in the group pool is detached: the
            // repository profile loses its group settings and the local group fields are cleared.
            if (!String.IsNullOrEmpty(clsProfile.clsUserIdentifier.strGroup))
            {
                if (!this._hstGroupProfilePool.ContainsKey(clsProfile.clsUserIdentifier.strGroup))
                {
                    OptionManager clsOptMan;

                    clsOptMan = clsRepository.getRpoProfile(enumManagerType, clsProfile, false);
                    // Passing null as the group strips the group-derived options from the user's
                    // repository profile, the same call exitFromGroup makes.
                    MTRepositoryManager.UpdateUserProfileFromGroupChange(null, clsOptMan, false);
                    clsProfile.clsUserIdentifier.strGroup = string.Empty;
                    clsProfile.clsGroupIdentifier.strName = string.Empty;
                    clsProfile.clsGroupIdentifier.strNotes = string.Empty;

                    if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                    {
                        // The service repository is told about the detached user by login ID.
                        clsRepository.SetUserProfileToRS(clsProfile.clsUserIdentifier.strLoginID);
                    }
                }
            }
            // 同一ユーザーチェック
            string strKey = clsProfile.getKeyStr();
            if (this._hstUserProfilePool.ContainsKey(strKey))
            {
                // ファイル名が違う場合はユーザー名変更の構え
                string strFileName = System.IO.Path.GetFileNameWithoutExtension(clsProfile.strFileName);
                // Keeps the incoming profile only when its file name without extension equals the
                // key, ignoring case. For key "Bob", "C:\a\bob.xml" replaces the entry, while
                // "C:\a\Bob2.xml" is rejected.
                if (String.Compare(strFileName, strKey, true) == 0)
                {
                    MTUserProfile clsOldUser = this._hstUserProfilePool[strKey];
                    // When the replacing profile comes from a different file than the pooled one,
                    // the old file is deleted, and a successful delete makes the result false.
                    if (String.Compare(clsOldUser.strFileName, clsProfile.strFileName, true) != 0)
                    {
                        if (OptionManager.DeleteFile(clsRepository.emRepositoryVer, clsRepository.RepositoryOrder, clsOldUser.strFileName))
                        {
                            bRet = false;
                        }
                    }

                    this._hstUserProfilePool[strKey] = clsProfile;
                }
                else
                {
                    // The incoming profile is not pooled and its own file is deleted; a successful
                    // delete makes the result false.
                    if (OptionManager.DeleteFile(clsRepository.emRepositoryVer, clsRepository.RepositoryOrder, clsProfile.strFileName))
                    {
                        bRet = false;
                    }
                }
            }
            else
            {
                this._hstUserProfilePool[strKey] = clsProfile;
            }

            // Per-item events are skipped when called from the list overload, which raises one
            // bulk event instead.
            if (isDoEvent)
            {
                sendChangeDataEvent(clsProfile);
            }

            // addLoProfile(List, bool) turns a false result into MTRepositorySameIDException after
            // the loop.
            return bRet;
        }

        /// <summary>
        ///  ハッシュにグループ一覧を追加する。
        /// </summary>
        /// <param name="clsProfile">追加データ</param>
        protected void addLoProfile(MTGroupProfile clsProfile)
        {
            addLoProfile(clsProfile, true);
        }
        protected void addLoProfile(MTGroupProfile clsProfile, bool isDoEvent)
        {
            // The duplicate check is case-insensitive and ignores Off entries, so it throws only
            // for an active group with a matching key.
            MTGroupProfile clsOldGroup = getLoGroupProfile(clsProfile.getKeyStr());
            if (clsOldGroup != null && clsOldGroup.intEnable != MTProfileClass.Enable.Off)// Off以外の場合はダブっている
            {
                throw new ArgumentException("It is already in the GroupPool", clsProfile.getKeyStr());
            }
            
            try
            {
                // Add uses the exact key. It can still collide with an Off entry under that key,
                // which the lookup above ignored.
                hstGroupProfilePool.Add(clsProfile.getKeyStr(), clsProfile);
            }
            catch (ArgumentException)// 動作来ない想定、とりあえず保険
            {
                // A colliding entry is overwritten, which replaces an Off group of the same key
                // with the new one.
                this._hstGroupProfilePool[clsProfile.getKeyStr()] = clsProfile;
            }

            if (isDoEvent)
            {
                // As with users, callers that batch additions pass false and raise a bulk event
                // themselves.
                sendChangeDataEvent(clsProfile);
            }
        }
        
        /// <summary>
        ///  ハッシュからユーザー一覧を削除する。削除した場合は「削除ずみ」としてマークをつける
        /// </summary>
        /// <param name="clsProfile">削除データ</param>
        protected void deleteLoProfile(MTUserProfile clsProfile)
        {
            // The pooled instance is marked Off so any code still holding a reference to it sees
            // it as deleted.
            MTUserProfile clsOldUser = getLoUserProfile(clsProfile.getKeyStr());
            if (clsOldUser != null)
            {
                clsOldUser.intEnable = MTProfileClass.Enable.Off;// OFFにする 完全に消すのはリポのメソッド
            }
            // Removal uses the exact key of the argument, while the lookup above matches
            // case-insensitively.
            if (this._hstUserProfilePool.ContainsKey(clsProfile.getKeyStr()))
            {
                this._hstUserProfilePool.Remove(clsProfile.getKeyStr());
            }
            // The event fires even when no matching user was pooled.
            sendChangeDataEvent(clsProfile);
        }

        /// <summary>
        ///  ハッシュからグループ一覧を削除する。削除した場合は「削除ずみ」としてマークをつける
        /// </summary>
        /// <param name="clsProfile">削除データ</param>
        protected void deleteLoProfile(MTGroupProfile clsProfile)
        {
            // Only an active match is marked Off and removed; unlike the user version, nothing is
            // removed when the lookup finds no active group.
            MTGroupProfile clsOldUser = getLoGroupProfile(clsProfile.getKeyStr());
            if (clsOldUser != null)
            {
                clsOldUser.intEnable = MTProfileClass.Enable.Off;// OFFにする 完全に消すのはリポのメソッド
                if (this._hstGroupProfilePool.ContainsKey(clsProfile.getKeyStr()))
                {
                    this._hstGroupProfilePool.Remove(clsProfile.getKeyStr());
                }
            }
            // The event fires whether or not a group was removed.
            sendChangeDataEvent(clsProfile);
        }

        /// <summary>
        ///  指定ユーザーを指定グループ(なし)に移動
        /// </summary>
        /// <param name="clsProfile">対象ユーザーのプロファイル</param>
        protected void exitFromGroup(MTUserProfile clsProfile)
        {
            // Expects the user to be active in the pool; clsOldUser is dereferenced below without
            // a null check.
            MTUserProfile clsOldUser = getLoUserProfile(clsProfile.getKeyStr());
            OptionManager clsOptMan = clsRepository.getRpoProfile(enumManagerType, clsOldUser, false);
            // A null group strips the group-derived options from the user's repository profile.
            MTRepositoryManager.UpdateUserProfileFromGroupChange(null, clsOptMan, false);

            // ユーザー情報からグループ情報を削除
            clsOldUser.clsUserIdentifier.strGroup = string.Empty;
            // The group name and notes are cleared along with the membership, so the user no
            // longer shows any group data.
            clsOldUser.clsGroupIdentifier.strName = string.Empty;
            clsOldUser.clsGroupIdentifier.strNotes = string.Empty;

            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                // The service repository receives the updated user by login ID before listeners
                // are notified.
                clsRepository.SetUserProfileToRS(clsOldUser.clsUserIdentifier.strLoginID);
            }

            // 変更イベントを起こす
            sendChangeDataEvent(clsOldUser);
        }

        #endregion
        #endregion
    }
}
