/*
 * Builds the 3D graphics of a single-port blind flange from its outside diameter and thickness.
 * Setup reads both values and places the port. Create3DElements then draws the flange through
 * DrawBlindFlange and adds insulation when it is thick enough. It appends a center line and
 * applies solid symbology to the list. Convert reports whether both properties can be read as
 * doubles.
 */
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Implements the class for blind flanges.
    /// </summary>
    public class BlindFlange : OnePortPipingComponent
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BlindFlange()
            : base()
            {
            }

        /// <summary>
        /// Overriden method of the base class to create 3d part of component.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // A fresh list on each call, which CreateCenterLine later appends to.
            elements = new List<ElementHolder>();
            try
                {
                // Setup fills flangeDiameter and flangeThickness, and the next line needs both of
                // them.
                Setup();
                DrawBlindFlange drawGeom = new DrawBlindFlange(flangeDiameter, flangeThickness);

                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);

                // Insulation is drawn only for thicknesses above 0.001, so a thickness of zero, a
                // negative value or a tiny value adds no insulation body.
                if (insulationThickness > 0.001)
                    {
                    elements.AddRange(drawGeom.CreateInsulation(insulationThickness));
                    }

                // The center line is added after the body and insulation, so the symbology call
                // below receives it as well.
                CreateCenterLine();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);
                }
            catch (Exception e)
                {
                // On any exception, the elements gathered up to that point are returned.
                string s = e.Message;
                }
            return elements;
            }
        //Overloaded method to create center line.
        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            var elems = new List<ElementHolder>();
            double dblStrE = BMEndPrepHelper.GetEndPrepLength(port);
            double dblEngagementLen = BMEndPrepHelper.GetEngagementLength(port);

            // The line spans the flange thickness along +X from the port. With the port at X=10
            // and a thickness of 3, it runs from X=10 to X=13.
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X + flangeThickness,
                                            port.Location.Y,
                                            port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X,
                                          port.Location.Y,
                                          port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is marked as center-line graphics before it is merged.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }
        //Overriden method of the base class to initialise the common variables required for flange.
        public override void Setup()
            {
            base.Setup();
            flangeDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER_OF_FLANGED_END");
            flangeThickness = _bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_FLANGED_END");
            // Ports are placed with the parameterless overload, so no length is passed here,
            // unlike the two-port components.
            portInitializationSetup();

            }

        /// <summary>
        /// Returns false as soon as either flange property is missing or not numeric, and true only
        /// when both parse. The values themselves are not stored.
        /// </summary>
        public override bool Convert()
            {
            double dd;
            IECPropertyValue sd = _bmECObject.Instance.GetPropertyValue("OUTSIDE_DIAMETER_OF_FLANGED_END");
            if (sd == null || !sd.TryGetDoubleValue(out dd))
                {
                return false;
                }
            IECPropertyValue st = _bmECObject.Instance.GetPropertyValue("DESIGN_THICKNESS_OF_FLANGED_END");
            if (st == null || !st.TryGetDoubleValue(out dd))
                {
                return false;
                }
            return true;
            }

        /// <summary>
        /// Both values are set in Setup: the diameter feeds the drawing, and the thickness feeds
        /// both the drawing and the center line.
        /// </summary>
        protected double flangeDiameter;
        protected double flangeThickness;
        }
    }
