// Stand-in for Bentley.EC.Persistence.Query.SearchClass (EC framework: queries: a class a query searches, polymorphically or not).
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public class SearchClass
    {
        public SearchClass(IECClass ecClass, bool isPolymorphic)
        {
            Class = ecClass;
            IsPolymorphic = isPolymorphic;
        }

        public IECClass Class { get; }
        public bool IsPolymorphic { get; }
    }
}
