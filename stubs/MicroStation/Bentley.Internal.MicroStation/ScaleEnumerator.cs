// Stand-in for Bentley.Internal.MicroStation.ScaleEnumerator (MicroStation host API): walks the named scales: the
// design file's config variable SCALES ("NAME=FACTOR;..."), else a standard list.
using System;
using System.Collections.Generic;
using System.Globalization;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class ScaleEnumerator : IDisposable
    {
        readonly List<Scale> scales = new List<Scale>();
        int index = -1;

        public ScaleEnumerator()
        {
            var list = HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("SCALES", out var text) ? text : "1:1=1;1:2=0.5;1:10=0.1;1:50=0.02;1:100=0.01;2:1=2";
            foreach (var entry in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = entry.LastIndexOf('=');
                double factor = double.Parse(entry.Substring(eq + 1), CultureInfo.InvariantCulture);
                scales.Add(new Scale(entry.Substring(0, eq).Trim(), ref factor));
            }
        }

        public bool MoveNext() => ++index < scales.Count;
        public Scale Current => index >= 0 && index < scales.Count ? scales[index] : null;
        public void Dispose() { }
    }
}
