// Stand-in for Bentley.ECSystem.Extensibility.Extensions (EC framework): questions about the extensions registered in
// the ExtensionDirectory.
using System.Linq;

namespace Bentley.ECSystem.Extensibility
{
    public static class Extensions
    {
        /// <summary>Whether an implementation of T with that full type name is registered.</summary>
        public static bool IsExtensionImplemented<T>(string implementationFullName) =>
            ExtensionDirectory.GetImplementationsOf(typeof(T)).Any(t => t.FullName == implementationFullName);
    }
}
