/*
 * Builds the 3D model of a spherical tank centered on the origin: an optional insulation sphere,
 * the tank sphere itself, and up to 36 cylindrical legs spaced evenly around the vertical axis and
 * standing on a floor that lies centerLineToFloor below the center. Create3DElements calls Setup
 * to load the dimensions, adds the solids, marks insulation and model geometry separately, records
 * placement points, and appends a "shell" datum at the center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Components = Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class SphericalTank : BaseEquipment
    {
        /// <summary>
        /// Distance from the sphere center down to the floor; legs start at -centerLineToFloor.
        /// </summary>
        protected double centerLineToFloor;
        protected int nLegs;
        protected double legHeight;
        protected double legDiameter;
        /// <summary>
        /// Horizontal radius of the leg centers at the tank; its difference from
        /// centerFlrToCenterLeg gives the length of each leg's offset vector.
        /// </summary>
        protected double centerTankToCenterLeg;
        /// <summary>
        /// Horizontal radius of the leg centers at the floor, where each leg origin is placed.
        /// </summary>
        protected double centerFlrToCenterLeg;

        public SphericalTank()
        {
            _app = new Bentley.Building.Mechanical.Components.BMApplication();
            _fluidPorts = new List<Components.Port>();
            _placementPoints = new List<Components.PlacementPoint>();
        }

        public override List<Components.ElementHolder> Create3DElements()
        {
            System.Collections.Generic.List<Components.ElementHolder> elements = new System.Collections.Generic.List<Components.ElementHolder>();
            try
            {
                // -------------------------------------- Output --------------------------------------
                // Gather properties and geometry
                Setup();
                _app.CreateGatheredElement();

                double zOffset = 0;
                zOffset = 0;
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, zOffset);
                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);

                zOffset = 0;
                origin = DPoint3d.FromXYZ(0, 0, zOffset);
                // The datum is placed on this plane, at the sphere's center height.
                double planeOfSymetryOffset = zOffset;
                Elliptical sphereInsul;
                    
                // Insulation is drawn only when thicker than 0.0001, as a sphere whose radius adds
                // the thickness to the tank radius.
                if(insulationThickness > 0.0001)
                {
                    sphereInsul = new Elliptical(diameter / 2 + insulationThickness, diameter / 2 + insulationThickness, diameter / 2 + insulationThickness,
                        Angle.FromDegrees(360), origin, zAxis);
                    elements.AddRange(sphereInsul.Create3DElements());
                    MarkAsInsulation(elements);
                }

                // The count is taken after the insulation, so MarkAsModel, called with it below,
                // starts past the insulation elements.
                int nCountTanker = elements.Count;

                Elliptical sphere = new Elliptical(diameter / 2, diameter / 2, diameter / 2, Angle.FromDegrees(360), origin, zAxis);
                elements.AddRange(sphere.Create3DElements());

                // Legs
                if (nLegs > 36)
                    nLegs = 0;

                if (nLegs > 0)
                {
                    zOffset = -centerLineToFloor;
                    double angle = 2.0 * Math.PI / nLegs;
                    // Even counts start half a step off the X axis and odd counts start at 45
                    // degrees; e.g. 4 legs land at 45, 135, 225 and 315 degrees, and 3 legs at 45,
                    // 165 and 285.
                    double angleTilda = nLegs % 2 == 0 ? angle / 2.0 : Math.PI / 4;
                    // e.g. 2000 at the floor and 1500 at the tank give 500.
                    double legLengths = centerFlrToCenterLeg - centerTankToCenterLeg;
                    for (int i = 0; i < nLegs; i++)
                    {
                        double xCos = Math.Cos(angleTilda);
                        double ySin = Math.Sin(angleTilda);
                        // The leg base sits on the floor at radius centerFlrToCenterLeg in the
                        // current direction.
                        origin = DPoint3d.FromXYZ(xCos * (centerFlrToCenterLeg), ySin * (centerFlrToCenterLeg), zOffset);
                        // A horizontal vector pointing back toward the vertical axis, with length
                        // legLengths.
                        DPoint3d axisPt = DPoint3d.FromXYZ(-xCos * legLengths, -ySin * legLengths, 0);
                        Cylindrical leg = new Cylindrical(legDiameter, legDiameter, legHeight, axisPt, origin, zAxis);
                        elements.AddRange(leg.Create3DElements());
                        angleTilda += angle; 
                    }
                }

                MarkAsModel(elements, nCountTanker);

                Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

                Components.PlacementPoint placementPort;
                // add a placement point only under tank surface
                if (centerLineToFloor > 0.0001)
                {
                    // The floor point is skipped when the center is at or near floor level, where
                    // it would nearly coincide with the center point added next.
                    placementPort = new Bentley.Building.Mechanical.Components.PlacementPoint(DPoint3d.FromXYZ(0, 0, -centerLineToFloor));
                    placementPort.IsPort = false;
                    _placementPoints.Add(placementPort);
                }


                // The tank center is added as a placement point on every call; neither point is a
                // port.
                placementPort = new Bentley.Building.Mechanical.Components.PlacementPoint(DPoint3d.FromXYZ(0, 0, 0));
                placementPort.IsPort = false;
                _placementPoints.Add(placementPort);

                // The datum sits at the center with Z straight up and the 0 degree marker along
                // +X, each at the tank radius.
                EquipDatum.Origin = DPoint3d.FromXYZ(0, 0, planeOfSymetryOffset);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0, 0, planeOfSymetryOffset + (diameter / 2));
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(diameter / 2, 0, planeOfSymetryOffset);
                EquipDatum.DatumName = "shell";
                EquipmentDatum skid = new EquipmentDatum(EquipDatum);
                elements.AddRange(skid.Create3DElements());

            }
            catch (Exception)
            {
                throw;
            }
            return elements;
        }
        public override void Setup()
        {
            // Any exception in these reads is discarded, so fields after a failed read keep their
            // previous values and Create3DElements still goes on to build.
            try
            {
                insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS",true);
                diameter = GetPropertyAsDouble("DIAMETER", true);
                centerLineToFloor = GetPropertyAsDouble("CENTER_TO_FLOOR", true);
                nLegs = GetPropertyAsInt("NUMBER_OF_LEGS", true);
                // Counts above 36 are reset to 0 and written back to the property; a failure to
                // write is ignored and the local value stays 0.
                if (nLegs > 36)
                {
                    nLegs = 0;
                    try
                    {
                        SetPropertyAsInt("NUMBER_OF_LEGS", nLegs, false);
                    }
                    catch (Exception) { }
                }
                legDiameter = GetPropertyAsDouble("LEG_DIAMETER", true);
                legHeight = GetPropertyAsDouble("LEG_HEIGHT", true);
                legDiameter = GetPropertyAsDouble("LEG_DIAMETER", true);
                centerTankToCenterLeg = GetPropertyAsDouble("CENTER_TANK_TO_CENTER_LEG", true);   //Center-to-Center Distance from the Tank to the leg
                centerFlrToCenterLeg = GetPropertyAsDouble("CENTER_FLOOR_TO_CENTER_LEG", true); // Center-to-Center Distance from the Tank to the leg on the ground
            }
            catch (Exception)
            {

            } 

        }
        /// <summary>
        /// Has an empty body, so calling it changes nothing.
        /// </summary>
        public void TogglePlacementOrigin()
        {
            
        }
       
    }
}
