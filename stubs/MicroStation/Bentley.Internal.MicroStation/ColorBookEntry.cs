// Stand-in for Bentley.Internal.MicroStation.ColorBookEntry (MicroStation host API): a named colour of a colour book.
namespace Bentley.Internal.MicroStation
{
    public class ColorBookEntry
    {
        public string Name { get; }
        public System.Drawing.Color Color { get; }

        public ColorBookEntry(string name, System.Drawing.Color color) { Name = name; Color = color; }

        public override string ToString() => Name;
    }
}
