using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class defines the geometry behavior for the different Pipe sub classes
    /// </summary>
    public class EccentricReducerDraw : RoundLinear
    {
        #region Constructors
        public EccentricReducerDraw()
        { }

        /// <summary>
        /// The eccentric offset goes to the base along with both ports.
        /// </summary>
        public EccentricReducerDraw(double length, FluidPort mainPort, FluidPort runPort, double eccentricOffset) 
            : base(length, mainPort, runPort, eccentricOffset)
        { }
        #endregion
    }
}
