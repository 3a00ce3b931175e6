/*
 * Builds the 3D model of a skid-mounted pump: a base plate carrying a motor, driver, driver cover
 * and pump laid end to end along +X on one shaft line, plus a pedestal under the motor and another
 * under the pump. Create3DElements first calls Setup, which loads every dimension from the
 * instance properties into the protected fields, then adds the solids, marks and symbolizes them
 * as model geometry, and finally appends three datums at the pump. The Y origin is the shaft
 * centerline, and motorClToBaseEdge is measured along X from the origin. Nozzles and placement
 * points are not produced by this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Common = Bentley.Building.Mechanical.ComponentLibrary.Common;
using Components = Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class SkidPump : BaseEquipment, IScriptNozzleHolder
    {
        protected double baseLength;
        /// <summary>
        /// Distance from one long side of the base to the shaft centerline; it is added to
        /// baseSide2ToCl to give the base width, and the difference of the two sets the base's
        /// sideways offset.
        /// </summary>
        protected double baseSideToCl;
        protected double baseSide2ToCl;
        protected double baseThickness;
        protected double motorLength;
        protected double motorDiameter;
        /// <summary>
        /// X position of the motor's center, measured from the origin; both the motor cylinder and
        /// its pedestal are placed from it.
        /// </summary>
        protected double motorClToBaseEdge;
        protected double driverLength;
        protected double driverDiameter;
        /// <summary>
        /// Shaft centerline height above the top of the base plate; pedestal heights subtract half
        /// a cylinder diameter from it so each support reaches the underside of its cylinder.
        /// </summary>
        protected double driverClToBase;
        protected double driverCoverLength;
        protected double driverCoverDiameter;
        protected double pumpDiameter;
        protected double pumpLength;
        public SkidPump()
        {
            _app = new Bentley.Building.Mechanical.Components.BMApplication();
            _fluidPorts = new List<Components.Port>();
        }
        public override List<Components.ElementHolder> Create3DElements()
        {
            List<Components.ElementHolder> elements = new List<Components.ElementHolder>();
            try
            {
                // -------------------------------------- Output --------------------------------------
                // Gather properties and geometry
                Setup();
                _app.CreateGatheredElement();
                double xOffset = 0;
                double zOffset = 0;
                double yOffset = 0;
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, yOffset);
                DVector3d upVector = DVector3d.FromXYZ(0, 0, 1);
                DVector3d lengthVector = DVector3d.FromXYZ(1, 0, 0);
                // Base
                yOffset = (baseSideToCl - baseSide2ToCl) / 2;
                // The origin is set at half the length, so the base is positioned by its middle
                // along X.
                xOffset = baseLength / 2;
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                Plate base1 = new Plate(baseThickness, (baseSideToCl + baseSide2ToCl), baseLength, 0, origin, upVector);
                elements.AddRange(base1.Create3DElements());
                // Everything after the base starts from its top face.
                zOffset += baseThickness;
                yOffset = 0;
                xOffset = motorClToBaseEdge;
                // The motor pedestal rises from the base top to the underside of the motor; e.g.
                // driverClToBase 400 and motorDiameter 300 give a height of 250.
                double height = (driverClToBase - motorDiameter / 2);
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                Plate motorBase = new Plate(height, motorDiameter, motorLength, 0, origin, upVector);
                elements.AddRange(motorBase.Create3DElements());
                // zOffset now holds the shaft height, baseThickness + driverClToBase, which is
                // shared by all four cylinders.
                zOffset += driverClToBase;
                // Starting the motor half its length before motorClToBaseEdge centers it on that
                // distance.
                xOffset = (motorClToBaseEdge - motorLength / 2);
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                SolidCylinder motor = new SolidCylinder(motorDiameter, motorDiameter, motorLength, 0, origin, lengthVector);
                elements.AddRange(motor.Create3DElements());
                // Each following cylinder starts where the previous one ends, so the motor,
                // driver, driver cover and pump form one continuous line along +X.
                xOffset = xOffset + motorLength;
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                SolidCylinder driver = new SolidCylinder(driverDiameter, driverDiameter, driverLength, 0, origin, lengthVector);
                elements.AddRange(driver.Create3DElements());
                xOffset = xOffset + driverLength;
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                SolidCylinder driverCover = new SolidCylinder(driverCoverDiameter, driverCoverDiameter, driverCoverLength, 0, origin, lengthVector);
                elements.AddRange(driverCover.Create3DElements());
                xOffset = xOffset + driverCoverLength;
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                SolidCylinder pump = new SolidCylinder(pumpDiameter, pumpDiameter, pumpLength, 0, origin, lengthVector);
                elements.AddRange(pump.Create3DElements());
                // xOut is the outer end face of the pump at shaft height; all three datums are
                // placed relative to it.
                double zOut = zOffset;
                double xOut = xOffset + pumpLength;
                double yOut = yOffset;
                // To attach the base to the floor
                xOffset = xOffset + pumpLength;
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                // Drops back to the base top and to the pump's mid-length so the pump pedestal is
                // centered under the pump, sized the same way as the motor pedestal.
                zOffset = zOffset - driverClToBase;
                xOffset = xOffset - pumpLength / 2;
                height = (driverClToBase - pumpDiameter / 2);
                origin = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                Plate vertical = new Plate(height, pumpDiameter, pumpLength, 0, origin, upVector);
                elements.AddRange(vertical.Create3DElements());
                // Marking and symbology run before any datum is added, so the datum elements are
                // not part of these calls.
                MarkAsModel(elements, 0);
                Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);
                // EquipDatum is reassigned for each datum and an EquipmentDatum is built right
                // after, so each set of values must be complete before its constructor call.
                EquipDatum.Origin = DPoint3d.FromXYZ(xOut, yOut, zOut);
                // impeller-out points its Z axis outward along +X from the pump end; impeller-in
                // below shares the origin but points back toward the motor.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(xOut + (pumpLength), yOut, zOut); //Shaft axis
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(xOut, yOut, zOut + (pumpDiameter / 2));//0 degree marker
                EquipDatum.DatumName = "impeller-out";
                EquipmentDatum pump1 = new EquipmentDatum(EquipDatum);
                elements.AddRange(pump1.Create3DElements());

                EquipDatum.Origin = DPoint3d.FromXYZ(xOut, yOut, zOut);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(xOut - (pumpLength), yOut, zOut); //Shaft axis
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(xOut, yOut, zOut + (pumpDiameter / 2));//0 degree marker
                EquipDatum.DatumName = "impeller-in";
                EquipmentDatum pump2 = new EquipmentDatum(EquipDatum);
                elements.AddRange(pump2.Create3DElements());

                // impeller-center sits at the pump's mid-length with its Z axis across the skid
                // along +Y; all three datums keep the 0 degree marker straight up.
                EquipDatum.Origin = DPoint3d.FromXYZ(xOut - (pumpLength) / 2, yOut, zOut);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(xOut - (pumpLength) / 2, yOut + (pumpDiameter / 2), zOut);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(xOut - (pumpLength) / 2, yOut, zOut + (pumpDiameter / 2));//0 degree marker
                EquipDatum.DatumName = "impeller-center";
                EquipmentDatum pump3 = new EquipmentDatum(EquipDatum);
                elements.AddRange(pump3.Create3DElements());
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, so a failed property read in Setup aborts the
                // whole build.
                throw;
            }
            return elements;
        }

        /// <summary>
        /// Loads every dimension from the instance properties; Create3DElements calls it first, so
        /// geometry is built from the values read at that call.
        /// </summary>
        public override void Setup()
        {
            try
            {
                pumpDiameter = GetPropertyAsDouble("PUMP_DIAMETER", true);     // Pump diameter
                pumpLength = GetPropertyAsDouble("PUMP_LENGTH", true);       // Pump length
                motorDiameter = GetPropertyAsDouble("MOTOR_DIAMETER", true);      // Motor diameter
                motorLength = GetPropertyAsDouble("MOTOR_LENGTH", true);       // Motor length
                driverDiameter = GetPropertyAsDouble("DRIVER_DIAMETER", true);     // Driver diameter
                driverLength = GetPropertyAsDouble("DRIVER_LENGTH", true);       // Driver length
                driverCoverDiameter = GetPropertyAsDouble("DRIVER_COVER_DIAMETER", true); //Driver cover diameter
                driverCoverLength = GetPropertyAsDouble("DRIVER_COVER_LENGTH", true);  // Driver cover length
                driverClToBase = GetPropertyAsDouble("DRIVER_CL_TO_BASE", true);    // Driver center height to base
                motorClToBaseEdge = GetPropertyAsDouble("MOTOR_CL_TO_BASE_EDGE", true); // Motor center distance from the edge of the base side
                baseLength = GetPropertyAsDouble("BASE_LENGTH", true);         // Base Length
                baseSideToCl = GetPropertyAsDouble("BASE_SIDE_TO_DRIVER_CL", true);   // Base side1 distance to driver shaft center
                baseSide2ToCl = GetPropertyAsDouble("BASE_OTHER_SIDE_TO_DRIVER_CL", true);  // Base side2 distance to driver shaft center
                baseThickness = GetPropertyAsDouble("BASE_THICKNESS", true);  // Base Thickness
            }
            catch (Exception)
            {
                throw;
            }
        }
    
        /// <summary>
        /// Returns a new empty list, so this pump exposes no nozzle instances.
        /// </summary>
        public List<IECInstance> CreateNozzles()
        {
            return new List<IECInstance>();
        }
        public void TogglePlacementOrigin()
        {
        }
        
        /// <summary>
        /// Returns null rather than a list, so callers must handle the absence of placement points
        /// for this equipment.
        /// </summary>
        public override List<Components.PlacementPoint> PlacementPoints
        {
            get { return null; }
        }
    }
}
