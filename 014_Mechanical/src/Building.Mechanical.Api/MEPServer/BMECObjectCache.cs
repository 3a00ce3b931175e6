using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Hands out int keys starting at 1 and owns the cached objects. Clear and Dispose dispose
    /// every object still in the cache.
    /// </summary>
    public class BMECObjectCache : IDisposable
    {
        private Dictionary<int, BMECObject> _objects = null;
        /// <summary>
        /// Next key to hand out. Keys start at 1, so 0 is never a key, and Add uses 0 to mean the
        /// object was already cached.
        /// </summary>
        private int _highestId = 1;

        public BMECObjectCache()
        {
            _highestId = 1;
            _objects = new Dictionary<int, BMECObject>();
        }

        private void OnDispose()
        {
            // Clear disposes every cached object before the dictionary is dropped. After this,
            // only the two update methods check _objects for null.
            Clear();
            IDisposable disposable = _objects as IDisposable;
            if (null != disposable)
            {
                disposable.Dispose();
            }
            _objects = null;
        }

        /// Gets the number of objects in the cache
        /// 
        public int CacheCount()
        {
            return _objects.Count;
        }

        /// Adds an object to the cache if it does not exist already.
        /// 
        /// Returns the key of the added object in the cache.
        /// 
        /// <param name="object">The object to add to the cache.</param>
        /// <returns> The key of the object added.
        /// 		</returns>
        public int Add(BMECObject @object)
        {
            // ContainsValue scans every entry and compares with the object's Equals, not by
            // instance id.
            if (!(_objects.ContainsValue(@object)))
            {
                _objects.Add(_highestId, @object);
                // Post-increment returns the key just stored and then advances the counter. On an
                // empty cache the first Add returns 1 and the next returns 2.
                return _highestId++;
            }
            return 0;
        }

        /// Removes an object from the cache.
        /// 
        /// Removes the object with the specified key from the cache.
        /// 
        /// <param name="key">The key of the object to remove from the cache.</param>
        public void Remove(int key)
        {
            if (_objects.ContainsKey(key))
            {
                _objects.Remove(key);
            }
        }

        /// Searches for an object based on its key.
        /// 
        /// Searches for an object based on its key.  Returns null if no object is found in the specified key.
        /// 
        /// <param name="key">The key to search on.</param>
        /// <returns> The object that corresponds to the key.
        /// 		</returns>
        public BMECObject Find(int key)
        {
            if (_objects.ContainsKey(key))
            {
                return _objects[key];
            }
            else
            {
                return null;
            }
        }

        /// Searches the cache for an object with the given instanceId.
        /// 
        /// Searches the cache for the given object with the given instanceId.
        /// 
        /// <param name="instanceId">The instanceId of the object to search for.</param>
        /// <returns> A BMECObject if an instance is found in the cache that has
        /// 		the same instanceId as instanceId. Returns null otherwise.</returns>
        public BMECObject FindByInstanceId(string instanceId)
        {
            BMECObject foundObject = null;
            Dictionary<int, BMECObject>.Enumerator enumerator = _objects.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<int, BMECObject> key_value = enumerator.Current;
                BMECObject o = key_value.Value;
                // Every cached value and its Instance must be non-null here. If several objects
                // share the id, the first one in enumeration order is returned.
                if (o.Instance.InstanceId.Equals(instanceId))
                {
                    return o;
                }
            }
            return foundObject;
        }

        /// Updates all objects in the cache that have the specified instance id
        /// with the new property and value.
        /// 
        /// 
        /// <param name="instanceId"> </param>
        /// <param name="propertyName"> </param>
        /// <param name="value"> </param>
        /// <returns> The object that was updated if an object was found.
        /// 		</returns>
        public BMECObject UpdateByInstanceId(string instanceId, string propertyName, object value)
        {
            BMECObject foundObject = null;
            Dictionary<int, BMECObject> tempObjectCache = _objects;
            if (null != tempObjectCache)
            {
                Dictionary<int, BMECObject>.Enumerator enumerator = tempObjectCache.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, BMECObject> key_value = enumerator.Current;
                    BMECObject o = key_value.Value;
                    if (null != o)
                    {
                        if ((null != o.Instance) && o.Instance.InstanceId.Equals(instanceId))
                        {
                            // Every object with a matching id is updated, not only the first. The
                            // dictionary itself is only read, so the enumeration stays valid.
                            _objects[key_value.Key].Instance[propertyName].NativeValue = value;
                        }
                    }
                }
            }
            return foundObject;
        }

        public unsafe bool UpdateTransformByInstance(string instanceId, transform* transform)
        {
            Dictionary<int, BMECObject> tempObjectCache = _objects;
            bool status = false;
            if (null != tempObjectCache)
            {
                Dictionary<int, BMECObject>.Enumerator enumerator = tempObjectCache.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, BMECObject> key_value = enumerator.Current;
                    BMECObject o = key_value.Value;
                    if (null != o)
                    {
                        if ((null != o.Instance) && o.Instance.InstanceId.Equals(instanceId))
                        {
                            _objects[key_value.Key].SetTransform(transform);
                            // status becomes true once any object with the id has received the
                            // transform.
                            status = true;
                        }
                    }
                }
            }
            return (status);
        }

        /// Clears all objects in the cache.  Sets the _highestId to 1.
        /// 
        /// Each cached object is disposed before the cache is emptied.
        /// 
        public void Clear()
        {
            // Keys restart at 1, so a key handed out before Clear may later name a different
            // object.
            _highestId = 1;

            BMECObject ecObject;
            Dictionary<int, BMECObject>.Enumerator enumerator = _objects.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<int, BMECObject> key_value = enumerator.Current;
                ecObject = key_value.Value;
                if (null != ecObject)
                {
                    // Objects are disposed even if callers still hold references obtained from
                    // Find.
                    ecObject.Dispose();
                }
            }
            _objects.Clear();
        }

        // Below, we have the IDisposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose state.
                OnDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
