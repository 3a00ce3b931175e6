// Stand-in for the host's list of objects disposed together with an IMatchLifetime owner (Bentley.ResourceManagement):
// holds them through weak references, so a registered object can still be collected.
using System;
using System.Collections.Generic;

namespace Bentley.ResourceManagement
{
    public class DisposableList
    {
        readonly List<WeakReference> items = new List<WeakReference>();

        public void AddWeak(IDisposable item)
        {
            items.Add(new WeakReference(item));
        }

        public void RemoveWeak(IDisposable item)
        {
            items.RemoveAll(w => !w.IsAlive || ReferenceEquals(w.Target, item));
        }
    }
}
