/*
 * Builds a rectangular tee whose branch leaves the underside of a straight main at an angle
 * between 30 and 90 degrees. Setup reads the sizes from the EC properties, has ValidateProperties
 * clamp them and write corrections back, and then places the ports. The main and run ports go on
 * the X axis, and the branch port goes below them along the branch angle. Create3DElements draws
 * the side profile of main and branch in the XZ plane, trims the branch sides where they meet the
 * main's bottom edge, and projects the profile across the width. CreateInsulation enlarges the
 * heights and width and re-enters Create3DElements with creatingInsulation set, which skips Setup
 * and the extra elements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Three-port tee: _ports holds main, run and branch at indices 0, 1 and 2, and Setup and
    /// Create3DElements index by that order.
    /// </summary>
    public class SquareThroatTee : HvacComponent
    {
        bool _initialized;

        bool creatingInsulation;
        double length;
        double mainheight;
        double width;
        /// <summary>
        /// Holds degrees while being validated and radians after Setup converts it;
        /// Create3DElements uses the radian value.
        /// </summary>
        double angle;
        /// <summary>
        /// Distance from the branch's take-off point on the main axis to the branch port, measured
        /// along the branch direction.
        /// </summary>
        double branchlength;
        double branchheight;
        /// <summary>
        /// X position on the main axis where the branch centerline starts, kept far enough from
        /// both ends for the branch footprint to fit.
        /// </summary>
        double branchoffset;
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;
        protected RectangularGasPort branchPort;

        /// <summary>
        /// Creates the main, run and branch ports with IDs 1 to 3 and adds them to _ports in that
        /// order.
        /// </summary>
        public SquareThroatTee()
        {
            _discipline = 0;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            this.runPort = new RectangularGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this.branchPort = new RectangularGasPort();
            this.branchPort.ID = 3;
            this.branchPort.Name = "BRANCH_PORT";

            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
            this._ports.Add(this.branchPort);
        }

        /// <summary>
        /// Clamps the properties to their limits: the main height, width, branch height and angle first,
        /// then the length, the branch length, the branch height against the length and finally the branch offset
        /// </summary>
        public void ValidateProperties()
        {
            // minLength and minBranchLength start as fixed values but are overwritten below by
            // limits derived from the angle.
            double minHeight              = 1;
            double minWidth               = 1;
            double minBanchheight         = 1.0;
            double minAngle               = 30;
            double maxAngle               = 90;
            double minLength              = 2;
            double minBranchLength        = 0;
            double minOffset              = 0;
            double maxOffset              = 0;
            double delta                  = 0;
            // Insulation thickness raises the minimum length, so that the enlarged branch still
            // fits along the main.
            double insulationThickness    = this._insulationThickness;

            if  (this.mainheight < minHeight)
                {
                this.mainheight = minHeight;
                this._bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
                }

            if  (this.width < minWidth)
                {
                width = minWidth;
                this._bmECObject.SetDoubleValue("WIDTH", width);
                }

            if  (this.branchheight < minBanchheight)
                {
                this.branchheight = minBanchheight;
                this._bmECObject.SetDoubleValue("BRANCH_HEIGHT", branchheight);
                }

            if  (this.angle < minAngle)
                {
                this.angle = minAngle;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
                }

            if  (this.angle > maxAngle)
                {
                this.angle = maxAngle;
                this._bmECObject.SetDoubleValue("ANGLE", angle);
                }

            // tmpangle is the branch's tilt from vertical. Any angle other than 90 makes its
            // cosine less than 1 and sets a small margin delta of 0.001, which is added past each
            // limit; at exactly 90 degrees the limits are met exactly.
            double tmpangle = Angle.DegreesToRadians(Math.Abs(90 - angle));
            double tmpangle2 = Math.Cos(tmpangle);
            double tmptan = Math.Tan(tmpangle);
            if (tmpangle2 < 1)
                {
                delta = .001;
                }

            // The minimum branch height of 1, plus insulation on both sides, is divided by the
            // cosine of the tilt. At 60 degrees, cos(30°) ≈ 0.866, so with no insulation minLength
            // ≈ 1.155.
            minLength = (minBanchheight + (insulationThickness * 2.0)) / tmpangle2;

            if  (this.length < minLength)
                {
                length = minLength + delta;
                this._bmECObject.SetDoubleValue("LENGTH", length);
                }
            // runPortHeight is half the main height plus the vertical share of half the branch
            // height. A mainheight of 10 and a branchheight of 4 at 90 degrees give 5 + 2 * 0 = 5,
            // so minBranchLength is 5 / 1 + 1 = 6.
            double runPortHeight = (this.mainheight / 2.0) + (this.branchheight / 2.0) * Math.Cos(angle * (Angle.PiOver180));

            minBranchLength = (1.0 / Math.Sin(angle * (Angle.PiOver180))) * runPortHeight + 1;

            if  (this.branchlength < minBranchLength)
                {
                this.branchlength = minBranchLength + delta;
                this._bmECObject.SetDoubleValue("BRANCH_LENGTH", branchlength);
                }

            // The branch height is capped only after the length has been clamped, so the cap uses
            // the final length.
            if  (this.branchheight > this.length)
                {
                this.branchheight = this.length;
                this._bmECObject.SetDoubleValue("BRANCH_HEIGHT", this.length);
                }

            // minOffset keeps the branch footprint on the main from running past either end. A
            // length of 20 and a branchheight of 4 at 90 degrees allow offsets from 2 to 18.
            minOffset = (this.branchheight / 2.0) / (Math.Sin(angle * (Angle.PiOver180)));

            if  (this.branchoffset < minOffset)
                {
                branchoffset = minOffset + delta;
                this._bmECObject.SetDoubleValue("BRANCH_OFFSET", branchoffset);
                }

            // The upper clamp runs last, so when the length is less than twice minOffset it wins
            // and the offset ends below minOffset.
            maxOffset = length - minOffset;

            if  (this.branchoffset > maxOffset)
                {
                branchoffset = maxOffset - delta;
                this._bmECObject.SetDoubleValue("BRANCH_OFFSET", branchoffset);
                }
        }

        /// <summary>
        /// Reads every property, validates, converts the angle to radians and positions all three
        /// ports. Each call then adds one placement point per port.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();

            // Ports are read back by fixed index, so _ports must still hold main, run and branch
            // in that order.
            this.mainPort       = this._ports [0] as RectangularGasPort;
            this.runPort        = this._ports [1] as RectangularGasPort;
            this.branchPort     = (this._ports [2] as RectangularGasPort);

            length              = this._bmECObject.GetDoubleValue("LENGTH");
            this.mainheight     = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.width          = this._bmECObject.GetDoubleValue("WIDTH");
            this.angle          = this._bmECObject.GetDoubleValue("ANGLE");
            this.branchheight   = this._bmECObject.GetDoubleValue("BRANCH_HEIGHT");
            this.branchlength   = this._bmECObject.GetDoubleValue("BRANCH_LENGTH");
            this.branchoffset   = this._bmECObject.GetDoubleValue("BRANCH_OFFSET");

            ValidateProperties();

            this.angle          = this.angle *  Angle.PiOver180;
            this.creatingInsulation              = false;
            DVector3d orientation               = DVector3d.FromXYZ(0, 0, 1);
            DVector3d direction                 = DVector3d.FromXYZ(0, 0, 0);
            DPoint3d branchPortLocation         = DPoint3d.FromXYZ(0,0,0);

            if  (null != this.mainPort)
                {
                // The main and run ports face out of opposite ends of the main along X and share
                // its height and width.
                this.mainPort.Location          = DPoint3d.FromXYZ(0,0,0);
                this.mainPort.Orientation       = orientation;
                this.mainPort.Direction         = DVector3d.FromXYZ (-1,0,0);
                this.mainPort.Height            = this.mainheight;
                this.mainPort.Width             = this.width;
                }

            if  (null != this.runPort)
                {
                this.runPort.Location           = DPoint3d.FromXYZ (this.length, 0, 0);
                this.runPort.Orientation        = orientation;
                this.runPort.Direction          = DVector3d.FromXYZ (1,0,0);
                this.runPort.Height             = this.mainheight;
                this.runPort.Width              = this.width;
                }

            if  (null != this.branchPort)
                {
                double cos_angle                 = Math.Cos(this.angle);
                double sin_angle                 = Math.Sin(this.angle);
                branchPortLocation               = DPoint3d.FromXYZ (0,0,0);
                // The branch port lies branchlength from the take-off point at X = branchoffset,
                // heading toward +X and down toward -Z. At 90 degrees it sits at (branchoffset, 0,
                // -branchlength); at 45 degrees both shifts are branchlength * 0.707.
                branchPortLocation.X            += this.branchoffset + (this.branchlength * cos_angle);
                branchPortLocation.Z            -= (this.branchlength * sin_angle);
                branchPort.Location              = branchPortLocation;
                BMCursor tempCursor              = new BMCursor();

                // The port's direction and orientation are the cursor's first and third axes after
                // the cursor is turned about Y by the branch angle. Both are normalized before
                // use.
                tempCursor.Rotate (BMdCursorDirection.yaxis, this.angle);
                DMatrix3d rotationComponent      = tempCursor.Orientation;
                direction                        = rotationComponent.GetColumn(0);
                orientation                      = tempCursor.Orientation.GetColumn(2);

                orientation.NormalizeInPlace();
                direction.NormalizeInPlace();

                this.branchPort.Orientation      = orientation;
                this.branchPort.Direction        = direction;
                this.branchPort.Height           = this.branchheight;
                // The branch keeps the main's width; only its height differs.
                this.branchPort.Width            = this.width;
                }

            foreach  (RectangularGasPort element in this._ports)
                {
                PlacementPoint newPlacementPoint   = new PlacementPoint(element);
                newPlacementPoint.IsPort            = true;
                this._placementPoints.Add (newPlacementPoint);
                }
        }

        /// <summary>
        /// Draws two lines: the main axis from the main port to the run port, and the branch axis
        /// from its take-off point (branchoffset, 0, 0) to the branch port.
        /// </summary>
        public List <ElementHolder> CreateCenterLine()
        {
            List <ElementHolder> centerLines = new List<ElementHolder>();
            centerLines.Add(this._app.CreateLineElement(this.mainPort.Location, this.runPort.Location));

            DPoint3d tmpPoint    = DPoint3d.FromXYZ (this.branchoffset, 0.0, 0.0);
            centerLines.Add(this._app.CreateLineElement(tmpPoint, this.branchPort.Location));

            if (null != centerLines)
            {
                base.SetTypeAndSymbology(ref centerLines, BMdGraphicsType.Centerline);
            }
            return centerLines;
        }
        /// <summary>
        /// Adds a layer of _insulationThickness on each side of the main height, the width and the
        /// branch height. Lengths, offset and port positions stay as Setup left them. The thickness
        /// returns to 0 afterward, so the next pass builds no insulation unless the thickness is
        /// set again.
        /// </summary>
        public override List <ElementHolder> CreateInsulation()
        {

            List <ElementHolder> Insulations    = new List<ElementHolder>();

            this.mainheight         = this.mainheight   + (2.0 * _insulationThickness);
            this.width              = this.width        + (2.0 * _insulationThickness);
            this.branchheight       = this.branchheight + (2.0 * _insulationThickness);

            // The flag keeps Create3DElements from rerunning Setup, which would reread the sizes
            // and undo the enlargement. It also stops that call from adding end preps, a
            // centerline or another insulation layer.
            this.creatingInsulation = true;
            Insulations.AddRange (this.Create3DElements());
            this.creatingInsulation = false;

            if (null != Insulations)
            {
                base.SetTypeAndSymbology(ref Insulations, BMdGraphicsType.Insulation);
            }
            _insulationThickness = 0;
            return Insulations;
        }
        /// <summary>
        /// Builds the body from an eight-point side profile. It adds end preps, centerline and
        /// insulation on the normal pass only.
        /// </summary>
        public override List <ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List <ElementHolder> ThroatTee    = new List<ElementHolder>();
            ElementHolder [] breaklines  = new ElementHolder [8];

            if  (false == this.creatingInsulation)
            {
                this.Setup();
            }
            // The profile lies on the plane Y = -width/2 and is projected along +Y by the width,
            // so the body spans ±width/2.
            double tmpWidth                 = -(this.width / 2.0);

            DPoint3d[] parallelogram        = new DPoint3d [8];


            // Points 0 and 1 form the top edge of the main, and point 2 is the bottom-left corner.
            // Point 3 is the bottom point where the branch's near side starts; it is first set as
            // for a square branch and then refined by the intersection below.
            parallelogram [0]               = DPoint3d.FromXYZ (0, tmpWidth, this.mainheight / 2.0);
            parallelogram [1]               = DPoint3d.FromXYZ (this.length, tmpWidth, this.mainheight / 2.0);
            parallelogram [2]               = DPoint3d.FromXYZ (0, tmpWidth, -this.mainheight / 2.0);
            parallelogram [3]               = DPoint3d.FromXYZ (this.branchoffset - this.branchheight / 2.0, tmpWidth, -this.mainheight / 2.0);

            // Half the branch height is split along the direction at right angles to the branch.
            // At 90 degrees, deltaX is branchheight/2 and deltaZ is 0, so corners 4 and 5 sit at
            // branchoffset ± branchheight/2.
            double deltaX_branch       = (this.branchheight / 2.0) * Math.Cos((Angle.PiOver2  - this.angle));
            double deltaZ_branch       = (this.branchheight / 2.0) * Math.Sin ((Angle.PiOver2 - this.angle));

        // Corners 4 and 5 are the two edges of the branch's open end, placed on either side of the
        // branch port location.
        if (this.creatingInsulation)
            {
            DPoint3d tmpPoint           = DPoint3d.FromXYZ(0,0,0);
            DPoint3d branchLocation     = branchPort.Location;

            tmpPoint.X                  = branchLocation.X;
            tmpPoint.Y                  = branchLocation.Y;
            tmpPoint.Z                  = branchPort.Location.Z;

            parallelogram [4]           = DPoint3d.FromXYZ (tmpPoint.x - deltaX_branch, tmpWidth, tmpPoint.z - deltaZ_branch);
            parallelogram [5]           = DPoint3d.FromXYZ (tmpPoint.x + deltaX_branch, tmpWidth, tmpPoint.z + deltaZ_branch);
            }
        else
            {
            parallelogram [4]           = DPoint3d.FromXYZ (this.branchPort.Location.x - deltaX_branch, tmpWidth, this.branchPort.Location.z - deltaZ_branch);
            parallelogram [5]           = DPoint3d.FromXYZ (this.branchPort.Location.x + deltaX_branch, tmpWidth, this.branchPort.Location.z + deltaZ_branch);
            }

        // If the far branch corner passes the end of the main, the main is lengthened to reach it
        // and the new length is written back. The run port and point 1 move with it, and point 7,
        // set below, also picks up the new length.
        if (parallelogram [5].X > this.length)
            {
            this.length                 = parallelogram [5].X;
            this._bmECObject.SetDoubleValue("LENGTH", this.length);
            runPort.Location            = DPoint3d.FromXYZ (this.length, 0, 0);
            parallelogram [1].X         = this.length;
            }

            // Points 6 and 7 complete the bottom edge: point 6 is the far side of the branch
            // footprint and point 7 is the bottom-right corner.
            parallelogram [6]           = DPoint3d.FromXYZ (this.branchoffset + this.branchheight / 2.0, tmpWidth, -this.mainheight / 2.0);
            parallelogram [7]           = DPoint3d.FromXYZ (this.length, tmpWidth, -this.mainheight / 2.0);

            // A line from corner 4 back along the branch, twice branchlength long so that it
            // reaches past the main, is intersected with the main's bottom edge from point 2 to
            // point 7.
            DPoint3d point1             = DPoint3d.FromXYZ (0,0,0);
            DVector3d tmpVector         = this.branchPort.Direction;

            tmpVector.NormalizeInPlace ();
            tmpVector.NegateInPlace ();
            tmpVector.ScaleInPlace (2.0 * this.branchlength);

            point1.Init (ref parallelogram [4]);
            point1.AddInPlace (ref tmpVector);

            ElementHolder [] points     = new ElementHolder [2];
            points [0]                  = this._app.CreateLineElement(parallelogram [4],point1);
            points [1]                  = this._app.CreateLineElement (parallelogram [2], parallelogram [7]);
            DPoint3d intersection       = DPoint3d.FromXYZ (0.0, 0.0, 0.0);

            // When PathIntersect returns 0, the meeting point replaces point 3, so the near branch
            // side runs straight into the main at the branch angle; otherwise the square-branch
            // point stays.
            if  (0 == this._app.PathIntersect (ref intersection, points [0], points [1], 5))
                {
                parallelogram [3]       = intersection;
                }

            // The same is done for the far side from corner 5, using a line branchlength + 1 long,
            // which gives point 6.
            point1                      = DPoint3d.FromXYZ (0,0,0);
            tmpVector                   = this.branchPort.Direction;

            tmpVector.NormalizeInPlace ();
            tmpVector.NegateInPlace ();
            tmpVector.ScaleInPlace (this.branchlength + 1.0);

            point1.Init (ref parallelogram [5]);
            point1.AddInPlace (ref tmpVector);
            points [0]                  = this._app.CreateLineElement(parallelogram[5],point1);
            points [1]                  = this._app.CreateLineElement (parallelogram [2], parallelogram [7]);
            intersection                = DPoint3d.FromXYZ (0.0, 0.0, 0.0);

            if  (0 == this._app.PathIntersect (ref intersection, points [0], points [1], 5))
                {
                parallelogram [6]       = intersection;
                }
            // The edges run 0, 1, 7, 6, 5, 4, 3, 2 and back to 0. That closed outline covers the
            // main's top, its right end, the bottom up to the branch, both branch sides and the
            // branch end, the rest of the bottom, and the left end.
            breaklines [0]              = this._app.CreateLineElement(parallelogram[0],parallelogram[1]);
            breaklines [1]              = this._app.CreateLineElement(parallelogram[1],parallelogram[7]);
            breaklines [2]              = this._app.CreateLineElement(parallelogram[7],parallelogram[6]);
            breaklines [3]              = this._app.CreateLineElement(parallelogram[6],parallelogram[5]);
            breaklines [4]              = this._app.CreateLineElement(parallelogram[5],parallelogram[4]);
            breaklines [5]              = this._app.CreateLineElement(parallelogram[4],parallelogram[3]);
            breaklines [6]              = this._app.CreateLineElement(parallelogram[3],parallelogram[2]);
            breaklines [7]              = this._app.CreateLineElement(parallelogram[2],parallelogram[0]);

            ElementHolder complexShape  = this._app.CreateComplexShapeElement(breaklines, 0);
            BMGatheredElement gatheredElement     =  this._app.CreateGatheredElement ();
            gatheredElement.isHVAC      = true;

            // Port locations for face removal, one per port in _ports order; the array is sized
            // for the three ports.
            int counter                 = 0;
            DPoint3d [] temp            = new DPoint3d[3];
            foreach  (RectangularGasPort ductPort in this._ports)
                {
                temp [counter++]    = ductPort.Location;
                }

            gatheredElement.AddProjectedSurfaceWithFaceRemoval (complexShape, temp, BMdGraphicsType.Body, BMdComponentType.None, this.width, DPoint3d.FromXYZ (0,1,0));
            ThroatTee.Add (gatheredElement.Create ());

            // surfaceArea was reset at the start of this call, before this body's area is passed
            // on.
            this.CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            this.SetTypeAndSymbology(ref ThroatTee, BMdGraphicsType.Body);

            if (false == this.creatingInsulation)
            {
                ThroatTee.AddRange (this.CreateHvacEndPreps());
            }

            if (false == this.creatingInsulation && this._addcenterline)
            {
                ThroatTee.AddRange(this.CreateCenterLine());
            }

            // Insulation runs last and re-enters this method with the enlarged fields.
            if (false == this.creatingInsulation && this._insulationThickness != 0)
            {
                ThroatTee.AddRange (this.CreateInsulation());
            }
            return ThroatTee;
        }
    }
}
