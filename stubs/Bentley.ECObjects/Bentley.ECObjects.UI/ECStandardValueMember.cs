// Stand-in for Bentley.ECObjects.UI.ECStandardValueMember (EC framework UI): one standard value of an integer
// property: its display name and its value.
namespace Bentley.ECObjects.UI
{
    public class ECStandardValueMember
    {
        public ECStandardValueMember(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public int Value { get; }

        public override string ToString() => Name;
    }
}
