// Stand-in for the base-class queries of the EC framework's IECClass (TraverseBaseClasses, Is), over BaseClasses.
namespace Bentley.ECObjects.Schema
{
    public static class ECClassExtensions
    {
        /// <summary>Calls the callback for each base class, nearest first (recursively when asked), until it returns true.</summary>
        public static bool TraverseBaseClasses(this IECClass ecClass, TraverseBaseClassesCallback callback, bool recursive, object arg)
        {
            foreach (var baseClass in ecClass.BaseClasses)
            {
                if (callback(baseClass, arg)) return true;
                if (recursive && baseClass.TraverseBaseClasses(callback, true, arg)) return true;
            }
            return false;
        }

        /// <summary>True when the class is that class or derives from it.</summary>
        public static bool Is(this IECClass ecClass, IECClass other)
        {
            if (other == null) return false;
            if (ecClass == other || (ecClass.Name == other.Name && ecClass.Schema?.Name == other.Schema?.Name)) return true;
            foreach (var baseClass in ecClass.BaseClasses)
                if (baseClass.Is(other)) return true;
            return false;
        }
    }
}
