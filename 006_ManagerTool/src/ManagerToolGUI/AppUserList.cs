/*
 * Keeps the application's user accounts in memory and mirrors each one as a subkey DataN under a
 * root key below HKEY_CLASSES_ROOT, where N is a numeric id and id 0 is kept for Admin. The
 * constructor first makes sure Data0 holds Admin, then Initialize loads the records into two
 * case-insensitive tables keyed by user name. userInfoTable holds the account data and
 * userSaveIdTable holds the id. Add, Update and Delete each call PrepareForUpdate first, which
 * reloads both tables if the registry no longer matches them, and then change table and registry
 * together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ManagerTool.ManagerToolGUI
{
  public class AppUserList
  {
    #region const
    /// <summary>
    /// Used both as a custom numeric format, where 0 gives Data0 and 12 gives Data12, and, through
    /// its first four letters, as the prefix Initialize matches in subkey names.
    /// </summary>
    public const string dataRegKeyFormat = "Data0";
    public const string adminKeyword = "Admin";
    #endregion
    #region member val
    // Key=UserName
    private Dictionary<string, AppUserInfo> userInfoTable;
    /// <summary>
    /// Maps each loaded user name to the N of its DataN subkey. The comparers set in Initialize
    /// make both tables ignore case, so Bob and BOB are one key.
    /// </summary>
    private Dictionary<string, UInt32> userSaveIdTable;
    private string rootRegKey = null;
    #endregion

    private AppUserList()
    {

    }

    /// <summary>
    /// Throws a plain Exception on a null or empty key, since every DataN path is built from it.
    /// </summary>
    public AppUserList( string pTargetRegKey )
    {
      if ( String.IsNullOrEmpty( pTargetRegKey ) )
      {
        throw new Exception();
      }
      rootRegKey = pTargetRegKey;
      // Registry にDefaltのAdminがなければ追加
      InitRegistryForAdmin();
      // 初期化
      Initialize();
    }

    private void InitRegistryForAdmin()
    {
      // A missing Data0 reads as null, and a Data0 holding any other name is overwritten with
      // Admin and a blank password.
      AppUserInfo tmp = GetDataFromRegistry( 0 );
      if ( tmp == null || !IsAdmin( tmp.UserName ) )
      {
        AppUserInfo adminInfo = new AppUserInfo();
        adminInfo.Set( AppUserList.adminKeyword, "" );
        EntryDataToRegistry( 0, adminInfo );
      }
    }

    public void Initialize()
    {
      userInfoTable = new Dictionary<string, AppUserInfo>( StringComparer.InvariantCultureIgnoreCase );
      userSaveIdTable = new Dictionary<string, UInt32>( StringComparer.InvariantCultureIgnoreCase );
      // SaveFile からユーザ情報を読み込み ID=0 の Admin は存在するか
      AppUserInfo tmpAdminValue = GetDataFromRegistry( 0 );
      // If Data0 does not hold Admin, both tables stay empty, which the query methods below report
      // as null or false.
      if ( !IsAdmin( tmpAdminValue.UserName ) )
      {
        // 不正な値の場合
        return;
      }
      string name;
      // While Admin has no password, only Admin is loaded, even if other DataN subkeys exist. Once
      // it has one, every subkey is scanned, and Data0 is loaded again through that loop.
      if ( String.IsNullOrEmpty( tmpAdminValue.Password ) )
      {
        name = tmpAdminValue.UserName;
        userInfoTable.Add( name, tmpAdminValue );
        userSaveIdTable.Add( name, 0 );
      }
      else
      {
        RegistryKey rootKey = Registry.ClassesRoot.OpenSubKey( rootRegKey );
        if ( rootKey != null )
        {
          // 存在するUserNameを取得して
          string[] names = rootKey.GetSubKeyNames();
          UInt32 id = 0;
          foreach ( string str in names )
          {
            // valiableの取得
            // Key names are case-insensitive (Mono's registry hands them back in lower case).
            if ( String.Compare( str.Substring( 0, 4 ), AppUserList.dataRegKeyFormat.Substring( 0, 4 ), StringComparison.OrdinalIgnoreCase ) == 0 )
            {
              // The text after the four-letter prefix must parse as an unsigned number, so Data7
              // gives id 7 and a name such as DataX is skipped.
              string strId = (str.Substring( 4 ));
              if ( UInt32.TryParse( strId, out id ) )
              {
                AppUserInfo tmp = GetDataFromRegistry( id );
                string des = tmp.UserName;
                userInfoTable.Add( des, tmp );
                userSaveIdTable.Add( des, id );
              }
            }
          }
          rootKey.Close();
        }
      }
    }

    /// <summary>
    /// Returns the smallest id from 1 upward that no loaded user holds, filling gaps: with ids 0, 1
    /// and 3 in use it returns 2. Id 0 is never offered, because the loop starts at 1.
    /// </summary>
    private int QueryValidId()
    {
      int retVal = -1;
      // 空いているIDを検索する
      HashSet<UInt32> hsId = new HashSet<UInt32>();
      foreach ( string userName in userSaveIdTable.Keys )
      {
        hsId.Add( userSaveIdTable[userName] );
      }
      for ( UInt32 i = 1; true; i++ )
      {
        // 離散したIDを詰められる実装 
        if ( hsId.Add( i ) )
        {
          retVal = (int)i;
          break;
        }
      }
      return retVal;
    }

    private bool EntryDataToRegistry( UInt32 targetId, AppUserInfo userInfo )
    {
      bool ret = false;
      if ( String.IsNullOrEmpty( rootRegKey ) )
      {
        return ret;
      }
      string targetKey = rootRegKey + "\\" + targetId.ToString( dataRegKeyFormat );
      ret = userInfo.EntryDataToRegistry( targetKey );
      return ret;
    }

    private AppUserInfo GetDataFromRegistry( UInt32 targetId )
    {
      AppUserInfo ret = null;
      if ( String.IsNullOrEmpty( rootRegKey ) )
      {
        return ret;
      }
      string targetKey = rootRegKey + "\\" + targetId.ToString( dataRegKeyFormat );
      AppUserInfo tmp = new AppUserInfo();
      if ( tmp.GetDataFromRegistry( targetKey ) )
      {
        ret = tmp;
      }
      return ret;
    }

    private void RemoveDataFromRegistry( UInt32 targetId )
    {
      if ( String.IsNullOrEmpty( rootRegKey ) )
      {
        return;
      }
      string targetKey = rootRegKey + "\\" + targetId.ToString( dataRegKeyFormat );
      // Removes the whole DataN subkey together with its Info values.
      Registry.ClassesRoot.DeleteSubKeyTree( targetKey );
    }

    /// <summary>
    /// Reloads both tables if any cached id no longer has a readable subkey, or if its stored name
    /// differs from the cached key. That name check is case-sensitive, so a change of case alone
    /// also triggers a reload.
    /// </summary>
    private void PrepareForUpdate()
    {
      // リロードが必要かどうかの判断と行う。
      bool isInit = false;
      foreach ( string userName in userSaveIdTable.Keys )
      {
        UInt32 id = userSaveIdTable[userName];
        AppUserInfo tmp = GetDataFromRegistry( id );
        if ( tmp == null )
        {
          isInit = true;
          break;
        }
        else
        {
          string currentUserName = tmp.UserName;
          if ( currentUserName != userName )
          {
            isInit = true;
            break;
          }
        }
      }
      if ( isInit )
      {
        Initialize();
      }
    }

    #region property

    /// <summary>
    /// Returns a copy of the names, or null rather than an empty set when nothing is loaded.
    /// </summary>
    public HashSet<string> QueryAllUsers()
    {
      if ( userInfoTable == null )
      {
        return null;
      }
      if ( userInfoTable.Count == 0 )
      {
        return null;
      }
      HashSet<string> retArray = new HashSet<string>();
      foreach ( string target in userInfoTable.Keys )
      {
        retArray.Add( target );
      }
      return retArray;
    }

    public AppUserInfo QueryUserInfo( string pUserName )
    {
      if ( userInfoTable == null )
      {
        return null;
      }
      if ( userInfoTable.Count == 0 )
      {
        return null;
      }
      AppUserInfo retValue = null;
      // The name is trimmed and matched without regard to case.
      userInfoTable.TryGetValue( pUserName.Trim(), out retValue );
      return retValue;
    }

    /// <summary>
    /// True only when Admin is loaded at id 0 and has a non-empty password. The two methods below
    /// combine this with a user count of exactly one.
    /// </summary>
    public bool IsNeedAuth()
    {
      bool ret = false;
      if ( userSaveIdTable == null || userSaveIdTable.Count == 0 )
      {
        return false;
      }
      // ユーザ設定からAdminが存在することを確認
      UInt32 adminId = userSaveIdTable[AppUserList.adminKeyword];
      if ( adminId == 0 )
      {
        AppUserInfo tmp = userInfoTable[AppUserList.adminKeyword];
        string pwd = tmp.Password;
        if ( !String.IsNullOrEmpty( pwd ) )
        {
          ret = true;
        }
      }
      return ret;
    }

    public bool IsAdminAuthOnly()
    {
      bool ret = false;
      if ( userSaveIdTable == null || userSaveIdTable.Count == 0 )
      {
        return false;
      }
      if ( IsNeedAuth() && userSaveIdTable.Count == 1 )
      {
        ret = true;
      }
      return ret;
    }

    public bool IsAdminOnlyNotAuth()
    {
      bool ret = false;
      if ( userSaveIdTable == null || userSaveIdTable.Count == 0 )
      {
        return false;
      }
      if ( !IsNeedAuth() && userSaveIdTable.Count == 1 )
      {
        ret = true;
      }
      return ret;
    }
    #endregion

    #region method

    /// <summary>
    /// Names match without regard to case, because both sides are upper-cased. The password must
    /// equal the stored plain value exactly, and pPassword is not trimmed.
    /// </summary>
    public bool LogonAuth( string pUserName, string pPassword )
    {
      string userName = pUserName.Trim().ToUpper();
      bool ret = false;
      if ( userInfoTable == null )
      {
        return ret;
      }
      foreach ( string user in userInfoTable.Keys )
      {
        if ( userName == user.ToUpper() )
        {
          AppUserInfo info = userInfoTable[user];
          if ( pPassword == info.Password )
          {
            ret = true;
            break;
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Admin cannot be added here. A new user gets the lowest free id, so it goes to Data2 when 0
    /// and 1 are taken. A name already loaded, in any case, makes Dictionary.Add throw
    /// ArgumentException, and false is returned.
    /// </summary>
    public bool Add( AppUserInfo userInfo )
    {
      bool ret = false;
      PrepareForUpdate();
      if ( AppUserList.IsAdmin( userInfo.UserName ) )
      {
        // 既にAdminは存在するはずなので処理しない
        return ret;
      }
      string key = userInfo.UserName;
      try
      {
        int targetId = -1;
        if ( userInfo.UserName != AppUserList.adminKeyword )
        {
          targetId = QueryValidId();
        }
        else
        {
          // Admin 
          targetId = 0;
        }
        userInfoTable.Add( key, userInfo );
        if ( targetId >= 0 )
        {
          UInt32 targetIdInt = (UInt32)targetId;
          if ( EntryDataToRegistry( targetIdInt, userInfo ) )
          {
            // The id is recorded only when EntryDataToRegistry reports success.
            userSaveIdTable.Add( key, targetIdInt );
            ret = true;
          }
        }
      }
      catch ( ArgumentException )
      {
        ret = false;
      }
      return ret;
    }

    public bool Update( string pUserName, AppUserInfo userInfo )
    {
      bool ret = false;
      string unTrim = pUserName.Trim();
      PrepareForUpdate();
      if ( AppUserList.IsAdmin( unTrim.ToUpper() ) && userInfoTable.Count > 1 &&
        String.IsNullOrEmpty( userInfo.Password ) )
      {
        // Adminパスワードを無しにする場合、他のUserがいればReturn
        return ret;
      }
      try
      {
        string userName = userInfo.UserName;
        bool replace = false;
        bool setNewRecord = false;
        // If the new name equals the old one apart from case, the record is replaced in place and
        // rewritten at its existing id. A different name is handled as a rename.
        if ( unTrim.ToUpper() == userName.ToUpper() )
        {
          AppUserInfo tmp = null;
          if ( userInfoTable.TryGetValue( userName, out tmp ) )
          {
            userInfoTable[userName] = userInfo;
            UInt32 id = userSaveIdTable[userName];
            EntryDataToRegistry( id, userInfo );
            ret = true;
          }
          else
          {
            setNewRecord = true;
          }
        }
        else
        {
          replace = true;
          setNewRecord = true;
        }
        // A rename to a name not yet loaded first drops the old entry and its subkey, then stores
        // the new one at the lowest free id. For example, bob at Data2 renamed to carol lands at
        // Data2 unless a lower id is free. A rename to a name already loaded keeps the old entry,
        // the Add below throws ArgumentException, and false is returned.
        if ( replace && !userInfoTable.ContainsKey( userName ) )
        {
          AppUserInfo tmp = null;
          if ( userInfoTable.TryGetValue( unTrim, out tmp ) )
          {
            userInfoTable.Remove( unTrim );
            UInt32 delId = userSaveIdTable[unTrim];
            userSaveIdTable.Remove( unTrim );
            RemoveDataFromRegistry( delId );
          }
        }
        if ( setNewRecord )
        {
          userInfoTable.Add( userName, userInfo );
          int validId = QueryValidId();
          if ( validId >= 0 )
          {
            UInt32 validIdInt = (UInt32)validId;
            if ( EntryDataToRegistry( validIdInt, userInfo ) )
            {
              userSaveIdTable.Add( userName, validIdInt );
              ret = true;
            }
          }
        }
      }
      catch ( ArgumentException )
      {
        ret = false;
      }
      return ret;
    }

    public bool Delete( string pUserName )
    {
      bool ret = false;
      string targetTrim = pUserName.Trim();
      PrepareForUpdate();
      // Once deleted, Admin is written back to Data0 by InitRegistryForAdmin the next time an
      // AppUserList is constructed.
      if ( targetTrim.ToUpper() == AppUserList.adminKeyword.ToUpper() )
      {
        if ( !( userInfoTable.Count == 1 && userSaveIdTable[targetTrim] == 0 ) )
        {
          // 他に users が存在するか Admin がファイルに保存されていない場合は削除しない。
          return ret;
        }
      }
      try
      {
        AppUserInfo tmp = null;
        // An unknown name leaves the tables and the registry unchanged and returns false.
        if ( userInfoTable.TryGetValue( targetTrim, out tmp ) )
        {
          userInfoTable.Remove( targetTrim );
          UInt32 delId = userSaveIdTable[targetTrim];
          userSaveIdTable.Remove( targetTrim );
          RemoveDataFromRegistry( delId );
          ret = true;
        }
      }
      catch ( ArgumentException )
      {
        ret = false;
      }
      return ret;
    }
    #endregion

    #region Static method

    public static bool IsAdmin( string pUserName )
    {
      bool ret = false;
      // Upper-cases both sides, so admin and ADMIN both count as Admin.
      if ( pUserName.ToUpper() == AppUserList.adminKeyword.ToUpper() )
      {
        ret = true;
      }
      return ret;
    }
    #endregion
 
  }
}
