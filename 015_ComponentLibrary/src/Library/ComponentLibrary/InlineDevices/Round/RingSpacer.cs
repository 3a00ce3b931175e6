using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
{
    public class RingSpacer : TwoPortPipingComponent
    {
        protected double componentLength;
        protected double outSideDiameter;
        protected double centerToEnd;
        protected double handleWidth;

        public RingSpacer()
        {
        }

        /// <summary>
        /// This method contains all the draw logic for a 3dcomponent to be drawn as of SS1.
        /// </summary>
        /// <returns> The created elements.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            try
            {
                // Setup runs on every draw, so values are re-read from the EC object each time.
                Setup();

                DrawSpacer spacer = new DrawSpacer(componentLength, outSideDiameter, mainPort.Diameter, centerToEnd, handleWidth);

                List<ElementHolder> listTemp = spacer.Create3DElements();

                if (null != listTemp)
                    elements.AddRange(listTemp);

                if (insulationThickness > 0.001)
                    elements.AddRange(spacer.CreateInsulation(insulationThickness));

                CreateCenterLine();

                Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Api.BMSymbolBasisType.Bylevel, _bmECObject);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return elements;
        }
        /// <summary>
        /// Centerline function creates a center line at the base of the part communicating parts main line flow direction.
        /// </summary>
        public virtual void CreateCenterLine()
        {
            FluidPort mainPortLocal = this.mainPort;
            List<ElementHolder> componentCenterLine = new List<ElementHolder>();

            double endPrepLength = BMEndPrepHelper.GetEndPrepLength(mainPortLocal);
            double engagementLength1 = BMEndPrepHelper.GetEngagementLength(mainPortLocal);

            DPoint3d pointEnd;
            DPoint3d portPoint;
            pointEnd = DPoint3d.FromXYZ(mainPortLocal.Location.X + this.componentLength, mainPortLocal.Location.Y, mainPortLocal.Location.Z);
            portPoint = DPoint3d.FromXYZ(mainPortLocal.Location.X, mainPortLocal.Location.Y, mainPortLocal.Location.Z);
            componentCenterLine.Add(this._app.CreateLineElement(portPoint, pointEnd));

            foreach (ElementHolder element in componentCenterLine)
            {
                if (element != null)
                    element.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            }

            this.elements.AddRange(componentCenterLine); 
        }
        
        /// <summary>
        /// Setup function, gets ecvalues associated with elements.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            componentLength = this._bmECObject.GetDoubleValue("LENGTH");
            outSideDiameter = this._bmECObject.GetDoubleValue("DIAMETER");
            centerToEnd = this._bmECObject.GetDoubleValue("CENTER_TO_CENTER_LENGTH");
            handleWidth = this._bmECObject.GetDoubleValue("NOMINAL_HANDLE_WIDTH");

            // Ports are laid out from the component length, so this must follow the property
            // reads.
            this.portInitializationSetup(this.componentLength);
        }
        /// <summary>
        /// Sets the initial placement of ports and keypoints for a in line device.
        /// </summary>
        /// <param name="length"> The associated number to calculate the locations for ports and placement points.</param>
        public override void portInitializationSetup(double length)
        {
            base.portInitializationSetup(length);

            // With either port missing, no center placement point is added.
            if (null == mainPort || null == runPort)
                return;
            DPoint3d pointStart, pointEnd, pointCenter;
            pointStart = mainPort.Location;
            pointEnd = runPort.Location;
            // Only X is averaged; Y and Z are fixed at 0. For example, port X values 0 and 0.2
            // give (0.1,0,0).
            pointCenter = DPoint3d.FromXYZ((pointStart.X + pointEnd.X) / 2.0, 0.0, 0.0);
            PlacementPoint pp = new PlacementPoint(pointCenter);
            // This marks a keypoint, not a connection.
            pp.IsPort = false;

            this._placementPoints.Add(pp);
        }
    }
}
