// Stand-in for Bentley.Collections.IAddAndSetNamedValues<T> (EC framework): named values that can be added and set.
namespace Bentley.Collections
{
    public interface IAddAndSetNamedValues<T>
    {
        void Add(string key, T value);
        T this[string key] { get; set; }
    }
}
