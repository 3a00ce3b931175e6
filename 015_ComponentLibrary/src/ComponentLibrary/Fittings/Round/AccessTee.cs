/*
 * Builds the 3D model of a three-port round tee. Create3DElements first calls Setup. Setup reads
 * the center-to-end design lengths and the run-end port offset from the EC object, and uses the
 * main length wherever the run or branch length is zero. It then writes the total LENGTH back when
 * the instance is writable and passes the lengths to portInitializationSetup. A RoundTeeDraw built
 * from the inherited lengths, the offset and the three ports yields the body and any insulation.
 * The center point, female end-prep adjustment, end preps and symbology are then applied to the
 * shared elements list.
 */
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
    public class AccessTee : ThreePortPipingComponent
    {
        #region Constructor / Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessTee()
        { } // AccessTee

        #endregion // Constructor / Destructor

        #region IBMechComponent Members

        /// <summary>
        /// Generates the 3d elements for this component
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            // Must run before RoundTeeDraw is built, because it loads _portOffset and the port
            // setup that the drawer reads.
            Setup();
            //Inlet is always on the left
            RoundTeeDraw roundTeeDraw = new RoundTeeDraw(_mainLength, _runLength,
                _branchLength, _portOffset, mainPort, runPort, branchPort);

            List<ElementHolder> drawingElements = roundTeeDraw.Create3DElements();

            if (drawingElements != null)
            {
                elements.AddRange(drawingElements);
            }

            // A thickness at or below 0.001, including zero, adds no insulation.
            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulationElemnts = roundTeeDraw.CreateInsulation(insulationThickness);

                elements.AddRange(insulationElemnts);
            }

            // The center point sits on the X axis, at the main length from the origin.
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
            // Callers get null, not an empty list.
            return null;
        } // CreateKeyPoints

        public override void Setup()
        {
            base.Setup();

            double designLengthCenterToMain = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_OUTLET_END);
            double designLengthCenterToRun = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_RUN_END);
            double designLengthCenterToBranch = _bmECObject.GetDoubleValue(BMConstants.DESIGN_LENGTH_CENTER_TO_BRANCH_END);
            _portOffset = _bmECObject.GetDoubleValue(BMConstants.DESIGN_PORT_OFFSET_RUN_END);

            // A zero means unset. With main 6, run 0 and branch 4, run becomes 6, branch stays 4
            // and LENGTH is written as 12.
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
        } // Setup

        #endregion // IBMechComponent Members
    } // class AccessTee
} // namespace
