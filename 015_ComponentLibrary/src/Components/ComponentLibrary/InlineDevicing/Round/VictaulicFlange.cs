/*
 * Builds a Victaulic flange between two ports. Setup reads LENGTH and the flange thickness and
 * lays out the ports for the length minus the thickness. Create3DElements draws through
 * DrawVictaulicFlange with both ports, the length and the thickness. It then appends a center line
 * and applies solid symbology, and no insulation is drawn.
 */
using System;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    //Class to define Gland Flanges Victaulic.
    public class VictaulicFlange : TwoPortPipingComponent
        {
        //Constructor.
        public VictaulicFlange()
            : base()
            {
            }
        //Overriden method of the base class to create 3d part of component.
        public override List<ElementHolder> Create3DElements()
            {
            try
                {
                elements = new List<ElementHolder>();
                // Setup fills componentLength and flgThk and lays out the ports that the next line
                // passes on.
                Setup();
                DrawVictaulicFlange drawGeom = new DrawVictaulicFlange(mainPort, runPort, componentLength, flgThk);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);
                // The center line is added before symbology, so it is part of the list passed to
                // that call.
                CreateCenterLine();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);
                }
            catch (Exception e)
                {
                // On failure, the method returns whatever elements were added before the
                // exception.
                String s = e.Message;
                }
            return elements;
            }
        //Method to initialise the common variables.
        public override void Setup()
            {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            flgThk = _bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_FLANGED_END");
            // The ports are laid out for the length minus the flange thickness. A LENGTH of 40 and
            // a thickness of 6 give 34.
            portInitializationSetup(componentLength - flgThk);

            }
        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            var elems = new List<ElementHolder>();
            double ddStr1E = BMEndPrepHelper.GetEndPrepLength(port);
            double dddEngagementLen = BMEndPrepHelper.GetEngagementLength(port);
            // Unlike the other center lines here, this one runs from the main port toward -X. A
            // port at X=40 with a LENGTH of 40 gives a line back to X=0.
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X - componentLength, port.Location.Y, port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X, port.Location.Y, port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is marked as center-line graphics before it is merged.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }
        /// <summary>
        /// These fields are private, unlike the protected dimensions in the other classes here, so
        /// subclasses cannot read them.
        /// </summary>
        private double componentLength;
        private double flgThk;
        }
    }
