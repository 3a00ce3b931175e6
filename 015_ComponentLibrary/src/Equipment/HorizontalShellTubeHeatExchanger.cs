/*
 * Builds the 3D solid model of a horizontal shell-and-tube heat exchanger from the instance's
 * dimension properties. Create3DElements first calls Setup to load every dimension into the
 * protected fields. It then stacks coaxial cylinders along +X from x = 0 at the shell centreline
 * height and adds two vertical leg plates. It also appends placement points to _placementPoints,
 * writes two datums through the shared EquipDatum, and optionally adds an enlarged insulation copy
 * of the shell before applying symbology to the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Horizontal shell and tube heat exchanger
    /// </summary>
    public class HorizontalShellTubeHeatExchanger : BaseEquipment
    {
        #region Protected members
        /// <summary>
        /// Axial length from the outer head face to the far face of the end rib; the last shell
        /// segment takes whatever length the other axial dimensions leave.
        /// </summary>
        protected double overallLength;
        protected double shellDiameter;
        protected double shellRibDiameter;
        protected double shellRibThickness;
        protected double shellHeadDiameter;
        protected double shellHeadThickness;
        protected double headRibThickness;
        protected double middleRibDiamter;
        protected double middleRibThickness;
        protected double headRibToMiddleRib;
        protected double legSpacing;
        protected double legThickness;
        protected double ribToLegCl;
        /// <summary>
        /// Width of each leg plate across the shell; compared with shellDiameter to find where a
        /// plate's top edge meets the curved shell.
        /// </summary>
        protected double legDepth;
        /// <summary>
        /// Height of the shell axis above the floor, which is z = 0; every shell solid is centred
        /// at this height.
        /// </summary>
        protected double shellClToFloor;
        /// <summary>
        /// Height of the leg top above the shell axis; a value near zero makes the legs stop at the
        /// shell surface instead.
        /// </summary>
        protected double legAboveShellCl;
        #endregion

        /// <summary>
        /// Only creates the application object and empty port and placement lists; dimensions stay
        /// zero until Setup runs.
        /// </summary>
        public HorizontalShellTubeHeatExchanger()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Components.Port>();
            _placementPoints = new List<Components.PlacementPoint>();
        }

        #region Overrides
        /// <summary>
        /// Creates the 3d elements.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                // Setup must run first because every dimension used below is read into the fields
                // there.
                Setup();

                // gather elements
                _app.CreateGatheredElement();

                // starting point from the shell left half
                double x = 0.0;
                double z = shellClToFloor;
                DVector3d dirx = DVector3d.FromXYZ(1.0, 0.0, 0.0);

                // center of the nozzles
                double xCenterNozzle1 = x;

                // head center is origin
                DPoint3d h = DPoint3d.FromXYZ(x, 0.0, z);
                // Each segment is a cylinder with equal end diameters, starting at h and running
                // along +X; x is then advanced by its length so the next segment starts where this
                // one ends.
                SolidCylinder shellHead = new SolidCylinder(shellHeadDiameter, shellHeadDiameter, shellHeadThickness, 0.0, h, dirx);
                // A segment's elements are added only when Create3DElements returns a non-null
                // list.
                if (shellHead.Create3DElements() != null)
                    ehList.AddRange(shellHead.Create3DElements());
                x = x+shellHeadThickness;
                h = DPoint3d.FromXYZ(x, 0.0, z);
                SolidCylinder shellHeadRib = new SolidCylinder(shellRibDiameter, shellRibDiameter, headRibThickness, 0.0, h, dirx);
                if (shellHeadRib.Create3DElements() != null)
                    ehList.AddRange(shellHeadRib.Create3DElements());
                x = x + headRibThickness;

                // first shell nozzle
                double xCenterNozzle2 = x;
                // xOrigin is shellHeadThickness + headRibThickness, the start of the main shell,
                // and later becomes the shell datum origin.
                double xOrigin = x;

                h = DPoint3d.FromXYZ(x, 0.0, z);
                SolidCylinder shellStart = new SolidCylinder(shellDiameter, shellDiameter, headRibToMiddleRib, 0.0, h, dirx);
                if (shellStart.Create3DElements() != null)
                    ehList.AddRange(shellStart.Create3DElements());
                x = x + headRibToMiddleRib;
                h = DPoint3d.FromXYZ(x, 0.0, z);
                SolidCylinder shellHeadMiddleRib = new SolidCylinder(middleRibDiamter, middleRibDiamter, middleRibThickness, 0.0, h, dirx);
                if (shellHeadMiddleRib.Create3DElements() != null)
                    ehList.AddRange(shellHeadMiddleRib.Create3DElements());
                x = x + middleRibThickness;

                // shell half length
                double shellHalfLengt = (overallLength - shellRibThickness - shellHeadThickness - headRibThickness - headRibToMiddleRib - middleRibThickness);

                // The remaining shell length puts the end rib's far face exactly at overallLength,
                // e.g. 3000 - 50 - 200 - 50 - 1000 - 50 = 1650.
                h = DPoint3d.FromXYZ(x, 0.0, z);
                SolidCylinder shellEnd = new SolidCylinder(shellDiameter, shellDiameter, shellHalfLengt, 0.0, h, dirx);
                if (shellEnd.Create3DElements() != null)
                    ehList.AddRange(shellEnd.Create3DElements());
                x = x + shellHalfLengt;
                h = DPoint3d.FromXYZ(x, 0.0, z);
                SolidCylinder tubeSheetRibEnd = new SolidCylinder(shellRibDiameter, shellRibDiameter, shellRibThickness, 0.0, h, dirx);
                if (tubeSheetRibEnd.Create3DElements() != null)
                    ehList.AddRange(tubeSheetRibEnd.Create3DElements());

                // legs
                x = xCenterNozzle2 + ribToLegCl - legThickness / 2.0;
                // The first leg's centreline sits ribToLegCl past the shell start, and x is its
                // near face; the leg runs from the floor up to legAboveShellCl above the axis.
                double legHeight = shellClToFloor + legAboveShellCl;

                // When the leg top is at the axis and the plate is narrower than the shell, the
                // leg is shortened to where its edges meet the shell's lower surface. For example,
                // D = 1000 and depth = 600 give sqrt(1000000 - 360000) / 2 = 400 below the axis.
                if (legAboveShellCl < 0.0001 && legDepth < shellDiameter)
                {
                    // legs are not alingned with shell centre

                    // find height where the legged merges with the shell
                    double deltaY = Math.Sqrt(shellDiameter * shellDiameter - legDepth * legDepth) / 2.0;
                    legHeight = legHeight - deltaY;
                }

                // No legs are drawn when the shell leaves no height for them, for example when it
                // rests on the floor.
                if (legHeight > 0.0001)  // don't create legs if height zero
                {
                    // first plate measured from leg center

                    z = legHeight / 2.0;

                    // h sits at half the leg height, so z no longer holds the shell axis height.
                    h = DPoint3d.FromXYZ(x, 0.0, z);
                    Plate firstPlate = new Plate(legThickness, legDepth, legHeight, 0.0, h, dirx);
                    if (firstPlate.Create3DElements() != null)
                        ehList.AddRange(firstPlate.Create3DElements());
                    // second plate
                    x = x + legSpacing;
                    // The second leg is legSpacing further along +X with the same size.
                    h = DPoint3d.FromXYZ(x, 0.0, z);
                    Plate secondPlate = new Plate(legThickness, legDepth, legHeight, 0.0, h, dirx);
                    if (secondPlate.Create3DElements() != null)
                        ehList.AddRange(secondPlate.Create3DElements());
                }

                // set the symbology for the elements
                MarkAsModel(ehList, 0);

                // set the placement points
                if (shellClToFloor > shellDiameter / 2.0 + 0.0001)
                {
                    // there is space for piping above floor level, can place above the leg
                    PlacementPoint foot1TopPt = new PlacementPoint(DPoint3d.FromXYZ((xCenterNozzle2 + ribToLegCl), 0.0, 0.0));
                    // A floor-level point under the first leg's centreline is added only when the
                    // shell clears the floor by more than its radius.
                    foot1TopPt.IsPort = false;
                    _placementPoints.Add(foot1TopPt);
                }

                // The point lies on the shell axis at the outer head face, where x = 0.
                PlacementPoint axialCenter = new PlacementPoint(DPoint3d.FromXYZ(0.0, 0.0, shellClToFloor));
                axialCenter.IsPort = false;
                _placementPoints.Add(axialCenter);

                // The point is below the axis by the head radius, not the shell radius.
                PlacementPoint shellBottom = new PlacementPoint(DPoint3d.FromXYZ(0.0, 0.0, shellClToFloor - shellHeadDiameter / 2.0));
                shellBottom.IsPort = false;
                _placementPoints.Add(shellBottom);

                // set the equipment datums
                EquipDatum.Origin = DPoint3d.FromXYZ(xOrigin, 0.0, shellClToFloor);
                // Distance from the shell start to the start of the end rib; the shell datum's Z
                // axis runs along model +X by this amount.
                double zEnd = headRibToMiddleRib + middleRibThickness + shellHalfLengt;
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x + zEnd, EquipDatum.Origin.y, EquipDatum.Origin.z);
                // The Y axis point sits one shell radius above the origin.
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + shellDiameter / 2.0);
                EquipDatum.DatumName = "shell";
                // The shell datum's elements are created immediately, while EquipDatum still holds
                // the shell values; the head values overwrite them next.
                EquipmentDatum shellDatum = new EquipmentDatum(EquipDatum);
                ehList.AddRange(shellDatum.Create3DElements());

                EquipDatum.Origin = DPoint3d.FromXYZ(xCenterNozzle1, 0.0, shellClToFloor);
                // The head datum's Z axis points along -X, outward from the head face, by the head
                // thickness; its Y axis point sits one head radius up.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x - shellHeadThickness, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x , EquipDatum.Origin.y, EquipDatum.Origin.z + shellHeadDiameter / 2.0);
                EquipDatum.DatumName = "head";
                EquipmentDatum headDatum = new EquipmentDatum(EquipDatum);
                ehList.AddRange(headDatum.Create3DElements());

                // add insulation if exists
                if (insulationThickness > 0.0001)
                {
                    // A separate list keeps MarkAsInsulation from restyling the model solids
                    // already in ehList.
                    List<ElementHolder> elementHolders = new List<ElementHolder>();
                    double insThk = insulationThickness;
                    double dblInsThk = insulationThickness * 2.0;

                    x = 0.0;
                    z = shellClToFloor;

                    // Each insulation solid is the matching body solid widened by twice the
                    // thickness. Ribs also start insThk earlier and run 2 × insThk longer, while
                    // shell segments start insThk later and run 2 × insThk shorter, so pieces butt
                    // end to end. For example, with insThk 50, head 200 and head rib 50, the
                    // pieces span -50..150 and 150..300, and the shell start begins at 300.
                    h = DPoint3d.FromXYZ(x - insThk, 0.0, z);
                    SolidCylinder insShellHead = new SolidCylinder(shellHeadDiameter + dblInsThk, shellHeadDiameter + dblInsThk, shellHeadThickness, 0.0, h, dirx);
                    if (insShellHead.Create3DElements() != null)
                        elementHolders.AddRange(insShellHead.Create3DElements());
                    x = x + shellHeadThickness;

                    h = DPoint3d.FromXYZ(x - insThk, 0.0, z);
                    SolidCylinder insShellHeadRib = new SolidCylinder(shellRibDiameter + dblInsThk, shellRibDiameter + dblInsThk, headRibThickness + dblInsThk, 0.0, h, dirx);
                    if (insShellHeadRib.Create3DElements() != null)
                        elementHolders.AddRange(insShellHeadRib.Create3DElements());
                    x = x + headRibThickness;

                    // first shell nozzle
                    h = DPoint3d.FromXYZ(x + insThk, 0.0, z);
                    // Starts after the head rib's insulation overhang and stops where the middle
                    // rib's overhang begins.
                    SolidCylinder insShellStart = new SolidCylinder(shellDiameter + dblInsThk, shellDiameter + dblInsThk, headRibToMiddleRib - dblInsThk, 0.0, h, dirx);
                    if (insShellStart.Create3DElements() != null)
                        elementHolders.AddRange(insShellStart.Create3DElements());
                    x = x + headRibToMiddleRib;

                    h = DPoint3d.FromXYZ(x - insThk, 0.0, z);
                    SolidCylinder insShellHeadMiddleRib = new SolidCylinder(middleRibDiamter + dblInsThk, middleRibDiamter + dblInsThk, middleRibThickness + dblInsThk, 0.0, h, dirx);
                    if (insShellHeadMiddleRib.Create3DElements() != null)
                        elementHolders.AddRange(insShellHeadMiddleRib.Create3DElements());
                    x = x + middleRibThickness;

                    h = DPoint3d.FromXYZ(x + insThk, 0.0, z);
                    SolidCylinder insShellEnd = new SolidCylinder(shellDiameter + dblInsThk, shellDiameter + dblInsThk, shellHalfLengt - dblInsThk, 0.0, h, dirx);
                    if (insShellEnd.Create3DElements() != null)
                        elementHolders.AddRange(insShellEnd.Create3DElements());
                    x = x + shellHalfLengt;
                    h = DPoint3d.FromXYZ(x - insThk, 0.0, z);
                    SolidCylinder insTubeSheetRibEnd = new SolidCylinder(shellRibDiameter + dblInsThk, shellRibDiameter + dblInsThk, shellRibThickness + dblInsThk, 0.0, h, dirx);
                    if (insTubeSheetRibEnd.Create3DElements() != null)
                        elementHolders.AddRange(insTubeSheetRibEnd.Create3DElements());

                    MarkAsInsulation(elementHolders);

                    ehList.AddRange(elementHolders);
                }

                // Symbology is applied to every collected element, including datums and
                // insulation.
                Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(ehList, 0, -1, BMSymbolBasisType.Model, _bmECObject);
            }

            catch (Exception)
            {
                // The exception propagates to the caller unchanged; the partly filled list is not
                // returned.
                throw;
            }

            return ehList;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets up the variables.
        /// </summary>
        public override void Setup()
        {
            try
            {
                // Fields are assigned one by one, so if a read throws partway, the fields read
                // earlier keep their new values.
                overallLength = GetPropertyAsDouble("OVERALL_LENGTH", true);
                shellDiameter = GetPropertyAsDouble("SHELL_DIAMETER", true);
                shellRibDiameter = GetPropertyAsDouble("SHELL_RIB_DIAMETER", true);
                shellRibThickness = GetPropertyAsDouble("SHELL_RIB_THICKNESS", true);
                shellHeadDiameter = GetPropertyAsDouble("SHELL_HEAD_DIAMETER", true);
                shellHeadThickness = GetPropertyAsDouble("SHELL_HEAD_THICKNESS", true);
                headRibThickness = GetPropertyAsDouble("HEAD_RIB_THICKNESS", true);
                middleRibDiamter = GetPropertyAsDouble("MIDDLE_RIB_DIAMETER", true);
                middleRibThickness = GetPropertyAsDouble("MIDDLE_RIB_THICKNESS", true);
                headRibToMiddleRib = GetPropertyAsDouble("SPACING_FROM_HEAD_RIB_TO_MIDDLE_RIB", true);
                legSpacing = GetPropertyAsDouble("LEG_SPACING", true);
                legThickness = GetPropertyAsDouble("LEG_THICKNESS", true);
                ribToLegCl = GetPropertyAsDouble("SPACING_RIB_TO_LEG_CL", true);
                legDepth = GetPropertyAsDouble("LEG_DEPTH", true);
                shellClToFloor = GetPropertyAsDouble("SHELL_CL_ABOVE_FLOOR", true);
                legAboveShellCl = GetPropertyAsDouble("LEG_TOP_ABOVE_SHELL_CL", true);

                // insulationThickness is an inherited field; any value above 0.0001 makes
                // Create3DElements add the insulation solids.
                insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
}
