/*
 * Codes for internal logging. HTTP server codes count up from 100, so Error_DataSendGlobal is 106,
 * and repository codes count up from 200.
 */
namespace Minoza.DSS.RepositoryService.Core.Common
{
    internal enum RSInternalError
    {
        Error_HTTPServerGlobal = 100,
        Error_PlatformNotSupportedException,
        Error_HttpListenerException,
        Error_SocketException,
        Error_ObjectDisposedException,
        
        Error_DataReceiveGlobal,
        Error_DataSendGlobal,

        Error_RepositoryGlobal = 200,
        Error_IOException,
        Error_UnauthorizedAccessException,
        Error_InvalidProfileException,
    }
}
