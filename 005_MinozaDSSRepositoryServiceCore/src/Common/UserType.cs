/*
 * User kinds; Transcriptionist follows Author and so equals 2.
 */
namespace Minoza.DSS.RepositoryService.Core.Common
{
    internal enum UserType
    {
        Unknown = 0,
        Author = 1,
        Transcriptionist
    }
}
