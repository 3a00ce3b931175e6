/*
 * Builds the geometry and two ports of a rectangular mesh grille mounted on the side of a duct
 * box. A main port at the origin faces -Y, and a run port faces +Y at Y = length + mainPortOffset,
 * which is also where the mesh is drawn. Create3DElements calls Setup, which reads the properties
 * through setFittingDefaults and then places both ports by ID and rebuilds their placement points,
 * before the body, mesh, insulation, end preparations and optional centerline are drawn.
 * setFittingDefaults computes the frame, inside sizes and port offset from the properties and
 * writes clamped spacings back.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents {
   public class HvacRectangularMeshGrilleSide : HvacComponent {
      private double mainWidth;
      private double mainHeight;
      /// <summary>
      /// WIDTH_OFFSET selects which box dimension sets the port offset; only the exact value 1
      /// selects BOX_WIDTH.
      /// </summary>
      private double widthOffset;
      private double ductWidth;
      private double ductHeight;
      private double length;
      private double frameWidth;
      private double horizontalAngle;
      private double horizontalSpacing;
      private double verticalAngle;
      private double verticalSpacing;
      private string connectionType;
      private double insideWidth;
      private double insideHeight;
      private double frameHeight;
      /// <summary>
      /// Half of the chosen box dimension; it sets the Y position of both the run port and the
      /// mesh.
      /// </summary>
      private double mainPortOffset;
      private double frameSideOffset;
      private double frameTopOffset;
      private RectangularGasPort mainPort;
      private RectangularGasPort runPort;

      /// <summary>
      /// Both ports start with a fixed HVAC_FLANGE_END end preparation of zero length and size, and
      /// Setup later finds them again by ID 1 and ID 2.
      /// </summary>
      public HvacRectangularMeshGrilleSide() {
         mainPort = new RectangularGasPort();
         mainPort.ID = 1;
         mainPort.Name = "MAIN_PORT";
         mainPort.EndPreparation = "HVAC_FLANGE_END";
         mainPort.EndPreparationLength = 0;
         mainPort.EndPreparationSize = 0;
         mainPort.isFixedEndprep = true;
         runPort = new RectangularGasPort();
         runPort.ID = 2;
         runPort.Name = "RUN_PORT";
         runPort.EndPreparation = "HVAC_FLANGE_END";
         runPort.EndPreparationLength = 0;
         runPort.EndPreparationSize = 0;
         runPort.isFixedEndprep = true;

         _ports.Add(mainPort);
         _ports.Add(runPort);
      }

      /// <summary>
      /// Put all the code that initializes properties, ports, and connections here
      /// because this method gets called anytime properties changes.
      /// </summary>
      private void setFittingDefaults() {
         mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
         mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
         length = GetPropertyAsDouble("LENGTH", true);
         frameWidth = GetPropertyAsDouble("FRAME_WIDTH", true);
         horizontalAngle = GetPropertyAsDouble("HORIZONTAL_ANGLE", true);
         horizontalSpacing = GetPropertyAsDouble("HORIZONTAL_SPACING", true);
         verticalAngle = GetPropertyAsDouble("VERTICAL_ANGLE", true);
         verticalSpacing = GetPropertyAsDouble("VERTICAL_SPACING", true);
         widthOffset = GetPropertyAsDouble("WIDTH_OFFSET", true);
         connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
         //FOR box dimentions
         ductWidth = GetPropertyAsDouble("BOX_WIDTH", true);
         // The box dimensions are only read here and feed mainPortOffset.
         ductHeight = GetPropertyAsDouble("BOX_DEPTH", true);

         frameSideOffset = frameWidth;
         frameTopOffset = frameWidth;
         //Mesh Length for Connection Type FLUSH =0.001
         if (connectionType == "FLUSH") {
            _bmECObject.SetDoubleValue("LENGTH", 0.001);
            length = 0.001;
         }
         //width FLANGE_IN
         if ((connectionType == "FLANGE_IN")
            || (connectionType == "FLUSH")) {

            // For main 400 x 300 and FRAME_WIDTH 25, FLANGE_IN or FLUSH gives a 350 x 250 frame
            // and FLANGE_OUT gives 450 x 350. Other types keep FRAME_WIDTH and the previous
            // frameHeight.
            frameWidth = mainWidth - (2 * frameSideOffset);
            frameHeight = mainHeight - (2 * frameTopOffset);
         } //width FLANGE_In

         else if (connectionType == "FLANGE_OUT") {
            frameWidth = mainWidth + (2 * frameSideOffset);
            frameHeight = mainHeight + (2 * frameTopOffset);
         }

         // With BOX_WIDTH 600, BOX_DEPTH 400 and WIDTH_OFFSET 1 the offset is 300, and with any
         // other value it is 200.
         if (widthOffset == 1) {
            mainPortOffset = ductWidth / 2;
         }
         else {
            mainPortOffset = ductHeight / 2;
         }
         if (connectionType == "FLANGE_OUT") {
            insideWidth = mainWidth;
            insideHeight = mainHeight;
         }
         else {
            insideWidth = frameWidth;
            insideHeight = frameHeight;
         }
         //Check if horizontal and vertical spaces are zero
         if (horizontalSpacing < HvacUtil.GetGrilleMinValue(1)) {
            horizontalSpacing = HvacUtil.GetGrilleMinValue(1);
            SetPropertyAsDouble("HORIZONTAL_SPACING", horizontalSpacing, true);
         }

         if (verticalSpacing < HvacUtil.GetGrilleMinValue(1)) {
            verticalSpacing = HvacUtil.GetGrilleMinValue(1);
            SetPropertyAsDouble("VERTICAL_SPACING", verticalSpacing, true);
         }
      } //SetFittingDefaults

      #region geometry

      private List<ElementHolder> create3DProfile() {
         List<ElementHolder> elements = new List<ElementHolder>();
         try {
            //Create Main
            DPoint3d origin = DPoint3d.Zero;
            DVector3d axis = DVector3d.FromXYZ(-1, 0, 0);

            // The body takes the port offset as well as the main and frame sizes, and it is built
            // along -X from the origin.
            GrilleCubeSide mainCube = new GrilleCubeSide(
              mainWidth, mainHeight, mainPortOffset, frameWidth
              , frameHeight, length, DVector3d.Zero, DPoint3d.Zero, axis, 0.0);
            elements.AddRange(mainCube.Create3DElements());

            axis = DVector3d.FromXYZ(0, -1, 0);
            // Add the grille
            origin = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
            DrawRectCoverMesh grilleMesh = new DrawRectCoverMesh(insideWidth, insideHeight, horizontalSpacing, verticalSpacing, horizontalAngle, verticalAngle, origin, axis);
            elements.AddRange(grilleMesh.Create3DElements());
         } catch (Exception) { }
         // An exception in the geometry steps is swallowed, so whatever was built is still typed
         // as Main graphics and returned.
         if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Main);

         // Place the proper profile based on inputs
         return elements;
      }

      private List<ElementHolder> createCenterLine() {
         List<ElementHolder> elements = new List<ElementHolder>();

         // The line starts at the main port and runs along +X over the body length.
         DPoint3d start = _ports[0].Location;
         DPoint3d end = start;
         end.X = end.X + length;

         // Add Main Line
         elements.Add(_app.CreateLineElement(_ports[0].Location, end));

         if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Centerline);

         return elements;
      }
      

      public override List<ElementHolder> Create3DElements() {
         // The list is replaced on each call, so Setup and all geometry are recomputed from the
         // current properties.
         _elements = new List<ElementHolder>();

         try {
            Setup();
            // Create the main body.
            List<ElementHolder> main3DProfile = create3DProfile();
            if (main3DProfile != null) _elements.AddRange(main3DProfile);

            // CreateInsulation here returns an empty list, so this step adds nothing.
            if (_insulationThickness > 0.001) {
               _elements.AddRange(CreateInsulation());
            }

            // Create physical end snippets
            _elements.AddRange(CreateHvacEndPreps());

            if (_addcenterline) {
               _elements.AddRange(createCenterLine());
            }
         } catch (Exception) { }

         return _elements;
      }

      #endregion

      public override void Setup() {
         base.Setup();

         setFittingDefaults();
         // Ports are looked up by ID, so a port missing from _ports or of another type is skipped
         // rather than repositioned.
         mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
         runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RectangularGasPort;

         if (mainPort != null) {
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
            mainPort.Width = mainWidth;
            mainPort.Height = mainHeight;
            mainPort.isFixedEndprep = true;
         }

         if (runPort != null) {
            // The run port is placed opposite the main port, one body length plus the box
            // half-dimension away along +Y.
            runPort.Location = DPoint3d.FromXYZ(0, length + mainPortOffset, 0);
            runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
            runPort.Width = mainWidth;
            runPort.Height = mainHeight;
            runPort.isFixedEndprep = true;
         }

         // Update placement points coz some placement points are different
         _placementPoints.Clear();
         // The loop casts each entry to RectangularGasPort, so every port in _ports is expected to
         // be rectangular.
         foreach (RectangularGasPort port in _ports) {
            PlacementPoint pp = new PlacementPoint(port);
            pp.IsPort = true;
            _placementPoints.Add(pp);
         }

      }

      /// <summary>
      /// Use this to define insulation for main body.
      /// </summary>      
      /// <returns></returns>
      public override List<ElementHolder> CreateInsulation() {
         List<ElementHolder> insulation = new List<ElementHolder>();

         return insulation;
      }
   }
}
