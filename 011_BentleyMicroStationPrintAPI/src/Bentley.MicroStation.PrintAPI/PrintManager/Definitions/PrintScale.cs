using System; 
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Struct used for setting the scale when scaling to fit.</summary>
    public struct PrintScale : ICloneable
    {
        /// <summary>
        /// Master units.
        /// </summary>
        public double MasterUnits;

        /// <summary>
        /// Paper units.
        /// </summary>
        public double PaperUnits;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="master">Specifies the scale in Master Units.</param>
        /// <param name="paper">Specifies the scale in Paper Units.</param>
        public PrintScale(double master, double paper)
        {
            // Scale is held as a pair: for 100 and 1, 100 master units correspond to 1 paper unit.
            MasterUnits = master;
            PaperUnits = paper;
        }
 
        /// <summary>
        /// Returns a copy of this PrintScale with the new object not referencing the same memory.
        /// </summary>
        /// <returns>The new object.</returns>
        public object Clone()
        {
            // Both fields are doubles, so this is a complete copy.
            return new PrintScale(MasterUnits, PaperUnits);
        }
    }
}
