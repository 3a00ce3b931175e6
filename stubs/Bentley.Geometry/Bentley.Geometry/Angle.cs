// Stand-in for Bentley.Geometry.Angle (geometry library): an angle held in radians.
using System;

namespace Bentley.Geometry
{
    public struct Angle
    {
        public double Radians;

        public static Angle FromRadians(double radians) => new Angle { Radians = radians };
        public static Angle FromDegrees(double degrees) => new Angle { Radians = DegreesToRadians(degrees) };
        public double Degrees { get { return RadiansToDegrees(Radians); } set { Radians = DegreesToRadians(value); } }
        public static Angle Zero => new Angle();
        public static Angle PI => FromRadians(Math.PI);
        public static Angle operator *(double scale, Angle a) => FromRadians(scale * a.Radians);
        public double Sin => Math.Sin(Radians);
        public double Cos => Math.Cos(Radians);
        public double Tan => Math.Tan(Radians);
        public static Angle Asin(double value) => FromRadians(Math.Asin(value));
        public static Angle Acos(double value) => FromRadians(Math.Acos(value));
        public static Angle FromProductOf(Angle angle, double scale) => FromRadians(angle.Radians * scale);
        public static Angle operator -(Angle a) => FromRadians(-a.Radians);
        public static Angle operator +(Angle a, Angle b) => FromRadians(a.Radians + b.Radians);
        public static Angle operator -(Angle a, Angle b) => FromRadians(a.Radians - b.Radians);
        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;
        public const double PiOver180 = Math.PI / 180.0;
        public const double PiOver2 = Math.PI / 2.0;
        public static Angle TWOPI => FromRadians(2.0 * Math.PI);
        public static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;
        public Angle Negation() => FromRadians(-Radians);
    }
}
