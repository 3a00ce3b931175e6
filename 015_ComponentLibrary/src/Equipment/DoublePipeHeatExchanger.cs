/*
 * Builds a double pipe heat exchanger's 3D graphics from instance properties. Create3DElements
 * calls Setup to load the dimensions, then places an end plate at x = 0, two parallel pipes
 * running along +X to x = OVERALL_LENGTH, two support plates and a datum at each pipe's far end,
 * all marked as model graphics. When the insulation thickness exceeds
 * Constants.ThicknessTolerance, enlarged copies of the end plate and both pipes are added as
 * insulation before symbology is set for the whole list.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using BD = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class DoublePipeHeatExchanger : BaseEquipment
    {
        /// <summary>
        /// Dimensions loaded by Setup; a property missing from the instance leaves its field at
        /// 0.0, and the geometry is built with that dimension as zero.
        /// </summary>
        protected double length;
        protected double shellHeight;
        protected double shellThickness;
        protected double shellDepth;
        protected double pipeDiameter;
        protected double leftTo1stSupport;
        protected double supportWidth;
        protected double supportDepth;
        protected double supportSpacing;
        protected double topToUpper;
        protected double pipeSpacing;
        protected double edgeToUpper;
        protected double edgeToLower;
        protected double upperLength;
        protected double lowerLength;

        public DoublePipeHeatExchanger()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
        }

        #region BaseEquipment overrides

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            // this is the creation method
            try
            {
                // Setup must run before any position is computed, since every coordinate below
                // comes from the fields it fills; running it on each creation also re-reads
                // changed properties.
                Setup();

                _app.CreateGatheredElement();

                DPoint3d origin;
                double x = 0.0;
                double z = 0.0;
                DVector3d XDirection = DVector3d.FromXYZ(1, 0, 0);

                // support plate
                z = shellHeight / 2.0;
                origin = DPoint3d.FromXYZ(x, 0.0, z);
                Plate p1 = new Plate(shellThickness, shellDepth, shellHeight, 0, origin, XDirection);
                elements.AddRange(p1.Create3DElements());
                x += shellThickness;

                // upper pipe
                z = shellHeight - topToUpper;
                // Pipes run from x = shellThickness to x = length; for example, length 2000 and
                // shellThickness 50 give a pipeLength of 1950. pipeDiameter and pipeLength must
                // exceed ThicknessTolerance, because Cylindrical.Create3DElements returns null
                // otherwise and AddRange does not accept null.
                double pipeLength = length - shellThickness;
                origin = DPoint3d.FromXYZ(x, 0, z);
                Cylindrical c1 = new Cylindrical(pipeDiameter, pipeDiameter, pipeLength, 0, origin, XDirection);
                elements.AddRange(c1.Create3DElements());

                // lower pipe
                z -= pipeSpacing;
                origin = DPoint3d.FromXYZ(x, 0, z);
                Cylindrical c2 = new Cylindrical(pipeDiameter, pipeDiameter, pipeLength, 0, origin, XDirection);
                elements.AddRange(c2.Create3DElements());

                // supports
                z = shellHeight / 2.0;
                // The first support's origin is half a support width before the
                // SURVEY_TO_CL_SUPPORT distance, for example 400 - 100/2 = 350, and the second is
                // supportSpacing further along.
                x = leftTo1stSupport - supportWidth / 2;
                origin = DPoint3d.FromXYZ(x, 0.0, z);
                Plate p2 = new Plate(supportWidth, supportDepth, shellHeight, 0, origin, XDirection);
                elements.AddRange(p2.Create3DElements());
                x += supportSpacing;
                origin = DPoint3d.FromXYZ(x, 0.0, z);
                Plate p3 = new Plate(supportWidth, supportDepth, shellHeight, 0, origin, XDirection);
                elements.AddRange(p3.Create3DElements());

                // create datum
                EquipDatum.Origin = DPoint3d.FromXYZ(length, 0, shellHeight - topToUpper);
                // The datum origin is the pipe's end at x = length, its Z-axis point lies back at
                // the pipe's start, and its Y-axis point is one pipe radius above. With the
                // example numbers, the Z axis runs from (2000, 0, 800) towards (50, 0, 800).
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x - pipeLength, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + pipeDiameter / 2);
                EquipDatum.DatumName = "upper";
                EquipmentDatum ed1 = new EquipmentDatum(EquipDatum);
                elements.AddRange(ed1.Create3DElements());

                EquipDatum.Origin = DPoint3d.FromXYZ(length, 0, shellHeight - topToUpper - pipeSpacing);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x - pipeLength, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + pipeDiameter / 2);
                EquipDatum.DatumName = "lower";
                EquipmentDatum ed2 = new EquipmentDatum(EquipDatum);
                elements.AddRange(ed2.Create3DElements());

                MarkAsModel(elements, 0);

                // add insulation

                if (insulationThickness > Constants.ThicknessTolerance)
                {
                    List<ElementHolder> aElements = new List<ElementHolder>();
                    double diff = insulationThickness;
                    // Insulation adds thickness t on every side: widths grow by 2t, and the
                    // plate's height grows by t, with its centre raised t/2 and its origin moved
                    // back t in x.
                    double diff2 = insulationThickness * 2;
                    // support plate
                    x = 0.0;
                    z = shellHeight / 2.0;
                    origin = DPoint3d.FromXYZ(x - diff, 0.0, z + diff / 2);
                    Plate a1 = new Plate(shellThickness + diff2, shellDepth + diff2, shellHeight + diff, 0, origin, XDirection);
                    aElements.AddRange(a1.Create3DElements());
                    x += shellThickness;

                    // upper pipe
                    z = shellHeight - topToUpper;
                    // Each insulated pipe starts t past the plate and is t shorter, so its far end
                    // stays at x = length; with t = 50 and the earlier numbers it runs from x =
                    // 100 for 1900. Supports get no insulation.
                    origin = DPoint3d.FromXYZ(x + diff, 0, z);
                    Cylindrical a2 = new Cylindrical(pipeDiameter + diff2, pipeDiameter + diff2, pipeLength - diff, 0, origin, XDirection);
                    aElements.AddRange(a2.Create3DElements());

                    // lower pipe
                    z -= pipeSpacing;
                    origin = DPoint3d.FromXYZ(x + diff, 0, z);
                    Cylindrical a3 = new Cylindrical(pipeDiameter + diff2, pipeDiameter + diff2, pipeLength - diff, 0, origin, XDirection);
                    aElements.AddRange(a3.Create3DElements());

                    // mark elements as insulation
                    MarkAsInsulation(aElements);

                    // add to main listing
                    elements.AddRange(aElements);
                }
                // Set main body symbol overrides
                BD.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.SymbolBasisSegment, _bmECObject);

            }
            catch (Exception)
            {
                throw;
            }

            return elements;
        }

        public override void Setup()
        {
            try
            {
                // Each read passes reportMissing true, so a missing property shows an error
                // message naming it and the field becomes 0.0; no exception is thrown.
                length = this.GetPropertyAsDouble("OVERALL_LENGTH", true);
                shellHeight = this.GetPropertyAsDouble("SHELL_HEIGHT", true);
                shellThickness = this.GetPropertyAsDouble("SHELL_THICKNESS", true);
                shellDepth = this.GetPropertyAsDouble("SHELL_DEPTH", true);
                pipeDiameter = this.GetPropertyAsDouble("PIPE_DIAMETER", true);
                leftTo1stSupport = this.GetPropertyAsDouble("SURVEY_TO_CL_SUPPORT", true);
                supportWidth = this.GetPropertyAsDouble("SUPPORT_WIDTH", true);
                supportDepth = this.GetPropertyAsDouble("SUPPORT_DEPTH", true);
                supportSpacing = this.GetPropertyAsDouble("SUPPORT_CL_TO_CL", true);
                topToUpper = this.GetPropertyAsDouble("TOP_TO_UPPER_PIPE", true);
                pipeSpacing = this.GetPropertyAsDouble("PIPE_CL_TO_CL", true);
                edgeToUpper = this.GetPropertyAsDouble("END_TO_UPPER_NOZZLE", true);
                upperLength = this.GetPropertyAsDouble("UPPER_NOZZLE_LENGTH", true);
                edgeToLower = this.GetPropertyAsDouble("END_TO_LOWER_NOZZLE", true);
                lowerLength = this.GetPropertyAsDouble("LOWER_NOZZLE_LENGTH", true);

                // The key is the same text as Constants.AllEquipment_InsulationThickness; a value
                // at or below ThicknessTolerance suppresses all insulation graphics.
                insulationThickness = this.GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override List<PlacementPoint> PlacementPoints
        {
            // Returns null instead of the base class's _placementPoints list, so callers get no
            // placement points for this equipment.
            get { return null; }
        }

        #endregion BaseEquipment overrides
    }
}
