/*
 * Builds the 3D model of an air-cooled chiller and keeps its flue outlet port in step with the
 * component's properties. Setup reads the fan and flue properties, clamps the flue offsets so the
 * outlet stays on the tube face, writes corrected offsets back, and then places the flue port.
 * Create3DElements runs Setup before create3DProfile, because the profile reads the fan counts and
 * sizes that Setup fills in. The profile stacks a top slab, a bottom slab, corner legs, channel
 * beams, a central tube bundle, connection cylinders, fans with slotted covers, condenser covers
 * and an optional control box. GetConnectLocation and ValidateProperties share one frame: the tube
 * face is 0.66 of the width square, at 0.125 and 0.875 of the length and a quarter of the height.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Adds fan, flue and condenser geometry to the chiller base class, and reuses the connection
    /// sides, offsets and diameters that it inherits.
    /// </summary>
    public class HvacAircooledChiller : HvacChiller
    {
        /// <summary>
        /// Total fan count, split later into columns along the length, with two fans per column and
        /// a single centred fan in one column when the count is odd.
        /// </summary>
        private int numFans;
        private double fanCylinderHeight;
        private double fanDiameter;
        /// <summary>
        /// Stored upper-cased so that it matches the exact side strings compared in
        /// GetConnectLocation.
        /// </summary>
        private string flueConnectSide;
        private double flueDia;
        private double flueBottomOffset;
        private double flueSideOffset;
        /// <summary>
        /// Set to four converted units in setFittingDefaults; it is not read from a property.
        /// </summary>
        private double flueConnectLength;
        /// <summary>
        /// Holds the ID given to the flue port in the constructor, which is the port count at that
        /// time plus one; Setup uses it to find the port again in _fluidPorts.
        /// </summary>
        private int fluePortId;
        private RoundGasPort fluePort;

        /// <summary>
        /// Registers the flue outlet as an extra fluid port after any ports already in _fluidPorts,
        /// with a plain end and fixed end preparation of zero length and size.
        /// </summary>
        public HvacAircooledChiller()
        {
            chillerType = "AIRCOOLED";
            fluePortId = _fluidPorts.Count;
            fluePort = new RoundGasPort();
            // The pre-increment stores the same count-plus-one value in fluePortId and in the port
            // ID, so the later lookup by fluePortId finds this port.
            fluePort.ID = ++fluePortId;
            fluePort.Name = "FLUE_OUTLET_PORT";
            fluePort.EndPreparation = "HVAC_PLAIN_END";
            fluePort.EndPreparationLength = 0.0;
            fluePort.EndPreparationSize = 0.0;
            fluePort.isFixedEndprep = true;
            _fluidPorts.Add(fluePort);
        }

        /// <summary>
        /// Loads the fan and flue properties. When ValidateProperties had to correct the flue
        /// offsets, it writes them back so that the stored properties match the geometry.
        /// </summary>
        private void setFittingDefaults()
        {
            try
            {
                numFans = this.GetPropertyAsInt("NUMBER_OF_FANS", true);

                fanDiameter = this.GetPropertyAsDouble("FAN_DIAMETER", true);
                fanCylinderHeight = this.GetPropertyAsDouble("FAN_CYLINDER_HEIGHT", true);

                flueConnectSide = this.GetPropertyAsString("FLUE_OUTLET_CONNECTION_SIDE", true);
                flueConnectSide = flueConnectSide.ToUpper();
                flueDia = this.GetPropertyAsDouble("FLUE_OUTLET_DIAMETER", true);
                flueBottomOffset = this.GetPropertyAsDouble("FLUE_OUTLET_BOTTOM_OFFSET", true);
                flueSideOffset = this.GetPropertyAsDouble("FLUE_OUTLET_SIDE_OFFSET", true);

                // The same four-unit length is used by ValidateProperties for its probe point, so
                // the clamp and the port agree.
                flueConnectLength = HvacComponents.HvacUtil.ConvertValue(4.0);
                // ValidateProperties changes the two offsets through ref and returns true whenever
                // any value was negative or the outlet fell outside the tube face.
                if (ValidateProperties(ref flueSideOffset, ref flueBottomOffset, flueDia, flueConnectSide, "FLUE")) {
                    SetPropertyAsDouble("FLUE_OUTLET_SIDE_OFFSET", flueSideOffset, true);
                    SetPropertyAsDouble("FLUE_OUTLET_BOTTOM_OFFSET", flueBottomOffset, true);
                }
            }
            catch (ArgumentException) { throw; }            
        }

        /// <summary>
        /// Builds every solid in a fixed order and returns them as one list. It relies on Setup
        /// having already filled the fan, flue and inherited dimension fields.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> ehs = new List<ElementHolder>();
            try
            {
                DVector3d direction = DVector3d.Zero;
                DPoint3d orgin = DPoint3d.Zero;
                double rotAtRef = Angle.DegreesToRadians(0.0);

                // Create the base of the chiller
                orgin = DPoint3d.FromXYZ(0.0, width / 2.0, height - height / 32.0);
                // Top slab, height/16 thick, with its z set height/32 (half that thickness) below
                // the full height.
                Cuboid cuboid = new Cuboid(width, height/16.0, length, DVector3d.Zero, orgin, direction, 0.0);
                ehs.AddRange(cuboid.Create3DElements());

                // Create the feet of the chiller
                orgin = DPoint3d.FromXYZ(0.0, width / 2.0, height / 32.0);
                direction = DVector3d.FromXYZ(0.0, 0.0, 0.0);
                // Bottom slab with the same thickness, its z set height/32 above the ground, so
                // its top lies at height/16, where the legs start.
                Cuboid cuboid1 = new Cuboid(width, height / 16.0, length, DVector3d.Zero, orgin, direction, 0.0);
                ehs.AddRange(cuboid1.Create3DElements());

                // Create the fans in an X array with number of fans
                DPoint3d fanOrig = DPoint3d.Zero;
                int flg;
                // With an odd count, one column along the length holds a single fan at mid-width
                // instead of a pair.
                if (numFans % 2 == 0)
                    flg = 0;
                else
                    flg = 1;
                bool oddFans = flg == 0 ? false : true;
                // fanY2 is the number of columns and fanY1 is the column that holds the single
                // fan. For 5 fans, fanY1 = 1 and fanY2 = 3, giving 2 + 1 + 2 fans. For 6 fans
                // every one of the 3 columns holds a pair.
                int fanY1 = numFans / 2 / 2;
                int fanY2 = numFans / 2;
                if (oddFans) fanY2++;
                // Spreads equal gaps before, between and after the columns. For example, length
                // 100, diameter 20 and 3 columns give gap = (100 - 60) / 4 = 10.
                double gap = (length - fanY2 * fanDiameter) / (fanY2 + 1);
                for (int i = 0; i < fanY2; i++)
                {
                    double y = width / 2.0 + width / 4.0;
                    // Pairs sit at three quarters and one quarter of the width; only column fanY1
                    // of an odd count moves its fan to the middle.
                    if (oddFans && i == fanY1)
                        y = width / 2.0;
                    direction = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    // The column centre is (i+1)*gap + i*diameter + diameter/2; with the numbers
                    // above the centres are at 20, 50 and 80. Each fan cylinder stands on the top
                    // of the unit.
                    fanOrig = orgin = DPoint3d.FromXYZ(gap * (i + 1) + (fanDiameter * (i + 1)) - fanDiameter / 2.0, y, height);
                    // The slot cover sits on top of the fan cylinder, so its origin is raised by
                    // the cylinder height while the cylinder keeps the lower origin.
                    fanOrig.Z = fanOrig.Z + fanCylinderHeight;
                    Cylinder fan = new Cylinder(fanDiameter, fanDiameter, fanCylinderHeight, DVector3d.Zero, 
                                                orgin, direction, 0.0);
                    ehs.AddRange(fan.Create3DElements());

                    // Create fan slots
                    int lineCount = 12;
                    double fanSpace = HvacComponents.HvacUtil.ConvertValue(0.4);
                    DrawRoundCoverRoundSlots roundSlots = new DrawRoundCoverRoundSlots(fanDiameter,
                                                                                       fanDiameter, lineCount,
                                                                                       fanSpace, fanOrig, direction);
                    ehs.AddRange(roundSlots.Create3DElements());

                    // Create second set of fans
                    if (!oddFans || i != fanY1)
                    {
                        // Second fan of the pair, at one quarter of the width, skipped only for
                        // the single-fan column.
                        y = width / 4.0;
                        fanOrig = orgin = DPoint3d.FromXYZ(gap * (i + 1) + (fanDiameter * (i + 1)) - fanDiameter / 2.0, y, height);
                        fanOrig.Z = fanOrig.Z + fanCylinderHeight;
                        fan = new Cylinder(fanDiameter, fanDiameter, fanCylinderHeight, DVector3d.Zero, orgin, 
                                                    direction, 0.0);
                        ehs.AddRange(fan.Create3DElements());

                        roundSlots = new DrawRoundCoverRoundSlots(fanDiameter, fanDiameter, lineCount,
                                                                              fanSpace, fanOrig, direction);
                        ehs.AddRange(roundSlots.Create3DElements());
                    }
                }

                // Generate the legs for the chiller
                DPoint3d[] points = new DPoint3d[6];
                DMatrix3d resultTransform = new DMatrix3d();
                resultTransform.InitIdentity();
                // footSize and legGap (one eighth of the width) set the thickness and arm length
                // of the L-shaped angle that forms each leg.
                double footSize = HvacComponents.HvacUtil.ConvertValue(2.0);
                double legGap = width / 8.0;
                // The six points trace an L in the XY plane: two arms of length legGap and
                // thickness footSize meeting at the origin.
                points[0] = DPoint3d.Zero;
                points[1] = DPoint3d.FromXYZ(0.0, legGap, 0.0);
                points[2] = DPoint3d.FromXYZ(footSize, legGap, 0.0);
                points[3] = DPoint3d.FromXYZ(footSize, footSize, 0.0);
                points[4] = DPoint3d.FromXYZ(legGap, footSize, 0.0);
                points[5] = DPoint3d.FromXYZ(legGap, 0.0, 0.0);
                ElementHolder shapeHolder = _app.CreateShapeElement(points, -1);

                List<ElementHolder> legs = new List<ElementHolder>();
                BMGatheredElement eleGathered = _app.CreateGatheredElement();
                eleGathered.Cursor.Initialize();
                eleGathered.Cursor.Location = DPoint3d.Zero;
                // Extrudes the L by 0.875 of the height upward. Starting at height/16, the leg
                // ends at 15/16 of the height, the underside of the top slab.
                eleGathered.AddProjectedSurfaceWithFaceRemoval(shapeHolder, null, BMdGraphicsType.Symbology,
                                                               BMdComponentType.Rigid, height * 0.875,
                                                               DPoint3d.FromXYZ(0.0, 0.0, 1.0));
                ElementHolder legHolder = eleGathered.Create();

                orgin = DPoint3d.FromXYZ(0.0, 0.0, height / 16.0);
                resultTransform = DMatrix3d.Identity;
                // Each corner gets its own clone, so the template leg is never moved and can be
                // copied four times.
                ElementHolder leg = (ElementHolder)legHolder.Clone();
                _app.TranslateElement(leg, resultTransform, orgin);
                legs.Add(leg);

                // Quarter and half turns of the L about axis index 2 turn its arms to point into
                // the footprint at the (0, width), (length, 0) and (length, width) corners.
                resultTransform = DMatrix3d.Zero;
                double rotation = -Math.PI / 2.0;
                Angle ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(2, ang);
                orgin = DPoint3d.FromXYZ(0.0, width, height / 16.0);
                leg = (ElementHolder)legHolder.Clone();
                _app.TranslateElement(leg, resultTransform, orgin);
                legs.Add(leg);

                resultTransform = DMatrix3d.Zero;
                rotation = Math.PI / 2.0;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(2, ang);
                orgin = DPoint3d.FromXYZ(length, 0.0, height / 16.0);
                leg = (ElementHolder)legHolder.Clone();
                _app.TranslateElement(leg, resultTransform, orgin);
                legs.Add(leg);

                resultTransform = DMatrix3d.Zero;
                rotation = Math.PI;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(2, ang);
                orgin = DPoint3d.FromXYZ(length, width, height / 16.0);
                leg = (ElementHolder)legHolder.Clone();
                _app.TranslateElement(leg, resultTransform, orgin);
                legs.Add(leg);

                ehs.AddRange(legs);

                // Generate the beams
                direction = DVector3d.Zero;
                orgin = DPoint3d.Zero;
                double beamRectWidth = HvacComponents.HvacUtil.ConvertValue(4.0);
                // Long-side channel. Its length leaves room for a leg at each end plus a clearance
                // of 0.0002 converted units.
                Channel beam = new Channel(width / 8.0, width / 8.0, beamRectWidth, 
                                              length - footSize * 2.0 - HvacComponents.HvacUtil.ConvertValue(0.0002), 
                                              0.0, orgin, direction);
                List<ElementHolder> beams = beam.Create3DElements();

                resultTransform = DMatrix3d.Zero;
                rotation = -Math.PI / 2.0;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(0, ang);
                // The start x is footSize plus half that clearance. The beam is raised to half the
                // height and set in by its own flange width from the front face.
                orgin = DPoint3d.FromXYZ(footSize + HvacComponents.HvacUtil.ConvertValue(0.0001), beamRectWidth, height / 2.0);
                _app.TranslateElement(beams, resultTransform, orgin);
                ehs.AddRange(beams);

                resultTransform = DMatrix3d.Zero;
                rotation = Math.PI / 2.0;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(0, ang);
                // Clearing only empties the local list; the elements already copied into ehs stay
                // there. A new set is then made for the opposite side.
                beams.Clear();
                beams = beam.Create3DElements();
                // Only Y changes, so the back beam keeps the x and height of the front one.
                orgin.Y = width - beamRectWidth;
                _app.TranslateElement(beams, resultTransform, orgin);
                ehs.AddRange(beams);

                direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                orgin = DPoint3d.Zero;
                // Short-side channel along Y, spanning the width between legs with the same
                // clearance. It sits height/16 above the long beams.
                beam = new Channel(width / 8.0, width / 8.0, beamRectWidth, width - footSize * 2.0 - HvacComponents.HvacUtil.ConvertValue(0.0002), 
                                   0.0, orgin, direction);

                resultTransform = DMatrix3d.Zero;
                rotation = Math.PI / 2.0;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(1, ang);
                beams.Clear();
                beams = beam.Create3DElements();
                orgin = DPoint3d.FromXYZ(beamRectWidth / 2.0 + (footSize + HvacComponents.HvacUtil.ConvertValue(0.0001)), footSize, height / 2.0 + height / 16.0);
                _app.TranslateElement(beams, resultTransform, orgin);
                ehs.AddRange(beams);

                resultTransform = DMatrix3d.Zero;
                rotation = -Math.PI / 2.0;
                ang = Angle.FromRadians(rotation);
                resultTransform.InitRotation(1, ang);
                beams.Clear();
                beams = beam.Create3DElements();
                // Mirrors the first cross beam to the far end, with the same inset from x =
                // length.
                orgin.X = length - beamRectWidth / 2.0 - (footSize + HvacComponents.HvacUtil.ConvertValue(0.0001));
                _app.TranslateElement(beams, resultTransform, orgin);
                ehs.AddRange(beams);

                direction = DVector3d.Zero;
                orgin = DPoint3d.FromXYZ(length * 0.125, width / 2.0, height / 4.0);

                // Generate the chiller tubes
                ChillerTube chillerTube = new ChillerTube(orgin, direction);
                orgin = DPoint3d.Zero;
                // The tube block is 0.66 of the width square and 0.75 of the length long, starting
                // at 0.125 of the length. That matches the faces GetConnectLocation uses at 0.125
                // and 0.875 of the length.
                chillerTube.CreateTube(width * 0.66, width * 0.66, length * 0.75, DVector3d.Zero, rotAtRef, 
                                          orgin, direction, 0.0);

                // Generate the Chilled In Connect Symbol
                direction = GetConnectDirection(chilledInConnectSide);
                // isPortLocation is false, so each connection cylinder starts on the tube face and
                // runs its connect length along the side's direction.
                orgin = GetConnectLocation(chilledInConnectSide, chilledInLength, chilledInSideOffset, 
                                           chilledInBottomOffset, "CHILLER", false);
                Cylinder cylinder = new Cylinder(chilledInDia, chilledInDia, chilledInLength, DVector3d.Zero, orgin,
                                                 direction, 0.0);
                ehs.AddRange(cylinder.Create3DElements());

                // Generate the Chilled Out Connect Symbol
                direction = GetConnectDirection(chilledOutConnectSide);
                orgin = GetConnectLocation(chilledOutConnectSide, chilledOutLength, chilledOutSideOffset,
                                           chilledOutBottomOffset, "CHILLER", false);
                Cylinder cylinder1 = new Cylinder(chilledOutDia, chilledOutDia, chilledOutLength, DVector3d.Zero, orgin,
                                                  direction, 0.0);
                ehs.AddRange(cylinder1.Create3DElements());

                // Generate the Drain Connect Symbol
                direction = GetConnectDirection(drainConnectSide);
                orgin = GetConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset,
                                           drainBottomOffset, "DRAIN", false);
                Cylinder cylinder2 = new Cylinder(drainDia, drainDia, drainConnectLength, DVector3d.Zero, orgin,
                                                  direction, 0.0);
                ehs.AddRange(cylinder2.Create3DElements());

                // Generate the Electrical Connect Symbol
                direction = GetConnectDirection(eleConnectSide);
                orgin = GetConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset,
                                           eleBottomOffset, "ELECTRIC", false);
                Cylinder cylinder3 = new Cylinder(eleDia, eleDia, eleConnectLength, DVector3d.Zero, orgin,
                                                  direction, 0.0);
                ehs.AddRange(cylinder3.Create3DElements());

                // Draw the Tubes between the evaporators and the condensers
                direction = DVector3d.Zero;
                orgin = DPoint3d.FromXYZ(length * 0.125, width / 2.0, height / 4.0);
                rotAtRef = Angle.DegreesToRadians(0.0);
                // Tube radius is 4.5% of the width; for example a width of 40 gives 1.8.
                double tubeRadius = width / 2.0 * 0.09;
                ehs.AddRange(chillerTube.AddFrontSide(width * 0.66, width * 0.66, 
                                                         HvacComponents.HvacUtil.ConvertValue(5.0), DVector3d.Zero,
                                                         rotAtRef, orgin, direction, tubeRadius));
                // The second set is placed at the far end of the tube block with its direction
                // reversed along X.
                direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                orgin.X = length - length * 0.125;
                ehs.AddRange(chillerTube.AddFrontSide(width * 0.66, width * 0.66,
                                                         HvacComponents.HvacUtil.ConvertValue(5.0), DVector3d.Zero,
                                                         rotAtRef, orgin, direction, tubeRadius));

                // Generate the sheet metal cover for condenser
                for (int i = 0; i < fanY2; i++)
                {
                    direction = DVector3d.Zero;
                    // Each cover starts at the right edge of fan column i plus half a gap, at the
                    // back face, just under the top slab.
                    orgin = DPoint3d.FromXYZ(gap * (i + 1) + (fanDiameter) * (i + 1), width,
                        height - height / 16.0);
                    orgin.X = orgin.X + gap / 2;
                    resultTransform = DMatrix3d.Zero;
                    rotation = Math.PI / 2.0;
                    ang = Angle.FromRadians(rotation);
                    // This quarter turn about axis index 2 is passed to the wedge constructor. Its
                    // height reaches from 15/16 of the height down to beamRectWidth above
                    // mid-height, where the long beams sit.
                    resultTransform.InitRotation(2, ang);

                    // Generate the sheet metal cover for condenser
                    Wedge wedge = new Wedge(width, gap + fanDiameter, height / 2.0 - 
                                            height / 16.0 - beamRectWidth, 
                                            width, gap * 0.5, DVector3d.Zero, 
                                            resultTransform, orgin, direction);
                    // The same matrix is then rebuilt as a half turn and applied to the wedge
                    // before its elements are collected.
                    rotation = Math.PI;
                    ang = Angle.FromRadians(rotation);
                    resultTransform.InitRotation(3, ang);
                    wedge.Rotate3DElements(resultTransform);
                    ehs.AddRange(wedge.Create3DElements());
                }
                // The tube block's own elements are added only here, after the covers, although it
                // was built earlier.
                ehs.AddRange(chillerTube.Create3DElements());

                // Generate the control box
                if (ctrlConnectionSide.Equals("RIGHT"))
                {
                    direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    // Every control box has its top ctrlTopOffset below the unit top; height 100,
                    // top offset 5 and box height 20 give z = 75. On the right face it is turned
                    // half a turn, and y is measured from y = 0. Any other side string adds no
                    // box.
                    orgin = DPoint3d.FromXYZ(length, ctrlWidth + ctrlSideOffset, 
                                             height - ctrlTopOffset - ctrlHeight);
                    resultTransform = DMatrix3d.Zero;
                    rotation = Math.PI;
                    ang = Angle.FromRadians(rotation);
                    resultTransform.InitRotation(2, ang);
                    RectangularWedge ctrlWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, 
                                                                      orgin, direction, resultTransform);
                    ctrlWedge.SetWedgeTo45();
                    ehs.AddRange(ctrlWedge.Create3DElements());
                }
                else if (ctrlConnectionSide.Equals("LEFT"))
                {
                    direction = DVector3d.FromXYZ(0.0, 0.0, 0.0);
                    // On the left face the box is neither rotated nor given a direction, and its y
                    // is measured back from the full width.
                    orgin = DPoint3d.FromXYZ(0.0, width - ctrlWidth - ctrlSideOffset, 
                                             height - ctrlTopOffset - ctrlHeight);
                    resultTransform = new DMatrix3d();
                    resultTransform.InitIdentity();
                    RectangularWedge ctrlWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, 
                                                                      orgin, direction, resultTransform);
                    ctrlWedge.SetWedgeTo45();
                    ehs.AddRange(ctrlWedge.Create3DElements());
                }
                else if (ctrlConnectionSide.Equals("BACK"))
                {
                    direction = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                    // On the back face the x is measured back from the full length.
                    orgin = DPoint3d.FromXYZ(length - ctrlWidth - ctrlSideOffset, width, 
                                             height - ctrlTopOffset - ctrlHeight);
                    resultTransform = DMatrix3d.Zero;
                    rotation = Math.PI;
                    ang = Angle.FromRadians(rotation);
                    resultTransform.InitRotation(2, ang);
                    RectangularWedge ctrlWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, 
                                                                      orgin, direction, resultTransform);
                    ctrlWedge.SetWedgeTo45();
                    ehs.AddRange(ctrlWedge.Create3DElements());
                }
                else if (ctrlConnectionSide.Equals("FRONT"))
                {
                    direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    // On the front face the x is measured from x = 0, mirroring the back case.
                    orgin = DPoint3d.FromXYZ(ctrlWidth + ctrlSideOffset, 0.0, 
                                             height - ctrlTopOffset - ctrlHeight);
                    resultTransform = DMatrix3d.Zero;
                    rotation = Math.PI;
                    ang = Angle.FromRadians(rotation);
                    resultTransform.InitRotation(2, ang);
                    RectangularWedge ctrlWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, 
                                                                      orgin, direction, resultTransform);
                    ctrlWedge.SetWedgeTo45();
                    ehs.AddRange(ctrlWedge.Create3DElements());
                }
            }
            catch (ArgumentException) { throw; }
            return ehs;
        }

        /// <summary>
        /// Returns a point on the face of the tube block for the given side. With isPortLocation
        /// true, the point is pushed out by connectLength along that side's outward axis. A side
        /// that matches none of the five exact strings gives the zero point.
        /// </summary>
        public override DPoint3d GetConnectLocation(string side, double connectLength, double sideOffset, 
                                                    double bottomOffset, string connectName, bool isPortLocation)
        {
            DPoint3d connectionPt = DPoint3d.Zero;
            if (side.Equals("LEFT"))
            {
                // Left face at 0.125 of the length. sideOffset is measured inward from the high-Y
                // edge and bottomOffset up from the bottom edge. Length 100, width 40, height 80
                // and offsets 3 and 2 give (12.5, 30.2, 8.8); as a port with length 4, x becomes
                // 8.5.
                connectionPt = DPoint3d.FromXYZ(length * 0.125, width / 2.0 + (width * 0.66) / 2.0 - sideOffset, 
                                                height / 4.0 - (width * 0.66) / 2.0 + bottomOffset);
                if(isPortLocation)
                    connectionPt.X = connectionPt.X - connectLength;
            }
            else if (side.Equals("RIGHT"))
            {
                // Right face at 0.875 of the length. sideOffset is measured from the low-Y edge,
                // so left and right offsets mirror each other.
                connectionPt = DPoint3d.FromXYZ(length * 0.875, width / 2.0 - (width * 0.66) / 2.0 + sideOffset, 
                                                height / 4.0 - (width * 0.66) / 2.0 + bottomOffset);
                if (isPortLocation)
                    connectionPt.X = connectionPt.X + connectLength;
            }
            else if (side.Equals("TOP"))
            {
                // Top face. sideOffset runs along X from the left end, with y fixed at mid-width;
                // bottomOffset is not used.
                connectionPt = DPoint3d.FromXYZ(length * 0.125 + sideOffset, width / 2.0, height / 4.0 + (width * 0.66) / 2.0);
                if (isPortLocation)
                    connectionPt.Z = connectionPt.Z + connectLength;
            }
            else if (side.Equals("BACK"))
            {
                // Back and front faces sit at the tube axis height. Back measures sideOffset from
                // the right end and front from the left end; bottomOffset is not used.
                connectionPt = DPoint3d.FromXYZ(length * 0.875 - sideOffset, width / 2.0 + (width * 0.66) / 2.0, height / 4.0);
                if (isPortLocation)
                    connectionPt.Y = connectionPt.Y + connectLength;
            }
            else if (side.Equals("FRONT"))
            {
                connectionPt = DPoint3d.FromXYZ(length * 0.125 + sideOffset, width / 2.0 - (width * 0.66) / 2.0, height / 4.0);
                if (isPortLocation)
                    connectionPt.Y = connectionPt.Y - connectLength;                
            }
            return connectionPt;
        }

        /// <summary>
        /// Makes negative inputs positive, then pulls the connection point toward the centre of the
        /// tube face until a circle of the given diameter fits inside the face's inscribed circle.
        /// Offsets are rewritten to 3 decimals. Returns true if anything changed.
        /// </summary>
        public override bool ValidateProperties(ref double sideOffset, ref double bottomOffset, double diameter, string connectSide, string connectName)
        {
            bool recalculated = false;
            if (bottomOffset < 0.0)
            {
                bottomOffset = Math.Abs(bottomOffset);
                recalculated = true;
            }
            if (sideOffset < 0.0)
            {
                sideOffset = Math.Abs(sideOffset);
                recalculated = true;
            }

            // diameter is not passed by ref, so its absolute value only feeds the limit below,
            // though it still sets the flag.
            if (diameter < 0.0)
            {
                diameter = Math.Abs(diameter);
                recalculated = true;
            }

            // Only RIGHT moves the reference centre to 0.875 of the length; every other side
            // measures from the 0.125 end.
            double tubeWidth = width * 0.66;
            double tubeX = length * 0.125;
            if (connectSide.Equals("RIGHT"))
            {
                tubeX = length * 0.875;
            }
            double tubeY = (width - tubeWidth) / 2.0;
            double tubeZ = height / 4.0 - tubeWidth / 2.0;

            DPoint3d center = DPoint3d.FromXYZ(tubeX, width / 2.0, height / 4.0);
            DPoint3d modLocation = GetConnectLocation(connectSide, HvacComponents.HvacUtil.ConvertValue(4.0), sideOffset, 
                                                      bottomOffset, connectName, false);
            // Both distances are rounded to 3 decimals, so offsets that were already clamped and
            // written back at 3 decimals do not trigger another change.
            double dist = Math.Round(center.Distance(ref modLocation), 3);
            // Allowed distance is half the face width minus the radius, minus a tiny converted
            // margin.
            double maxDist = Math.Round(tubeWidth / 2.0 - diameter / 2.0 - HvacComponents.HvacUtil.ConvertValue(0.001), 3);
            if (dist > maxDist)
            {
                // Moves the point back toward the centre by exactly the excess. For width 40,
                // diameter 4 and left offsets 0 and 0, the point is 18.67 from the centre against
                // a limit of about 11.2, so it moves about 5.28 in Y and Z.
                DVector3d eachVector = DVector3d.FromXYZ(modLocation.X - center.X, modLocation.Y - center.Y, 
                                                         modLocation.Z - center.Z);
                eachVector.NormalizeInPlace();
                eachVector.NegateInPlace();
                DPoint3d newLocation = default(DPoint3d);
                newLocation.Init(ref modLocation);
                double distC = dist - maxDist;
                eachVector.ScaleInPlace(distC);
                newLocation.AddInPlace(ref eachVector);
                if (connectSide.Equals("LEFT"))
                {
                    // tubeY first holds the low-Y edge of the face; adding the face width gives
                    // the high-Y edge from which LEFT offsets are measured. In the example above
                    // the new sideOffset is about 5.28.
                    tubeY = tubeY + tubeWidth;
                    sideOffset = tubeY - newLocation.Y;
                }
                else if (connectSide.Equals("RIGHT"))
                {
                    // RIGHT offsets are measured from the low-Y edge, matching GetConnectLocation.
                    sideOffset = newLocation.Y - tubeY;
                }
                // bottomOffset is recomputed from the face bottom for every side, while sideOffset
                // is only recomputed for LEFT and RIGHT.
                bottomOffset = newLocation.Z - tubeZ;
                sideOffset = Math.Round(sideOffset, 3);
                bottomOffset = Math.Round(bottomOffset, 3);

                recalculated = true;
            }
            return recalculated;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehs = new List<ElementHolder>();
            try
            {
                // Setup must come first, because create3DProfile reads the fan and flue fields
                // that it fills.
                Setup();

                List<ElementHolder> ehList = this.create3DProfile();
                if (ehList != null)
                    ehs.AddRange(ehList);
            }
            catch (ArgumentException) { throw; }
            return ehs;
        }

        /// <summary>
        /// Runs the base setup, loads and validates the flue settings, then moves the flue port to
        /// match them.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            // Runs after base.Setup and before the port update, which uses the validated flue
            // offsets and upper-cased side.
            setFittingDefaults();

            // Looks the port up again by its stored ID instead of using the field directly, so the
            // port that is updated is the one currently in _fluidPorts.
            fluePort = BMEndPrepHelper.GetPortByID(_fluidPorts, fluePortId) as RoundGasPort;
            fluePort.Direction = GetConnectDirection(flueConnectSide);
            // isPortLocation is true, so the port lies flueConnectLength outside the tube face on
            // the chosen side.
            fluePort.Location = GetConnectLocation(flueConnectSide, flueConnectLength, flueSideOffset, 
                                                   flueBottomOffset, "FLUE", true);
            fluePort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            fluePort.Diameter = flueDia;
        }
    }
}
