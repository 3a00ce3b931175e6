using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class defines the geometry behavior for the different Pipe sub classes
    /// </summary>
    public class PipeDraw : RoundLinear
    {
        #region Constructors
        public PipeDraw()
        { }

        public PipeDraw(double length, double diameter)
            : base(length, diameter, 0, 0)
        { }

        public PipeDraw(double compLength, double nominalDiameter, double runDiameter, FluidPort mainPort, FluidPort runPort)
            : base(compLength, nominalDiameter, runDiameter, mainPort, runPort)
        { }

        public PipeDraw(double length, FluidPort mainPort, FluidPort runPort)
            :base(length, mainPort, runPort)
        { }

        public PipeDraw(double length, FluidPort mainPort, FluidPort runPort, double eccentricOffset)
            : base(length, mainPort, runPort, eccentricOffset)
        { }
        #endregion

        #region Insulation
        /// <summary>
        /// Creates a standard, circular insulation jacket around the pipe component.
        /// May be overridden by derived classes to create custom insulation.
        /// </summary>
        /// <param name="insulationThickness">The thickness of the insulation</param>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // The thickness applies on both sides, so 100 with 25 of insulation becomes 150. These
            // fields stay enlarged, so a later call grows them again.
            nominalDiameter += 2 * insulationThickness;
            runDiameter += 2 * insulationThickness;

            // The base body is redrawn at the enlarged diameters.
            elements.AddRange(base.Create3DElements());

            if (elements != null)
            {
                foreach (ElementHolder item in elements)
                {
                    item.SetGraphicsType(BMdGraphicsType.kInsulation, false);
                }
            }

            return elements;
        }
        #endregion
    }
}
