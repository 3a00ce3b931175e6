// Stand-in for Bentley.PowerPlatform.AspectID (PowerPlatform): the id of a feature aspect, a feature the running
// product may or may not offer.
namespace Bentley.PowerPlatform
{
    public enum AspectID : uint
    {
        PPLUS_q1_2008_06 = 1,
        VectorIcons = 2,
        /// <summary>Read-only product (a viewer): no edits.</summary>
        ReadOnly = 3,
    }
}
