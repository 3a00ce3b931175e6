/*
 * Builds the 3D graphics of an elbow with a side outlet and three ports. Setup reads the
 * center-to-outlet, center-to-run and center-to-branch lengths, fills unset run and branch lengths
 * from the outlet length, and initializes the three ports. Create3DElements passes the ports, the
 * underscore-prefixed lengths and 90.0 to DrawSideOutletElbow, then adds insulation when needed
 * and places a center point. It finishes by adjusting for female end preps, creating end preps and
 * applying symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeElbowSideOutlet : ThreePortPipingComponent
    {
        private double mainLength;
        private double runLength;
        private double branchLength;

        public PipeElbowSideOutlet()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                DrawSideOutletElbow drawObj = new DrawSideOutletElbow(mainPort, runPort, branchPort, _mainLength, _runLength, 
                    _branchLength, 90.0);

                List<ElementHolder> drawElements = drawObj.Create3DElements();
                if (drawElements != null)
                    elements.AddRange(drawElements);

                if (insulationThickness > 0.001)
                    elements.AddRange(drawObj.CreateInsulation(insulationThickness));
                                
                // The center point sits on the X axis at _mainLength from the origin, with Y and Z
                // both zero.
                AddCenterPoint(DPoint3d.FromXYZ(this._mainLength, 0.0, 0.0));

                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            return elements;
        }

        public override void Setup()
        {
            base.Setup();

            mainLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            runLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            branchLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

            // Values below 0.001 count as unset. Example: outlet 150 with run and branch both 0
            // gives 150 for all three lengths.
            if (runLength < 0.001)
                runLength = mainLength;

            if (branchLength < 0.001)
                branchLength = mainLength;

            // The 90.0 here is the same value given to DrawSideOutletElbow, so the two must be
            // kept equal.
            this.portInitializationSetup(this.mainLength, this.runLength, this.branchLength, 90.0, DVector3d.FromXYZ(0.0, 2.0, 0.0));
        }
    }
}
