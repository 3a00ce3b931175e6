// Stand-in for the EC framework's IECProperty.IsReadOnly (from the schema; callers may lift it for a while).
namespace Bentley.ECObjects.Schema
{
    public static class ECPropertyExtensions
    {
        extension(IECProperty property)
        {
            public bool IsReadOnly
            {
                get => property is ECProperty p && p.IsReadOnly;
                set { if (property is ECProperty p) p.IsReadOnly = value; }
            }
        }
    }
}
