// Stand-in for Bentley.ECObjects.Schema.ECSchemaHelper (EC framework): schema comparison.
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public static class ECSchemaHelper
    {
        /// <summary>Same full name (name and version) and classes of the same names.</summary>
        public static bool AreEqual(IECSchema first, IECSchema second)
        {
            if (first == null || second == null) return first == second;
            return first.FullName == second.FullName &&
                first.GetClasses().Select(c => c.Name).OrderBy(n => n).SequenceEqual(second.GetClasses().Select(c => c.Name).OrderBy(n => n));
        }
    }
}
