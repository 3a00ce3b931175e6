// Stand-in for Bentley.Internal.MicroStation.Elements.Cone (MicroStation host API): a cone or cylinder: centers points 0 and 1, radii record properties radius1, radius2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Cone : Element, IElementRotation, IElementVolume
    {
        internal Cone(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        public DPoint3d Center1 { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public DPoint3d Center2 { get { return Record.PointAt(1); } set { Record.SetPointAt(1, value); } }
        public double Radius1 { get { return Record.GetDouble("radius1", Record.GetDouble("radius")); } set { Record.SetDouble("radius1", value); } }
        public double Radius2 { get { return Record.GetDouble("radius2", Radius1); } set { Record.SetDouble("radius2", value); } }
        double Height => Center1.Distance(Center2);

        // IElementVolume: the frustum's volume and its whole surface (sides and caps).
        public double Volume => System.Math.PI * Height * (Radius1 * Radius1 + Radius1 * Radius2 + Radius2 * Radius2) / 3.0;
        public double SurfaceArea =>
            System.Math.PI * (Radius1 + Radius2) * System.Math.Sqrt((Radius1 - Radius2) * (Radius1 - Radius2) + Height * Height) + System.Math.PI * (Radius1 * Radius1 + Radius2 * Radius2);

    }
}
