/*
 * Supplies the choices for a line weight setting: two localized special entries followed by plain
 * numeric weights from 0 through 31, for 34 entries in total. The list does not override
 * GetStandardValuesExclusive, so whether other values are accepted is left to the base class.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;


namespace Bentley.MicroStation.Templates.Support
	{
	public class WeightTypeConverter : ECSimpleListTypeConverter
		{
		/// <summary>
		/// Builds a new array on each call, in display order, with the special entries first.
		/// </summary>
		protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
			ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray ();
			// Negative values keep the special entries apart from real weights: -2 is the by-cell
			// choice and -1 the by-level choice, so a stored -1 is shown with the ByLevel label.
			standardValueMembers.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("ByCell"), -2));
			standardValueMembers.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("ByLevel"), -1));
			// Numeric labels are unlocalized digit strings equal to their values, so a stored 12
			// displays as "12"; a value above 31 has no entry in this list.
			standardValueMembers.Add (new ECStandardValueMember ("0", 0));
			standardValueMembers.Add (new ECStandardValueMember ("1", 1));
			standardValueMembers.Add (new ECStandardValueMember ("2", 2));
			standardValueMembers.Add (new ECStandardValueMember ("3", 3));
			standardValueMembers.Add (new ECStandardValueMember ("4", 4));
			standardValueMembers.Add (new ECStandardValueMember ("5", 5));
			standardValueMembers.Add (new ECStandardValueMember ("6", 6));
			standardValueMembers.Add (new ECStandardValueMember ("7", 7));
			standardValueMembers.Add (new ECStandardValueMember ("8", 8));
			standardValueMembers.Add (new ECStandardValueMember ("9", 9));
			standardValueMembers.Add (new ECStandardValueMember ("10", 10));
			standardValueMembers.Add (new ECStandardValueMember ("11", 11));
			standardValueMembers.Add (new ECStandardValueMember ("12", 12));
			standardValueMembers.Add (new ECStandardValueMember ("13", 13));
			standardValueMembers.Add (new ECStandardValueMember ("14", 14));
			standardValueMembers.Add (new ECStandardValueMember ("15", 15));
			standardValueMembers.Add (new ECStandardValueMember ("16", 16));
			standardValueMembers.Add (new ECStandardValueMember ("17", 17));
			standardValueMembers.Add (new ECStandardValueMember ("18", 18));
			standardValueMembers.Add (new ECStandardValueMember ("19", 19));
			standardValueMembers.Add (new ECStandardValueMember ("20", 20));
			standardValueMembers.Add (new ECStandardValueMember ("21", 21));
			standardValueMembers.Add (new ECStandardValueMember ("22", 22));
			standardValueMembers.Add (new ECStandardValueMember ("23", 23));
			standardValueMembers.Add (new ECStandardValueMember ("24", 24));
			standardValueMembers.Add (new ECStandardValueMember ("25", 25));
			standardValueMembers.Add (new ECStandardValueMember ("26", 26));
			standardValueMembers.Add (new ECStandardValueMember ("27", 27));
			standardValueMembers.Add (new ECStandardValueMember ("28", 28));
			standardValueMembers.Add (new ECStandardValueMember ("29", 29));
			standardValueMembers.Add (new ECStandardValueMember ("30", 30));
			standardValueMembers.Add (new ECStandardValueMember ("31", 31));
			return standardValueMembers;
			}
	
		}
	}
