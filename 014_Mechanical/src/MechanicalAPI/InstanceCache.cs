/*
 * Stores IECInstance objects in a Hashtable keyed by ulong id so callers can add, look up and
 * remove them by id. The cache owns what it holds: Clear disposes each stored instance that
 * implements IDisposable, while RemoveInstance hands the instance back undisposed. Dispose runs
 * Clear and then sets the table to null, so any later call on the object throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Api
    {
    public class InstanceCache : IDisposable
        {

        private Hashtable _cache;

        public InstanceCache()
            {
            _cache = new Hashtable();
            }


        #region Dispose
        private void ReleaseCache()
            {

            Clear();

            if (_cache is IDisposable)
                ((IDisposable)_cache).Dispose();

            _cache = null;

            }


        /// <summary>
        /// Adds the IECInstance
        /// </summary>
        /// <param name="id">the id of the instance</param>
        /// <param name="instance">the instance to add</param>
        public void AddInstance(ulong id, IECInstance instance)
            {
            // An id already present keeps its first instance and the new one is ignored, since
            // Hashtable.Add would throw ArgumentException on a duplicate key.
            if (!_cache.ContainsKey(id))
                _cache.Add(id, instance);
            }

        /// <summary>
        /// gets the IECInstance with the given id
        /// </summary>
        /// <param name="id">the id of the instance</param>
        public IECInstance GetInstance(ulong id)
            {
            IECInstance instance = null;
            // Yields null for an unknown id, so callers must check the result before use.
            if (_cache.ContainsKey(id))
                instance = _cache[id] as Bentley.ECObjects.Instance.IECInstance;

            return instance;
            }

        /// <summary>
        /// Removes the instance from the cache 
        /// </summary>
        /// <param name="id">the id of the instance</param>
        public IECInstance RemoveInstance(ulong id)
            {
            IECInstance instance = null;
            if (_cache.ContainsKey(id))
                {
                instance = _cache[id] as Bentley.ECObjects.Instance.IECInstance;
                // The entry is dropped without disposing the instance, so the caller takes over
                // its disposal.
                _cache.Remove(id);
                }

            return instance;
            }

        /// <summary>
        /// clears the cache.
        /// </summary>
        public void Clear()
            {
            // Instances are disposed during enumeration and the table is emptied only afterwards,
            // because removing entries inside the foreach would throw InvalidOperationException.
            foreach (DictionaryEntry entry in _cache)
                {

                IECInstance instance = entry.Value as IECInstance;
                if (null != instance)
                    {

                    IECInstance toDispose = instance;
                    if (toDispose is IDisposable)
                        ((IDisposable)toDispose).Dispose();
                    }
                }
            _cache.Clear();
            }

        protected virtual void Dispose(bool disposing)
            {
            if (disposing)
                {
                this.ReleaseCache();
                }
            }

        #endregion

        #region IDisposable Members

        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        #endregion


        }


    }
