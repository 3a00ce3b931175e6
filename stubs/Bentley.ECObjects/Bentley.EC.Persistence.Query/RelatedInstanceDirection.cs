// Stand-in for Bentley.EC.Persistence.Query.RelatedInstanceDirection (EC framework): from source to target (Forward) or back.
namespace Bentley.EC.Persistence.Query
{
    public enum RelatedInstanceDirection
    {
        Forward,
        Backward,
    }
}
