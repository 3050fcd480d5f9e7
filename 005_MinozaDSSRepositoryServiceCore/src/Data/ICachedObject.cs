/*
 * Cached items render themselves as an XML node string per output version.
 */
namespace Minoza.DSS.RepositoryService.Core.Data
{
    internal interface ICachedObject
    {
        string ToNodeString(int outputVersion);
    }
}
