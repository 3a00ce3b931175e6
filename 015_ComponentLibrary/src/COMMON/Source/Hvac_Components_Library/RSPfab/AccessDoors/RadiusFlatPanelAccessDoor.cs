/*
 * Builds a curved-backed flat access door panel for a round duct, of height mainheight and width
 * mainwidth. Its inner face is the arc of the duct circle cut off by that height, and its outer
 * face is an arc through end points pushed outward by the door thickness. Setup reads the duct
 * diameter, height, width and thickness, clamps them through ValidateProperties, places the single
 * port at the origin and adds its placement point. Create3DElements calls Setup and then lofts the
 * arcs and closing lines into one body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RadiusFlatPanelAccessDoor : HvacComponent
    {
        private bool _initialized;

        private double ductdiameter;
        private double mainheight;
        private double mainwidth;
        private double doorthickness;
        private double mainPortOffset;

        protected RoundGasPort mainPort;
        
        /// <summary>
        /// The single port's end preparation is fixed to a plain end with zero length and size.
        /// </summary>
        public RadiusFlatPanelAccessDoor()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;

            // Add Ports
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0; 
            
            _ports.Add(mainPort);
        }

        /// <summary>
        /// Any dimension that is zero or negative becomes 1 and is written back. ductdiameter is
        /// corrected before mainheight is compared with it.
        /// </summary>
        public void ValidateProperties()
        {
            // dimension restrictions
            if (doorthickness <= 0) 
            {
                doorthickness = 1;
                _bmECObject.SetDoubleValue("LENGTH", doorthickness);
            }

            if (ductdiameter <= 0) 
            {
                ductdiameter = 1;
                _bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
            }

            if (mainheight <= 0)
            {
                mainheight = 1;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }

            // The height must stay below the duct diameter so the chord fits inside the circle.
            // The stored MAIN_HEIGHT is set to the diameter, but the working field is kept 0.01
            // smaller so the square root in shortrad stays positive. Example: diameter 10 and
            // height 12 store 10 and draw with 9.99.
            if (mainheight >= ductdiameter)
            {
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductdiameter);
                mainheight = ductdiameter - 0.01;
            }

            if (mainwidth <= 0)
            {
                mainwidth = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
        }

        public override void  Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // The one port the constructor added is taken from _ports[0].
            mainPort = _ports[0] as RoundGasPort;

            // get properties from ECObject
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            doorthickness = _bmECObject.GetDoubleValue("LENGTH");

            // validate the properties (so the door "works if inputs are bad")
            ValidateProperties();

            // do the math! yay trig
            // main port offset is the radius of the duct
            mainPortOffset = ductdiameter / 2;

            // set ports
            // main port pointing up the create the z-axis cylinder
            DVector3d MainOrientation = DVector3d.FromXYZ(0, 0, 1);

            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = MainOrientation;
            mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
            // The port diameter is the panel height, not the duct diameter.
            mainPort.Diameter = mainheight;
            mainPort.isFixedEndprep = true;

            // add the ports to the placement guide from which we will get placement points
            PlacementPoint pcp = new PlacementPoint(mainPort);
            pcp.IsPort = true;
            _placementPoints.Add(pcp);
        }

        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> holderList = new List<ElementHolder>();
            // Eight edges in total: four arcs and four closing lines.
            ElementHolder[] arcHolder = new ElementHolder[8];

            Setup();

            #region Element Creation

            // array of points
            DPoint3d[] pts = new DPoint3d[16];

            // 1) create the flat panel portion
            double width = mainwidth / 2;
            // shortrad is the distance from the duct axis to the panel's chord, sqrt(r² - (h/2)²).
            // With diameter 10 and height 6, it is sqrt(25 - 9) = 4.
            double shortrad = Math.Sqrt(Math.Pow(mainPortOffset, 2) - Math.Pow((mainheight / 2), 2));

            // inside surface arc

            pts[0] = DPoint3d.FromXYZ(width, shortrad, (mainheight / 2));
            // Each inner arc runs between (shortrad, ±h/2), and both ends lie at distance
            // mainPortOffset from the axis point passed between them.
            pts[1] = DPoint3d.FromXYZ(width, 0, 0);
            pts[2] = DPoint3d.FromXYZ(width, shortrad, (-mainheight / 2));

            pts[3] = DPoint3d.FromXYZ(-width, shortrad, (mainheight / 2));
            pts[4] = DPoint3d.FromXYZ(-width, 0, 0);
            pts[5] = DPoint3d.FromXYZ(-width, shortrad, (-mainheight / 2));

            // outside surface arc			

            pts[6] = DPoint3d.FromXYZ(width, shortrad + doorthickness, (mainheight / 2));
            // The outer arcs share that axis point, with their ends moved out by doorthickness in
            // Y. For diameter 10, height 6 and thickness 1, the ends sit at y = 5.
            pts[7] = DPoint3d.FromXYZ(width, 0, 0);
            pts[8] = DPoint3d.FromXYZ(width, shortrad + doorthickness, (-mainheight / 2));

            pts[9] = DPoint3d.FromXYZ(-width, shortrad + doorthickness, (mainheight / 2));
            pts[10] = DPoint3d.FromXYZ(-width, 0, 0);
            pts[11] = DPoint3d.FromXYZ(-width, shortrad + doorthickness, (-mainheight / 2));

            // build it arcs
            arcHolder[0] = _app.CreateArcElement(pts[0], pts[1], pts[2]);
            arcHolder[1] = _app.CreateArcElement(pts[3], pts[4], pts[5]);
            arcHolder[2] = _app.CreateArcElement(pts[6], pts[7], pts[8]);
            arcHolder[3] = _app.CreateArcElement(pts[9], pts[10], pts[11]);

            // lines to close it up
            arcHolder[4] = _app.CreateLineElement(pts[0], pts[6]);
            // These lines join the inner and outer arc ends along the top and bottom edges at each
            // side.
            arcHolder[5] = _app.CreateLineElement(pts[3], pts[9]);
            arcHolder[6] = _app.CreateLineElement(pts[2], pts[8]);
            arcHolder[7] = _app.CreateLineElement(pts[5], pts[11]);

            BMGatheredElement gElem = _app.CreateGatheredElement();
            gElem.isHVAC = true;
            // Six lofts close the panel: inner face, outer face, the two side faces between the
            // inner and outer arcs, and the top and bottom strips between the closing lines.
            gElem.AddLoftingSurface(arcHolder[0], arcHolder[1], BMdGraphicsType.Physical);
            gElem.AddLoftingSurface(arcHolder[2], arcHolder[3], BMdGraphicsType.Physical);
            gElem.AddLoftingSurface(arcHolder[0], arcHolder[2], BMdGraphicsType.Physical);
            gElem.AddLoftingSurface(arcHolder[1], arcHolder[3], BMdGraphicsType.Physical);
            gElem.AddLoftingSurface(arcHolder[4], arcHolder[5], BMdGraphicsType.Physical);
            gElem.AddLoftingSurface(arcHolder[6], arcHolder[7], BMdGraphicsType.Physical);

            holderList.Add(gElem.Create());
            CalculateOutsideSurfaceArea(gElem.SurfaceArea);

            SetTypeAndSymbology(ref holderList, BMdGraphicsType.Physical);

            #endregion

            // creating hvac end preparation elements

            holderList.AddRange(CreateHvacEndPreps());

            // End preparations are appended after SetTypeAndSymbology, so the Physical symbology
            // is not applied to them here.
            return holderList;
        }
    }
} // end of Bentley.Building.Mechanical.ComponentLibrary.HvacComponents namespace
