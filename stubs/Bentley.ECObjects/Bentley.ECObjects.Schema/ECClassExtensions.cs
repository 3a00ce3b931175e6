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

        /// <summary>The class's properties: with the inherited ones, or only its own.</summary>
        public static System.Collections.Generic.IEnumerator<IECProperty> GetEnumerator(this IECClass ecClass, bool includeInherited)
        {
            foreach (var property in ecClass)
                if (includeInherited || property.ClassDefinition == ecClass) yield return property;
        }

        public static void Remove(this IECClass ecClass, string propertyName) => (ecClass as ECClass)?.Remove(propertyName);

        extension(IECClass ecClass)
        {
            public bool IsCustomAttribute => ecClass is ECClass c && c.IsCustomAttribute;
            public bool IsDomainClass => ecClass is ECClass c ? c.IsDomainClass : !ecClass.IsStruct;
        }
    }
}
