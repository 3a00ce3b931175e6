/*
 * Draws valve bodies from ports and lengths. ValveDraw builds a main cone and a run cone, each
 * running between a port diameter and twice the current insulation thickness. GlobeValveDraw and
 * BallValveDraw call that drawing and add a sphere at X = mainLength. TrueUnionBallValveDraw draws
 * its own pipe stubs, a ball (with a through cylinder when the ball is clamped) and two union ring
 * shells. In every class, CreateInsulation widens the port diameters, sets insulationThickness,
 * calls the virtual Create3DElements, relabels the result as insulation and resets
 * insulationThickness to zero, so body and insulation share one drawing path.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Base two-cone valve. The subclasses in this file call its Create3DElements first and then
    /// add their sphere.
    /// </summary>
    public class ValveDraw : BaseGeometry
    {
        #region Variables
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double mainLength;
        protected double runLength;
        /// <summary>
        /// End-prep lengths, read from the ports on each draw; they shorten each cone.
        /// </summary>
        protected double mainOffset;
        protected double runOffset;
        #endregion
        #region Constructor
        /// <summary>
        /// Leaves both ports null and both lengths zero.
        /// </summary>
        public ValveDraw()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainPort"></param>
        /// <param name="runPort"></param>
        /// <param name="compLength"></param>
        public ValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            // The component length is split evenly, so 10 gives 5 to each side.
            this.mainLength = compLength / 2.0;
            this.runLength = compLength / 2.0;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainPort"></param>
        /// <param name="runPort"></param>
        /// <param name="mainLength"></param>
        /// <param name="runLength"></param>
        public ValveDraw(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.mainLength = mainLength;
            this.runLength = runLength;
        }
        /// <summary>
        /// Single-port form: runPort stays null and runLength 0. CreateInsulation checks for the
        /// null run port.
        /// </summary>
        public ValveDraw(FluidPort mainPort, double mainLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.mainLength = mainLength;
        }

        #endregion
        #region Methods
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = new List<ElementHolder>();

            try
            {
                // The offsets are recomputed on every call, so a change to a port's end
                // preparation appears on the next draw.
                this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                this.runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                // Create main cylindrical element
                DPoint3d mainWallPoint = DPoint3d.FromXYZ(mainOffset, 0, 0);
                // The cone runs from the main port diameter to 2 × insulationThickness. That is 0
                // for a body draw and twice the layer during CreateInsulation. Its length is
                // mainLength minus the end-prep offset, given as negative: with 5 and 1 it is -4.
                Cylindrical mainWall = new Cylindrical(this.mainPort.Diameter, this.insulationThickness * 2.0,
                    -(mainLength - mainOffset), DPoint3d.FromXYZ(0.0, 0.0, 0.0), mainWallPoint, mainPort.Direction);
                List<ElementHolder> mainWallHolder = mainWall.Create3DElements();
                if (mainWallHolder != null)
                {
                    element.AddRange(mainWallHolder);
                }

                // Create run cylindrical element               
                DPoint3d runWallPoint = DPoint3d.FromXYZ(mainLength , 0, 0);
                // The run cone starts at X = mainLength and is runLength minus the run end-prep
                // offset long; its two diameters are in the reverse order of the main cone's.
                Cylindrical runWall = new Cylindrical(this.insulationThickness * 2.0, this.runPort.Diameter,
                    runLength - runOffset, DPoint3d.FromXYZ(0.0, 0.0, 0.0), runWallPoint, runPort.Direction);
                List<ElementHolder> runWallHolder = runWall.Create3DElements();
                if (runWallHolder != null)
                {
                    element.AddRange(runWallHolder);
                }

                // Marks every element as body graphics; CreateInsulation relabels them after this
                // returns.
                foreach (ElementHolder holder in element)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsBody, false);
                }

            }
            catch (Exception)
            {
            }

            // Exceptions are discarded, so the list holds whatever was added before a failure.
            return element;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            // Widens by one thickness per side before drawing; the diameters are not restored
            // afterwards.
            this.mainPort.Diameter += (2.0*insulationThickness);
            if (this.runPort != null)
                this.runPort.Diameter += (2.0 * insulationThickness);
            // Create3DElements reads this field for the cone tips, so it must be set before the
            // call and cleared after it.
            this.insulationThickness = insulationThickness;
            // This is a virtual call, so on a subclass it runs that subclass's drawing, sphere
            // included.
            insulation.AddRange(Create3DElements());

            if (insulation != null)
            {
                foreach (ElementHolder holder in insulation)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsInsulation, false);
                }
            }
            // Reset so that a later body draw gets zero-width tips again.
            this.insulationThickness = 0.0;
            return insulation;
        }

        #endregion
    }

    /// <summary>
    /// Adds a sphere at X = mainLength to the base cones.
    /// </summary>
    public class GlobeValveDraw : ValveDraw
    {
        #region Constructor
        public GlobeValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength)
        { }

        public GlobeValveDraw(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
            : base(mainPort, runPort, mainLength, runLength)
        { }

        #endregion Constructor
        #region Methods
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = base.Create3DElements();
            DPoint3d globePoint = DPoint3d.FromXYZ(mainLength, 0, 0);
            // The sphere size grows with both the port and the insulation. A port of 10 gives 3.
            // With a thickness of 1 the port is 12 during insulation, giving 3.6 + 0.4 = 4.
            ElementHolder globe = bmApp.CreateSphereElement(globePoint, (mainPort.Diameter*0.3) + 
                (insulationThickness*0.4));
            if (globe != null)
            {
                element.Add(globe);
            }
            // Sets the body type again because the sphere was added after the base call.
            foreach (ElementHolder holder in element)
            {
                holder.SetGraphicsType(BMdGraphicsType.GraphicsBody, false);
            }

            return element;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            this.mainPort.Diameter += (2.0 * insulationThickness);
            // Both constructors of this class supply a run port.
            this.runPort.Diameter += (2.0 * insulationThickness);
            this.insulationThickness = insulationThickness;
            insulation.AddRange(Create3DElements());
            if (insulation != null)
            {
                foreach (ElementHolder holder in insulation)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsInsulation, false);
                }
            }
            this.insulationThickness = 0.0;
            return insulation;
        }
        #endregion Methods
    }
    /// <summary>
    /// Ball valve: the base cones plus a larger sphere at X = mainLength.
    /// </summary>
    public class BallValveDraw : ValveDraw
    {
        #region Constructor
        public BallValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength)
        { }
        #endregion Constructor
        #region Methods
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = base.Create3DElements();
            DPoint3d globePoint = DPoint3d.FromXYZ(mainLength, 0, 0);
            // The size is 0.65 × the main diameter, with no separate insulation term. During
            // insulation it grows only through the widened diameter: 10 to 12 moves it from 6.5 to
            // 7.8.
            ElementHolder globe = bmApp.CreateSphereElement(globePoint, mainPort.Diameter * 0.65);
            if (globe != null)
            {
                element.Add(globe);
            }
            foreach(ElementHolder holder in element)
            {
                holder.SetGraphicsType(BMdGraphicsType.GraphicsBody, false);
            }
            return element;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            this.mainPort.Diameter += (2.0 * insulationThickness);
            this.runPort.Diameter += (2.0 * insulationThickness);
            this.insulationThickness = insulationThickness;
            insulation.AddRange(Create3DElements());
            if (insulation != null)
            {
                foreach (ElementHolder holder in insulation)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsInsulation, false);
                }
            }
            this.insulationThickness = 0.0;
            return insulation;
        }

        #endregion Methods
    }
    /// <summary>
    /// Draws a true-union ball valve along X without inheriting from ValveDraw. It reads the same
    /// port and length fields and adds union ring and valve body sizes.
    /// </summary>
    public class TrueUnionBallValveDraw : BaseGeometry
    {
        #region Variables
        protected double unionRingWidth;
        protected double unionRingLipWidth;
        protected double unionRingDiameter;
        protected double valveBodyLength;
        protected double mainOffset;
        protected double runOffset;
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double mainLength;
        protected double runLength;
        #endregion
        #region Constructors
        /// <param name="mainPort"></param>
        /// <param name="runPort"></param>
        /// <param name="compLength"></param>
        /// <param name="vbLength"></param>
        /// <param name="urDiameter"></param>
        /// <param name="urLipWidth"></param>
        /// <param name="urWidth"></param>
        public TrueUnionBallValveDraw(FluidPort mainPort, FluidPort runPort, double compLength, double vbLength
            , double urDiameter, double urLipWidth, double urWidth)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            // As in ValveDraw, the overall length is halved; the ball and union rings are placed
            // relative to X = mainLength.
            this.mainLength = compLength / 2.0;
            this.runLength = compLength / 2.0;
            this.unionRingDiameter = urDiameter;
            this.unionRingLipWidth = urLipWidth;
            this.unionRingWidth = urWidth;
            this.valveBodyLength = vbLength;
        }
        #endregion
        #region Methods
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = new List<ElementHolder>();
            try
            {
                this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                this.runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                // Create main cylindrical element
                double mainWallLength = mainLength - (valveBodyLength / 2.0) - unionRingLipWidth - mainOffset;
                // The stub length is what is left of the half length after half the body, one ring
                // lip and the end prep. For compLength 20, vbLength 8, urLipWidth 1 and an offset
                // of 0.5, that is 10 - 4 - 1 - 0.5 = 4.5. The stub starts at X = mainOffset, and
                // its length is given as negative.
                Cylindrical mainWall = new Cylindrical(this.mainPort.Diameter, this.mainPort.Diameter,
                    -1.0 * mainWallLength, 0, DPoint3d.FromXYZ(mainOffset, 0.0, 0.0),
                    mainPort.Direction);
                element.AddRange(mainWall.Create3DElements());

                // Create run cylindrical element
                double runWallLength = runLength - (valveBodyLength / 2.0) - unionRingLipWidth - runOffset;
                // The run stub starts at the far end, X = mainLength + runLength - runOffset, and
                // follows the same length rule.
                Cylindrical runWall = new Cylindrical(this.runPort.Diameter, this.runPort.Diameter,
                    -1.0*runWallLength, 0, DPoint3d.FromXYZ(mainLength + runLength - runOffset, 0.0, 0.0), 
                    runPort.Direction );
                element.AddRange(runWall.Create3DElements());

                //Create the ball
                ElementHolder baseBall = null;
                double mainOffsetLength = mainLength;
                double portRatio = mainPort.Diameter;
                // Upper limit on the ball size: half of 1.4 × the main diameter, so 2.8 for a
                // diameter of 4.
                double diaLipLen = (portRatio + portRatio * 0.4) * 0.5;
                double ballDiameter = (valveBodyLength - unionRingWidth) * 0.5;
                // The ball size is half of the body length left after one ring width. It is kept
                // if it is within the limit. Otherwise it is clamped to the limit and a cylinder
                // is added through the body. Example: vbLength 8 and urWidth 2 give 3, which
                // exceeds 2.8, so the ball uses 2.8.
                if (ballDiameter <= diaLipLen)
                {
                    baseBall = bmApp.CreateSphereElement(DPoint3d.FromXYZ(mainLength, 0.0, 0.0),
                       (ballDiameter + (insulationThickness * 0.4)));
                }
                else
                {
                    ballDiameter = diaLipLen;
                    baseBall = bmApp.CreateSphereElement(DPoint3d.FromXYZ(mainLength, 0.0, 0.0),
                   (ballDiameter + (insulationThickness * 0.4)));
                    // The through cylinder spans the body minus both ring widths, 8 - 4 = 4 in the
                    // example, and is placed at mainLength + 2.
                    Double mainOffsetLengthPort = valveBodyLength - (2.0 * unionRingWidth);
                    DPoint3d mainOffsetPort = DPoint3d.FromXYZ(mainOffsetLength + (valveBodyLength / 2 - unionRingWidth),
                        0.0, 0.0);
                    Cylindrical mainOffsetPortLength = new Cylindrical(this.mainPort.Diameter, this.mainPort.Diameter,
                        mainOffsetLengthPort, 0.0, mainOffsetPort, mainPort.Direction);
                    element.AddRange(mainOffsetPortLength.Create3DElements());
                }
                if (baseBall != null)
                {
                    element.Add(baseBall);
                }

                //Create main union ring
                DPoint3d unionPort1 = DPoint3d.FromXYZ(mainOffsetLength - (valveBodyLength / 2.0) - unionRingLipWidth,
                    0.0, 0.0);
                // The main ring is placed at half the body length plus one lip before X =
                // mainLength and takes its frame from the main port; its width is the ring width
                // plus the lip.
                CylindricalShell unionShell1 = new CylindricalShell(unionPort1, this.GetOrientationMatrix(mainPort),
                    this.unionRingWidth + this.unionRingLipWidth, this.unionRingDiameter,
                    -1.0 * this.unionRingDiameter / 2.0, true);
                List<ElementHolder> unionPortHolder = unionShell1.Create3dElements();
                if (unionPortHolder != null)
                {
                    element.AddRange(unionPortHolder);
                }

                // create the run union ring
                DPoint3d unionPort2 = DPoint3d.FromXYZ(mainOffsetLength + (valveBodyLength / 2.0) + unionRingLipWidth,
                    0.0, 0.0);
                // The run ring mirrors the main one on the other side of X = mainLength and uses
                // the run port's frame.
                CylindricalShell unionShell2 = new CylindricalShell(unionPort2, this.GetOrientationMatrix(runPort),
                    this.unionRingWidth + this.unionRingLipWidth, this.unionRingDiameter,
                    -1.0 * this.unionRingDiameter / 2.0, true);
                unionPortHolder = unionShell2.Create3dElements();
                if (unionPortHolder != null)
                {
                    element.AddRange(unionPortHolder);
                }

                // Everything is marked as body graphics here; CreateInsulation relabels it
                // afterwards.
                foreach (ElementHolder holder in element)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsBody, false);
                }

            }
            catch(Exception exp)
            {
                string msg = exp.Message;
            }

            // After an exception, the partial list is returned.
            return element;
        }
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            // Widening the main diameter also raises the ball limit diaLipLen. insulationThickness
            // then adds 0.4 of itself to the ball size.
            this.mainPort.Diameter += (2.0 * insulationThickness);
            this.runPort.Diameter += (2.0 * insulationThickness);
            this.insulationThickness = insulationThickness;
            insulation.AddRange(Create3DElements());

            if (insulation != null)
            {
                foreach (ElementHolder holder in insulation)
                {
                    holder.SetGraphicsType(BMdGraphicsType.GraphicsInsulation, false);
                }
            }
            // Cleared so that later body draws use no insulation offset.
            this.insulationThickness = 0.0;
            return insulation;
        }
        /// <summary>
        /// Builds a frame from a port: the first column is the reversed port direction, the third
        /// is the port orientation, and the second is their cross product. The union ring shells
        /// are placed with it.
        /// </summary>
        private DMatrix3d GetOrientationMatrix(FluidPort port)
        {
            DMatrix3d actualMatrix = DMatrix3d.Zero;
            DVector3d column1 = port.Direction;
            DVector3d column3 = port.Orientation;
            column1.ScaleInPlace(-1);
            DVector3d column2 = column1.CrossProduct(ref column3);
            actualMatrix.InitColumns(ref column1, ref column2, ref column3);

            return actualMatrix;
        }

        #endregion
    }
}
