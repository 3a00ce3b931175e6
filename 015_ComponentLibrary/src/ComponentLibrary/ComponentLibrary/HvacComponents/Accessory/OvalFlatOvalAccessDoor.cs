/*
 * Builds a solid door piece whose outline is an oval (two rounded ends joined by straight sides),
 * with the duct's cross-section cut out of it. Setup loads the EC properties into fields.
 * ValidateProperties clamps them, writes corrections back to the EC instance and derives
 * mainPortOffset. Create3DElements calls Setup itself, so every rebuild re-reads and re-validates
 * the stored values before drawing. The single port from the constructor sits at the origin facing
 * -Y, the body is built on the +Y side, and end preparation elements are appended last.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.Geometry;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Components;

// Disabling warning about unused variables.
#pragma warning disable 0219

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class OvalFlatOvalAccessDoor : HvacComponent
    {
        #region Member variables

        // This flag indicates whether the component has been already initialized so that the setup code is not run another time.
        private bool _initialized = false;

        //Component properties.
        private double ductheight;
        private double ductwidth;
        private double mainheight;
        private double mainwidth;
        private double doorthickness;
        /// <summary>
        /// Read from WIDTH_OFFSET and compared only with 0 and 1; ValidateProperties treats 0 as
        /// sizing against the duct height side and every other value as the width side.
        /// </summary>
        private double widthoffset;
        /// <summary>
        /// Shift of the door outline along Z; ValidateProperties limits it to plus or minus the
        /// allowance it computes.
        /// </summary>
        private double centeroffset;
        /// <summary>
        /// Not a stored property: set in ValidateProperties to half the duct dimension picked by
        /// widthoffset, then added to doorthickness to place the outline in Y.
        /// </summary>
        private double mainPortOffset;

        // Ports
        protected OvalGasPort mainPort;

        #endregion

        #region Constructor

        public OvalFlatOvalAccessDoor()
        {
            // The discipline indicates the type of component this is. 0 = everything but pipe supports, 1 = pipe supports.
            _discipline = 0;

            // Add the ports
            mainPort = new OvalGasPort();
            // Setup reads this port back as _ports[0], so it has to be the first port added.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0.0;
            _ports.Add(mainPort);
        }

        #endregion

        #region Property validation method
        /// <summary>
        /// Each correction is written both to the field and to the EC instance. The exception is
        /// the last height shrink, which stores ductSpace but keeps the field 0.01 smaller.
        /// </summary>
        public void ValidateProperties()
        {
            double offset = 0;
            // Non-positive sizes fall back to 1.0, so the halving and subtracting below work on
            // positive numbers.
            if (doorthickness <= 0)
            {
                doorthickness = 1.0;
                _bmECObject.SetDoubleValue("LENGTH", doorthickness);
            }

            if (ductheight <= 0)
            {
                ductheight = 1.0;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }

            if (ductwidth <= 0)
            {
                ductwidth = 1.0;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }


            if (mainheight <= 0)
            {
                mainheight = 1.0;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }

            if (mainwidth <= 0)
            {
                mainwidth = 1.0;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }

            // Height and width within 1E-3 are pulled apart, e.g. 10 and 10 become 9.999 and 10,
            // so Create3DElements gets a nonzero straight length.
            if (Math.Abs(mainheight - mainwidth) < 1E-3)
            {
                mainheight = mainwidth - 1E-3;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }


            //Check the center offset of the door is valid for the size of the duct
            double ductSpace = 0;
            // When the width is the larger dimension, ductSpace is its straight run (width minus
            // height) and offset is how far the door center may move along it. Example: width 20,
            // height 10, door height 4 gives mainPortOffset 5, ductSpace 10 and offset 5 - 2 = 3.
            if (widthoffset == 0)
            {
                mainPortOffset = ductheight / 2;
                if (ductwidth > ductheight)
                {
                    ductSpace = ductwidth - ductheight;
                    offset = ((ductwidth - ductheight) / 2) - (mainheight / 2);
                }
                else
                {
                    // No straight run on this side, so the door cannot be shifted and the whole
                    // width counts as space.
                    offset = 0;
                    ductSpace = ductwidth;
                }
            }
            else
            {
                // Same sizing as above with duct width and height swapped.
                mainPortOffset = ductwidth / 2;
                if (ductheight > ductwidth)
                {
                    ductSpace = ductheight - ductwidth;
                    offset = ((ductheight - ductwidth) / 2) - (mainheight / 2);
                }
                else
                {
                    offset = 0;
                    ductSpace = ductheight;
                }
            }

            // A door taller than the straight run gives a negative allowance, e.g. run 10 and door
            // 12 gives -1; clamping it to zero pins the door to the center.
            if (offset < 0)
                offset = 0;

            // With offset 3, a center offset of 5 becomes 3 and -4 becomes -3, and the clamped
            // value is stored back.
            if (centeroffset < -offset)
            {
                centeroffset = -offset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centeroffset);
            }
            else if (centeroffset > offset)
            {
                centeroffset = offset;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centeroffset);
            }

            // Shrinks the door when it does not fit ductSpace, or when widthoffset puts it on the
            // duct's smaller dimension. Example: widthoffset 0, width 10, height 20 gives
            // ductSpace 10, so MAIN_HEIGHT is stored as 10 and the drawn height becomes 9.99.
            if (ductSpace < mainheight || ((widthoffset == 1 && ductwidth > ductheight) || (widthoffset == 0 && ductwidth < ductheight)))
            {
                if (ductSpace > 0)
                {
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", ductSpace);
                    mainheight = ductSpace - (1E-2);
                }
            }
        }
        #endregion

        #region Setup routine
        /// <summary>
        /// Order matters: fields are loaded, then validated, then the port takes its width and
        /// height from the values ValidateProperties may have changed.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // Takes the port by position; the `as` cast leaves mainPort null if index 0 holds some
            // other type.
            mainPort = _ports[0] as OvalGasPort;

            //get properties
            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            doorthickness = _bmECObject.GetDoubleValue("LENGTH");
            widthoffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centeroffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");

            // Also computes mainPortOffset, which Create3DElements needs for every point it
            // builds.
            ValidateProperties();


            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);

            // Ports
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            // The port points -Y, away from the +Y side where the door outline is placed.
            mainPort.Orientation = orientation;
            mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
            mainPort.Width = mainwidth;
            mainPort.Height = mainheight;
            mainPort.isFixedEndprep = true;

            PlacementPoint placementPoint = new PlacementPoint(mainPort) { IsPort = true };
            _placementPoints.Add(placementPoint);
        }
        #endregion

        #region CreateElements routine
        /// <summary>
        /// The result holds the door body first, then the end preparation elements.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> elementList = new List<ElementHolder>();
            // Six segments: two quarter arcs for each rounded end plus two straight sides.
            ElementHolder[] tempArray = new ElementHolder[6];
            Setup();

            // duct height > duct width OR duct width > duct height
            DPoint3d[] pointArray = new DPoint3d[8];
            // The outline lies in the XZ plane at this Y, e.g. 5 + 1 = 6 for a 10-high duct with
            // widthoffset 0 and a door 1 thick.
            double mainYOffset = mainPortOffset + doorthickness;
            double difference;
            // Wider outline: rounded ends at left and right with centers at points 1 and 5, which
            // sit mainheight/2 from their arc ends. Example: width 10, height 4, center offset 0
            // gives difference 3, a center at (-3, y, 0) and the leftmost point at (-5, y, 0).
            if (mainwidth > mainheight)
            {
                difference = mainwidth / 2 - mainheight / 2;
                pointArray[0] = DPoint3d.FromXYZ(-difference, mainYOffset, mainheight / 2 + centeroffset);
                pointArray[1] = DPoint3d.FromXYZ(-difference, mainYOffset, centeroffset);
                pointArray[2] = DPoint3d.FromXYZ(-mainwidth / 2, mainYOffset, centeroffset);
                pointArray[3] = DPoint3d.FromXYZ(-difference, mainYOffset, -mainheight / 2 + centeroffset);
                pointArray[4] = DPoint3d.FromXYZ(difference, mainYOffset, -mainheight / 2 + centeroffset);
                pointArray[5] = DPoint3d.FromXYZ(difference, mainYOffset, centeroffset);
                pointArray[6] = DPoint3d.FromXYZ(mainwidth / 2, mainYOffset, centeroffset);
                pointArray[7] = DPoint3d.FromXYZ(difference, mainYOffset, mainheight / 2 + centeroffset);
            }
            else
            {
                // Taller outline: rounded ends at top and bottom, centered at z = ±difference plus
                // the center offset, with straight sides at x = ±mainwidth/2.
                difference = mainheight / 2 - mainwidth / 2;
                pointArray[0] = DPoint3d.FromXYZ(-mainwidth / 2, mainYOffset, difference + centeroffset);
                pointArray[1] = DPoint3d.FromXYZ(0, mainYOffset, difference + centeroffset);
                pointArray[2] = DPoint3d.FromXYZ(0, mainYOffset, mainheight / 2 + centeroffset);
                pointArray[3] = DPoint3d.FromXYZ(mainwidth / 2, mainYOffset, difference + centeroffset);
                pointArray[4] = DPoint3d.FromXYZ(mainwidth / 2, mainYOffset, -difference + centeroffset);
                pointArray[5] = DPoint3d.FromXYZ(0, mainYOffset, -difference + centeroffset);
                pointArray[6] = DPoint3d.FromXYZ(0, mainYOffset, -mainheight / 2 + centeroffset);
                pointArray[7] = DPoint3d.FromXYZ(-mainwidth / 2, mainYOffset, -difference + centeroffset);
            }

            tempArray[0] = _app.CreateArcElement(pointArray[0], pointArray[1], pointArray[2]);
            tempArray[1] = _app.CreateArcElement(pointArray[2], pointArray[1], pointArray[3]);
            tempArray[2] = _app.CreateLineElement(pointArray[3], pointArray[4]);
            tempArray[3] = _app.CreateArcElement(pointArray[4], pointArray[5], pointArray[6]);
            tempArray[4] = _app.CreateArcElement(pointArray[6], pointArray[5], pointArray[7]);
            tempArray[5] = _app.CreateLineElement(pointArray[7], pointArray[0]);

            ElementHolder lineString = _app.CreateComplexShapeElement(tempArray, 0);

            //create the element holder for the door
            BMGatheredElement doorGroup = _app.CreateGatheredElement();
            doorGroup.isHVAC = true;
            // The projection length equals mainYOffset in direction -Y, so the body runs from the
            // outline plane back to y = 0, where the port is.
            doorGroup.AddProjectedSurfaceWithFaceRemoval(lineString, null, BMdGraphicsType.eBMdGraphicsNormal, BMdComponentType.eBMdComponentGeneral, mainPortOffset + doorthickness, DPoint3d.FromXYZ(0, -1, 0));

            //create the end preparation for where the duct goes into the hole in the door
            BMechEndData ductEndData = new BMechEndData();

            DPoint3d ductPoint = new DPoint3d();
            // Point on the door axis at the outline plane, used both as the saved body location
            // and as the keep point of the cut.
            ductPoint = DPoint3d.FromXYZ(0, (mainPortOffset + doorthickness), 0);

            // The cut profile uses an oval end when the dimension stored as Width exceeds Depth,
            // and a round end otherwise. Width takes ductwidth for widthoffset 1 and ductheight
            // for any other value.
            if (widthoffset == 1)
            {
                if (ductwidth > ductheight)
                {
                    ductEndData.Shape = BMdEndShape.eBMdDuctOBRound;
                }
                else
                {
                    ductEndData.Shape = BMdEndShape.eBMdRoundEnd;
                }
                ductEndData.Width = ductwidth;
                ductEndData.Depth = ductheight;
            }
            else
            {
                if (ductheight > ductwidth)
                {
                    ductEndData.Shape = BMdEndShape.eBMdDuctOBRound;
                }
                else
                {
                    ductEndData.Shape = BMdEndShape.eBMdRoundEnd;
                }
                ductEndData.Width = ductheight;
                ductEndData.Depth = ductwidth;
            }

            //save the duct end prep to the element 
            doorGroup.SaveBodySet(ductPoint, 0);
            doorGroup.Cursor.Initialize();

            if (widthoffset == 1)
            {
                // Both branches start the cutting solid at x = -8 × mainheight; only its length
                // differs, 20 times the duct width or height (e.g. 240 for 12), many times the
                // duct section.
                doorGroup.Cursor.Location = DPoint3d.FromXYZ(-(mainheight * 8), 0, 0);
                doorGroup.AddSurface(ductEndData, ductEndData, DPoint3d.Zero, BMdGraphicsType.eBMdGraphicsNormal, BMdComponentType.eBMdComponentSolid, (ductwidth * 20));
            }
            else
            {
                doorGroup.Cursor.Location = DPoint3d.FromXYZ(-(mainheight * 8), 0, 0);
                doorGroup.AddSurface(ductEndData, ductEndData, DPoint3d.Zero, BMdGraphicsType.eBMdGraphicsNormal, BMdComponentType.eBMdComponentSolid, (ductheight * 20));
            }
            //remove the end prep from the door with a subset
            doorGroup.SetCuttingToolSubsetKeepPoint(ductPoint, 0);
            // The cutting set is saved at the cursor location set just above.
            doorGroup.SaveCuttingToolSet(doorGroup.Cursor.Location, 0);

            elementList.Add(doorGroup.Create());
            // Area comes from the gathered element after Create, on top of surfaceArea zeroed at
            // the start.
            CalculateOutsideSurfaceArea(doorGroup.SurfaceArea);

            // Symbology is applied before the end preps are appended, so only the door body passes
            // through it here.
            SetTypeAndSymbology(ref elementList, BMdGraphicsType.eBMdGraphicsNormal);
            elementList.AddRange(CreateHvacEndPreps());

            return elementList;
        }
        #endregion
    }
}
