/*
 * Converts title text struct values for the property pane; the base class receives "Value" and
 * "Criteria" as its member names. Its standard choices come from the same TitleText pair list that
 * the editor uses.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    public class TitleTextStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        public TitleTextStructTypeConverter()
         : base ("Value", "Criteria")
        {
        }

		public override List<StandardStringPairMember> GetStandardValueMemberArray()
		{
			return TemplateExtensionManager.GetStringPairArray ("TitleText");
		}
    }
}
