// Stand-in for Bentley.ECObjects.UI.ECPanePropertyAttribute (EC framework UI): marks a CLR property that a reflected
// lightweight class shows in the pane, with its category, sort priority, extended type and flags.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ECPanePropertyAttribute : Attribute
    {
        public ECPropertyPane.PropertyCategory StandardCategory { get; set; } = ECPropertyPane.PropertyCategory.General;
        public int SortPriority { get; set; }
        public ECPropertyPane.PropertyExtendedType ExtendedType { get; set; } = ECPropertyPane.PropertyExtendedType.None;
        public bool IgnoreZ { get; set; }
        public bool Hidden { get; set; }

        /// <summary>The category instance of StandardCategory.</summary>
        public IECInstance Category => ECPropertyPane.CreateStandardCategoryAttribute(StandardCategory);
    }
}
