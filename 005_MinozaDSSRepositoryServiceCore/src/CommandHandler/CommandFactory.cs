/*
 * Turns an incoming HTTP request into a command object. RequestParser parses the entity body; if
 * parsing fails the result is null. While the global redirect settings are in Redirect mode, every
 * parsed command other than set_redirect_rs and get_rs_state is answered by a
 * CommandReturnRedirect that carries the current redirect target. Otherwise the parsed command
 * type selects the command class, which receives the parsed parameters and the requested version.
 * Callers must expect null.
 */
using System;
using Minoza.DSS.RepositoryService.Core.CommandHandler.Command;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.HTTPServer;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal static class CommandFactory
    {
        internal static IRepositoryServiceCommand CreateCommand(HttpRequest request)
        {
            IRepositoryServiceCommand command = null;

            String strEntityBody = request.EntityBody;
            // Only the entity body is used; the method, URI and headers play no part in choosing
            // the command.
            RequestParser requestParser = new RequestParser(strEntityBody);

            if (requestParser.Parse())
            {
                RedirectInfoEventArgs redirInfo = null;
                // set_redirect_rs and get_rs_state bypass redirection. Without that exemption, a
                // service in Redirect mode could not be queried or have its redirect changed
                // through this path.
                if (CommandRedirectSettings.Instance.GetCurrentState(out redirInfo) == CommandMode.Redirect
                    && requestParser.CommandType != RequestCommand.set_redirect_rs && requestParser.CommandType != RequestCommand.get_rs_state)
                {
                    // The redirect reply is always built for version 1, whatever version the
                    // client requested.
                    command = new CommandReturnRedirect(requestParser.CommandParams, 1, redirInfo);
                    return command;
                }

                switch (requestParser.CommandType)
                {
                    case RequestCommand.read_user_profile:
                        // User and group profile requests share the read, write and delete command
                        // classes and differ only in the ProfileType passed.
                        command = new CommandReadProfile(ProfileType.User, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.write_user_profile:
                        command = new CommandWriteProfile(ProfileType.User, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.delete_user_profile:
                        command = new CommandDeleteProfile(ProfileType.User, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.read_group_profile:
                        command = new CommandReadProfile(ProfileType.Group, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.write_group_profile:
                        command = new CommandWriteProfile(ProfileType.Group, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.delete_group_profile:
                        command = new CommandDeleteProfile(ProfileType.Group, requestParser.CommandParams,
                            requestParser.CommandVersion);
                        break;
                    case RequestCommand.list_users:
                        command = new CommandListUsers(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.list_groups:
                        command = new CommandListGroups(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.get_updater_repository:
                        command = new CommandGetUpdaterRepository(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.set_updater_repository:
                        command = new CommandSetUpdaterRepository(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.unlock_profile:
                        command = new CommandUnlockProfile(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.set_redirect_rs:
                        command = new CommandSetRedirect(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.get_rs_state:
                        command = new CommandGetState(requestParser.CommandParams, requestParser.CommandVersion);
                        break;
                    case RequestCommand.command_unknown:
                        // Unrecognised commands still get a command object, built from the raw
                        // command string instead of the parsed parameters.
                        command = new CommandUnknown(requestParser.CommandString, requestParser.CommandVersion);
                        break;
                    // Any other command type leaves command null.
                    default:
                        break;
                }
            }

            // Null here means either the body did not parse or the command type had no matching
            // case.
            return command;
        }
    }
}
