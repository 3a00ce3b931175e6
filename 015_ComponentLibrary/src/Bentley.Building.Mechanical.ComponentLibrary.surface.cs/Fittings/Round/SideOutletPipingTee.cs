/*
 * Builds the 3D graphics of a tee with a side outlet. Setup reads the three center-to-end lengths,
 * fills unset run and branch lengths from the outlet length, and initializes the ports with the
 * vectors (0, 0, 1) and (0, 1, 0). Create3DElements passes the main, run, branch and branch-run
 * ports, the lengths and (0, 1, 0) to DrawSideOutletTee. It then adds insulation when needed,
 * places a center point, adjusts for female end preps, creates end preps and applies symbology.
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
    public class SideOutletPipingTee : FourPortPipingComponent
    {
        private double mainLength;
        private double runLength;
        private double branchLength;

        public SideOutletPipingTee() { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                // The (0, 1, 0) vector here equals the second vector given to
                // portInitializationSetup in Setup, so the two must change together.
                DrawSideOutletTee TeeObj = new DrawSideOutletTee(mainPort, runPort, branchPort, branchRunPort,
                    mainLength, runLength, branchLength, DVector3d.FromXYZ(0.0, 1.0, 0.0));

                List<ElementHolder> TeeElements = TeeObj.Create3DElements();
                if (TeeElements != null)
                    elements.AddRange(TeeElements);

                if (insulationThickness > 0.001)
                    elements.AddRange(TeeObj.CreateInsulation(insulationThickness));
                                
                // The center point sits on the X axis at _mainLength from the origin, with Y and Z
                // both zero.
                AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0.0, 0.0));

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

            // Values below 0.001 count as unset. Example: outlet 100 with run 0 and branch 0 gives
            // 100 for all three lengths.
            if (runLength < 0.001)
                runLength = mainLength;

            if (branchLength < 0.001)
                branchLength = mainLength;

            portInitializationSetup(mainLength, runLength, branchLength, DVector3d.FromXYZ(0.0, 0.0, 1.0),
                DVector3d.FromXYZ(0.0, 1.0, 0.0));
        }
    }
}
