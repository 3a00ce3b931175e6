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
        IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl);
        IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues);
        IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues);
        void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty);
        IECInstance CreateFormatInstanceFromPersistent(byte[] serializedFormatControl);
        byte[] CreatePersistentFromFormatInstance(IECInstance formatControl);
        /// <summary>The AutoCAD format string for the format control ("" when the default will do, null when none).</summary>
        string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, Bentley.ECObjects.Schema.IECProperty property, IECInstance formatControl);
    }
}
