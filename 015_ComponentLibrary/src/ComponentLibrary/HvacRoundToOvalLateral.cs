/*
 * Builds a lateral fitting in which an oval branch leaves a round duct at an angle, following the
 * same Setup, ValidateProperties and insulation flow as the rectangular lateral. It adds a catalog
 * step that runs only for imperial units. GetLindabValues checks the specification name and, for
 * the matching Lindab wall types at 45 degrees, overwrites the length and fills the device code,
 * description and manufacturer. That manufacturer value then sets the branch offset to zero.
 * Create3DElements sweeps an oval profile, or a round one when width equals height. It extends the
 * sweep behind the origin before the round cutter trims it.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents {
	
	using System;
	using System.Collections.Generic;
	
	using Bentley.Building.Mechanical.Components;
	using Bentley.Geometry;
	using Bentley.Building.Mechanical.Api;
	
	public class HvacRoundToOvalLateral : HvacComponent {
		
		//Variables
		private bool _initialized;
		//Part specific variables
		private double ductdiameter;
		private double runheight;
		private double runwidth;
		private double inlinelength;
		private double angle;
		//Component Creation Variables
		private bool creatingInsulation = false;
		private double mainPortOffset;
		protected RoundGasPort mainPort = null;
		/// <summary>
		/// Oval branch port; Create3DElements reads its location for the keep point.
		/// </summary>
		protected OvalGasPort runPort = null;
		
		public HvacRoundToOvalLateral() {
			_discipline = 0; //Mechanical
			
			mainPort = new RoundGasPort();
			mainPort.ID = 1;
			mainPort.Name = "MAIN_PORT";
			mainPort.EndPreparation = "HVAC_PLAIN_END";
			((GasPort)(mainPort)).isFixedEndprep = true;
			((GasPort)(mainPort)).EndPreparationLength = 0;
			((GasPort)(mainPort)).EndPreparationSize = 0;
			
			runPort = new OvalGasPort();
			runPort.ID = 2;
			runPort.Name = "BRANCH_PORT";
			
			// Index 0 must be the round port and index 1 the oval port, because Setup reads them
			// by position.
			_ports.Add(mainPort);
			_ports.Add(runPort);
		}
		
		public void ValidateProperties() {
			if (angle < TakeOff.LowestAngle) {
				angle = TakeOff.LowestAngle;
				_bmECObject.SetDoubleValue("ANGLE", angle);
			}
			else if (angle > TakeOff.MaximumAngle) {
				angle = TakeOff.MaximumAngle;
				_bmECObject.SetDoubleValue("ANGLE", angle);
			}
			// From here angle holds radians, while the values written back stay in degrees.
			angle = angle * (System.Math.PI / 180);
			if (angle != (System.Math.PI / 2)) {
				// Same minimum as the rectangular lateral: half the run width over tan(angle) plus
				// TakeOff.LowestLength, bumped by 0.004 and rounded to two places.
				double value = (System.Math.Abs(runwidth / 2d / System.Math.Tan(angle)) + TakeOff.LowestLength);
				if (inlinelength < value) {
					inlinelength = System.Math.Round(value + .004d, 2);
					_bmECObject.SetDoubleValue("LENGTH", inlinelength);
				}
			}
			if (inlinelength < TakeOff.LowestLength) {
				inlinelength = TakeOff.LowestLength;
				_bmECObject.SetDoubleValue("LENGTH", inlinelength);
			}
			
			// Negative diameters are made positive; zero is left as zero.
			if (ductdiameter <= 0) {
				ductdiameter = -ductdiameter;
				_bmECObject.SetDoubleValue("DUCT_DIAMETER", ductdiameter);
			}
			if (runheight < TakeOff.LowestDimension) {
				runheight = TakeOff.LowestDimension;
				_bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
			}
			if (runwidth < TakeOff.LowestDimension) {
				runwidth = TakeOff.LowestDimension;
				_bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
			}
			
			// Height is capped at the diameter and width at 1.5 times it, after the
			// LowestDimension floors, so the caps take precedence.
			if (ductdiameter <= runheight) {
				_bmECObject.SetDoubleValue("RUN_HEIGHT", ductdiameter);
				runheight =  ductdiameter;
			}
			if (runwidth > (ductdiameter * 1.5)) {
				runwidth = ductdiameter * 1.5;
				_bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
			}
		}
		
		private void SetEndprepValues() {
			// Reached only for the Lindab specifications; marks the branch as a male end with
			// preparation length 2.
			runPort.EndPreparation = "HVAC_MALE_END";
			runPort.EndPreparationLength = 2;
		}
		
		private void GetLindabValues() {
			BMECApi app = BMECApi.Instance;
			string libraryName = "";
			// A null specification ends the method with nothing changed. An empty one falls back
			// to the application's current spec, and a non-empty one becomes the current spec.
			libraryName = GetPropertyAsString("SPECIFICATION", false);
			if (libraryName == null) {
				return; 
			}
			if (libraryName != "") {
				app.CurrentSpecName = libraryName;
			}
			else {
				libraryName = app.CurrentSpecName;
			}
			// Matching on the two wall-type names ignores case. Names containing "safe" fall
			// through with no changes, keeping whatever catalog fields are already stored.
			if (libraryName.ToLower().Contains("lindab-singlewall") || libraryName.ToLower().Contains("lindab-doublewall")) {
				if (!libraryName.ToLower().Contains("safe")) {
					SetEndprepValues();
					_bmECObject.SetStringValue("SPECIFICATION", libraryName);
					double thickness = GetWallThickness();
					// Compares the stored ANGLE in degrees, while the angle field is already in
					// radians. Example: width 10 and diameter 12 at 45 degrees give 5·1 + 6/0.7071
					// + 2.5 ≈ 15.99. This runs before Setup computes the port location, so the new
					// length moves the branch port.
					if (_bmECObject.GetDoubleValue("ANGLE") == 45) {
						inlinelength = ((runwidth / 2) * System.Math.Tan(angle)) + ((ductdiameter / 2) / System.Math.Cos(angle)) + 2.5;
						_bmECObject.SetDoubleValue("LENGTH", inlinelength);
						// A non-zero wall thickness selects the code variant that also carries the
						// thickness; the parts are joined with hyphens using default number
						// formatting.
						if (thickness != 0) {
							_bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOSVTI45-" + runwidth.ToString() + "-" + 
							                           runheight.ToString() + "-" + ductdiameter.ToString() + "-" + thickness.ToString());
						}
						else {
							_bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOSVT45-" + runwidth.ToString() + "-" + 
							                           runheight.ToString() + "-" + ductdiameter.ToString());
						}
						_bmECObject.SetStringValue("DESCRIPTION", "Oval 45deg lateral saddle tap");
						_bmECObject.SetStringValue("MANUFACTURER", "Lindab");
					}
					else {
						// Any other angle, and any non-Lindab spec below, clears the catalog
						// fields, so Setup computes the usual offset.
						_bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
						_bmECObject.SetStringValue("DESCRIPTION", "");
						_bmECObject.SetStringValue("MANUFACTURER", "");
					}
				}
			}
			else {
				_bmECObject.SetStringValue("MANUFACTURER", "");
				_bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
				_bmECObject.SetStringValue("DESCRIPTION", "");
			}
		}
		
		public override void Setup() {
			if (!_initialized) {
				_initialized = true;
			}
			//Call base
			base.Setup();
			
			mainPort = _ports[0] as RoundGasPort;
			if (_ports.Count > 1) {
				runPort = _ports[1] as OvalGasPort;
			}
			
			//Part specific variables
			ductdiameter = _bmECObject.GetDoubleValue("DUCT_DIAMETER");
			runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
			runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
			inlinelength = _bmECObject.GetDoubleValue("LENGTH");
			angle = _bmECObject.GetDoubleValue("ANGLE");
			
			ValidateProperties();
			
			_bmECObject.SetDoubleValue("MAIN_DIAMETER", ductdiameter);
			
			//Component creation variables
			string manufacturer = "";
			// The catalog lookup runs only when imperialFlag is set; otherwise manufacturer stays
			// empty and the offset is computed.
			if (imperialFlag) {
				GetLindabValues();
				manufacturer = GetPropertyAsString("MANUFACTURER", false);
			}
			// A Lindab part starts the branch at the origin. Others start at the duct surface,
			// radius over sin(angle), e.g. 6 / 0.7071 ≈ 8.49.
			if (manufacturer == "Lindab") {
				mainPortOffset = 0;
			}
			else {
				mainPortOffset = (ductdiameter * 0.5 / System.Math.Sin(angle));
			}
			creatingInsulation = false;
			
			DVector3d mainPortOrientation = DVector3d.FromXYZ(0, 0, 1);
			if (mainPort != null) {
				mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
				mainPort.Orientation = mainPortOrientation;
				mainPort.Diameter = runheight;
				((GasPort)(mainPort)).isFixedEndprep = true;
			}
			
			DVector3d runPortDirection = DVector3d.FromXYZ(0, 0, 0);
			if (runPort != null) {
				// Same placement as the rectangular lateral: mainPortOffset + inlinelength along
				// the branch angle, with the main port then facing the opposite way.
				runPort.Location = DPoint3d.FromXYZ((mainPortOffset + inlinelength) * System.Math.Cos(angle), (mainPortOffset + inlinelength) * System.Math.Sin(angle), 0);
				runPort.Orientation = mainPortOrientation;
				runPortDirection = DVector3d.FromXYZ(runPort.Location.x - mainPort.Location.x, runPort.Location.y - mainPort.Location.y, runPort.Location.z - mainPort.Location.z);
				runPortDirection.NormalizeInPlace();
				runPort.Direction = runPortDirection;
				runPort.Width = runwidth;
				runPort.Height = runheight;
			}
			
			PlacementPoint mainPortPlacementPoint = null;
			PlacementPoint runPortPlacementPoint = null;
			if (mainPort != null) {
				runPortDirection.NegateInPlace();
				mainPort.Direction = runPortDirection;
				mainPortPlacementPoint = new PlacementPoint(mainPort);
				mainPortPlacementPoint.IsPort = true;
				_placementPoints.Add(mainPortPlacementPoint);
			}
			if (runPort != null) {
				runPortPlacementPoint = new PlacementPoint(runPort);
				runPortPlacementPoint.IsPort = true;
				_placementPoints.Add(runPortPlacementPoint);
			}
		}
		
		public List<ElementHolder> CreateCenterLine() {
			List<ElementHolder> elementsToReturn = new List<ElementHolder>();
			// Line between the two port locations that Setup placed.
			elementsToReturn.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
			if (elementsToReturn != null) {
				SetTypeAndSymbology(ref elementsToReturn, BMdGraphicsType.CENTERLINE);
			}
			return elementsToReturn;
		}
		
		public override List<ElementHolder> CreateInsulation() {
			List<ElementHolder> elementsToReturn = new List<ElementHolder>();
			// Enlarges the oval by the thickness on both sides; diameter and length are unchanged.
			// The flag keeps Create3DElements from rerunning Setup, which would reload the
			// original sizes.
			runheight += (2 * _insulationThickness);
			runwidth += (2 * _insulationThickness);

			creatingInsulation = true;
			elementsToReturn.AddRange(Create3DElements());
			creatingInsulation = false;
			
			if (elementsToReturn != null) {
				SetTypeAndSymbology(ref elementsToReturn, BMdGraphicsType.INSULATION);
			}

			// Cleared so a later build does not insulate again unless a thickness is set anew.
			_insulationThickness = 0;
			return elementsToReturn;
		}
		
		public override List<ElementHolder> Create3DElements() {
			surfaceArea = 0;
			List<ElementHolder> elementsToReturn = new List<ElementHolder>();
			if (!creatingInsulation) {
				Setup();
			}
			
			BMechEndData ovalEnd = new BMechEndData();
			ovalEnd.Width = runwidth;
			ovalEnd.Depth = runheight;
			// Equal width and height describe a circle, so the profile switches to ROUND; any
			// difference keeps OVAL.
			if (System.Math.Abs(runwidth - runheight) > 0) {
				ovalEnd.Shape = BMdEndShape.OVAL;
			}
			else {
				ovalEnd.Shape = BMdEndShape.ROUND;
			}
			
			BMechEndData drilledOvalEnd = new BMechEndData();
			drilledOvalEnd.Width = runwidth;
			drilledOvalEnd.Depth = runheight;
			drilledOvalEnd.Shape = ovalEnd.Shape;
			
			BMechEndData cornerPointDrill = new BMechEndData();
			// The round cutter is wider than the duct by the converted value of .1.
			cornerPointDrill.Width = ductdiameter + HvacUtil.ConvertValue(.1);
			cornerPointDrill.Depth = ductdiameter + HvacUtil.ConvertValue(.1);
			cornerPointDrill.Shape = BMdEndShape.ROUND;
			
			BMGatheredElement mainPipe = _app.CreateGatheredElement();
			mainPipe.isHVAC = true;
			mainPipe.Cursor.Initialize();			
			// Here the cursor faces out along the branch angle instead of back toward the origin.
			mainPipe.Cursor.Rotate(BMdCursorDirection.POINTING_AT_X, angle);
			double offsetX = 0;
			// Outside the band between these two radian limits, the sweep starts offsetX behind
			// the origin, where offsetX is half the run width over tan(angle); inside the band
			// offsetX stays 0. For width 10 at 45 degrees, offsetX is 5 and the start is about
			// (-3.54, -3.54, 0).
			if (angle < 1.3948671381938682 || angle > 1.7435839227423353) {
				offsetX = System.Math.Abs((runwidth * 0.5) / System.Math.Tan(angle));
			}	
			mainPipe.Cursor.Location = DPoint3d.FromXYZ(-offsetX * System.Math.Cos(angle), -offsetX * System.Math.Sin(angle), 0);
			
			// The length adds offsetX, so the sweep still ends at the branch port's distance from
			// the origin.
			mainPipe.AddSurface(ovalEnd, drilledOvalEnd, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.SOLID, BMdComponentType.PIPE, 
			                    ((mainPortOffset + inlinelength) + offsetX));

			//Base code
			DPoint3d middle;
			middle = new DPoint3d();
			// A keep point at the branch port, raised by half the run height, selects which side
			// of the cut is kept.
			middle = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, (runheight / 2d));
			mainPipe.SaveBodySet(middle, 0);
			
			mainPipe.Cursor.Initialize();
			// The cutter starts at -10 run heights shifted by offsetX, and its length is 25
			// diameters plus offsetX.
			mainPipe.Cursor.Location = DPoint3d.FromXYZ(((-10*runheight) + offsetX), 0, 0);
			mainPipe.AddSurface(cornerPointDrill, cornerPointDrill, DPoint3d.Zero, BMdGraphicsType.SOLID, BMdComponentType.CUTTING, 
			                    ((25*ductdiameter) + offsetX));
			mainPipe.SetCuttingToolSubsetKeepPoint(middle, 0);
			mainPipe.SaveCuttingToolSet(mainPipe.Cursor.Location, 0);
			
			elementsToReturn.Add(mainPipe.Create());
			//end base code
			CalculateOutsideSurfaceArea(mainPipe.SurfaceArea);
			
			if (elementsToReturn != null) {
				SetTypeAndSymbology(ref elementsToReturn, BMdGraphicsType.SOLID);
			}
			// End preps, centre line and insulation are added only outside the insulation pass.
			if (!creatingInsulation) {
				elementsToReturn.AddRange(CreateHvacEndPreps());
			}
			if (!creatingInsulation) {
				elementsToReturn.AddRange(CreateCenterLine());
			}
			if (!creatingInsulation && _insulationThickness != 0) {
				elementsToReturn.AddRange(CreateInsulation());
			}
			return elementsToReturn;
		}
	}
}
