/*
 * Builds straight tray reducers that go from the main port width to the run port width over one
 * length. TrayReducer holds the length and connection length read in Setup. The center, left and
 * right variants differ only in the sideways offset given to TrayLinear and to port setup: zero,
 * or half the width difference with one sign or the other. Each Create3DElements calls Setup
 * before building, then shifts the elements, adds end preps and sets symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public class TrayReducer : TwoPortTrayComponent
    {
        /// <summary>
        /// componentLength is LENGTH, the distance along x between the two ports; straightExtLength
        /// is CONNECTION_LENGTH, passed for both ends of TrayLinear.
        /// </summary>
        protected double componentLength;
        protected double straightExtLength;

        public TrayReducer() : base() { }
    }

    public class CenterReducerTray : TrayReducer
    {
        public CenterReducerTray()
            : base()
        { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            // Any exception during the build is caught and the elements gathered so far are
            // returned, so the result can be empty or partial.
            try
            {
                Setup();

                // Zero offset keeps both ports on the same centerline.
                TrayLinear line = new TrayLinear(componentLength, mainPort.Width, 
                runPort.Width, mainPort.Height, 0.0, straightExtLength, straightExtLength);
                List<ElementHolder> tmpList = line.Create3DElements();
                if (tmpList != null)
                {
                    elements.AddRange(tmpList);
                }

                BMApplication app = new BMApplication();
                DVector3d xVect = DVector3d.FromXYZ(1, 0, 0);
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, -mainPort.Height / 2);
                elements = app.TranslateElement(elements, xVect, origin);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                                BMSymbolBasisType.ComponentType, _bmECObject);
            }
            catch (System.Exception ex)
            {
                string tem = ex.Message;
            }

            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            straightExtLength = _bmECObject.GetDoubleValue("CONNECTION_LENGTH");
            // The single-length overload gives each leg half of LENGTH, putting the run port
            // LENGTH along x from the main port.
            portInitializationSetup(componentLength);
        }
    }

    public class LeftReducerTray : TrayReducer
    {
        /// <summary>
        /// Half the difference of the port widths, so main 600 and run 400 give 100; it is negative
        /// if the run port is wider.
        /// </summary>
        protected double eccentricOffset;

        public LeftReducerTray()
            : base()
        { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            try
            {
                Setup();

                // The offset is negated here, matching the negated value used for the ports in
                // Setup.
                TrayLinear line = new TrayLinear(componentLength, mainPort.Width, 
                runPort.Width, mainPort.Height, -eccentricOffset, straightExtLength, straightExtLength);
                List<ElementHolder> tmpList = line.Create3DElements();
                if (tmpList != null)
                {
                    elements.AddRange(tmpList);
                }

                BMApplication app = new BMApplication();
                DVector3d xVect = DVector3d.FromXYZ(1, 0, 0);
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, -mainPort.Height / 2);
                elements = app.TranslateElement(elements, xVect, origin);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                                BMSymbolBasisType.ComponentType, _bmECObject);
            }
            catch (System.Exception ex)
            {
                string tem = ex.Message;
            }

            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            // mainPort and runPort are only assigned by base.Setup, so this must follow that call.
            eccentricOffset = mainPort.Width / 2 - runPort.Width / 2;
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            straightExtLength = _bmECObject.GetDoubleValue("CONNECTION_LENGTH");
            // With the 600/400 example the offset passed is -100, and portsinitialization sets the
            // run port's y to +100.
            portInitializationSetup(componentLength, -eccentricOffset);
        }
    }

    public class RightReducerTray : TrayReducer
    {
        protected double eccentricOffset;

        public RightReducerTray()
            : base()
        { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            try
            {
                Setup();


                // A positive offset mirrors LeftReducerTray.
                TrayLinear line = new TrayLinear(componentLength, mainPort.Width, 
                runPort.Width, mainPort.Height, eccentricOffset, straightExtLength, straightExtLength);
                List<ElementHolder> tmpList = line.Create3DElements();
                if (tmpList != null)
                {
                    elements.AddRange(tmpList);
                }

                BMApplication app = new BMApplication();
                DVector3d xVect = DVector3d.FromXYZ(1, 0, 0);
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, -mainPort.Height / 2);
                elements = app.TranslateElement(elements, xVect, origin);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                                BMSymbolBasisType.ComponentType, _bmECObject);
            }
            catch (System.Exception ex)
            {
                string tem = ex.Message;
            }

            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            eccentricOffset = mainPort.Width / 2 - runPort.Width / 2;
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            straightExtLength = _bmECObject.GetDoubleValue("CONNECTION_LENGTH");
            // Offset 100 puts the run port at y = -100, opposite to the left reducer.
            portInitializationSetup(componentLength, eccentricOffset);
        }
    }
}
