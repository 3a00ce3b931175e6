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

        public override string ToString() => Name;
    }
}
