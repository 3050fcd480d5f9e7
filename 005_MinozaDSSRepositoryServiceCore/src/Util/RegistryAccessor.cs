/*
===================================================================
	
	RegistryAccessor.cs

===================================================================*/
using System.Linq;
using Microsoft.Win32;

namespace Minoza.DSS.RepositoryService.Core.Util
{
	/// <summary>
	/// Reads, writes and deletes single registry values of type T under HKEY_CURRENT_USER or
	/// HKEY_LOCAL_MACHINE, with RegType choosing the hive. Each method first rejects an empty key
	/// or value name, then opens or creates the subkey and releases it with using. Every exception
	/// turns into a fallback: a read returns the default value, a write returns false, and a delete
	/// silently does nothing. An undefined RegType value is handled the same way as an empty name.
	/// </summary>
	internal enum RegType
    {
	    HKEY_CURRENT_USER,
	    HKEY_LOCAL_MACHINE
    }

    /// <summary>
	/// Generariz the access to registry.
	/// </summary>
	/// <typeparam name="T" > the type of stored value </typeparam>
	internal static class RegistryAccessor<T>
	{
        /// <summary>
        /// Get the value from registry.
        /// </summary>
        /// <param name="hKey"> key of registry </param>
        /// <param name="keyName"> key name of registry </param>
        /// <param name="valueName"> value name of registry </param>
        /// <param name="defaultValue"> default value </param>
        /// <returns> registry value </returns>
        internal static T GetRegistryValue(RegType hKey, string keyName, string valueName, T defaultValue)
        {
            // Starts as the default so that every early return and every caught failure hands back
            // defaultValue.
            T value = defaultValue;
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(valueName))
            {
                return value;
            }

            RegistryKey regKey = null;

            try
            {
                if (hKey == RegType.HKEY_CURRENT_USER)
                {
                    // Opened read-only; a missing subkey gives null, and the GetValue call on it
                    // then throws, which the catch turns into the default.
                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName, false);
                }
                else if (hKey == RegType.HKEY_LOCAL_MACHINE)
                {
                    // OpenSubKey without a writable flag also opens read-only.
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
                }
                else
                {
                    // no operation
                    return value;
                }

                // using accepts a null key; the failure comes from the dereference inside.
                using (regKey)
                {
                    // if the value is not stored, return default value.
                    value = (T)(regKey.GetValue(valueName));
                    // An absent value reaches here only for reference types; for a value type such
                    // as int the cast of null throws and the catch returns the default, and a
                    // stored value of another kind, such as a string read as int, throws
                    // InvalidCastException with the same result.
                    if (value == null)
                    {
                        value = defaultValue;
                    }
                }
            }
            catch
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// CreateSubKey opens the key for writing and creates any missing part of the path; writing
        /// under HKEY_LOCAL_MACHINE needs administrative rights, and lacking them ends in false.
        /// </summary>
        internal static bool SetRegistryValue(RegType hKey, string keyName, string valueName, T value)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(valueName))
            {
                return false;
            }

            Microsoft.Win32.RegistryKey regKey = null;

            try
            {
                if (hKey == RegType.HKEY_CURRENT_USER)
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
                }
                else if (hKey == RegType.HKEY_LOCAL_MACHINE)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyName);
                }
                else
                {
                    // no operation
                    return false;
                }
 
                using (regKey)
                {
                    // SetValue picks the registry kind from the runtime type, so an int is stored
                    // as DWORD and a string as String; a null value throws and the method returns
                    // false.
                    regKey.SetValue(valueName, value);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Also uses CreateSubKey, so a missing subkey is created before the value delete is
        /// attempted.
        /// </summary>
        internal static void DeleteRegistryValue(RegType hKey, string keyName, string valueName)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(valueName))
            {
                return;
            }

            Microsoft.Win32.RegistryKey regKey = null;
            try
            {
                if (hKey == RegType.HKEY_CURRENT_USER)
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
                }
                else if (hKey == RegType.HKEY_LOCAL_MACHINE)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyName);
                }
                else
                {
                    // no operation
                    return;
                }


                using (regKey)
                {
                    // With throwOnMissingValue set to false, an absent value is not an error.
                    regKey.DeleteValue(valueName, false);
                }
            }
            catch
            {
            }
        }
	}
}
