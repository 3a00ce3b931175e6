// Stand-in for Bentley.Internal.MicroStation.Elements.IElementNormal (MicroStation host API): implemented by the element classes that have it.
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation.Elements
{
    public interface IElementNormal
    {
        void GetNormal(out DPoint3d normal);
    }
}
