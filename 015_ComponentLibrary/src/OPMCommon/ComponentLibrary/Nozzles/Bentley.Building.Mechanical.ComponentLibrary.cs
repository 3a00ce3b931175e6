/*
 * Builds the 3D graphics, port placement and placement points for three nozzle components. It also
 * gives three other component types fixed answers to the IBMechComponent queries. Each nozzle's
 * Create3DElements calls Setup first. Setup reads LENGTH, INSULATION_THICKNESS and the port data
 * from _bmECObject and the ports into fields. The geometry methods then draw from those fields,
 * add an enlarged insulation pass when the thickness is large enough, then end preps and
 * symbology, and the two BaseNozzle types end with SetTransform. Setup places the port on the
 * local X axis, so geometry and port share one local frame. The other three classes keep only a
 * discipline number.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Nozzles {

    /// <summary>
    /// A straight nozzle drawn as one cylinder along +X. Its far end sits at x = mainLength, and
    /// its port sits at or behind the origin, facing -X.
    /// </summary>
    public class Nozzle : BaseNozzle {

        /// <summary>
        /// These fields are filled by Setup and read by CreateGeometry and Create3DElements. They
        /// hold defaults or old values until Setup has run.
        /// </summary>
        protected double mainLength;
        protected double mainDiameter;
        /// <summary>
        /// mainOffset is the x where the body starts. It is the end-prep length of _ports[0], or 0
        /// when the port is a female socket-weld or threaded end with a positive depth.
        /// </summary>
        protected double mainOffset;
        protected double insulationThickness;

        /// <summary>
        /// The nozzle starts with one FluidPort in _ports. flipNozzle starts false, and only a
        /// negative LENGTH in Setup turns it on.
        /// </summary>
        public Nozzle() {
            flipNozzle = false;
            _ports.Add(new Bentley.Building.Mechanical.Components.FluidPort());
        }

        private System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> CreateGeometry(double diameter) {
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> elements = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

            Bentley.Geometry.DPoint3d ptStart = Bentley.Geometry.DPoint3d.FromXYZ(mainOffset, 0, 0);
            Bentley.Geometry.DVector3d axis = Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0);
            // The cylinder starts at (mainOffset,0,0) and runs along +X for mainLength -
            // mainOffset, so it ends at x = mainLength. For example, LENGTH 0.3 and mainOffset
            // 0.05 give a 0.25 body from x 0.05 to 0.3. Taking diameter as a parameter lets the
            // same path draw any size.
            Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylinder = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(diameter, diameter, (mainLength - mainOffset), 0.0, ptStart, axis);
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> cylElements = cylinder.Create3DElements();

            // A null result from Cylindrical yields an empty list, so callers can AddRange it
            // without a null check.
            if (cylElements != null) {
                foreach (Bentley.Building.Mechanical.Components.ElementHolder element in cylElements) {
                    element.SetGraphicsType(Bentley.Building.Mechanical.Components.BMdGraphicsType.NOZZLE);
                }

                elements.AddRange(cylElements);
            }
            return elements;
        }

        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements() {
            try {

                // elements is reused between calls, so it is emptied first. Setup must run before
                // any geometry because CreateGeometry reads the fields that Setup fills.
                elements.Clear();
                Setup();

                System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> el = CreateGeometry(mainDiameter);
                // Only the body is marked as model here; the insulation below gets
                // MarkAsInsulation instead.
                MarkAsModel(el);

                elements.AddRange(el);
                // Insulation is drawn only above 0.0001; any thinner value counts as none.
                if (insulationThickness > 0.0001) {
                    // An exception while building insulation is caught here, so the body, end
                    // preps, symbology and transform are still produced.
                    try {
                        System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> elInsulation = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

                        Bentley.Geometry.DPoint3d pt = Bentley.Geometry.DPoint3d.FromXYZ(0, 0, 0);
                        Bentley.Building.Mechanical.Components.BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();

                        // Sizing for end 1
                        Bentley.Building.Mechanical.Components.BMechEndData endData1;
                        Bentley.Building.Mechanical.Components.BMechEndData endData2;

                        endData1 = null;
                        endData2 = null;

                        // ENDPOINT
                        endData1 = new Bentley.Building.Mechanical.Components.BMechEndData();
                        endData2 = new Bentley.Building.Mechanical.Components.BMechEndData();

                        // Both ends are round, with width and depth equal to the insulated
                        // diameter. For example, diameter 0.1 with 0.025 insulation gives 0.15.
                        endData1.Width = mainDiameter + 2 * insulationThickness;
                        endData1.Depth = endData1.Width;
                        endData1.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.ROUND;

                        endData2.Width = mainDiameter + 2 * insulationThickness;
                        endData2.Depth = endData2.Width;
                        endData2.Shape = Bentley.Building.Mechanical.Components.BMdEndShape.ROUND;

                        gatheredElement.Cursor.Initialize();
                        gatheredElement.Cursor.Location = pt;

                        // Relative offset vector 
                        Bentley.Geometry.DPoint3d relativeOffset = Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);

                        // Geometry
                        gatheredElement.AddSurface(endData1, endData2, relativeOffset, Bentley.Building.Mechanical.Components.BMdGraphicsType.NOZZLE, Bentley.Building.Mechanical.Components.BMdComponentType.FITTING,
                                                    (mainLength - mainOffset), 0.040 - insulationThickness);
                        // The surface is built at the origin with the body's length, mainLength -
                        // mainOffset. It is then translated by (mainOffset,0,0) so it covers the
                        // same x span as the body cylinder.
                        Bentley.Geometry.DPoint3d origin = Bentley.Geometry.DPoint3d.FromXYZ(mainOffset, 0.0, 0.0);
                        Bentley.Geometry.DVector3d axis1 = Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0);
                        elInsulation.Add(gatheredElement.Create());
                        elInsulation = bmApp.TranslateElement(elInsulation, axis1, origin);

                        MarkAsInsulation(elInsulation);
                        elements.AddRange(elInsulation);

                    } catch (System.Exception) {
                    }
                }

                // The port with ID 1 is looked up again after Setup has moved it. The as cast
                // yields null if that entry is missing or is not a FluidPort.
                Bentley.Building.Mechanical.Components.FluidPort port = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetPortByID(_ports, 1) as Bentley.Building.Mechanical.Components.FluidPort;
                AdjustGeometryForFemaleEndPreps(port);

                // End preps are created after the body and insulation so they land in the same
                // elements list.
                CreateEndPreps();

                // Representational symbology is applied to every element gathered so far.
                // SetTransform runs last, once the end preps are in the list too.
                Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Representational, _bmECObject);
                SetTransform();

            } catch (System.Exception) {
            }

            // Any exception in the steps above is swallowed, so the returned list may be partial
            // or empty.
            return elements;
        }

        public override void Setup() {
            try {
                PopulatePorts();   // the nozzle's port instances (NOZZLE_HAS_PORT), as the other components' Setup does

                double adjustedLength = 0.0;

                // Get Port0.
                Bentley.Building.Mechanical.Components.FluidPort port = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetPortByID(_ports, 1) as Bentley.Building.Mechanical.Components.FluidPort;

                // Without a port with ID 1, Setup leaves every field as it was and does not place
                // the port.
                if (port == null) {
                    return;
                }

                // The offset comes from _ports[0], while the diameter and placement use the port
                // found by ID 1.
                mainOffset = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetEndPrepLength(_ports[0]);
                mainDiameter = port.Diameter;

                // Get parameters

                mainLength = _bmECObject.GetDoubleValue("LENGTH");
                // A negative LENGTH flags a flipped nozzle and its magnitude is used. For example,
                // -0.3 sets flipNozzle and gives mainLength 0.3.
                if (mainLength < 0) {
                    flipNozzle = true;
                    mainLength = mainLength * -1;
                }

                // For a female socket-weld or threaded port, a positive socket depth or thread
                // length becomes adjustedLength. For example, SocketDepth 0.02 gives 0.02.
                if ((port.EndPreparation == "SOCKET_WELD_FEMALE") && port.SocketDepth > 0) {
                    adjustedLength = port.SocketDepth;

                } else if ((port.EndPreparation == "THREADED_FEMALE") && port.ThreadedLength > 0) {
                    adjustedLength = port.ThreadedLength;
                }

                // A female end replaces the end-prep offset. The body then starts at x = 0 and
                // only the port is moved back.
                if (adjustedLength > 0) {
                    mainOffset = 0.0;
                }

                insulationThickness = _bmECObject.GetDoubleValue("INSULATION_THICKNESS");
                // The port sits at (-adjustedLength,0,0), facing -X with +Z as orientation. For
                // example, SocketDepth 0.02 puts it at x = -0.02, behind the body start.
                port.Location = Bentley.Geometry.DPoint3d.FromXYZ(-adjustedLength, 0, 0);
                port.Direction = Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0);
                port.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);

            } catch (System.Exception) {
            }
        }
    }

    /// <summary>
    /// An elbow nozzle made of a port-side leg along +X, a torus bend, and a second leg along +Z.
    /// Its port is placed by the same rules as Nozzle.
    /// </summary>
    public class ElbowNozzle : BaseNozzle {

        protected double angle;
        protected double bendRadius;
        protected double diameter;
        protected double bendRadiusMultiplier;
        protected double faceToCenterOther;
        protected double faceToCenterPort;
        protected double otherPipeLength;
        protected double portPipeLength;
        /// <summary>
        /// tangentLength is the distance the bend takes up along each leg's axis. Setup derives it
        /// from bendRadius and angle.
        /// </summary>
        protected double tangentLength;
        protected double insulationThickness;
        protected double mainOffset;

        /// <summary>
        /// The nozzle starts with one FluidPort and flipNozzle false; only a negative LENGTH in
        /// Setup sets flipNozzle.
        /// </summary>
        public ElbowNozzle() {
            flipNozzle = false;
            _ports.Add(new Bentley.Building.Mechanical.Components.FluidPort());
        }

        /// <summary>
        /// The diameter parameter hides the field of the same name. The insulation call therefore
        /// widens the legs and the torus tube, while bendRadius and the leg lengths stay unchanged.
        /// </summary>
        private System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> CreateGeometry(double diameter) {
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> elementCollection = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

            Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical cylinder;
            Bentley.Geometry.DPoint3d ptStart;
            Bentley.Geometry.DVector3d axis;

            // The first leg starts at x = mainOffset and runs portPipeLength along +X.
            ptStart = Bentley.Geometry.DPoint3d.FromXYZ(mainOffset, 0, 0);
            axis = Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0);
            cylinder = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(diameter, diameter, portPipeLength, 0.0, ptStart, axis);

            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> cylinderMemberElements = cylinder.Create3DElements();
            if (cylinderMemberElements != null) {
                foreach (Bentley.Building.Mechanical.Components.ElementHolder element in cylinderMemberElements) {
                    element.SetGraphicsType(Bentley.Building.Mechanical.Components.BMdGraphicsType.NOZZLE);
                }

                elementCollection.AddRange(cylinderMemberElements);
            }

            // The torus starts where the first leg ends, at mainOffset + portPipeLength. Its bend
            // radius is bendRadius, its tube radius is half the given diameter, and it sweeps
            // angle degrees.
            ptStart = Bentley.Geometry.DPoint3d.FromXYZ(mainOffset + portPipeLength, 0, 0);
            Bentley.Building.Mechanical.ComponentLibrary.Equipment.Torus torus = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Torus(bendRadius, diameter / 2, Bentley.Geometry.Angle.FromDegrees(angle), ptStart);
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> torusMemberElements = torus.Create3DElements();

            if (torusMemberElements != null) {
                foreach (Bentley.Building.Mechanical.Components.ElementHolder element in torusMemberElements) {
                    element.SetGraphicsType(Bentley.Building.Mechanical.Components.BMdGraphicsType.NOZZLE);
                }

                elementCollection.AddRange(torusMemberElements);
            }

            // The second leg stands at x = faceToCenterPort, raised by tangentLength, and runs
            // otherPipeLength along +Z. Unless portPipeLength was clamped to zero, mainOffset +
            // portPipeLength + tangentLength equals faceToCenterPort.
            ptStart = Bentley.Geometry.DPoint3d.FromXYZ(faceToCenterPort, 0, tangentLength);
            axis = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);
            cylinder = new Bentley.Building.Mechanical.ComponentLibrary.Equipment.Cylindrical(diameter, diameter, otherPipeLength, 0.0, ptStart, axis);

            cylinderMemberElements = cylinder.Create3DElements();

            if (cylinderMemberElements != null) {
                foreach (Bentley.Building.Mechanical.Components.ElementHolder element in cylinderMemberElements) {
                    element.SetGraphicsType(Bentley.Building.Mechanical.Components.BMdGraphicsType.NOZZLE);
                }

                elementCollection.AddRange(cylinderMemberElements);
            }

            return elementCollection;
        }

        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements() {
            try {
                // elements is reused, so it is cleared. Setup must run first because
                // CreateGeometry reads every field it fills.
                elements.Clear();
                Setup();

                System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> el = CreateGeometry(diameter);
                elements.AddRange(el);
                if (insulationThickness > 0.0001) {
                    // Insulation redraws the same three pieces at diameter + 2 *
                    // insulationThickness; for example, 0.1 with 0.025 gives 0.15. It is drawn
                    // only above 0.0001.
                    System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> elInsulation = CreateGeometry(diameter + 2 * insulationThickness);

                    MarkAsInsulation(elInsulation);
                    elements.AddRange(elInsulation);
                }

                Bentley.Building.Mechanical.Components.FluidPort port = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetPortByID(_ports, 1) as Bentley.Building.Mechanical.Components.FluidPort;
                // The port with ID 1 is fetched after Setup has placed it; as yields null when the
                // entry is missing or is not a FluidPort.
                AdjustGeometryForFemaleEndPreps(port);

                CreateEndPreps();

                // Symbology covers body, insulation and end preps alike, and SetTransform runs
                // only after all of them are in the list.
                Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Representational, _bmECObject);
                SetTransform();

            } catch (System.Exception) {
            }

            // Exceptions above are swallowed, so the list may be partial or empty.
            return elements;
        }

        public override void Setup() {
            try {
                PopulatePorts();   // the nozzle's port instances (NOZZLE_HAS_PORT), as the other components' Setup does

                double adjustedLength = 0.0;
                double nominalDiameter;

                // Get Port0.
                Bentley.Building.Mechanical.Components.FluidPort port = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetPortByID(_ports, 1) as Bentley.Building.Mechanical.Components.FluidPort;

                if (port == null) {
                    return;
                }

                // mainOffset comes from _ports[0], like Nozzle. PARAM_T, read next, is the
                // face-to-center length of the second leg.
                mainOffset = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BMEndPrepHelper.GetEndPrepLength(_ports[0]);

                // Get parameters
                faceToCenterOther = _bmECObject.GetDoubleValue("PARAM_T");

                // LENGTH is the face-to-center length of the port leg. A negative value sets
                // flipNozzle and its magnitude is used.
                faceToCenterPort = _bmECObject.GetDoubleValue("LENGTH");
                if (faceToCenterPort < 0) {
                    flipNozzle = true;
                    faceToCenterPort = faceToCenterPort * -1;
                }

                // The angle and multiplier are fixed here, so the bend is 90 degrees with a radius
                // of 1.5 times the diameter.
                angle = 90.0;

                bendRadiusMultiplier = 1.5;

                nominalDiameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");

                insulationThickness = _bmECObject.GetDoubleValue("INSULATION_THICKNESS");

                // The diameter from the port may be zero.  Use nominal diameter in this case.
                diameter = port.Diameter;
                // A port diameter below 0.001 is treated as missing, and NOMINAL_DIAMETER is used
                // instead.
                if (diameter < 0.001) {
                    diameter = nominalDiameter;
                }

                // For example, diameter 0.1 gives bendRadius 0.15 and tangentLength 0.15 *
                // tan(45°) = 0.15. At 90 degrees the tangent length always equals the bend radius.
                bendRadius = bendRadiusMultiplier * diameter;
                tangentLength = bendRadius * System.Math.Tan((angle / 2) * System.Math.PI / 180);

                // For a female socket-weld or threaded port, a positive socket depth or thread
                // length moves the port back and sets mainOffset to 0.
                if ((port.EndPreparation == "SOCKET_WELD_FEMALE") && port.SocketDepth > 0) {
                    adjustedLength = port.SocketDepth;
                } else if ((port.EndPreparation == "THREADED_FEMALE") && port.ThreadedLength > 0) {
                    adjustedLength = port.ThreadedLength;
                }

                if (adjustedLength > 0) {
                    mainOffset = 0.0;
                }

                // The straight second leg is PARAM_T minus the tangent, clamped at zero. For
                // example, PARAM_T 0.1 with tangent 0.15 gives -0.05, which is drawn as no leg.
                otherPipeLength = faceToCenterOther - tangentLength;
                if (otherPipeLength < 0) {
                    otherPipeLength = 0;
                }

                // The port leg also subtracts mainOffset because it starts there. For example,
                // LENGTH 0.4, offset 0.05 and tangent 0.15 give 0.2, spanning x 0.05 to 0.25.
                portPipeLength = faceToCenterPort - mainOffset - tangentLength;
                if (portPipeLength < 0) {
                    portPipeLength = 0;
                }

                // The port goes to (-adjustedLength,0,0), facing -X with +Z as orientation, the
                // same as Nozzle.
                port.Location = Bentley.Geometry.DPoint3d.FromXYZ(-adjustedLength, 0, 0);
                port.Direction = Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0);
                port.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);

            } catch (System.Exception) {
            }
        }
    }

    /// <summary>
    /// A freeform nozzle has two modes. It is either a straight shell from the origin along +X with
    /// its port at the far end, or, in NOZZLE_LOCATER mode, just a circle and a direction line
    /// marking a nozzle spot.
    /// </summary>
    public class FreeformNozzle : Common.OnePortPipingComponent {
        protected double componentLength;
        protected double mainDiameter;

        /// <summary>
        /// Setup sets this from PLACEMENT_TYPE and it is false only for NOZZLE_LOCATER. It chooses
        /// locater or real graphics, and whether end preps are made.
        /// </summary>
        private bool bDrawNozzleGraphics = true;

        #region Constructors

        public FreeformNozzle() {
        }

        #endregion

        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements() {
            // A new list is made on each call instead of clearing the old one.
            this.elements = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();
            try {
                Setup();

                System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> elList;
                // The first pass draws the body. A second pass adds insulation only when the
                // thickness is above 0.001.
                elList = this.DrawGraphics(false);

                if (elList != null) {
                    this.elements.AddRange(elList);
                }

                // Draw insulation if any
                if (insulationThickness > 0.001) {
                    elList = this.DrawGraphics(true);
                    if (elList != null) {
                        this.elements.AddRange(elList);
                    }
                }

                // End preps are made only for real nozzle graphics, never for the locater.
                if (bDrawNozzleGraphics) {

                    // Check for end preps
                    AdjustGeometryForFemaleEndPreps(mainPort);

                    CreateEndPreps();
                }

                // The config variable picks the symbol basis. An empty or unset value falls back
                // to whether a pipeline is active.
                System.String strSymbologyAssignment = Bentley.Building.Mechanical.Api.BMECInstanceManager.FindConfigVariableName("OPM_FREEFORM_NOZZLE_SYMBOLOGY");

                bool bPipingAvailable = !(Bentley.Building.Mechanical.Api.BMECApi.Instance.GetActivePipeline() == null);

                // For example, unset with an active pipeline gives Schematic, and "PIPING" with no
                // pipeline gives Representational. Any other value always gives Representational.
                // The "PIPING" compare is case-sensitive.
                if (System.String.IsNullOrEmpty(strSymbologyAssignment)) {
                    if (bPipingAvailable == true) {
                        Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Schematic, _bmECObject);
                    } else {
                        Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Representational, _bmECObject);
                    }
                } else {
                    if ((strSymbologyAssignment == "PIPING") && (bPipingAvailable == true)) {
                        Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Schematic, _bmECObject);
                    } else {
                        Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Bentley.Building.Mechanical.Api.BMSymbolBasisType.Representational, _bmECObject);
                    }
                }
            } catch (System.Exception ex){
                string em = ex.Message;

            }

            // Exceptions above are caught, so the returned list may be partial or empty.
            return this.elements;
        }

        /// <summary>
        /// The locater path ignores bInsulation and returns its marker graphics on every call.
        /// </summary>
        private System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> DrawGraphics(bool bInsulation) {
            if (bDrawNozzleGraphics == false) {
                return this.DrawNozzleLocaterGraphics();
            }
            return this.DrawNozzleGraphics(bInsulation);
        }

        private System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> DrawNozzleGraphics(bool bDrawInsulation) {
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> collElements = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

            // The shell length is componentLength minus the port's end-prep length. For example,
            // LENGTH 0.5 and end prep 0.05 give 0.45, starting at the origin with identity
            // orientation.
            double portEndPrep = Common.DrawGeometry.BMEndPrepHelper.GetEndPrepLength(mainPort);
            double diameter = mainPort.Diameter;

            // The insulation pass widens the diameter by twice the thickness. It returns null when
            // the thickness is 0.001 or less, and Create3DElements skips a null list.
            if (bDrawInsulation) {
                if (this.insulationThickness > 0.001) {
                    diameter = diameter + 2 * this.insulationThickness;

                } else {
                    return null;
                }
            }

            Equipment.CylindricalShell memberOneCylinder = new Equipment.CylindricalShell(
                Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0),
                Bentley.Geometry.DMatrix3d.Identity,
                componentLength - portEndPrep, diameter, -1 * diameter / 10, true);

            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> coll = memberOneCylinder.Create3dElements();

            if (coll != null) {
                collElements.AddRange(coll);
            }

            return collElements;
        }

        /// <summary>
        /// The locater is a circle of radius mainDiameter/2 at the origin, plus a radius-long line
        /// from the origin along the port direction.
        /// </summary>
        private System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> DrawNozzleLocaterGraphics() {
            System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> locaterElements = new System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder>();

            try {
                // This clears the shared elements list and reruns Setup before reading
                // mainDiameter and mainPort.
                elements.Clear();

                Setup();

                double radius = mainDiameter / 2;
                Equipment.Ellipse ellipseEquipment = new Equipment.Ellipse(mainDiameter / 2, mainDiameter / 2, Bentley.Geometry.DPoint3d.Zero);

                locaterElements.AddRange(ellipseEquipment.Create3DElements());

                // Draw a line from center through the direction of the port.
                using (Components.BMApplication bmApp = new Components.BMApplication()) {
                    Bentley.Geometry.DPoint3d startPoint = Bentley.Geometry.DPoint3d.Zero;
                    Bentley.Geometry.DPoint3d endPoint = Bentley.Geometry.DPoint3d.Zero;

                    // For example, diameter 0.2 and the +X direction set by Setup in locater mode
                    // give a line from the origin to (0.1,0,0).
                    Bentley.Geometry.DVector3d offsetVector = mainPort.Direction;
                    offsetVector.Scale(ref offsetVector, radius);

                    endPoint.AddInPlace(ref offsetVector);

                    Components.ElementHolder lineElementHolder = bmApp.CreateLineElement(startPoint, endPoint);

                    if (lineElementHolder != null) {
                        locaterElements.Add(lineElementHolder);
                    }
                }
            } catch (System.Exception) {
            }

            return locaterElements;
        }

        public override void Setup() {
            // base.Setup runs first so that mainPort is available. Without it, none of the fields
            // or placement points are set.
            base.Setup();

            if (mainPort == null) {
                return;
            }

            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            mainDiameter = mainPort.Diameter;

            // Placement Type is either NOZZLE_LOCATER for a graphical indicator for a nozzle that is not placed
            // or NEW_NOZZLE where real graphics are drawn

            System.String m_placementType;
            // PLACEMENT_TYPE chooses between NOZZLE_LOCATER and real nozzle graphics.
            m_placementType = _bmECObject.GetStringValue("PLACEMENT_TYPE");

            // A missing or empty value is written back as NEW_NOZZLE. The local copy stays empty,
            // so the non-locater branch below handles it.
            if (m_placementType == null || m_placementType == System.String.Empty) {
                _bmECObject.SetStringValue("PLACEMENT_TYPE", "NEW_NOZZLE");
            }

            // Setup placement points
            _placementPoints.Clear();
            // The compare ignores case, so "nozzle_locater" also selects locater mode. The
            // placement points are rebuilt on every Setup.
            if (System.String.Compare(m_placementType, "NOZZLE_LOCATER", true) == 0) {

                // Locater mode puts the port at the origin facing +X and adds it as the only
                // placement point.
                bDrawNozzleGraphics = false;

                // Placement is at the origin and on the centerline of the pipe
                if (mainPort != null) {
                    this.mainPort.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    this.mainPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    this.mainPort.Location = (Bentley.Geometry.DPoint3d)Bentley.Geometry.DVector3d.FromXYZ(0.0, 0.0, 0.0);

                    Components.PlacementPoint outputPt4 = new Components.PlacementPoint(mainPort);
                    outputPt4.IsPort = true;
                    _placementPoints.Add(outputPt4);
                }
            } else {
                // Real-nozzle mode adds two placement points: a non-port point at the origin, and
                // the port at (componentLength,0,0) facing +X. For example, LENGTH 0.5 puts the
                // port at x = 0.5.
                bDrawNozzleGraphics = true;
                // Add a non-port placement point at the attachment location
                Components.PlacementPoint outputPt1 = new Components.PlacementPoint(Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0));
                outputPt1.IsPort = false;
                _placementPoints.Add(outputPt1);

                if (mainPort != null) {

                    double endPrep = Common.DrawGeometry.BMEndPrepHelper.GetEngagementLength(mainPort);
                    this.mainPort.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    this.mainPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(1.0, 0.0, 0.0);
                    this.mainPort.Location = (Bentley.Geometry.DPoint3d)Bentley.Geometry.DVector3d.FromXYZ(componentLength, 0.0, 0.0);

                    Components.PlacementPoint outputPt4 = new Components.PlacementPoint(mainPort);
                    outputPt4.IsPort = true;
                    _placementPoints.Add(outputPt4);
                }
            }
        }
    }
}
namespace Bentley.Building.Mechanical.ComponentLibrary.Diffusers.Square {

    public partial class RoundConnection : Bentley.Building.Mechanical.Components.IBMechComponent {

        #region Variables

        /// <summary>
        /// The only state is the discipline number, which is stored and returned unchanged.
        /// </summary>
        private ushort _discipline;

        #endregion

        #region Constructors

        public RoundConnection() {
        }

        #endregion

        #region IDACMemberComponents Members

        /// <summary>
        /// The getter returns null, not an empty list, so callers must handle null.
        /// </summary>
        public System.Collections.Generic.List<Bentley.Building.Mechanical.Components.BMechEndData> EndDataCollection {
            get {
                return null;
            }
        }

        public ushort Discipline {
            get {
                return _discipline;
            }
            set {
                _discipline = value;
            }
        }

        // Returns true if the component is a break in the centerline i.e. Valve, etc.
        public bool IsFlowBreak() {
            return false;
        }

        // Returns true if component has ports other than flow ports. Flange, Nozzles, etc.
        public bool HasNonDisciplinePorts() { // OPM
            return false;
        }

        /// <summary>
        /// Convert always reports false, and GetCenterlineTraversal returns null, so there is no
        /// centerline to walk.
        /// </summary>
        public virtual bool Convert() {
            return false;
        }

        public virtual Bentley.Building.Mechanical.Components.CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs) {
            return null;
        }
        #endregion
    }
}
namespace Bentley.Building.Mechanical.ComponentLibrary.Fixture {

    public partial class Fixture : Bentley.Building.Mechanical.Components.IBMechComponent {

        #region Variables

        /// <summary>
        /// The only state is the discipline number, which is stored and returned as given.
        /// </summary>
        private ushort _discipline;

        #endregion

        #region Constructors

        public Fixture() {
        }

        #endregion

        #region IDACMemberComponents Members

        /// <summary>
        /// The getter returns null rather than an empty list.
        /// </summary>
        public System.Collections.Generic.List<Bentley.Building.Mechanical.Components.BMechEndData> EndDataCollection {
            get {
                return null;
            }
        }

        public ushort Discipline {
            get {
                return _discipline;
            }
            set {
                _discipline = value;
            }
        }

        // Returns true if the component is a break in the centerline i.e. Valve, etc.
        public bool IsFlowBreak() {
            return false;
        }

        // Returns true if component has ports other than flow ports. Flange, Nozzles, etc.
        public bool HasNonDisciplinePorts() { // OPM
            return false;
        }

        /// <summary>
        /// The remaining members give fixed answers: no flow break, no non-discipline ports, no
        /// conversion and a null traversal.
        /// </summary>
        public virtual bool Convert() {
            return false;
        }

        public virtual Bentley.Building.Mechanical.Components.CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs) {
            return null;
        }
        #endregion
    }
}
namespace Bentley.Building.Mechanical.ComponentLibrary.Grille.Rectangular {

    public partial class Mesh : Bentley.Building.Mechanical.Components.IBMechComponent {

        #region Variables

        /// <summary>
        /// The only state is the discipline number, which is stored and returned as given.
        /// </summary>
        private ushort _discipline;
        #endregion

        #region Constructors

        public Mesh() {
        }

        #endregion

        #region IDACMemberComponents Members

        /// <summary>
        /// The getter returns null rather than an empty list.
        /// </summary>
        public System.Collections.Generic.List<Bentley.Building.Mechanical.Components.BMechEndData> EndDataCollection {
            get {
                return null;
            }
        }

        public ushort Discipline {
            get {
                return _discipline;
            }
            set {
                _discipline = value;
            }
        }

        // Returns true if the component is a break in the centerline i.e. Valve, etc.
        public bool IsFlowBreak() {
            return false;
        }

        // Returns true if component has ports other than flow ports. Flange, Nozzles, etc.
        public bool HasNonDisciplinePorts() { // OPM
            return false;
        }

        /// <summary>
        /// Convert always reports false, and GetCenterlineTraversal below returns null for either
        /// scaleToUORs value.
        /// </summary>
        public virtual bool Convert() {
            return false;
        }

        public virtual Bentley.Building.Mechanical.Components.CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs) {
            return null;
        }
        #endregion
    }
}
