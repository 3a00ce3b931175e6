using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Door fitted to a round duct that runs along X through the origin. It has one round port at
    /// the origin, and its flat top face sits at z = duct radius.
    /// </summary>
    public class RadiusPressureReliefAccessDoor : HvacComponent
    {
        private bool _initialized;

        private double ductdiameter;
        private double mainheight;
        private double mainwidth;
        private double doorthickness;
        private double mainPortOffset;

        protected RoundGasPort mainPort;

        public RadiusPressureReliefAccessDoor()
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

            // MAIN_HEIGHT always follows DUCT_DIAMETER, so the port diameter equals the duct
            // diameter. The edge arcs below rely on height == mainPortOffset.
            if (mainheight != ductdiameter)
            {
                mainheight = ductdiameter;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }

            if (mainwidth <= 0)
            {
                mainwidth = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
        }

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // This assumes the port built in the constructor is still at index 0.
            mainPort = _ports[0] as RoundGasPort;

            // get properties from ECObject
            ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            doorthickness = _bmECObject.GetDoubleValue("LENGTH");

            _bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter);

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
            ElementHolder[] arcHolder = new ElementHolder[4];

            Setup();

            #region Element Creation

            // array of points
            DPoint3d[] pts = new DPoint3d[8];
            // This equals the duct radius, because mainheight was forced to ductdiameter.
            double height = mainheight / 2;

            // flat face outline

            pts[0] = DPoint3d.FromXYZ(-mainwidth / 2, 0, height);
            pts[1] = DPoint3d.FromXYZ(mainwidth / 2, 0, height);
            pts[2] = DPoint3d.FromXYZ(mainwidth / 2, mainPortOffset + doorthickness, height);
            pts[3] = DPoint3d.FromXYZ(-mainwidth / 2, mainPortOffset + doorthickness, height);

            arcHolder[0] = _app.CreateLineElement(pts[0], pts[1]);
            arcHolder[1] = _app.CreateLineElement(pts[1], pts[2]);
            arcHolder[2] = _app.CreateLineElement(pts[2], pts[3]);
            arcHolder[3] = _app.CreateLineElement(pts[3], pts[0]);


            // build surface for cutting tool points (not filled)
            var cutSurface = _app.CreateComplexShapeElement(arcHolder, 0);

            // create "gathered element"
            BMGatheredElement gathElem = _app.CreateGatheredElement();
            gathElem.isHVAC = true;

            // create flat surface area
            gathElem.AddProjectedSurfaceWithFaceRemoval(cutSurface, null, BMdGraphicsType.Physical, BMdComponentType.Component, mainheight, DPoint3d.FromXYZ(0, 0, -1));
            
            // create cutting end data for the cutting tool
            BMechEndData cuttingEndData = new BMechEndData();
            // A diameter at or below 0.0001 makes these non-positive. ValidateProperties only
            // keeps ductdiameter above zero.
            cuttingEndData.Width = ductdiameter - .0001;
            cuttingEndData.Depth = ductdiameter - .0001;
            cuttingEndData.Shape = BMdEndShape.Round;

            // create cutting tool start point (1st bodyset)
            DPoint3d cutPt;
            cutPt = new DPoint3d();
            // The same point marks the body set and the subset that is kept, so only the piece of
            // the swept solid holding this corner survives the subtraction.
            cutPt = DPoint3d.FromXYZ(0, mainPortOffset + doorthickness, mainheight / 2);

            gathElem.SaveBodySet(cutPt, 0);

            // then build the "surface"/profile/cylinder
            gathElem.Cursor.Initialize();
            // Since mainheight == ductdiameter, starting at -4 × mainheight with length 8 ×
            // ductdiameter centres the tool on the origin. For diameter 10 it runs from -40 to
            // +40.
            gathElem.Cursor.Location = DPoint3d.FromXYZ(-4 * mainheight, 0, 0);
            gathElem.AddSurface(cuttingEndData, cuttingEndData, DPoint3d.Zero, BMdGraphicsType.Physical, BMdComponentType.Subtraction, ductdiameter * 8);

            // save bodyset preserving this subtraction
            gathElem.SetCuttingToolSubsetKeepPoint(cutPt, 0);
            gathElem.SaveCuttingToolSet(gathElem.Cursor.Location, 0);
            // so that it will only cut along the correct portion of the tool

            // get arc and lines
            

            // break into some variables for the sake of sanity
            double halfWidth = mainwidth / 2;

            // top edge arc
            pts[0] = DPoint3d.FromXYZ(halfWidth, 0, height);
            pts[1] = DPoint3d.FromXYZ(halfWidth, 0, 0);
            pts[2] = DPoint3d.FromXYZ(halfWidth, mainPortOffset, 0);
            pts[3] = DPoint3d.FromXYZ(halfWidth, 0, -height);

            pts[4] = DPoint3d.FromXYZ(-halfWidth, 0, height);
            pts[5] = DPoint3d.FromXYZ(-halfWidth, 0, 0);
            pts[6] = DPoint3d.FromXYZ(-halfWidth, mainPortOffset, 0);
            pts[7] = DPoint3d.FromXYZ(-halfWidth, 0, -height);

            // build arcs
            arcHolder[0] = _app.CreateArcElement(pts[0], pts[1], pts[2]);
            arcHolder[1] = _app.CreateArcElement(pts[2], pts[1], pts[3]);
            arcHolder[2] = _app.CreateArcElement(pts[4], pts[5], pts[6]);
            arcHolder[3] = _app.CreateArcElement(pts[6], pts[5], pts[7]);

            // lofting surfaces between them
            gathElem.Cursor.Initialize();
            // Lofting matching arcs across the width gives the curved skin that lies on the duct
            // surface.
            gathElem.AddLoftingSurface(arcHolder[0], arcHolder[2], BMdGraphicsType.Physical);
            gathElem.AddLoftingSurface(arcHolder[1], arcHolder[3], BMdGraphicsType.Physical);

            holderList.Add(gathElem.Create());
            CalculateOutsideSurfaceArea(gathElem.SurfaceArea);

            SetTypeAndSymbology(ref holderList, BMdGraphicsType.Physical);

            #endregion

            // creating hvac end preparation elements

            holderList.AddRange(CreateHvacEndPreps());

            return holderList;
        }
    }
} // end of Bentley.Building.Mechanical.ComponentLibrary.HvacComponents namespace
