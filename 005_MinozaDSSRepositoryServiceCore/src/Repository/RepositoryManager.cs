namespace Minoza.DSS.RepositoryService.Core.Repository
{
    using System;
    using System.IO;
    using System.Text;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Log;

    /**
     * Repository Manager.
     */
    internal class RepositoryManager
    {
        /** Singleton instance **/
        private static readonly RepositoryManager singleInstance = new RepositoryManager();

        private RepositoryManager ()
        {
        }

        /** Get singleton instance **/
        internal static RepositoryManager Instance
        {
            get { return singleInstance; }
        }

        /** This event will be triggered when Repository path is changed **/
        internal event ChangeRepositoryHandler ChangeRepository;

        /** Whether this manager is initialized successfully **/
        private bool initializedSuccessfully;

        /** Profile repository path **/
        private string profileRepositoryRootPath;

        /** Updater repository path **/
        private string updaterRepositoryRootPath;
        
        /**
         * Initializes repository manager.
         * 
         * @param profileRootPath Root path of Profile repository.
         */ 
        internal void Initialize(string profileRootPath, string updaterRootPath)
        {
            // The paths are stored before the checks, so they stay set even when initialization
            // fails.
            ProfileRepositoryRootPath = profileRootPath;
            UpdaterRepositoryRootPath = updaterRootPath;

            // The write check runs only once the directories exist.
            if (CheckProfileRepositoryExisting() && CheckProfileRepositoryWriteAccess())
            {
                // Nothing resets this flag, so a later failure cannot undo an earlier success.
                initializedSuccessfully = true;
            }
        }

        /**
         * Check this manager is ready(Initialized successfully).
         * 
         * @return TRUE if initialized successfully.
         */
        internal bool IsReady()
        {
            return initializedSuccessfully;
        }

        /**
         * Release all locked profile files.
         */
        internal void ReleaseLockedFiles()
        {
            // Pending locks are cancelled rather than saved, so lock IDs handed to clients stop
            // working.
            LockedFileManager.Instance.Clear();
        }

        /*
         * Profile Repository root path.
         */
        internal string ProfileRepositoryRootPath
        {
            get { return this.profileRepositoryRootPath; }
            private set { this.profileRepositoryRootPath = value; }
        }

        /*
         * Updater Repository root path.
         */
        internal string UpdaterRepositoryRootPath
        {
            get { return this.updaterRepositoryRootPath; }
            private set { this.updaterRepositoryRootPath = value; }
        }

        /*
         * User Profile Repository path.
         */
        internal string UserProfileRepositoryPath
        {
            // Both profile paths derive from the root on each call; a null root makes Path.Combine
            // throw.
            get { return Path.Combine(ProfileRepositoryRootPath, @"R6\UserProfiles\User"); }
        }

        /*
         * Group Profile Repository path.
         */
        internal string GroupProfileRepositoryPath
        {
            get { return Path.Combine(ProfileRepositoryRootPath, @"R6\UserProfiles\Group"); }
        }

        /**
         * Call this to change profile repository root path
         */
        internal bool ChangeProfileRepositoryRootpath(string newPath)
        {
            // Not Implemented
            return false;
        }

        /**
         * Call this to change updater repository root path
         */
        internal bool ChangeUpdaterRepositoryRootPath(string newPath)
        {
            // The new path is not checked for existence or write access.
            UpdaterRepositoryRootPath = newPath;

            // Raise ChangeRepository event, users of RepositoryManager will be notified
            RepositoryEventArgs eventArgs = new RepositoryEventArgs(RepositoryType.Updater, newPath);
            // Handlers run synchronously on the calling thread before true is returned.
            OnChangeRepository(eventArgs);

            return true;
        }

        /**
         * Check repository paths exists(not mixed up and etc.)
         * This method will create new directories if they doesn't exists
         */
        private bool CheckProfileRepositoryExisting()
        {
            try
            {
                // CreateDirectory also creates missing parents such as the R6 folder.
                if (!Directory.Exists(UserProfileRepositoryPath))
                {
                    Directory.CreateDirectory(UserProfileRepositoryPath);
                }

                if (!Directory.Exists(GroupProfileRepositoryPath))
                {
                    Directory.CreateDirectory(GroupProfileRepositoryPath);
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_UnauthorizedAccessException, uae);
                return false;
            }
            catch (IOException ioe)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_IOException, ioe);
                return false;
            }
            catch (System.Exception e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_RepositoryGlobal, e);                
                return false;
            }

            return true;
        }

        /**
         * Check repository paths are writable, by trying write & delete
         *
         * @return TRUE if it is writable. FALSE if it is not.
         */
        private bool CheckProfileRepositoryWriteAccess()
        {
            // A GUID name avoids clashing with a real profile file.
            string tempFileName = System.Guid.NewGuid().ToString();
            // The stream is constructed outside the try, so a constructor failure propagates out
            // of Initialize.
            ProfileStream ps = new ProfileStream(ProfileType.User, tempFileName, true);

            try
            {
                ps.Overwrite(Encoding.UTF8.GetBytes(tempFileName));
                // The test file is deleted again so the check leaves nothing behind.
                ps.Delete();
            }
            catch (IOException ioe)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_IOException, ioe);
                return false;
            }
            catch (System.Exception e)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_RepositoryGlobal, e);
                return false;
            }
            finally
            {
                if (ps != null)
                {
                    // The stream is disposed whether the write check passed or failed.
                    ps.Dispose();
                }
            }

            return true;
        }

        /**
	     * Raise ChangeRepository Event - Event will be triggered when repository path is changed.
	     */
        protected virtual void OnChangeRepository(RepositoryEventArgs e)
        {
            // With no subscribers, raising the event does nothing.
            if (ChangeRepository != null)
            {
                ChangeRepository(this, e);
            }
        }
    }
}
