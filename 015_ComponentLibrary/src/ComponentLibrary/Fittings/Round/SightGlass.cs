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
/// Two-port fitting with a viewport. A zero viewport diameter or length is filled with a default
/// derived from the pipe.
/// </summary>
[ECClass ("SightGlass", Flags = ECClassFlags.Custom)]
public class SightGlass : TwoPortPipingComponent
    {
    protected double m_componentLength;
    protected double m_viewPortDiameter;
    protected double m_viewPortLength;

    // Data stored in component but not directly exposed to properties dialog
    protected double m_pipeDiameter;

    /*------------------------------------------------------------------------------
    constructor - SightGlass
    ------------------------------------------------------------------------------*/
    public SightGlass()
        {
        }

    /*--------------------------------------------------------------------------------**//**
    * This function initializes themember variables needed for creating geometry from
    * the current ECData attached to this element.
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override void Setup()
        {
        base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.

        m_pipeDiameter = _bmECObject.GetDoubleValue ("NOMINAL_DIAMETER");
        m_componentLength    = _bmECObject.GetDoubleValue ("LENGTH"); 
        m_viewPortDiameter   = _bmECObject.GetDoubleValue ("VIEWPORT_DIAMETER"); 
        m_viewPortLength     = _bmECObject.GetDoubleValue ("VIEWPORT_LENGTH"); 

        // The default is written back into the EC instance, so the stored property then holds the
        // derived value instead of zero.
        if (m_viewPortDiameter == 0)
            {
            m_viewPortDiameter = m_pipeDiameter;
            _bmECObject.SetDoubleValue ("VIEWPORT_DIAMETER", m_viewPortDiameter);
            }
        if (m_viewPortLength == 0.0)
            {
            // Example: LENGTH 200 gives a viewport length of 100.
            m_viewPortLength = m_componentLength / 2;
            _bmECObject.SetDoubleValue ("VIEWPORT_LENGTH", m_viewPortLength);
            }
        portInitializationSetup(m_componentLength); 
        }

    /*--------------------------------------------------------------------------------**//**
    * Created the 3D elements that represent this component
    * @bsimethod
    +--------------+---------------+---------------+---------------+---------------+------*/
    public override List<ElementHolder> Create3DElements()
        {
        elements = new List<ElementHolder>(); // Clear out the ElementList in case we're being run more than once
        // Setup is not called here, so the fields are those from the last Setup. A null draw
        // result makes AddRange throw to the caller.
        SightGlassDraw sightGlass = new SightGlassDraw (m_componentLength, m_viewPortDiameter, m_viewPortLength, m_pipeDiameter, true, mainPort, runPort);
        elements.AddRange(sightGlass.Create3DElements());

        // End preps and symbology are applied only when geometry was drawn. Otherwise an empty
        // list is returned.
        if (elements.Count > 0)
            {
            AdjustGeometryForFemaleEndPreps (mainPort);
            CreateEndPreps();
            BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
            }

        return elements;
        }
    }
}
