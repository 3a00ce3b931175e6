using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
/// <summary>
/// Three-port reducing lateral with a single branch at 45 degrees.
/// </summary>
[ECClass ("ReducingPipingLateralOneRunAndBranch", Flags = ECClassFlags.Custom)]
public class ReducingPipingLateralOneRunAndBranch : ThreePortPipingComponent
    {
    protected double m_angle = 45;

    /*------------------------------------------------------------------------------**//**
    * Setup all the member variables from an ECObject
    * @bsimethod
    +---------------+---------------+---------------+---------------+---------------+------*/
    public override void Setup()
        {
        base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.

        double outletLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
        double runLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_RUN_END");
        double branchLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

        // Port setup gets +45, while the draw class below gets -45.
        portInitializationSetup (outletLength, runLength, branchLength, m_angle);
        }

    /*------------------------------------------------------------------------------**//**
    * Created the 3D elements that represent this component
    * @bsimethod
    +---------------+---------------+---------------+---------------+---------------+------*/
    public override List<ElementHolder> Create3DElements()
        {
        elements = new List<ElementHolder>(); // Clear out the ElementList in case we're being run more than once
        try
            {
            // Setup is not called here. Lengths and ports come from the last Setup, so it must run
            // again after the EC data changes.
            ReducingPipingLateralOneRunAndBranchDraw drawTee = new ReducingPipingLateralOneRunAndBranchDraw (_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, -m_angle);
            // This replaces the cleared list. If the draw returns null, this method can return
            // null.
            elements = drawTee.Create3DElements();

            if (insulationThickness > 0.0)
                elements.AddRange(drawTee.CreateInsulation(insulationThickness));

            AddCenterPoint (DPoint3d.FromXYZ (_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps (mainPort);
            CreateEndPreps();

            // Applied last so the symbology covers the insulation and whatever the center point
            // and end preps added.
            BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
            }
        catch (Exception)
            {
            // Do nothing if error occurs
            }
        return elements;
        }
    }
}
