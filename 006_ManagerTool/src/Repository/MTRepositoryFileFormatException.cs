using System;

namespace ManagerTool.Repository
{
    /// <summary>
    /// Thrown when a file in the repository cannot be read in its expected format.
    /// </summary>
    class MTRepositoryFileFormatException : MTRepositoryException
    {
        private string _strFilePath;

        /// <summary>The file that could not be read.</summary>
        public string strFilePath
        {
            get { return _strFilePath; }
        }

        public MTRepositoryFileFormatException(string strFilePath)
            : base((Exception)null)
        {
            _strFilePath = strFilePath;
        }

        public MTRepositoryFileFormatException(Exception ex, string strFilePath)
            : base(ex)
        {
            _strFilePath = strFilePath;
        }
    }
}
