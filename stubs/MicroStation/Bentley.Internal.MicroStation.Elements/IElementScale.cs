// Stand-in for Bentley.Internal.MicroStation.Elements.IElementScale (MicroStation host API): implemented by the element classes that have it.
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation.Elements
{
    public interface IElementScale
    {
        void GetScale(ref DPoint3d scale);
        void SetScale(ref DPoint3d scale);
    }
}
