using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
    {
    /// <summary>
    /// Uses BallValve.Setup unchanged and adds only the union ring sizes.
    /// </summary>
    public class TrueUnionBallValve : BallValve
        //
        // True Union Ball Valve
        // Compared to the Ball Valve, a true union ball valve has 2 ring nuts between the main valve area
        // and the ends of the valve - this is to allow for easy repair of the valve components when 
        // the valve has to be taken out of the system.
        //
        {
        // Design Properties
        protected double urWidth;
        protected double urLipwidth;
        protected double urDiameter;
        protected double centThick;

        public TrueUnionBallValve ()
            : base ()
            {
            }

        public override List<ElementHolder> Create3DElements ()
            {
            elements = new List<ElementHolder>();

            try
                {
                Setup();

                // Read after Setup so the defaults below can use the resolved lengths and the main
                // port. A value of 0 means not set.
                urWidth = _bmECObject.GetDoubleValue("UNION_RING_WIDTH");
                urLipwidth = _bmECObject.GetDoubleValue("UNION_RING_LIP_WIDTH");
                urDiameter = _bmECObject.GetDoubleValue("UNION_RING_DIAMETER");
                centThick = _bmECObject.GetDoubleValue("VALVE_BODY_LENGTH");
                // Default body length is two thirds of the total length. For example, 3 + 3 gives
                // 4.
                if (centThick == 0) centThick = (mainLength + runLength)/1.5;
                // Default ring width is a third of the body, for example 4 / 3 = 1.333.
                if (urWidth == 0) urWidth = centThick/3.0;
                // Default ring diameter is 1.25 times the main port diameter. For example, a
                // diameter of 2 gives 2.5.
                if (urDiameter == 0) urDiameter = mainPort.Diameter + (mainPort.Diameter*0.25);
                // Default lip width is a tenth of the ring width. This depends on urWidth already
                // being defaulted above.
                if (urLipwidth == 0) urLipwidth = urWidth/10.0;

                TrueUnionBallValveDraw g = new TrueUnionBallValveDraw(mainPort, runPort, (mainLength + runLength), centThick, urDiameter, urLipwidth, urWidth);
                elements.AddRange(g.Create3DElements());

                if (insulationThickness > .001)
                    elements.AddRange(g.CreateInsulation(insulationThickness));

                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                CreateCenterLine();

                // do the symbology as a part of the create
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.ById,
                                            _bmECObject);
                }
            catch (Exception e)
                {
                string commandError = e.Message;
                }

            return elements;
            }
        }
    }
