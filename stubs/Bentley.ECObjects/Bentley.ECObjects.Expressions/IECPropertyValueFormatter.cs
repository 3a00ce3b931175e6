// Stand-in for Bentley.ECObjects.Expressions.IECPropertyValueFormatter (EC framework): formats a property value as
// text under a format-control instance.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Expressions
{
    public interface IECPropertyValueFormatter
    {
        /// <summary>The format-control instance for a mode (0 DGN, 1 DWG), with every value set when initializeAll.</summary>
        IECInstance GetFormatControl(int mode, bool initializeAll);
        string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl);
    }
}
