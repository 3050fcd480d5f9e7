/*
 * Public result codes; GlobalError follows Success and so equals 1.
 */
namespace Minoza.DSS.RepositoryService.Core
{
    public enum ErrorCode
    {
        Success = 0,
        GlobalError
    };
}
