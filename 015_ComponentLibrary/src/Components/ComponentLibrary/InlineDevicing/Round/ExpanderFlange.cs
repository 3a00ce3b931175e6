/*
 * Builds an expander flange between two ports. Setup reads LENGTH and lays out the ports, and its
 * override of portInitializationSetup appends an extra non-port placement point at mid-length.
 * Create3DElements passes both ports and the length to DrawExpanderFlange and adds insulation when
 * it is thick enough. It then requests end preparations and a center line, and applies solid
 * symbology.
 */
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    //Class to define expander flanges.
    public class ExpanderFlange : TwoPortPipingComponent
        {
        //Constructor.
        public ExpanderFlange()
            : base()
            {
            }
        //Overriden method of the base class to create 3d part of component.
        public override List<ElementHolder> Create3DElements()
            {
            // A fresh list on each call, which CreateEndPreps is called against and
            // CreateCenterLine appends to.
            elements = new List<ElementHolder>();
            try
                {
                // Setup has to come first because it sets componentLength and the port layout used
                // by the drawing helper.
                Setup();

                DrawExpanderFlange drawGeom = new DrawExpanderFlange(mainPort, runPort, componentLength);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);
                // Insulation is drawn only above 0.001, and a null insulation result is skipped
                // rather than added.
                if (insulationThickness > 0.001)
                    {
                    List<ElementHolder> geomIns = drawGeom.CreateInsulation(insulationThickness);
                    if (geomIns != null)
                        elements.AddRange(geomIns);

                    }
                // End preparations are requested after the body and insulation and before the
                // center line.
                CreateEndPreps();
                CreateCenterLine();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);
                }
            catch (Exception e)
                {
                // Any exception ends generation, and the elements collected so far are returned.
                String ss = e.Message;
                }
            return elements;
            }

        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            FluidPort port1 = runPort;
            var elems = new List<ElementHolder>();
            double ddStr1E = BMEndPrepHelper.GetEndPrepLength(port);
            double ddStr2E = BMEndPrepHelper.GetEndPrepLength(port1);
            double dddEngagementLen = BMEndPrepHelper.GetEngagementLength(port);
            // The line runs from the main port a distance of LENGTH along +X. With the port at the
            // origin and a LENGTH of 120, it ends at (120,0,0).
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X + componentLength, port.Location.Y, port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X, port.Location.Y, port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is tagged as center-line graphics before it is merged.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }
        //Method to initialise the common variables.
        public override void Setup()
            {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // Because this call is dispatched to the override below, the center placement point is
            // added every time Setup runs.
            portInitializationSetup(componentLength);
            }
        //Overriden method of the base class to add a center placement point.
        public override void portInitializationSetup(double length)
            {
            // The base layout runs first, and the center point is appended after the points it
            // creates.
            base.portInitializationSetup(length);
            // The point sits at half the given length on the X axis, with Y and Z fixed at 0. For
            // a length of 120, it lands at (60,0,0).
            DPoint3d centerPoint = DPoint3d.FromXYZ(length / 2.0, 0, 0);
            PlacementPoint ppCenter = new PlacementPoint(centerPoint);
            // Center tap, not a port.
            ppCenter.IsPort = false;
            // Add the center placement point
            _placementPoints.Add(ppCenter);
            }
        /// <summary>
        /// Set from LENGTH in Setup and used for the port layout, the drawing and the center line.
        /// </summary>
        protected double componentLength;
        protected double flangeHubDiameter;
        }
    }
