/*
 * Builds an access door panel for a duct, in one of two forms chosen from widthoffset and which
 * duct dimension is larger. One is a flat rectangular plate projected to the door thickness; the
 * other is a curved slab whose faces follow an arc of radius half the duct's smaller dimension.
 * Create3DElements first calls Setup, which reads the EC properties, runs ValidateProperties to
 * clamp them and derive mainPortOffset, and places the single port at the origin facing -Y. The
 * panel is then built on the +Y side, followed by the end preparation elements.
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
    public class OvalFlatPanelAccessDoor : HvacComponent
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
        /// Read from WIDTH_OFFSET; ValidateProperties treats 0 as one orientation and any other
        /// value as the other, while Create3DElements tests for 0 and 1.
        /// </summary>
        private double widthoffset;
        private double centeroffset;
        /// <summary>
        /// Half the duct dimension selected by widthoffset; Create3DElements uses it to place the
        /// flat plate and to locate the arc center of the curved panel.
        /// </summary>
        private double mainPortOffset;

        // Ports
        protected OvalGasPort mainPort;

        #endregion

        #region Constructor

        public OvalFlatPanelAccessDoor()
        {
            // The discipline indicates the type of component this is. 0 = everything but pipe supports, 1 = pipe supports.
            _discipline = 0;

            // Add the ports
            mainPort = new OvalGasPort();
            // Setup fetches the port back as _ports[0], so it must be added first.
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
        /// Must run after Setup loads the fields and before any geometry; it clamps fields in
        /// place, mirrors each change into the EC instance and sets mainPortOffset.
        /// </summary>
        public void ValidateProperties()
        {
            double offset = 0;
            // Any non-positive size becomes 1.0.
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

            // Nearly equal sizes are separated by 1E-3, e.g. 10 and 10 become 9.999 and 10.
            if (Math.Abs(mainheight - mainwidth) < 1E-3)
            {
                mainheight = mainwidth - 1E-3;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }


            //Check the center offset of the door is valid for the size of the duct
            double ductSpace = 0;
            // For widthoffset 0 with a wider duct, ductSpace is the straight run and the allowance
            // is half the run minus half the door height. Example: width 24, height 8, door 6
            // gives run 16 and offset 8 - 3 = 5.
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
                    // No straight run on this side: the allowance is zero and the space is the
                    // whole width.
                    ductSpace = ductwidth;
                    offset = 0;
                }
            }
            else
            {
                mainPortOffset = ductwidth / 2;
                if (ductheight > ductwidth)
                {
                    ductSpace = ductheight - ductwidth;
                    offset = ((ductheight - ductwidth) / 2) - (mainheight / 2);
                }
                else
                {
                    ductSpace = ductheight;
                    offset = 0;
                }
            }

            // A negative allowance means the door is taller than the run, so it is held at the
            // center.
            if (offset < 0)
                offset = 0;

            // Keeps the center offset within the allowance, storing the clamped value back.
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

            // On the rounded side, or when the door is too tall, MAIN_HEIGHT is stored as
            // ductSpace while the drawn height is 0.01 less. For the curved panel this keeps the
            // radius squared above (mainheight/2) squared; e.g. a 10 × 20 duct with widthoffset 0
            // gives 9.99.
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
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // Reads the port by index; the `as` cast gives null if index 0 is not an OvalGasPort.
            mainPort = _ports[0] as OvalGasPort;

            //get properties
            ductheight = _bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = _bmECObject.GetDoubleValue("DUCT_WIDTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            doorthickness = _bmECObject.GetDoubleValue("LENGTH");
            widthoffset = _bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centeroffset = _bmECObject.GetDoubleValue("CENTER_OFFSET");

            // Besides clamping, this sets mainPortOffset, which every point below depends on.
            ValidateProperties();


            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);

            // Ports
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            // The port faces -Y, away from the door geometry on the +Y side.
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
        /// Calling Setup first makes each rebuild use the current EC values.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> elementList = new List<ElementHolder>();
            ElementHolder[] tempArray = null;
            Setup();
            
            // duct height > duct width OR duct width > duct height

            if ((widthoffset == 0 && ductwidth > ductheight) || (widthoffset == 1 && ductwidth < ductheight))
            {
                // Door on the straight run of the duct: a flat mainwidth × mainheight rectangle.
                tempArray = new ElementHolder[4];

                DPoint3d[] pointArray = new DPoint3d[4];
                // Example: duct 24 × 8 with widthoffset 0, door 10 × 6, thickness 1 and center
                // offset 5 gives a plane at y = 4 + 1 = 5, with corners at x ±5 and z from 2 to 8.
                double mainYOffset = mainPortOffset + doorthickness;
                pointArray[0] = DPoint3d.FromXYZ(-mainwidth / 2, mainYOffset, mainheight / 2 + centeroffset);
                pointArray[1] = DPoint3d.FromXYZ(mainwidth / 2, mainYOffset, mainheight / 2 + centeroffset);
                pointArray[2] = DPoint3d.FromXYZ(mainwidth / 2, mainYOffset, -mainheight / 2 + centeroffset);
                pointArray[3] = DPoint3d.FromXYZ(-mainwidth / 2, mainYOffset, -mainheight / 2 + centeroffset);

                tempArray[0] = _app.CreateLineElement(pointArray[0], pointArray[1]);
                tempArray[1] = _app.CreateLineElement(pointArray[1], pointArray[2]);
                tempArray[2] = _app.CreateLineElement(pointArray[2], pointArray[3]);
                tempArray[3] = _app.CreateLineElement(pointArray[3], pointArray[0]);

                ElementHolder lineString = _app.CreateComplexShapeElement(tempArray, 0);

                BMGatheredElement group = _app.CreateGatheredElement();
                group.isHVAC = true;
                // Projected only by doorthickness toward -Y, so the plate occupies y from
                // mainPortOffset to mainPortOffset + doorthickness and does not reach the port.
                group.AddProjectedSurfaceWithFaceRemoval(lineString, null, BMdGraphicsType.eBMdGraphicsNormal, BMdComponentType.eBMdComponentGeneral, doorthickness, DPoint3d.FromXYZ(0, -1, 0));
                elementList.Add(group.Create());
                CalculateOutsideSurfaceArea(group.SurfaceArea);
            }
            // width height conditions do not match
            // duct width < duct height, but widthoffset tells us we should be thinking of the height as the height, not width
            // also includes inverse case where width > height. taken from the OvalPortAccessDoor, but pointArray is modified
            else
            {
                // Rounded side: four arcs (inner and outer at each edge of the door width) and
                // four lines across the thickness.
                tempArray = new ElementHolder[8];

                DPoint3d[] pointArray = new DPoint3d[12];

                // Points use +xpoint or -xpoint, marking the two edges of the door across its
                // width.
                double xpoint = (mainwidth / 2); // x is same for all 12
                // Used for the arc ends 0, 2, 3 and 5, and with doorthickness added for 6, 8, 9
                // and 11.
                double ypoint;  // y is the same for center, 0,4,8
                // Used for the arc centers 1 and 4, and with doorthickness added for 7 and 10.
                double ypointInner = 0; // innver y is the same for center, 1,5,7
                // The radius is half the smaller duct dimension, and ypoint is the distance from
                // the arc center to the chord of length mainheight. Example: radius 5 and
                // mainheight 9.99 give sqrt(25 - 24.950025) ≈ 0.2236.
                if (ductwidth < ductheight)
                {
                    ypoint = Math.Sqrt((Math.Pow(ductwidth / 2, 2) - Math.Pow(mainheight / 2, 2)));
                }
                else
                {
                    ypoint = Math.Sqrt((Math.Pow(ductheight / 2, 2) - Math.Pow(mainheight / 2, 2)));
                }
                // Example: widthoffset 0 and a 10 × 20 duct give mainPortOffset 10 and ypointInner
                // 10 - 5 = 5.
                if (widthoffset == 1)
                {
                    ypointInner = mainPortOffset - ductheight / 2;
                }
                else
                {
                    ypointInner = mainPortOffset - ductwidth / 2;
                }

                // Moves the chord position out from the arc center, e.g. 5 + 0.2236 = 5.2236.
                ypoint += ypointInner;



                pointArray[0] = DPoint3d.FromXYZ(xpoint, ypoint, mainheight / 2 + centeroffset); // +
                // Acts as the arc center: its distance to points 0 and 2 is sqrt(0.2236² + 4.995²)
                // = 5, the radius.
                pointArray[1] = DPoint3d.FromXYZ(xpoint, ypointInner, centeroffset); // +edge
                pointArray[2] = DPoint3d.FromXYZ(xpoint, ypoint, -mainheight / 2 + centeroffset); // +-
                pointArray[3] = DPoint3d.FromXYZ(-xpoint, ypoint, mainheight / 2 + centeroffset); // -+
                pointArray[4] = DPoint3d.FromXYZ(-xpoint, ypointInner, centeroffset); // edge
                pointArray[5] = DPoint3d.FromXYZ(-xpoint, ypoint, -mainheight / 2 + centeroffset); // --


                // Copies of the first six points moved by doorthickness in +Y, forming the outer
                // face.
                pointArray[6] = DPoint3d.FromXYZ(xpoint, ypoint + doorthickness, mainheight / 2 + centeroffset); // +
                pointArray[7] = DPoint3d.FromXYZ(xpoint, ypointInner + doorthickness, centeroffset); // edge
                pointArray[8] = DPoint3d.FromXYZ(xpoint, ypoint + doorthickness, -mainheight / 2 + centeroffset); // +-
                pointArray[9] = DPoint3d.FromXYZ(-xpoint, ypoint + doorthickness, mainheight / 2 + centeroffset); // -+
                pointArray[10] = DPoint3d.FromXYZ(-xpoint, ypointInner + doorthickness, centeroffset); // edge
                pointArray[11] = DPoint3d.FromXYZ(-xpoint, ypoint + doorthickness, -mainheight / 2 + centeroffset); // --


                // Arcs 0 and 1 lie on the inner face at the two width edges; arcs 2 and 3 lie on
                // the outer face.
                tempArray[0] = _app.CreateArcElement(pointArray[0], pointArray[1], pointArray[2]);
                tempArray[1] = _app.CreateArcElement(pointArray[3], pointArray[4], pointArray[5]);
                tempArray[2] = _app.CreateArcElement(pointArray[6], pointArray[7], pointArray[8]);
                tempArray[3] = _app.CreateArcElement(pointArray[9], pointArray[10], pointArray[11]);

                // Lines join inner to outer arc ends: 4 and 5 at z = mainheight/2 + centeroffset,
                // 6 and 7 at the bottom.
                tempArray[4] = _app.CreateLineElement(pointArray[0], pointArray[6]);
                tempArray[5] = _app.CreateLineElement(pointArray[3], pointArray[9]);
                tempArray[6] = _app.CreateLineElement(pointArray[2], pointArray[8]);
                tempArray[7] = _app.CreateLineElement(pointArray[5], pointArray[11]);

                BMGatheredElement group = _app.CreateGatheredElement();
                group.isHVAC = true;
                // Six lofts close the slab: inner face, outer face, the two width edges, then the
                // top and bottom thickness faces.
                group.AddLoftingSurface(tempArray[0], tempArray[1], BMdGraphicsType.eBMdGraphicsNormal);
                group.AddLoftingSurface(tempArray[2], tempArray[3], BMdGraphicsType.eBMdGraphicsNormal);
                group.AddLoftingSurface(tempArray[0], tempArray[2], BMdGraphicsType.eBMdGraphicsNormal);
                group.AddLoftingSurface(tempArray[1], tempArray[3], BMdGraphicsType.eBMdGraphicsNormal);
                group.AddLoftingSurface(tempArray[4], tempArray[5], BMdGraphicsType.eBMdGraphicsNormal);
                group.AddLoftingSurface(tempArray[6], tempArray[7], BMdGraphicsType.eBMdGraphicsNormal);
                elementList.Add(group.Create());
                // Area is taken from the gathered element on top of surfaceArea zeroed at the
                // start.
                CalculateOutsideSurfaceArea(group.SurfaceArea);
            }

            // Symbology is applied before the end preps are appended, so only the panel passes
            // through it here.
            SetTypeAndSymbology(ref elementList, BMdGraphicsType.eBMdGraphicsNormal);
            elementList.AddRange(CreateHvacEndPreps());           

            return elementList;
        }
        #endregion
    }
}
