using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

/// <summary>
/// A value conversion class for Drawing Chain underline widths.
/// </summary>
internal class DrawingTitleUnderlineValueConverter : ECCustomFormatTypeConverter
{
    #region Public methods

    /// <summary>
    /// Every string is accepted for conversion. The index argument is ignored.
    /// </summary>
    public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
    {
        return true;
    }
    #endregion Public methods
}
