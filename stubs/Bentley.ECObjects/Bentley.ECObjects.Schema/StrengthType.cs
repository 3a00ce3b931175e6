// Stand-in for Bentley.ECObjects.Schema.StrengthType (EC framework): how strongly a relationship ties its target to its source.
namespace Bentley.ECObjects.Schema
{
    public enum StrengthType
    {
        Referencing = 0,
        Holding = 1,
        Embedding = 2,
    }
}
