/*
 * Builds the 3D graphics and port layout for five round piping fittings: a trimmed elbow, an elbow
 * with a flanged base, a return bend and two point-of-use chimney tees. Each Create3DElements
 * first runs Setup. Setup reads dimensions from the EC object, derives missing lengths and places
 * ports and placement points. Those values go to a drawing helper, whose solid, centerline and
 * optional insulation elements are tagged by graphics type and collected into the shared elements
 * list. End preps, female-end adjustment and symbology are applied after the drawn geometry. The
 * trimmed elbow's Setup also clamps its trim angle to configured limits and writes the corrected
 * values back when the EC instance is writable.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    /// <summary>
    /// Elbow whose drawn sweep can differ from the catalog stock angle while the catalog radius
    /// stays fixed; angle holds the sweep drawn from the stock shape and angleTrim any extra
    /// degrees beyond the stock angle.
    /// </summary>
    public class PipeElbowTrimmed : TwoPortPipingComponent
        {
        /// <summary>
        /// Sweep in degrees passed to the drawer; after Setup it never exceeds stockAngle, because
        /// any excess is moved into angleTrim.
        /// </summary>
        protected double angle;
        /// <summary>
        /// Major bend radius; when the catalog gives zero, Setup derives it from the shorter body
        /// length and stores it back.
        /// </summary>
        protected double radius;
        /// <summary>
        /// Catalog ANGLE, the full stock sweep; it is the reference for both the range clamp and
        /// the trim split.
        /// </summary>
        protected double stockAngle;
        protected double angleTrim; // degrees by which the trim angle exceeds the stock elbow angle

        public PipeElbowTrimmed ( )
            {
            }

        /// <summary>
        /// Setup must run before the DrawElbow is built, because it fills angle, angleTrim and
        /// radius and lays out the ports the drawer receives.
        /// </summary>
        override public List<ElementHolder> Create3DElements ( )
            {
            elements = new List<ElementHolder> ( );
            BMApplication bmAppl = new BMApplication ( );

            Setup( );

            DrawElbow drawElb = new DrawElbow( mainPort, runPort, _mainLength, _runLength, angle, this.angleTrim, radius);

            List<ElementHolder> solids = drawElb.Create3DElements( );

            // Each helper list can come back null, so every group is checked before its elements
            // are tagged and added.
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Geometry, false );

                elements.AddRange ( solids );
                }

            // The same list variable is reused for the centerline elements, tagged as CenterLine
            // so they stay distinguishable from the body solids.
            solids = drawElb.CreateCenterLineElements ( );
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.CenterLine, false );

                elements.AddRange ( solids );
                }

            // Insulation is drawn only when the thickness exceeds a small tolerance, so a zero or
            // near-zero value adds nothing.
            if (insulationThickness > 0.001)
                {
                solids = drawElb.CreateInsulation ( insulationThickness );
                if (solids != null)
                    {
                    foreach (ElementHolder holder in solids)
                        holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Insulation, false );

                    elements.AddRange ( solids );
                    }
                }

            //create center point
            this.AddCenterPoint ( DPoint3d.FromXYZ ( _mainLength, 0.0, 0.0 ) );

            //    if component is Female (mainPort), it meeds to have its angle adjustment removed for placemnt and brought back later
            AdjustGeometryForFemaleEndPreps( mainPort );

            // End preps are created after the body, centerline and insulation, and symbology is
            // then applied to the whole collected list.
            CreateEndPreps ( );

            BaseGeometry.SetSymbologyForElementTypes ( elements, 0, -1, BMSymbolBasisType.Model, _bmECObject );

            return elements;
            }


        /// <summary>
        /// Reads the catalog dimensions, validates the trim angle and splits it into stock sweep
        /// plus extra trim. It fills a missing radius and recomputes both center-to-end lengths
        /// from the tangent of the drawn sweep. The ports are then initialized with those lengths.
        /// </summary>
        public override void Setup ( )
            {
            base.Setup ( );

            BMECApi ecApi = BMECApi.Instance;

            // MainLength and runLength start as the catalog design lengths but are recomputed
            // below and written back, so the stored values change on every writable Setup.
            double MainLength = _bmECObject.GetDoubleValue ( "DESIGN_LENGTH_CENTER_TO_OUTLET_END" );
            double runLength = _bmECObject.GetDoubleValue ( "DESIGN_LENGTH_CENTER_TO_RUN_END" );
            this.stockAngle = _bmECObject.GetDoubleValue ( "ANGLE" );
            this.radius = _bmECObject.GetDoubleValue ( "MAJOR_RADIUS" );
            this.angle = _bmECObject.GetDoubleValue ( "TRIM_ANGLE" );
            // angle2 is the upper limit of the allowed trim range; it starts as the stock angle
            // and is replaced only if the maximum config value parses.
            var angle2 = this.stockAngle;
            double minAngle = 1;
            this.angleTrim = 0.0;

            // TryParse sets its out value to zero on failure, which is why each default (1 degree
            // and the stock angle) is reassigned after a failed parse.
            string conf1 = BMECInstanceManager.FindConfigVariableName ( "OPM_SUPPORTED_MIN_ANGLE" );
            string conf2 = BMECInstanceManager.FindConfigVariableName ( "OPM_SUPPORTED_MAX_ANGLE" );
            if (!Double.TryParse ( conf1, out minAngle ))
                minAngle = 1.0;

            if (!Double.TryParse ( conf2, out angle2 ))
                angle2 = this.stockAngle;

            // A value below the minimum becomes the minimum, while one above the maximum becomes
            // the stock angle rather than angle2. Example with min 1, max 90, stock 90: TRIM_ANGLE
            // 0.5 becomes 1 and 120 becomes 90.
            if (angle < minAngle || angle > angle2)
                {
                if (angle < minAngle)
                    angle = minAngle;
                else
                    angle = this.stockAngle;

                // The warning shows the allowed range from minAngle to angle2 in degrees; the
                // corrected angle is saved to TRIM_ANGLE only if the EC instance can be written.
                ecApi.SendToMessageCenter ( MessageCenterAction.Warning, CommonLocalized.PROMT_TRIMMED_ELBOW_ANGLE_RANGE + " " + minAngle + "° " + CommonLocalized.PROMPT_AND + " " + angle2 + "°" );

                if (!_bmECObject.Instance.IsReadOnly)
                    _bmECObject.SetDoubleValue ( "TRIM_ANGLE", angle );
                }

            // create new angleTrim variable for drawing of elbow, keep original angle as the radius values are fixed in the catalog
            if (angle > this.stockAngle)
                {
                // Reachable only when the configured maximum lets the trim exceed the stock angle.
                // Example: stock 90 and trim 100 give angleTrim 10 and a drawn sweep of 90, so the
                // catalog radius still matches the stock elbow.
                this.angleTrim = angle - this.stockAngle;
                angle = this.stockAngle; // leave elbow alone, only trim it
                }

            // A zero run length is treated as equal to the outlet length, giving a symmetric
            // elbow.
            if (0 == runLength)
                runLength = MainLength;

            double mainELength = 0;
            double runELength = 0;
            // End prep lengths are taken only when both ports exist; otherwise both stay 0 and the
            // design lengths are used unreduced.
            if ((null != mainPort) && (null != runPort))
                {
                mainELength = BMEndPrepHelper.GetEndPrepLength ( mainPort );

                runELength = BMEndPrepHelper.GetEndPrepLength ( runPort );
                }
            // Subtracting the end prep lengths leaves the lengths of the bend body alone, which
            // the radius and span calculations use.
            double adjustedDesignMain = MainLength - mainELength;
            double adjustedDesignRun = runLength - runELength;

            // calulate values for radius if it is zero
            if (0 == radius)
                {
                // The radius is the shorter body length divided by tan(stockAngle/2). Example: a
                // 90 degree stock elbow with body lengths 160 and 150 gives 150 / tan(45°) = 150.
                // Equal lengths take the else branch, which gives the same result.
                if(adjustedDesignMain > adjustedDesignRun)
                    radius = adjustedDesignRun / Math.Tan ( Angle.DegreesToRadians ( this.stockAngle / 2.0 ) );
                else
                    radius = adjustedDesignMain / Math.Tan ( Angle.DegreesToRadians ( this.stockAngle / 2.0 ) );

                // The derived radius is persisted so later Setup calls read a non-zero
                // MAJOR_RADIUS and skip this derivation.
                if (!_bmECObject.Instance.IsReadOnly)
                    _bmECObject.SetDoubleValue ( "MAJOR_RADIUS", radius );
                }

            // Fit suggestion since length values would not be a perfect match
            double span = adjustedDesignMain - adjustedDesignRun;

            // calculate using trimmed angle, automatically resets lengths stored in EC
            double Radius = radius * Math.Tan ( Angle.DegreesToRadians ( angle / 2.0 ) );

            // The capitalized Radius above is the tangent length of the drawn sweep, radius *
            // tan(angle/2), and both lengths are rebuilt from it plus each end prep. Example:
            // radius 150 and a 45 degree sweep give 150 * tan(22.5°) ≈ 62.13, so with 20 of end
            // prep on each side both lengths become about 82.13 before the span is added.
            MainLength = Radius + mainELength;
            runLength = Radius + runELength;

            // span is the difference of the original body lengths, added to whichever side was
            // longer so unequal catalog lengths survive the recalculation. Example: body lengths
            // 160 and 150 give span 10, added to MainLength only.
            if (span > 0)
                MainLength = MainLength + span;
            else if (span < 0)
                runLength = runLength + Math.Abs ( span );

            // Writing the recomputed lengths back makes the design length properties follow the
            // trimmed angle.
            if (!_bmECObject.Instance.IsReadOnly)
                {
                _bmECObject.SetDoubleValue ( "DESIGN_LENGTH_CENTER_TO_OUTLET_END", MainLength );
                _bmECObject.SetDoubleValue ( "DESIGN_LENGTH_CENTER_TO_RUN_END", runLength );
                }

            // initializeFitting sets up ports, angles, directions to allow for the rotation elsewhere of the fitting.
            if (this.angleTrim > 0.0)
                {
                // With a trim beyond the stock angle, the ports are placed using the stock angle,
                // the full stock-plus-trim angle and the radius. Otherwise the three-argument
                // overload places them from the drawn angle alone.
                portInitializationSetup ( MainLength, runLength, stockAngle, stockAngle + this.angleTrim, radius );
                }
            else
                {
                portInitializationSetup ( MainLength, runLength, angle );
                }

            //create center point
            PlacementPoint StraightPoint = new PlacementPoint ( DPoint3d.FromXYZ ( MainLength, 0.0, 0.0 ) );
            // IsPort false marks this as a placement point at the outlet length on the X axis that
            // is not a connection port.
            StraightPoint.IsPort = false;
            _placementPoints.Add ( StraightPoint );
            }
        }
    }

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Geometry;

    /// <summary>
    /// Elbow with a flanged support base; it relies on the elbow Setup inherited from PipeElbow and
    /// adds the four base dimensions the base drawer needs.
    /// </summary>
    public class PipeElbowBaseType : PipeElbow
        {
        protected double baseDiameter;
        protected double baseThickness;
        protected double baseLength;
        protected double ribThickness;

        public PipeElbowBaseType ( )
            {
            }

        /// <summary>
        /// Same build sequence as the trimmed elbow, but the drawer takes the base length,
        /// diameter, thickness and rib thickness instead of a trim angle and radius.
        /// </summary>
        override public List<ElementHolder> Create3DElements ( )
            {
            elements = new List<ElementHolder> ( );
            BMApplication bmAppl = new BMApplication ( );

            Setup( );

            // DrawElbowBaseType is held through a DrawElbow variable, so the drawing, centerline
            // and insulation calls below dispatch through that type.
            DrawElbow drawElb = new DrawElbowBaseType( mainPort, runPort, _mainLength, _runLength, angle, baseLength, baseDiameter, baseThickness, ribThickness );

            List<ElementHolder> solids = drawElb.Create3DElements( );

            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Geometry, false );

                elements.AddRange ( solids );
                }

            solids = drawElb.CreateCenterLineElements ( );
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.CenterLine, false );

                elements.AddRange ( solids );
                }

            if (insulationThickness > 0.001)
                {
                solids = drawElb.CreateInsulation ( insulationThickness );

                if (solids != null)
                    {
                    foreach (ElementHolder holder in solids)
                        holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Insulation, false );

                    elements.AddRange ( solids );
                    }
                }

            //create center point
            this.AddCenterPoint ( DPoint3d.FromXYZ ( _mainLength, 0.0, 0.0 ) );

            //    if component is Female (mainPort), it meeds to have its angle adjustment removed for placemnt and brought back later
            AdjustGeometryForFemaleEndPreps( mainPort );

            CreateEndPreps ( );

            BaseGeometry.SetSymbologyForElementTypes ( elements, 0, -1, BMSymbolBasisType.Model, _bmECObject );

            return elements;
            }

        /// <summary>
        /// base.Setup runs first so the inherited elbow angle, lengths and ports are in place; the
        /// base dimensions are then only read, never validated or written back.
        /// </summary>
        override public void Setup ( )
            {
            base.Setup ( );

            baseDiameter = _bmECObject.GetDoubleValue ( "DESIGN_DIAMETER_FOR_BASE_OF_FLANGED_BASE_FITTING" );
            baseThickness = _bmECObject.GetDoubleValue ( "DESIGN_THICKNESS_OF_BASE_FOR_FLANGED_BASE_FITTING" );
            baseLength = _bmECObject.GetDoubleValue ( "LENGTH_CENTER_TO_BASE_FOR_FLANGED_BASE_FITTING" );
            ribThickness = _bmECObject.GetDoubleValue ( "DESIGN_THICKNESS_OF_RIBS_FOR_FLANGED_BASE_FITTING" );
            }

        }
    }

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Geometry;

    /// <summary>
    /// Fitting with two legs joined by a 180 degree turn; mainLength is the back-to-end-face length
    /// used for both legs and midLength the distance between the leg centerlines.
    /// </summary>
    public class PipeReturnBends : TwoPortPipingComponent
        {
        protected double radius;
        protected double angle;
        protected double diameter;
        protected double mainLength;
        protected double midLength;

        public PipeReturnBends ( )
            {
            }

        /// <summary>
        /// Method for generating the drawing of the component
        /// </summary>
        override public List<ElementHolder> Create3DElements ( )
            {
            elements = new List<ElementHolder> ( );

            // If mainPort is null, Setup returns before any port setup, and drawing continues with
            // the lengths read so far.
            Setup( );

            // The drawer gets the fixed 180 degree angle and the two lengths from Setup.
            ReturnBends returnBends = new ReturnBends( mainPort, runPort, mainLength, midLength, angle );

            List<ElementHolder> solids = returnBends.Create3DElements( );

            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Geometry, false );

                elements.AddRange ( solids );
                }

            solids = returnBends.CreateCenterLineElements ( );
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.CenterLine, false );

                elements.AddRange ( solids );
                }

            // Unlike the elbows, the insulation list is added directly without tagging its
            // elements.
            if (insulationThickness > 0.001)
                elements.AddRange ( returnBends.CreateInsulation ( insulationThickness ) );

            // if component is Female (mainPort), it meeds to have its angle adjustment removed for placemnt and brought back later
            AdjustGeometryForFemaleEndPreps( mainPort );

            CreateEndPreps ( );

            LengthAdjustment();

            BaseGeometry.SetSymbologyForElementTypes ( elements, 0, -1, BMSymbolBasisType.Model, _bmECObject );
            return elements;
            }

        public override void Setup ( )
            {
            base.Setup ( );

            this.midLength = _bmECObject.GetDoubleValue ( "RETURN_ELBOW_CENTER_TO_CENTER_LENGTH_DESIGN" );
            this.mainLength = _bmECObject.GetDoubleValue ( "RETURN_ELBOW_BACK_TO_END_FACE_LENGTH_DESIGN" );
            // The angle is fixed at 180 for this fitting whatever the catalog holds.
            this.angle = 180;

            if (null == mainPort)
                return;

            // A missing back-to-face length is half the center-to-center length plus the main end
            // prep length. Example: 100 center-to-center and 20 of end prep give 70.
            if (0 == this.mainLength)
                {
                this.mainLength = midLength / 2 + BMEndPrepHelper.GetEndPrepLength ( mainPort );
                }

            // Both legs get the same length, and the center-to-center distance is passed as this
            // overload's extra argument.
            portInitializationSetup ( this.mainLength, this.mainLength, 180, this.midLength );

            // The extra non-port point sits at mainLength plus the end prep along X and halfway
            // between the legs in Z. Example: mainLength 70, end prep 20, midLength 100 give (90,
            // 0, 50).
            PlacementPoint returnPoint = new PlacementPoint ( DPoint3d.FromXYZ ( this.mainLength + BMEndPrepHelper.GetEndPrepLength ( mainPort ), 0.0, this.midLength / 2.0 ) );
            returnPoint.IsPort = false;
            _placementPoints.Add ( returnPoint );
            }

        /// <summary>
        /// Builds a three-segment centerline: along the main leg from the end prep depth to
        /// mainLength, across between the legs at mainLength, then back along the run leg. Null is
        /// returned when either port is missing.
        /// </summary>
        public override CenterlineTraversal GetCenterlineTraversal ( bool scaleToUORs )
            {
            CenterlineTraversal retVal = null;
            if ((null != this.mainPort) && (null != this.runPort))
                {
                retVal = new CenterlineTraversal ( );
                // Each point keeps its port's Y and Z and only has X replaced, so start and end
                // points sit at the main end prep length and the turn points at mainLength along
                // X.
                double engagementLength = BMEndPrepHelper.GetEndPrepLength ( this.mainPort );
                DPoint3d topStart = mainPort.Location;
                topStart.X = engagementLength;
                DPoint3d topEnd = runPort.Location;
                topEnd.X = engagementLength;
                DPoint3d centerStart = mainPort.Location;
                centerStart.X = this.mainLength;
                DPoint3d centerEnd = runPort.Location;
                centerEnd.X = this.mainLength;

                // Points are built in component-local coordinates and only then transformed to
                // world, scaled to UORs when scaleToUORs is true.
                DPoint3d topStartTransformed = TransformPointWorld( topStart, scaleToUORs );
                DPoint3d topEndTransformed = TransformPointWorld( topEnd, scaleToUORs );
                DPoint3d centerStartTransformed = TransformPointWorld( centerStart, scaleToUORs );
                DPoint3d centerEndTransformed = TransformPointWorld( centerEnd, scaleToUORs );
                retVal.AddSegment ( new CenterlineTraversalSegment ( topStartTransformed, centerStartTransformed ) );
                retVal.AddSegment ( new CenterlineTraversalSegment ( centerStartTransformed, centerEndTransformed ) );
                retVal.AddSegment ( new CenterlineTraversalSegment ( centerEndTransformed, topEndTransformed ) );
                }
            return retVal;
            }
        }
    }

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    using System;
    using System.Collections.Generic;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.Api;
    using Bentley.Geometry;

    /// <summary>
    /// Three-port chimney tee whose run port is lifted by the center-to-center length and whose
    /// branch continues along +X. It overrides port initialization to lay out all three ports
    /// itself.
    /// </summary>
    public class PointOfUseStraight : ThreePortPipingComponent
        {
        protected double radius;
        protected double angle;
        protected double diameter;
        protected double mainLength;
        protected double midLength;
        protected double branchLength;

        public PointOfUseStraight ( )
            {
            }

        /// <summary>
        /// Method for generating the drawing of the component
        /// </summary>
        override public List<ElementHolder> Create3DElements ( )
            {
            elements = new List<ElementHolder> ( );

            Setup( );

            // The drawer takes the three ports and the lengths Setup filled, with the fixed 180
            // degree angle.
            DrawPointOfUSeStraight drawPointUseStraight = new DrawPointOfUSeStraight( mainPort, runPort, branchPort, mainLength, midLength, branchLength, angle );

            List<ElementHolder> solids = drawPointUseStraight.Create3DElements( );

            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Geometry, false );

                elements.AddRange ( solids );
                }

            solids = drawPointUseStraight.CreateCenterLineElements ( );
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.CenterLine, false );

                elements.AddRange ( solids );
                }

            if (insulationThickness > 0.001)
                elements.AddRange ( drawPointUseStraight.CreateInsulation ( insulationThickness ) );

            // if component is Female (mainPort), it meeds to have its angle adjustment removed for placemnt and brought back later
            AdjustGeometryForFemaleEndPreps( this.mainPort );

            CreateEndPreps ( );

            LengthAdjustment();
            
            BaseGeometry.SetSymbologyForElementTypes ( elements, 0, -1, BMSymbolBasisType.Model, _bmECObject );
            return elements;
            }

        /// <summary>
        /// Method for passing parameter values from the EC_OpenPlant_PIping_Fitting_ChimneyTee fitting into the the variables being used in the drawing
        /// </summary>
        public override void Setup ( )
            {
            base.Setup ( );

            // These fields must be set before portInitializationSetup, because portsinitialization
            // and initializeBranchPort read midLength, mainLength and branchLength directly.
            this.midLength = _bmECObject.GetDoubleValue ( "RETURN_ELBOW_CENTER_TO_CENTER_LENGTH_DESIGN" ); //both up or down length
            this.mainLength = _bmECObject.GetDoubleValue ( "RETURN_ELBOW_BACK_TO_END_FACE_LENGTH_DESIGN" );
            this.branchLength = _bmECObject.GetDoubleValue ( "DESIGN_LENGTH_CENTER_TO_BRANCH_END" );
            this.angle = 180;

            // Without a main port nothing is laid out and no placement points are added.
            if (null == mainPort)
                return;

            // Same derivation as the return bend: half the center-to-center length plus the main
            // end prep length.
            if (0 == this.mainLength)
                {
                this.mainLength = midLength / 2 + BMEndPrepHelper.GetEndPrepLength ( mainPort );
                }

            // Both legs share mainLength, the run angle is 180 and the branch direction is +X.
            portInitializationSetup ( this.mainLength, this.mainLength, this.branchLength, 180, DVector3d.FromXYZ ( 1, 0, 0 ) );

            // Non-port point at mainLength plus end prep along X, halfway between main and run in
            // Z.
            PlacementPoint straightPoint = new PlacementPoint ( DPoint3d.FromXYZ ( this.mainLength + BMEndPrepHelper.GetEndPrepLength ( mainPort ), 0.0, this.midLength / 2.0 ) );
            straightPoint.IsPort = false;
            _placementPoints.Add ( straightPoint );
            }

        /// <summary>
        /// Initializes the three ports and orients them correctly for placement and continuity.
        /// </summary>
        /// <param name="mainLength">Length from YZ plane to the END of the port</param>
        /// <param name="runLength">Length from YZ plane to the END of the port</param>
        /// <param name="branchLength">Length from YZ plane to the END of the port</param>
        /// <param name="runAngle">Angle of the run port in degrees</param>
        /// <param name="branchDirection">Direction of the branch port</param>
        override public void portInitializationSetup ( double mainLength, double runLength, double branchLength, double runAngle, DVector3d branchDirection )
            {
            // The lengths and angle are stored in the fields that portsinitialization reads, so
            // they must be assigned before it is called.
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = runAngle;
            this.branchDirection = branchDirection;

            this.coplanar = false;

            portsinitialization ( );
            }

        /// <summary>
        /// Initilizes the branch port and its placement point.
        /// </summary>
        virtual public void initializeBranchPort ( )
            {
            // Requires mainPort whenever branchPort exists, since its orientation is copied. The
            // branch location passed to PortLocation is (mainLength + branchLength, 0,
            // midLength/2). Example: mainLength 70, branchLength 40, midLength 100 give (110, 0,
            // 50).
            if (null != branchPort)
                {
                branchPort.Orientation = mainPort.Orientation;
                // Normalizing in place makes the stored branchDirection field itself unit length
                // before it is assigned as the port direction.
                branchDirection.NormalizeInPlace ( );
                branchPort.Direction = branchDirection;

                DPoint3d newPoint = DPoint3d.FromXYZ ( this.mainLength + this.branchLength, 0.0, this.midLength / 2 );
                branchPort.Location = BMEndPrepHelper.PortLocation ( branchPort, branchPort.Direction, newPoint.X, newPoint.Y, newPoint.Z );

                PlacementPoint branchPoint = new PlacementPoint ( branchPort );
                branchPoint.IsPort = true;
                _placementPoints.Add ( branchPoint );

                // A second, non-port placement point is added on the X axis at _mainLength.
                DPoint3d midPointB = DPoint3d.Zero;
                midPointB.X = _mainLength;
                branchPoint = new PlacementPoint ( midPointB );
                branchPoint.IsPort = false;
                _placementPoints.Add ( branchPoint );
                }
            }

        /// <summary>
        /// Initializes the main and run ports and their placement points, then the branch port.
        /// </summary>
        override public void portsinitialization ( )
            {
            // endLength stays 0 when there is no main port, so the run port X is then not reduced
            // by an engagement length.
            double endLength = 0;

            if (null != mainPort)
                {
                endLength = BMEndPrepHelper.GetEngagementLength ( mainPort );

                // The main port sits at the origin facing -X with +Z as orientation; the run and
                // branch ports are placed relative to this frame.
                mainPort.Orientation = DVector3d.FromXYZ ( 0, 0, 1 );
                mainPort.Direction = DVector3d.FromXYZ ( -1.0, 0, 0 );
                mainPort.Location = ( DPoint3d )DVector3d.Zero;

                PlacementPoint mainPoint = new PlacementPoint ( mainPort );
                mainPoint.IsPort = true;
                _placementPoints.Add ( mainPoint );
                }

            if (null != runPort)
                {
                Angle newAngle = new Angle ( );
                // The run orientation is the run direction turned 90 degrees in the XZ plane. With
                // runAngle 180 the direction is (-1, 0, 0) and the orientation (0, 0, -1).
                newAngle.Degrees = _runAngle.Degrees + 90;

                // _portOffset lifts the run port by midLength in Z so it lands on the second leg.
                _portOffset = this.midLength;

                runPort.Orientation = DVector3d.FromXYZ ( newAngle.Cos, 0, newAngle.Sin );

                runPort.Direction = DVector3d.FromXYZ ( _runAngle.Cos, 0, _runAngle.Sin );
                // With runAngle 180 and _runLength equal to _mainLength, X is _mainLength -
                // endLength - _runLength = -endLength and Z is midLength (sin 180 adds about 0).
                // Example: midLength 100 and endLength 20 give (-20, 0, 100), directly above the
                // main port.
                runPort.Location = BMEndPrepHelper.PortLocation ( runPort, runPort.Direction, _mainLength - endLength + _runLength * _runAngle.Cos, 0.0, _runLength * _runAngle.Sin + _portOffset );

                PlacementPoint runPoint = new PlacementPoint ( runPort );
                runPoint.IsPort = true;
                _placementPoints.Add ( runPoint );
                }

            // The branch is laid out last through the virtual initializeBranchPort, so a subclass
            // override replaces only the branch placement; LengthAdjustment then follows.
            initializeBranchPort ( );
            LengthAdjustment();
            }
        }

    //------------------------------------------------------
    //Straight Point of Use chimney tee with a bend struct.
    //------------------------------------------------------
    public class PointOfUseBend : PointOfUseStraight
        {
        /// <summary>
        /// Variant whose branch leaves sideways along +Y instead of continuing along +X; it reuses
        /// the inherited Setup and port layout and changes only the drawer and the branch port.
        /// </summary>
        public PointOfUseBend ( )
            {
            }

        /// <summary>
        /// Method for generating the drawing of the component
        /// </summary>
        override public List<ElementHolder> Create3DElements ( )
            {
            elements = new List<ElementHolder> ( );

            // base.Setup is the inherited PointOfUseStraight.Setup, whose call into
            // portsinitialization dispatches to this class's initializeBranchPort.
            base.Setup( );

            // The bend drawer receives the same ports, lengths and fixed angle as the straight
            // variant.
            DrawPointOfUseBend drawPointUseBend = new DrawPointOfUseBend( mainPort, runPort, branchPort, mainLength, midLength, branchLength, angle );

            List<ElementHolder> solids = drawPointUseBend.Create3DElements( );

            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.Geometry, false );

                elements.AddRange ( solids );
                }

            solids = drawPointUseBend.CreateCenterLineElements ( );
            if (solids != null)
                {
                foreach (ElementHolder holder in solids)
                    holder.SetGraphicsType ( Bentley.Building.Mechanical.Components.BMdGraphicsType.CenterLine, false );

                elements.AddRange ( solids );
                }

            if (insulationThickness > 0.001)
                elements.AddRange ( drawPointUseBend.CreateInsulation ( insulationThickness ) );

            // if component is Female (mainPort), it meeds to have its angle adjustment removed for placemnt and brought back later
            AdjustGeometryForFemaleEndPreps( this.mainPort );

            CreateEndPreps ( );

            LengthAdjustment();
            
            BaseGeometry.SetSymbologyForElementTypes ( elements, 0, -1, BMSymbolBasisType.Model, _bmECObject );
            return elements;
            }

        /// <summary>
        /// Initilizes the branch port and its placement point.
        /// </summary>
        override public void initializeBranchPort ( )
            {
            if (null != branchPort)
                {
                // The branch orientation comes from the main port direction (-X) and its direction
                // is fixed at +Y, independent of branchDirection.
                branchPort.Orientation = mainPort.Direction;
                branchDirection.NormalizeInPlace ( );
                this.branchPort.Direction = DVector3d.FromXYZ ( 0, 1, 0 );

                // Location is (mainLength, branchLength, midLength/2): at the leg length along X,
                // offset sideways by branchLength and halfway between main and run in Z. Example:
                // 70, 40 and 100 give (70, 40, 50).
                DPoint3d newPoint = DPoint3d.FromXYZ ( this.mainLength, this.branchLength, this.midLength / 2 );
                branchPort.Location = BMEndPrepHelper.PortLocation ( branchPort, branchPort.Direction, newPoint.X, newPoint.Y, newPoint.Z );

                PlacementPoint branchPoint = new PlacementPoint ( branchPort );
                branchPoint.IsPort = true;
                _placementPoints.Add ( branchPoint );

                // Same extra non-port point on the X axis at _mainLength as the straight variant.
                DPoint3d midPointB = DPoint3d.Zero;
                midPointB.X = _mainLength;
                branchPoint = new PlacementPoint ( midPointB );
                branchPoint.IsPort = false;
                _placementPoints.Add ( branchPoint );
                }
            }
        }
    }
