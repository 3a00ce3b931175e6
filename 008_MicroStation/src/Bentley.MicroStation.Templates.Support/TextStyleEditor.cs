/*
 * Fills a property-pane list box with text style names to pick from. A localized "none" entry is
 * added first, then the name of each style returned by TextStyle.GetAll(true).
 */
#region Usings
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using Bentley.Internal.MicroStation;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.EC.Persistence.Query;
#endregion
namespace Bentley.MicroStation.Templates.Support
	{
	public class TextStyleEditor : BasePropertyValuesListEditor
		{
		public TextStyleEditor ()
			:base (String.Empty)
			{
			}
	
		public override void LoadPropertyList (ITypeDescriptorContext context, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox)
			{
			ArrayList			textStyleList = new ArrayList (TextStyle.GetAll (true));
			pListBox.Items.Add (TemplateExtensionManager.GetLocalizedString("ParensNone"));
			foreach (TextStyle styl in textStyleList)
				{
				// Skips a name already in the list, so styles sharing a name appear once; a style
				// whose name equals the localized none text is dropped too, since that entry is
				// already there.
				if (pListBox.Items.Contains (styl.Name))
					continue;
	
				pListBox.Items.Add (styl.Name);
				}
			// Setting Sorted after filling reorders every item alphabetically, so the none entry
			// is not guaranteed to stay at the top.
			pListBox.Sorted = true;
			}
		}
	}
