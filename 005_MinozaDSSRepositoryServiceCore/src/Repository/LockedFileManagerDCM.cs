/*
 * Keeps open profile streams by lock ID so that a later call can take them back. Set stores a
 * stream, Get hands it out once and forgets it, and Clear cancels every held stream and empties
 * the table. The table and its lock are static and every access takes the lock, so calls from
 * several threads all see one map.
 */
using System.Collections.Generic;

using Minoza.DSS.RepositoryService.Core.Log;
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    class LockedFileManagerDCM
    {
        private static readonly LockedFileManagerDCM singleInstance = new LockedFileManagerDCM();
        private static Dictionary<string, ProfileStreamDCM> lockedFile = new Dictionary<string, ProfileStreamDCM>();
        private static object syncObj = new object();

        private LockedFileManagerDCM()
        {
        }

        internal static LockedFileManagerDCM Instance
        {
            get { return LockedFileManagerDCM.singleInstance; }
        }

        internal void Set(string lockID, ProfileStreamDCM stream)
        {
            lock (LockedFileManagerDCM.syncObj)
            {
                // A second Set with an ID that is already held is ignored, and the first stream
                // stays.
                if (!LockedFileManagerDCM.lockedFile.ContainsKey(lockID))
                {
                    LockedFileManagerDCM.lockedFile.Add(lockID, stream);
                }
            }
        }
        
        internal ProfileStreamDCM Get(string lockid)
        {
            ProfileStreamDCM stream = null;
            lock (LockedFileManagerDCM.syncObj)
            {
                if (LockedFileManagerDCM.lockedFile.ContainsKey(lockid))
                {
                    stream = LockedFileManagerDCM.lockedFile[lockid];
                    // The entry is removed on read, so a second Get with the same ID returns null.
                    LockedFileManagerDCM.lockedFile.Remove(lockid);
                }
            }

            return stream;
        }

        internal void Clear()
        {
            lock (LockedFileManagerDCM.syncObj)
            {
                if (LockedFileManagerDCM.lockedFile.Count > 0)
                {
                    foreach (KeyValuePair<string, ProfileStreamDCM> kvp in LockedFileManagerDCM.lockedFile)
                    {
                        ProfileStreamDCM psd = kvp.Value;
                        if (psd != null)
                        {
                            // Null entries, which Set accepts, are skipped here but still cleared
                            // below.
                            psd.CancelClose();
                        }
                    }
                }

                LockedFileManagerDCM.lockedFile.Clear();
            }
        }
    }
}
