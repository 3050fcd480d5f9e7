/*
 * Keeps open profile streams keyed by lock ID, so a stream opened by one request can be picked up
 * by a later one. Set registers a stream, Get hands it over and removes it in one step, and Clear
 * calls CancelClose on every stored stream and empties the map. All three take the same static
 * lock object.
 */
namespace Minoza.DSS.RepositoryService.Core.Repository
{
    using System;
    using System.Collections.Generic;
    using Minoza.DSS.RepositoryService.Core.Common;
    using Minoza.DSS.RepositoryService.Core.Log;

    internal class LockedFileManager
    {
        /** Singleton instance **/
        private static readonly LockedFileManager singleInstance = new LockedFileManager ();

        private LockedFileManager()
        {
        }

        internal static LockedFileManager Instance
        {
            get { return singleInstance; }
        }

        /** Stores key: lockID, value: filestream-object **/
        private static Dictionary<string, ProfileStream> lockedFile = new Dictionary<string, ProfileStream>();
        private static Object syncObj = new Object();

        internal void Set(string lockID, ProfileStream stream)
        {
            lock (syncObj)
            {
                // A duplicate lock ID keeps the stream already stored, and the new one is not
                // registered.
                if (!lockedFile.ContainsKey(lockID))
                {
                    lockedFile.Add(lockID, stream);
                }
            }
        }

        internal ProfileStream Get(string lockid)
        {
            ProfileStream stream = null;

            lock (syncObj)
            {
                if (lockedFile.ContainsKey(lockid))
                {
                    stream = lockedFile[lockid];
                    // Removal under the same lock means two concurrent Gets for one ID cannot both
                    // receive the stream.
                    lockedFile.Remove(lockid);
                }
            }

            return stream;
        }

        internal void Clear()
        {
            lock (syncObj)
            {
                if (lockedFile.Count > 0)
                {
                    Dictionary<string, ProfileStream>.Enumerator e;
                    KeyValuePair<string, ProfileStream> p;

                    e = lockedFile.GetEnumerator();
                    while (e.MoveNext())
                    {
                        p = e.Current;
                        ProfileStream ps = p.Value;
                        if (ps != null)
                        {
                            ps.CancelClose();
                        }
                    }
                }

                // Once emptied, every earlier lock ID makes Get return null.
                lockedFile.Clear();
            }
        }
    }
}
