// Stand-in for Bentley.Internal.MicroStation.Elements.IElementVolume (MicroStation host API): implemented by the element classes that have it.
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation.Elements
{
    public interface IElementVolume
    {
        double Volume { get; }
        double SurfaceArea { get; }
    }
}
