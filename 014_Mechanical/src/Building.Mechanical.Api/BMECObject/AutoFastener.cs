/*
 * Keeps a list of instance-id pairs that must stay joined, and answers whether a given instance id
 * belongs to any of them. AutoFastener holds one pair and matches an id against either end.
 * AutoFasteners collects pairs and scans them in the order they were added. Disposing the
 * collection empties the list and drops it, so Add and IsFastened must not be called after
 * Dispose.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    /// Stores information about the fastener. i.e. the two elements
    /// that need to stay fastened to each other.
    /// 
    internal class AutoFastener
    {
        private string _instanceId1;
        private string _instanceId2;

        /// Creates a new fastener between two instances
        /// 
        /// <param name="instanceId1"> </param>
        /// <param name="instanceId2"> </param>
        public AutoFastener(string instanceId1, string instanceId2)
        {
            _instanceId1 = instanceId1;
            _instanceId2 = instanceId2;
        }

        /// <summary>
        /// The match uses string equality and the order of the two ids does not matter: a fastener
        /// built from "A" and "B" returns true for either id and false for any other.
        /// </summary>
        public bool Fastens(string instanceId)
        {
            return (_instanceId1 == instanceId || _instanceId2 == instanceId);
        }
    }

    internal class AutoFasteners : IDisposable
    {
        private List<AutoFastener> _fasteners;

        public AutoFasteners()
        {
            _fasteners = new List<AutoFastener>();
        }

        private void OnDispose()
        {
            IEnumerator<AutoFastener> enumerator = _fasteners.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IDisposable fastener = enumerator.Current as IDisposable;
                if (null != fastener)
                {
                    fastener.Dispose();
                }
            }
            _fasteners.Clear();

            IDisposable list = _fasteners as IDisposable;
            if (null != list)
            {
                list.Dispose();
            }
            _fasteners = null;
        }

        public void Add(AutoFastener fastener)
        {
            // AutoFastener does not override Equals, so Contains compares references: a second
            // object holding the same two ids is still added, and only the very same object is
            // skipped.
            if ((null != fastener) && !_fasteners.Contains(fastener))
            {
                _fasteners.Add(fastener);
            }
        }

        public bool IsFastened(string instanceId)
        {
            // Stops at the first fastener that names the id; an empty list returns false.
            IEnumerator<AutoFastener> enumerator = _fasteners.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AutoFastener fastener = enumerator.Current;
                if (fastener.Fastens(instanceId))
                {
                    return true;
                }
            }
            return false;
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
        } // IDisposable.Dispose
    }
}
