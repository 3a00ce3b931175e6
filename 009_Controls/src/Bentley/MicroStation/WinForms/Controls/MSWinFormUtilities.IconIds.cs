namespace Bentley.MicroStation.WinForms.Controls
{
    public static partial class MSWinFormUtilities
    {
        /// <summary>
        /// MicroStation icon ids of the level symbology icons: ByLevel/ByCell and the 16 line weights.
        /// </summary>
        public enum LevelFixedIconIds
        {
            /// <summary>
            /// All ids are negative. WeightN is -(30 + N); for example, Weight5 is -35.
            /// </summary>
            ByLevel = -20,
            ByCell = -21,
            LinestyleByLevel = -22,
            LinestyleByCell = -23,
            Weight0 = -30,
            Weight1 = -31,
            Weight2 = -32,
            Weight3 = -33,
            Weight4 = -34,
            Weight5 = -35,
            Weight6 = -36,
            Weight7 = -37,
            Weight8 = -38,
            Weight9 = -39,
            Weight10 = -40,
            Weight11 = -41,
            Weight12 = -42,
            Weight13 = -43,
            Weight14 = -44,
            Weight15 = -45,
        }

        /// <summary>
        /// MicroStation icon ids of the standard line styles 0..7.
        /// </summary>
        public enum LineStyleIconIds
        {
            /// <summary>
            /// LineStyleN is -(50 + N); for example, LineStyle3 is -53.
            /// </summary>
            LineStyle0 = -50,
            LineStyle1 = -51,
            LineStyle2 = -52,
            LineStyle3 = -53,
            LineStyle4 = -54,
            LineStyle5 = -55,
            LineStyle6 = -56,
            LineStyle7 = -57,
        }
    }
}
