/*
 * Maps names to values of type T, with keys lower-cased and kept sorted. Every read and write
 * holds one private lock object, so the cache can be shared between threads.
 */
using System;
using System.Collections.Generic;

namespace Minoza.DSS.RepositoryService.Core.Cache
{
    internal class IdentifierCache<T>
    {
        private SortedDictionary<String, T> identifierDict = new SortedDictionary<String, T>();
        private Object syncObj = new Object();

        internal void Add(String name, T identifier)
        {
            lock (this.syncObj)
            {
                // Keys are lower-cased with the current culture, so "Alice" and "ALICE" share one
                // entry and a later Add replaces the earlier value.
                this.identifierDict[name.ToLower()] = identifier;
            }
        }

        internal T Get(String name)
        {
            T value = default(T);
            lock (this.syncObj)
            {
                this.identifierDict.TryGetValue(name.ToLower(), out value);
            }
            return value;
        }

        internal void Remove(String name)
        {
            lock (this.syncObj)
            {
                this.identifierDict.Remove(name.ToLower());
            }
        }

        internal List<KeyValuePair<String, T>> GetList()
        {
            List<KeyValuePair<String, T>> list = null;
            lock (this.syncObj)
            {
                // The list is built while the lock is held. Callers can then walk it without the
                // lock, and later cache changes do not alter it.
                list = new List<KeyValuePair<string, T>>(this.identifierDict);
            }
            return list;
        }
    }
}
