/*
 * Builds the 3D model of a round-duct blast gate: a holder plate lofted between matching outlines
 * at x = 0 and x = LENGTH, a gate collar at each end, and a flat blade in the holder's mid-depth
 * plane. Setup reads the EC properties into fields, ValidateProperties clamps them and writes any
 * corrected value back to the instance, and Setup then places the two round ports and rebuilds the
 * placement points. Create3DElements calls Setup before the two geometry builders, which read only
 * those fields. CUT_OFF_TYPE chooses between a full outline with a round bore and an outline cut
 * off at the gate centreline.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using System.IO;
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Ports 1 and 2 are created once in the constructor; Setup only moves and resizes them.
    /// </summary>
    public class BlastGate : HvacComponent
    {

        #region Variables

        private double bladeLength; // BLADE_WIDTH
        private double bladeHeight; // BLADE_HEIGHT
        /// <summary>
        /// Also the diameter of both ports; Setup replaces it with MAIN_DIAMETER when that property
        /// is nonzero.
        /// </summary>
        private double gateDia; //GATE_DIAMETER
        private double gateLength; // GATE_LENGTH
        private double holderLength; // HOLDER_WIDTH
        private double holderHeight; // HOLDER_HEIGHT
        /// <summary>
        /// Spacing along X between the two holder faces and between the two ports.
        /// </summary>
        private double holderDepth; //LENGTH
        private double screwPositionLength; // SCREW_POSITION_LENGTH
        /// <summary>
        /// Only the exact strings Standard, STANDARD and HALF_CUT produce holder geometry; any
        /// other value, lowercase or null included, leaves only the blade.
        /// </summary>
        private String cutOffType; // CUT_OFF_TYPE
        /// <summary>
        /// Downward shift applied to the blade in BladeBody, limited by ValidateProperties.
        /// </summary>
        private double bladeDist; //BLADE_DISTANCE

        /// <summary>
        /// Port 1; after Setup it sits at the origin and faces -X.
        /// </summary>
        private RoundGasPort mainPort;
        /// <summary>
        /// Port 2; after Setup it sits at (holderDepth, 0, 0) and faces +X.
        /// </summary>
        private RoundGasPort runPort;

        #endregion
        public BlastGate()
        {
            // Factory for every line, arc, shape and gathered element the builder methods create.
            _app = new BMApplication();
            _discipline = (ushort)BMdDiscipline.Mechanical;
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            // Both ports keep a plain end with zero length and size.
            mainPort.isFixedEndprep = true;

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_PLAIN_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;

            // The order of _ports sets the order of the placement points that Setup builds.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }
        #region Methods

        /// <summary>
        /// Create3D Elements for the Blast Gate
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Any exception below is swallowed. Each builder's list is added only after that
            // builder returns, so a throw in BlastGateBody gives an empty result and a throw in
            // BladeBody keeps only the holder geometry.
            try
            {
                // Has to run first, because both builders read fields that only Setup fills.
                Setup();

                elements.AddRange(BlastGateBody());

                elements.AddRange(BladeBody());
            }
            catch (Exception)
            {
            }
            return elements;
        }
        /// <summary>
        /// Needs Setup to have run. Builds the holder outline in the plane x = 0 and a copy at x =
        /// holderDepth, turns each copy into a face with holes, lofts the matching outline segments
        /// into side walls, and adds a collar at each end. The first face, the second face, the
        /// walls and then the collars are appended in that order.
        /// </summary>
        public List<ElementHolder> BlastGateBody()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            BMGatheredElement gathered = _app.CreateGatheredElement();

            DPoint3d[] defPts = new DPoint3d[23];
            DPoint3d[] holderPts = null;

            ElementHolder[] archolderProfile1 = new ElementHolder[16];
            ElementHolder[] archolderProfile2 = new ElementHolder[16];

            ElementHolder[] archolderRightP1 = new ElementHolder[14];
            ElementHolder[] archolderRightP2 = new ElementHolder[14];

            ElementHolder[] arcElms = new ElementHolder[2];

            ElementHolder prf1 = null;
            ElementHolder rightPrf1 = null;

            ElementHolder[] archolderBase = new ElementHolder[8];

            ElementHolder[] holeHolder = new ElementHolder[5];

            // Radius of every screw hole, fixed in model units and independent of the gate size.
            double radius = 0.5;

            DMatrix3d rotmat;
            rotmat = new DMatrix3d();
            double rAngle = Bentley.Geometry.Angle.DegreesToRadians(90);
            Bentley.Geometry.Angle angle = Bentley.Geometry.Angle.FromRadians(rAngle);
            // Every hole circle on both faces is built with this single 90-degree rotation.
            rotmat.InitRotation(1, angle);

            // Gap between the top of the bore and the top of the holder. Example: holderHeight 6
            // and gateDia 4 give ht = 1. ValidateProperties keeps holderHeight strictly between
            // gateDia and 2 * gateDia, so ht stays between 0 and gateDia / 2.
            double ht = (holderHeight * 0.5) - (gateDia * 0.5);
            // Trace with holderLength 10, holderHeight 6, gateDia 4, screwPositionLength 1 and ht
            // 1. Points 0 and 1 are the bottom edge (y 5 and -5, z -3). Points 2 to 9 climb the -Y
            // side: 2, 5 and 8 sit one screw length outside it at y -6 (z -2.5, 0, 4.5), and 3, 4,
            // 6, 7, 9 sit on it (z -2, -0.5, 0.5, 4, 5).
            defPts[0] = DPoint3d.FromXYZ(0, holderLength * 0.5, -holderHeight * 0.5);
            defPts[1] = DPoint3d.FromXYZ(defPts[0].x, -holderLength * 0.5, defPts[0].z);

            defPts[2] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - screwPositionLength, defPts[0].z + ht / 2);
            defPts[3] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y, -(gateDia * 0.5));
            defPts[4] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y, -(ht / 2));
            defPts[5] = DPoint3d.FromXYZ(defPts[0].x, defPts[2].y, 0);
            defPts[6] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y, ht / 2);
            defPts[7] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y, (holderHeight * 0.5) + ht);
            defPts[8] = DPoint3d.FromXYZ(defPts[0].x, defPts[2].y, defPts[7].z + ht / 2);
            defPts[9] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y, defPts[7].z + ht);

            // Top edge at z 3 with the example numbers: points 10 and 11 lie at y -1 and -0.5, and
            // 12 at (0, 4) is the peak of the arc over the blade slot.
            defPts[10] = DPoint3d.FromXYZ(defPts[0].x, -gateDia / 4, (holderHeight / 2));
            defPts[11] = DPoint3d.FromXYZ(defPts[0].x, -gateDia / 8, defPts[10].z);
            defPts[12] = DPoint3d.FromXYZ(defPts[0].x, 0, (holderHeight * 0.5) + ht);

            // Points 13 to 22 mirror points 11 down to 2 across y = 0, so the outline is symmetric
            // and point 22 leads back to point 0.
            defPts[13] = DPoint3d.FromXYZ(defPts[0].x, -defPts[11].y, defPts[11].z);
            defPts[14] = DPoint3d.FromXYZ(defPts[0].x, -defPts[10].y, (defPts[10].z));
            defPts[15] = DPoint3d.FromXYZ(defPts[0].x, -defPts[9].y, defPts[9].z);
            defPts[16] = DPoint3d.FromXYZ(defPts[0].x, -defPts[8].y, defPts[8].z);
            defPts[17] = DPoint3d.FromXYZ(defPts[0].x, -defPts[7].y, defPts[7].z);
            defPts[18] = DPoint3d.FromXYZ(defPts[0].x, -defPts[6].y, defPts[6].z);
            defPts[19] = DPoint3d.FromXYZ(defPts[0].x, -defPts[5].y, defPts[5].z);
            defPts[20] = DPoint3d.FromXYZ(defPts[0].x, -defPts[4].y, defPts[4].z);
            defPts[21] = DPoint3d.FromXYZ(defPts[0].x, -defPts[3].y, defPts[3].z);
            defPts[22] = DPoint3d.FromXYZ(defPts[0].x, -defPts[2].y, defPts[2].z);

            // holderPts is the same outline moved to x = holderDepth, the far face.
            holderPts = new DPoint3d[defPts.GetLength(0)];
            defPts.CopyTo(holderPts, 0);

            for (int j = 0; j < holderPts.GetLength(0); j++)
            {
                holderPts[j].x = holderDepth;
            }

            // Full outline: a closed ring of 16 lines and three-point arcs, with the round bore
            // and seven screw holes cut out of it.
            if (cutOffType == "Standard" || cutOffType == "STANDARD")
            {
                // Segments run 0→1→…→22→0. Every arc passes through an outer point (2, 5, 8, 16,
                // 19, 22) or the peak (12), so it bulges outward around a screw hole or over the
                // slot.
                archolderProfile1[0] = _app.CreateLineElement(defPts[0], defPts[1]);
                archolderProfile1[1] = _app.CreateArcElementByPoints(defPts[1], defPts[2], defPts[3]);
                archolderProfile1[2] = _app.CreateLineElement(defPts[3], defPts[4]);
                archolderProfile1[3] = _app.CreateArcElementByPoints(defPts[4], defPts[5], defPts[6]);
                archolderProfile1[4] = _app.CreateLineElement(defPts[6], defPts[7]);
                archolderProfile1[5] = _app.CreateArcElementByPoints(defPts[7], defPts[8], defPts[9]);
                archolderProfile1[6] = _app.CreateLineElement(defPts[9], defPts[10]);
                archolderProfile1[7] = _app.CreateLineElement(defPts[10], defPts[11]);
                archolderProfile1[8] = _app.CreateArcElementByPoints(defPts[11], defPts[12], defPts[13]);
                archolderProfile1[9] = _app.CreateLineElement(defPts[13], defPts[14]);
                archolderProfile1[10] = _app.CreateLineElement(defPts[14], defPts[15]);
                archolderProfile1[11] = _app.CreateArcElementByPoints(defPts[15], defPts[16], defPts[17]);
                archolderProfile1[12] = _app.CreateLineElement(defPts[17], defPts[18]);
                archolderProfile1[13] = _app.CreateArcElementByPoints(defPts[18], defPts[19], defPts[20]);
                archolderProfile1[14] = _app.CreateLineElement(defPts[20], defPts[21]);
                archolderProfile1[15] = _app.CreateArcElementByPoints(defPts[21], defPts[22], defPts[0]);

                // Same segment order as the first profile, so each index pairs matching edges for
                // the loft below.
                archolderProfile2[0] = _app.CreateLineElement(holderPts[0], holderPts[1]);
                archolderProfile2[1] = _app.CreateArcElementByPoints(holderPts[1], holderPts[2], holderPts[3]);
                archolderProfile2[2] = _app.CreateLineElement(holderPts[3], holderPts[4]);
                archolderProfile2[3] = _app.CreateArcElementByPoints(holderPts[4], holderPts[5], holderPts[6]);
                archolderProfile2[4] = _app.CreateLineElement(holderPts[6], holderPts[7]);
                archolderProfile2[5] = _app.CreateArcElementByPoints(holderPts[7], holderPts[8], holderPts[9]);
                archolderProfile2[6] = _app.CreateLineElement(holderPts[9], holderPts[10]);
                archolderProfile2[7] = _app.CreateLineElement(holderPts[10], holderPts[11]);
                archolderProfile2[8] = _app.CreateArcElementByPoints(holderPts[11], holderPts[12], holderPts[13]);
                archolderProfile2[9] = _app.CreateLineElement(holderPts[13], holderPts[14]);
                archolderProfile2[10] = _app.CreateLineElement(holderPts[14], holderPts[15]);
                archolderProfile2[11] = _app.CreateArcElementByPoints(holderPts[15], holderPts[16], holderPts[17]);
                archolderProfile2[12] = _app.CreateLineElement(holderPts[17], holderPts[18]);
                archolderProfile2[13] = _app.CreateArcElementByPoints(holderPts[18], holderPts[19], holderPts[20]);
                archolderProfile2[14] = _app.CreateLineElement(holderPts[20], holderPts[21]);
                archolderProfile2[15] = _app.CreateArcElementByPoints(holderPts[21], holderPts[22], holderPts[0]);

                prf1 = _app.CreateComplexShapeElement(archolderProfile1);
                // Bore through the plate, centred on the X axis with diameter gateDia.
                archolderBase[0] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, 0, 0), (gateDia / 2), gateDia / 2, rotmat);
                // Screw holes on the -Y side sit halfway between the side edge and the outer arc
                // points, at the heights of points 2, 5 and 8; a further hole sits at mid-height
                // of the top lobe, and three more mirror the -Y side on the +Y side.
                archolderBase[1] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - (screwPositionLength * 0.5), defPts[2].z), radius, radius, rotmat);
                archolderBase[2] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - (screwPositionLength * 0.5), defPts[5].z), radius, radius, rotmat);
                archolderBase[3] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - (screwPositionLength * 0.5), defPts[8].z), radius, radius, rotmat);
                archolderBase[4] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, 0, holderHeight * 0.5 + ht * 0.5), radius, radius, rotmat);
                archolderBase[5] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[0].y + (screwPositionLength * 0.5), defPts[8].z), radius, radius, rotmat);
                archolderBase[6] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[0].y + (screwPositionLength * 0.5), defPts[5].z), radius, radius, rotmat);
                archolderBase[7] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[0].y + (screwPositionLength * 0.5), defPts[2].z), radius, radius, rotmat);
                rightPrf1 = _app.CreateShapeWithHoles(prf1, archolderBase);

                elements.Add(rightPrf1);

                prf1 = _app.CreateComplexShapeElement(archolderProfile2);
                // Far face, using the same hole layout at x = holderDepth.
                archolderBase[0] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, 0, 0), gateDia / 2, (gateDia / 2), rotmat);
                archolderBase[1] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[1].y - (screwPositionLength * 0.5), defPts[2].z), radius, radius, rotmat);
                archolderBase[2] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[1].y - (screwPositionLength * 0.5), defPts[5].z), radius, radius, rotmat);
                archolderBase[3] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[1].y - (screwPositionLength * 0.5), defPts[8].z), radius, radius, rotmat);
                archolderBase[4] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, 0, (holderHeight * 0.5) + (ht * 0.5)), radius, radius, rotmat);
                // The z values of points 16, 19 and 22 equal those of 8, 5 and 2 through the
                // mirroring, so the holes match the first face.
                archolderBase[5] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[0].y + (screwPositionLength * 0.5), defPts[16].z), radius, radius, rotmat);
                archolderBase[6] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[0].y + (screwPositionLength * 0.5), defPts[19].z), radius, radius, rotmat);
                archolderBase[7] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[0].y + (screwPositionLength * 0.5), defPts[22].z), radius, radius, rotmat);
                rightPrf1 = _app.CreateShapeWithHoles(prf1, archolderBase);

                elements.Add(rightPrf1);

                // Each pair of matching segments is lofted into one wall surface and emitted as
                // its own element.
                for (int i = 0; i < archolderProfile1.GetLength(0); i++)
                {
                    gathered.AddLoftingSurface(archolderProfile1[i], archolderProfile2[i], BMdGraphicsType.Fabrication);
                    elements.Add(gathered.Create());
                }
                gathered.Cursor.Initialize();

                // Circular end section with diameter gateDia, used at both ends of each collar so
                // the collar is a straight cylinder of length gateLength.
                BMechEndData endData = new BMechEndData();
                endData.Width = gateDia;
                endData.Depth = gateDia;
                endData.Shape = BMdEndShape.Circular;

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.FromXYZ(0, 0, 0);
                // The flip is applied only before the collar at the origin, so that collar and the
                // one at holderDepth are laid along opposite cursor directions.
                gathered.Cursor.FlipDirection(BMdCursorDirection.ForwardFlip);
                gathered.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Fabrication, BMdComponentType.Equipment, gateLength);
                elements.Add(gathered.Create());

                gathered.Cursor.Initialize();
                gathered.Cursor.Location = DPoint3d.FromXYZ(holderDepth, 0, 0);
                gathered.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Fabrication, BMdComponentType.Equipment, gateLength);
                elements.Add(gathered.Create());
                gathered.Cursor.Initialize();
            }

            // Half outline: 14 segments with the bottom edge on the centreline z = 0 and a
            // half-circle notch around the top half of the bore, so no bore hole is cut.
            if (cutOffType == "HALF_CUT")
            {
                // With the example numbers the ring starts at (-5, 0), arcs out through (-6, 0.5)
                // to (-5, 1), climbs to point 7 at (-5, 4) and then follows the full outline's top
                // from point 7 to point 17. Segments 9 to 11 mirror this down the +Y side to (5,
                // 0).
                archolderRightP1[0] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(defPts[5].x, defPts[5].y + screwPositionLength, 0), DPoint3d.FromXYZ(defPts[6].x, defPts[5].y, ht * 0.5), DPoint3d.FromXYZ(defPts[5].x, defPts[5].y + screwPositionLength, (ht)));
                archolderRightP1[1] = _app.CreateLineElement(DPoint3d.FromXYZ(defPts[0].x, -holderLength * 0.5, (ht)), defPts[7]);
                archolderRightP1[2] = _app.CreateArcElementByPoints(defPts[7], defPts[8], defPts[9]);
                archolderRightP1[3] = _app.CreateLineElement(defPts[9], defPts[10]);
                archolderRightP1[4] = _app.CreateLineElement(defPts[10], defPts[11]);
                archolderRightP1[5] = _app.CreateArcElementByPoints(defPts[11], defPts[12], defPts[13]);
                archolderRightP1[6] = _app.CreateLineElement(defPts[13], defPts[14]);
                archolderRightP1[7] = _app.CreateLineElement(defPts[14], defPts[15]);
                archolderRightP1[8] = _app.CreateArcElementByPoints(defPts[15], defPts[16], defPts[17]);
                archolderRightP1[9] = _app.CreateLineElement(defPts[17], DPoint3d.FromXYZ(defPts[5].x, -defPts[5].y - screwPositionLength, (ht)));
                archolderRightP1[10] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(defPts[5].x, -defPts[5].y - screwPositionLength, ht), DPoint3d.FromXYZ(defPts[6].x, -defPts[5].y, ht * 0.5), DPoint3d.FromXYZ(defPts[5].x, -defPts[5].y - screwPositionLength, 0));
                archolderRightP1[11] = _app.CreateLineElement(DPoint3d.FromXYZ(defPts[5].x, -defPts[5].y - screwPositionLength, 0), DPoint3d.FromXYZ(defPts[0].x, gateDia * 0.5, 0));
                // Semicircle over the bore, from y = gateDia / 2 through the top of the bore to y
                // = -gateDia / 2; the last line closes the ring at the start point.
                archolderRightP1[12] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(defPts[0].x, gateDia * 0.5, 0), DPoint3d.FromXYZ(defPts[0].x, 0, gateDia * 0.5), DPoint3d.FromXYZ(defPts[0].x, -gateDia * 0.5, 0));
                archolderRightP1[13] = _app.CreateLineElement(DPoint3d.FromXYZ(defPts[0].x, -gateDia * 0.5, 0), DPoint3d.FromXYZ(defPts[5].x, defPts[5].y + screwPositionLength, 0));

                archolderRightP2[0] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(holderPts[5].x, holderPts[5].y + screwPositionLength, 0), DPoint3d.FromXYZ(holderPts[6].x, holderPts[5].y, ht * 0.5), DPoint3d.FromXYZ(holderPts[5].x, holderPts[5].y + screwPositionLength, ht));
                archolderRightP2[1] = _app.CreateLineElement(DPoint3d.FromXYZ(holderPts[0].x, -holderLength * 0.5, ht), holderPts[7]);
                archolderRightP2[2] = _app.CreateArcElementByPoints(holderPts[7], holderPts[8], holderPts[9]);
                archolderRightP2[3] = _app.CreateLineElement(holderPts[9], holderPts[10]);
                archolderRightP2[4] = _app.CreateLineElement(holderPts[10], holderPts[11]);
                archolderRightP2[5] = _app.CreateArcElementByPoints(holderPts[11], holderPts[12], holderPts[13]);
                archolderRightP2[6] = _app.CreateLineElement(holderPts[13], holderPts[14]);
                archolderRightP2[7] = _app.CreateLineElement(holderPts[14], holderPts[15]);
                archolderRightP2[8] = _app.CreateArcElementByPoints(holderPts[15], holderPts[16], holderPts[17]);
                archolderRightP2[9] = _app.CreateLineElement(holderPts[17], DPoint3d.FromXYZ(holderPts[5].x, -holderPts[5].y - screwPositionLength, ht));
                archolderRightP2[10] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(holderPts[5].x, -holderPts[5].y - screwPositionLength, ht), DPoint3d.FromXYZ(holderPts[6].x, -holderPts[5].y, ht * 0.5), DPoint3d.FromXYZ(holderPts[5].x, -holderPts[5].y - screwPositionLength, 0));
                archolderRightP2[11] = _app.CreateLineElement(DPoint3d.FromXYZ(holderPts[5].x, -holderPts[5].y - screwPositionLength, 0), DPoint3d.FromXYZ(holderPts[0].x, gateDia * 0.5, 0));
                archolderRightP2[12] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(holderPts[0].x, gateDia * 0.5, 0), DPoint3d.FromXYZ(holderPts[0].x, 0, gateDia * 0.5), DPoint3d.FromXYZ(holderPts[0].x, -gateDia * 0.5, 0));
                archolderRightP2[13] = _app.CreateLineElement(DPoint3d.FromXYZ(holderPts[0].x, -gateDia * 0.5, 0), DPoint3d.FromXYZ(holderPts[5].x, holderPts[5].y + screwPositionLength, 0));

                rightPrf1 = _app.CreateComplexShapeElement(archolderRightP1);
                // Five screw holes: two per side at z = ht / 2 and at the height of point 8, plus
                // one at mid-height of the top lobe. The holes under the centreline are left out
                // because that part of the plate is gone.
                holeHolder[0] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - (screwPositionLength * 0.5), (defPts[5].z + ht * 0.5)), radius, radius, rotmat);
                holeHolder[1] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - (screwPositionLength * 0.5), defPts[8].z), radius, radius, rotmat);

                holeHolder[2] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, 0, holderHeight * 0.5 + ht * 0.5), radius, radius, rotmat);
                holeHolder[3] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[0].y + (screwPositionLength * 0.5), defPts[8].z), radius, radius, rotmat);
                holeHolder[4] = _app.CreateEllipseElement(DPoint3d.FromXYZ(defPts[0].x, defPts[0].y + (screwPositionLength * 0.5), (defPts[5].z + ht * 0.5)), radius, radius, rotmat);
                rightPrf1 = _app.CreateShapeWithHoles(rightPrf1, holeHolder);

                elements.Add(rightPrf1);

                rightPrf1 = _app.CreateComplexShapeElement(archolderRightP2);
                // The z values of holderPts equal those of defPts because only x was changed, so
                // both faces get the same holes.
                holeHolder[0] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[1].y - (screwPositionLength * 0.5), (holderPts[5].z + ht * 0.5)), radius, radius, rotmat);
                holeHolder[1] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[1].y - (screwPositionLength * 0.5), holderPts[8].z), radius, radius, rotmat);
                holeHolder[2] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, 0, holderHeight * 0.5 + ht * 0.5), radius, radius, rotmat);
                holeHolder[3] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[0].y + (screwPositionLength * 0.5), holderPts[8].z), radius, radius, rotmat);
                holeHolder[4] = _app.CreateEllipseElement(DPoint3d.FromXYZ(holderPts[0].x, holderPts[0].y + (screwPositionLength * 0.5), (holderPts[5].z + ht * 0.5)), radius, radius, rotmat);
                rightPrf1 = _app.CreateShapeWithHoles(rightPrf1, holeHolder);

                elements.Add(rightPrf1);

                // Walls are lofted segment by segment, as in the full case, using the 14 matching
                // pairs.
                for (int j = 0; j < archolderRightP1.GetLength(0); j++)
                {
                    gathered.AddLoftingSurface(archolderRightP1[j], archolderRightP2[j], BMdGraphicsType.Fabrication);
                    elements.Add(gathered.Create());
                }
                // Half-cylinder collar lofted between the bore arc at x = 0 and the same arc at x
                // = -gateLength.
                arcElms[0] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(0, gateDia * 0.5, 0), DPoint3d.FromXYZ(0, 0, gateDia * 0.5), DPoint3d.FromXYZ(0, -gateDia * 0.5, 0));
                arcElms[1] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(-gateLength, gateDia * 0.5, 0), DPoint3d.FromXYZ(-gateLength, 0, gateDia * 0.5), DPoint3d.FromXYZ(-gateLength, -gateDia * 0.5, 0));

                gathered.AddLoftingSurface(arcElms[0], arcElms[1], BMdGraphicsType.Fabrication);
                elements.Add(gathered.Create());

                // The second collar is lofted between the arc at x = holderDepth and the arc at
                // the absolute position x = gateLength.
                arcElms[0] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(holderDepth, gateDia * 0.5, 0), DPoint3d.FromXYZ(holderDepth, 0, gateDia * 0.5), DPoint3d.FromXYZ(holderDepth, -gateDia * 0.5, 0));
                arcElms[1] = _app.CreateArcElementByPoints(DPoint3d.FromXYZ(gateLength, gateDia * 0.5, 0), DPoint3d.FromXYZ(gateLength, 0, gateDia * 0.5), DPoint3d.FromXYZ(gateLength, -gateDia * 0.5, 0));

                gathered.AddLoftingSurface(arcElms[0], arcElms[1], BMdGraphicsType.Fabrication);
                elements.Add(gathered.Create());

                gathered.Cursor.Initialize();
            }

            return elements;
        }
        /// <summary>
        /// Needs Setup to have run. Builds one flat six-sided blade in the plane x = holderDepth /
        /// 2 and returns it in a single-element list.
        /// </summary>
        public List<ElementHolder> BladeBody()
        {
            List<ElementHolder> Elements = new List<ElementHolder>();
            DPoint3d[] defPts = new DPoint3d[6];
            ElementHolder elm = null;
            DMatrix3d mat;
            mat = new DMatrix3d();
            // A zero angle, so the transform below only shifts the blade and does not turn it.
            double angle = Bentley.Geometry.Angle.DegreesToRadians(0);
            Bentley.Geometry.Angle ang = Bentley.Geometry.Angle.FromRadians(angle);
            mat.InitRotation(1, ang);
            // The blade spans the full holderLength, from the top edge of the holder z =
            // holderHeight / 2 up to z = holderHeight / 2 + bladeHeight, with both top corners cut
            // back by gateDia / 4. Example with holderLength 10, holderHeight 6, gateDia 4,
            // bladeHeight 7: the corners are (±5, 3), (±5, 9) and (±4, 10).
            defPts[0] = DPoint3d.FromXYZ(holderDepth / 2, holderLength * 0.5, holderHeight * 0.5);
            defPts[1] = DPoint3d.FromXYZ(defPts[0].x, defPts[0].y, defPts[0].z + bladeHeight - gateDia / 4);
            defPts[2] = DPoint3d.FromXYZ(defPts[0].x, defPts[1].y - gateDia / 4, defPts[1].z + gateDia / 4);
            defPts[3] = DPoint3d.FromXYZ(defPts[0].x, -defPts[2].y, defPts[2].z);
            defPts[4] = DPoint3d.FromXYZ(defPts[0].x, -defPts[1].y, defPts[1].z);
            defPts[5] = DPoint3d.FromXYZ(defPts[0].x, -defPts[0].y, defPts[0].z);
            elm = _app.CreateShapeElement(defPts);
            Elements.Add(elm);

            // Lowers the blade by bladeDist, so with the example numbers and bladeDist 3 its
            // bottom edge moves from z 3 to z 0.
            _app.TranslateElement(Elements, mat, DPoint3d.FromXYZ(0, 0, -bladeDist));

            return Elements;
        }
        /// <summary>
        /// Repairs inconsistent sizes in place and writes each corrected value back to its EC
        /// property. The checks run in order, and each later check uses values that earlier checks
        /// may already have corrected.
        /// </summary>
        public void ValidateProperties()
        {
            // The bore must be narrower than the holder. Example: holderLength 10 with gateDia 12
            // becomes gateDia 7.5.
            if (gateDia >= holderLength)
            {
                gateDia = holderLength * 0.75;

                _bmECObject.SetDoubleValue("GATE_DIAMETER", gateDia);
            }
            // Runs after the diameter check, so it compares against the corrected diameter. A
            // holderHeight at or outside gateDia and 2 * gateDia becomes 1.25 * gateDia, for
            // example 5 when gateDia is 4, which gives ht = 0.5.
            if (holderHeight <= gateDia || holderHeight >= (gateDia * 2))
            {
                holderHeight = gateDia * 1.25;

                _bmECObject.SetDoubleValue("HOLDER_HEIGHT", holderHeight);
            }
            // Any bladeLength that differs from holderLength is set to match it.
            if (bladeLength < holderLength || bladeLength > holderLength)
            {
                bladeLength = holderLength;

                _bmECObject.SetDoubleValue("BLADE_WIDTH", bladeLength);
            }
            // A blade shorter than the holder becomes 1.125 times the holder height, for example
            // 5.625 when holderHeight is 5.
            if (bladeHeight < holderHeight)
            {
                bladeHeight = holderHeight * 1.125;

                _bmECObject.SetDoubleValue("BLADE_HEIGHT", bladeHeight);
            }

            // A value equal to holderHeight also enters this branch and is written back. For
            // HALF_CUT the cap becomes holderHeight / 2, but only when bladeDist had reached
            // holderHeight; values between half and the full height are kept.
            if (bladeDist >= holderHeight)
            {
                bladeDist = holderHeight;
                if (cutOffType == "HALF_CUT")
                {
                    bladeDist = holderHeight / 2;

                }
                _bmECObject.SetDoubleValue("BLADE_DISTANCE", bladeDist);
            }
            else if (bladeDist < 0)
            {
                // A negative distance is reset to zero, which leaves the blade unshifted.
                bladeDist = 0;
                _bmECObject.SetDoubleValue("BLADE_DISTANCE", bladeDist);
            }
        }

        /// <summary>
        /// Must run before either geometry builder. It loads every size from the EC instance,
        /// applies the MAIN_DIAMETER override, validates the values and then places the ports from
        /// the final sizes.
        /// </summary>
        public override void Setup()
        {
            bladeHeight = _bmECObject.GetDoubleValue("BLADE_HEIGHT");
            bladeLength = _bmECObject.GetDoubleValue("BLADE_WIDTH");
            gateDia = _bmECObject.GetDoubleValue("GATE_DIAMETER");
            gateLength = _bmECObject.GetDoubleValue("GATE_LENGTH");
            holderLength = _bmECObject.GetDoubleValue("HOLDER_WIDTH");
            holderHeight = _bmECObject.GetDoubleValue("HOLDER_HEIGHT");
            holderDepth = _bmECObject.GetDoubleValue("LENGTH");
            screwPositionLength = _bmECObject.GetDoubleValue("SCREW_POSITION_LENGTH");
            cutOffType = GetPropertyAsString("CUT_OFF_TYPE", false);
            bladeDist = _bmECObject.GetDoubleValue("BLADE_DISTANCE");
            // A nonzero MAIN_DIAMETER wins over GATE_DIAMETER and is written back to it, but
            // ValidateProperties can still shrink it against holderLength.
            double dia = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            if (dia != 0)
            {
                gateDia = dia;
                _bmECObject.SetDoubleValue("GATE_DIAMETER", gateDia);

            }
            // Runs before the ports are sized, so both port diameters use the corrected gateDia.
            ValidateProperties();
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            DVector3d direction = DVector3d.FromXYZ(-1, 0, 0);

            // The ports are looked up in _ports by ID. The as cast yields null when the entry
            // found is not a RoundGasPort, and the next lines would then throw.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;

            // The inlet sits at the origin on the first holder face and points along -X, away from
            // the body.
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = orientation;
            mainPort.Direction = direction;
            mainPort.Diameter = gateDia;
            mainPort.isFixedEndprep = true;

            orientation = DVector3d.FromXYZ(0, 0, 1);
            direction = DVector3d.FromXYZ(1, 0, 0);

            // The outlet sits on the far face at x = holderDepth and points along +X.
            runPort.Location = DPoint3d.FromXYZ(holderDepth, 0, 0);
            runPort.Orientation = orientation;
            runPort.Direction = direction;
            runPort.Diameter = gateDia;
            runPort.isFixedEndprep = true;

            // Cleared first, so repeated Setup calls rebuild the list rather than adding to it.
            _placementPoints.Clear();

            // One placement point is added for each port, marked as a port, in _ports order.
            foreach (GasPort port in _ports)
            {
                PlacementPoint placementPoint = new PlacementPoint(port);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }
        #endregion
    }
}
