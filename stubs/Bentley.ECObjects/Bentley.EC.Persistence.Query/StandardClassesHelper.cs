// Stand-in for Bentley.EC.Persistence.Query.StandardClassesHelper (EC framework: queries: the standard classes a query may search for: any class, and the count of instances).
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public static class StandardClassesHelper
    {
        /// <summary>Searching it searches instances of any class.</summary>
        public static readonly IECClass AnyClass = new ECClass("AnyClass");
        /// <summary>Searching it asks for the count of instances of the other search classes.</summary>
        public static readonly IECClass InstanceCountClass = new ECClass("InstanceCount");
    }
}
