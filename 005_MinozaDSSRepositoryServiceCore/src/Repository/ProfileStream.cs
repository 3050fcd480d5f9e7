using System;
using System.IO;
using System.Xml;
using Minoza.DSS.RepositoryService.Core.Common;

namespace Minoza.DSS.RepositoryService.Core.Repository
{
    /// <summary>
    /// Holds at most one handle to one profile file, opened when a read or write method first needs
    /// it.
    /// </summary>
    internal class ProfileStream : IDisposable
    {
        private enum OpenPurpose
        {
            ForRead = 1,
            ForWrite = 2
        }

        private OpenPurpose currentPurpose = OpenPurpose.ForRead;

        private ProfileType profileType;
        private string targetName;
        private bool needLock;
        private FileStream stream;
        private bool created = false;
        private DateTime lockedTime;

        internal ProfileStream(ProfileType type, string target, bool bLock)
        {
            profileType = type;
            targetName = target;
            needLock = bLock;
        }

        ~ProfileStream()
        {
            Dispose(false);
        }

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
        }

        #endregion IDisposable members

        private void Open(OpenPurpose purpose)
        {
            if (stream != null)
            {
                // A write request closes the current handle so that the file is reopened below
                // with write access.
                if (purpose == OpenPurpose.ForWrite && currentPurpose == OpenPurpose.ForRead)
                {
                    this.Close();
                }
                else
                {
                    return; //already opened.
                }
            }

            string filePath = GetProfileFullPath();

            FileMode mode = FileMode.Open;
            FileAccess access = FileAccess.Read;
            FileShare share = FileShare.Read;

            // Locking or writing takes the file unshared, so other opens fail until Close. A
            // missing file is created at that point.
            if (needLock || purpose == OpenPurpose.ForWrite)
            {
                access = FileAccess.ReadWrite;
                share = FileShare.None;

                if (!File.Exists(filePath))
                {
                    mode = FileMode.CreateNew;
                    created = true;
                }

                lockedTime = DateTime.Now;
            }

            stream = new FileStream(filePath, mode, access, share);
        }

        internal void Close()
        {
            Dispose(true);
        }

        internal void CancelClose()
        {
            long length = 0;
            if (stream != null)
            {
                length = stream.Length;
            };

            this.Close();

            // Length was read before Close cleared the stream. On cancel, only a file this
            // instance created and left empty is removed.
            if (created && length == 0)
            {
                Delete();
            }
        }

        internal byte[] ReadAll()
        {
            Open(OpenPurpose.ForRead);
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            return data;
        }

        internal XmlDocument ReadXml()
        {
            Open(OpenPurpose.ForRead);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(stream);
            return xmlDocument;
        }

        internal void Overwrite(byte[] data)
        {
            Open(OpenPurpose.ForWrite);

            if (data != null)
            {
                // Truncating first leaves no tail of longer old content. Null data leaves the file
                // unchanged but still open for writing.
                stream.SetLength(0);
                stream.Write(data, 0, data.Length);
            }
        }

        internal void Empty()
        {
            Open(OpenPurpose.ForWrite);
            stream.SetLength(0);
        }

        internal void Delete()
        {
            if (stream != null)
            {
                // The held handle is truncated and then closed, because File.Delete fails on a
                // file held unshared. The content is gone even if the delete then fails.
                Empty();
                stream.Close();
                stream = null;
            }
            File.Delete(GetProfileFullPath());
        }

        #region Helper functions

        internal string GetProfileFullPath()
        {
            // A target "sales" maps to "sales.xml" in the user or group folder.
            string fileName = targetName + ".xml";
            if (profileType == ProfileType.User)
            {
                return CombineWithinFolder(RepositoryManager.Instance.UserProfileRepositoryPath, fileName);
            }
            else if (profileType == ProfileType.Group)
            {
                return CombineWithinFolder(RepositoryManager.Instance.GroupProfileRepositoryPath, fileName);
            }
            else
            {
                return null;
            }
        }

        private static string CombineWithinFolder(string folder, string fileName)
        {
            string combined = Path.Combine(folder, fileName);
            // An empty folder is checked as the current directory.
            string folderFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!folderFull.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !folderFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                folderFull += Path.DirectorySeparatorChar;
            }
            string combinedFull = Path.GetFullPath(combined);
            // The separator added above keeps a sibling such as "repo2" from passing as inside
            // "repo". Names such as "..\x" that resolve outside the folder are rejected, with case
            // ignored.
            if (!combinedFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Profile name resolves outside the repository folder.");
            }
            return combined;
        }

        #endregion
    }
}
