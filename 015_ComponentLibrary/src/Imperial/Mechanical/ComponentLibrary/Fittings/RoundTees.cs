/*
 * Builds 3D geometry for round multi-port piping fittings: a cross, a lateral, a wye, a reducing
 * wye, a flanged-base tee and a radial tee, plus reducing subclasses that add nothing. Each
 * Create3DElements calls Setup first, then hands the main, run and branch lengths and the ports to
 * a matching draw class, adds its body and optional insulation, marks a center point in most
 * cases, adds end preps, and applies symbology last. The cross, lateral and wye Setups read
 * center-to-end design lengths, fall back to the outlet length for a zero run or branch, write a
 * derived LENGTH back when the instance is writable, and pass the lengths to
 * portInitializationSetup. The tee classes rely on the inherited PipingTee Setup for their lengths
 * and ports.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipingCross : FourPortPipingComponent
    {
        /// <summary>
        ///  Creates a instance of Cross class.
        ///  
        ///  @group Piping Component Constructor
        /// </summary>
        public PipingCross()
        {
        }

        /// <summary> 
        ///  Draws the 3d symbology of the cross component
        ///  
        /// @group 3D Geometry Creation Functions
        ///  </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            Setup();
            // _mainLength, _runLength and _branchLength are fields of the base class; the draw
            // class relies on Setup having just run.
            RoundCrossDraw g = new RoundCrossDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort);
            List<ElementHolder> outElements = g.Create3DElements();
            // In the cross, insulation elements go into the list ahead of the body elements,
            // whereas the other fittings here add the body first.
            if ( insulationThickness > 0.001)
            {
                List<ElementHolder> insulation = g.CreateInsulation(insulationThickness);
                elements.AddRange(insulation);
            }

            if (outElements != null)
            {
                elements.AddRange(outElements);
            }

            // The fitting's center point is placed _mainLength along X from the origin.
            AddCenterPoint( DPoint3d.FromXYZ(_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }

        public override List<ElementHolder> CreateKeyPoints()
        {
            // The cross supplies no key points.
            return null;
        }

        public override void Setup()
        {
            base.Setup();

            double outlet =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            double run =             _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            double branch =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

            // A zero run or branch length makes that leg match the outlet; for example, outlet 5
            // with run and branch 0 gives 5 for all three.
            if (run == 0)
                run = outlet;

            if (branch == 0)
                branch = outlet;

            // LENGTH is written back only on writable instances and is set to run plus outlet, so
            // the example above stores 10.
            if (!_bmECObject.Instance.IsReadOnly)
            {
                _bmECObject.SetDoubleValue("LENGTH", run + outlet);
            }

            portInitializationSetup(outlet, run, branch);
        }
    }

    public class ReducingPipingCross : PipingCross
    {
        public ReducingPipingCross()
        {
        }
    }

    public class PipingLateral : ThreePortPipingComponent
    {
        /// <summary>
        /// Branch angle in degrees, read from BRANCH_ANGLE, with 45 used when it is zero.
        /// </summary>
        private double angle;

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            Setup();

            RoundLateralDraw g = new RoundLateralDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, angle);
            List<ElementHolder> outElements = g.Create3DElements();

            if (outElements != null)
            {
                elements.AddRange(outElements);
            }

            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulation = g.CreateInsulation(insulationThickness);
                elements.AddRange(insulation);
            }
            AddCenterPoint( DPoint3d.FromXYZ(_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }

        public override void Setup()
        {
            base.Setup();


            double outlet =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            double run =             _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            double branch =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
            angle =                  _bmECObject.GetDoubleValue("BRANCH_ANGLE");

            if (run == 0)
                run = outlet;

            if (branch == 0)
                branch = outlet;

            // A zero or missing BRANCH_ANGLE gives a 45 degree branch.
            if (angle == 0)
                angle = 45;

            if (!_bmECObject.Instance.IsReadOnly)
            {
                _bmECObject.SetDoubleValue("LENGTH", run + outlet);
            }

            // The lateral passes its one branch angle, unlike the wye, which passes a pair.
            portInitializationSetup(outlet, run, branch, angle);
        }
    }

    public class ReducingPipingLateral : PipingLateral
    {
        public ReducingPipingLateral()
        {
        }
    }

    public class PipingWye : ThreePortPipingComponent
    {
        /// <summary>
        /// Always set to 45 by Setup; it is protected so that ReducingPipingWye can pass it to its
        /// own draw class.
        /// </summary>
        protected double angle;

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            Setup();

            RoundWyeDraw g = new RoundWyeDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, angle);
            List<ElementHolder> outElements = g.Create3DElements();
            if (outElements != null)
            {
                elements.AddRange(outElements);
            }
            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulation = g.CreateInsulation(insulationThickness);
                elements.AddRange(insulation);
            }
            AddCenterPoint( DPoint3d.FromXYZ(_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }

        public override void Setup()
        {
            base.Setup();

            // get the values from our ecobject or use possible use defaults                                         
            double outlet =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            double run =             _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            double branch =          _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
            // The wye ignores any stored branch angle and always uses 45 degrees.
            angle = 45;

            if (run == 0)
                run = outlet;

            if (branch == 0)
                branch = outlet;

            if (!_bmECObject.Instance.IsReadOnly)
            {
                // For the wye, LENGTH is the outlet length alone, not run plus outlet as for the
                // cross and lateral.
                _bmECObject.SetDoubleValue("LENGTH", outlet);
            }

            // The two legs are given opposite angles, -45 and 45, so they mirror each other about
            // the main axis.
            portInitializationSetup(outlet, run, branch, -angle, angle);
        }
    }

    public class ReducingPipingWye : PipingWye
    {
        /// <summary>
        /// Differs from the wye by using the reducing draw class, checking the insulation list for
        /// null, and adding no center point.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            Setup();

            RoundReducingWyeDraw g = new RoundReducingWyeDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, angle);
            List<ElementHolder> outElements = g.Create3DElements();
            if (outElements != null)
            {
                elements.AddRange(outElements);
            }
            if (insulationThickness > 0.001)
            {
                outElements = g.CreateInsulation(insulationThickness);
                if (outElements != null)
                {
                    elements.AddRange(outElements);
                }
            }
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }
    }

    public class PipeTeeBaseType : PipingTee
    {
        /// <summary>
        /// Base dimensions for the flanged-base tee, read in Setup after base.Setup and passed
        /// unchanged to TeeBaseTypeDraw.
        /// </summary>
        protected double baseDiameter = 0.0;
        protected double baseThickness = 0.0;
        protected double baseLength = 0.0;
        protected double ribThickness = 0.0;

        public PipeTeeBaseType()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication application = new BMApplication();

            Setup();

            TeeBaseTypeDraw g = new TeeBaseTypeDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, baseLength, baseDiameter, baseThickness, ribThickness);
            List<ElementHolder> outElements = g.Create3DElements();
            if (outElements != null)
            {
                foreach (ElementHolder elFormat in outElements)
                    elFormat.SetGraphicsType(BMdGraphicsType.BMdGT_BaseTypeDrawing, false);

                elements.AddRange(outElements);
            }
            if (insulationThickness > 0.001)
            {
                outElements = g.CreateInsulation(insulationThickness);
                if (outElements != null)
                {
                    foreach (ElementHolder element in outElements)
                        element.SetGraphicsType(BMdGraphicsType.BMdGT_Insulation, false);
                    
                    elements.AddRange(outElements);
                }
            }
            AddCenterPoint( DPoint3d.FromXYZ(_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();
            // The centerline is added after the end preps, so the symbology pass that follows also
            // covers it.
            CreateCenterline();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }
    
        /// <summary> 
        /// Draws the centerline of the flanged base tee.
        /// @group 3D Geometry Creation Functions
        /// </summary>
        public void CreateCenterline()
        {
            // Locals shadow the port fields with the same values, so the rest of the method reads
            // them by their short names.
            FluidPort mainPort = this.mainPort;
            FluidPort runPort = this.runPort;
            FluidPort branchPort = this.branchPort;

            List<ElementHolder> centerline = new List<ElementHolder>();

            double engagementlength = BMEndPrepHelper.GetEngagementLength(mainPort);
            var runLocation = runPort.Location;
            var portLocation = DPoint3d.FromXYZ(runLocation.X, runPort.Location.Y, runPort.Location.Z);
            var mainLocation = mainPort.Location;
            var mainSideLocation = DPoint3d.FromXYZ(mainLocation.X, mainPort.Location.Y, mainPort.Location.Z);
            var mainEngagementLocation = DPoint3d.FromXYZ(_mainLength, mainPort.Location.Y, mainPort.Location.Z);
            var branchLocation = branchPort.Location;
            var branchOuter = DPoint3d.FromXYZ(branchLocation.X, branchPort.Location.Y, branchPort.Location.Z);
            // Two centerline segments are drawn: one along the run from the main port to the run
            // port, and one from the point _mainLength along X, at the main port's Y and Z, out to
            // the branch port.
            centerline.Add(_app.CreateLineElement(mainSideLocation, portLocation));
            centerline.Add(_app.CreateLineElement(mainEngagementLocation, branchOuter));
            
            // Null line elements are skipped when tagging but are still added to elements.
            foreach (ElementHolder cl in centerline)
            {
                if (cl != null)
                    cl.SetGraphicsType(BMdGraphicsType.BMdGT_Centerline, false);
            }

            elements.AddRange(centerline);
        }

        public override void Setup()
        {
            base.Setup();
            
            baseDiameter = _bmECObject.GetDoubleValue("DESIGN_DIAMETER_FOR_BASE_OF_FLANGED_BASE_FITTING");
            baseThickness = _bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_BASE_FOR_FLANGED_BASE_FITTING");
            baseLength = _bmECObject.GetDoubleValue("LENGTH_CENTER_TO_BASE_FOR_FLANGED_BASE_FITTING");
            ribThickness = _bmECObject.GetDoubleValue("DESIGN_THICKNESS_OF_RIBS_FOR_FLANGED_BASE_FITTING");
        }
    }

    /// <summary>
    /// Uses the inherited Setup and differs from the plain tee only in its draw class,
    /// RadialRoundTeeDraw.
    /// </summary>
    public class RadialPipeTee : PipingTee
    {
        public RadialPipeTee()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication application = new BMApplication();

            Setup();

            RadialRoundTeeDraw g = new RadialRoundTeeDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort);
            List<ElementHolder> outElements = g.Create3DElements();
            if (outElements != null)
            {
                elements.AddRange(outElements);
            }
            if (insulationThickness > 0.001)
            {
                List<ElementHolder> insulation = g.CreateInsulation(insulationThickness);
                elements.AddRange(insulation);
            }
            AddCenterPoint( DPoint3d.FromXYZ(_mainLength, 0, 0));
            AdjustGeometryForFemaleEndPreps(mainPort);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            return elements;
        }            
    }
}
