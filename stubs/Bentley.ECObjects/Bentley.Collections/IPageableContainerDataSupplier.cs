// Stand-in for Bentley.Collections.IPageableContainerDataSupplier<T> (EC framework): supplies the items of a pageable
// container.
using System.Collections.Generic;

namespace Bentley.Collections
{
    public interface IPageableContainerDataSupplier<T>
    {
        IEnumerable<T> GetItems();
    }
}
