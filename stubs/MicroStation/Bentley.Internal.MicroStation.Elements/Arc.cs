// Stand-in for Bentley.Internal.MicroStation.Elements.Arc (MicroStation host API): an arc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Arc : Element, IElementRotation, IElementNormal
    {
        internal Arc(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        // The conic: center point 0, radii primary/secondary (record properties; primary also "radius"), the plane's
        // rotation (IElementRotation), start and sweep angles in radians (record properties start, sweep).
        public DPoint3d Center { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public double Primary { get { return Record.GetDouble("primary", Record.GetDouble("radius")); } set { Record.SetDouble("secondary", Secondary); Record.SetDouble("primary", value); } }   // the secondary stays as it was
        public double Secondary { get { return Record.GetDouble("secondary", Primary); } set { Record.SetDouble("secondary", value); } }
        DMatrix3d Rotation { get { var m = DMatrix3d.Identity; GetRotation(ref m); return m; } }

        public DPoint3d PrimaryVector
        {
            get { var v = Rotation.ColumnX; v.ScaleInPlace(Primary); return v; }
            set { SetAxis(value, true); }
        }

        public DPoint3d SecondaryVector
        {
            get { var v = Rotation.ColumnY; v.ScaleInPlace(Secondary); return v; }
            set { SetAxis(value, false); }
        }

        // A new primary (secondary) axis: its length is the radius, the plane keeps its normal.
        void SetAxis(DPoint3d value, bool primary)
        {
            var axis = new DVector3d(value.X, value.Y, value.Z);
            if (axis.Magnitude == 0) throw new ArgumentException("zero axis");
            var normal = Rotation.ColumnZ;
            var xAxis = primary ? axis : axis.CrossProduct(normal);   // y = z x x, so x = y x z
            var m = new DMatrix3d();
            m.InitFrom2Vectors(ref xAxis, ref normal);
            SetRotation(ref m);
            if (primary) Primary = new DVector3d(value.X, value.Y, value.Z).Magnitude; else Secondary = new DVector3d(value.X, value.Y, value.Z).Magnitude;
        }

        public double StartAngle { get { return Record.GetDouble("start"); } set { Record.SetDouble("start", value); } }
        public double SweepAngle { get { return Record.GetDouble("sweep", FullSweep); } set { Record.SetDouble("sweep", value); } }
        public double EndAngle { get { return StartAngle + SweepAngle; } set { SweepAngle = value - StartAngle; } }
        protected virtual double FullSweep => 2 * System.Math.PI;

        public DPoint3d PointAtAngle(double angle)
        {
            var c = Center; var u = PrimaryVector; var v = SecondaryVector;
            return new DPoint3d(c.X + System.Math.Cos(angle) * u.X + System.Math.Sin(angle) * v.X, c.Y + System.Math.Cos(angle) * u.Y + System.Math.Sin(angle) * v.Y,
                c.Z + System.Math.Cos(angle) * u.Z + System.Math.Sin(angle) * v.Z);
        }

        public DPoint3d StartPoint => PointAtAngle(StartAngle);
        public void GetStartPoint(out DPoint3d point) => point = StartPoint;
        public void GetEndPoint(out DPoint3d point) => point = PointAtAngle(EndAngle);

        /// <summary>The length along the curve (summed over 360 steps; exact for a circle).</summary>
        public double Length
        {
            get
            {
                if (Primary == Secondary) return System.Math.Abs(Primary * SweepAngle);
                double length = 0; var previous = StartPoint;
                for (int i = 1; i <= 360; i++) { var p = PointAtAngle(StartAngle + SweepAngle * i / 360); length += p.Distance(previous); previous = p; }
                return length;
            }
        }

        /// <summary>The area of the sector.</summary>
        public double Area => 0.5 * System.Math.Abs(Primary * Secondary * SweepAngle);

        public void GetNormal(out DPoint3d normal) => normal = Rotation.ColumnZ;

        /// <summary>The curve's box: its ends and, within the sweep, the extremes of each coordinate (at atan2(v, u) + k pi).</summary>
        public override DRange3d Range
        {
            get
            {
                var range = DRange3d.NullRange;
                range.Extend(StartPoint);
                range.Extend(PointAtAngle(EndAngle));
                var u = PrimaryVector; var v = SecondaryVector;
                double lo = System.Math.Min(StartAngle, EndAngle), hi = System.Math.Max(StartAngle, EndAngle);
                foreach (var t0 in new[] { System.Math.Atan2(v.X, u.X), System.Math.Atan2(v.Y, u.Y), System.Math.Atan2(v.Z, u.Z) })
                    for (var t = t0 + System.Math.Ceiling((lo - t0) / System.Math.PI) * System.Math.PI; t <= hi; t += System.Math.PI) range.Extend(PointAtAngle(t));
                return range;
            }
        }

    }
}
