/*
 * Holds the converters and editors used by the template property pane. The struct converters turn
 * a struct with a value member and a criteria member into display text of the form
 * "value;criteria", mapping the value through a table of display names; none of them can parse
 * text back. The list editors fill a ListBox with choices taken from named expressions or element
 * classes. The simple list converters supply fixed tables of localized labels and integer values
 * for task layout mode, task type and the context folder load rule.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.UI;
using Bentley.ECObjects;

using Bentley.Internal.MicroStation;

using Bentley.MicroStation.WinForms.ECPropertyPane;

using Bentley.UI;
using Bentley.UI.Controls.WinForms;
#endregion
namespace Bentley.MicroStation.Templates.Support
	{
	/// <summary>
	/// Common base for the struct converters: it keeps the two struct member names and makes the
	/// type display-only.
	/// </summary>
	public abstract class BaseListAndCriteriaStructTypeConverter : ECCustomFormatTypeConverter
		{
		/// <summary>
		/// Name of the struct member that holds the chosen value; used as the indexer key into the
		/// struct.
		/// </summary>
		internal string m_valuePropertyName;
		/// <summary>
		/// Name of the struct member that holds the optional criteria text appended after a
		/// semicolon.
		/// </summary>
		internal string m_criteriaPropertyName;

		public BaseListAndCriteriaStructTypeConverter (string valuePropertyName, string criteriaPropertyName)
			{
			m_valuePropertyName = valuePropertyName;
			m_criteriaPropertyName = criteriaPropertyName;
			}
	
		/// <summary>
		/// Always false, so text typed by the user is never converted back into the struct.
		/// </summary>
		public override bool CanConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
			{
			return false;
			}
		
		/// <summary>
		/// Returns null for any input, matching CanConvertFromString returning false.
		/// </summary>
		public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, string externalString)
			{
			return null;
			}

		}
		

	public abstract class BaseListAndCriteriaStructTypeConverterString : BaseListAndCriteriaStructTypeConverter
		{
		/// <summary>
		/// Display/value string pairs captured once when the converter is constructed; later
		/// changes to the source are not picked up.
		/// </summary>
		private List <StandardStringPairMember> m_list;
		
		public BaseListAndCriteriaStructTypeConverterString (string valuePropertyName, string criteriaPropertyName)
			:base (valuePropertyName, criteriaPropertyName)
			{
			// This virtual call runs the subclass override before the subclass constructor body,
			// so an override must not rely on state that constructor sets.
			m_list = GetStandardValueMemberArray();
			}

		/// <summary>
		/// The default table is empty, which makes GetExternalString return every value unchanged.
		/// </summary>
		public virtual List<StandardStringPairMember> GetStandardValueMemberArray() { return new List<StandardStringPairMember> (); }

		/// <summary>
		/// Linear search with String.Compare, which is case-sensitive; the first matching pair wins
		/// and an unmatched value is returned as it is.
		/// </summary>
		private string GetExternalString (string internalString)
			{
			foreach (StandardStringPairMember member in m_list)
				{
				if (0 == String.Compare (member.ValueString, internalString))
					return member.DisplayString;
				}
			// not found, just return the internal string.
			return internalString;
			}

		/// <summary>
		/// Trace: Value "A" mapped to "Alpha" and Criteria "x" gives "Alpha;x"; a null Criteria
		/// gives "Alpha"; a null Value gives an empty string regardless of Criteria.
		/// </summary>
		public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
			{
			if (null == propVal || propVal.IsNull)
				return String.Empty;
				
			string externalString = value as string;
			// A value that is already a string is treated as display text and returned without
			// consulting the struct.
			if (null != externalString)
				return externalString;
				
			// The cast throws if propVal is not a struct value, so callers must only attach this
			// converter to struct properties.
			IECStructValue structValue = (IECStructValue) propVal;
			IECPropertyValue value1 = structValue[ m_valuePropertyName ];
			
			if (!value1.IsNull)
				{
				string	str1 = GetExternalString (value1.StringValue);
				IECPropertyValue value2 = structValue[ m_criteriaPropertyName ];
				if (value2.IsNull) 
					return str1;

				return string.Format ("{0};{1}", str1, value2.StringValue);
				}

			return String.Empty;
			}

		} // BaseListAndCriteriaStructTypeConverterString


	public abstract class BaseListAndCriteriaStructTypeConverterInt : BaseListAndCriteriaStructTypeConverter
		{
		/// <summary>
		/// Label/value pairs captured once from the subclass table during construction.
		/// </summary>
		private ECStandardValueMemberArray m_list;
		
		public BaseListAndCriteriaStructTypeConverterInt (string valuePropertyName, string criteriaPropertyName)
			:base (valuePropertyName, criteriaPropertyName)
			{
			m_list = GetStandardValueMemberArray();
			}

		/// <summary>
		/// Each subclass must provide the label table; it is called from the base constructor,
		/// before the subclass constructor body runs.
		/// </summary>
		public abstract ECStandardValueMemberArray GetStandardValueMemberArray();

		/// <summary>
		/// Matches on the integer value and returns the label; for example, 7 with no member whose
		/// Value is 7 returns "7".
		/// </summary>
		private string GetExternalString (int internalValue)
			{
			foreach (ECStandardValueMember member in m_list)
				{
				if (internalValue == member.Value)
					return member.Name;
				}
			// not found, just return the internal value as a string.
			return string.Format ("{0}", internalValue);
			}

		/// <summary>
		/// Same layout as the string variant but reads the value member as an integer; it has no
		/// null check before the cast.
		/// </summary>
		public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, System.Globalization.CultureInfo culture, object value)
			{
			string externalString = value as string;
			if (null != externalString)
				return externalString;

			IECStructValue structValue = (IECStructValue) propVal;
			IECPropertyValue value1 = structValue[ m_valuePropertyName ];
			
			if (!value1.IsNull)
				{
				string	str1 = GetExternalString (value1.IntValue);
				IECPropertyValue value2 = structValue[ m_criteriaPropertyName ];
				if (value2.IsNull) 
					return str1;

				return string.Format ("{0};{1}", str1, value2.StringValue);
				}

			return String.Empty;
			}

		} // BaseListAndCriteriaStructTypeConverterInt


	// UserInterfaceCriteria Structure classes
	public class UserInterfaceCriteriaTypeEditor : BasePropertyValuesListEditor
		{
		public UserInterfaceCriteriaTypeEditor ()
			:base ("")
			{
			}

		/// <summary>
		/// Adds a localized None entry paired with an empty string, then walks the named
		/// expressions for the "UserInterface" category in the order returned.
		/// </summary>
		public override void LoadPropertyList (ITypeDescriptorContext context, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox)
			{
			NamedExpression actionCriteria;
			StringCollection actionCriteriaKeys = NamedExpressionManager.LoadNamedExpressionsForListBox(true,true,"UserInterface");
			pListBox.Items.Add (new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString("LABEL_None"), ""));
			foreach (string key in actionCriteriaKeys)
				{
				// A "-" key stands for a divider, so a non-highlighting separator item is added in
				// its place.
				if (String.Equals (key, "-"))
					{
			        SeparatorListBoxItem nsp = new SeparatorListBoxItem();
					nsp.DrawHotOnMouseOver = false;
					pListBox.Items.Add(nsp);
					continue;
					}
				actionCriteria = NamedExpressionManager.GetExpressionByName (key);
				// A key with no matching expression is skipped rather than added as an empty
				// entry.
				if (null == actionCriteria)
					continue;
				// Items are label/name pairs, so the list shows the label while the name is the
				// stored value.
				pListBox.Items.Add (new StandardStringPairMember (actionCriteria.Label, actionCriteria.Name) );
				}
			}
		}

	public class UserInterfaceCriteriaTypeConverter : BaseStringArrayTypeConverter
		{
        /// <summary>
        /// Builds the same None-plus-expressions table as the editor, but keeps only the pairs that
        /// can be stored as a value.
        /// </summary>
        public override List <StandardStringPairMember> GetStandardValueMemberArray()
			{
			NamedExpression actionCriteria;
			List <StandardStringPairMember> members = new List<StandardStringPairMember>();
			StringCollection actionCriteriaKeys = NamedExpressionManager.LoadNamedExpressionsForListBox(true, true, "UserInterface");
			members.Add (new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString("LABEL_None"), ""));
			foreach (string key in actionCriteriaKeys)
				{
				// Ignore Separators
				if (String.Equals (key, "-"))
					continue;
					
				actionCriteria = NamedExpressionManager.GetExpressionByName (key);
				if (null == actionCriteria)
					continue;
					
				// verify that this expression is applicable for menus with keyword s.
				if (null != actionCriteria.Keywords && 0 < actionCriteria.Keywords.Count)
					{
					// An expression with a non-empty keyword list must include "UserInterface" to
					// be kept; one with no keywords is kept, so this filter is stricter than the
					// editor's list.
					if (! actionCriteria.Keywords.Contains ("UserInterface"))
						continue;
					}
				members.Add (new StandardStringPairMember (actionCriteria.Label, actionCriteria.Name));
				}
			// Shrinks the list's capacity to its count, since the table is kept after it is built.
			members.TrimExcess();
			return members;
			}
		}






	public class ElementClassStructEditor : BasePropertyValuesListEditor
		{
		public ElementClassStructEditor ()
			:base ("Value")
			{
			}
		
		/// <summary>
		/// Adds each element class member from GetClassList(false) as it is, with no none entry or
		/// filtering.
		/// </summary>
		public override void LoadPropertyList (ITypeDescriptorContext context, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider provider, ListBox pListBox)
			{
			ECStandardValueMemberArray memberlist = ElementClassTypeConverter.GetClassList (false);
			foreach (ECStandardValueMember item in memberlist)
				{
				pListBox.Items.Add (item);
				}

			}
		}

	// MlineStyleFile type converter
	#region Mline style file converter
	public class MlineStyleTypeConverter : BaseStringArrayTypeConverter
		{
		}
	#endregion
	

	#region MlineStyleFilePath Struct Converter, Editor
	/// <summary>
	/// Reads the "Value" and "Criteria" members; with no table override the value is shown raw, so
	/// Value "A" and Criteria "B" display as "A;B".
	/// </summary>
	public class MlineStyleStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
		{
		public MlineStyleStructTypeConverter ()
			:base ("Value", "Criteria")
			{
			}
		}

	public class MlineStyleStructEditor : BasePropertyValuesListEditor
		{
		public MlineStyleStructEditor()
			:base ("Value")
			{
			}
		}
	#endregion MlineStyleFilePath Struct Converter, Editor






	/// <summary>
	/// Returning true restricts the property to the listed values 0, 1 and 2.
	/// </summary>
	public class TaskLayoutModeTypeConverter :  ECSimpleListTypeConverter
		{
		public override bool GetStandardValuesExclusive (System.ComponentModel.ITypeDescriptorContext context)
			{
			return true;
			}
		protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
			ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray ();
			standardValueMembers.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TaskLayoutMode_Icon"), 0));
			standardValueMembers.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TaskLayoutMode_List"), 1));
			standardValueMembers.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TaskLayoutMode_Panel"), 2));
			return standardValueMembers;
			}
		}



	#region Task Properties Converter
	/// <summary>
	/// The stored integers are not in list order: the value 10 sits between 5 and 6, so display
	/// order comes from the Add calls while existing numbers stay fixed.
	/// </summary>
	public class TaskTypeTypeConverter :  ECSimpleListTypeConverter
		{
		public override bool GetStandardValuesExclusive (System.ComponentModel.ITypeDescriptorContext context)
			{
			return true;
			}
		protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
			ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray();

			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_None"), 0));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Drafting"), 1));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Modeling"), 2));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Visualization"), 3));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Animation"), 4));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Design_Composition"), 5));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_GenerativeComponents"), 10));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Sheet_Composition"), 6));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Review_and_Navigation"), 7));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Redline"), 8));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("TASK_Administration_and_configuration"), 9));
			return standardValueMembers;
			}
		}
	#endregion Task Properties Converter



	#region Context folder load rule
	/// <summary>
	/// Exclusive list with two values: 0 for the first label, 1 for the second.
	/// </summary>
	public class ContextFolderLoadRuleTypeConverter :  ECSimpleListTypeConverter
		{
		public override bool GetStandardValuesExclusive (System.ComponentModel.ITypeDescriptorContext context)
			{
			return true;
			}
		protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
			ECStandardValueMemberArray standardValueMembers = new ECStandardValueMemberArray();

			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("CONTEXTLOAD_AllAvaliable"), 0));
			standardValueMembers.Add( new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString("CONTEXTLOAD_FirstAvaliable"), 1));
			return standardValueMembers;			
			}
		}
	#endregion Context folder load rule
	}
