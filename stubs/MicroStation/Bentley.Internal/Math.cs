// Stand-in for Bentley.Internal.Math (MicroStation host API): the host's floating-point constants. Code in the
// Bentley.Internal.* namespaces finds this class before System.Math, so the stand-ins there write System.Math.
namespace Bentley.Internal
{
    public static class Math
    {
        /// <summary>The host's tolerance for comparing doubles.</summary>
        public const double FC_EPSILON = 0.00001;
        public const double FC_PIOVER180 = System.Math.PI / 180.0;
    }
}
