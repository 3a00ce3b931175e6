// Stand-in for Bentley.EC.Presentation.Content.ContentProviderPageableContainer (EC presentation framework): the
// content a content provider gives for one content group of a view, read from a data supplier.
using Bentley.Collections;
using Bentley.ECSystem.Repository;
using Bentley.EC.Presentation.View;

namespace Bentley.EC.Presentation.Content
{
    public class ContentProviderPageableContainer : PageableContainer<object>
    {
        public ContentProviderPageableContainer(ContentGroup contentGroup, RepositoryConnection connection, int count, int pageSize, IPageableContainerDataSupplier<object> supplier)
            : base(count, pageSize, supplier)
        {
            ContentGroup = contentGroup;
            Connection = connection;
        }

        public ContentGroup ContentGroup { get; }
        public RepositoryConnection Connection { get; }
    }
}
