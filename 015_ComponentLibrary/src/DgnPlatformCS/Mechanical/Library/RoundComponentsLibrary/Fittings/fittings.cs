/*
 * Builds the 3D geometry for a family of round pipe fittings: a seal gasket, caps, plugs, a basket
 * strainer, reducers, bushings, adapters and couplings. Each class reads its dimensions from the
 * EC object `_bmECObject` in `Setup`, and that method ends by placing the ports.
 * `Create3DElements` then hands the dimensions and ports to a draw helper and collects the
 * returned element holders into the inherited `elements` list. It adds insulation and any
 * hexagonal hub to that list, runs the female end-prep adjustment and end-prep creation, and
 * applies model symbology to everything gathered. Most `Create3DElements` methods call `Setup`
 * first themselves; `PipeAdapter`, `PipeDresserCoupling` and `IPS_SealGasket` do not, so their
 * fields must already be filled by an earlier `Setup` call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// Seal drawn as a plain solid cylinder sized by the EC properties NOMINAL_DIAMETER and LENGTH.
    /// </summary>
    public class IPS_SealGasket : Seal
    {
        public IPS_SealGasket() : base()
        {
        }

        /// <summary>
        /// Reads only the two EC values and does not call `base.Setup`, so no port placement
        /// happens here; `Create3DElements` depends on this having run first, because it does not
        /// call `Setup` itself.
        /// </summary>
        public override void Setup()
        {
            diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
            length = _bmECObject.GetDoubleValue("LENGTH");
        }

        public override List<ElementHolder> Create3DElements()
        {
            // The list is recreated on every call, so repeated calls replace the previous geometry
            // instead of appending to it.
            elements = new List<ElementHolder>();

            BMApplication app = new BMApplication();
            try
            {
                List<ElementHolder> holder = new List<ElementHolder>();

                // Passing the same diameter twice gives a straight cylinder rather than a cone; it
                // is built at the origin with a zero direction vector, and the result becomes
                // primary graphics.
                Equipment.Cylindrical cylinder = new Equipment.Cylindrical(diameter,
                                        diameter,
                                        length,
                                        0,
                                        DPoint3d.FromXYZ(0, 0, 0),
                                        DVector3d.FromXYZ(0, 0, 0));
                holder = cylinder.Create3DElements();
                if (holder != null)
                {
                    foreach (ElementHolder element in holder)
                    {
                        element.SetGraphicsType(BMdGraphicsType.Primary, false);
                    }
                    elements.AddRange(holder);
                }

                // Symbology is applied once, after the cylinder holders are in `elements`; if the
                // cylinder returns null, the call runs on an empty list.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);
            }
            catch (Exception eee) { }
            return elements;
        }
    }

    /// <summary>
    /// One-port cap that can carry an optional hexagonal hub placed past the end preparation of its
    /// single port.
    /// </summary>
    public class PipeCap : OnePortPipingComponent
    {
        /// <summary>
        /// Overall cap length from the LENGTH property, handed to `CapDraw`.
        /// </summary>
        protected double componentLength;
        protected double mainDiameter;
        protected double hubWidth;
        protected double hubDepth;
        /// <summary>
        /// Across-flats size of the hex hub, from FLAT_LENGTH.
        /// </summary>
        protected double flatLength;

        public PipeCap()
            : base()
        {
            ;
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Any exception thrown after this point is caught below, so the caller gets whatever
            // holders were added before the failure.
            elements = new List<ElementHolder>();

            try
            {
                // Add setup
                Setup();

                // Add geometry
                CapDraw capDraw = new CapDraw(componentLength, mainPort);
                List<ElementHolder> holder = capDraw.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }


                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    // Insulation is only drawn for thicknesses above 0.001; a value of 0.0005, for
                    // example, produces none.
                    elements.AddRange(capDraw.CreateInsulation(insulationThickness));
                }

                // Hex nut hub 
                if (flatLength > 0 && hubDepth > 0 || hubWidth > 0)
                {

                    // The hub starts on the x axis at the end-prep length of the main port, so it
                    // sits just beyond the end preparation instead of overlapping it.
                    double endPrepLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
                    DPoint3d p1 = DPoint3d.FromXYZ(endPrepLength, 0, 0);

                    // Main port diameter is passed as both hub diameters, and the hub is extruded
                    // along +x by `hubDepth`.
                    NutHexagonal hub = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, mainPort.Diameter, p1, DVector3d.FromXYZ(1, 0, 0));
                    List<ElementHolder> elementHolderList2 = hub.Create3DElements();
                    if (elementHolderList2 != null)
                    {
                        foreach (ElementHolder holder1 in elementHolderList2)
                        {
                            holder1.SetGraphicsType(BMdGraphicsType.Primary, false);
                        }
                        elements.AddRange(elementHolderList2);
                    }

                }

                // Final adjustments
                AdjustGeometryForFemaleEndPreps(mainPort);
                // End preps are created after the female end-prep adjustment, and both happen
                // after all cap and hub geometry has been added.
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return elements;
        }

        public override void Setup()
        {
            // `base.Setup` runs first so that `mainPort` and the insulation data exist before the
            // cap-specific values are read.
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
            hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");

            flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");
            if (mainPort != null)
            {
                // `mainDiameter` is only filled when a main port exists; otherwise it keeps its
                // previous value.
                mainDiameter = BMEndPrepHelper.GetEndPrepDia(mainPort);
            }

            // Ports are placed only after every dimension has been read.
            portInitializationSetup();
        }
    }

    /// <summary>
    /// One-port plug whose geometry depends on its head type and on whether the port has a
    /// compression end.
    /// </summary>
    public class PipePlug : OnePortPipingComponent
    {
        protected double componentLength;
        /// <summary>
        /// Head style string from HEAD_TYPE, passed unchanged to `PlugDraw`; it starts as an empty
        /// string until `Setup` overwrites it.
        /// </summary>
        protected string headType = "";

        public PipePlug()
            : base()
        {
            ;
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Add setup
                Setup();

                // Add geometry
                PlugDraw plugDraw;

                // Only the COMPRESSION_END preparation selects the `PlugDraw` overload with the
                // extra `true` argument; every other value, including an unknown string, takes the
                // default branch. A null `mainPort` throws here and is caught below.
                switch (mainPort.EndPreparation)
                {
                    case "COMPRESSION_END":
                        plugDraw = new PlugDraw(componentLength, mainPort, headType, true);
                        break;

                    default:
                        plugDraw = new PlugDraw(componentLength, mainPort, headType);
                        break;
                }

                List<ElementHolder> holder = plugDraw.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }


                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    // Insulation uses the same 0.001 threshold as the other fittings.
                    elements.AddRange(plugDraw.CreateInsulation(insulationThickness));
                }

                // Final adjustments
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // HEAD_TYPE is read as a string and stored as-is; it is not checked here.
            headType = _bmECObject.GetStringValue("HEAD_TYPE");
            portInitializationSetup();
        }
    }

    /// <summary>
    /// Pipe end that uses the `PipePlug` setup and geometry unchanged.
    /// </summary>
    public class PipeEnd : PipePlug
    {
        public PipeEnd()
            : base()
        {
            ;
        }
    }

    /// <summary>
    /// Three-port strainer with a main, a run and a branch port. Its body is drawn by
    /// `DrawBasketStrainer`, and a centerline joins the main and run ports.
    /// </summary>
    public class BasketStrainer : ThreePortPipingComponent
    {
        protected double componentLength;
        /// <summary>
        /// Center-to-branch-end distance, which also sets where the branch port is placed.
        /// </summary>
        protected double branchLength;
        /// <summary>
        /// Basket depth; `Setup` replaces a zero value with `branchLength`.
        /// </summary>
        protected double depth;

        public BasketStrainer()
            : base()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Add setup
                Setup();

                // The three ports and the three dimensions from `Setup` are passed straight to the
                // draw helper, which produces both the body and its insulation.
                DrawBasketStrainer basketStrainers = new DrawBasketStrainer(mainPort,
                                                          runPort,
                                                          branchPort,
                                                          componentLength,
                                                          branchLength,
                                                          depth);

                List<ElementHolder> holder = basketStrainers.Create3DElements();
                BMApplication app = new BMApplication();

                if (holder != null)
                {
                    elements.AddRange(holder);
                }

                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    elements.AddRange(basketStrainers.CreateInsulation(insulationThickness));
                }

                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                // The centerline is added after the end preps, so it is among the holders that
                // receive the final symbology call.
                CreateCenterline();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return elements;
        }

        /// <summary>
        /// Draws one straight line from the main port location to the run port location; despite
        /// the local name `branchport`, it holds `runPort`. The line is marked as secondary
        /// graphics and appended to `elements`.
        /// </summary>
        public void CreateCenterline()
        {
            FluidPort mainport = mainPort;
            FluidPort branchport = runPort;

            List<ElementHolder> allelements = new List<ElementHolder>();

            // These end-prep and engagement lengths are computed, but the line runs between the
            // raw port locations.
            double endPrepLength = BMEndPrepHelper.GetEndPrepLength(mainport);
            double endPrepBLength = BMEndPrepHelper.GetEndPrepLength(branchport);
            double engagementLengthA = BMEndPrepHelper.GetEngagementLength(mainport);

            DPoint3d spoint;
            DPoint3d epoint;

            epoint = DPoint3d.FromXYZ(branchport.Location.X, branchport.Location.Y, branchport.Location.Z);
            spoint = DPoint3d.FromXYZ(mainport.Location.X, mainport.Location.Y, mainport.Location.Z);

            // `_app` is an inherited application object, not the local `BMApplication` created in
            // `Create3DElements`.
            allelements.Add(_app.CreateLineElement(spoint, epoint));

            foreach (ElementHolder holder in allelements)
            {
                // A null holder from `CreateLineElement` is skipped when the graphics type is set,
                // but it is still added to `elements` below.
                if (holder != null)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Secondary, false);
                }
            }

            elements.AddRange(allelements);
        }


        /// <summary>
        /// Method to setup all common properties for the pipe. 
        /// </summary>
        public override void Setup()
        {
            try
            {
                base.Setup();
                componentLength = _bmECObject.GetDoubleValue("LENGTH");
                branchLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
                depth = _bmECObject.GetDoubleValue("DEPTH");

                // The main and run ports are each placed half the body length from the center, and
                // the branch port at `branchLength`; for example, a length of 10 and a branch of 6
                // give offsets of 5, 5 and 6.
                portInitializationSetup(componentLength / 2, componentLength / 2, branchLength);
                // The depth fallback runs after port placement, so it changes only the basket
                // drawing, not the port positions.
                if (depth == 0)
                {
                    depth = branchLength;
                }
            }
            catch (Exception es)
            {
                string s = es.Message;
            }
        }
    }

    public class ConcentricSwagedPipeNipple : ConcentricPipingReducer
    {
        // note that behavior does not change from ConcenctricPipingReducer, despite the class name
        public ConcentricSwagedPipeNipple()
            : base()
        {
        }
    }

    public class EccentricSwagedPipeNipple : EccentricPipingReducer
    {
        // note that behavior does not change from EccenctricPipingReducer, despite the class name
        public EccentricSwagedPipeNipple()
            : base()
        {
        }
    }

    #region "All RL Fittings Draw Sections:"

    /// <summary>
    /// Reducer inserted into a pipe. It switches to a hex-hub form when all three hub dimensions
    /// are positive.
    /// </summary>
    public class InsertPipeReducer : Reducer
    {
        protected double hubWidth;
        protected double hubDepth;
        protected double flatLength;

        public InsertPipeReducer()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Add setup
                Setup();

                // A zero or negative LENGTH is replaced by 0.01, so the draw helper never receives
                // a non-positive length; -3, for example, becomes 0.01.
                if (componentLength <= 0)
                {
                    componentLength = 0.01;
                }

                InsertPipeReducerDraw insertPipeReducer;
                // In hub form, the run diameter is used for both ends and `flatLength` is passed
                // with a final 0. Otherwise the draw helper receives both ports and sizes each end
                // from its own port.
                if (flatLength > 0 && hubDepth > 0 && hubWidth > 0)
                {
                    insertPipeReducer = new InsertPipeReducerDraw(componentLength, runPort.Diameter, runPort.Diameter, flatLength, 0);
                }
                else
                {
                    insertPipeReducer = new InsertPipeReducerDraw(componentLength, mainPort, runPort);
                }

                List<ElementHolder> holder = insertPipeReducer.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }

                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    elements.AddRange(insertPipeReducer.CreateInsulation(insulationThickness));
                }


                // hubs are females only
                if (flatLength > 0 && hubDepth > 0 && hubWidth > 0)
                {
                    // The hub runs from the main port diameter to the run port diameter, starting
                    // at the main port location and extruding along +x.
                    NutHexagonal hub = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, runPort.Diameter, mainPort.Location, DVector3d.FromXYZ(1, 0, 0));
                    List<ElementHolder> elementHolderList2 = hub.Create3DElements();
                    if (elementHolderList2 != null)
                    {
                        foreach (ElementHolder holder1 in elementHolderList2)
                        {
                            holder1.SetGraphicsType(BMdGraphicsType.Primary, false);
                        }
                        elements.AddRange(elementHolderList2);
                    }

                    // Add a construction line demonstrating the pipe is part of the hub
                    DPoint3d pt = mainPort.Location;
                    BMApplication app = new BMApplication();
                    // The construction line goes from the main port location along x by
                    // `flatLength`, with y forced to 0; a port at (2, 1, 0) with flat length 3,
                    // for example, gives a line ending at (5, 0, 0).
                    ElementHolder elemHolder = app.CreateLineElement(pt, DPoint3d.FromXYZ(pt.x + flatLength, 0, pt.z));
                    if (elemHolder != null)
                    {
                        // A light weight, line style 4 and secondary graphics set this line apart
                        // from the primary body.
                        elemHolder.LineWeight = 1;
                        elemHolder.LineStyle = 4;
                        elemHolder.SetGraphicsType(BMdGraphicsType.Secondary, false);
                        elements.Add(elemHolder);
                    }
                }

                // Final adjustments
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return elements;
        }

        /// <summary>
        /// Method to setup all common properties for the pipe. 
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");

            hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
            hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");

            flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");

            // Alternate setup for ports to be set after reading properties from EC component
            portInitializationSetup(componentLength);
        }
    }

    /// <summary>
    /// Pipe bushing that keeps every `InsertPipeReducer` behavior.
    /// </summary>
    public class PipeBushings : InsertPipeReducer
    {
        public PipeBushings() : base() { }
    }

    /// <summary>
    /// Adapter joining two ports, with optional eccentricity, an optional hex hub, and a pipe-gap
    /// shift when the main end is a compression end.
    /// </summary>
    public class PipeAdapter : Reducer
    {
        /// <summary>
        /// Offset between the two centerlines, worked out in `Setup` or overridden by
        /// ALTERNATE_ECCENTRICITY.
        /// </summary>
        protected double eccentricOffset;
        /// <summary>
        /// Length used to place the ports; it is the full component length unless a port has a
        /// compression end.
        /// </summary>
        protected double pipeGap;
        /// <summary>
        /// Shell wall thickness for a compression end, a quarter of that port's diameter; it is
        /// otherwise left at its previous value, which is 0 on a new object.
        /// </summary>
        protected double shellThickness;
        protected double hubWidth;
        protected double hubDepth;
        protected double flatLength;

        /// <summary>
        /// This method does not call `Setup` and has no catch block, so `Setup` must already have
        /// run, and an exception here reaches the caller.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            Adapter adapter;
            if (flatLength > 0 && hubDepth > 0 && hubWidth > 0)
            {
                // Same two-way choice as `InsertPipeReducer`: with a hex hub, the run diameter is
                // used for both ends; otherwise the eccentric offset and shell thickness are
                // passed along with both ports.
                adapter = new Adapter(componentLength, runPort.Diameter, runPort.Diameter, flatLength, 0);
            }
            else
            {
                adapter = new Adapter(componentLength, mainPort, runPort, eccentricOffset, shellThickness);
            }

            List<ElementHolder> holder = adapter.Create3DElements();
            if (holder != null)
            {
                elements.AddRange(holder);
            }

            // Add insulation if necessary
            if (insulationThickness > 0.001)
            {
                elements.AddRange(adapter.CreateInsulation(insulationThickness));
            }

            // hubs are female port only 
            if (flatLength > 0 && hubDepth > 0 && hubWidth > 0)
            {

                NutHexagonal hub = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, runPort.Diameter, mainPort.Location, DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> elementHolderList2 = hub.Create3DElements();
                if (elementHolderList2 != null)
                {
                    foreach (ElementHolder holder1 in elementHolderList2)
                    {
                        holder1.SetGraphicsType(BMdGraphicsType.Primary, false);
                    }
                    elements.AddRange(elementHolderList2);
                }

                // Add a construction line demonstrating the pipe is part of the hub
                DPoint3d pt = mainPort.Location;
                BMApplication app = new BMApplication();
                ElementHolder elemHolder = app.CreateLineElement(pt, DPoint3d.FromXYZ(pt.x + flatLength, 0, pt.z));
                if (elemHolder != null)
                {
                    elemHolder.LineWeight = 1;
                    elemHolder.LineStyle = 4;
                    elemHolder.SetGraphicsType(BMdGraphicsType.Secondary, false);
                    elements.Add(elemHolder);
                }
            }

            // Final adjustments
            AdjustGeometryForFemaleEndPreps(mainPort);
            // For a compression main end, all geometry gathered so far is shifted by
            // -(componentLength - pipeGap) along x before the end preps are made; a length of 8
            // with a gap of 2, for example, shifts it by -6.
            if (mainPort != null && mainPort.EndPreparation == "COMPRESSION_END")
            {
                BMApplication app = new BMApplication();
                elements = app.TranslateElement(elements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(-(componentLength - pipeGap), 0, 0));
            }
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            return elements;
        }

        /// <summary>
        /// Method to setup all common properties for the pipe. 
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            componentLength = _bmECObject.GetDoubleValue("LENGTH");

            hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
            hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");

            flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");
            // rl eccentric reducer used both to set endprep different OD ports as well as different center line positions
            // the first check determines if Location matches and endPrep doesn't, which would indicate concentric ends in that case
            if (mainPort != null && runPort != null)
            {
                // If both ports still sit at the origin, they have not been separated yet, so the
                // offset is taken as half the difference in diameters; diameters 4 and 2, for
                // example, give 1.
                DPoint3d instanceBasePoint = DPoint3d.FromXYZ( 0.0, 0.0, 0.0 );
                if (mainPort.Location.IsEqual( ref instanceBasePoint ) &&
                    runPort.Location.IsEqual( ref instanceBasePoint ))
                {
                    eccentricOffset = ( mainPort.Diameter /2.0) - (runPort.Diameter /2.0);
                }
                else
                {
                    DPoint3d mainEndLocation = BMEndPrepHelper.componentEndLocation( mainPort );
                    DPoint3d runhEndLocation = BMEndPrepHelper.componentEndLocation( runPort );
                    // Otherwise the offset is the remaining side of a right triangle whose
                    // hypotenuse is the distance between the port ends and whose other side is the
                    // length. A distance of 5 with a length of 4 gives sqrt(25 - 16) = 3.
                    double distanceApart = mainEndLocation.Distance( ref runhEndLocation );
                    if (distanceApart > componentLength)
                    {
                        eccentricOffset = System.Math.Pow( System.Math.Abs( System.Math.Pow( distanceApart, 2 ) - System.Math.Pow( componentLength, 2 ) ), 0.5 );
                    }
                    else
                    {
                        eccentricOffset = ( mainPort.Diameter / 2.0) - (runPort.Diameter /2.0);
                    }
                }
            }
            // An ALTERNATE_ECCENTRICITY entry in the instance's extended data overrides any offset
            // calculated above, and is read as a boxed double.
            if( _bmECObject.Instance.ExtendedData.ContainsKey("ALTERNATE_ECCENTRICITY") )
            {
                eccentricOffset = (double)_bmECObject.Instance.ExtendedData["ALTERNATE_ECCENTRICITY"];
            }

            pipeGap = componentLength;
            // PIPE_GAP is only read when either port has a compression end; otherwise the gap
            // stays equal to the full length.
            if ((mainPort != null && mainPort.EndPreparation == "COMPRESSION_END") ||
                (runPort != null && runPort.EndPreparation == "COMPRESSION_END"))
            {
                pipeGap = _bmECObject.GetDoubleValue("PIPE_GAP");

                // The gap is clamped to between a tenth and three quarters of the length, and the
                // clamped value is written back to the EC object. With a length of 8, a gap of 0.5
                // becomes 0.8 and a gap of 7 becomes 6.
                if (pipeGap < componentLength/10)
                {
                    _bmECObject.SetDoubleValue("PIPE_GAP", pipeGap = componentLength/10);
                }
                if (pipeGap > componentLength*.75)
                {
                    _bmECObject.SetDoubleValue("PIPE_GAP", pipeGap = componentLength*.75);
                }

                // When both ends are compression ends, the main port decides the shell thickness.
                if (mainPort.EndPreparation == "COMPRESSION_END")
                {
                    shellThickness = .25 * mainPort.Diameter;
                }
                else if (runPort.EndPreparation == "COMPRESSION_END")
                {
                    shellThickness = .25 * runPort.Diameter;
                }
            }

            // Alternate setup for ports to be set after reading properties from EC component
            portInitializationSetup(pipeGap);
        }
    }

    /// <summary>
    /// Bellows-based flexible coupling fixed at two arches.
    /// </summary>
    public class PipeFlexibleCoupling : Bellows
    {
        public PipeFlexibleCoupling() 
        {
        }

        public override void Setup()
        {
            base.Setup();

            // The arch count is set after `base.Setup`, so it overrides whatever the base read,
            // and ports are then placed using `componentLength`.
            archCount = 2;
            portInitializationSetup(componentLength);
        }
    }

    /// <summary>
    /// Dresser coupling: a pipe joint with an outer box whose wall thickness comes from
    /// BOX_DIAMETER.
    /// </summary>
    public class PipeDresserCoupling : Reducer
    {
        private double shellThickness;
        private double pipeGap;

        public PipeDresserCoupling() : base() {}

        /// <summary>
        /// `Setup` is not called here, so `pipeGap`, `shellThickness` and the ports must already
        /// have been set by an earlier `Setup` call.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {

                // As in `InsertPipeReducer`, a non-positive length is raised to 0.01 before
                // drawing.
                if (componentLength <= 0)
                {
                    componentLength = 0.01;
                }

                DresserCoupling pipe = new DresserCoupling(componentLength, mainPort, runPort, shellThickness);
                List<ElementHolder> holder = pipe.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }

                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    elements.AddRange(pipe.CreateInsulation(insulationThickness));
                }

                AdjustGeometryForFemaleEndPreps(mainPort);

                BMApplication app = new BMApplication();
                // The whole assembly is shifted by half the difference between length and gap; a
                // length of 10 with a gap of 4, for example, gives -3 along x, centering the gap
                // between the ports.
                elements = app.TranslateElement(elements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(-(componentLength - pipeGap) / 2.0, 0, 0));
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);

            }
            catch (Exception e)
            {
                if (e != null)
                {
                    string s = e.Message;
                }
            }
            return elements;
        }

        /// <summary>
        /// Method to setup all common properties for the pipe. 
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            // PIPE_GAP is capped at half the length, and the cap is written back to the EC object.
            // With a length of 10, a gap of 7 becomes 5, and a gap of 3 is kept as it is.
            pipeGap = _bmECObject.GetDoubleValue("PIPE_GAP");
            if (pipeGap > componentLength / 2.0)
            {
                _bmECObject.SetDoubleValue("PIPE_GAP", pipeGap = componentLength / 2.0);
            }
            // Ports are placed from the capped gap before the box diameter is read, since the
            // ports do not depend on it.
            portInitializationSetup(pipeGap);

            double boxDia = _bmECObject.GetDoubleValue("BOX_DIAMETER");
            if (mainPort != null)
            {
                // The shell is half the difference between the box diameter and the main port
                // diameter; a box of 6 on a main port of 4, for example, gives 1.
                shellThickness = (boxDia - mainPort.Diameter) / 2.0;
            }
        }
    }

    /// <summary>
    /// Coupling that keeps every `NipplePipe` behavior.
    /// </summary>
    public class PipeCoupling : NipplePipe
    {
        public PipeCoupling()
            : base()
        {
        }
    }
    
    /// <summary>
    /// Reducing coupling drawn by `ReducerCouplingDraw`, with an optional hex hub and a final
    /// length adjustment.
    /// </summary>
    public class PipeReducingCoupling : Reducer
    {
        /// <summary>
        /// Component length from LENGTH, kept in its own field and used both for drawing and for
        /// port placement.
        /// </summary>
        protected double Length;
        private double hubWidth;
        private double hubDepth;
        private double flatLength;

        public PipeReducingCoupling()
        {
            ;
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Add setup
                Setup();

                // Add geometry
                ReducerCouplingDraw reducingPipe = new ReducerCouplingDraw(Length, mainPort, runPort);
                List<ElementHolder> holder = reducingPipe.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }

                // Only hub depth and width are tested here, not `flatLength`, so a hub can be
                // built with a zero flat length.
                if (hubDepth > 0 && hubWidth > 0)
                {
                    // The hub starts at the main port's end-prep length on the x axis and runs
                    // from the main diameter to the run diameter.
                    NutHexagonal hub = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, runPort.Diameter, DPoint3d.FromXYZ(BMEndPrepHelper.GetEndPrepLength( mainPort), 0, 0), DVector3d.FromXYZ(1, 0, 0));
                    List<ElementHolder> holder2 = hub.Create3DElements();
                    if (holder2 != null)
                    {
                        foreach (ElementHolder item in holder2)
                        {
                            item.SetGraphicsType(BMdGraphicsType.Primary, false);
                        }
                        elements.AddRange(holder2);
                    }
                }


                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    // The insulation result is null-checked before it is appended, unlike in the
                    // fittings above.
                    holder = reducingPipe.CreateInsulation(insulationThickness);
                    if (holder != null)
                    {
                        elements.AddRange(holder);
                    }
                }

                // Final adjustments
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);
                // `LengthAdjustment` runs after symbology has been applied to all geometry, making
                // it the last step.
                LengthAdjustment();

            }
            catch (Exception e)
            {
                if (e != null)
                {
                    string s = e.Message;
                }
            }
            return elements;
        }

        /// <summary>
        /// Method to setup all common properties for the pipe. 
        /// </summary>
        public override void Setup()
        {
            // Property or port-setup failures are caught inside `Setup` itself, so
            // `Create3DElements` carries on with whatever values had already been read.
            try
            {
                base.Setup();

                Length = _bmECObject.GetDoubleValue("LENGTH");
                hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
                hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");

                flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");
                portInitializationSetup(Length);
            }
            catch (Exception es)
            {
                string s = es.Message;
            }
        }
    }

    /// <summary>
    /// Half coupling drawn as a straight pipe piece with the same diameter at both ends.
    /// </summary>
    public class PipeHalfCoupling : PipeCoupling
    {
        public PipeHalfCoupling()
            : base()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Adding setup
                Setup();

                // Add geometry
                // For Pipe nipple - main and run diameters are identical
                PipeDraw halfCoupling = new PipeDraw(Length, runPort.Diameter, runPort.Diameter, mainPort, runPort);
                List<ElementHolder> holder = halfCoupling.Create3DElements();
                if (holder != null)
                {
                    elements.AddRange(holder);
                }

                // Add insulation if necessary
                if (insulationThickness > 0.001)
                {
                    // Insulation is added only above the 0.001 threshold and only when the draw
                    // helper returns a non-null list.
                    holder = halfCoupling.CreateInsulation(insulationThickness);
                    if (holder != null)
                    {
                        elements.AddRange(holder);
                    }
                }

                // Final adjustments
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Model, _bmECObject);
                // As in `PipeReducingCoupling`, the length adjustment comes after symbology, as
                // the final step.
                LengthAdjustment();

            }
            catch (Exception e)
            {
                if (e != null)
                {
                    string s = e.Message;
                }
            }
            return elements;
        }
    }
    #endregion
}
