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
/// Two-port plate whose length and diameter come straight from the LENGTH and DIAMETER properties.
/// </summary>
[ECClass ("FlowOrificePlate", Flags = ECClassFlags.Custom)]
public class FlowOrificePlate : TwoPortPipingComponent
    {
    protected double componentLength;
    protected double diameter;
    
    /*------------------------------------------------------------------------------
  constructor - FlowOrificePlate
  ------------------------------------------------------------------------------*/
    public FlowOrificePlate()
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

            // Built after Setup so mainPort and both dimensions reflect the current EC values.
            DrawFlowOrificePlate drawFlowOrificePlate = new DrawFlowOrificePlate (mainPort, componentLength, diameter);
            List<ElementHolder> retrievedElements = drawFlowOrificePlate.Create3DElements(); // Draws the geometry inside the piping wall
            if (retrievedElements != null)
                elements.AddRange(retrievedElements);// Add the found elements to the list of visible elements
            // Create insulation if the component has a value for insulation
            if (insulationThickness > 0.001)
                {
                // Thicknesses at or below 0.001 add no insulation. A null list makes AddRange
                // throw. The catch below then skips the end-prep adjustment and symbology.
                elements.AddRange (drawFlowOrificePlate.CreateInsulation (insulationThickness));
                }
            AdjustGeometryForFemaleEndPreps (mainPort);
            // Applied last so it covers the body, the insulation and anything the end-prep
            // adjustment added.
            BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
            }
        catch (Exception ex)
            {
            string message = ex.Message;
            // Do nothing if error occurs
            }
        return elements;
        }

    /*--------------------------------------------------------------------------------**//**
    * This function initializes themember variables needed for creating geometry from
    * the current ECData attached to this element.
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override void Setup()
        {
        base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.
        componentLength = _bmECObject.GetDoubleValue ("LENGTH");
        diameter = _bmECObject.GetDoubleValue ("DIAMETER");
        // Port placement depends on componentLength, so LENGTH must be read before this call.
        portInitializationSetup (componentLength);
        }
    }
}
