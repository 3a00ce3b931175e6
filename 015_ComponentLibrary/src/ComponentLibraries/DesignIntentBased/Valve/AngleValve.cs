/*
 * Builds the 3D geometry of a 90-degree angle valve, with a dashed center line that bends at the
 * valve center. Setup reads both center-to-end lengths from the object's properties, sets up the
 * ports and adds a placement point. Create3DElements then draws the body with ValveDraw, adds
 * optional insulation, a center point, end preps and the center line, and applies symbology last.
 * CreateCenterLine relies on Setup having set mainPort, runPort and mainLength first.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
    {
    public class AngleValve : FluidRegulator
        {
        // Design Properties
        protected double angle;

        public AngleValve ()
            : base ()
            {
            }

        public override List<ElementHolder> Create3DElements ()
            {
            elements = new List<ElementHolder>();

            try
                {
                Setup();
                // ValveDraw gets mainLength and runLength as two separate arguments here, where
                // GateValve passes their sum as a single length.
                ValveDraw g = new ValveDraw(mainPort, runPort, mainLength, runLength);
                List<ElementHolder> valveElements = g.Create3DElements();
                if (valveElements != null) elements.AddRange(valveElements);

                if (insulationThickness > .001)
                    elements.AddRange(g.CreateInsulation(insulationThickness));

                // The center point is placed on the X axis at _mainLength from the origin.
                AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0.0, 0.0));
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                // The center line is built before symbology, so its dashed segments are in
                // elements when symbology is applied to the whole list.
                CreateCenterLine();

                // do the symbology as a part of the create
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.ById,
                                            _bmECObject);
                }
            catch (Exception e)
                {
                string commandError = e.Message;
                }

            return elements;
            }

        /// <summary>
        /// Draws the center line as two segments. The first runs from the main port location along
        /// +X by mainLength. The second runs from that corner to the run port location. For
        /// example, a main port at (0,0,0) with mainLength 4 gives a corner at (4,0,0), and the
        /// second segment runs from there to the run port.
        /// </summary>
        public override void CreateCenterLine ()
            {
            // centerLine
            FluidPort MainPort = mainPort;
            FluidPort RunPort = runPort;
            List<ElementHolder> ccElements = new List<ElementHolder>();
            double l = mainLength;
            double w = runLength;
            double end1Prep = BMEndPrepHelper.GetEndPrepLength(MainPort);
            double end2Prep = BMEndPrepHelper.GetEndPrepLength(RunPort);
            double engagement = BMEndPrepHelper.GetEngagementLength(MainPort);

            // create points
            DPoint3d p1, p2, p3;
            // Each point copies a port location's coordinates; only p3 is shifted, by l along X.
            DPoint3d temp3 = RunPort.Location;
            p1 = DPoint3d.FromXYZ(temp3.X, RunPort.Location.Y, RunPort.Location.Z);
            DPoint3d temp1 = MainPort.Location;
            p2 = DPoint3d.FromXYZ(temp1.X, MainPort.Location.Y, MainPort.Location.Z);
            DPoint3d temp2 = MainPort.Location;
            p3 = DPoint3d.FromXYZ(temp2.X + l, MainPort.Location.Y, MainPort.Location.Z);

            ccElements.Add(_app.CreateLineElement(p2, p3));
            ccElements.Add(_app.CreateLineElement(p3, p1));
            // A null line element is skipped when the dashed graphics type is set.
            foreach (ElementHolder el in ccElements)
                {
                if (el == null) continue;
                el.SetGraphicsType(BMdGraphicsType.Dashed, false);
                }
            // The segments are appended to the shared elements list, so this must run after
            // elements has been created in Create3DElements.
            elements.AddRange(ccElements);
            }

        public override void Setup ()
            {
            base.Setup();
            // The angle is fixed at 90, and both lengths come from the DESIGN_LENGTH properties
            // before the ports are set up from them.
            angle = 90.0;
            mainLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            runLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            portInitializationSetup(mainLength, runLength, angle);
            var engagementLength = BMEndPrepHelper.GetEngagementLength(mainPort);
            // The placement point is on X at mainLength minus the main port's engagement length;
            // for example, 5 - 0.75 gives x = 4.25.
            PlacementPoint pp = new PlacementPoint(DPoint3d.FromXYZ(mainLength - engagementLength, 0.0, 0.0));
            pp.IsPort = false;
            _placementPoints.Add(pp);
            }
        }
    }
