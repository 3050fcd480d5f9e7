/*
=========================================================

  CommandFactoryDCM.cs

==========================================================
 @class CommandFactoryDCM
 @brief 解析したHTTPリクエストからコマンドオブジェクトを作成する

 @date  2014/01/24
*/


using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.CommandHandler.DCMCommand;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.HTTPServer;
using Minoza.DSS.RepositoryService.Core.Log;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    /// <summary>
    /// Builds the command object for one DCM request from its HTTP entity body. RequestParser reads
    /// the body first, and a body that fails to parse yields null. While CommandRedirectSettingsDCM
    /// reports redirect mode, every parsed command except dcm_set_redirect_rs and dcm_get_rs_state
    /// is answered with a redirect reply instead of running. Otherwise the parsed command type
    /// picks one concrete command, with the three profile commands fixed to ProfileType.User.
    /// RequestHandler executes a non-null result and answers null with 501 Not Implemented.
    /// </summary>
    internal static class CommandFactoryDCM
    {
        internal static IRepositoryServiceCommand CreateCommand(HttpRequest request)
        {
            // Stays null when parsing fails or when the command type reaches the default branch,
            // which the caller turns into a 501 reply.
            IRepositoryServiceCommand command = null;
            string entityBody = request.EntityBody;

            // build request parser.
            RequestParser parser = new RequestParser(entityBody);

            // Parse() must run before CommandType, CommandParams, CommandString or CommandVersion
            // are read.
            if (parser.Parse())
            {
                // Filled through the out parameter of GetCurrentState and only passed on when the
                // mode is Redirect.
                RedirectInfoEventArgs redirectInfo = null;
                /*
                 if redirect mode is active,
                 all commands except dcm_set_redirect_rs and dcm_get_rs_state will be redirected.
                */
                if (CommandRedirectSettingsDCM.Instance.GetCurrentState(out redirectInfo) == CommandMode.Redirect &&
                    parser.CommandType != RequestCommand.dcm_set_redirect_rs &&
                    parser.CommandType != RequestCommand.dcm_get_rs_state)
                {
                    // The redirect reply is built with version 1 whatever version the request
                    // asked for, and carries the redirect info returned by GetCurrentState.
                    command = new DCMCommandReturnRedirect(parser.CommandParams, 1, redirectInfo);
                }
                else
                {
                    switch (parser.CommandType)
                    {
                        case RequestCommand.dcm_read_user_profile:
                            command = new DCMCommandReadProfile(ProfileType.User, parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_write_user_profile:
                            command = new DCMCommandWriteProfile(ProfileType.User, parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_delete_user_profile:
                            command = new DCMCommandDeleteProfile(ProfileType.User, parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_list_users:
                            command = new DCMCommandListUsers(parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_get_updater_repository:
                            command = new DCMCommandGetUpdaterRepository(parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_set_updater_repository:
                            command = new DCMCommandSetUpdaterRepository(parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_set_redirect_rs:
                            command = new DCMCommandSetRedirect(parser.CommandParams, parser.CommandVersion);
                            break;
                        case RequestCommand.dcm_get_rs_state:
                            command = new DCMCommandGetState(parser.CommandParams, parser.CommandVersion);
                            break;
                        // A command name the parser did not recognise still gets a command object,
                        // built from the raw command string, so it is answered with a response
                        // body instead of a 501.
                        case RequestCommand.command_unknown:
                            command = new CommandUnknown(parser.CommandString, parser.CommandVersion);
                            break;
                        // Any command type not listed here leaves command null.
                        default:
                            break;
                    }
                }
            }

            return command;
        }
    }
}
