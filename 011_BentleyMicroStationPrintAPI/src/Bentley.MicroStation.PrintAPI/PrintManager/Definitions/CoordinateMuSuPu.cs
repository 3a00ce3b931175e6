using System;

namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Defines a simultaneous X, Y, Z in the three units in which a coordinate can be specified: master, sub and print units. In a structure of this type, all components specify a single axis, X, Y, or Z.
    /// </summary>
    /// <seealso href="PrintAPI/Goal.htm">
    /// Goal - Define Design Area Corners</seealso>
    public struct CoordinateMuSuPu : ICloneable
    {
        /// <summary>
        /// Coordinate value in master units.
        /// </summary>
        public double MU;

        /// <summary>
        /// Coordinate value in sub units.
        /// </summary>
        public double SU;

        /// <summary>
        /// Coordinate value in print units.
        /// </summary>
        public double PU;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mu">Master units value.</param>
        /// <param name="su">Sub units value.</param>
        /// <param name="pu">Print units value.</param>
        public CoordinateMuSuPu(double mu, double su, double pu)
        {
            // The three values are stored as given; nothing here converts between master, sub and
            // print units, so callers keep them consistent for the same position on one axis.
            MU = mu;
            SU = su;
            PU = pu;
        }

        /// <summary>
        /// Returns a copy of this CoordinateMuSuPu with the new object not referencing the same memory.
        /// </summary>
        /// <returns>The new object.</returns>
        public object Clone()
        {
            // All fields are doubles, so a new struct built from the same values is a full,
            // independent copy.
            return new CoordinateMuSuPu (this.MU, this.SU, this.PU);
        }
    }
}
