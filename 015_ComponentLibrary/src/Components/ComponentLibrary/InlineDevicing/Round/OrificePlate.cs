/*
 * Builds an orifice plate between two ports. Setup reads LENGTH and DIAMETER and lays out the
 * ports, and its override of portInitializationSetup adds a non-port placement point midway
 * between the two ports. Create3DElements passes the length, the outside diameter and the main
 * port's diameter to DrawRingSpacer, and adds insulation when it is thick enough. It then appends
 * a center line and applies solid symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Class to implement Orifice Plate.
    /// </summary>
    public class OrificePlate : TwoPortPipingComponent
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OrificePlate()
            : base()
            {
            }
        /// <summary>
        /// Overriden method of the base class to create 3d part of Orifice plate.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // A fresh list on each call, which CreateCenterLine later appends to.
            elements = new List<ElementHolder>();
            try
                {
                // Setup has to run first because the next line reads mainPort as well as the two
                // dimension fields.
                Setup();
                DrawRingSpacer drawGeom = new DrawRingSpacer(componentLength, outSideDiameter, mainPort.Diameter);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);
                // Insulation is added only for thicknesses above 0.001.
                if (insulationThickness > 0.001)
                    {
                    elements.AddRange(drawGeom.CreateInsulation(insulationThickness));
                    }

                // The center line is appended before symbology, so it is included in the list
                // passed to that call.
                CreateCenterLine();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);

                }
            catch (Exception e)
                {
                // Any exception ends generation, and the elements collected so far are returned.
                string ss = e.Message;
                }
            return elements;
            }

        //Overloaded method to create center line.
        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            FluidPort portrun = runPort;
            var elems = new List<ElementHolder>();
            double dblStrE = BMEndPrepHelper.GetEndPrepLength(port);
            double dblStrE1 = BMEndPrepHelper.GetEndPrepLength(portrun);
            double dblEngagementLen = BMEndPrepHelper.GetEngagementLength(port);

            // The center line runs from the main port a distance of LENGTH along +X. With the port
            // at X=0 and a LENGTH of 8, it ends at X=8.
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X + componentLength,
                                            port.Location.Y,
                                            port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X,
                                          port.Location.Y,
                                          port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is tagged as center-line graphics before it is merged.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }
        public override void Setup()
            {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            outSideDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            // The ports are laid out from LENGTH, and this call goes to the override below, which
            // adds the center point.
            portInitializationSetup(componentLength);

            }
        //Overriden method of the base class to add a center placement point.
        public override void portInitializationSetup(double length)
            {
            base.portInitializationSetup(length);
            if (mainPort == null || runPort == null) return;
            // The point is placed at the average X of the two port locations, not at half the
            // length, with Y and Z fixed at 0. Ports at X=0 and X=8 give (4,0,0). When either port
            // is null, the method returns before adding anything.
            DPoint3d centerPoint = DPoint3d.FromXYZ((mainPort.Location.X + runPort.Location.X) / 2, 0, 0);
            PlacementPoint ppCenter = new PlacementPoint(centerPoint);
            // Center tap, not a port.
            ppCenter.IsPort = false;
            // Add the center placement point
            _placementPoints.Add(ppCenter);
            }

        /// <summary>
        /// Both values are set in Setup: the length drives the ports, drawing and center line, and
        /// the diameter feeds the drawing.
        /// </summary>
        protected double componentLength;
        protected double outSideDiameter;
        }
    }
