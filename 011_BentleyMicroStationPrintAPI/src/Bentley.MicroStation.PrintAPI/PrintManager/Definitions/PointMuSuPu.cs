using System; 
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Defines a simultaneous points X, Y, Z in the supported unit types. In a structure of this type all components specify a single axis, X, Y, or Z.
    /// </summary>
    /// <seealso href="PrintAPI/Goal.htm">
    /// Goal - Define Design Area Corners</seealso>
    public struct PointMuSuPu : ICloneable
    {
        /// <summary>
        /// X coordinates.
        /// </summary>
        public CoordinateMuSuPu X;

        /// <summary>
        /// Y coordinates.
        /// </summary>
        public CoordinateMuSuPu Y;

        /// <summary>
        /// Z coordinates.
        /// </summary>
        public CoordinateMuSuPu Z;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X coordinates.</param>
        /// <param name="y">Y coordinates.</param>
        /// <param name="z">Z coordinates.</param>
        public PointMuSuPu(CoordinateMuSuPu x, CoordinateMuSuPu y, CoordinateMuSuPu z)
        {
            // Each axis holds its own master, sub and print unit values. The structs are copied in
            // as passed.
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Returns a copy of this PointMuSuPu with the new object not referencing the same memory.
        /// </summary>
        /// <returns>The new object.</returns>
        public object Clone()
        {
            // Each coordinate's Clone is called and cast back. Because CoordinateMuSuPu is a value
            // type, this gives the same result as copying the fields directly.
            return new PointMuSuPu((CoordinateMuSuPu)X.Clone(), (CoordinateMuSuPu)Y.Clone(), (CoordinateMuSuPu)Z.Clone());
        }
    }
}
