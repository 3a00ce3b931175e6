// Stand-in for Bentley.Internal.Math (MicroStation host API): the host's floating-point constants. Because code in
// the Bentley.Internal.* namespaces finds this class before System.Math when it writes "Math.X", the usual System.Math
// members are passed on unchanged.
namespace Bentley.Internal
{
    public static class Math
    {
        /// <summary>The host's tolerance for comparing doubles.</summary>
        public const double FC_EPSILON = 0.00001;
        public const double FC_PIOVER180 = System.Math.PI / 180.0;

        public const double PI = System.Math.PI;
        public const double E = System.Math.E;
        public static double Abs(double value) => System.Math.Abs(value);
        public static int Abs(int value) => System.Math.Abs(value);
        public static long Abs(long value) => System.Math.Abs(value);
        public static double Sin(double a) => System.Math.Sin(a);
        public static double Cos(double a) => System.Math.Cos(a);
        public static double Tan(double a) => System.Math.Tan(a);
        public static double Asin(double a) => System.Math.Asin(a);
        public static double Acos(double a) => System.Math.Acos(a);
        public static double Atan(double a) => System.Math.Atan(a);
        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);
        public static double Sqrt(double a) => System.Math.Sqrt(a);
        public static double Pow(double x, double y) => System.Math.Pow(x, y);
        public static double Exp(double a) => System.Math.Exp(a);
        public static double Log(double a) => System.Math.Log(a);
        public static double Log10(double a) => System.Math.Log10(a);
        public static double Floor(double a) => System.Math.Floor(a);
        public static double Ceiling(double a) => System.Math.Ceiling(a);
        public static double Round(double a) => System.Math.Round(a);
        public static double Round(double a, int digits) => System.Math.Round(a, digits);
        public static double Truncate(double a) => System.Math.Truncate(a);
        public static int Sign(double a) => System.Math.Sign(a);
        public static double Max(double a, double b) => System.Math.Max(a, b);
        public static double Min(double a, double b) => System.Math.Min(a, b);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static int Min(int a, int b) => System.Math.Min(a, b);
        public static uint Max(uint a, uint b) => System.Math.Max(a, b);
        public static uint Min(uint a, uint b) => System.Math.Min(a, b);
        public static long Max(long a, long b) => System.Math.Max(a, b);
        public static long Min(long a, long b) => System.Math.Min(a, b);
    }
}
