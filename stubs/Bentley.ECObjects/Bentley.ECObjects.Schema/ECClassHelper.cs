// Stand-in for Bentley.ECObjects.Schema.ECClassHelper (EC framework): helpers over an EC class.
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public static class ECClassHelper
    {
        /// <summary>The number of properties of the class (its own and inherited ones, as the class enumerates them).</summary>
        public static int CountECProperties(IECClass ecClass) => ecClass.Count();
    }
}
