/*
 * Builds the 3D graphics and the single connection port of an upblast centrifugal exhaust
 * ventilator. Setup prepares the ports and loads seven dimensions. It clamps them in
 * ValidateProperties, which also writes corrected values back to the instance, and then places the
 * port. Create3DElements then runs FanBody and MotorBodyBase in that order. FanBody draws the top
 * cylinder and propeller stack plus a motor case (a flat ring and a solid cylinder at the middle
 * of the top cylinder), and sets topCylLength, which MotorBodyBase needs to place the base.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class UpblastCentrifugalExhaustVentilator : HVACBaseEquipment
    {
	
        double topCylDia, length, baseWidth, airflowDiameter;
        /// <summary>
        /// mCaseDia and totalLengthWithBase size the motor case; topCylLength is derived in
        /// FanBody, not read.
        /// </summary>
        double topCylLength, FanAngle, mCaseDia, totalLengthWithBase, propellerSpaceLength;
        RectangularGasPort mainPort;
        /// <summary>
        /// Box depth; it matches the converted 3 subtracted in FanBody, so top cylinder, propeller
        /// space and base fill TOTAL_LENGTH.
        /// </summary>
        double baseLength = HvacUtil.ConvertValue(3);
	
		/// <summary>
		/// The one port, ID 1, must stay at index 0 because Setup fetches it from there.
		/// </summary>
		public UpblastCentrifugalExhaustVentilator()
		{	
			_discipline = (ushort)BMdDiscipline.HVAC;
			_app = new BMApplication();
			_fluidPorts = new List<Port>();
			_placementPoints = new List<PlacementPoint>();
			mainPort = new RectangularGasPort();
			mainPort.ID = 1;
			mainPort.Name = "MAIN_PORT";
			_fluidPorts.Add(mainPort);
		}
	
		public override List<ElementHolder> Create3DElements()
		{
            // No separate validation call here because Setup already runs ValidateProperties.
            Setup();
            List<ElementHolder> ehs = new List<ElementHolder>();
            ehs.AddRange(FanBody());
            ehs.AddRange(MotorBodyBase());
            return ehs;
        }
	
        public List<ElementHolder> FanBody()
		{
            List<ElementHolder> ehs = new List<ElementHolder>();
            // For example length 40, propeller space 12 and c the converted 3 give 28 - c.
            topCylLength = length - propellerSpaceLength - HvacUtil.ConvertValue(3);
			
			BMGatheredElement geh = _app.CreateGatheredElement();
			DMatrix3d rotM = new DMatrix3d();
            FanAngle = Angle.DegreesToRadians(-90);
            Angle fanAngle = Angle.FromRadians(FanAngle);
			rotM.InitRotation(AxisIndex.X, fanAngle);
			
			geh.Cursor.Rotate(BMdCursorDirection.BM_CURSOR_DIRECTION_NEGATIVE_Z, FanAngle);

            BMechEndData topCylSectionData = new BMechEndData();
			topCylSectionData.Width = topCylDia;
			topCylSectionData.Depth = topCylDia;
            topCylSectionData.Shape = BMdEndShape.Round;
			geh.AddSurface(topCylSectionData,topCylSectionData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -topCylLength);
			ehs.Add(geh.Create());
			
            BMechEndData mainCylEndData = new BMechEndData();
			mainCylEndData.Width = airflowDiameter;
			mainCylEndData.Depth = airflowDiameter;
            mainCylEndData.Shape = BMdEndShape.Round;
			geh.AddSurface(topCylSectionData, mainCylEndData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, 0);
			ehs.Add(geh.Create());
			
			geh.AddSurface(mainCylEndData,mainCylEndData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -propellerSpaceLength);
			ehs.Add(geh.Create());

            // Resets the cursor, then reapplies the rotation and moves half of topCylLength out,
            // to the middle of the top cylinder.
            geh.Cursor.Initialize();
            geh.Cursor.Rotate(BMdCursorDirection.BM_CURSOR_DIRECTION_NEGATIVE_Z, FanAngle);
            geh.Cursor.Translate(DPoint3d.FromXYZ(-topCylLength * 0.5, 0 , 0));

            BMechEndData mCaseCylinderMinusRing = new BMechEndData();
            mCaseCylinderMinusRing.Width = mCaseDia;
            mCaseCylinderMinusRing.Depth = mCaseDia;
            mCaseCylinderMinusRing.Shape = BMdEndShape.Round;

            BMechEndData OutmostCylinderGeom = new BMechEndData();
            // The ring spans mCaseDia out to topCylDia plus a converted 1.5, e.g. 8 out to 20 plus
            // that margin when topCylDia is 20.
            OutmostCylinderGeom.Width = topCylDia + HvacUtil.ConvertValue(1.5);
            OutmostCylinderGeom.Depth = topCylDia + HvacUtil.ConvertValue(1.5);
            OutmostCylinderGeom.Shape = BMdEndShape.Round;

            geh.AddDifference(OutmostCylinderGeom, mCaseCylinderMinusRing, DPoint3d.Zero, BMdComponentType.Duct, BMdGraphicsType.Area);
            ehs.Add(geh.Create());

            // A positive length, unlike the negative ones above, so it reaches back half the top
            // cylinder and on by totalLengthWithBase - length; length 40, totalLengthWithBase 48
            // and topCylLength 20 give 18.
            geh.AddSolid(mCaseCylinderMinusRing, mCaseCylinderMinusRing, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, totalLengthWithBase - length + topCylLength * 0.5);
            ehs.Add(geh.Create());

            return ehs;
		}
	
        public List<ElementHolder> MotorBodyBase()
		{
            // End of the fan body, equal to length - baseLength, the same depth as the port.
            double totalOffset = propellerSpaceLength + topCylLength;
            List<ElementHolder> ehs = new List<ElementHolder>();
            DMatrix3d rotM = new DMatrix3d();
            FanAngle = Angle.DegreesToRadians(-90);
            Angle fanAngle = Angle.FromRadians(FanAngle);
            rotM.InitRotation(AxisIndex.X, fanAngle);
			
            BMGatheredElement geh = _app.CreateGatheredElement();
		
            geh.Cursor.Rotate(BMdCursorDirection.BM_CURSOR_DIRECTION_NEGATIVE_Z, FanAngle);
            geh.Cursor.Translate(DPoint3d.FromXYZ(-totalOffset, 0, 0));

            BMechEndData innerEndGeom = new BMechEndData();
            innerEndGeom.Width = airflowDiameter;
            innerEndGeom.Depth = airflowDiameter;
            innerEndGeom.Shape = BMdEndShape.Round;
			
			BMechEndData outerEndGeom = new BMechEndData();
            outerEndGeom.Width = baseWidth;
            outerEndGeom.Depth = baseWidth;
            outerEndGeom.Shape = BMdEndShape.Rectangular;
			
			// Flat plate: the baseWidth square minus the airflowDiameter circle.
			geh.AddDifference(outerEndGeom, innerEndGeom, DPoint3d.Zero, BMdComponentType.Duct, BMdGraphicsType.Area);
			ehs.Add(geh.Create());

            // Square box of side baseWidth, baseLength deep.
            geh.AddSurface(outerEndGeom, outerEndGeom, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -baseLength);
			ehs.Add(geh.Create());
			
            return ehs;
		}
	
        /// <summary>
        /// Call this after package state load
        /// </summary>
        public void ValidateProperties()
		{
			// Each correction is also stored, so the instance keeps the clamped value after this
			// call.
			if(topCylDia >= baseWidth)
            {
				topCylDia = baseWidth - HvacUtil.ConvertValue(1);
                _bmECObject.SetDoubleValue("TOP_CYL_DIAMETER", topCylDia);
            }
		
			if(airflowDiameter >= topCylDia || airflowDiameter >= baseWidth)
            {
				airflowDiameter = topCylDia - HvacUtil.ConvertValue(1);
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", airflowDiameter);
            }
		
			if(propellerSpaceLength >= length)
            {
				propellerSpaceLength = length * 0.6;
                _bmECObject.SetDoubleValue("PROPELLER_SPACE_LENGTH", propellerSpaceLength);
            }

            // With length 40 and propeller space 10 the threshold is 30 + baseLength; a value at
            // or below it becomes length × 0.75, here 30.
            if (totalLengthWithBase <= length * 0.5 + propellerSpaceLength + baseLength)
            {
                totalLengthWithBase = length * 0.5 * 1.5;
                _bmECObject.SetDoubleValue("TOTAL_LENGTH_WITH_BASE", totalLengthWithBase);
            }

        }
	
        public override void Setup()
		{
            if (!_initialized)
				_initialized = true;
			
            // Must run before the port is fetched from index 0 below.
            PopulatePorts();

            topCylDia = _bmECObject.GetDoubleValue("TOP_CYL_DIAMETER");
            length = _bmECObject.GetDoubleValue("TOTAL_LENGTH");
            baseWidth = _bmECObject.GetDoubleValue("MOTOR_BODY_WIDTH");
            airflowDiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
			propellerSpaceLength = _bmECObject.GetDoubleValue("PROPELLER_SPACE_LENGTH");
            mCaseDia = _bmECObject.GetDoubleValue("MOTOR_CASE_DIAMETER");
            totalLengthWithBase = _bmECObject.GetDoubleValue("TOTAL_LENGTH_WITH_BASE");
			
			// Runs before port placement; the port uses only baseWidth and length, neither of
			// which validation changes.
			ValidateProperties();
			
			DVector3d xAxis = DVector3d.FromXYZ(1,0, 0);
            DVector3d zAxis = DVector3d.FromXYZ(0,0,-1);
			
			mainPort = _fluidPorts[0] as RectangularGasPort;
			// Port sits at depth length - baseLength, the base plate plane, pointing along -Z and
			// sized to the square base.
			mainPort.Location = DPoint3d.FromXYZ(0,0,-length + baseLength);
			mainPort.Orientation = xAxis;
			mainPort.Direction = zAxis;
			mainPort.Width = baseWidth;
			mainPort.Height = baseWidth;
		}
	
    }
}
