/*
 * Builds the 3D graphics and the single connection port of a roof upblast fan from the instance's
 * dimension properties. Create3DElements loads the dimensions through Setup and clamps them in
 * ValidateProperties. It then stacks the fan body (top cylinder, a flat step and the propeller
 * cylinder) on the motor base (a square plate with a round opening, plus a square box). FanBody
 * sets topCylLength, which MotorBodyBox reads, so FanBody must run first. The lengths are chosen
 * so that topCylLength, propellerSpaceLength and baseLength add up exactly to TOTAL_LENGTH.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
        public class RoofUpblastFan : HVACBaseEquipment
        {
	
            /// <summary>
            /// Dimensions filled by Setup and possibly clamped by ValidateProperties; topCylLength
            /// is not read but derived in FanBody.
            /// </summary>
            double topCylDia, length, baseWidth, airflowDiameter;
            double topCylLength, FanAngle, propellerSpaceLength;
            RectangularGasPort mainPort;
            /// <summary>
            /// Depth of the square motor box; FanBody subtracts the same converted 3 from the total
            /// length, so the three sections fill TOTAL_LENGTH.
            /// </summary>
            double baseLength = HvacUtil.ConvertValue(3);
	
		    /// <summary>
		    /// Registers one port with ID 1 as the only entry of _fluidPorts; Setup later fetches
		    /// it back at index 0, so it must stay first.
		    /// </summary>
		    public RoofUpblastFan()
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
                Setup();
                List<ElementHolder> ehs = new List<ElementHolder>();
		        // Runs on the values Setup just loaded; the port placed in Setup uses only
		        // baseWidth and length, which validation never changes.
		        ValidateProperties();
                // FanBody must precede MotorBodyBox because it computes topCylLength.
                ehs.AddRange(FanBody());
                ehs.AddRange(MotorBodyBox());
                return ehs;
	        }
	
            public List<ElementHolder> FanBody()
	        {
                List<ElementHolder> ehs = new List<ElementHolder>();
                // With length 40, propeller space 12 and c the converted 3, topCylLength is 28 -
                // c.
                topCylLength = length - propellerSpaceLength - HvacUtil.ConvertValue(3);

                BMGatheredElement geh = _app.CreateGatheredElement();
                DMatrix3d rotM = new DMatrix3d();
                FanAngle = Angle.DegreesToRadians(-90);
                Angle fanAngle = Angle.FromRadians(FanAngle);
                rotM.InitRotation(AxisIndex.X, fanAngle);
		
		        // The cursor is turned -90 degrees before any surface is added, so every section
		        // below is laid out in the rotated frame.
		        geh.Cursor.Rotate(BMdCursorDirection.BM_CURSOR_DIRECTION_NEGATIVE_Z, FanAngle);

                BMechEndData topCylSectionData = new BMechEndData();
                topCylSectionData.Width = topCylDia;
                topCylSectionData.Depth = topCylDia;
                topCylSectionData.Shape = BMdEndShape.Round;
                // Round cylinder of diameter topCylDia, extruded topCylLength from the cursor.
                geh.AddSurface(topCylSectionData, topCylSectionData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -topCylLength);
                ehs.Add(geh.Create());

                BMechEndData mainCylEndData = new BMechEndData();
                mainCylEndData.Width = airflowDiameter;
                mainCylEndData.Depth = airflowDiameter;
                mainCylEndData.Shape = BMdEndShape.Round;
                // Zero length between a topCylDia end and an airflowDiameter end gives a flat ring
                // stepping down to the propeller diameter.
                geh.AddSurface(topCylSectionData, mainCylEndData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, 0);
                ehs.Add(geh.Create());

                // Propeller cylinder of airflowDiameter over propellerSpaceLength.
                geh.AddSurface(mainCylEndData, mainCylEndData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -propellerSpaceLength);
                ehs.Add(geh.Create());
		
                return ehs;
	        }
	
	
            public List<ElementHolder> MotorBodyBox()
	        {
                // End of the fan body, which equals length - baseLength; Setup puts the port at
                // the same depth, e.g. length 40 and baseLength b give 40 - b for both.
                double totalOffset = propellerSpaceLength + topCylLength;
                List<ElementHolder> ehs = new List<ElementHolder>();
                DPoint3d[] vertexArray = new DPoint3d[12];
                // Indices 0–7 walk the baseWidth square anticlockwise from the +X edge midpoint,
                // with midpoints at even and corners at odd indices, all in the plane of the fan
                // body's end.
                vertexArray[0] = DPoint3d.FromXYZ(baseWidth / 2, 0, -totalOffset);
                vertexArray[1] = DPoint3d.FromXYZ(baseWidth / 2, baseWidth / 2, -totalOffset);
                vertexArray[2] = DPoint3d.FromXYZ(0, (baseWidth) / 2.0, -totalOffset);
                vertexArray[3] = DPoint3d.FromXYZ(-baseWidth / 2, baseWidth / 2, -totalOffset);
                vertexArray[4] = DPoint3d.FromXYZ(-(baseWidth) / 2, 0, -totalOffset);
                vertexArray[5] = DPoint3d.FromXYZ(-baseWidth / 2, -baseWidth / 2, -totalOffset);
                vertexArray[6] = DPoint3d.FromXYZ(0, -baseWidth / 2, -totalOffset);
                vertexArray[7] = DPoint3d.FromXYZ(baseWidth / 2, -baseWidth / 2, -totalOffset);

                // Indices 8–11 lie on the airflowDiameter circle on the +X, +Y, -X and -Y axes.
                vertexArray[8] = DPoint3d.FromXYZ(airflowDiameter / 2, 0, -totalOffset);
                vertexArray[9] = DPoint3d.FromXYZ(0, airflowDiameter / 2, -totalOffset);
                vertexArray[10] = DPoint3d.FromXYZ(-airflowDiameter / 2, 0, -totalOffset);
                vertexArray[11] = DPoint3d.FromXYZ(0, -airflowDiameter / 2, -totalOffset); 

                ElementHolder eh = null;

                // Two closed loops: the first six pieces outline the -Y half of the plate from
                // (-r,0) out to the square, round corners 5 and 7, back in at (r,0) and along the
                // arc through (0,-r); the last six mirror it through corners 3 and 1 and the arc
                // through (0,r).
                ElementHolder[] elArray = new ElementHolder[12];
                /*Line*/
                elArray[0] = _app.CreateLineElement(vertexArray[10], vertexArray[4]);
                elArray[1] = _app.CreateLineElement(vertexArray[4], vertexArray[5]);
                elArray[2] = _app.CreateLineElement(vertexArray[5], vertexArray[7]);
                elArray[3] = _app.CreateLineElement(vertexArray[7], vertexArray[0]);
                elArray[4] = _app.CreateLineElement(vertexArray[0], vertexArray[8]);
                elArray[5] = _app.CreateArcElementByPoints(vertexArray[8], vertexArray[11], vertexArray[10]);

                elArray[6] = _app.CreateLineElement(vertexArray[10], vertexArray[4]);
                elArray[7] = _app.CreateLineElement(vertexArray[4], vertexArray[3]);
                elArray[8] = _app.CreateLineElement(vertexArray[3], vertexArray[1]);
                elArray[9] = _app.CreateLineElement(vertexArray[1], vertexArray[0]);
                elArray[10] = _app.CreateLineElement(vertexArray[0], vertexArray[8]);
                elArray[11] = _app.CreateArcElementByPoints(vertexArray[8], vertexArray[9], vertexArray[10]);

                // Joins both halves into one shape: the square plate with a round hole of
                // airflowDiameter.
                eh = _app.CreateComplexShapeElement(elArray, 1);
                ehs.Add(eh);
		
                DMatrix3d rotM = new DMatrix3d();
                FanAngle = Angle.DegreesToRadians(-90);
                Angle fanAngle = Angle.FromRadians(FanAngle);
                rotM.InitRotation(AxisIndex.X, fanAngle);
			
                BMGatheredElement geh = _app.CreateGatheredElement();
		
                geh.Cursor.Rotate(BMdCursorDirection.BM_CURSOR_DIRECTION_NEGATIVE_Z, FanAngle);
                // Shifted totalOffset along the rotated cursor X so the box starts at the plate.
                geh.Cursor.Translate(DPoint3d.FromXYZ(-totalOffset,0,0));

                BMechEndData topSectionData = new BMechEndData();
                topSectionData.Width = baseWidth;
                topSectionData.Depth = baseWidth;
                topSectionData.Shape = BMdEndShape.Rectangular;
                // Square box of side baseWidth, baseLength deep.
                geh.AddSurface(topSectionData, topSectionData, DPoint3d.Zero, BMdGraphicsType.Area, BMdComponentType.Duct, -baseLength);
                ehs.Add(geh.Create());

                return ehs;
	        }
	
            /// <summary>
            /// Call this after package stateload
            /// </summary>
            public void ValidateProperties()
	        {
		        // topCylDia is clamped first so the airflow check compares against the corrected
		        // value; with baseWidth 20, topCylDia 24, airflowDiameter 22 and u the converted
		        // 1, they become 20 - u and 20 - 2u. Only the fields change, not the stored
		        // properties.
		        if(topCylDia >= baseWidth)
			        topCylDia = baseWidth - HvacUtil.ConvertValue(1);
		
		        if(airflowDiameter >= topCylDia || airflowDiameter >= baseWidth)
			        airflowDiameter = topCylDia - HvacUtil.ConvertValue(1);
		
		        // For example length 50 with propeller space 55 gives 30.
		        if(propellerSpaceLength >= length)
			        propellerSpaceLength = length * 0.6;
	        }
	
	
            public override void Setup()
	        {
                // Only sets the flag; the loading below runs on every call.
                if (!_initialized)
			        _initialized = true;

                topCylDia = _bmECObject.GetDoubleValue("TOP_CYLINDER_DIAMETER");
                length = _bmECObject.GetDoubleValue("TOTAL_LENGTH");
                baseWidth = _bmECObject.GetDoubleValue("MOTOR_BODY_WIDTH");
                airflowDiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
				propellerSpaceLength = _bmECObject.GetDoubleValue("PROPELLER_SPACE_LENGTH");

				DVector3d xAxis = DVector3d.FromXYZ(1,0,0);
                DVector3d zAxis = DVector3d.FromXYZ(0,0,-1);
			
				mainPort = _fluidPorts[0] as RectangularGasPort;
				// Port sits at depth length - baseLength, the plate plane, pointing along -Z and
				// sized to the square base.
				mainPort.Location = DPoint3d.FromXYZ(0,0,-length + baseLength);
				mainPort.Orientation = xAxis;
				mainPort.Direction = zAxis;
				mainPort.Width = baseWidth;
				mainPort.Height = baseWidth;
	        }
        }
    }
