/*
 * Builds a three-port round tee and, when a hub width and depth are set, a rectangular hub
 * starting at the main end. Create3DElements first calls Setup. Setup reads the center-to-end
 * lengths, using the main length wherever the run or branch length is zero, and also reads the hub
 * width, depth and flat length. It writes LENGTH back when the instance is writable and calls
 * portInitializationSetup. The hub is assembled as one gathered element and added before the
 * RoundTeeDraw body. Insulation, the center point, female end-prep adjustment, end preps and
 * symbology follow in the shared elements list.
 */
using System.Collections.Generic;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// This tee component is perpendicular with the run and branch parallel.
    /// </summary>
    public class PipingTee : ThreePortPipingComponent
    {
        #region Member Data

        // Misc drawing parameters
        private double hubWidth;
        /// <summary>
        /// Read in Setup together with hubWidth; the hub is drawn only when both values are above
        /// zero.
        /// </summary>
        private double hubDepth;
        /// <summary>
        /// Sets how far the hub extends along X, and the depth of the branch cap.
        /// </summary>
        private double flatLength;

        #endregion // Member Data

        #region Constructor / Destructor

        public PipingTee()
        { } // PipingTee

        #endregion // Constructor / Destructor

        #region IBMechComponent Members

        /// <summary>
        /// Generates the 3d elements for this component
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            Setup();
            //Inlet is always on the left
            RoundTeeDraw roundTeeDraw = new RoundTeeDraw(_mainLength, _runLength,
                _branchLength, mainPort, runPort, branchPort);

            List<ElementHolder> drawingElements = roundTeeDraw.Create3DElements();

            //HUB
            if (hubDepth > 0 && hubWidth > 0)
            {
                ElementHolder extrusionHolder;
                DPoint3d[] vertices = new DPoint3d[4];
                // The hub begins on X at the main port's end-prep length.
                double endStartOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);

                // Corners of a hubWidth by hubDepth rectangle centered on the X axis. For example,
                // hubWidth 6, hubDepth 4 and offset 1 give (1,-3,2), (1,3,2), (1,3,-2) and
                // (1,-3,-2).
                vertices[0] = DPoint3d.FromXYZ(endStartOffset, -hubWidth / 2, hubDepth / 2);
                vertices[1] = DPoint3d.FromXYZ(endStartOffset, hubWidth / 2, hubDepth / 2);
                vertices[2] = DPoint3d.FromXYZ(endStartOffset, hubWidth / 2, -hubDepth / 2);
                vertices[3] = DPoint3d.FromXYZ(endStartOffset, -hubWidth / 2, -hubDepth / 2);

                extrusionHolder = _app.CreateShapeElement(vertices, 0);

                // Use a gathered element to customize the 3d end treatments
                BMGatheredElement gatheredElement = _app.CreateGatheredElement();
                gatheredElement.Cursor.Initialize();

                // The three points sit at the start face center, the far face center flatLength
                // along X, and the top edge at the start. They are passed with the profile, which
                // is projected flatLength along plus X.
                DPoint3d[] faceToRemovePt = new DPoint3d[3];
                faceToRemovePt[0] = DPoint3d.FromXYZ(endStartOffset, 0.0, 0.0);
                faceToRemovePt[1] = DPoint3d.FromXYZ(endStartOffset + flatLength, 0.0, 0.0);
                faceToRemovePt[2] = DPoint3d.FromXYZ(endStartOffset, 0.0, hubDepth / 2);

                gatheredElement.AddProjectedSurfaceWithFaceRemoval(extrusionHolder, faceToRemovePt,
                    BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID, BMdComponentType.MAIN, flatLength, DPoint3d.FromXYZ(1, 0, 0));

                BMechEndData bigEndData = new BMechEndData();
                BMechEndData smallEndData = new BMechEndData();

                bigEndData.Width = hubWidth;
                bigEndData.Depth = hubDepth;
                bigEndData.Shape = BMdEndShape.BMD_END_SHAPE_RECTANGULAR;

                smallEndData.Width = mainPort.Diameter;
                smallEndData.Depth = mainPort.Diameter;
                smallEndData.Shape = BMdEndShape.BMD_END_SHAPE_ROUND;

                // Resetting the cursor keeps an earlier location or rotation from carrying over.
                // The run-end cap reuses this reset and only moves the location.
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(endStartOffset, 0.0, 0.0);
                // Main end cap: the hub rectangle minus a circle of the main port's diameter,
                // placed at the hub's start.
                gatheredElement.AddDifference(bigEndData, smallEndData, DPoint3d.Zero, BMdComponentType.MAIN, BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID);

                smallEndData.Width = runPort.Diameter;
                smallEndData.Depth = runPort.Diameter;
                smallEndData.Shape = BMdEndShape.BMD_END_SHAPE_ROUND;

                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(endStartOffset + flatLength, 0.0, 0.0);
                // Run end cap at the far end of the flat length: the same rectangle minus the run
                // port's diameter.
                gatheredElement.AddDifference(bigEndData, smallEndData, DPoint3d.Zero, BMdComponentType.MAIN, BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID);

                bigEndData.Width = hubWidth;
                // The branch cap measures hubWidth by flatLength, matching the size of the hub's
                // top face.
                bigEndData.Depth = flatLength;
                bigEndData.Shape = BMdEndShape.BMD_END_SHAPE_RECTANGULAR;

                smallEndData.Width = branchPort.Diameter;
                smallEndData.Depth = branchPort.Diameter;
                smallEndData.Shape = BMdEndShape.BMD_END_SHAPE_ROUND;

                gatheredElement.Cursor.Initialize();
                // Rotated 90 degrees about the cursor's Y and centered at half the flat length on
                // the hub's top plane, Z equal to hubDepth/2.
                gatheredElement.Cursor.Rotate(BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Y, Angle.DegreesToRadians(90));
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(endStartOffset + flatLength / 2, 0.0, hubDepth / 2);
                gatheredElement.AddDifference(bigEndData, smallEndData, DPoint3d.Zero, BMdComponentType.MAIN, BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID);
                // All hub pieces become one element, added ahead of the tee body.
                elements.Add(gatheredElement.Create());
            }

            if (drawingElements != null)
            {
                elements.AddRange(drawingElements);
            }

            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulationElemnts = roundTeeDraw.CreateInsulation(insulationThickness);

                elements.AddRange(insulationElemnts);
            }

            AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0.0, 0.0));

            // Adjust geometry in case main is female
            AdjustGeometryForFemaleEndPreps(mainPort);

            CreateEndPreps();
            BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1,
                BMSymbolBasisType.BMSYMBOLBASIS_FLOW, this._bmECObject);

            return elements;
        } // Create3DElements

        public override List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }

        public override void Setup()
        {
            base.Setup();

            double designLengthCenterToMain = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_OUTLET_END);
            double designLengthCenterToRun = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_RUN_END);
            double designLengthCenterToBranch = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_BRANCH_END);
            hubWidth = _bmECObject.GetDoubleValue(BMConstants.HUB_WIDTH);
            hubDepth = _bmECObject.GetDoubleValue(BMConstants.HUB_DEPTH);
            flatLength = _bmECObject.GetDoubleValue(BMConstants.FLAT_LENGTH);

            // A zero means unset. Main 8 with run and branch both 0 gives run and branch 8 and
            // LENGTH 16.
            if (designLengthCenterToRun == 0)
            {
                designLengthCenterToRun = designLengthCenterToMain;
            }

            if (designLengthCenterToBranch == 0)
            {
                designLengthCenterToBranch = designLengthCenterToMain;
            }

            if (!_bmECObject.Instance.IsReadOnly)
            {
                _bmECObject.SetDoubleValue(BMConstants.LENGTH, designLengthCenterToRun + designLengthCenterToMain);
            }

            portInitializationSetup(designLengthCenterToMain,
                designLengthCenterToRun, designLengthCenterToBranch);
        }

        #endregion // IBMechComponent Members
    } // class PipingTee
} // namespace
