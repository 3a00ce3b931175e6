// Stand-in for Bentley.Internal.MicroStation.Fields.ECDwgFormatHandler (MicroStation fields): reads an AutoCAD field
// format string ("%lu2%pr3%ps[pre,suf]") into a field format instance: each %code sets the format property of that
// name (codes without a property of the instance are skipped).
using System.Text.RegularExpressions;
using Bentley.ECObjects.Instance;

namespace Bentley.Internal.MicroStation.Fields
{
    public static class ECDwgFormatHandler
    {
        static readonly Regex code = new Regex(@"%([a-z]{2})(\[[^\]]*\]|[0-9.-]*)");

        public static void TranslateToInternal(IECInstance formatInstance, string dwgFormat)
        {
            if (formatInstance == null || string.IsNullOrEmpty(dwgFormat)) return;
            foreach (Match match in code.Matches(dwgFormat))
            {
                var value = formatInstance.GetPropertyValue(match.Groups[1].Value);
                if (value != null) value.StringValue = match.Groups[2].Value.Trim('[', ']');
            }
        }
    }
}
