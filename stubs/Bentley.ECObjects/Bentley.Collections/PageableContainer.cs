// Stand-in for Bentley.Collections.PageableContainer<T> (EC framework): items of T read in pages from a data
// supplier.
using System.Collections;
using System.Collections.Generic;

namespace Bentley.Collections
{
    public class PageableContainer<T> : IEnumerable<T>
    {
        readonly IPageableContainerDataSupplier<T> supplier;

        public PageableContainer(int count, int pageSize, IPageableContainerDataSupplier<T> supplier)
        {
            Count = count;
            PageSize = pageSize;
            this.supplier = supplier;
        }

        public PageableContainer(Bentley.ECSystem.Session.ECSession session, int count, int pageSize, IPageableContainerDataSupplier<T> supplier)
            : this(count, pageSize, supplier)
        {
            Session = session;
        }

        public Bentley.ECSystem.Session.ECSession Session { get; }
        public int Count { get; }
        public int PageSize { get; }

        /// <summary>All the items, page after page.</summary>
        public IEnumerable<T> ElementsInAllPages => supplier.GetItems();

        public IEnumerator<T> GetEnumerator() => supplier.GetItems().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
