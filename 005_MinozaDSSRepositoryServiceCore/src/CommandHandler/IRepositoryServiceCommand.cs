/*
 * Commands run Execute first, then report their result and XML response body.
 */
using System;

namespace Minoza.DSS.RepositoryService.Core.CommandHandler
{
    internal interface IRepositoryServiceCommand
    {
        void Execute();

        CommandResult GetResult();

        String GetResponseBody();
    }
}
