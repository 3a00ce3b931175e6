// Stand-in for Bentley.ECObjects.XML.IStringTableAccessor (EC framework): a table of reserved strings that compact
// (binary) instance serialization writes as indexes.
namespace Bentley.ECObjects.XML
{
    public interface IStringTableAccessor
    {
        string this[int index] { get; }
        int MaximumReservedIndex { get; }
        int IndexOf(string value);
    }
}
