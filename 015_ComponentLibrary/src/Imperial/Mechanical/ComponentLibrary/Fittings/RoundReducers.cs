/*
 * Builds 3D geometry for concentric and eccentric piping reducers, which share a length field on a
 * common Reducer base. Each Create3DElements calls its own Setup first, then passes the length and
 * ports to a draw class, adds the body, optional insulation and end preps, and applies symbology.
 * The concentric Setup only reads LENGTH. The eccentric Setup also works out an offset between the
 * two port centers, which a hidden extended property can override, and both the draw class and the
 * port initialization use it. The concentric version catches exceptions and returns a partial
 * list, while the eccentric version lets them propagate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Collections;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class Reducer : TwoPortPipingComponent
    {
        /// <summary>
        /// Length of the reducer along its axis, read from LENGTH in each subclass's Setup.
        /// </summary>
        protected double componentLength = 0.0;
    }

    public class ConcentricPipingReducer : Reducer
    {
        public ConcentricPipingReducer()
        {
        }

       public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            try
            {

                // Setup runs here so that componentLength and the ports are current before
                // drawing.
                Setup();

                // create drawgeometry object
                ConcentricReducerDraw g = new ConcentricReducerDraw(componentLength, mainPort, runPort);
                List<ElementHolder> outElements = g.Create3DElements();
                if (outElements != null)
                {
                    elements.AddRange(outElements);
                }
                if (insulationThickness > 0.001)
                {
                    elements.AddRange( g.CreateInsulation(insulationThickness));
                }
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            }
            catch (Exception error)
            {
                // Any exception is dropped and the elements built so far are returned.
                string strError = error.Message;
            }
            return elements;
        }

        public override void Setup()
        {
            base.Setup();
          
            componentLength = _bmECObject.GetDoubleValue("LENGTH");

            portInitializationSetup(componentLength);
        }      
    }
    public class EccentricPipingReducer : Reducer
    {
        /// <summary>
        /// Lateral offset between the main and run centers, worked out in Setup and passed to both
        /// the draw class and port initialization.
        /// </summary>
        protected double eccentricOffset = 0.0;

        public EccentricPipingReducer()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            // There is no try block here, so exceptions from Setup or drawing reach the caller.
            Setup();

            // create drawgeometry object
            EccentricReducerDraw g = new EccentricReducerDraw(componentLength, mainPort, runPort, eccentricOffset);
            List<ElementHolder> outElements = g.Create3DElements();
            if (outElements != null)
            {
                elements.AddRange(outElements);
            }

            if (insulationThickness > 0.001)
            {
                elements.AddRange( g.CreateInsulation(insulationThickness));
            }
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }

        public override void Setup()
        {
            base.Setup();

            componentLength = _bmECObject.GetDoubleValue("LENGTH");

            if (mainPort != null & runPort != null)
            {
                DPoint3d Point0 = DPoint3d.FromXYZ(0, 0, 0);
                DPoint3d mainlocation = mainPort.Location;
                // With both ports still at the origin there is no placement to measure, so the
                // offset is half the diameter difference; for example, main 6 and run 4 give 1.
                if ((mainlocation.IsEqual(ref Point0)) 
                    & (runPort.Location.IsEqual(ref Point0)))
                    eccentricOffset = mainPort.Diameter / 2 - runPort.Diameter / 2;
                else
                {
                    //determine eccentricity between main and run to each other
                    DPoint3d center1 = BMEndPrepHelper.componentEndLocation(mainPort);
                    DPoint3d center2 = BMEndPrepHelper.componentEndLocation(runPort);
                    // The offset is the leg of a right triangle whose hypotenuse is the distance
                    // between the end centers and whose other leg is the length; for example, a
                    // distance of 13 and a length of 12 give 5. When the distance does not exceed
                    // the length, the half-diameter difference is used instead.
                    double distance = center1.Distance(ref center2);
                    // Determine eccentricity offset.  If distance is less than we don't know how. 
                    if (distance > componentLength)
                        eccentricOffset = (Math.Pow(Math.Abs(Math.Pow(distance, 2) - Math.Pow(componentLength, 2)), .5));
                    else
                        eccentricOffset = mainPort.Diameter / 2 - runPort.Diameter / 2;
                }
                
            }

            // To allow definite direction for eccentricity we will honor hidden property as override
            if ( ((IExtendable)_bmECObject.Instance).ExtendedData.ContainsKey("ALTERNATE_ECCENTRICITY"))
            {   
                // The extended value overrides any offset computed above; the cast requires it to
                // be stored as a boxed double.
                eccentricOffset = (double)((IExtendable)_bmECObject.Instance).ExtendedData["ALTERNATE_ECCENTRICITY"];
            }
            
            portInitializationSetup(componentLength, eccentricOffset);
        }
    }
}
