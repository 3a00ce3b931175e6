// Stand-in for Bentley.Internal.MicroStation.Scale (MicroStation host API): a named scale (e.g. "1:100") of the scale
// list: a display name and its scale factor.
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class Scale
    {
        public Scale(string name, ref double scaleFactor)
        {
            Name = name;
            ScaleFactor = scaleFactor;
        }

        public string Name { get; }
        public string DisplayName => Name;
        public double ScaleFactor { get; }
        public double Value => ScaleFactor;

        /// <summary>The named scale with that factor, else an unnamed one ("1:N" / "N:1") of the factor.</summary>
        public static Scale FindByFactor(double factor)
        {
            using (var scales = new ScaleEnumerator())
                while (scales.MoveNext())
                    if (System.Math.Abs(scales.Current.ScaleFactor - factor) <= 1e-9 * System.Math.Max(1.0, System.Math.Abs(factor))) return scales.Current;
            var name = factor >= 1 ? factor.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + ":1"
                                   : "1:" + (1 / factor).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            return new Scale(name, ref factor);
        }

        public override string ToString() => Name;
    }
}
