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
/// Two-port strainer. BranchLength shapes only the drawn geometry; the ports are placed from Length
/// alone.
/// </summary>
[ECClass ("TStrainer", Flags = ECClassFlags.Custom)]
public class TStrainer : TwoPortPipingComponent
    {
    protected double Length;
    protected double BranchLength;

    /*------------------------------------------------------------------------------
  constructor - TStrainer
  ------------------------------------------------------------------------------*/

    public TStrainer()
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

            // The diameter comes from runPort, as set up by Setup, not from an EC property.
            DrawTStrainer drawTStrainer = new DrawTStrainer (mainPort, runPort, Length, BranchLength, runPort.Diameter);
            List<ElementHolder> retrievedElements = drawTStrainer.Create3DElements();// Draws the geometry inside the piping wall
            if (retrievedElements != null)
                elements.AddRange(retrievedElements);// Add the found elements to the list of visible elements

            // Create insulation if the component has a value for insulation
            if (insulationThickness > 0.001)
                {
                // Thicknesses at or below 0.001 add no insulation. A null result is skipped.
                retrievedElements = drawTStrainer.CreateInsulation (insulationThickness);
                if (retrievedElements != null)
                    elements.AddRange(retrievedElements);
                }
            AdjustGeometryForFemaleEndPreps (mainPort);
            CreateEndPreps();
            // Added after the end preps and before symbology, so the centerline is included in the
            // symbology pass.
            CreateCenterline();
            BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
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
        FluidPort brnPort = runPort;
        List<ElementHolder> cline = new List<ElementHolder>();

        double endPrepLengthOut = BMEndPrepHelper.GetEndPrepLength(outPort);
        double endPrepLengthBrn = BMEndPrepHelper.GetEndPrepLength(brnPort);
        double endPrepOutEngage = BMEndPrepHelper.GetEngagementLength(outPort);

        DPoint3d brnLoc, outLoc;
        DPoint3d pt = brnPort.Location;
        brnLoc = DPoint3d.FromXYZ (pt.X, brnPort.Location.Y, brnPort.Location.Z);
        pt = outPort.Location;
        outLoc = DPoint3d.FromXYZ (pt.X, outPort.Location.Y, outPort.Location.Z);

        // A single straight centerline from the outlet port to the run port. The branch gets no
        // centerline.
        cline.Add (_app.CreateLineElement (outLoc, brnLoc));
        foreach (ElementHolder el in cline)
            {
            // A null line is skipped here but is still added to elements below.
            if (el != null)
                el.SetGraphicsType (BMdGraphicsType.Centerline, false);
            }
        elements.AddRange (cline);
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

            Length = _bmECObject.GetDoubleValue ("LENGTH");
            BranchLength = _bmECObject.GetDoubleValue ("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
            portInitializationSetup (Length);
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
