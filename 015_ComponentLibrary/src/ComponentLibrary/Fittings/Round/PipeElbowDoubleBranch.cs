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
    /// Three-port elbow with an outlet and two branches at opposite ±90 degree angles. Nothing here
    /// catches exceptions, so errors from Setup or drawing reach the caller.
    /// </summary>
    [ECClass("PipeElbowDoubleBranch", Flags = ECClassFlags.Custom)]
    public class PipeElbowDoubleBranch : ThreePortPipingComponent
        {
        protected double m_angle;

        protected double branch1Length;
        protected double branch2Length;
        protected double outletLength;

        /*------------------------------------------------------------------------------
        constructor - PipeElbowDoubleBranch
        ------------------------------------------------------------------------------*/
        public PipeElbowDoubleBranch()
            {
            }

        /*--------------------------------------------------------------------------------**//**
        * This function initializes themember variables needed for creating geometry from the current ECData attached to this element.
        * @bsimethod
        +---------------+---------------+---------------+---------------+---------------+------*/
        public override void Setup()
            {
            base.Setup(); // Updates the EC Instance. Must be called first so that the EC Instance is up to date in the functions called below.
            // The angle is fixed on every Setup and is never read from EC data.
            m_angle = 90;
            outletLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            branch1Length = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            branch2Length = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

            mainPort.Diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
            // Run and branch both take NOMINAL_DIAMETER_BRANCH_END, so the two branches always
            // share one diameter.
            runPort.Diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER_BRANCH_END");
            branchPort.Diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER_BRANCH_END");

            // -m_angle and m_angle put the branches on opposite sides of the outlet, at -90 and
            // 90.
            portInitializationSetup(outletLength, branch1Length, branch2Length, -m_angle, m_angle);
            }

        /*--------------------------------------------------------------------------------**//**
        * Created the 3D elements that represent this component
        * @bsimethod
        +--------------+---------------+---------------+---------------+---------------+------*/
        public override List<ElementHolder> Create3DElements()
            {
            elements = new List<ElementHolder>(); // Clear out the ElementList in case we're being run more than once
            Setup(); // Setup or update the internal data for the element from updated values.

            ElbowDoubleBranchDraw drawElbow = new ElbowDoubleBranchDraw (branch1Length, branch2Length, outletLength, m_angle, mainPort, runPort, branchPort);

            List<ElementHolder> retrievedElements = drawElbow.Create3DElements();// Draws the geometry inside the piping wall
            if (retrievedElements != null)
                {
                foreach (ElementHolder el in retrievedElements)
                    {
                        // Every drawn element is marked solid, whatever graphics type the draw
                        // class gave it.
                        el.SetGraphicsType (BMdGraphicsType.Solid, false);
                    }

                elements.AddRange(retrievedElements); // Add the found elements to the list of visible elements
                }
            // When nothing was drawn, the empty list is returned with no insulation, center point,
            // end preps or symbology.
            if (elements.Count > 0)
                {
                // Any positive thickness adds insulation here.
                if (insulationThickness > 0.0)
                    elements.AddRange(drawElbow.CreateInsulation(insulationThickness));
                AddCenterPoint (DPoint3d.FromXYZ (_mainLength, 0, 0));
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Build, _bmECObject);
                }
            return elements;
            }
        }
    }
