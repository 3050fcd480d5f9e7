/*
 * Repository kinds, with Unknown as the zero default value.
 */
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    internal enum RepositoryType
    {
        Unknown = 0,
        Profile = 1,
        Updater = 2,
    }
}
