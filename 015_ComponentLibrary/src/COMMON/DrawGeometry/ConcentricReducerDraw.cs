using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class defines the geometry behavior for the different Pipe sub classes
    /// </summary>
    public class ConcentricReducerDraw : RoundLinear
    {
        #region Constructors
        public ConcentricReducerDraw()
        { }

        /// <summary>
        /// Both ports go straight to the base with no eccentric offset; the eccentric reducer is
        /// the variant that passes one.
        /// </summary>
        public ConcentricReducerDraw(double length, FluidPort mainPort, FluidPort runPort)
            : base(length, mainPort, runPort)
        { }
        #endregion
    }
}
