/*
 * Handlers for repository changes receive the sender and a RepositoryEventArgs.
 */
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    internal delegate void ChangeRepositoryHandler(object sender, RepositoryEventArgs e);
}
