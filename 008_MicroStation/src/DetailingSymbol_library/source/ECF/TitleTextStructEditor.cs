/*
 * Supplies the property pane list editor and type converter for title text values. Both read the
 * "TitleText" string pair list from TemplateExtensionManager, so the list box entries and the
 * converter's standard values match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
	public class TitleTextStructEditor : BasePropertyValuesListEditor
	{
		public TitleTextStructEditor ()
#pragma warning disable 618	// disable the 'obsolete' warning
		 : base ("Value")
#pragma warning restore 618
		{
		}
		


		public override void LoadPropertyList (
									System.ComponentModel.ITypeDescriptorContext context, 
									object value, 
									IECPropertyValue propertyValue, 
									ECEnumerablePropertyDescriptor propertyDescriptor, 
									IServiceProvider provider, 
									ListBox pListBox)
		{
			// Only the list box argument is used; it is filled with the TitleText pairs.
			TemplateExtensionManager.LoadStringPairListBox (pListBox, "TitleText");
		}
	}

	public class TitleTextTypeConverter : BaseStringArrayTypeConverter
	{
		public  TitleTextTypeConverter ()
		{
		}

		public override List<StandardStringPairMember> GetStandardValueMemberArray()
		{
			return TemplateExtensionManager.GetStringPairArray ("TitleText");
		}

	} //END of Supporting type converters class
}
