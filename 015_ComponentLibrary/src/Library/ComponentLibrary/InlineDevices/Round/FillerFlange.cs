/*
 * Draws a filler flange as a two-port inline device. Setup reads the flange diameter and thickness
 * from the EC object, clears the placement points and lays out the ports over the flange
 * thickness. Create3DElements then passes those dimensions and the main and run ports to
 * DrawFillerFlange, adds insulation above 0.001, appends a centerline and applies by-level
 * symbology. Any exception is swallowed, so callers receive whatever elements were built before
 * the failure.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
{
    public class FillerFlange : Flanges
    {
        protected double flangeDiameter;
        protected double flangeThickness;

        public FillerFlange() { }

        /// <summary>
        /// This method contains all the draw logic for a 3dcomponent to be drawn as of SS1.
        /// </summary>
        /// <returns> The created elements.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            try
            {
                // Uses the ports that Setup positioned, so Setup must run before this.
                DrawFillerFlange drawComponent = new DrawFillerFlange(flangeDiameter, flangeThickness, mainPort, runPort );

                List<ElementHolder> list;
                list = drawComponent.Create3DElements();

                if (null != list)
                    elements.AddRange(list);

                // Insulation is added only when insulationThickness exceeds 0.001.
                if (insulationThickness > 0.001)
                    elements.AddRange(drawComponent.CreateInsulation(insulationThickness));

                // The centerline is appended to elements before symbology is applied, so it gets
                // the same symbology pass.
                CreateCenterline();

                Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Api.BMSymbolBasisType.Bylevel, _bmECObject);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return elements;
        }
        /// <summary>
        /// Default centerline implementation, can override if element type requires custom centerline logic.  Default creates a centerline from mainPort 
        ///to opposite port.
        /// </summary>
        public override void CreateCenterline()
        {
            FluidPort mainPortLocal = this.mainPort;
            FluidPort runPortLocal = this.runPort;
            List<ElementHolder> componentCenterLine = new List<ElementHolder>();

            double endPrepLength1 = BMEndPrepHelper.GetEndPrepLength(mainPortLocal);
            double endPrepLength2 = BMEndPrepHelper.GetEndPrepLength(runPortLocal);
            double engagementLength1 = BMEndPrepHelper.GetEngagementLength(mainPortLocal);

            DPoint3d pointEnd;
            DPoint3d portPoint;
            pointEnd = DPoint3d.FromXYZ(runPortLocal.Location.X, runPortLocal.Location.Y, runPortLocal.Location.Z);
            portPoint = DPoint3d.FromXYZ(mainPortLocal.Location.X, mainPortLocal.Location.Y, mainPortLocal.Location.Z);
            // A single straight line joins the main port location to the run port location.
            componentCenterLine.Add(this._app.CreateLineElement(portPoint, pointEnd));

            foreach (ElementHolder element in componentCenterLine)
            {
                if (element != null)
                    element.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            }
            this.elements.AddRange(componentCenterLine);

            return;
        }

        /// <summary>
        /// Setup function, gets ecproperties associated with the flanges.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            
            flangeDiameter = this._bmECObject.GetDoubleValue("OUTSIDE_DIAMETER_OF_FLANGED_END");
            flangeThickness = this._bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_FLANGED_END");

            // Placement points are cleared before the ports are rebuilt with the flange thickness
            // as the component length.
            _placementPoints.Clear();

            this.portInitializationSetup(flangeThickness);

        }

    }
}
