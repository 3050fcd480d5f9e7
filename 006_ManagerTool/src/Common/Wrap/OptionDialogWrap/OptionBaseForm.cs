/*
 * Wraps the option dialogs of two library generations, R6 and R5, behind one form, so callers need
 * not know which one an option manager holds. Callers first register the ID-check and
 * repository-check callbacks and set the profile type and state, then call ShowDialog. ShowDialog
 * builds the R6 dialog when that manager exists and the R5 dialog otherwise. The wrapped dialog's
 * events pass through private adapters, which translate the library enums into this class's own
 * enums before invoking the registered callbacks; the outgoing type and state are translated the
 * other way. After the dialog closes, the user list is kept in a field, and for the Profile state
 * so are the group-apply result and data; GetUserList, IsApplied and GetGroupApply read them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using MTOptionBaseForm = OptionDialog.OptionBaseForm;
using MTOptionBaseFormR5 = OptionDialogR5.OptionBaseForm;
using MTOptionManager = ManagerTool.Common.Wrap.OptionManager;

namespace ManagerTool.Common.Wrap.OptionDialogWrap
{
    using DSS.DSSLogger;
    using MTUserProperty = OptionDialog.UserProperty;
    using MTUserPropertyR5 = OptionDialogR5.UserProperty;
    /// <summary>
    /// OptionBaseFormWrapクラス
    /// </summary>
    internal class OptionBaseForm : Form
    {
        #region Delegate
        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        /// <param name="strID">入力されているIDを示す</param>
        /// <param name="strOldID">入力されているIDを示す</param>
        /// <param name="enumProfileType">プロファイル種別</param>
        /// <param name="enumProfileState">プロファイル状態</param>
        public delegate bool CheckPropertyIDEventHandler( string strID, string strOldID, ProfileType enumProfileType, ProfileState enumProfileState );

        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        /// <param name="strID">入力されているIDを示す</param>
        /// <param name="enumProfileType">プロファイル種別</param>
        public delegate bool CheckPropertyIDForNewUserEventHandler(string strID, ProfileType enumProfileType);

        /// <summary>
        /// リポジトリアクセスを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        public delegate bool CheckRepositoryAccessEventHandler();
        #endregion

        #region Define
        /// <summary>
        /// プロファイル種別
        /// </summary>
        public enum ProfileType
        {
            /// <summary>
            /// Members are matched to the library enums by name in the Convert and Get methods, not
            /// by numeric value, so their order here need not match the libraries' order.
            /// </summary>
            Author,
            AuthorGroup,
            Transcriptionist,
            TranscriptionistGroup,
            /// <summary>
            /// NotFound has no counterpart in the library enums. The Convert methods return it for
            /// an unmapped library value, and the Get methods log it and fall back to Author.
            /// </summary>
            NotFound
        }

        /// <summary>
        /// プロファイル状態
        /// </summary>
        public enum ProfileState
        {
            // 新規ユーザ
            NewUser,

            // 新規グループ
            NewGroup,

            // プロファイル
            Profile,

            // コピー作成ユーザ
            CopyUser,

            // コピー作成グループ
            CopyGroup,

            // 複数作成ユーザ
            AddMultipleUsers,

            // リストからの複数作成ユーザ
            CopyMultipleUsers,

            /// <summary>
            /// ConvertProfileState returns NotFound for an unmapped library value. GetProfileState
            /// and GetProfileStateR5 log it and map it to NewUser.
            /// </summary>
            NotFound
        }
        #endregion

        /// <summary>
        /// Logger shared by every conversion method and by ShowDialog; it records unmapped enum
        /// values and a missing option manager.
        /// </summary>
        private DSS.DSSLogger.IDssLog logging = LogManager.GetFileLogger(DSS.DSSLogger.ComponentType.ManagerTool);

        // 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクト
        private CheckPropertyIDEventHandler checkPropertyIDEventHandler;
        /// <summary>
        /// These callbacks stay null until the SetEvent methods are called. The adapters check for
        /// null, so the dialog can be shown without registering anything: the two ID checks then
        /// answer false.
        /// </summary>
        private CheckPropertyIDForNewUserEventHandler checkPropertyIDForNewUserEventHandler;
        /// <summary>
        /// When this stays null, CheckRepositoryAccess answers true, unlike the ID checks.
        /// </summary>
        private CheckRepositoryAccessEventHandler checkRepositoryAccessEventHandler;

        // ユーザリスト
        List<MTUserProperty> _UserList = new List<MTUserProperty>();
        /// <summary>
        /// _profileType and _profileState are read only when ShowDialog builds the dialog, so
        /// Set_Profile and Set_ProfileState must be called before it. Left unset, they hold the
        /// enum defaults Author and NewUser.
        /// </summary>
        private ProfileType _profileType;
        private ProfileState _profileState;
        private bool _bIsApplied;   //グループ設定:グループ適用に成功した場合はTrue
        /// <summary>
        /// Group-apply data copied from the dialog. It stays null until a Profile-state dialog
        /// closes with OK or reports an apply, and an earlier table is kept when a later dialog
        /// closes without either.
        /// </summary>
        private Hashtable _hstGroupApply;

        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        /// <param name="checkPropertyID"></param>
        public bool SetEvent_CheckPropertyID(CheckPropertyIDEventHandler checkPropertyID)
        {
            // The handler is stored as given, so passing null clears it; the method always returns
            // true.
            this.checkPropertyIDEventHandler = checkPropertyID;
            return true;
        }
        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        /// <param name="checkPropertyIDForNewUser"></param>
        public bool SetEvent_CheckPropertyIDForNewUser(CheckPropertyIDForNewUserEventHandler checkPropertyIDForNewUser)
        {
            // Stored for the new-user adapter; null clears it and the return is always true.
            this.checkPropertyIDForNewUserEventHandler = checkPropertyIDForNewUser;
            return true;
        }

        /// <summary>
        /// リポジトリアクセスを確認するメソッドを登録するデリゲートオブジェクト
        /// </summary>
        /// <param name="checkRepositoryAccess"></param>
        public bool SetEvent_CheckRepositoryAccess(CheckRepositoryAccessEventHandler checkRepositoryAccess)
        {
            // Stored for CheckRepositoryAccess; null restores its default answer of true.
            this.checkRepositoryAccessEventHandler = checkRepositoryAccess;
            return true;
        }

        /// <summary>
        /// ユーザリストを取得する
        /// </summary>
        /// <returns>ユーザリスト</returns>
        public List<MTUserProperty> GetUserList()
        {
            // Returns the field's list object itself. The R6 path of ShowDialog replaces it with
            // the dialog's list, while the R5 path refills this object in place.
            return _UserList;
        }

        /// <summary>
        /// プロファイル種別を設定する
        /// </summary>
        /// <param name="profileType"></param>
        public bool Set_Profile(ProfileType profileType)
        {
            // Only stored; it takes effect on the next ShowDialog, and the return is always true.
            this._profileType = profileType;
            return true;
        }

        /// <summary>
        /// プロファイル状態を設定する
        /// </summary>
        /// <param name="profileState"></param>
        public bool Set_ProfileState(ProfileState profileState)
        {
            // Only stored; ShowDialog also compares it with Profile to decide whether to read back
            // group-apply results.
            this._profileState = profileState;
            return true;
        }

        #region private method
        /// <summary>
        /// プロファイル種別の変換
        /// </summary>
        /// <param name="enumProfileType"></param>
        /// <returns>戻り値：ProfileType</returns>
        private ProfileType ConvertProfileType(MTOptionBaseForm.ProfileType enumProfType)
        {
            // Starts at NotFound, so any library value without a case below is logged and returned
            // as NotFound.
            ProfileType enumResult = ProfileType.NotFound;

            switch (enumProfType)
            {
                case MTOptionBaseForm.ProfileType.Author:
                    enumResult = ProfileType.Author;
                    break;
                case MTOptionBaseForm.ProfileType.AuthorGroup:
                    enumResult = ProfileType.AuthorGroup;
                    break;
                case MTOptionBaseForm.ProfileType.Transcriptionist:
                    enumResult = ProfileType.Transcriptionist;
                    break;
                case MTOptionBaseForm.ProfileType.TranscriptionistGroup:
                    enumResult = ProfileType.TranscriptionistGroup;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "ConvertProfileType[R6]", "OptionBaseForm.ProfileType corrupted.[{0}]", enumProfType);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル種別の変換
        /// </summary>
        /// <param name="enumProfileType"></param>
        /// <returns>戻り値：ProfileType</returns>
        private ProfileType ConvertProfileType(MTOptionBaseFormR5.ProfileType enumProfType)
        {
            // Same mapping as the R6 overload, applied to the R5 enum; its log entry is tagged R5
            // so the two can be told apart.
            ProfileType enumResult = ProfileType.NotFound;

            switch (enumProfType)
            {
                case MTOptionBaseFormR5.ProfileType.Author:
                    enumResult = ProfileType.Author;
                    break;
                case MTOptionBaseFormR5.ProfileType.AuthorGroup:
                    enumResult = ProfileType.AuthorGroup;
                    break;
                case MTOptionBaseFormR5.ProfileType.Transcriptionist:
                    enumResult = ProfileType.Transcriptionist;
                    break;
                case MTOptionBaseFormR5.ProfileType.TranscriptionistGroup:
                    enumResult = ProfileType.TranscriptionistGroup;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "ConvertProfileType[R5]", "OptionBaseForm.ProfileType corrupted.[{0}]", enumProfType);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル種別の変換
        /// </summary>
        /// <param name="enumProfType"></param>
        /// <returns>戻り値:MTOptionBaseForm.ProfileType</returns>
        private MTOptionBaseForm.ProfileType GetProfileType(ProfileType enumProfType)
        {
            // Author is the fallback: passing NotFound logs an error and the dialog is still
            // opened as Author.
            MTOptionBaseForm.ProfileType enumResult = MTOptionBaseForm.ProfileType.Author;

            switch (enumProfType)
            {
                case ProfileType.Author:
                    enumResult = MTOptionBaseForm.ProfileType.Author;
                    break;
                case ProfileType.AuthorGroup:
                    enumResult = MTOptionBaseForm.ProfileType.AuthorGroup;
                    break;
                case ProfileType.Transcriptionist:
                    enumResult = MTOptionBaseForm.ProfileType.Transcriptionist;
                    break;
                case ProfileType.TranscriptionistGroup:
                    enumResult = MTOptionBaseForm.ProfileType.TranscriptionistGroup;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "GetProfileType", "GetProfileType can not convert.[{0}]", enumProfType);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル種別の変換
        /// </summary>
        /// <param name="enumProfType"></param>
        /// <returns>戻り値:MTOptionBaseFormR5.ProfileType</returns>
        private MTOptionBaseFormR5.ProfileType GetProfileTypeR5(ProfileType enumProfType)
        {
            // Same fallback for the R5 dialog: NotFound becomes the R5 Author after logging.
            MTOptionBaseFormR5.ProfileType enumResult = MTOptionBaseFormR5.ProfileType.Author;

            switch (enumProfType)
            {
                case ProfileType.Author:
                    enumResult = MTOptionBaseFormR5.ProfileType.Author;
                    break;
                case ProfileType.AuthorGroup:
                    enumResult = MTOptionBaseFormR5.ProfileType.AuthorGroup;
                    break;
                case ProfileType.Transcriptionist:
                    enumResult = MTOptionBaseFormR5.ProfileType.Transcriptionist;
                    break;
                case ProfileType.TranscriptionistGroup:
                    enumResult = MTOptionBaseFormR5.ProfileType.TranscriptionistGroup;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "GetProfileTypeR5", "GetProfileTypeR5 can not convert.[{0}]", enumProfType);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル状態の変換
        /// </summary>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値：ProfileState</returns>
        private ProfileState ConvertProfileState(MTOptionBaseForm.ProfileState enumProfileState)
        {
            // All seven library states map one to one by name. Only a value outside them reaches
            // the default and comes back as NotFound.
            ProfileState enumResult = ProfileState.NotFound;

            switch (enumProfileState)
            {
                case MTOptionBaseForm.ProfileState.NewUser:
                    enumResult = ProfileState.NewUser;
                    break;
                case MTOptionBaseForm.ProfileState.NewGroup:
                    enumResult = ProfileState.NewGroup;
                    break;
                case MTOptionBaseForm.ProfileState.CopyUser:
                    enumResult = ProfileState.CopyUser;
                    break;
                case MTOptionBaseForm.ProfileState.CopyGroup:
                    enumResult = ProfileState.CopyGroup;
                    break;
                case MTOptionBaseForm.ProfileState.Profile:
                    enumResult = ProfileState.Profile;
                    break;
                case MTOptionBaseForm.ProfileState.AddMultipleUsers:
                    enumResult = ProfileState.AddMultipleUsers;
                    break;
                case MTOptionBaseForm.ProfileState.CopyMultipleUsers:
                    enumResult = ProfileState.CopyMultipleUsers;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "ConvertProfileState", "enumProfileState can not convert. enumProfileState is [{0}]", enumProfileState);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル状態の変換
        /// </summary>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値：ProfileState</returns>
        private ProfileState ConvertProfileState(MTOptionBaseFormR5.ProfileState enumProfileState)
        {
            // R5 counterpart of the state conversion, with its own log tag.
            ProfileState enumResult = ProfileState.NotFound;

            switch (enumProfileState)
            {
                case MTOptionBaseFormR5.ProfileState.NewUser:
                    enumResult = ProfileState.NewUser;
                    break;
                case MTOptionBaseFormR5.ProfileState.NewGroup:
                    enumResult = ProfileState.NewGroup;
                    break;
                case MTOptionBaseFormR5.ProfileState.CopyUser:
                    enumResult = ProfileState.CopyUser;
                    break;
                case MTOptionBaseFormR5.ProfileState.CopyGroup:
                    enumResult = ProfileState.CopyGroup;
                    break;
                case MTOptionBaseFormR5.ProfileState.Profile:
                    enumResult = ProfileState.Profile;
                    break;
                case MTOptionBaseFormR5.ProfileState.AddMultipleUsers:
                    enumResult = ProfileState.AddMultipleUsers;
                    break;
                case MTOptionBaseFormR5.ProfileState.CopyMultipleUsers:
                    enumResult = ProfileState.CopyMultipleUsers;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "ConvertProfileState[R5]", "enumProfileState can not convert. enumProfileState is [{0}]", enumProfileState);
                    break;
            }

            return enumResult;
        }

        /// <summary>
        /// プロファイル状態の変換
        /// </summary>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値:MTOptionBaseForm.ProfileState</returns>
        private MTOptionBaseForm.ProfileState GetProfileState(ProfileState enumProfileState)
        {
            // NewUser is the fallback, so a NotFound state opens the dialog in new-user mode after
            // logging.
            MTOptionBaseForm.ProfileState enumResult = MTOptionBaseForm.ProfileState.NewUser;

            switch (enumProfileState)
            {
                case ProfileState.NewUser:
                    enumResult = MTOptionBaseForm.ProfileState.NewUser;
                    break;
                case ProfileState.NewGroup:
                    enumResult = MTOptionBaseForm.ProfileState.NewGroup;
                    break;
                case ProfileState.CopyUser:
                    enumResult = MTOptionBaseForm.ProfileState.CopyUser;
                    break;
                case ProfileState.CopyGroup:
                    enumResult = MTOptionBaseForm.ProfileState.CopyGroup;
                    break;
                case ProfileState.Profile:
                    enumResult = MTOptionBaseForm.ProfileState.Profile;
                    break;
                case ProfileState.AddMultipleUsers:
                    enumResult = MTOptionBaseForm.ProfileState.AddMultipleUsers;
                    break;
                case ProfileState.CopyMultipleUsers:
                    enumResult = MTOptionBaseForm.ProfileState.CopyMultipleUsers;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "GetProfileState", "enumProfileState can not convert. enumProfileState is [{0}]", enumProfileState);
                    break;
            }

            return enumResult;
        }
        /// <summary>
        /// プロファイル状態の変換
        /// </summary>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値:MTOptionBaseFormR5.ProfileState</returns>
        private MTOptionBaseFormR5.ProfileState GetProfileStateR5(ProfileState enumProfileState)
        {
            // Same NewUser fallback for the R5 dialog.
            MTOptionBaseFormR5.ProfileState enumResult = MTOptionBaseFormR5.ProfileState.NewUser;

            switch (enumProfileState)
            {
                case ProfileState.NewUser:
                    enumResult = MTOptionBaseFormR5.ProfileState.NewUser;
                    break;
                case ProfileState.NewGroup:
                    enumResult = MTOptionBaseFormR5.ProfileState.NewGroup;
                    break;
                case ProfileState.CopyUser:
                    enumResult = MTOptionBaseFormR5.ProfileState.CopyUser;
                    break;
                case ProfileState.CopyGroup:
                    enumResult = MTOptionBaseFormR5.ProfileState.CopyGroup;
                    break;
                case ProfileState.Profile:
                    enumResult = MTOptionBaseFormR5.ProfileState.Profile;
                    break;
                case ProfileState.AddMultipleUsers:
                    enumResult = MTOptionBaseFormR5.ProfileState.AddMultipleUsers;
                    break;
                case ProfileState.CopyMultipleUsers:
                    enumResult = MTOptionBaseFormR5.ProfileState.CopyMultipleUsers;
                    break;
                default:
                    logging.Error("OptionDialogWrap.OptionBaseForm", "GetProfileStateR5", "enumProfileState can not convert. enumProfileState is [{0}]", enumProfileState);
                    break;
            }

            return enumResult;
        }
        #endregion

        #region event
        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクトのメソッドを実行する(R6)
        /// </summary>
        /// <param name="enumProfileType"></param>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値：</returns>
        private bool CheckPropertyID(string strNewKey, string strOldKey, MTOptionBaseForm.ProfileType enumProfType, MTOptionBaseForm.ProfileState enumProfState)
        {
            // The R6 dialog raises this. It translates the dialog's type and state into this
            // class's enums before asking the registered handler, and answers false when no
            // handler is registered.
            bool bResult = false;

            if (this.checkPropertyIDEventHandler != null)
            {
                // Example: a raise with type TranscriptionistGroup and state CopyGroup reaches the
                // handler as ProfileType.TranscriptionistGroup and ProfileState.CopyGroup, while
                // an unmapped library state arrives as NotFound.
                bResult = this.checkPropertyIDEventHandler(strNewKey, strOldKey, this.ConvertProfileType(enumProfType), this.ConvertProfileState(enumProfState));
            }
            return bResult;
        }

        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクトのメソッドを実行する
        /// </summary>
        /// <param name="strNewKey"></param>
        /// <param name="enumProfType"></param>
        /// <returns>戻り値：</returns>
        private bool CheckPropertyIDForNewUser(string strNewKey, MTOptionBaseForm.ProfileType enumProfType)
        {
            // Same adaptation for the new-user check, which carries no old key and no state; it
            // also answers false without a handler.
            bool bResult = false;

            if (this.checkPropertyIDForNewUserEventHandler != null)
            {
                bResult = this.checkPropertyIDForNewUserEventHandler(strNewKey, this.ConvertProfileType(enumProfType));
            }
            return bResult;
        }

        /// <summary>
        /// リポジトリアクセスを確認するメソッドを登録するデリゲートオブジェクトのメソッドを実行する (RSCのみ)
        /// </summary>
        /// <returns>戻り値：</returns>
        private bool CheckRepositoryAccess()
        {
            // Unlike the ID checks, the absence of a registered handler means true. This single
            // adapter serves both the R6 and R5 dialogs, because it has no library-typed
            // parameters.
            if (this.checkRepositoryAccessEventHandler != null)
            {
                return this.checkRepositoryAccessEventHandler();
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクトのメソッドを実行する(R5)
        /// </summary>
        /// <param name="enumProfileType"></param>
        /// <param name="enumProfileState"></param>
        /// <returns>戻り値：</returns>
        private bool CheckPropertyID(string strNewKey, string strOldKey, MTOptionBaseFormR5.ProfileType enumProfType, MTOptionBaseFormR5.ProfileState enumProfState)
        {
            // R5 overload, chosen by overload resolution when ShowDialog constructs the R5
            // delegate.
            bool bResult = false;

            if (this.checkPropertyIDEventHandler != null)
            {
                bResult = this.checkPropertyIDEventHandler(strNewKey, strOldKey, this.ConvertProfileType(enumProfType), this.ConvertProfileState(enumProfState));
            }
            return bResult;
        }

        /// <summary>
        /// 他オブジェクトの重複IDを確認するメソッドを登録するデリゲートオブジェクトのメソッドを実行する
        /// </summary>
        /// <param name="strNewKey"></param>
        /// <param name="enumProfType"></param>
        /// <returns>戻り値：</returns>
        private bool CheckPropertyIDForNewUser(string strNewKey, MTOptionBaseFormR5.ProfileType enumProfType)
        {
            // R5 overload of the new-user adapter, also answering false when no handler is set.
            bool bResult = false;

            if (this.checkPropertyIDForNewUserEventHandler != null)
            {
                bResult = this.checkPropertyIDForNewUserEventHandler(strNewKey, this.ConvertProfileType(enumProfType));
            }
            return bResult;
        }
        #endregion

        /// <summary>
        /// Shows the dialog for whichever library the manager holds, with R6 taking priority when
        /// both are set, and returns the dialog's result. Cancel is only the starting value,
        /// because each successful branch overwrites it. When neither manager exists, it logs and
        /// throws ArgumentNullException instead of returning.
        /// </summary>
        public DialogResult ShowDialog (MTOptionManager optmgr, string strLanguage)
        {
            DialogResult dlgResult = DialogResult.Cancel;

            if (optmgr.clsR6._clsOptionManager != null) {
                using (MTOptionBaseForm frmOption = new MTOptionBaseForm(optmgr.clsR6._clsOptionManager, strLanguage))
                {
                    // 他オブジェクトの重複IDを確認するメソッドを登録する引数を設定する
                    frmOption.CheckPropertyID += new OptionDialog.CheckPropertyIDEventHandler(this.CheckPropertyID);
                    frmOption.CheckPropertyIDForNewUser += new OptionDialog.CheckPropertyIDForNewUserEventHandler(this.CheckPropertyIDForNewUser);
                    // The handlers are attached before ShowDialog, because the modal call blocks
                    // until the dialog closes; events raised while it is open can only reach
                    // handlers that are already attached.
                    frmOption.CheckRepositoryAccess += new OptionDialog.CheckEventHandler(this.CheckRepositoryAccess);

                    // プロファイル方法の設定
                    frmOption.Profile = GetProfileType(this._profileType);

                    // プロファイル状態の設定
                    frmOption.ProfState = GetProfileState(this._profileState);

                    // ダイアログを開く
                    dlgResult = frmOption.ShowDialog();

                    //グループ設定の場合、
                    if (this._profileState == ProfileState.Profile)
                    {
                        // Only the Profile state reads the apply flag; in other states _bIsApplied
                        // keeps whatever an earlier call left.
                        this._bIsApplied = frmOption.IsApplied;
                        // The table is fetched when the user confirmed or an apply already
                        // happened, so data from an apply is kept even if the dialog is then
                        // cancelled.
                        if (dlgResult == DialogResult.OK || this._bIsApplied == true)
                        {
                            this._hstGroupApply = frmOption.GetGroupApply();
                        }
                    }

                    // ユーザリストを取得する
                    this._UserList = frmOption.GetUserList();
                }
            }

            else if(optmgr.clsR5._clsOptionManager != null) {
                // オプション設定画面を表示する
                using (MTOptionBaseFormR5 frmOption = new MTOptionBaseFormR5(optmgr.clsR5._clsOptionManager, strLanguage))
                {
                    // 他オブジェクトの重複IDを確認するメソッドを登録する引数を設定する
                    frmOption.CheckPropertyID += new OptionDialogR5.CheckPropertyIDEventHandler(this.CheckPropertyID);
                    frmOption.CheckPropertyIDForNewUser += new OptionDialogR5.CheckPropertyIDForNewUserEventHandler(this.CheckPropertyIDForNewUser);
                    frmOption.CheckRepositoryAccess += new OptionDialogR5.CheckEventHandler(this.CheckRepositoryAccess);

                    // プロファイル方法の設定
                    frmOption.Profile = GetProfileTypeR5(this._profileType);

                    // プロファイル状態の設定
                    frmOption.ProfState = GetProfileStateR5(this._profileState);

                    // ダイアログを開く
                    dlgResult = frmOption.ShowDialog();

                    //グループ設定の場合、
                    if (this._profileState == ProfileState.Profile)
                    {
                        this._bIsApplied = frmOption.IsApplied;
                        if (dlgResult == DialogResult.OK || this._bIsApplied == true)
                        {
                            this._hstGroupApply = frmOption.GetGroupApply();
                        }
                    }

                    // ユーザリストを取得する
                    List<MTUserPropertyR5> clsUserList = new List<MTUserPropertyR5>();
                    clsUserList = frmOption.GetUserList();
                    // An empty R5 list leaves _UserList untouched, so users from an earlier call
                    // remain; the R6 path instead always takes the dialog's list.
                    if (clsUserList.Count > 0)
                    {
                        this._UserList.Clear();
                        // Setting the capacity to the count avoids regrowth while copying.
                        this._UserList.Capacity = clsUserList.Count;
                        foreach (MTUserPropertyR5 user in clsUserList)
                        {
                            // Each R5 user is copied field by field into an R6-typed UserProperty,
                            // so GetUserList returns one element type for both libraries; only the
                            // nine fields assigned here carry over.
                            MTUserProperty clsSetUsr = new MTUserProperty();
                            clsSetUsr.UserName = user.UserName;
                            clsSetUsr.FirstName = user.FirstName;
                            clsSetUsr.LastName = user.LastName;
                            clsSetUsr.FullName = user.FullName;
                            clsSetUsr.TelephoneNumber = user.TelephoneNumber;
                            clsSetUsr.EmailAddress = user.EmailAddress;
                            clsSetUsr.Department = user.Department;
                            clsSetUsr.NetworkEnvironment = user.NetworkEnvironment;
                            clsSetUsr.Notes = user.Notes;
                            this._UserList.Add(clsSetUsr);
                        }
                    }
                }
            }

            else {
                // Reached when the wrapper holds neither manager. The error is logged and then
                // thrown, so the caller gets an exception rather than a DialogResult.
                this.logging.Error( "OptionDialogWrap.OptionBaseForm", "OptionBaseForm", "OptionManager was not initialized." );
                throw new ArgumentNullException("OptionDialogWrap.OptionBaseForm", "OptionManager was not initialized.");
            }

            return dlgResult;
        }

        /// <summary>
        /// グループ適用して成功したか確認する(リロードしたときに使う)
        /// </summary>
        /// <returns>true:成功</returns>
        public bool IsApplied()
        {
            // Reflects only the last Profile-state dialog, and is false until one has run.
            return this._bIsApplied;
        }

        /// <summary>
        /// グループ適用用データ（Hashtable）を返す(リロードしたときに使う)
        /// </summary>
        /// <returns></returns>
        public Hashtable GetGroupApply()
        {
            // Returns null when no Profile-state dialog has yet closed with OK or an apply.
            return this._hstGroupApply;
        }
    }
}
