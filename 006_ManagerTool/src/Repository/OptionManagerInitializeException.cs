/*
 * Exception carrying details of a failed initialization: a Return code, a UserManagementCategory,
 * a UserType and a text parameter. All four are read-only and are set only through the
 * constructors.
 */
using System;

using ManagerTool.Common.Wrap;

namespace ManagerTool.Repository
{
  internal class OptionManagerInitializeException : Exception
  {
    public Return clsRet
    {
      get { return _clsRet; }
    }
    /// <summary>
    /// Defaults to Return.retError, so the constructors that take no Return still report an error
    /// code.
    /// </summary>
    Return _clsRet = Return.retError;

    public UserManagementCategory enumCategory
    {
      get { return _enumCategory; }
    }
    UserManagementCategory _enumCategory;

    public UserType enumUserType
    {
      get { return _enumUserType; }
    }
    UserType _enumUserType;

    public string strParameter
    {
      get { return _strParameter; }
    }
    /// <summary>
    /// Empty rather than null when no parameter is passed, while the category and user type keep
    /// their enums' default value when not passed.
    /// </summary>
    string _strParameter = string.Empty;

    public OptionManagerInitializeException()
    {
    }

    public OptionManagerInitializeException(Return clsRet)
    {
      _clsRet = clsRet;
    }

    public OptionManagerInitializeException(UserManagementCategory enumCategory, UserType enumUserType)
    {
      _enumCategory = enumCategory;
      _enumUserType = enumUserType;
    }

    public OptionManagerInitializeException(UserManagementCategory enumCategory, UserType enumUserType, string strParam)
    {
      _enumCategory = enumCategory;
      _enumUserType = enumUserType;
      _strParameter = strParam;
    }

    public OptionManagerInitializeException(Return clsRet, UserManagementCategory enumCategory, UserType enumUserType)
    {
      _clsRet = clsRet;
      _enumCategory = enumCategory;
      _enumUserType = enumUserType;
    }

    public OptionManagerInitializeException(Return clsRet, UserManagementCategory enumCategory, UserType enumUserType, string strParam)
    {
      _clsRet = clsRet;
      _enumCategory = enumCategory;
      _enumUserType = enumUserType;
      _strParameter = strParam;
    }
  }
}
