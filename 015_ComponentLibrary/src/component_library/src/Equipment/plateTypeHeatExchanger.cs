/*
 * Builds the 3D model of a plate-type heat exchanger from dimensions read off the component's
 * properties. Create3DElements first calls Setup to refresh the dimension fields. It then lays out
 * the parts along +X by advancing a running X coordinate, in this order: left plate, left shell,
 * middle plate, two side-by-side tubes and right plate. After that it sets two equipment datums on
 * the tube centrelines and, when there is insulation, adds enlarged copies of the first three
 * parts. Component symbology is applied to everything returned, and the class offers no placement
 * points.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class PlateTypeHeatExchanger : BaseEquipment
    {
        #region constructor
        public PlateTypeHeatExchanger()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
        }
        #endregion constructor

        #region fields
        /// <summary>
        /// Setup fills these from component properties. leftPlateHeight also sets the right plate's
        /// height and the Z origin (half that height) shared by all three plates.
        /// </summary>
        protected double leftPlateHeight;
        protected double leftPlateThickness;
        /// <summary>
        /// Depth shared by the left and middle plates; the right plate uses rightPlateDepth
        /// instead.
        /// </summary>
        protected double leftMiddlePlateDepth;
        protected double middlePlateHeight;
        protected double middlePlateThickness;
        protected double leftShellHeight;
        protected double leftShellLength;
        protected double leftShellDepth;
        /// <summary>
        /// Z origin of the left shell, taken from the shell-centre-to-plate-bottom property rather
        /// than from any plate height.
        /// </summary>
        protected double shellClToFloor;
        protected double rightPlateDepth;
        protected double rightPlateThickness;
        protected double tubeLength;
        protected double tubeDiameter;
        /// <summary>
        /// Centre height of the lower tube; the upper tube sits tubeClToCl above it.
        /// </summary>
        protected double tubeClToFloor;
        protected double tubeClToCl;
        #endregion fields

        #region implementations of abstract methods

        public override List<ElementHolder> Create3DElements()
        {
            List <ElementHolder> elements = new List<ElementHolder>();
            // Any exception is rethrown unchanged, so failures from Setup or geometry construction
            // reach the caller as they are.
            try
            {
                // Setup has to run first: every dimension used below comes from the fields it
                // fills, so without it the model would be drawn with stale or zero values.
                Setup();
                this._app.CreateGatheredElement();

                // originX grows by each part's length as it is drawn, so each new part starts
                // where the previous one ended; xAxis is passed to every part as its direction.
                DPoint3d localOrigin;
                double originX = 0;
                double originZ = 0;
                DVector3d xAxis = DVector3d.FromXYZ(1, 0, 0);

                // draw left left plate
                originZ = leftPlateHeight / 2;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Plate leftPlate = new Plate(leftPlateThickness, leftMiddlePlateDepth, leftPlateHeight, 0, localOrigin, xAxis);
                elements.AddRange(leftPlate.Create3DElements());

                // draw left shell
                originX += leftPlateThickness;
                // The shell starts just past the left plate's thickness and gets its own Z instead
                // of the plate centre height.
                originZ = shellClToFloor;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Plate leftShell = new Plate(leftShellLength, leftShellDepth, leftShellHeight, 0, localOrigin, xAxis);
                elements.AddRange(leftShell.Create3DElements());
                originX += leftShellLength;

                // draw middle plate
                originZ = leftPlateHeight / 2;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Plate middlePlate = new Plate(middlePlateThickness, leftMiddlePlateDepth, middlePlateHeight, 0, localOrigin, xAxis);
                elements.AddRange(middlePlate.Create3DElements());
                originX += middlePlateThickness;

                // draw lower tube
                originZ = tubeClToFloor;
                // Tube start X is kept for the datums below. Example: left plate 10, shell 100 and
                // middle plate 10 give tubeOriginX = 120; with tubeLength 200 the right plate then
                // starts at 320.
                double tubeOriginX = originX;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                // Both tubes share the same start X and length and differ only in Z.
                Cylindrical lowerTube = new Cylindrical(tubeDiameter, tubeDiameter, tubeLength, 0, localOrigin, xAxis);
                elements.AddRange(lowerTube.Create3DElements());

                // draw upper tube
                originZ += tubeClToCl;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Cylindrical upperTube = new Cylindrical(tubeDiameter, tubeDiameter, tubeLength, 0, localOrigin, xAxis);
                elements.AddRange(upperTube.Create3DElements());
                // X advances once, after both tubes, because the tubes run side by side rather
                // than one after another.
                originX += tubeLength;

                // draw right plate
                originZ = leftPlateHeight / 2;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                // The right plate reuses leftPlateHeight, so it matches the left plate's height
                // while taking its own depth and thickness.
                Plate rightPlate = new Plate(rightPlateThickness, rightPlateDepth, leftPlateHeight, 0, localOrigin, xAxis);
                elements.AddRange(rightPlate.Create3DElements());
                originX += rightPlateThickness;

                // Only the parts drawn so far are marked as model; the datum and insulation
                // elements are added after this call.
                MarkAsModel(elements);

                // high level model element
                double elementOriginX = 0;
                elementOriginX = tubeOriginX;
                originZ = tubeClToFloor;
                // Datum frame: the origin is at the lower tube's start on its centreline, the Z
                // axis point is one tube length along +X, and the Y axis point is one tube radius
                // above the origin.
                EquipDatum.Origin = DPoint3d.FromXYZ(elementOriginX, 0, originZ);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x + tubeLength, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + tubeDiameter / 2);

                // Add lower datum
                EquipDatum.DatumName = "lower";
                // The lower datum is built before EquipDatum is rewritten, because the same
                // EquipDatum object is reused for the upper datum.
                EquipmentDatum lowerDatum = new EquipmentDatum(EquipDatum);
                elements.AddRange(lowerDatum.Create3DElements());

                // Add upper datum
                originZ = tubeClToFloor + tubeClToCl;
                EquipDatum.Origin = DPoint3d.FromXYZ(elementOriginX, 0, originZ);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x + tubeLength, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + tubeDiameter / 2);
                EquipDatum.DatumName = "upper";
                EquipmentDatum upperDatum = new EquipmentDatum(EquipDatum);
                elements.AddRange(upperDatum.Create3DElements());

                // draw insulation
                if (insulationThickness > 0.0001)
                {
                    List<ElementHolder> insulations = new List<ElementHolder>();

                    // diam is one insulation thickness and overDiam is two, so adding overDiam
                    // grows a dimension by one thickness on each side. Only the left plate, left
                    // shell and middle plate are insulated.
                    double diam = insulationThickness;
                    double overDiam = insulationThickness * 2.0;
                    // draw left left plate
                    originX = 0;
                    originZ = leftPlateHeight / 2;
                    // The left plate's insulation starts one thickness before X = 0. It grows by
                    // two thicknesses in length and depth but by one in height, and its Z origin
                    // is raised half a thickness.
                    localOrigin = DPoint3d.FromXYZ(originX - diam, 0, originZ+diam/2);
                    Plate insLeftPlate = new Plate(leftPlateThickness + overDiam, leftMiddlePlateDepth + overDiam, leftPlateHeight+diam, 0, localOrigin, xAxis);
                    insulations.AddRange(insLeftPlate.Create3DElements());

                    // draw left shell
                    originX += leftPlateThickness;
                    originZ = shellClToFloor;
                    // The shell insulation starts one thickness past the plate and is two
                    // thicknesses shorter, so it fits between the plates' insulation. Its depth
                    // and height each grow by two thicknesses.
                    localOrigin = DPoint3d.FromXYZ(originX + diam, 0, originZ);
                    Plate insLeftShell = new Plate(leftShellLength - overDiam, leftShellDepth + overDiam, leftShellHeight + overDiam, 0, localOrigin, xAxis);
                    insulations.AddRange(insLeftShell.Create3DElements());
                    originX += leftShellLength;

                    // draw middle insulation plate
                    originZ = leftPlateHeight / 2.0;
                    double diffHeight = overDiam;
                    // When two thicknesses exceed the height difference between the left and
                    // middle plates, the height gain is cut to diam + centerDiff and Z is shifted.
                    // Example: thickness 5, left plate 100, middle plate 95 gives centerDiff =
                    // 2.5. Z then rises by 1.25 and the height becomes 102.5 instead of 105.
                    if (overDiam > leftPlateHeight - middlePlateHeight)    // thickness of middle plateis too big 
                    {
                        double centerDiff = (leftPlateHeight - middlePlateHeight) / 2.0;
                        originZ += (diam - centerDiff) / 2.0;
                        diffHeight = diam + centerDiff;
                    }
                    localOrigin = DPoint3d.FromXYZ(originX - diam, 0, originZ);
                    Plate middleInsPlate = new Plate(middlePlateThickness + overDiam, leftMiddlePlateDepth + overDiam, middlePlateHeight + diffHeight, 0, localOrigin, xAxis);
                    insulations.AddRange(middleInsPlate.Create3DElements());
                    originX += middlePlateThickness;

                    // Insulation is marked separately from the model parts before it joins the
                    // result list.
                    MarkAsInsulation(insulations);
                    elements.AddRange(insulations);
                }

                // Symbology is applied once to the whole list, which covers model, datum and any
                // insulation elements.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Component, this._bmECObject);
            }
            catch (System.Exception)
            { throw; }
            return elements;
        }

        /// <summary>
        /// Reads every dimension and the insulation thickness from named component properties.
        /// Create3DElements calls this first, so property changes take effect on each rebuild.
        /// </summary>
        public override void Setup()
        {
            try
            {
                leftPlateHeight = GetPropertyAsDouble("LEFT_PLATE_HEIGHT", true);
                leftPlateThickness = GetPropertyAsDouble("LEFT_PLATE_THICKNESS", true);
                leftMiddlePlateDepth = GetPropertyAsDouble("PLATE_DEPTH", true);
                middlePlateHeight = GetPropertyAsDouble("MIDDLE_PLATE_HEIGHT", true);
                middlePlateThickness = GetPropertyAsDouble("MIDDLE_PLATE_THICKNESS", true);
                leftShellHeight = GetPropertyAsDouble("LEFT_SHELL_HEIGHT", true);
                leftShellLength = GetPropertyAsDouble("LEFT_SHELL_LENGTH", true);
                leftShellDepth = GetPropertyAsDouble("LEFT_SHELL_DEPTH", true);
                shellClToFloor = GetPropertyAsDouble("SHELL_CENTER_TO_PLATE_BOTTOM", true);
                rightPlateDepth = GetPropertyAsDouble("RIGHT_PLATE_DEPTH", true);
                rightPlateThickness = GetPropertyAsDouble("RIGHT_PLATE_THICKNESS", true);
                tubeLength = GetPropertyAsDouble("TUBE_LENGTH", true);
                tubeDiameter = GetPropertyAsDouble("TUBE_DIAMETER", true);
                tubeClToFloor = GetPropertyAsDouble("LOWER_TUBE_CENTER_TO_PLATE_BOTTOM", true);
                tubeClToCl = GetPropertyAsDouble("TUBES_CENTER_TO_CENTER", true);
                insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);
            }
            catch (System.Exception)
            { throw; }
        }
        /// <summary>
        /// Returns null rather than an empty list, so callers must allow for null for this
        /// equipment.
        /// </summary>
        public override List<PlacementPoint> PlacementPoints { get { return null; } }
        #endregion  implementations of abstract methods

    }
}
