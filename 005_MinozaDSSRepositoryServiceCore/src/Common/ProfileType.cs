/*
 * Profile kinds; Group follows User and so equals 2.
 */
namespace Minoza.DSS.RepositoryService.Core.Common
{
    internal enum ProfileType
    {
        Unknown = 0,
        User = 1,
        Group
    }
}
