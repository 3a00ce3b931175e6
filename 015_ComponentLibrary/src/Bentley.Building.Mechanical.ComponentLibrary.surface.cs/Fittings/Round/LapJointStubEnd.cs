/*
 * Builds the 3D graphics of a two-port lap joint stub end. Setup reads the length, stub outside
 * diameter and stub thickness and initializes the ports from the length. Create3DElements passes
 * these values and both ports to DrawLapJointStubEnd, adds insulation when needed, adjusts for
 * female end preps, appends a centerline between the ports and applies symbology. Setup has no try
 * block here, so a failure while reading properties is caught in Create3DElements, which then
 * returns the still-empty list.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class LapJointStubEnd : TwoPortPipingComponent
    {
        protected double componentLength;
        protected double stubThickness;
        protected double stubDiameter;

        public LapJointStubEnd()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                DrawLapJointStubEnd drawObj = new DrawLapJointStubEnd(mainPort, runPort, componentLength, stubThickness, stubDiameter);

                List<ElementHolder> pipeElements = drawObj.Create3DElements();
                if (pipeElements != null)
                    elements.AddRange(pipeElements);

                if (insulationThickness > 0.001)
                    elements.AddRange(drawObj.CreateInsulation(insulationThickness));

                AdjustGeometryForFemaleEndPreps(mainPort);

                // Runs before symbology, so the centerline is in the list that receives symbology.
                CreateCenterLine();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            return elements;
        }

        /// <summary>
        /// Virtual, so subclasses may replace it. Builds one line from the main port location to
        /// the run port location, marks it as centerline graphics and appends it to elements, which
        /// must already be allocated by Create3DElements.
        /// </summary>
        public virtual void CreateCenterLine()
        {
            FluidPort fluidLocation1 = this.mainPort;
            FluidPort fluidLocation2 = this.runPort;
            List<ElementHolder> elementHolderList = new List<ElementHolder>();
            double endPrepLength1 = BMEndPrepHelper.GetEndPrepLength(fluidLocation1);
            double endPrepLength2 = BMEndPrepHelper.GetEndPrepLength(fluidLocation2);
            double engagementLength = BMEndPrepHelper.GetEngagementLength(fluidLocation1);
            DPoint3d endPoint;
            DPoint3d startPoint = DPoint3d.FromXYZ(((Port)fluidLocation2).Location.X, ((Port)fluidLocation2).Location.Y, ((Port)fluidLocation2).Location.Z);
            {
                endPoint = DPoint3d.FromXYZ(((Port)fluidLocation1).Location.X, ((Port)fluidLocation1).Location.Y, ((Port)fluidLocation1).Location.Z);
                elementHolderList.Add(this._app.CreateLineElement(endPoint, startPoint));
                foreach (ElementHolder elementHolder in elementHolderList)
                {
                    if (elementHolder != null)
                        elementHolder.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }
                elements.AddRange((IEnumerable<ElementHolder>)elementHolderList);
            }
        }

        public override void Setup()
        {
            base.Setup();

            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // No fallback is applied: the stub diameter and thickness are used exactly as read,
            // unlike the rim values in ConicalStrainer.
            stubDiameter = _bmECObject.GetDoubleValue("STUB_OUTSIDE_DIAMETER");
            stubThickness = _bmECObject.GetDoubleValue("STUB_THICKNESS");
            portInitializationSetup(componentLength);
        }
    }
}
