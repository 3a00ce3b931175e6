/*
 * Gives an insert reducer the round linear geometry of RoundLinear as is; each constructor hands
 * its arguments straight to the matching base constructor and adds no drawing code.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class defines the geometry behavior for the different Pipe sub classes
    /// </summary>
    public class InsertPipeReducerDraw : RoundLinear
    {
        #region Constructors
        public InsertPipeReducerDraw()
        { }

        public InsertPipeReducerDraw(double length, FluidPort mainPort, FluidPort runPort)
            : base(length, mainPort, runPort)
        { }

        /// <summary>
        /// Builds from plain diameters and offsets instead of port objects.
        /// </summary>
        public InsertPipeReducerDraw(double length, double nominalDiameter, double runDiameter, double mainOffset, double runOffset)
            : base(length, nominalDiameter, runDiameter, mainOffset, runOffset)
        { }
        #endregion
    }
}
