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
/// One-port plate fitting. Its height is the overall plate-plus-pipe dimension minus the nominal
/// diameter.
/// </summary>
[ECClass ("AccessPlate", Flags = ECClassFlags.Custom)]
public class AccessPlate : OnePortPipingComponent
    {
    protected double mainDiameter;

    protected double componentLength;
    protected double componentWidth;
    protected double componentOverallDiameter;
    protected double componentHeight;

    /*------------------------------------------------------------------------------
    constructor - AccessPlate
    ------------------------------------------------------------------------------*/
    public AccessPlate()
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

            // Setup must run first because it assigns mainPort. If no port with ID 1 exists,
            // mainPort is null when it is passed here.
            DrawAccessPlate drawAccessPlate = new DrawAccessPlate (componentLength, componentWidth, componentHeight, mainPort);

            List<ElementHolder> retrievedElements = drawAccessPlate.Create3DElements(); // Draws the geometry inside the piping wall
            if (retrievedElements != null)
                elements.AddRange(retrievedElements);	// Add the found elements to the list of visible elements
            BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
            CreateEndPreps(); // Create branch connections and sketchports
            }
        catch (Exception ex)
            {
            // Any exception ends the build early and returns whatever elements were added before
            // it, possibly none.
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

        // Read before the ports are populated. It is used only to derive componentHeight.
        double tempDiameter = _bmECObject.GetDoubleValue ("NOMINAL_DIAMETER");

        PopulatePorts();

        FluidPort tempPort = BMEndPrepHelper.GetPortByID (_ports, 1) as FluidPort;
        mainPort = tempPort;
        // With no port 1, Setup returns before reading the plate values, so the fields keep their
        // values from the previous run (zero on the first).
        if (tempPort == null)
            {
            return;
            }

        mainDiameter = (tempPort).Diameter;
        componentLength    = _bmECObject.GetDoubleValue ("PLATE_LENGTH");
        componentWidth     = _bmECObject.GetDoubleValue ("PLATE_WIDTH");
        componentOverallDiameter = _bmECObject.GetDoubleValue ("PLATE_THKNS_PLUS_PIPEOD");
        // Example: PLATE_THKNS_PLUS_PIPEOD 120 and NOMINAL_DIAMETER 100 give a height of 20.
        componentHeight = componentOverallDiameter - tempDiameter;
        portInitializationSetup (componentLength);
        // Set after portInitializationSetup so this -X direction replaces whatever direction that
        // call gave the main port.
        mainPort.Direction = DVector3d.FromXYZ (-1.0, 0, 0);
        }
    }
}
