/*
 * Builds in-memory caches of group and user identifiers from the XML profile files in the
 * repository folders, on a background thread. InitializeAsync starts that thread, which scans the
 * group folder and then the user folder. Each file in a folder is registered in parallel into
 * separate DM and TM caches keyed by file name. The four cache accessors return null until their
 * half of the scan has finished, so callers must handle null. The register methods are internal,
 * so a single profile can also be added, refreshed or dropped without a full rescan.
 */
using System.Threading;
using System.IO;
using Minoza.DSS.RepositoryService.Core.Log;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Data;
using Minoza.DSS.RepositoryService.Core.Util;
using System.Xml;

namespace Minoza.DSS.RepositoryService.Core.Cache
{
    internal class CacheManager
    {
        private CacheManager() { }
        private static readonly CacheManager singleInstance = new CacheManager();
        internal static CacheManager Instance
        {
            get
            {
                return singleInstance;
            }
        }

        /// <summary>
        /// Set by the build thread and read from request threads; volatile makes a true value
        /// visible to other threads without a lock. Neither flag is reset anywhere in this class.
        /// </summary>
        private volatile bool initializedGroup = false;
        private volatile bool initializedUser = false;

        internal bool IsFinishedGroupInitialize() { return this.initializedGroup; }
        internal bool IsFinishedUserInitialize() { return this.initializedUser; }

        private IdentifierCache<GroupIdentifier> dmGroups = new IdentifierCache<GroupIdentifier>();
        internal IdentifierCache<GroupIdentifier> DMGroups 
        {
            get
            {
                // Null rather than a partly filled cache: while the scan runs, entries are still
                // being added, so a lookup miss would not mean the group is absent.
                if (this.IsFinishedGroupInitialize() == false)
                {
                    return null;
                }

                return dmGroups;
            }
        }
        private IdentifierCache<GroupIdentifier> tmGroups = new IdentifierCache<GroupIdentifier>();
        internal IdentifierCache<GroupIdentifier> TMGroups 
        {
            get
            {
                if (this.IsFinishedGroupInitialize() == false)
                {
                    return null;
                }

                return tmGroups;
            }
        }
        private IdentifierCache<UserIdentifier> dmUsers = new IdentifierCache<UserIdentifier>();
        internal IdentifierCache<UserIdentifier> DMUsers
        {
            get
            {
                if (this.IsFinishedUserInitialize() == false)
                {
                    return null;
                }

                return dmUsers;
            }
        }
        private IdentifierCache<UserIdentifier> tmUsers = new IdentifierCache<UserIdentifier>();
        internal IdentifierCache<UserIdentifier> TMUsers
        {
            get
            {
                if (this.IsFinishedUserInitialize() == false)
                {
                    return null;
                }

                return tmUsers;
            }
        }

        /// <summary>
        /// Returns at once. The scan runs on a new foreground thread, which keeps the process alive
        /// until it ends; callers learn that it has finished only by polling the two IsFinished
        /// methods.
        /// </summary>
        internal void InitializeAsync()
        {
            Thread initThread = new Thread(new ThreadStart(this.InitializeMain));
            initThread.Start();
        }

        private bool hasSerialized(){ return false; }
        private void InitializeMain()
        {
            if (this.hasSerialized() == true)
            {
                return;
            }

            // If the repository is not ready, nothing is built and both flags stay false, so all
            // four accessors keep returning null.
            if (RepositoryManager.Instance.IsReady() == true)
            {
                this.BuildCacheFromProfiles();
            }
        }

        private void BuildCacheFromProfiles()
        {
            string groupProfileRepositoryPath = RepositoryManager.Instance.GroupProfileRepositoryPath;
            // A three-letter extension pattern also matches longer extensions that start with it,
            // such as name.xmlx. This is why each register method checks the extension again.
            string[] groupProfiles = Directory.GetFiles(groupProfileRepositoryPath, "*.xml", SearchOption.TopDirectoryOnly); 
            if (groupProfiles.Length > 0)
            {
                // Files are registered concurrently, so Add and Remove on each cache are called
                // from several threads at once. ForEach returns only after every file has been
                // handled.
                System.Threading.Tasks.Parallel.ForEach(groupProfiles, this.RegisterGroupProfile);
            }
            // Group caches become visible before the user scan starts, so group lookups can
            // succeed while the user accessors still return null.
            initializedGroup = true;

            string userProfileRepositoryPath = RepositoryManager.Instance.UserProfileRepositoryPath;
            string[] userProfiles = Directory.GetFiles(userProfileRepositoryPath, "*.xml", SearchOption.TopDirectoryOnly);
            if (userProfiles.Length > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(userProfiles, this.RegisterUserProfile);
            }
            initializedUser= true;
        }

        /// <summary>
        /// Reads a profile for the cache. A profile that is not XML is logged and gives null.
        /// </summary>
        private XmlDocument ReadProfileXml(ProfileType type, string name, string profile)
        {
            ProfileStream newStream = new ProfileStream(type, name, false);
            try
            {
                // Only an XmlException becomes null. Any other exception from creating or reading
                // the stream propagates to the caller; on the build thread that caller is
                // Parallel.ForEach.
                XmlDocument doc = newStream.ReadXml();
                newStream.Close();
                return doc;
            }
            catch (System.Xml.XmlException)
            {
                // The full path argument is used only for this log entry; the stream is located by
                // type and name.
                RSLog.Instance.Error.Write(RSInternalError.Error_InvalidProfileException, profile);
                return null;
            }
        }

        internal void RegisterGroupProfile(string profile)
        {
            if (this.IsValidProfileExtension(profile) == false)
            {
                return;
            }

            // The cache key is the file name without folder or extension, e.g. a file Sales.xml is
            // stored under Sales.
            string groupName = Path.GetFileNameWithoutExtension(profile);
            XmlDocument doc = ReadProfileXml(ProfileType.Group, groupName, profile);
            if (doc != null)
            {
                IdentifierCreater creator = new IdentifierCreater(doc);

                // DM and TM are handled independently. When the profile yields no identifier, any
                // earlier entry for this name is removed from that cache only, so re-registering
                // an edited profile also drops what it no longer yields.
                GroupIdentifier dmIdentifier = creator.GetDMGroupIdentifier();
                if (dmIdentifier != null)
                {
                    dmIdentifier.ProfilePath = profile;
                    this.dmGroups.Add(groupName, dmIdentifier);
                }
                else
                {
                    this.dmGroups.Remove(groupName);
                }

                GroupIdentifier tmIdentifier = creator.GetTMGroupIdentifier();
                if (tmIdentifier != null)
                {
                    tmIdentifier.ProfilePath = profile;
                    this.tmGroups.Add(groupName, tmIdentifier);
                }
                else
                {
                    this.tmGroups.Remove(groupName);
                }
            }
        }

        internal void RegisterUserProfile(string profile)
        {
            if (this.IsValidProfileExtension(profile) == false)
            {
                return;
            }

            string userName = Path.GetFileNameWithoutExtension(profile);
            XmlDocument doc = ReadProfileXml(ProfileType.User, userName, profile);
            if (doc != null)
            {
                IdentifierCreater creator = new IdentifierCreater(doc);

                UserIdentifier dmIdentifier = creator.GetDMUserIdentifier();
                if (dmIdentifier != null)
                {
                    // The login ID inside the profile must match the file name, ignoring case. For
                    // example, alice.xml with LoginID ALICE is accepted, while alice.xml with
                    // LoginID bob is logged and its DM entry removed.
                    if (string.Compare(dmIdentifier.LoginID, userName, true) != 0)
                    {
                        RSLog.Instance.Error.Write(RSInternalError.Error_InvalidProfileException, Path.GetFileName(profile));
                        this.dmUsers.Remove(userName);
                        // Returning here skips the TM part, so on a DM mismatch the TM cache entry
                        // for this name is left as it was.
                        return;
                    }
                    else
                    { 
                        dmIdentifier.ProfilePath = profile;
                        this.dmUsers.Add(userName, dmIdentifier);
                    }
                }
                else
                {
                    this.dmUsers.Remove(userName);
                }

                UserIdentifier tmIdentifier = creator.GetTMUserIdentifier();
                if (tmIdentifier != null)
                {
                    // The same case-insensitive check applies for TM. A mismatch removes only the
                    // TM entry and keeps the DM result registered above.
                    if (string.Compare(tmIdentifier.LoginID, userName, true) != 0)
                    {
                        RSLog.Instance.Error.Write(RSInternalError.Error_InvalidProfileException, Path.GetFileName(profile));
                        this.tmUsers.Remove(userName);
                    }
                    else
                    {
                        tmIdentifier.ProfilePath = profile;
                        this.tmUsers.Add(userName, tmIdentifier);
                    }
                }
                else
                {
                    this.tmUsers.Remove(userName);
                }
            }
        }

        private bool IsValidProfileExtension(string profile)
        {
            string ex = System.IO.Path.GetExtension(profile);
            // The comparison ignores case, so Profile.XML passes. A null path or a name without an
            // extension does not match, so it returns false.
            if (string.Compare(ex, ".xml", true) == 0)
            {
                return true;
            }

            return false;
        }
    }
}
