/*
 * Holds the DCM profile and updater root paths. Initialize stores both, then makes sure the user
 * profile folder exists and can be written; only when both checks pass does IsReady report true.
 * Changing the updater root stores the new path and raises ChangeRepository for subscribers, and
 * ReleaseLockedFiles forwards to LockedFileManagerDCM. Only the profile root is checked at
 * start-up; the updater root is taken as given.
 */
using System;
using System.Text;
using System.IO;
using System.Security.AccessControl;

using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Log;
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    /// <summary>
    /// A singleton class that manages profile/updater repositoty.
    /// </summary>
    class RepositoryManagerDCM
    {
       
        private RepositoryManagerDCM()
        {
        }

        private static readonly RepositoryManagerDCM singleInstance = new RepositoryManagerDCM();

        internal static RepositoryManagerDCM Instance
        {
            get { return RepositoryManagerDCM.singleInstance; }
        }

        internal event ChangeRepositoryHandler ChangeRepository;

        private bool initializedSuccessfully = false;

        private string profileRepositoryRootPath;
        private string updaterRepositoryRootPath;

        internal void Initialize(string profileRootPath, string updaterRootPath)
        {
            this.ProfileRepositoryRootPath = profileRootPath;
            this.UpdaterRepositoryRootPath = updaterRootPath;

            // The && runs the write test only once the folder exists or has been created. A
            // failure in either check leaves IsReady false, and no retry follows.
            if (this.CheckProfileRepositoryExisting() && this.CheckProfileRepositoryWriteAccess())
            {
                // Initialize never sets the flag back to false, so a later call after a success
                // keeps IsReady true whatever its own checks find.
                this.initializedSuccessfully = true;
            }
        }

        internal bool IsReady()
        {
            return this.initializedSuccessfully;
        }

        internal void ReleaseLockedFiles()
        {
            LockedFileManagerDCM.Instance.Clear();
        }

        internal string ProfileRepositoryRootPath
        {
            get { return this.profileRepositoryRootPath; }
            private set
            {
                this.profileRepositoryRootPath = value;
            }
        }

        internal string UpdaterRepositoryRootPath
        {
            get { return this.updaterRepositoryRootPath; }
            private set
            {
                this.updaterRepositoryRootPath = value;
            }
        }

        internal string UserProfileRepositoryPath
        {
            // Example: a root of C:\Repo gives C:\Repo\DCM\UserProfiles\User. A null root makes
            // Path.Combine throw, and CheckProfileRepositoryExisting catches and logs that
            // exception.
            get { return System.IO.Path.Combine(this.ProfileRepositoryRootPath, @"DCM\UserProfiles\User"); }
        }

        internal bool ChangeProfileRepositoryRootpath(string newPath)
        {
          return false;
        }

        internal bool ChangeUpdaterRepositoryRootPath(string newPath)
        {
            // The path is neither checked nor created here, and the method always returns true.
            this.UpdaterRepositoryRootPath = newPath;
            RepositoryEventArgs e = new RepositoryEventArgs(RepositoryType.Updater, newPath);
            this.OnChangeRepository(e);
            return true;
        }

        private bool CheckProfileRepositoryExisting()
        {
            try
            {
                // CreateDirectory also makes any missing parent folders, so a fresh root gets the
                // whole DCM\UserProfiles\User chain.
                if (!System.IO.Directory.Exists(this.UserProfileRepositoryPath))
                {
                    System.IO.Directory.CreateDirectory(this.UserProfileRepositoryPath);
                }
            }
            catch (System.UnauthorizedAccessException e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_UnauthorizedAccessException, e);
                return false;
            }
            catch (System.IO.IOException e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_IOException, e);
                return false;
            }
            catch (Exception e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_RepositoryGlobal, e);
                return false;
            }

            return true;
        }

        private bool CheckProfileRepositoryWriteAccess()
        {
            // A GUID name keeps the test file apart from real profiles; the same text is also the
            // content written.
            string testfile = Guid.NewGuid().ToString();

            ProfileStreamDCM stream = new ProfileStreamDCM(testfile, true);

            try
            {
                stream.Overwrite(System.Text.Encoding.UTF8.GetBytes(testfile));
                // Delete follows the write so that a successful check leaves no file behind.
                stream.Delete();
            }
            catch (System.IO.IOException e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_IOException, e);
                return false;
            }
            catch (Exception e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_RepositoryGlobal, e);
                return false;
            }

            return true;
        }

        protected virtual void OnChangeRepository(RepositoryEventArgs e)
        {   
            // With no subscribers the event is null, and the change is kept only in memory.
            if (ChangeRepository != null)
            {
                ChangeRepository(this, e);
            }
        }

    }
}
