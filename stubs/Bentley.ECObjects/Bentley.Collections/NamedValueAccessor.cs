// Stand-in for Bentley.Collections.NamedValueAccessor<TAccessor, TValue> (EC framework): reads and writes a typed
// value in extended parameters under the accessor type's full name.
namespace Bentley.Collections
{
    public class NamedValueAccessor<TAccessor, TValue>
    {
        public static string Key => typeof(TAccessor).FullName;

        public static void SetIn(IExtendedParameters parameters, TValue value) => parameters[Key] = value;

        /// <summary>Whether the parameters hold a value under the accessor's key.</summary>
        public static bool IsContainedIn(IExtendedParameters parameters) => parameters != null && parameters.ContainsKey(Key);

        public static bool TryGetFrom(IExtendedParameters parameters, out TValue value) => parameters.TryGetValueAs(Key, out value);

        /// <summary>The value in the extended data of an object (a connection, an instance ...); default when it holds none.</summary>
        public static TValue GetFrom(object owner) => TryGetFrom(owner, out var value) ? value : default(TValue);

        public static void SetIn(object owner, TValue value) => AttachedExtendedData.Of(owner)[Key] = value;

        public static bool TryGetFrom(object owner, out TValue value) => AttachedExtendedData.Of(owner).TryGetValueAs(Key, out value);
    }
}
