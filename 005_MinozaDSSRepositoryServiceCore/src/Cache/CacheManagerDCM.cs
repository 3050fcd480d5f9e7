/*
 * Builds an in-memory lookup of user profiles. Each entry is keyed by the profile's file name
 * without its extension and holds that profile's DCM/IdInformation node. InitializeAsync starts a
 * dedicated thread, and InitializeMain only builds when RepositoryManagerDCM reports ready, since
 * hasSerialized always returns false. If the repository is not ready, nothing is built,
 * initializedUser stays false and DCMUsers keeps returning null. BuildCacheFromProfiles registers
 * every top-level *.xml file in parallel and only then sets the flag. RegisterUserProfile is
 * internal, so a single profile can also be added later.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Minoza.DSS.RepositoryService.Core.Common;
using Minoza.DSS.RepositoryService.Core.Log;
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.Cache
{
    internal class CacheManagerDCM
    {
        private static readonly CacheManagerDCM singleInstance = new CacheManagerDCM();
        /// <summary>
        /// Volatile so that a reader on another thread sees the flag once the worker thread sets
        /// it.
        /// </summary>
        private volatile bool initializedUser;
        private IdentifierCache<XmlNode> dcmUsers = new IdentifierCache<XmlNode>();

        private CacheManagerDCM()
        { }

        internal static CacheManagerDCM Instance
        {
            get { return singleInstance; }
        }

        internal bool IsFinishedUserInitialize()
        {
            return initializedUser;
        }

        internal IdentifierCache<System.Xml.XmlNode> DCMUsers
        {
            get
            {
                // Callers must treat null as "still initializing", not as "no users".
                if (!this.IsFinishedUserInitialize())
                {
                    return null;
                }
                return dcmUsers;
            }
        }

        internal void InitializeAsync()
        {
            Thread thread = new Thread(InitializeMain);
            thread.Start();
        }

        private bool hasSerialized()
        {
            return false;
        }

        private void InitializeMain()
        {
            if (hasSerialized())
            {
                return;
            }
            else
            {
                if (RepositoryManagerDCM.Instance.IsReady())
                {
                    this.BuildCacheFromProfiles();
                }
            }
        }

        private void BuildCacheFromProfiles()
        {
            string strUserRoot = RepositoryManagerDCM.Instance.UserProfileRepositoryPath;
            string[] dcmFiles = Directory.GetFiles(strUserRoot, "*.xml", SearchOption.TopDirectoryOnly);
            if (dcmFiles.Length > 0)
            {
                // Each file is read and added on a thread-pool thread, so several Add calls on
                // dcmUsers can run at once.
                Parallel.ForEach<string>(dcmFiles, this.RegisterUserProfile);
            }
            // Set only after Parallel.ForEach has returned, and also when the folder holds no XML
            // files.
            initializedUser = true;
        }

        internal void RegisterUserProfile(string profile)
        {
            // The extension check is case-insensitive, so "a.XML" is accepted and "a.txt" is
            // skipped.
            if (!IsValidProfileExtension(profile))
            {
                return;
            }
            
            // For example, "root\\abc.xml" gives the identifier "abc", which is both the cache key
            // and the name ProfileStreamDCM opens.
            string strIdentifier = Path.GetFileNameWithoutExtension(profile);
            ProfileStreamDCM ps = new ProfileStreamDCM(strIdentifier, false);
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = ps.ReadXml();
                ps.Close();
            }
            catch (XmlException)
            {
                RSLog.Instance.Error.Write(RSInternalError.Error_InvalidProfileException, profile);
                return;
            }
            if (xmlDoc != null)
            {
                // The XPath is relative to the document, so the root element must be DCM.
                XmlNode node = xmlDoc.SelectSingleNode("DCM/IdInformation");
                if (node != null)
                {
                    dcmUsers.Add(strIdentifier, node);
                }
                else
                {
                    // A profile without the node is logged by file name only and not cached.
                    RSLog.Instance.Error.Write(RSInternalError.Error_InvalidProfileException, Path.GetFileName(profile));
                }
            }
            
        }

        private bool IsValidProfileExtension(string profile)
        {
            string extension = Path.GetExtension(profile);
            if (string.Compare(extension, ".xml", true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
