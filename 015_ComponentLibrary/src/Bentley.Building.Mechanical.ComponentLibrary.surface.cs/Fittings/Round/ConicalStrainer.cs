/*
 * Builds the 3D graphics of a two-port conical strainer. Create3DElements first calls Setup, which
 * reads the length, rim thickness and rim outer diameter from the component's properties, fills
 * unset values from the main port, and passes the rim thickness to port initialization. It then
 * hands the two ports and those three values to DrawConicalStrainer, adds insulation when needed
 * and a centerline between the ports, and applies symbology to the collected list.
 * Create3DElements resets the elements field on each call, and CreateCenterline appends to it, so
 * CreateCenterline must run after that reset.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class ConicalStrainer : TwoPortPipingComponent
    {
        /// <summary>
        /// Read from the LENGTH property, and also the base for the last rim thickness fallback,
        /// which is 10 percent of this value.
        /// </summary>
        protected double componentLength;
        protected double rimThickness;
        protected double rimOuterDiameter;

        public ConicalStrainer() : base() { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Setup runs on every call, so property changes are picked up each time the
                // graphics are rebuilt.
                Setup();

                DrawConicalStrainer drawObj = new DrawConicalStrainer(mainPort, runPort, componentLength, rimThickness, rimOuterDiameter);

                List<ElementHolder> drawElements = drawObj.Create3DElements();

                BMApplication bmApp = new BMApplication();

                if (drawElements != null)
                    elements.AddRange(drawElements);

                // Insulation is drawn only when its thickness exceeds 0.001, so zero or near-zero
                // thicknesses add nothing.
                if (insulationThickness > 0.001)
                    elements.AddRange(drawObj.CreateInsulation(insulationThickness));

                CreateCenterline();

                // Runs after the centerline has been appended, so the centerline element is in the
                // list passed here.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);

                AdjustGeometryForFemaleEndPreps(mainPort);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            // On any exception the method returns the elements gathered up to that point.
            return elements;
        }

        /// <summary>
        /// Draws one straight line from the main port location to the run port location, marks it
        /// as centerline graphics and appends it to elements.
        /// </summary>
        public void CreateCenterline()
        {
            FluidPort fluidLocation1 = this.mainPort;
            FluidPort fluidLocation2 = this.runPort;
            List<ElementHolder> elementHolderList = new List<ElementHolder>();
            double endPrepLength1 = BMEndPrepHelper.GetEndPrepLength(fluidLocation1);
            double endPrepLength2 = BMEndPrepHelper.GetEndPrepLength(fluidLocation2);
            double engagementLength = BMEndPrepHelper.GetEngagementLength(fluidLocation1);
            DPoint3d endPoint;
            DPoint3d startPoint = DPoint3d.FromXYZ(((Port)fluidLocation2).Location.X, ((Port)fluidLocation2).Location.Y, ((Port)fluidLocation2).Location.Z);
            {
                endPoint = DPoint3d.FromXYZ(((Port)fluidLocation1).Location.X, ((Port)fluidLocation1).Location.Y, ((Port)fluidLocation1).Location.Z);
                elementHolderList.Add(this._app.CreateLineElement(endPoint, startPoint));
                foreach (ElementHolder elementHolder in elementHolderList)
                {
                    if (elementHolder != null)
                        elementHolder.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }
                elements.AddRange((IEnumerable<ElementHolder>)elementHolderList);
            }
        }

        public override void Setup()
        {
            try
            {
                base.Setup();

                componentLength = _bmECObject.GetDoubleValue("LENGTH");
                rimOuterDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER");

                if (mainPort != null)
                {
                    rimThickness = _bmECObject.GetDoubleValue("RIM_THICKNESS");
                    // Values below 0.001 count as unset. Example: RIM_THICKNESS 0, flange
                    // thickness 0 and LENGTH 200 give a rim thickness of 0.1 × 200 = 20.
                    if (rimThickness < 0.001)
                    {
                        rimThickness = mainPort.FlangeThickness;

                        if (rimThickness < 0.001)
                            rimThickness = 0.1 * componentLength;
                    }

                    // The diameter fallback runs only when a main port exists, so without one an
                    // unset OUTSIDE_DIAMETER stays as read.
                    if (rimOuterDiameter < 0.001)
                    {
                        rimOuterDiameter = mainPort.DiameterFlangeEnd;

                        if (rimOuterDiameter < 0.001)
                            rimOuterDiameter = mainPort.Diameter;
                    }
                }
                // Runs whether or not mainPort was null; without a main port, rimThickness is
                // never read and keeps whatever value the field already held.
                this.portInitializationSetup(rimThickness);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
        }
    }
}
