/*
 * Registry hive selector; None is zero and the two hives are 2 and 3.
 */
namespace Minoza.DSS.RepositoryService.Core.Util
{
    internal enum RegType
    {
        None = 0,
        HKEY_CURRENT_USER = 0x02,
        HKEY_LOCAL_MACHINE = 0x03
    }
}
