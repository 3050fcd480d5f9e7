using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// Thrown after a profile list load in which two profile files carried the same user ID and
    /// one of them was deleted.
    /// </summary>
    class MTRepositorySameIDException : MTRepositoryException
    {
        public MTRepositorySameIDException()
            : base()
        {
        }
    }
}
