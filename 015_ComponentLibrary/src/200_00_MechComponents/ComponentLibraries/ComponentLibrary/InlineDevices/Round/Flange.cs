/*
 * Builds the 3D graphics for a round flange between two pipe ports. Create3DElements resets the
 * shared elements list and runs Setup, which reads LENGTH and positions the ports. It then
 * appends, in order, the flange body from DrawFlange, optional insulation, end preps and a
 * centerline, and finally applies spec-based graphic symbology to everything collected. The four
 * subclasses add nothing, so each flange type goes through this same path.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
{
    public class Flanges : TwoPortPipingComponent
    {
        /// <summary>
        /// Read from the LENGTH property in Setup; it places the ports and also sets the centerline
        /// length.
        /// </summary>
        protected double componentLength;
        protected double flangeHubDiameter;

        public Flanges()
            : base()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list on each call keeps repeated calls from piling up elements.
            // CreateEndPreps and CreateCenterline append to this same field, so they must run
            // after it is created.
            elements = new List<ElementHolder>();

            try
            {
                // Must come before the draw object, because mainPort, runPort and componentLength
                // only hold this component's values once Setup has run.
                Setup();
                
                DrawFlange flangeDrawObj = new DrawFlange(mainPort, runPort, componentLength);

                List<ElementHolder> lstFlangePipeElements = flangeDrawObj.Create3DElements();
                if (lstFlangePipeElements != null)
                {
                    elements.AddRange(lstFlangePipeElements);
                }

                // Insulation is drawn only when the thickness is above 0.001, so zero or near-zero
                // values skip it.
                if (insulationThickness > 1e-3)
                {
                    List<ElementHolder> lstInsulElements = flangeDrawObj.CreateInsulation(insulationThickness);
                    if (lstInsulElements != null)
                    {
                        elements.AddRange(lstInsulElements);
                    }
                }

                CreateEndPreps();

                CreateCenterline();

                // Set Graphic Tag & Color based on Spec
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            }
            catch (Exception e)
            {
                // Any failure is absorbed here, and the method returns whatever elements were
                // added before the exception.
                string desc = e.Message;
            }
            
            return elements;
        }

        /// <summary>
        /// Draws a line from the main port along +X for componentLength and tags it as centerline
        /// graphics. For example, a main port at (10, 2, 0) with length 5 gives a line from (10, 2,
        /// 0) to (15, 2, 0).
        /// </summary>
        public virtual void CreateCenterline()
        {
            FluidPort mainPort = base.mainPort;
            FluidPort runPort = base.runPort;
            List<ElementHolder> centerlineLst = new List<ElementHolder>();

            double mainEndPrepLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            double runEndPrepLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            double mainEngageLength = BMEndPrepHelper.GetEngagementLength(mainPort);
		    DPoint3d ptStart, ptEnd;
            DPoint3d mainPortLoc = mainPort.Location;
            ptEnd = DPoint3d.FromXYZ(mainPortLoc.X + componentLength, mainPort.Location.Y, mainPort.Location.Z);
            DPoint3d portLoc = mainPort.Location;
            ptStart = DPoint3d.FromXYZ(portLoc.X, mainPort.Location.Y, mainPort.Location.Z);
		
            centerlineLst.Add(_app.CreateLineElement(ptStart, ptEnd));                        

            foreach (ElementHolder elem in centerlineLst)
            {
                if (elem != null) elem.SetGraphicsType(BMdGraphicsType.CenterLine, false);
            }

            // Appends to the list built in Create3DElements, so the symbology pass that follows
            // there also covers the centerline.
            elements.AddRange(centerlineLst);
		}    
        public override void Setup()
        {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // The ports are placed from the length just read, so LENGTH must be read before this
            // call.
            portInitializationSetup(componentLength);
        }
        public override void portInitializationSetup(double length)
        {
            base.portInitializationSetup(length);
        }
    }

    public class WELDNECK_FLANGE : Flanges
    {
        public WELDNECK_FLANGE()
            : base()
        {
        }
    }

    public class THREADED_FLANGE : Flanges
    {
        public THREADED_FLANGE() : base()
        {
        }
    }

    public class SCOKETWELD_FLANGE : Flanges
    {
        public SCOKETWELD_FLANGE() : base()
        {
        }
    }

    public class REDUCING_FLANGE : Flanges
    {
        public REDUCING_FLANGE() : base()
        {
        }
    }
}
