/*
 * Supplies the fixed choices for a tool display setting: three localized labels paired with the
 * integers 0, 1 and 2.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
	{
	public class ToolDisplayTypeConverter : ECSimpleListTypeConverter
		{
		/// <summary>
		/// Builds a new array on each call; the order of the Add calls is the order the choices are
		/// listed, and each label is looked up by its resource key.
		/// </summary>
		protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
			ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray();
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("LABEL_LabelAndIcon"), 0) );
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("LABEL_IconOnly"), 1));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("LABEL_LabelOnly"), 2));
			return standardValueMembers;
			}
		}
	}
