/*
 * Holds one user's name and password as Base64EncString values and saves them as binary values
 * under a registry key below HKEY_CLASSES_ROOT. The name's B64Value is saved as Info1 and the
 * password's as Info2. Set checks plain input, while SetB64 takes B64Value strings such as those
 * GetDataFromRegistry reads back. A blank password, allowed only for Admin, is saved by deleting
 * Info2, and a missing Info2 reads back as an empty string.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ManagerTool.ManagerToolGUI
{
  public class AppUserInfo
  {
    public enum SetResult
    {
      SetSuccess = 0,
      SetErrNotDefined,
      SetErrUsernameEmpty,
      SetErrPasswordIncorrect
    }

    #region const valiable
    /// <summary>
    /// Custom numeric format with literal text, so 1 formats as Info1 and 2 as Info2.
    /// </summary>
    private const string vNameFormat = "Info#";
    #endregion
    #region member valiable
    private Base64EncString userName;
    private Base64EncString password;
    #endregion
    #region property
    public string UserName
    {
      get { return userName.PlainValue; }
    }
    public string Password
    {
      get { return password.PlainValue; }
    }
    #endregion

    /// <summary>
    /// Trims both inputs. A blank password is accepted only for Admin, any other password needs at
    /// least four characters after trimming, and the fields change only on SetSuccess.
    /// </summary>
    public SetResult Set( string pUserName, string pPassword )
    {
      SetResult ret = SetResult.SetErrNotDefined;
      if ( !String.IsNullOrEmpty( pUserName ) )
      {
        string unTrim = pUserName.Trim();
        string passwd = null;
        if( String.IsNullOrEmpty( pPassword ) )
        {
          // Admin
          if ( !AppUserList.IsAdmin( unTrim ) )
          {
            return SetResult.SetErrPasswordIncorrect;
          }
          passwd = "";
          ret = SetResult.SetSuccess;
        }
        else
        {
          passwd = pPassword.Trim();
          // For example "  abc " trims to "abc", which has length 3 and is rejected, and a
          // password of only spaces trims to length 0.
          if ( passwd.Length < 4 )
          {
            return SetResult.SetErrPasswordIncorrect;
          }
          ret = SetResult.SetSuccess;
        }
        if ( ret == SetResult.SetSuccess )
        {
          userName = new Base64EncString( unTrim );
          password = new Base64EncString( passwd );
        }
      }
      else
      {
        // UserName Null
        ret = SetResult.SetErrUsernameEmpty;
      }
      return ret;
    }

    /// <summary>
    /// Stores the given strings as B64Value without checks. A null or empty name leaves both fields
    /// untouched, yet true is still returned.
    /// </summary>
    public bool SetB64( string pUserName, string pPassword )
    {
      if ( !String.IsNullOrEmpty( pUserName ) )
      {
        string passwd = null;
        if ( String.IsNullOrEmpty( pPassword ) )
        {
          // Admin
          passwd = "";
        }
        else
        {
          passwd = pPassword;
        }
        userName = new Base64EncString();
        userName.B64Value = pUserName;
        password = new Base64EncString();
        password.B64Value = passwd;
      }
      return true;
    }

    public bool EntryDataToRegistry( string targetRegKey )
    {
      bool ret = false;
      UInt32 max = 1;
      WriteDataToRegistry( userName.B64Value, targetRegKey, (max++).ToString( vNameFormat ) );
      // Info2 is written only for a non-empty password. For Admin with a blank password, any old
      // Info2 is deleted instead, and the ArgumentException DeleteValue throws when none exists
      // makes the result false. A non-Admin with a blank password returns false after Info1 has
      // been written.
      if ( !String.IsNullOrEmpty( password.PlainValue ) )
      {
        WriteDataToRegistry( password.B64Value, targetRegKey, (max++).ToString( vNameFormat ) );
        ret = true;
      }
      else
      {
        string name = userName.PlainValue;
        if ( AppUserList.IsAdmin( name ) )
        {
          RegistryKey regDSSOptionSetting = null;
          try
          {
            regDSSOptionSetting = Registry.ClassesRoot.OpenSubKey( targetRegKey, true );
            string delName = (max++).ToString( vNameFormat );
            regDSSOptionSetting.DeleteValue( delName );
            ret = true;
          }
          catch ( ArgumentException )
          {
            ret = false;
          }
          finally
          {
            if ( regDSSOptionSetting != null )
            {
              regDSSOptionSetting.Close();
            }
          }
        }
      }
      return ret;
    }

    public bool GetDataFromRegistry( string targetRegKey )
    {
      bool ret = false;
      UInt32 max = 1;
      string name;
      string passwd;
      try
      {
        // A missing subkey makes the read throw, and the throw is caught as false. A missing value
        // reads as empty, so a record holding only Info1 loads with a blank password.
        name = ReadDataFromRegistry( targetRegKey, (max++).ToString( vNameFormat ) );
        passwd = ReadDataFromRegistry( targetRegKey, (max++).ToString( vNameFormat ) );
        ret = SetB64( name, passwd );
      }
      catch ( Exception )
      {
        return ret;
      }
      return ret;
    }

    /// <summary>
    /// Skips empty data, which is why a blank password is never written here and is cleared by
    /// EntryDataToRegistry deleting Info2.
    /// </summary>
    private static void WriteDataToRegistry( string data, string targetRegKey, string valueName )
    {
      // ignore target key tree is exist
      if ( String.IsNullOrEmpty( targetRegKey ) || String.IsNullOrEmpty( data ) )
      {
        return;
      }
      // Keeps only the low byte of each character, so "Ab" becomes the bytes 65 and 98.
      int n = data.Length;
      byte[] b = new byte[n];
      for ( int i = 0; i < n; i++ )
      {
        b[i] = (byte)data[i];
      }
      RegistryKey key = null;
      try
      {
        key = Registry.ClassesRoot.CreateSubKey( targetRegKey );
        key.SetValue( valueName, b, RegistryValueKind.Binary );
      }
      finally
      {
        if ( key != null )
        {
          key.Close();
        }
      }
    }

    private static string ReadDataFromRegistry( string targetRegKey, string valueName )
    {
      string dirPath = String.Empty;
      if ( String.IsNullOrEmpty( targetRegKey ) )
      {
        return dirPath;
      }

      RegistryKey key = null;
      byte[] value = null;
      try
      {
        key = Registry.ClassesRoot.OpenSubKey( targetRegKey );
        value = (byte[])key.GetValue( valueName );
      }
      finally
      {
        if ( key != null )
        {
          key.Close();
        }
      }
      if ( value != null )
      {
        // ASCII decoding reverses the byte cast for characters below 128.
        return Encoding.ASCII.GetString( value );
      }
      return String.Empty;
    }
  }
}
