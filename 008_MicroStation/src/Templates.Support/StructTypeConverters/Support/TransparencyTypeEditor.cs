using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// A UITypeEditor for modifying the 'Transparency' property.
    /// </summary>
    /// <version>09.02.03.03</version>
    public class TransparencyTypeEditor : BaseRangePropertyValueEditor
    {
        #region Constructor/Destructor
        /// <summary>
        /// Transparency is limited to 0 through 100. Unlike PriorityTypeEditor, the limits passed
        /// to the base constructor are kept.
        /// </summary>
        public TransparencyTypeEditor() : base(null, 0, 100, 1, 20) { }
        #endregion Constructor/Destructor
    }  // class TransparencyTypeEditor
}
