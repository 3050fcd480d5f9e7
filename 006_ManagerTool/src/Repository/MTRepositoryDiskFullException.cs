using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// Thrown when a write to the repository fails because its disk is full.
    /// </summary>
    class MTRepositoryDiskFullException : MTRepositoryException
    {
        private string _strPath;

        /// <summary>The path whose write failed.</summary>
        public string strPath
        {
            get { return _strPath; }
        }

        public MTRepositoryDiskFullException(Exception ex, string strPath)
            : base(ex)
        {
            _strPath = strPath;
        }
    }
}
