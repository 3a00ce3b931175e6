using System.Collections.Generic;

using Bentley.MicroStation;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// A simple 90 degree tee used as little more than a marker or an
    /// end cap with an implied pipe size.
    /// </summary>
    public class InspectionTee : TwoPortPipingComponent
    {
        /// <summary>
        /// The branch is held in fields here rather than as a port, because this is a two-port
        /// component. Setup fills these fields and the draw class reads them.
        /// </summary>
        protected double branchLength;
        protected double branchPortDiameter;
        protected double socketDepth;

        #region Constructor / Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public InspectionTee()
        { } // InspectionTee

        #endregion // Constructor / Destructor

        #region IBMechComponent Members

        /// <summary>
        /// Generates the 3d elements for this component
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            // Setup must run before the lengths are shortened below, because it reloads them from
            // the properties.
            Setup();

            //Inlet is always on the left
            double mainEndPrepLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            double runEndPrepLength = BMEndPrepHelper.GetEndPrepLength(runPort);

            // Since the port location is on the end of the female prep need to 
            // offset by endprep length
            DPoint3d endWidthOrigin = DPoint3d.FromXYZ(mainEndPrepLength, 0, 0);

            // Need to adjust the length of the base tee to accommodate pickup of
            // male and female parts so that  end prep is added back in on later.
            _mainLength = _mainLength - mainEndPrepLength;
            // The length fields themselves are reduced, so the center point below uses the
            // shortened main length. For example, main 5 with an end prep of 1 puts the center at
            // x = 4.
            _runLength = _runLength - runEndPrepLength;

            InspectionTeeDraw drawGeometry =
                new InspectionTeeDraw(mainPort, runPort, branchPortDiameter, _mainLength,
                _runLength, branchLength, socketDepth, mainEndPrepLength, endWidthOrigin,
                DVector3d.FromXYZ(1, 0, 0));

            List<ElementHolder> drawingElements = drawGeometry.Create3DElements();

            if (null != drawingElements)
            {
                elements.AddRange(drawingElements);
            }

            // Insulation is only built when the thickness is above 0.001.
            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulationElemnts = drawGeometry.CreateInsulation(insulationThickness);

                elements.AddRange(insulationElemnts);
            }

            AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0.0, 0.0));

            // Adjust geometry in case main is female
            AdjustGeometryForFemaleEndPreps(mainPort);

            CreateEndPreps();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                BMSymbolBasisType.BMSYMBOLBASIS_FLOW, this._bmECObject);

            return elements;
        } // Create3DElements

        public override List<ElementHolder> CreateKeyPoints()
        {
            return null;
        } // CreateKeyPoints

        public override void Setup()
        {
            base.Setup();

            double designLengthCenterToMain = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_OUTLET_END);
            double designLengthCenterToRun = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_RUN_END);
            // The branch length and branch size are read as plain values, because there is no
            // branch port to carry them.
            branchLength = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_BRANCH_END);
            branchPortDiameter = _bmECObject.GetDoubleValue(BMConstants.NOMINAL_DIAMETER_BRANCH_END);
            socketDepth = _bmECObject.GetDoubleValue(BMConstants.SOCKET_DEPTH_BRANCH_END);

            if (designLengthCenterToRun == 0)
            {
                designLengthCenterToRun = designLengthCenterToMain;
            }

            // A zero branch length falls back to the main length.
            if (branchLength == 0)
            {
                branchLength = designLengthCenterToMain;
            }

            // LENGTH is written only on a writable instance, as main plus run.
            if (!_bmECObject.Instance.IsReadOnly)
            {
                _bmECObject.SetDoubleValue(BMConstants.LENGTH, designLengthCenterToRun + designLengthCenterToMain);
            }

            // The branch length is passed as 0 because only main and run ports exist. The branch
            // geometry uses the branchLength field instead.
            portInitializationSetup(designLengthCenterToMain, designLengthCenterToRun, 0);

            DPoint3d center = DPoint3d.Zero;

            // _mainLength here has not yet had the end prep subtracted, because Create3DElements
            // only subtracts it after Setup returns.
            center.X = _mainLength;

            // Both placement points are marked as non-ports. The first is the tee center, and the
            // second reuses that X with Z set to branchLength.
            PlacementPoint ppt = new PlacementPoint(center);
            ppt.IsPort = false;
            _placementPoints.Add(ppt);

            center.Z = branchLength;

            PlacementPoint branch = new PlacementPoint(center);
            branch.IsPort = false;
            _placementPoints.Add(branch);
        } // Setup

        #endregion // IBMechComponent Members
    } // class InspectionTee
} // namespace
