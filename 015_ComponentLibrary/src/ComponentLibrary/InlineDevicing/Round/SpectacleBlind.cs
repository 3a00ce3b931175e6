/*
 * Builds the 3D graphics of a two-port spectacle blind from four numeric properties of its EC
 * object. Setup reads those properties and places the ports, and Create3DElements hands the values
 * to DrawSpectacleBlind. It then appends a center line and applies solid symbology to everything
 * collected. Convert only reports whether the diameter, inside diameter and center-to-center
 * length can each be read as a double, and it keeps none of them. Create3DElements resets the
 * shared elements list and CreateCenterLine appends to it, so the center line has to be drawn
 * after that reset.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Class to implement Spectacle blinds used in specialty spec.
    /// </summary>
    public class SpectacleBlind : TwoPortPipingComponent
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SpectacleBlind()
            : base()
            {
            }
        /// <summary>
        /// Overriden method of the base class to create 3d part of component.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // A new list is started on each call, so repeated calls do not pile up elements, and
            // CreateCenterLine relies on this list already existing.
            elements = new List<ElementHolder>();
            try
                {
                // Setup has to run before drawing because it fills every dimension field used on
                // the next line and lays out the ports that CreateCenterLine reads.
                Setup();
                DrawSpectacleBlind drawGeom = new DrawSpectacleBlind(diameter, insideDiamter, componentLength, centerToCenterLength);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                // A null result from the drawing helper adds no solids but does not stop the
                // center line from being drawn.
                if (geomList != null)
                    elements.AddRange(geomList);
                CreateCenterLine();
                // This is called on the whole list as it stands after the center line is appended,
                // so the center line is included in the call.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);
                }
            catch (Exception e)
                {
                // If any step throws, the method still returns whatever elements were added before
                // the failure.
                string s = e.Message;
                }
            return elements;
            }
        /// <summary>
        /// Overloaded method to create center line.
        /// </summary>
        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            FluidPort portrun = runPort;
            var elems = new List<ElementHolder>();
            double dblStrE = BMEndPrepHelper.GetEndPrepLength(port);
            double dblStrE1 = BMEndPrepHelper.GetEndPrepLength(portrun);
            double dblEngagementLen = BMEndPrepHelper.GetEngagementLength(port);

            // The line starts at the main port and ends componentLength further along +X, with the
            // port's Y and Z kept. For a port at (0,0,0) and a LENGTH of 50, it runs from (0,0,0)
            // to (50,0,0).
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X + componentLength,
                                            port.Location.Y,
                                            port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X,
                                          port.Location.Y,
                                          port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is tagged as center-line graphics before it joins the shared
            // list.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }

        /// <summary>
        /// Overriden method of the base class to initialise the common variables required for flange.
        /// </summary>
        public override void Setup()
            {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            diameter = _bmECObject.GetDoubleValue("DIAMETER");
            insideDiamter = _bmECObject.GetDoubleValue("INSIDE_DIAMETER");
            centerToCenterLength = _bmECObject.GetDoubleValue("CENTER_TO_CENTER_LENGTH");
            // The ports are laid out from the same LENGTH value that later sets the span of the
            // center line.
            portInitializationSetup(componentLength);

            }

        /// <summary>
        /// Checks DIAMETER, INSIDE_DIAMETER and CENTER_TO_CENTER_LENGTH in that order and returns
        /// false at the first one that is missing or not numeric. The parsed values are thrown
        /// away, and LENGTH is not checked.
        /// </summary>
        public override bool Convert()
            {
            double dd;
            IECPropertyValue sd = _bmECObject.Instance.GetPropertyValue("DIAMETER");
            if (sd == null || !sd.TryGetDoubleValue(out dd))
                {
                return false;
                }
            IECPropertyValue st = _bmECObject.Instance.GetPropertyValue("INSIDE_DIAMETER");
            if (st == null || !st.TryGetDoubleValue(out dd))
                {
                return false;
                }
            IECPropertyValue sdd = _bmECObject.Instance.GetPropertyValue("CENTER_TO_CENTER_LENGTH");
            if (sdd == null || !sdd.TryGetDoubleValue(out dd))
                {
                return false;
                }

            return true;
            }
        /// <summary>
        /// These dimensions are filled by Setup from the EC object. componentLength also sets the
        /// port layout and the length of the center line.
        /// </summary>
        protected double diameter;
        protected double insideDiamter;
        protected double componentLength;
        protected double centerToCenterLength;
        }
    }
