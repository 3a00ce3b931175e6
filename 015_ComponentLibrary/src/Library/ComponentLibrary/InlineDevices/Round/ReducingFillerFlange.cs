/*
 * Declares a filler flange variant that adds nothing, so it behaves exactly as FillerFlange does.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
{
    public class ReducingFillerFlange : FillerFlange
    {
       
       public ReducingFillerFlange() { }
    }
}
