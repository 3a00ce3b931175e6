/*
 * Builds the 3D geometry for a bellows piping fitting. Setup reads the length and arch count from
 * the EC object, substitutes defaults when they are zero, and sets up the ports. Create3DElements
 * passes the ports and those two fields to DrawBellow, then adds the body, optional insulation,
 * end preps and a centerline, and applies symbology to the lot. Create3DElements reads
 * componentLength and archCount as they stand, so they hold Setup's values only once Setup has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class Bellows : TwoPortPipingComponent
    {
        /// <summary>
        /// Number of arches drawn on the bellows; Setup raises a stored zero to 1.
        /// </summary>
        protected int archCount = 0;

        /// <summary>
        /// Overall length of the bellows along X; Setup falls back to twice the main port diameter
        /// when the stored value is zero.
        /// </summary>
        protected double componentLength = 0.0;

        public Bellows()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                DrawBellow g = new DrawBellow(mainPort, runPort, componentLength, archCount);
                List<ElementHolder> outElements = g.Create3DElements();
                // add the geometry to the 3D stack
                if (outElements != null)
                {
                    elements.AddRange(outElements);
                }

                // Insulation is drawn only when its thickness exceeds 0.001; anything smaller
                // counts as no insulation.
                if (insulationThickness > 0.001)
                {
                    elements.AddRange( g.CreateInsulation(insulationThickness));
                }

                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                CreateCenterLine();

                // Symbology runs last so that it also covers the end prep and centerline elements
                // added above.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            }
            catch (Exception error)
            {
                // On any exception, the message is read and dropped, and the method returns
                // whatever elements were built up to that point.
                string strError = error.Message;
            }
            return elements;
        }

        /// <summary> 
        /// Draws the centerline of the Bellow.
        /// </summary>
        public virtual void CreateCenterLine()
        {
            FluidPort port = mainPort;

            List<ElementHolder> centerline = new List<ElementHolder>();

            double endPrepLength = BMEndPrepHelper.GetEndPrepLength(port);
            double engagementlength = BMEndPrepHelper.GetEngagementLength(port);
            var portLocation = port.Location;
            // The centerline runs along X from the main port for componentLength; for example, a
            // port at (0,0,0) and a length of 12 give a line to (12,0,0).
            var portCenter = DPoint3d.FromXYZ(portLocation.X + componentLength, port.Location.Y, port.Location.Z);
            var mainLocation = port.Location;
            var portCLEnd = DPoint3d.FromXYZ(mainLocation.X, port.Location.Y, port.Location.Z);
            centerline.Add(_app.CreateLineElement(portCLEnd, portCenter));

            // set the graphics type
            foreach (ElementHolder cl in centerline)
            {
                if (cl != null)
                    cl.SetGraphicsType(BMdGraphicsType.BMdGT_Centerline, false);
            }

            elements.AddRange(centerline);
        }

        public override void Setup()
        {
            base.Setup();

            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // This provides a best guess.  2xDiameter seems to be a somewhat standard value
            if (0 == componentLength)
                componentLength = 2 * mainPort.Diameter;

            archCount = _bmECObject.GetIntValue("ARCH_COUNT");
            // This makes the default symbology more apparent
            if (archCount == 0)
                archCount = 1;

            // Ports are placed from the resolved length, so the defaults above must be applied
            // before this call.
            portInitializationSetup(componentLength);
        }
    }
}
