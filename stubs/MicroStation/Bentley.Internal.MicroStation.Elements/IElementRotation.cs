// Stand-in for Bentley.Internal.MicroStation.Elements.IElementRotation (MicroStation host API): implemented by the element classes that have it.
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation.Elements
{
    public interface IElementRotation
    {
        void GetRotation(ref DMatrix3d rotation);
        void SetRotation(ref DMatrix3d rotation);
    }
}
