/*
 * Converts a picked port into placement parameters for a nozzle on equipment, measured against a
 * datum frame built from an origin, a Z axis and a Y axis. The abstract base does all the geometry
 * in its constructor. It builds the frame, intersects or closest-approaches the port ray with the
 * datum axis, and fills shared fields: angle, elevation, radius, offset, length and a tilt angle2.
 * It records the first failure in failed and failureReason. Each subclass is one placement style.
 * Its CanBePlaced accepts or rejects the port from those fields. Its
 * ComputeNozzleLocationParameters then writes chosen fields into the nozzle's EC properties,
 * snapping near-zero values and converting distances from UORs to stored units.
 */
using System;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using OPMCommon.Equipment;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Construct a subclass, then call ComputeNozzleLocationParameters. There is no separate
    /// initialise step, because the constructor already computes every geometric field.
    /// </summary>
    public abstract class NozzleLocation
    {
        /// <summary>
        /// Used as radians. It is the snap-to-zero band in SetAngleParameter (about 1.15 degrees)
        /// and the tilt limit that subclasses apply to angle2.
        /// </summary>
        protected const double angleTolerance = 0.02;
        /// <summary>
        /// Unitless. It is scaled by UORs into distanceTolerance for lengths, and used directly for
        /// dot products, unit-vector checks and the "property unset" test.
        /// </summary>
        protected const double vectorTolerance = 0.001;

        protected DatumStructure _datum;
        protected Port _port;
        protected IECInstance _nozzle;
        protected double _uorsPerSub;

        protected DVector3d datumOrigin;
        protected DVector3d datumZAxis;
        protected DVector3d datumYAxis;
        protected DVector3d datumZDirection;
        protected DVector3d datumYDirection;
        protected DVector3d datumXDirection;

        protected DVector3d portLocation;
        protected DVector3d portDirection;
        protected DVector3d portOrientation;
        protected DVector3d portAntiDirection;
        protected DVector3d portAntiOrientation;
        protected DRay3d portRay;

        protected bool failed = false;
        protected bool portIsAxial = false;
        protected double angle = 0d;
        protected double radius = 0d;
        protected double elevation = 0d;
        protected double offset = 0d;
        protected double length = 0d;
        protected double angle2 = 0d;
        /// <summary>
        /// Equals vectorTolerance * UORs per sub-unit. With 1000 UORs, any distance within 1 UOR
        /// counts as zero.
        /// </summary>
        protected double distanceTolerance;
        protected string failureReason = string.Empty;
        /// <summary>
        /// When true, the port's direction is reversed before any test, so all later geometry uses
        /// the opposite-facing port.
        /// </summary>
        private bool _portDirectionIsNozzlesPortDirection;

        protected DVector3d nearestOnDatumZ;
        protected DVector3d nearestOnPort;
        protected DPoint3d intersectPoint;
        protected DVector3d intersectVec3d;
        protected DVector3d originToIntersect;

        public abstract bool ComputeNozzleLocationParameters();
        
        public abstract bool CanBePlaced();
        
        /// <summary>
        /// Initialize runs here, so a failed port is flagged during construction, and subclasses
        /// only read the results.
        /// </summary>
        public NozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
        {
            _datum = datum;
            _port = port;
            _nozzle = nozzle;
            _uorsPerSub = uorspersub;
            _portDirectionIsNozzlesPortDirection = selfConnect;
            distanceTolerance = vectorTolerance * _uorsPerSub;
            Initialize();
        }

        /// <summary>
        /// Each failure path returns early. Fields computed after that point keep their defaults,
        /// and failed stays true for ComputeNozzleLocationParameters to see.
        /// </summary>
        private void Initialize()
        {
            this.angle = this.radius = this.length = 0d;
            this.datumOrigin = this.Vector3dFromPoint3d(this._datum.Origin);
            this.datumZAxis = this.Vector3dFromPoint3d((DPoint3d)this._datum.ZAxis);
            this.datumYAxis = this.Vector3dFromPoint3d((DPoint3d)this._datum.YAxis);
            this.failed = false;
            this.failureReason = string.Empty;
            // The axes are tested before normalising, because a zero vector cannot be normalised.
            // Datum X is then derived as Y × Z.
            if (this.datumZAxis.Magnitude < this.distanceTolerance || this.datumYAxis.Magnitude < this.distanceTolerance)
            {
                this.failureReason = "Datum axis has 0 length";
                this.failed = true;
                return;
            }
            this.datumZDirection = this.datumZAxis;
            this.datumZDirection.NormalizeInPlace();
            this.datumYDirection = this.datumYAxis;
            this.datumYDirection.NormalizeInPlace();
            this.datumXDirection = DVector3d.FromNormalizedCrossProduct(ref this.datumYDirection, ref this.datumZDirection);
            this.portLocation = this.Vector3dFromPoint3d(this._port.Location);
            this.portDirection = this.Vector3dFromPoint3d((DPoint3d)this._port.Direction);

            // The flip is applied before the zero-direction check and before portAntiDirection and
            // portRay are derived, so all of them use the flipped direction.
            if (this._portDirectionIsNozzlesPortDirection)
            {
                this.portDirection.x *= -1;
                this.portDirection.y *= -1;
                this.portDirection.z *= -1;
            }

            // The raw direction vector is compared against the unscaled vectorTolerance, not the
            // UOR-scaled distanceTolerance.
            if (this.portDirection.Magnitude < vectorTolerance)
            {
                this.failureReason = "Selected port has no direction";
                this.failed = true;
                return;
            }
            this.portOrientation = this.Vector3dFromPoint3d((DPoint3d)this._port.Orientation);
            this.portAntiDirection.Negate(ref this.portDirection);
            this.portAntiOrientation.Negate(ref this.portOrientation);
            DPoint3d starter = this._port.Location;
            this.portRay = new DRay3d(ref starter, ref this.portDirection);
            this.angle = 0;
            this.radius = 0;
            this.elevation = 0;
            this.offset = 0;
            this.length = 0;
            this.angle2 = 0;
            DVector3d vec = this.datumXDirection;

            // Look for port to be axial
            double deltaAngle;
            double zDot = this.portAntiDirection.DotProduct(ref this.datumZDirection);
            // The port counts as axial when its reversed direction lies within acos(0.98), about
            // 11.5 degrees, of datum Z in either sense.
            this.portIsAxial = Math.Abs(zDot) >= 0.98d;
            if (this.portIsAxial)
            {
                // Port direction is axial, look for position along axis at port plane
                DPlane3d plane = new DPlane3d(ref this._datum.Origin, ref this.datumZDirection);
                // The plane passes through the datum origin, perpendicular to Z. Where the port
                // ray crosses it gives the base point for elevation and radius.
                bool found = DPlane3d.Intersect(ref plane, ref this.portRay, out deltaAngle, out this.intersectPoint);
                if (found)
                {
                    this.intersectVec3d = new DVector3d(ref this.intersectPoint);
                }
                // Elevation is the distance from that base point up to the port. It is made
                // negative when the reversed port direction opposes datum Z.
                this.elevation = this.intersectVec3d.Distance(ref this.portLocation);
                if (zDot < 0)
                {
                    this.elevation = -this.elevation;
                }
                //  Radius is from cylinder O to intersect in (X,Y) plane
                this.radius = this.intersectVec3d.Distance(ref this.datumOrigin);
                // Unit vector from the datum origin towards the base point. Its bearing from datum
                // Y becomes the angle below.
                this.originToIntersect = this.intersectVec3d;
                this.originToIntersect.SubtractInPlace(ref this.datumOrigin);
                this.originToIntersect.NormalizeInPlace();

                DVector3d portNozVec = this.intersectVec3d;
                portNozVec.SubtractInPlace(ref this.portLocation);
                portNozVec.NormalizeInPlace();
                // If the port direction is nearly opposite to the direction from the port to the
                // base point, the port faces away from the datum plane and the placement is
                // rejected.
                zDot = this.portDirection.DotProduct(ref portNozVec);
                if (zDot < -0.98d)
                {
                    // Portt direction is pointed away from the equipment
                    this.failureReason = "Direction of selected port points away from equipment";
                    this.failed = true;
                    return;
                }
            }
            else
            {
                // Not axial
                DRay3d findRay = new DRay3d(ref this._datum.Origin, ref this.datumZDirection);
                DSegment3d closeSeg;
                // The closest-approach segment runs from the port ray (start point) to the datum
                // axis (end point), as the next lines read it. The two scalar outputs are kept as
                // length and elevation.
                DRay3d.ClosestApproachSegment(ref this.portRay, ref findRay, out closeSeg, out this.length, out this.elevation);
                this.nearestOnPort = new DVector3d(ref closeSeg.mStartPoint);
                this.nearestOnDatumZ = new DVector3d(ref closeSeg.mEndPoint);
                // Offset is the shortest distance between the port line and the datum axis. Zero
                // means the port line passes through the axis.
                this.offset = closeSeg.Length;
                DVector3d vec2 = this.nearestOnPort;
                vec2.SubtractInPlace(ref this.portLocation);
                vec2.NormalizeInPlace();
                // Rejects the port when its direction points nearly opposite to the way towards
                // its nearest point on the axis.
                zDot = vec2.DotProduct(ref this.portDirection);
                if (zDot < -0.98d)
                {
                    // Portt direction is pointed away from the equipment
                    this.failureReason = "Direction of selected port points away from equipment";
                    this.failed = true;
                    return;
                }
                DVector3d vec3 = this.portLocation;
                vec3.SubtractInPlace(ref this.datumOrigin);
                double tdp = vec3.DotProduct(ref this.datumZDirection);
                double egn = tdp - this.elevation;
                // angle2 is the port line's tilt out of the plane perpendicular to Z. For example,
                // if the port is 500 up the axis, elevation = 400 and length = 1000, then egn =
                // 100 and angle2 = +asin(0.1) ≈ 0.100 rad.
                double asin = Math.Asin(Math.Abs(egn / this.length));
                this.angle2 = egn > 0d ? asin : -asin;
                // With a real offset, the bearing reference is Z × (axis-to-port-line vector).
                // That direction is perpendicular to both the axis and the offset.
                if (Math.Abs(this.offset) > this.distanceTolerance)
                {
                    // There is an offset from the axis to the port - so we do our normal thing.
                    vec = this.nearestOnPort;
                    vec.SubtractInPlace(ref this.nearestOnDatumZ);
                    vec.NormalizeInPlace();
                    this.originToIntersect = DVector3d.FromNormalizedCrossProduct(ref this.datumZDirection, ref vec);
                    zDot = this.originToIntersect.DotProduct(ref this.portAntiDirection);
                    // The reference is turned to face along the reversed port direction, and the
                    // sign of offset records which way it had to turn.
                    if (zDot < 0)
                    {
                        this.originToIntersect.NegateInPlace();
                        this.offset = -Math.Abs(this.offset);
                    }
                    else
                    {
                        this.offset = Math.Abs(this.offset);
                    }
                }
                else
                {
                    // No offset - so we have to find a reference vector ourselves
                    double elev = tdp;
                    // With no offset there is no cross product to use, so the reference is the
                    // direction from the axis point at the port's height out to the port.
                    DVector3d posOnLine = this.datumZDirection;
                    posOnLine.ScaleInPlace(elev);
                    posOnLine.AddInPlace(ref this.datumOrigin);
                    DVector3d zVec = this.portLocation;
                    zVec.SubtractInPlace(ref posOnLine);
                    this.originToIntersect = zVec;
                    this.originToIntersect.NormalizeInPlace();

                }
            }
            double baseDot = this.originToIntersect.DotProduct(ref this.datumYDirection);
            // Acos gives 0 to pi from datum Y. The sign comes from the X component, and a
            // component of exactly 0 also counts as negative. Example: a reference along -X gives
            // acos(0) = pi/2 and an X dot of -1, so angle = -pi/2, which SetAngleParameter later
            // stores as 270.
            this.angle = Math.Acos(baseDot);
            zDot = this.originToIntersect.DotProduct(ref datumXDirection);
            if (zDot < vectorTolerance)
            {
                this.angle = -(Math.Abs(this.angle));
                return;
            }
            else
            {
                this.angle = Math.Abs(this.angle);
            }
            return;
        }

        /// <summary>
        /// Folds degrees into [0, 360) by repeated steps. For example, 725 becomes 5, and -30
        /// becomes 330.
        /// </summary>
        public double NormalizeAngle(double inputAngle)
        {
            double angle = inputAngle;
            while (angle >= 360d)
            {
                angle -= 360d;
            }
            while (angle < 0.0)
            {
                angle += 360d;
            }

            return angle;
        }

        public IECInstance Nozzle
        {
            get
            {
                return this._nozzle;
            }
        }
        public double UorsPerSub
        {
            get
            {
                return this._uorsPerSub;
            }
        }

        /// <summary>
        /// Snaps tiny angles to 0, converts to degrees, and folds into [0, 360). If the nozzle has
        /// no such property, nothing is written.
        /// </summary>
        protected virtual void SetAngleParameter(string propertyName, double angleInRadians)
        {
            if (Math.Abs(angleInRadians) <= angleTolerance)
            {
                angleInRadians = 0d;
            }
            var angle = new Angle();
            angle.Radians = angleInRadians;

            IECPropertyValue prop = this._nozzle.GetPropertyValue(propertyName);

            if (prop != null)
            {
                prop.DoubleValue = this.NormalizeAngle(angle.Degrees);
            }            
        }

        /// <summary>
        /// Distances arrive in UORs and are stored divided by UorsPerSub. For example, 2500 UORs
        /// with 1000 per sub-unit is stored as 2.5. The Get* readers multiply back.
        /// </summary>
        protected virtual void SetDistanceParameter(string propertyName, double distance, bool overwriteValue)
        {
            IECPropertyValue prop = this._nozzle.GetPropertyValue(propertyName);
            if (Math.Abs(distance) <= this.distanceTolerance)
            {
                distance = 0.0;
            }
            if (prop != null)
            {
                double oldValue = prop.DoubleValue;

                // With overwriteValue false, an existing value is kept unless it is within 0.001
                // of zero. This is how the *_ifNotSet setters preserve values the user already
                // entered.
                if (overwriteValue || Math.Abs(oldValue) < vectorTolerance)
                {
                    prop.DoubleValue = distance / this.UorsPerSub;
                }
            }
        }

        protected virtual void SetParam_A(double angleInRadians)
        {
            this.SetAngleParameter("PARAM_A", angleInRadians);
        }

        protected virtual void SetParam_B(double value)
        {
            this.SetDistanceParameter("PARAM_B", value, true);
        }

        protected virtual void SetParam_C(double value)
        {
            this.SetDistanceParameter("PARAM_C", value, true);
        }

        protected virtual void SetParam_D(double angleInRadians)
        {
            this.SetAngleParameter("PARAM_D", angleInRadians);
        }

        protected virtual void SetParam_E(double value)
        {
            this.SetDistanceParameter("PARAM_E", value, true);
        }

        protected virtual void SetParam_L(double value)
        {
            this.SetDistanceParameter("LENGTH", value, true);
        }

        protected virtual void SetParam_P(double value)
        {
            this.SetDistanceParameter("PROJECTION", value, true);
        }

        protected virtual void SetParam_P_ifNotSet(double value)
        {
            this.SetDistanceParameter("PROJECTION", value, false);
        }

        protected virtual void SetParam_L_ifNotSet(double value)
        {
            this.SetDistanceParameter("LENGTH", value, false);
        }

        protected virtual void SetParam_R(double value)
        {
            this.SetDistanceParameter("PARAM_R", value, true);
        }

        protected virtual void SetParam_R_ifNotSet(double value)
        {
            this.SetDistanceParameter("PARAM_R", value, false);
        }

        /// <summary>
        /// Each of these readers returns the property in UORs, or 0 when the nozzle lacks the
        /// property.
        /// </summary>
        protected virtual double GetParam_R()
        {
            double ret = 0;
            IECPropertyValue prop = this._nozzle.GetPropertyValue("PARAM_R");
            if (prop != null)
            {
                ret = prop.DoubleValue * this.UorsPerSub;
            }

            return ret;
        }

        protected virtual double GetParam_L()
        {
            double ret = 0;
            IECPropertyValue prop = this._nozzle.GetPropertyValue("LENGTH");
            if (prop != null)
            {
                ret = prop.DoubleValue * this.UorsPerSub;
            }

            return ret;
        }

        protected virtual double GetParam_E()
        {
            double ret = 0;
            IECPropertyValue prop = this._nozzle.GetPropertyValue("PARAM_E");
            if (prop != null)
            {
                ret = prop.DoubleValue * this.UorsPerSub;
            }

            return ret;
        }

        protected virtual double GetParam_C()
        {
            double ret = 0;
            IECPropertyValue prop = this._nozzle.GetPropertyValue("PARAM_C");
            if (prop != null)
            {
                ret = prop.DoubleValue * this.UorsPerSub;
            }

            return ret;
        }

        public DVector3d Vector3dFromPoint3d(DPoint3d point)
        {
            return DVector3d.FromXYZ(point.X, point.Y, point.Z);
        }
        public DPoint3d Point3dFromVector3d(DVector3d vector)
        {
            return (DPoint3d)DVector3d.FromXYZ(vector.X, vector.Y, vector.Z);
        }

        public DPoint3d SubtractPoint3d(DPoint3d start, DPoint3d end)
        {
            return DPoint3d.FromXYZ(start.X - end.X, start.Y - end.Y, start.Z - end.Z);
        }
        //DotProduct between two locations
        public double DotProduct(DPoint3d location1, DPoint3d location2)
        {
            DVector3d vecLocation1 = this.Vector3dFromPoint3d(location1);
            DVector3d vecLocation2 = this.Vector3dFromPoint3d(location2);
            return vecLocation1.DotProduct(ref vecLocation2);
        }

        //Cross product between two locations
        public DVector3d CrossProduct(DPoint3d location1, DPoint3d location2)
        {
            DVector3d vecLocation1 = this.Vector3dFromPoint3d(location1);
            DVector3d vecLocation2 = this.Vector3dFromPoint3d(location2);
            return vecLocation1.CrossProduct(ref vecLocation2); 
        } 
    }

    /// <summary>
    /// Nozzle on the datum axis direction. It stores angle, elevation and radius, and adjusts
    /// LENGTH against the previous values.
    /// </summary>
    public class AxialNozzleLocation : NozzleLocation
    {
        public AxialNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }
        public override bool CanBePlaced()
        {
            bool ret = true;
            
            if (!this.portIsAxial)
            {
                this.failureReason = "Port direction is not parallel to datum Z";
                ret = false;
            }
            return ret;

        }

        /// <summary>
        /// CanBePlaced is reached only when Initialize did not fail. Its failureReason therefore
        /// never replaces the one set during construction.
        /// </summary>
        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                double prevElev = this.GetParam_L();
                double oldElev = this.GetParam_E();
                // cutElev is the part of the previous elevation not covered by the previous
                // length, floored at 0. For example, with old E = 1000 and old L = 300, cutElev =
                // 700. A new elevation of 1200 gives L = 500. A new elevation of 600 leaves L at
                // 300, because the old L was not zero.
                double cutElev = oldElev - prevElev;
                if (cutElev < 0d)
                {
                    cutElev = 0;
                }
                this.SetParam_A(this.angle);
                this.SetParam_E(this.elevation);
                this.SetParam_R(this.radius);
                if (this.elevation > cutElev)
                {
                    this.SetParam_L(this.elevation - cutElev);
                }
                else if (Math.Abs(prevElev) <= this.distanceTolerance)
                {
                    this.SetParam_L(this.elevation);
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

    }

    public class RadialNozzleLocation : NozzleLocation
    {
        public RadialNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        /// <summary>
        /// Radial nozzle: PROJECTION is the length less the datum Y axis's raw length.
        /// </summary>
        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                this.SetParam_A(this.angle);
                this.SetParam_E(this.elevation);
                this.SetParam_P(this.length - this.datumYAxis.Magnitude);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires the port to be perpendicular to Z, with angle2 within angleTolerance and no
        /// offset from the axis.
        /// </summary>
        public override bool CanBePlaced()
        {
            bool ret = true;

            if (this.portIsAxial || Math.Abs(this.angle2) > angleTolerance)
            {
                this.failureReason = "Port direction is not perpendicular to datum Z";
                ret = false;
            }
            else if (Math.Abs(this.offset) > distanceTolerance)
            {
                this.failureReason = "Projection from port is offset from datum Z";
                ret = false;
            }
            return ret;
        }

    }

    public class RadialExtendedNozzleLocation : NozzleLocation
    {
        public RadialExtendedNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        /// <summary>
        /// PARAM_R is filled from the datum Y axis length only if it is unset. It is then read back
        /// so that LENGTH is measured beyond whichever radius is stored. For example, a stored R of
        /// 2 with 1000 UORs per sub-unit and length = 3500 gives L = 1500, which is stored as 1.5.
        /// </summary>
        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                this.SetParam_A(this.angle);
                this.SetParam_E(this.elevation);
                this.SetParam_R_ifNotSet(this.datumYAxis.Magnitude);
                this.radius = this.GetParam_R(); 
                this.SetParam_L(this.length - this.radius);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The acceptance rules match RadialNozzleLocation: perpendicular to Z, within
        /// angleTolerance, and no offset.
        /// </summary>
        public override bool CanBePlaced()
        {
            bool ret = true;

            if (this.portIsAxial || Math.Abs(this.angle2) > angleTolerance)
            {
                this.failureReason = "Port direction is not perpendicular to datum Z";
                ret = false;
            }
            else if (Math.Abs(this.offset) > distanceTolerance)
            {
                this.failureReason = "Projection from port is offset from datum Z";
                ret = false;
            }
            return ret;
        }

    }

    public class BlockTopNozzleLocation : NozzleLocation
    {
        public BlockTopNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        /// <summary>
        /// Axial placement on a block top. The in-plane position is split into B = r·sin(angle),
        /// the X side, and C = r·cos(angle), the Y side. For example, r = 100 and angle = pi/6 give
        /// B = 50 and C ≈ 86.6. LENGTH is the elevation beyond the datum Z axis's raw length.
        /// </summary>
        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                this.SetParam_B(this.radius * Math.Sin(this.angle));
                this.SetParam_C(this.radius * Math.Cos(this.angle));
                this.SetParam_E(this.elevation);
                this.SetParam_L(this.elevation - this.datumZAxis.Magnitude);
            }
            else
            {
                return false;
            }
            return true;
        }

        public override bool CanBePlaced()
        {
            bool ret = true;

            if (!this.portIsAxial)
            {
                this.failureReason = "Port direction is not parallel to datum Z";
                ret = false;
            }
            return ret;
        }
    }

    /// <summary>
    /// Radial nozzle that may tilt. It stores angle2 as PARAM_D, and handles LENGTH against the
    /// previous C and L in the same way as the axial case.
    /// </summary>
    public class SkewRadialNozzleLocation : NozzleLocation
    {
        public SkewRadialNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                double prevLength = this.GetParam_L();
                double oldRadius = this.GetParam_C();
                double cutRadius = oldRadius - prevLength;
                if (cutRadius < 0d)
                {
                    cutRadius = 0;
                }


                this.SetParam_A(this.angle);
                this.SetParam_C(this.length);
                this.SetParam_D(this.angle2);
                this.SetParam_E(this.elevation);
                if (this.length > cutRadius)
                {
                    this.SetParam_L(this.length - cutRadius);
                }
                else if (Math.Abs(prevLength) <= this.distanceTolerance)
                {
                    this.SetParam_L(this.length);
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any tilt is allowed. The port must be non-axial, and its line must pass through the
        /// datum axis.
        /// </summary>
        public override bool CanBePlaced()
        {
            bool ret = true;

            if (this.portIsAxial)
            {
                this.failureReason = "Port direction is parallel to datum Z";
                ret = false;
            }
            else if (Math.Abs(this.offset) > distanceTolerance)
            {
                this.failureReason = "Projection from port is offset from datum Z";
                ret = false;
            }
            return ret;
        }

    }

    /// <summary>
    /// Like the skew radial case, but an offset from the axis is accepted and stored as the signed
    /// PARAM_B.
    /// </summary>
    public class OffsetSkewNozzleLocation : NozzleLocation
    {
        public OffsetSkewNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                double prevValue = this.GetParam_L();
                double oldValue = this.GetParam_C();
                double cutValue = oldValue - prevValue;
                if (cutValue < 0d)
                {
                    cutValue = 0;
                }
                this.SetParam_A(this.angle);
                this.SetParam_B(this.offset);
                this.SetParam_C(this.length);
                this.SetParam_D(this.angle2);
                this.SetParam_E(this.elevation);
                                
                if (this.length > cutValue)
                {
                    this.SetParam_L(this.length - cutValue);
                }
                else if (Math.Abs(prevValue) <= this.distanceTolerance)
                {
                    this.SetParam_L(this.length);
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only an axial port is rejected. Both offset and tilt are allowed here.
        /// </summary>
        public override bool CanBePlaced()
        {
            bool ret = true;

            if (this.portIsAxial)
            {
                this.failureReason = "Port direction is parallel to datum Z";
                ret = false;
            }
            return ret;

        }
    }

    /// <summary>
    /// The offset is stored as PARAM_B with no tilt parameter. The port must be non-axial and
    /// within angleTolerance of perpendicular.
    /// </summary>
    public class TangentialNozzleLocation : NozzleLocation
    {
        public TangentialNozzleLocation(DatumStructure datum, Port port, IECInstance nozzle, double uorspersub, bool selfConnect)
            : base(datum, port, nozzle, uorspersub, selfConnect)
        {
        }

        public override bool ComputeNozzleLocationParameters()
        {
            if (!this.failed && this.CanBePlaced())
            {
                double prevValue = this.GetParam_L();
                double oldValue = this.GetParam_C();
                double cutValue = oldValue - prevValue;
                if (cutValue < 0d)
                {
                    cutValue = 0;
                }
                this.SetParam_A(this.angle);
                this.SetParam_B(this.offset);
                this.SetParam_C(this.length);
                this.SetParam_E(this.elevation);

                // The same LENGTH rule as the other cases: C minus the old L is the cut, and the
                // old length is kept when the new length does not exceed the cut and the old L was
                // non-zero.
                if (this.length > cutValue)
                {
                    this.SetParam_L(this.length - cutValue);
                }
                else if (Math.Abs(prevValue) <= this.distanceTolerance)
                {
                    this.SetParam_L(this.length);
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

        public override bool CanBePlaced()
        {
            bool ret = true;

            if (this.portIsAxial || Math.Abs(this.angle2) > angleTolerance)
            {
                this.failureReason = "Port direction is not perpendicular to datum Z";
                ret = false;
            }
            return ret;

        }
    }

}
