/*
 * Builds the 3D graphics of a vertical storage tank standing on +Z: an optional foundation, a base
 * plate, a cylindrical shell, a cone, dome or flat roof, and optional insulation. Create3DElements
 * first calls Setup, which reads the properties into fields, derives the roof flags and the
 * foundation edge count, and clamps the foundation sizes. Each part is then stacked on the last by
 * advancing a running z value, and DrawFoundation raises that value past the foundation through
 * its ref parameters. Insulation solids are collected in a separate list that is marked and
 * appended after the model elements, followed by "shell" and "upperEnd" datums. CreateNozzles
 * supplies two preset nozzle instances for the tank.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Api = Bentley.Building;
using MS = Bentley.Building.Mechanical;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Vertical tank equipment that also supplies sample nozzles through IScriptNozzleHolder.
    /// </summary>
    public class StorageTank : BaseEquipment, IScriptNozzleHolder
    {
        #region Local Parameters

        /// <summary>
        /// Height from the top of the foundation to the top of the shell, base plate included.
        /// </summary>
        protected double height;
        protected string roofType;
        protected string foundationType;
        /// <summary>
        /// Total foundation thickness; Setup sets it to 0 for an unrecognized foundation type,
        /// which skips the foundation entirely.
        /// </summary>
        protected double foundationThickness;
        /// <summary>
        /// For polygonal foundations Setup treats this value as the edge length; for round ones it
        /// is the true diameter.
        /// </summary>
        protected double foundationDiameter;
        /// <summary>
        /// Set to π / 4 by Setup; the sloped frustum in DrawFoundation widens by one unit of radius
        /// per unit of height, which matches that angle.
        /// </summary>
        protected double foundationSlope;
        /// <summary>
        /// Polygon side length after Setup; for a round foundation it holds the radius instead.
        /// </summary>
        protected double foundationEdgeLength;
        /// <summary>
        /// Thickness of the solid base plate at the bottom of the shell, counted within height.
        /// </summary>
        protected double baseHeight;
        protected double baseDia;
        protected double roofHeight;

        // Not user entered, used internally.
        protected int nFoundationEdges;
        /// <summary>
        /// Roof flags derived from ROOF_TYPE; at most one is set, and neither set means a flat end.
        /// nFoundationEdges above is 1 for a round foundation, the side count for polygons, and 0
        /// for none.
        /// </summary>
        protected bool hasConeRoof;
        protected bool hasDomeRoof;
        /// <summary>
        /// Height of the sloped rim on top of the foundation, read from FOUNDATION_SLOPE and
        /// clamped by Setup to the foundation thickness.
        /// </summary>
        protected double slopedHeight;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the inherited application object and empty port and placement point lists.
        /// </summary>
        public StorageTank()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
            _placementPoints = new List<PlacementPoint>();
        }

        #endregion

        #region Overriden Methods

        #region 3d Graphics

        /// <summary>
        /// Returns model elements first, then insulation elements, then datums; the foundation and
        /// base plate never get insulation.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            List<ElementHolder> insulationGraphics = new List<ElementHolder>();
            // Setup must run first so the roof flags, the edge count and the clamped foundation
            // sizes are current.
            Setup();
            _app.CreateGatheredElement();
            bool drawInsulation = (insulationThickness > 0.0001);
            double currentZ = 0.0;
            DVector3d plusZdir = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DVector3d minusZdir = DVector3d.FromXYZ(0.0, 0.0, -1.0);

            // Create Foundation.
            DPoint3d currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ);
            // The foundation's top is at z = foundationThickness; DrawFoundation draws a round
            // foundation's top disc at this location.
            currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ + foundationThickness);
            // DrawFoundation raises currentZ to the foundation top, so everything after it stands
            // on the foundation.
            if (foundationThickness > 0.0001)
                DrawFoundation(ref currentLocation, ref currentZ, minusZdir, ref graphics, plusZdir);

            currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ);
            // shellZBase keeps the bottom of the base plate, and both datums measure from it.
            double shellZBase = currentZ;

            // Cylinder for base.
            SolidCylinder bottomPlate = new SolidCylinder(baseDia, baseDia, baseHeight, 0.0, currentLocation, plusZdir);
            graphics.AddRange(bottomPlate.Create3DElements());
            // The shell starts on top of the base plate and is height - baseHeight tall, so its
            // top lands at shellZBase + height.
            currentZ += baseHeight;
            currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ);

            // Cylindrical section.
            Cylindrical shell = new Cylindrical(diameter, diameter, height - baseHeight, 0.0, currentLocation, plusZdir);
            graphics.AddRange(shell.Create3DElements());

            double insulationZIncrement = 0.0;
            double insulationZOffset = 0.0;

            if (drawInsulation)
            {
                // Only a cone roof changes the shell insulation. coneInsulationValues gives the
                // insulating cone's length and the amount by which the shell insulation must rise
                // to meet it; for other roofs both stay 0.
                if (hasConeRoof)
                {
                    coneInsulationValues(out insulationZIncrement, out insulationZOffset, roofHeight, diameter / 2.0,
                        insulationThickness);
                }

                // Shell insulation starts at the top of the base plate, not at shellZBase.
                Cylindrical shellIns = new Cylindrical(diameter + 2 * insulationThickness,
                    diameter + 2 * insulationThickness, height + insulationZOffset - baseHeight, 0.0,
                    currentLocation, plusZdir);
                insulationGraphics.AddRange(shellIns.Create3DElements());
            }

            // Roof
            currentZ += (height - baseHeight);
            // currentZ is now the top of the shell, where every roof type starts.
            currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ);
            List<ElementHolder> roofGraphics = null;
            if (hasConeRoof)
            {
                // A cone roof uses a second diameter of 0, narrowing to a point over roofHeight.
                Cylindrical roof = new Cylindrical(diameter, 0.0, roofHeight, 0.0, currentLocation, plusZdir);
                roofGraphics = roof.Create3DElements();
                if (roofGraphics != null)
                    graphics.AddRange(roofGraphics);

                if (drawInsulation)
                {
                    // The insulating cone starts where the raised shell insulation ends, so the
                    // two meet without a gap.
                    DPoint3d insLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ + insulationZOffset);
                    Cylindrical roofIns = new Cylindrical(diameter + 2 * insulationThickness, 0.0, insulationZIncrement, 0.0,
                        insLocation, plusZdir);

                    roofGraphics = roofIns.Create3DElements();
                    if (roofGraphics != null)
                        insulationGraphics.AddRange(roofGraphics);
                }

                currentZ += roofHeight;
            }
            else if (hasDomeRoof)
            {
                Elliptical roof = new Elliptical(roofHeight, diameter / 2.0, diameter / 2.0,
                    Angle.FromDegrees(180.0), currentLocation, plusZdir);
                roofGraphics = roof.Create3DElements();
                if (roofGraphics != null)
                    graphics.AddRange(roofGraphics);

                if (drawInsulation)
                {
                    // The dome insulation grows both the dome's height and its radius by the
                    // insulation thickness, from the same base point.
                    Elliptical roofIns = new Elliptical(roofHeight + insulationThickness,
                        diameter / 2.0 + insulationThickness, diameter / 2.0 + insulationThickness,
                        Angle.FromDegrees(180.0), currentLocation, plusZdir);
                    roofGraphics = roofIns.Create3DElements();
                    if (roofGraphics != null)
                        insulationGraphics.AddRange(roofGraphics);
                }

                currentZ += roofHeight;
            }
            else
            {
                // Any roof type other than Cone or Dome ends the shell with a flat disc.
                Ellipse roof = new Ellipse(diameter / 2.0, diameter / 2.0, currentLocation, plusZdir);
                graphics.AddRange(roof.Create3DElements());

                // Insulation over a flat end is drawn only for the "Flat" type: a ring one
                // thickness tall around the shell top, and a disc one thickness above it.
                if (drawInsulation && "Flat".Equals(roofType))
                {
                    Cylindrical sideIns = new Cylindrical(diameter + 2 * insulationThickness, diameter + 2 * insulationThickness,
                        insulationThickness, 0.0, currentLocation, plusZdir);
                    insulationGraphics.AddRange(sideIns.Create3DElements());

                    currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ + insulationThickness);
                    Ellipse roofIns = new Ellipse(diameter / 2.0 + insulationThickness,
                        diameter / 2.0 + insulationThickness, currentLocation, plusZdir);
                    insulationGraphics.AddRange(roofIns.Create3DElements());
                }
            }

            // Model elements are marked from index 0 before the insulation list is appended, so
            // the two sets are marked separately.
            MarkAsModel(graphics, 0);
            MarkAsInsulation(insulationGraphics);
            graphics.AddRange(insulationGraphics);

            BaseGeometry.SetSymbologyForElementTypes(graphics, 0, -1,
                BMSymbolBasisType.ByElement, _bmECObject);

            #region Datum origin placements
            // The shell datum's axis runs up from shellZBase through height, and its Y point lies
            // along +X at the shell radius.
            EquipDatum.Origin = DPoint3d.FromXYZ(0.0, 0.0, shellZBase);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0.0, 0.0, shellZBase + height);
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(diameter / 2.0, 0.0, shellZBase);
            EquipDatum.DatumName = "shell";
            EquipmentDatum shellDatum = new EquipmentDatum(EquipDatum);
            graphics.AddRange(shellDatum.Create3DElements());

            // A flat end has roofHeight 0, so a twentieth of the diameter keeps the upper datum's
            // axis nonzero; for diameter 4 that is 0.2.
            double roofH = (roofHeight > 0.0001) ? roofHeight : (diameter / 20.0);
            EquipDatum.Origin = DPoint3d.FromXYZ(0.0, 0.0, shellZBase + height);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0.0, 0.0, shellZBase + height + roofH);
            // Unlike the shell datum, this Y point lies along +Y.
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(0.0, diameter / 2.0, shellZBase + height);
            EquipDatum.DatumName = "upperEnd";
            EquipmentDatum upperEndDatum = new EquipmentDatum(EquipDatum);
            graphics.AddRange(upperEndDatum.Create3DElements());

            #endregion

            return graphics;
        }      

        /// <summary>
        /// Draws the foundation and raises currentZ to its top. The top part is a frustum
        /// slopedHeight tall, hanging down from the foundation top, or a flat disc for a round
        /// foundation with no slope. Below it sits a solid cylinder or prism of thickness minus
        /// slope.
        /// </summary>
        private void DrawFoundation(ref DPoint3d currentLocation, ref double currentZ, DVector3d minusZdir, ref List<ElementHolder> graphics,
           DVector3d plusZdir)
        {
            if (slopedHeight > 0.0001)
            {
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ + foundationThickness);
                if (nFoundationEdges > 0)
                {
                    // The diameter grows from baseDia by twice the slope height. Example: baseDia
                    // 3 and slope 0.2 give a frustum from diameter 3 at the foundation top to 3.4
                    // at 0.2 below it.
                    Cylindrical bottom = new Cylindrical(baseDia, baseDia + slopedHeight + slopedHeight, slopedHeight, 0.0, 
                        currentLocation, minusZdir);

                    graphics.AddRange(bottom.Create3DElements());
                }
            }
            else if (1 == nFoundationEdges)
            {
                // With no slope, a round foundation gets a top disc at the location passed in,
                // which is the foundation top.
                Ellipse roof = new Ellipse(foundationDiameter / 2.0, foundationDiameter / 2.0, currentLocation, plusZdir);
                graphics.AddRange(roof.Create3DElements());
            }

            // The lower solid is built up from the foundation's bottom.
            currentLocation = DPoint3d.FromXYZ(0.0, 0.0, currentZ);
            // When the slope takes up the whole thickness there is no lower solid. Example: a
            // round foundation with thickness 0.5 and slope 0.2 gets a solid from z 0 to 0.3 under
            // a frustum from 0.3 to 0.5, and currentZ ends at 0.5.
            if (foundationThickness > (slopedHeight + 0.0001))
            {
                if (1 == nFoundationEdges)
                {
                    SolidCylinder bottom = new SolidCylinder(foundationDiameter, foundationDiameter, foundationThickness - slopedHeight,
                        0.0, currentLocation, plusZdir);

                    graphics.AddRange(bottom.Create3DElements());
                    currentZ += foundationThickness;
                }
                else if (nFoundationEdges > 2)
                {
                    // Polygonal foundations use a prism with nFoundationEdges sides of length
                    // foundationEdgeLength.
                    Prism bottomPlate = new Prism(foundationEdgeLength, foundationThickness - slopedHeight,
                        nFoundationEdges, true, currentLocation, plusZdir);
                    graphics.AddRange(bottomPlate.Create3DElements());
                    currentZ += foundationThickness;
                }
            }
            else
            {
                // With no lower solid the top still rises by the slope, which Setup clamps to the
                // thickness.
                currentZ += slopedHeight;
            }
        }

        #endregion

        #region Setup

        /// <summary>
        /// Reads all tank properties into fields, derives the roof flags, the foundation edge count
        /// and the edge length, and writes any corrected values back to the properties.
        /// </summary>
        public override void Setup()
        {
            // This method is called before indivial Create3DElements methods.

            // Read Component data.
            insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);

            diameter = GetPropertyAsDouble("DIAMETER", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            roofType = GetPropertyAsString("ROOF_TYPE", true);
            roofHeight = GetPropertyAsDouble("ROOF_HEIGHT", true);
            foundationType = GetPropertyAsString("FOUNDATION_TYPE", true);
            foundationThickness = GetPropertyAsDouble("FOUNDATION_THICKNESS", true);
            foundationDiameter = GetPropertyAsDouble("FOUNDATION_DIAMETER", true);
            slopedHeight = GetPropertyAsDouble("FOUNDATION_SLOPE", true);
            baseHeight = GetPropertyAsDouble("BASEHEIGHT", true);
            baseDia = GetPropertyAsDouble("BASEDIAMETER", true);

            // Set other derived parameters.
            hasConeRoof = hasDomeRoof = false;
            // A Cone or Dome type sets the matching flag; any other type forces roofHeight to 0
            // and stores that value back.
            if ("Cone".Equals(roofType))
            {
                hasConeRoof = true;
            }
            else if ("Dome".Equals(roofType))
            {
                hasDomeRoof = true;
            }
            else
            {
                roofHeight = 0.0;
                SetPropertyAsDouble("ROOF_HEIGHT", roofHeight, false);
            }

            // Foundation types map to a side count, where 1 stands for a circle; an unknown type
            // becomes "None" with 0 edges.
            if ("Round".Equals(foundationType))
                nFoundationEdges = 1;
            else if ("Square".Equals(foundationType))
                nFoundationEdges = 4;
            else if ("Hexagonal".Equals(foundationType))
                nFoundationEdges = 6;
            else if ("Octagonal".Equals(foundationType))
                nFoundationEdges = 8;
            else
            {
                nFoundationEdges = 0;
                foundationType = "None";
            }

            // Only a recognized foundation gets its sizes checked; "None" gets thickness 0, so
            // Create3DElements skips the foundation.
            if ("None" != foundationType)
            {
                double outerRadius;
                if (nFoundationEdges > 2)
                {
                    // For polygons the FOUNDATION_DIAMETER value is taken as the side length.
                    foundationEdgeLength = foundationDiameter;
                    // Side / tan(π / n) is the polygon's width across flats. When that width is
                    // narrower than the tank, the side is recomputed so the width equals the tank
                    // diameter, and the new side is written back. Example: a square has tan(π / 4)
                    // = 1, so side 3 under a tank of diameter 4 becomes 4.
                    double InnerRadius = foundationEdgeLength / Math.Tan(Math.PI / nFoundationEdges);
                    if (InnerRadius < diameter)
                    {
                        InnerRadius = diameter;
                        foundationEdgeLength = InnerRadius * Math.Tan(Math.PI / nFoundationEdges);
                        foundationDiameter = foundationEdgeLength;
                        SetPropertyAsDouble("FOUNDATION_DIAMETER", foundationDiameter, false);
                    }

                    // Circumradius, the distance from the centre to a corner.
                    outerRadius = foundationEdgeLength / (2.0 * Math.Sin(Math.PI / nFoundationEdges));
                }
                else
                {
                    // A round foundation is widened to at least the tank diameter.
                    if (foundationDiameter < diameter)
                    {
                        foundationDiameter = diameter;
                        SetPropertyAsDouble("FOUNDATION_DIAMETER", foundationDiameter, false);
                    }

                    outerRadius = foundationDiameter / 2.0;
                    // For a round foundation the edge length field holds the radius.
                    foundationEdgeLength = outerRadius;
                }

                // A slope taller than the foundation is cut down to the foundation thickness and
                // written back.
                if (slopedHeight > 0.0001 && slopedHeight > foundationThickness + 0.0001)
                {
                    slopedHeight = foundationThickness;
                    SetPropertyAsDouble("FOUNDATION_SLOPE", slopedHeight, false);
                }
                foundationSlope = Math.PI / 4.0;
            }
            else
                foundationThickness = 0.0;
        }
        #endregion

        #endregion

        #region IScriptNozzleHolder Members

        /// <summary>
        /// Builds two sample nozzle instances of the NOZZLE class. Each property is set only when
        /// FindPropertyValue finds it, so a property it does not find is skipped without error.
        /// </summary>
        public List<IECInstance> CreateNozzles()
        {
            List<IECInstance> nozzles = new List<IECInstance>();

            IECInstance sampleNozzle = BMECInstanceManager.Instance.CreateECInstance("NOZZLE", true);

            IECPropertyValue propValue;
            // The first nozzle's PARAM_B is the tank radius; with diameter 6 it is "3".
            double z = diameter / 2.0;
            propValue = sampleNozzle.FindPropertyValue("NOZMGR_STATUS", true, true, true);
            if (propValue != null)
                propValue.IntValue = (int)StatusAttributes.Created;

            propValue = sampleNozzle.FindPropertyValue("NUMBER", true, true, true);
            if (propValue != null)
                propValue.StringValue = "14";

            propValue = sampleNozzle.FindPropertyValue("TYPE_FOR_DATUM", true, true, true);
            if (propValue != null)
                propValue.StringValue = "Block top";

            propValue = sampleNozzle.FindPropertyValue("DATUM", true, true, true);
            if (propValue != null)
                propValue.StringValue = "shell";

            propValue = sampleNozzle.FindPropertyValue("PARAM_B", true, true, true);
            // double.ToString uses the current culture, so the decimal separator in the stored
            // text follows that culture.
            if (propValue != null)
                propValue.StringValue = z.ToString();

            propValue = sampleNozzle.FindPropertyValue("PARAM_C", true, true, true);
            if (propValue != null)
                propValue.StringValue = "0";

            propValue = sampleNozzle.FindPropertyValue("LENGTH", true, true, true);
            if (propValue != null)
                propValue.StringValue = "30";

            propValue = sampleNozzle.FindPropertyValue("SERVICE", true, true, true);
            if (propValue != null)
                propValue.StringValue = "<Undefined>";

            propValue = sampleNozzle.FindPropertyValue("LINENUMBER", true, true, true);
            if (propValue != null)
                propValue.StringValue = "<Undefined>";

            propValue = sampleNozzle.FindPropertyValue("SPECIFICATION", true, true, true);
            if (propValue != null)
                propValue.StringValue = "A1-OPM";

            propValue = sampleNozzle.FindPropertyValue("NOMINAL_DIAMETER", true, true, true);
            if (propValue != null)
                propValue.StringValue = "8";

            propValue = sampleNozzle.FindPropertyValue("INSULATION_THICKNESS", true, true, true);
            if (propValue != null)
                propValue.StringValue = "0";

            //Second nozzle.
            z = -diameter / 3.0;
            // The clone is taken after every property of the first nozzle is set, so the second
            // nozzle inherits them and only NUMBER, PARAM_B and PARAM_C change.
            IECInstance sampleNozzle2 = (IECInstance)sampleNozzle.Clone();

            propValue = sampleNozzle2.FindPropertyValue("NUMBER", true, true, true);
            if (propValue != null)
                propValue.StringValue = "25";

            // PARAM_B and PARAM_C both take -diameter / 3; for diameter 6 that is "-2".
            propValue = sampleNozzle2.FindPropertyValue("PARAM_B", true, true, true);
            if (propValue != null)
                propValue.StringValue = z.ToString();
            propValue = sampleNozzle2.FindPropertyValue("PARAM_C", true, true, true);
            if (propValue != null)
                propValue.StringValue = z.ToString();

            nozzles.Add(sampleNozzle);
            nozzles.Add(sampleNozzle2);
            return nozzles;
        }

        /// <summary>
        /// The body is empty, so calling it leaves the placement origin unchanged.
        /// </summary>
        public void TogglePlacementOrigin()
        { }

        #endregion

        /// <summary>
        /// Returns null rather than the list created in the constructor, so callers of this
        /// property get no points for a tank.
        /// </summary>
        public override List<PlacementPoint> PlacementPoints
        {
            get { return null; }
        }
    }
}
