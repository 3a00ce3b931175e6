/*
 * Each overload forwards every argument it receives, unchanged and in the same order, to a longer
 * overload of the same method, adding null as the last argument. The one int form instead converts
 * its sort priority and passes its own last argument through. No overload does any work of its
 * own, so behaviour is set entirely by the longer overloads it calls. The AddYN forms take a
 * LightweightBooleanType, the others an IECLightweightType, so a boolean type can reach either
 * group.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using static Bentley.ECObjects.UI.ECPropertyPane;

namespace Bentley.Properties
{
	// The AddProperty forms the older fragments call: without the DWG property name (the property has none), and with the
	// sort priority given as its int value.
	public partial class MstnElementPropertyEnabler
	{
		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType)
		{
			// The cast makes the null a string, so overload resolution picks the form whose last
			// parameter is a string.
			return AddProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, (string)null);
		}

		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, int sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
		{
			// The enum cast is not checked, so an int such as 3 becomes (SortPriority)3 even if no
			// named member has that value.
			return AddProperty(targetClass, name, extendedType, (SortPriority)sortPriority, category, index, readOnly, lwType, dwgName);
		}

		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string[] enumStringArray, int[] enumArray)
		{
			// enumStringArray and enumArray keep their order, so the name at each position stays
			// paired with the value at the same position.
			return AddProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, enumStringArray, enumArray, null);
		}

		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType, string trueStringKey, string falseStringKey)
		{
			// trueStringKey and falseStringKey are forwarded as given; only the trailing null is
			// added.
			return AddProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, trueStringKey, falseStringKey, null);
		}

		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, bool alwaysExpand, bool expandArrayMembers)
		{
			// alwaysExpand and expandArrayMembers reach the longer overload unchanged, in the same
			// order.
			return AddProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, alwaysExpand, expandArrayMembers, null);
		}

		LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string[] enumStringArray, int[] enumArray)
		{
			// This mirrors the array form above, but the category is passed as an IECInstance
			// rather than a PropertyCategory.
			return AddPropertyNSCategory(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, enumStringArray, enumArray, null);
		}

		LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType)
		{
			// As in the first overload, the string cast directs the null to the overload taking a
			// string last.
			return AddPropertyNSCategory(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, (string)null);
		}

		LightweightProperty AddYNProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType)
		{
			// lwType must be a LightweightBooleanType here, which limits this form to boolean
			// properties.
			return AddYNProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, null);
		}

		LightweightProperty AddYNPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType)
		{
			// This is the same yes/no forwarding as above, with the category given as an
			// IECInstance.
			return AddYNPropertyNSCategory(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, null);
		}
	}
}
