// Stand-in for Bentley.Collections.ForwardCursorDataSupplier<T> (EC framework): supplies a pageable container's items
// from a list, read forward.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public class ForwardCursorDataSupplier<T> : IPageableContainerDataSupplier<T>
    {
        readonly IEnumerable<T> source;

        public ForwardCursorDataSupplier(IEnumerable<T> source) { this.source = source; }

        public IEnumerable<T> GetItems() => source;
    }
}
