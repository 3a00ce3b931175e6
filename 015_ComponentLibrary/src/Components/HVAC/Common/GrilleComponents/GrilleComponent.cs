/*
 * Three HVAC grille fittings are built here: two side grilles that sit on a duct run between two
 * round ports, and an end grille that caps a duct with a single port. Each class reads its sizing
 * properties in setFittingDefaults, clamps them, and writes corrected values back to some
 * properties. Setup places the ports and placement points from those sizes. Create3DElements calls
 * Setup first, then builds the grille body and slotted cover, end preparations and a center line,
 * all from the size fields that setFittingDefaults filled. The size fields are plain instance
 * state shared by these methods, so geometry is only correct after Setup has run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using GeometryNet = Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using COMMON = Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
/// <summary>
/// This class inherits from the HVACComponent class and implements Create3DElements() 
/// to create Single RoundRectangular Slot Grille Side.
/// </summary>
    public class HvacRoundRectangularSlotGrilleSide : HvacComponent
    {
        /// <summary>
        /// Sizes that setFittingDefaults reads from component properties; they stay zero until
        /// Setup runs and are then read by create3DProfile, createCenterLine and port placement.
        /// </summary>
        double mainDiameter;
	    double length;
	    double frameDiameter;
	    double stripThickness;
	    int    numStrips;

	    /// <summary>
	    /// Derived in setFittingDefaults: side sets the default strip thickness, and innerOffset is
	    /// passed to DrawRoundCoverRectSlots.
	    /// </summary>
	    double side;
	    double innerOffset;

        /// <summary>
        /// The constructor creates these ports and Setup reassigns them by looking them up in
        /// _ports by ID.
        /// </summary>
        RoundGasPort mainPort;
        RoundGasPort runPort;

	    private void setFittingDefaults()
	    {
		    mainDiameter         = GetPropertyAsDouble("MAIN_DIAMETER", true);
		    length               = GetPropertyAsDouble("LENGTH", true);
		    frameDiameter        = GetPropertyAsDouble("FRAME_DIAMETER", true);
		    stripThickness       = GetPropertyAsDouble("STRIP_THICKNESS", true);
		    numStrips            = GetPropertyAsInt("NUMBER_OF_STRIPS", true);

		    // FACE_DIAMETER always mirrors MAIN_DIAMETER, whatever value was stored before.
		    SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

		    // The frame can never be wider than the duct, and the clamped value is also written
		    // back so the stored property matches what is drawn.
		    if ( frameDiameter > mainDiameter )
		    {
			    frameDiameter = mainDiameter;

			    SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
		    }

		    // Thicknesses below the grille minimum are raised to it; only the local value changes,
		    // not the STRIP_THICKNESS property.
		    if ( stripThickness < HvacUtil.GetGrilleMinValue(1.0) )
			    stripThickness = HvacUtil.GetGrilleMinValue(1.0);

		    double sqrt2 = Math.Sqrt(2.0);

		    innerOffset = 0.05 * mainDiameter;
		    // side * sqrt2 is the diagonal of a square with that side, so this square fits inside
		    // a circle of 0.9 * mainDiameter; for mainDiameter 400, side is 360 / 1.4142 ≈ 254.56.
		    side        = 0.9  * mainDiameter / sqrt2;

		    if ( side < HvacUtil.GetGrilleMinValue(100.0 / sqrt2) )
			    side = HvacUtil.GetGrilleMinValue(100.0 / sqrt2);

		    // The largest square that fits in the full diameter has side mainDiameter / sqrt2,
		    // about 282.84 for a diameter of 400.
		    double diagonal = mainDiameter / sqrt2;

		    // If the minimum-size floor pushed side past the inscribed square, side is capped
		    // there and no inset remains; otherwise the inset is half the gap between the diameter
		    // and the square's diagonal, e.g. 0.5 * (400 − 360) = 20.
		    if ( side > diagonal )
		    {
			    side        = diagonal;
			    innerOffset = 0.0;
		    }
		    else
			    innerOffset = 0.5 * (mainDiameter - side * sqrt2);
            // Defaults apply only when both the strip count and the thickness are zero: 10 strips
            // of 0.125 * side / 10, about 3.18 for side 254.56.
            if ( numStrips == 0 && stripThickness == 0.0 )
            {
                numStrips      = 10;
                stripThickness = 0.125 * side / numStrips;
            }
        }

        /// <summary>
        /// Returns an empty list for a diameter of 0.0001 or less. Otherwise it builds the body
        /// with GrilleCylinderSide at the origin with height length + mainDiameter / 2, then adds
        /// the cover at y = length + mainDiameter / 2, the same point where Setup places the run
        /// port.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> eeList = new List<ElementHolder>();
            if (mainDiameter <= 0.0001)
                return eeList;

            // If either builder throws, the elements already added are kept and still get 3D
            // symbology.
            try
            {
                DPoint3d ptO = DPoint3d.Zero;
                DVector3d axisA = DVector3d.FromXYZ(-1.0, 0.0, 0.0);

                GrilleCylinderSide gcs = new GrilleCylinderSide(mainDiameter, frameDiameter,
                    length + (mainDiameter / 2.0), DVector3d.Zero, ptO, axisA, 0.0);

                eeList.AddRange(gcs.Create3DElements());

                axisA = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                ptO = DPoint3d.FromXYZ(0.0, length + (mainDiameter / 2.0), 0.0);

                DrawRoundCoverRectSlots rr = new DrawRoundCoverRectSlots(innerOffset,
                    mainDiameter, frameDiameter, numStrips, stripThickness, ptO, axisA);

                eeList.AddRange(rr.Create3DElements());
            }
            catch (Exception)
            {
            }

            if (eeList != null)
                this.SetTypeAndSymbology(ref eeList, BMdGraphicsType.Graphics3D);
            return eeList;
        }

        /// <summary>
        /// Draws from the first port in _ports, the main port at the origin, along +Y by length +
        /// mainDiameter / 2, so it ends at the run port; this relies on Setup having placed the
        /// ports.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> eList = new List<ElementHolder>();

            DPoint3d ptEnd = _ports[0].Location;
            ptEnd.Y += length + (mainDiameter / 2);
            eList.Add(_app.CreateLineElement(_ports[0].Location, ptEnd));
            if (eList != null)
                this.SetTypeAndSymbology(ref eList, BMdGraphicsType.CenterLine);
            return eList;
        }


        /// <summary>
        /// Ports are added in this order, main then run, with IDs 1 and 2; createCenterLine indexes
        /// _ports[0] and Setup looks them up by these IDs.
        /// </summary>
        public HvacRoundRectangularSlotGrilleSide()
            : base()
        {
            // Initialize the ports of this fitting
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_PLAIN_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        // Function to create Hvac fitting 3D and 1D elements
        
        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list on every call keeps repeated calls from adding duplicate geometry.
            _elements = new List<ElementHolder>();

            // Any exception inside stops the remaining steps, and whatever was added to _elements
            // so far is returned.
            try
            {
                // Get properties
                Setup();

                // Create the fitting shape
                List<ElementHolder> hList = create3DProfile();
                if (hList != null)
                    _elements.AddRange(hList);

                // Create insulation 
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                // Create EndPreparations

                _elements.AddRange(CreateHvacEndPreps());
                // The center line is added last, after the shape and end preparations.
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }
       
        // Read the properties and set the port location/orientation/direction
        public override void Setup()
        {
            // base.Setup runs before the sizes are read, and the ports are positioned only after
            // setFittingDefaults has filled them.
            base.Setup();
            setFittingDefaults();

            // Set the end point and direction for port
            mainPort = (BMEndPrepHelper.GetPortByID(_ports, 1)) as RoundGasPort;
            runPort = (BMEndPrepHelper.GetPortByID(_ports, 2)) as RoundGasPort;
            if (mainPort != null)
            {
                // Main port at the origin points along −Y and run port at (0, length +
                // mainDiameter / 2, 0) points along +Y; for length 100 and diameter 400 the run
                // port sits at y = 300.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = mainDiameter;
                mainPort.isFixedEndprep = true;
            }

            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(0, length + (mainDiameter / 2), 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = mainDiameter;
                runPort.isFixedEndprep = true;
            }
            //Placement Points
            _placementPoints.Clear();
            // The foreach casts every entry to RoundGasPort, so any other port type in _ports
            // throws InvalidCastException.
            foreach (RoundGasPort eachPort in _ports)
            {
                PlacementPoint placementPoint = new PlacementPoint(eachPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }

        /// <summary>
        /// Returns an empty list, so the insulation step in Create3DElements adds nothing even when
        /// _insulationThickness is set.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }
    }

/// <summary>
/// This class inherits from the HVACComponent class and implements Create3DElements() 
/// to create Single Round Slot Grille End.
/// </summary>
    public class HvacRoundSlotGrilleEnd : HvacComponent
    {
        /// <summary>
        /// Sizes filled by setFittingDefaults; this end grille has a single port and no derived
        /// inset values.
        /// </summary>
        double mainDiameter;
        double length;
        double frameDiameter;
        double stripThickness;
        int numStrips;
        
        RoundGasPort mainPort;

	    private void setFittingDefaults()
	    {
		    mainDiameter         = GetPropertyAsDouble("MAIN_DIAMETER", true);
		    length               = GetPropertyAsDouble("LENGTH", true);
		    frameDiameter        = GetPropertyAsDouble("FRAME_DIAMETER", true);
		    stripThickness       = GetPropertyAsDouble("STRIP_THICKNESS", true);
		    numStrips            = GetPropertyAsInt("NUMBER_OF_STRIPS", true);

		    SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

		    // Clamps the frame to the duct diameter and writes that back to FRAME_DIAMETER.
		    if ( frameDiameter > mainDiameter )
		    {
			    frameDiameter = mainDiameter;
			    SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
		    }

		    if ( stripThickness < HvacUtil.GetGrilleMinValue(1.0) )
			    stripThickness = HvacUtil.GetGrilleMinValue(1.0);

		    if ( frameDiameter > mainDiameter )
		    {
			    frameDiameter = 0.9 * mainDiameter;
			    SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
		    }

		    // The minimum-frame floor changes only the local value; FRAME_DIAMETER keeps its
		    // stored value.
		    if ( frameDiameter < HvacUtil.GetGrilleMinValue(90.0) )
			    frameDiameter = HvacUtil.GetGrilleMinValue(90.0);

		    // Here the default thickness comes from frameDiameter: a 360 frame gives 0.125 * 360 /
		    // 10 = 4.5.
		    if ( numStrips == 0 && stripThickness == 0.0 )
		    {
			    numStrips      = 10;
			    stripThickness = 0.125 * frameDiameter / numStrips;
		    }
	    }

        /// <summary>
        /// Builds a GrilleCylinderEnd of height length at the origin, then a round-slot cover at
        /// (length, 0, 0). The same all-zero axis vector is passed to both builders.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> eeList = new List<ElementHolder>();
            if (mainDiameter <= 0.0001)
                return eeList;

            try
            {
                DPoint3d ptO = DPoint3d.Zero;
                DVector3d axisA = DVector3d.FromXYZ(0.0, 0.0, 0.0);

                GrilleCylinderEnd gcs = new GrilleCylinderEnd(mainDiameter, frameDiameter,
                    length, DVector3d.Zero, ptO, axisA, 0.0);

                eeList.AddRange(gcs.Create3DElements());

                // The vector (length, 0, 0) is cast to a point, giving the cover origin at the far
                // end of the body.
                ptO = (DPoint3d)DVector3d.FromXYZ(length, 0.0, 0.0);

                DrawRoundCoverRoundSlots rr = new DrawRoundCoverRoundSlots(mainDiameter, frameDiameter,
                    numStrips, stripThickness, ptO, axisA);

                eeList.AddRange(rr.Create3DElements());
            }
            catch (Exception)
            {
            }

            if (eeList != null)
                this.SetTypeAndSymbology(ref eeList, BMdGraphicsType.Graphics3D);
            return eeList;
        }

        /// <summary>
        /// The center line runs from the single port along +X by length, matching the cover
        /// position used in create3DProfile.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> eList = new List<ElementHolder>();

            DPoint3d ptEnd = _ports[0].Location;
            ptEnd.X += length;
            eList.Add(_app.CreateLineElement(_ports[0].Location, ptEnd));
            if (eList != null)
                this.SetTypeAndSymbology(ref eList, BMdGraphicsType.CenterLine);
            return eList;
        }

        /// <summary>
        /// Only one port is registered, and unlike the side grilles no end-preparation values are
        /// set here.
        /// </summary>
        public HvacRoundSlotGrilleEnd()
            : base()
        {
            // Initialize the ports of this fitting
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
        }

        // Function to create Hvac fitting 3D and 1D elements
        
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();

            try
            {
                // Get properties
                Setup();

                // Create the fitting shape
                List<ElementHolder> hList = create3DProfile();
                if (hList != null)
                    _elements.AddRange(hList);

                // Create insulation 
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                // Create EndPreparations
                _elements.AddRange(CreateHvacEndPreps());
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        // Read the properties and set the port location/orientation/direction
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            // Set the end point and direction for port
            mainPort = (BMEndPrepHelper.GetPortByID(_ports, 1)) as RoundGasPort;
            
            // The port sits at the origin facing −X, opposite to the +X direction the body extends
            // in.
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = mainDiameter;
            }

            //Placement Points
            _placementPoints.Clear();
            // Exactly one placement point is created, from mainPort.
            PlacementPoint placementPoint = new PlacementPoint(mainPort);
            placementPoint.IsPort = true;
            _placementPoints.Add(placementPoint);
        }

        /// <summary>
        /// Returns an empty list, so the insulation step adds nothing.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }
    }


    /// <summary>
    /// This class inherits from the HVACComponent class and implements Create3DElements() 
    /// to create Single Round Slot Grille Side.
    /// </summary>
    public class HvacRoundSlotGrilleSide : HvacComponent
    {
        /// <summary>
        /// Sizes filled by setFittingDefaults and read by port placement, profile and center line;
        /// unlike the rectangular-slot grille there is no side or inset.
        /// </summary>
        double mainDiameter;
        double length;
        double frameDiameter;
        double stripThickness;
        int numStrips;

        RoundGasPort mainPort;
        RoundGasPort runPort;
        private void setFittingDefaults()
        {
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            length = GetPropertyAsDouble("LENGTH", true);
            frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            stripThickness = GetPropertyAsDouble("STRIP_THICKNESS", true);
            numStrips = GetPropertyAsInt("NUMBER_OF_STRIPS", true);

            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // Clamps the frame to the duct and stores it back to FRAME_DIAMETER.
            if (frameDiameter > mainDiameter)
            {
                frameDiameter = mainDiameter;

                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
            }

            if (stripThickness < HvacUtil.GetGrilleMinValue(1.0))
                stripThickness = HvacUtil.GetGrilleMinValue(1.0);

            if (frameDiameter > mainDiameter)
            {
                frameDiameter = 0.9 * mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
            }

            // The minimum-frame floor is applied locally only and is not written back.
            if (frameDiameter < HvacUtil.GetGrilleMinValue(90.0))
                frameDiameter = HvacUtil.GetGrilleMinValue(90.0);

            // Defaults to 10 strips with thickness 0.125 * frameDiameter / 10 when both values are
            // zero.
            if (numStrips == 0 && stripThickness == 0.0)
            {
                numStrips = 10;
                stripThickness = 0.125 * frameDiameter / numStrips;
            }
        }
        /// <summary>
        /// The body matches the rectangular-slot side grille, with height length + mainDiameter / 2
        /// along the −X axis argument. An empty list is returned for a diameter of 0.0001 or less.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> eeList = new List<ElementHolder>();
            if (mainDiameter <= 0.0001)
                return eeList;

            try
            {
                DPoint3d ptO = DPoint3d.Zero;
                DVector3d axisA = DVector3d.FromXYZ(-1.0, 0.0, 0.0);

                GrilleCylinderSide gcs = new GrilleCylinderSide(mainDiameter, frameDiameter,
                    length + (mainDiameter / 2.0), DVector3d.Zero, ptO, axisA, 0.0);

                eeList.AddRange(gcs.Create3DElements());

                axisA = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                ptO = DPoint3d.FromXYZ(0.0, length + (mainDiameter / 2.0), 0.0);

                // The cover uses round slots sized by frameDiameter and takes no inset, unlike
                // DrawRoundCoverRectSlots.
                DrawRoundCoverRoundSlots rr = new DrawRoundCoverRoundSlots(mainDiameter, frameDiameter, 
                    numStrips, stripThickness, ptO, axisA);

                eeList.AddRange(rr.Create3DElements());
            }
            catch (Exception)
            {
            }

            if (eeList != null)
                this.SetTypeAndSymbology(ref eeList, BMdGraphicsType.Graphics3D);
            return eeList;
        }

        /// <summary>
        /// Runs from the main port along +Y to the run port location; it needs Setup to have run
        /// first.
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> eList = new List<ElementHolder>();

            DPoint3d ptEnd = _ports[0].Location;
            ptEnd.Y += length + (mainDiameter / 2);
            eList.Add(_app.CreateLineElement(_ports[0].Location, ptEnd));
            if (eList != null)
                this.SetTypeAndSymbology(ref eList, BMdGraphicsType.CenterLine);
            return eList;
        }


        /// <summary>
        /// Main and run ports get IDs 1 and 2 in that order; both Setup and createCenterLine rely
        /// on this order and these IDs.
        /// </summary>
        public HvacRoundSlotGrilleSide()
            : base()
        {
            // Initialize the ports of this fitting
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_PLAIN_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
            runPort.isFixedEndprep = true;
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        // Function to create Hvac fitting 3D and 1D elements

        public override List<ElementHolder> Create3DElements()
        {
            // The list is reset on each call, then filled as Setup, profile, insulation, end
            // preparations and center line in that order.
            _elements = new List<ElementHolder>();

            try
            {
                // Get properties
                Setup();

                // Create the fitting shape
                List<ElementHolder> hList = create3DProfile();
                if (hList != null)
                    _elements.AddRange(hList);

                // Create insulation 
                if (_insulationThickness > 0.001)
                    _elements.AddRange(CreateInsulation());

                // Create EndPreparations

                _elements.AddRange(CreateHvacEndPreps());
                _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        // Read the properties and set the port location/orientation/direction
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            // Set the end point and direction for port
            mainPort = (BMEndPrepHelper.GetPortByID(_ports, 1)) as RoundGasPort;
            // The as cast leaves a port null if it is not a RoundGasPort, and the placement blocks
            // below then skip it.
            runPort = (BMEndPrepHelper.GetPortByID(_ports, 2)) as RoundGasPort;
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Diameter = mainDiameter;
                mainPort.isFixedEndprep = true;
            }

            if (runPort != null)
            {
                // The run port is at (0, length + mainDiameter / 2, 0), where create3DProfile puts
                // the cover.
                runPort.Location = DPoint3d.FromXYZ(0, length + (mainDiameter / 2), 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = mainDiameter;
                runPort.isFixedEndprep = true;
            }
            //Placement Points
            _placementPoints.Clear();
            // One port placement point is made for each entry in _ports.
            foreach (RoundGasPort eachPort in _ports)
            {
                PlacementPoint placementPoint = new PlacementPoint(eachPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }

        /// <summary>
        /// Returns an empty list, so the insulation step adds nothing.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            return new List<ElementHolder>();
        }
    }
}
