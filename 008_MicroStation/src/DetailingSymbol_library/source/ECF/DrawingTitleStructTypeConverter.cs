using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Because we're dealing with struct data arrays, then we will need a custom type converter.
    /// this one presents all of the values in
    /// one control.
    /// </summary>
    public class DrawingTitleStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        /// <summary>
        /// The struct's members are named "Value" and "Criteria". The names must match the schema's
        /// struct members.
        /// </summary>
        public DrawingTitleStructTypeConverter()
         : base ("Value", "Criteria")
        {
        }

		public override List<StandardStringPairMember> GetStandardValueMemberArray()
		{
			// Uses the same "DrawingViewMarker" list as DrawingTitleStructEditor.
			return TemplateExtensionManager.GetStringPairArray ("DrawingViewMarker");
		}
    }
}
