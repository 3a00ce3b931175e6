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
/// Two-port strainer with an outlet leg and a run leg. Its centerline runs from the outlet port to
/// a corner point and then on to the run port.
/// </summary>
[ECClass ("AngleStrainer", Flags = ECClassFlags.Custom)]
public class AngleStrainer : TwoPortPipingComponent
    {
    protected double CenterLength;
    protected double RunLength;
    protected double BranchLength;
    protected double BowlDepth;
    protected double TopLength;
    protected double FlnageThickness;

    /*------------------------------------------------------------------------------
    constructor - AngleStrainer
    ------------------------------------------------------------------------------*/
    public AngleStrainer()
        {
        }

    /*--------------------------------------------------------------------------------**//**
    * Created the 3D elements that represent this component
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override List<ElementHolder> Create3DElements()
        {
        elements = new List<ElementHolder>(); // Clear out the ElementList in case we're being run more than once
        try
            {
            Setup(); // Setup or update the internal data for the element from updated values.

            DrawAngleStrainer drawAngleStrainer = new DrawAngleStrainer (mainPort, runPort, CenterLength, RunLength, BowlDepth);
            List<ElementHolder> retrievedElements = drawAngleStrainer.Create3DElements();
            if (retrievedElements != null)
                elements.AddRange(retrievedElements);	// Add the found elements to the list of visible elements

            // Create insulation if the component has a value for insulation
            if (insulationThickness > 0.001)
                {
                // Thicknesses at or below 0.001 are treated as no insulation. A null result is
                // skipped.
                retrievedElements = drawAngleStrainer.CreateInsulation(insulationThickness);
                if (retrievedElements != null)
                    elements.AddRange(retrievedElements);
                }
            CreateEndPreps();
            CreateCenterline();
            // Symbology comes after CreateEndPreps and CreateCenterline, so the centerline lines
            // already in the list are included.
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
            LengthAdjustment();
            }
        catch (Exception ex)
            {
            string message = ex.Message;
            // Do nothing if error occurs
            }
        return elements;
        }

    /*--------------------------------------------------------------------------------**//**
    * Create centerline
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public void CreateCenterline()
        {
        FluidPort outPort = mainPort;
        FluidPort runEndPort = runPort;
        List<ElementHolder> cline = new List<ElementHolder>();

        double endPrepOutEngage = BMEndPrepHelper.GetEngagementLength(outPort);

        DPoint3d runLoc, outLoc, repitOutLoc;
        DPoint3d pt = outPort.Location;
        // The corner lies CenterLength along +X from the outlet port. For example, an outlet at
        // (0,0,0) with CenterLength 150 gives (150,0,0).
        outLoc = DPoint3d.FromXYZ(pt.X + this.CenterLength, outPort.Location.Y, outPort.Location.Z);
        pt = outPort.Location;
        repitOutLoc = DPoint3d.FromXYZ(pt.X, outPort.Location.Y, outPort.Location.Z);
        pt = runEndPort.Location;
        runLoc = DPoint3d.FromXYZ(pt.X, runEndPort.Location.Y, runEndPort.Location.Z);

        cline.Add(_app.CreateLineElement(repitOutLoc, outLoc));
        cline.Add(_app.CreateLineElement(outLoc, runLoc));
        foreach (ElementHolder el in cline)
            {
            // A null line is skipped here but is still added to elements by the AddRange below.
            if (el != null)
                el.SetGraphicsType(BMdGraphicsType.Centerline, false);
            }
        elements.AddRange(cline);
        }

    /*--------------------------------------------------------------------------------**//**
    * This function initializes themember variables needed for creating geometry from
    * the current ECData attached to this element.
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override void Setup()
        {
        try
            {
            base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.

            CenterLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            BowlDepth = _bmECObject.GetDoubleValue("BOWL_DEPTH");
            // RunLength defaults to CenterLength. Only a present, non-zero
            // DESIGN_LENGTH_CENTER_TO_RUN_END replaces it. For example, center 150 with run 0
            // keeps 150.
            RunLength = CenterLength;
            if (_bmECObject.Instance["DESIGN_LENGTH_CENTER_TO_RUN_END"] != null && _bmECObject.Instance["DESIGN_LENGTH_CENTER_TO_RUN_END"].DoubleValue != 0)
                RunLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            // -90 is passed as the angle between the outlet and run legs.
            portInitializationSetup(CenterLength, RunLength, -90);
            }
        catch (Exception ex)
            {
            // A failed read leaves the fields from the previous Setup, and Create3DElements
            // carries on with them.
            string message = ex.Message;
            // Do nothing if error occurs
            }
        }
    }
}
