/*
 * Numeric results sent to clients. Successes are 0 and 1; errors count up from 1000, so
 * Error_ServiceInInitializing is 1008.
 */
namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal enum CommandResult
    {
        Success = 0,
        Success_NoTarget = 1,
        Error_Global = 1000,
        Error_InvalidCommand = Error_Global + 1,
        Error_InvalidCommandVersion,
        Error_InvalidParameter,
        Error_FailToDecodeBase64,
        Error_FileIO,
        Error_FileIsLocked,
        Error_LockIsRemoved,
        Error_ServiceInInitializing
    }
}
