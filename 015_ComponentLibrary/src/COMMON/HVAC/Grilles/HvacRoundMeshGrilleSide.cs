/*
 * Builds the 3D geometry of a round mesh grille set along a duct run, with a main port and a run
 * port. Setup reads and clamps the grille properties, then places MAIN_PORT at the origin facing
 * -Y. It places RUN_PORT at Y = length + mainDiameter/2 facing +Y, with both ports sized to the
 * main diameter. create3DProfile draws a side cylinder over that same reach and a round cover mesh
 * at the run port's location. createCenterLine spans the two ports. Create3DElements runs Setup
 * before any drawing, and it swallows exceptions, returning whatever was built so far.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacRoundMeshGrilleSide : HvacComponent
    {
        #region Private Fields
        private double mainDiameter;
        private double length;
        private double frameDiameter;
        private double horizontalAngle;
        private double horizontalSpacing;
        private double verticalAngle;
        private double verticalSpacing;

        private RoundGasPort mainPort;
        /// <summary>
        /// Second port. Setup finds it by ID 2 and places it at the far end of the grille reach.
        /// </summary>
        private RoundGasPort runPort;
        #endregion

        #region Public Constructors

        public HvacRoundMeshGrilleSide()
        {
            // Both ports get a fixed plain end prep with zero length and size, and Setup keeps
            // them fixed.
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

        #endregion
        #region Private methods
        private void setFittingDefaults()
        {
            // Each property is read into a field used by the drawing code and port placement.
            // FACE_DIAMETER is mirrored from the main diameter.
            this.mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            this.length = GetPropertyAsDouble("LENGTH", true); //axial length of the grille from the port.
            this.frameDiameter = GetPropertyAsDouble("FRAME_DIAMETER", true);
            this.horizontalAngle = GetPropertyAsDouble("HORIZONTAL_ANGLE", true);
            this.horizontalSpacing = GetPropertyAsDouble("HORIZONTAL_SPACING", true);
            this.verticalAngle = GetPropertyAsDouble("VERTICAL_ANGLE", true);
            this.verticalSpacing = GetPropertyAsDouble("VERTICAL_SPACING", true);
            SetPropertyAsDouble("FACE_DIAMETER", mainDiameter, true);

            // The frame is limited to the duct diameter, and the corrected value is written back
            // to the property.
            if (frameDiameter > mainDiameter)
            {
                frameDiameter = mainDiameter;
                SetPropertyAsDouble("FRAME_DIAMETER", frameDiameter, true);
            }

            // Spacings below GetGrilleMinValue(1) are raised to it and stored, for both
            // directions.
            if (horizontalSpacing < HvacUtil.GetGrilleMinValue(1))
            {
                horizontalSpacing = HvacUtil.GetGrilleMinValue(1);
                SetPropertyAsDouble("HORIZONTAL_SPACING", horizontalSpacing, true);
            }

            if (verticalSpacing < HvacUtil.GetGrilleMinValue(1))
            {
                verticalSpacing = HvacUtil.GetGrilleMinValue(1);
                SetPropertyAsDouble("VERTICAL_SPACING", verticalSpacing, true);
            }
        }

        #endregion

        #region IHvacComponent Members

        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Near-zero diameters yield no geometry at all.
            if (mainDiameter <= 0.0001) //can't have 0 sized element, as it will complain about 0 length array
                return elements;

            try
            {
                //grille cylinder
                DPoint3d origin = DPoint3d.Zero;
                // The cylinder normal is -X, unlike the -Y used for the mesh further down.
                DVector3d normal = DVector3d.FromXYZ(-1, 0, 0);
                // The reach is length plus the duct radius. For example, length 100 and diameter
                // 200 give 200, the same Y at which RUN_PORT is placed.
                GrilleCylinderSide grilleCylinder = new GrilleCylinderSide(mainDiameter, frameDiameter, length + mainDiameter / 2.0,
                    DVector3d.Zero, origin, normal, 0);
                elements.AddRange(grilleCylinder.Create3DElements());

                // The mesh is placed at (0, length + mainDiameter/2, 0), the run port location,
                // and faces back toward the origin.
                normal = DVector3d.FromXYZ(0, -1, 0);
                origin = DPoint3d.FromXYZ(0, length + mainDiameter / 2.0, 0);
                // Zero is passed where the end variant passes the grille length.
                DrawRoundCoverMesh grilleDrawing = new DrawRoundCoverMesh(0, frameDiameter, horizontalSpacing,
                                                                        verticalSpacing, horizontalAngle, verticalAngle, origin, normal);
                elements.AddRange(grilleDrawing.Create3DElements());

            }
            catch (Exception)
            {

            }

            // Symbology is applied even if drawing threw partway through.
            if (elements != null) { SetTypeAndSymbology(ref elements, BMdGraphicsType.Unique_Geometry); }

            return elements;
        }

        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            DPoint3d nextLoc = _ports[0].Location;
            // The centre line runs along +Y over the same reach as the cylinder. It ends exactly
            // at the run port location set in Setup.
            nextLoc.Y += length + mainDiameter / 2.0;
            elements.Add(_app.CreateLineElement(_ports[0].Location, nextLoc));
            if (elements != null) { SetTypeAndSymbology(ref elements, BMdGraphicsType.CenterLine); }
            return elements;
        }

        /// <summary>
        /// Creates geometry of the HVAC component.
        /// </summary>
        /// <returns>an array of ElementHolders. ElementHolder is a wrapper around IElementHandle</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list each call, so repeated generation does not accumulate elements.
            _elements = new List<ElementHolder>();
            try
            {
                // Must come first. Port locations and fields used below are set here.
                Setup();

                // 3D profile of fitting
                List<ElementHolder> profile3D = create3DProfile();
                if (profile3D != null) { _elements.AddRange(profile3D); }

                // HVAC Component insulation elements
                if (_insulationThickness > 0.001)
                {
                    // CreateInsulation is overridden to return an empty list, so nothing is added
                    // here.
                    _elements.AddRange(this.CreateInsulation());
                }

                // Physical connector standard end preps.
                _elements.AddRange(this.CreateHvacEndPreps());

                // center line
                _elements.AddRange(createCenterLine());

            }
            catch (Exception)
            {
            }
            return _elements;
        }
        #endregion

        #region Setup

        /// <summary>
        /// Sets up HVAC component with its properties.
        /// <remarks>Call necessary functions to create centerline elements/placement points and 3d elements/physical connectors.</remarks>
        /// </summary>
        public override void Setup()
        {
            //Prepare basic placement point and collection
            base.Setup();

            // NOTE: Set Defaults - may be different from Dgn...
            setFittingDefaults();

            // Re-create ports using object port binding
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            // Each lookup is null-checked below. A port that is missing, or is not a RoundGasPort,
            // is left where it was.
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;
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
                // For example, length 100 with diameter 200 puts this port at (0, 200, 0).
                runPort.Location = DPoint3d.FromXYZ(0, length + mainDiameter / 2.0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Diameter = mainDiameter;
                runPort.isFixedEndprep = true;
            }

            // Ensure all placement points and line string are placed where they must be according to current properties.
            _placementPoints.Clear();
            PlacementPoint pp1;
            // One placement point is made per port in _ports order, each marked as a port, so with
            // both ports present there are two.
            foreach (RoundGasPort iPort in _ports)
            {
                pp1 = new PlacementPoint(iPort);
                pp1.IsPort = true;
                _placementPoints.Add(pp1);
            }
        }
        #endregion

        #region CreateInsulation
        /// <summary>
        /// Override as there is no insulation
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // This grille has no insulation.
            List<ElementHolder> insulationElements = new List<ElementHolder>();

            return insulationElements;
        }
        #endregion

    }
}
