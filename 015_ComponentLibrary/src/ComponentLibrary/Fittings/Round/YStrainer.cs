using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
/// <summary>
/// Three-port strainer with its branch at -45 degrees. No exceptions are caught here, so they reach
/// the caller.
/// </summary>
[ECClass ("YStrainer", Flags = ECClassFlags.Custom)]
public class YStrainer : ThreePortPipingComponent
    {
    /*--------------------------------------------------------------------------------**//**
    * Created the 3D elements that represent this component
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override List<ElementHolder> Create3DElements()
        {
        elements = new List<ElementHolder>(); // Clear out the ElementList in case we're being run more than once
        Setup(); // Setup or update the internal data for the element from updated values.

        DrawYStrainer drawYStrainer = new DrawYStrainer (_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort);
        List<ElementHolder> retrievedElements = drawYStrainer.Create3DElements();

        if (retrievedElements != null)
            elements.AddRange(retrievedElements);

        if (insulationThickness > 0.001)
            {
            List<ElementHolder> insulationElements = drawYStrainer.CreateInsulation(insulationThickness);
            // Thicknesses at or below 0.001 add no insulation. A null list makes AddRange throw to
            // the caller.
            elements.AddRange(insulationElements);
            }

        AdjustGeometryForFemaleEndPreps(mainPort);
        CreateEndPreps();

        BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
        return (elements);
        }

    /*--------------------------------------------------------------------------------------+
    * This function initializes themember variables needed for creating geometry from the current ECData attached to this element.
    * @bsimethod
    +---------------+---------------+---------------+---------------+---------------+------*/
    public override void Setup()
        {
        base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.
        double outletLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
        double runLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_RUN_END");
        double branchLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

        // If only 1 length is given, set all branches to this length.
        // If no branch or run lengths are given, set them to outlet length value.
        if (runLength == 0)
            runLength = outletLength;
        // Example: outlet 100 with run 0 and branch 0 gives all three legs a length of 100.
        if (branchLength == 0)
            branchLength = outletLength;

        // LENGTH is stored as run plus outlet, for example 100 + 120 = 220. A read-only instance
        // keeps its existing LENGTH.
        if (!_bmECObject.Instance.IsReadOnly)
            _bmECObject.SetDoubleValue ("LENGTH", runLength + outletLength);
        // -45 is passed as the branch angle relative to the run.
        portInitializationSetup (outletLength, runLength, branchLength, -45);
        }
    }
}
