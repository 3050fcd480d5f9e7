/*
 * Carries which repository changed and its new path to ChangeRepository event handlers;
 * RepositoryManager raises it with RepositoryType.Updater when the updater root path changes.
 */
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    using System;

    internal class RepositoryEventArgs : EventArgs
    {
        internal RepositoryType repositoryType;    // Repository type.
        internal string repositoryPath;            // Repository path.

        internal RepositoryEventArgs(RepositoryType type, string path)
        {
            this.repositoryType = type;
            this.repositoryPath = path;
        }
    }
}
