// Stand-in for Bentley.Geometry.Angle (geometry library): an angle held in radians.
using System;

namespace Bentley.Geometry
{
    public struct Angle
    {
        public double Radians;

        public static Angle FromRadians(double radians) => new Angle { Radians = radians };
        public static Angle FromDegrees(double degrees) => new Angle { Radians = DegreesToRadians(degrees) };
        public double Degrees => RadiansToDegrees(Radians);
        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;
    }
}
