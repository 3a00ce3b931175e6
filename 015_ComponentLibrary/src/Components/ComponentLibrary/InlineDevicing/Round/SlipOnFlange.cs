/*
 * Builds a slip-on flange between two ports. Setup reads LENGTH and SET_BACK, and it lays out the
 * ports from the set-back, while the drawing helper and the center line use the full length.
 * Create3DElements draws through DrawSlipOnFlange and adds insulation when it is thick enough. It
 * then requests end preparations and a center line, and applies solid symbology. Convert only
 * checks that SET_BACK can be read as a double.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Class to define Slip on flamged component.
    /// </summary>
    public class SlipOnFlanges : TwoPortPipingComponent
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SlipOnFlanges() : base()
            {
            }

        /// <summary>
        /// Overriden method of the base class to create 3d part of component.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
            {
            // A fresh list on each call, which CreateCenterLine appends to.
            elements = new List<ElementHolder>();
            try
                {
                // Setup sets componentLength and the port layout that the drawing helper receives.
                Setup();
                DrawSlipOnFlange drawGeom = new DrawSlipOnFlange(mainPort, runPort, componentLength);
                List<ElementHolder> geomList = drawGeom.Create3DElements();
                if (geomList != null)
                    elements.AddRange(geomList);
                // Insulation is drawn only when its thickness exceeds 0.001.
                if (insulationThickness > 0.001)
                    {
                    elements.AddRange(drawGeom.CreateInsulation(insulationThickness));
                    }
                // End preparations are requested before the center line and after the body and
                // insulation.
                CreateEndPreps();
                CreateCenterLine();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Solid, _bmECObject);
                }
            catch (Exception e)
                {
                // On failure, the elements added so far are returned.
                string s = e.Message;
                }
            return elements;
            }

        public virtual void CreateCenterLine()
            {
            FluidPort port = mainPort;
            FluidPort port1 = runPort;
            var elems = new List<ElementHolder>();
            double ddStr1E = BMEndPrepHelper.GetEndPrepLength(port);
            double ddStr2E = BMEndPrepHelper.GetEndPrepLength(port1);
            double dddEngagementLen = BMEndPrepHelper.GetEngagementLength(port);
            // The line spans the full LENGTH from the main port along +X, not the set-back.
            DPoint3d startpnt = DPoint3d.FromXYZ(port.Location.X + componentLength, port.Location.Y, port.Location.Z);
            DPoint3d endpt = DPoint3d.FromXYZ(port.Location.X, port.Location.Y, port.Location.Z);
            elems.Add(_app.CreateLineElement(endpt, startpnt));

            // Each non-null element is tagged as center-line graphics before it is merged.
            foreach (ElementHolder eh in elems)
                if (eh != null)
                    eh.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            elements.AddRange(elems);
            }

        /// <summary>
        /// Method to initialise the common variables.
        /// </summary>
        public override void Setup()
            {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            setBack = _bmECObject.GetDoubleValue("SET_BACK");
            // The port spacing comes from SET_BACK, not LENGTH. With a LENGTH of 30 and a SET_BACK
            // of 5, portInitializationSetup receives 5, while the center line still spans 30.
            portInitializationSetup(setBack);
            }
        protected double componentLength;
        protected double setBack;

        /// <summary>
        /// Returns false when SET_BACK is missing or not numeric. The parsed value is not kept, and
        /// LENGTH is not checked.
        /// </summary>
        public override bool Convert()
            {
            double dd;
            IECPropertyValue setback = _bmECObject.Instance.GetPropertyValue("SET_BACK");
            if (setback == null || !setback.TryGetDoubleValue(out dd))
                {
                return false;
                }
            return true;
            }
        }
    }
