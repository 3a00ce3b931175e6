/*
 * Builds the geometry and the single connection port of a rectangular mesh grille that closes the
 * end of a duct run, measured along +X from a port at the origin. Create3DElements drives each
 * rebuild: Setup re-reads the component properties through setFittingDefaults and rebuilds the
 * port and its placement point, then create3DProfile, insulation, end preparations and an optional
 * centerline add their elements. setFittingDefaults derives the frame, inside and spacing values
 * and writes some of them back to the properties, so it has to run before any geometry is drawn.
 * The port held in _ports switches between a rectangular and a round port according to
 * CONNECTION_PROFILE.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents {
   public class HvacRectangularMeshGrilleEnd : HvacComponent {
      private double mainWidth;
      private double mainHeight;
      private double length;
      private double frameWidth;
      private double horizontalAngle;
      private double horizontalSpacing;
      private double verticalAngle;
      private double verticalSpacing;
      /// <summary>
      /// Opening the mesh is drawn into; it is the main size for FLANGE_OUT and the derived frame
      /// size for every other connection type.
      /// </summary>
      private double insideWidth;
      private double insideHeight;
      private double frameHeight;
      /// <summary>
      /// Both offsets are set from FRAME_WIDTH and used as the border on each side when the frame
      /// size is derived.
      /// </summary>
      private double frameSideOffset;
      private double frameTopOffset;
      private double connectionDiameter;
      private double connectionLength;
      private string connectionProfile;
      private string connectionType;
      /// <summary>
      /// At most one of these two is non-null after Setup, and that one is the entry in _ports.
      /// </summary>
      private RectangularGasPort mainPort_rect;
      private RoundGasPort mainPort_round;

      /// <summary>
      /// Starts with a rectangular port in _ports, so _ports[0] exists when Setup first assigns to
      /// it.
      /// </summary>
      public HvacRectangularMeshGrilleEnd() {
         mainPort_round = null;
         mainPort_rect = new RectangularGasPort();
         mainPort_rect.ID = 1;
         mainPort_rect.Name = "MAIN_PORT";
         _ports.Add(mainPort_rect);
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
         connectionDiameter = GetPropertyAsDouble("CONNECTION_DIAMETER", true);
         // Clamps only when the diameter exceeds both sides, and then uses the smaller side; width
         // 400, height 300 and diameter 500 give 300, while a diameter of 350 is kept because it
         // does not exceed the width.
         if(connectionDiameter > mainHeight && connectionDiameter > mainWidth){ //CONNECTION_DIAMETER can not be greater than MAIN_HEIGHT & MAIN_WIDTH
            connectionDiameter = (mainWidth - mainHeight) >= 0 ? mainHeight : mainWidth;
         }
         connectionLength = GetPropertyAsDouble("CONNECTION_LENGTH", true);
         connectionProfile = GetPropertyAsString("CONNECTION_PROFILE", true);
         connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
         // A rectangular connection has no round collar, so its diameter and length are zeroed and
         // the grille and the cylinder then start at the end of the body.
         if (connectionProfile.Equals("RECTANGULAR")) {
            connectionLength = connectionDiameter = 0.0;
         }
         SetPropertyAsDouble("BOX_WIDTH", mainWidth, true);
         SetPropertyAsDouble("BOX_DEPTH", mainHeight, true);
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

            // The frame shrinks by one offset per side; main 400 x 300 with FRAME_WIDTH 25 gives
            // 350 x 250, while FLANGE_OUT below gives 450 x 350. Any other type leaves frameWidth
            // at FRAME_WIDTH and frameHeight at its previous value.
            frameWidth = mainWidth - (2 * frameSideOffset);
            frameHeight = mainHeight - (2 * frameTopOffset);
         } //width FLANGE_In

         else if (connectionType == "FLANGE_OUT") {
            frameWidth = mainWidth + (2 * frameSideOffset);
            frameHeight = mainHeight + (2 * frameTopOffset);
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
            DPoint3d origin = DPoint3d.Zero;
            DVector3d axis = DVector3d.Zero;

            // The body is built from both the main and the frame sizes, along with the length and
            // the collar size, which is zero for a rectangular connection.
            GrilleCubeEnd mainCube = new GrilleCubeEnd(
                mainWidth, mainHeight, frameWidth, frameHeight,
                length, DVector3d.Zero, DPoint3d.Zero, DVector3d.Zero, 0.0, connectionDiameter, connectionLength
            );
            elements.AddRange(mainCube.Create3DElements());

            // Add the grille
            origin = DPoint3d.FromXYZ(length + connectionLength, 0, 0);
            // The mesh sits at the far end of the body plus the collar, that is at X = length +
            // connectionLength.
            DrawRectCoverMesh grilleMesh = new DrawRectCoverMesh(insideWidth, insideHeight, horizontalSpacing, verticalSpacing, horizontalAngle, verticalAngle, origin, axis);
            elements.AddRange(grilleMesh.Create3DElements());

            // The collar cylinder is added only while the round port is active, and it runs from
            // the origin along +X.
            if (mainPort_round != null) {
               axis = DVector3d.FromXYZ(1, 0, 0);
               origin = DPoint3d.Zero;
               Cylinder con = new Cylinder(connectionDiameter, connectionDiameter, connectionLength, DVector3d.Zero, origin, axis, 0.0);
               elements.AddRange(con.Create3DElements());
            }
            
         } catch (Exception) { }
         // An exception in the geometry steps is swallowed, so the elements built before it are
         // still typed as Main graphics and returned.
         if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Main);

         // Place the proper profile based on inputs
         return elements;
      }

      private List<ElementHolder> createCenterLine() {
         List<ElementHolder> elements = new List<ElementHolder>();

         // Draws the centerline from the port along +X over the body length; the collar length is
         // not included.
         DPoint3d start = _ports[0].Location;
         DPoint3d end = start;
         end.X = end.X + length;

         // Add Main Line
         elements.Add(_app.CreateLineElement(_ports[0].Location, end));

         if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Centerline);

         return elements;
      }

      public override List<ElementHolder> Create3DElements() {
         // The list is replaced on each call, so earlier output is discarded before Setup
         // recomputes everything.
         _elements = new List<ElementHolder>();

         try {
            Setup();

            // Create the main body.
            List<ElementHolder> main3DProfile = create3DProfile();
            if (main3DProfile != null) _elements.AddRange(main3DProfile);

            // CreateInsulation here returns an empty list, so this step adds nothing even when the
            // thickness exceeds 0.001.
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

         // Must come after base.Setup and before the branch below, because it loads
         // connectionProfile and the sizes the port uses.
         setFittingDefaults();

         // Since ECProperty UI list for ProfileCode doesn't provide select by position, check the name property
         if (connectionProfile.Equals("RECTANGULAR")) {
            // After a switch from ROUND, the port with ID 1 is a RoundGasPort and the cast yields
            // null, so a new rectangular port is created. A profile other than RECTANGULAR or
            // ROUND leaves both port fields unchanged.
            mainPort_rect = (BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort) ?? new RectangularGasPort();
            mainPort_round = null;
         }
         else if (connectionProfile.Equals("ROUND")) {
            mainPort_round = new RoundGasPort();
            mainPort_rect = null;
         }

         if (mainPort_rect != null) {
            mainPort_rect.ID = 1; // Main Port
            mainPort_rect.Name = "MAIN_PORT";

            // At this point, the Main and Unit width/height properties have default
            // values (even if the user hasn't yet explicitly set them).
            mainPort_rect.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort_rect.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort_rect.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort_rect.Width = mainWidth;
            mainPort_rect.Height = mainHeight;


            // This replaces the entry in slot 0 and relies on _ports holding exactly one port,
            // which both the constructor and the round branch ensure.
            _ports[0] = mainPort_rect;
            mainPort_round = null;
         }
         else if(mainPort_round != null) {
            mainPort_round.ID = 1; // Main Port
            mainPort_round.Name = "MAIN_PORT";
            mainPort_round.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort_round.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort_round.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort_round.Diameter = connectionDiameter;
            // The round port replaces the whole list, and its diameter is the clamped value from
            // setFittingDefaults.
            _ports.Clear();
            _ports.Add(mainPort_round);
            mainPort_rect = null;
         }

         // Update placement points.
         _placementPoints.Clear();
         // Placement points are rebuilt from every current port so that they follow a port swap.
         foreach (GasPort port in _ports) {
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
