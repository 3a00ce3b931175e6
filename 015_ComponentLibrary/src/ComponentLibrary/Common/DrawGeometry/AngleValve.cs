/*
 * Angle valve geometry adds nothing of its own: the constructor passes both ports and the two leg
 * lengths to ValveDraw, so all drawing and insulation come from that base class.
 */
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using OPM = Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Angle Valve draw geometry.
    /// </summary>    
    public class AngleValveDraw : ValveDraw
    {
        public AngleValveDraw(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
            : base(mainPort, runPort, mainLength, runLength)
        {
        }
    }
}
