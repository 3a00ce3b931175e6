/*
 * Owns a set of InstanceCache objects, each stored under a uint key that CreateCache returns to
 * the caller. Keys come from a counter that only grows, so a deleted key is not handed out again
 * until the counter wraps. DeleteCache removes and disposes one cache; Dispose disposes every
 * remaining cache and nulls the table, after which any call throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Api
    {
    public class InstanceCacheManager : IDisposable
        {
        private uint _highestId;
        private Hashtable _cacheTable;

        public InstanceCacheManager()
            {
            _cacheTable = new Hashtable();
            _highestId = 0;
            }


        #region Dispose
        private void ReleaseCaches()
            {
            foreach (DictionaryEntry entry in _cacheTable)
                {

                InstanceCache instance = entry.Value as InstanceCache;
                if (null != instance)
                    {

                    InstanceCache toDispose = instance;
                    if (toDispose is IDisposable)
                        ((IDisposable)toDispose).Dispose();
                    }
                }

            if (_cacheTable is IDisposable)
                ((IDisposable)_cacheTable).Dispose();

            _cacheTable = null;

            }

        #endregion

        /// <summary>
        /// Returns null for a key that was never created or has already been deleted.
        /// </summary>
        public InstanceCache GetCache(uint key)
            {
            if (_cacheTable.ContainsKey(key))
                return _cacheTable[key] as InstanceCache;

            return null;
            }

        /// <summary>
        /// creates a cache and puts it in the instance cache manager.
        /// Returns the key required to access the cache.
        /// </summary>
        public uint CreateCache()
            {
            // Post-increment returns the old value: the first call yields 0 and leaves the counter
            // at 1, the next yields 1.
            uint key = _highestId++;

            // If the counter has wrapped to a key still in use, the existing cache is kept and its
            // key returned.
            if (!_cacheTable.ContainsKey(key))
                _cacheTable.Add(key, new InstanceCache());


            return key;
            }

        /// <summary>
        /// deletes the cache associated with the key
        /// </summary>
        /// <param name="key">the key of the cache</param>
        public void DeleteCache(uint key)
            {

            if (_cacheTable.ContainsKey(key))
                {
                InstanceCache cache = _cacheTable[key] as InstanceCache;

                // Removing before disposing ensures the table never holds a disposed cache.
                _cacheTable.Remove(key);

                if (null != cache)
                    cache.Dispose();
                }

            }


        protected virtual void Dispose(bool disposing)
            {
            if (disposing)
                {
                this.ReleaseCaches();
                }
            }

        #region public IDisposable members

        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        #endregion

        }
    }
