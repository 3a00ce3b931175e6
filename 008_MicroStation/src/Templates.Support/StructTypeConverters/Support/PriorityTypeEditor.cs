using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// A UITypeEditor for modifying the 'Display Priority' property.
    /// </summary>
    /// <version>09.02.03.03</version>
    public class PriorityTypeEditor : BaseRangePropertyValueEditor
    {
        #region Constructor/Destructor
        public PriorityTypeEditor() : base(null, -500, 500, 1, 16)
        {
            // These replace the Min and Max set through the base constructor. The -500 and 500
            // passed there do not remain the limits.
            base.Min = -7864288;
            base.Max = 7864288;
        }
        #endregion Constructor/Destructor
    }  // class PriorityTypeEditor
}
