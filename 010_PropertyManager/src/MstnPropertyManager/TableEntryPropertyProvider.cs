/*
 * Exposes MicroStation table entries to the ECObjects property pane as lightweight property
 * classes. Each of the two enablers registers itself with PropertyManager when it is constructed.
 * Each builds its schema and classes lazily on first use. In GetProperties, each wraps a
 * qualifying element in an instance of the matching class. Every property carries a selector enum
 * value as its property data, and the lightweight type's delegates cast that value back and switch
 * on it to read, or for table entries also write, the matching element member.
 */
using System;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Lightweight;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects;
using PropertyPane = Bentley.ECObjects.UI.ECPropertyPane;

namespace Bentley.Properties.TableEntry
	{
	/// <summary>
	/// Presents level table entries as one class, LevelTableProperties, split into three
	/// categories: general, override symbology and by-level symbology. All four lightweight types
	/// are built with getter delegates only, so this enabler reads values and supplies no setter.
	/// </summary>
	[InstanceOnLoad]
	public class LevelEntryPropertyEnabler : BaseElementPropertyEnabler
		{
		/// <summary>
		/// Built on the first read of Schema and then reused, so the schema is created at most once
		/// per enabler.
		/// </summary>
		IECSchema							m_schema = null;
		/// <summary>
		/// Built by LevelTableEntryPropertyClass and shared by every instance that GetProperties
		/// creates; the per-element data comes from the element passed to CreateInstance, not from
		/// this class.
		/// </summary>
		LightweightClass					m_levelPropertyClass = null;

		/// <summary>
		/// One lightweight type per value kind is shared by all properties of that kind; the
		/// selector stored on each property tells the delegate which element member to return.
		/// </summary>
		LightweightStringType				m_string;
		LightweightInt32Type				m_int;
		LightweightBooleanType				m_bool;
		LightweightElementColorType			m_color;

		/// <summary>
		/// The base gets an internal name and a localized display label.
		/// </summary>
		public LevelEntryPropertyEnabler () : base ("LevelEntryPropertyEnabler", PropertyManager.GetLocalizedString("Level Entry Properties"))
			{
			// Passing null as the second argument gives each type a getter and no set delegate.
			m_string = new LightweightStringType (new LightweightStringType.ValueDelegate(GetStringDelegate), null);
			m_int	  = new LightweightInt32Type (new LightweightInt32Type.ValueDelegate(GetIntDelegate), null);
			m_bool	  = new LightweightBooleanType (new LightweightBooleanType.ValueDelegate(GetBoolDelegate), null);
			m_color  = new LightweightElementColorType (new LightweightElementColorType.ValueDelegate(GetColorDelegate), null);
			// The four types are assigned before the enabler registers itself, so any schema or
			// class built after registration finds them already set.
			PropertyManager.Instance.AddElementPropertyEnabler (this);
			}

		public override IECSchema Schema
			{
			get
				{
				if (null == m_schema)
					{
					// Only LevelTableProperties is added, which pulls in the lazy build of that
					// class on the first call.
					m_schema = new ECSchema ("LevelEntrySchema", 1, 0, "tables");
						m_schema.AddClass (LevelTableEntryPropertyClass);
					}
				return m_schema;
				}
			}

		/// <summary>
		/// The instance data is cast to LevelEntryElement, so only instances created by
		/// GetProperties for level-table entries may reach this delegate. A selector other than
		/// Name or Description yields an empty string rather than an error.
		/// </summary>
		private string GetStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			LevelEntryPropertySelector		selector = (LevelEntryPropertySelector) propertyDataIn;
			LevelEntryElement			mstnElement = (LevelEntryElement) instanceDataIn;

			switch (selector)
				{
				case LevelEntryPropertySelector.Name:			return mstnElement.Name;
				case LevelEntryPropertySelector.Description:	return mstnElement.Description;
				
				default:										return "";
				}
			}

		/// <summary>
		/// Serves Code and both style and weight pairs. Override values come from Style and Weight;
		/// by-level values come from ElementStyle and ElementWeight. Each value is cast to Int32,
		/// and an unmatched selector returns 0.
		/// </summary>
		private Int32 GetIntDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			LevelEntryPropertySelector		selector = (LevelEntryPropertySelector) propertyDataIn;
			LevelEntryElement			mstnElement = (LevelEntryElement) instanceDataIn;
			
			switch (selector)
				{
				case LevelEntryPropertySelector.Code:			return (Int32)(mstnElement.Code);
				case LevelEntryPropertySelector.Style:			return (Int32)(mstnElement.Style);
				case LevelEntryPropertySelector.ElementStyle:	return (Int32)(mstnElement.ElementStyle);
				case LevelEntryPropertySelector.Weight:			return (Int32)(mstnElement.Weight);
				case LevelEntryPropertySelector.ElementWeight:	return (Int32)(mstnElement.ElementWeight);
				
				default:										return 0;
				}
			}

		/// <summary>
		/// Every flag maps directly to the element member of the same name, except Lock. Unmatched
		/// selectors return false.
		/// </summary>
		private Boolean GetBoolDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			LevelEntryPropertySelector		selector = (LevelEntryPropertySelector) propertyDataIn;
			LevelEntryElement			mstnElement = (LevelEntryElement) instanceDataIn;

			switch (selector)
				{
				// Lock is true only when ElementAccess equals exactly 1; any other value,
				// including 0 and 2, reads as false.
				case LevelEntryPropertySelector.Lock:			return 1 == mstnElement.ElementAccess;
				case LevelEntryPropertySelector.Display:		return mstnElement.Display;
				case LevelEntryPropertySelector.Frozen:		return mstnElement.Frozen;
				case LevelEntryPropertySelector.Plot:			return mstnElement.Plot;
				case LevelEntryPropertySelector.Snap:			return mstnElement.Snap;
				case LevelEntryPropertySelector.ByCell:		return mstnElement.ByCell;
				case LevelEntryPropertySelector.External:		return mstnElement.External;
				case LevelEntryPropertySelector.ReadOnly:		return mstnElement.ReadOnly;
				case LevelEntryPropertySelector.Hidden:		return mstnElement.Hidden;
				case LevelEntryPropertySelector.ColorFlag:		return mstnElement.ColorFlag;
				case LevelEntryPropertySelector.StyleFlag:		return mstnElement.StyleFlag;
				case LevelEntryPropertySelector.WeightFlag:	return mstnElement.WeightFlag;

				default:										return false;
				}
			}

		/// <summary>
		/// The colour is returned through an out parameter rather than a return value, so every
		/// branch must assign colorOut before returning.
		/// </summary>
		private void GetColorDelegate (out ElementColor colorOut, Object instanceDataIn, Object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
			{
			LevelEntryPropertySelector		selector = (LevelEntryPropertySelector) propertyDataIn;
			LevelEntryElement				mstnElement = (LevelEntryElement) instanceDataIn;
			
			switch (selector)
				{
				case LevelEntryPropertySelector.Color:			colorOut = mstnElement.Color; return;
				case LevelEntryPropertySelector.ElementColor:	colorOut = mstnElement.ElementColor; return;
				
				// Selectors other than Color and ElementColor leave the caller with a null colour.
				default:										colorOut = null; return;
				}
			}

		/// <summary>
		/// Adds the twelve general properties: name, description, number and nine true/false flags.
		/// The number shown to the user uses the localized "Number" label, but the property itself
		/// is named Code.
		/// </summary>
		private void FillGeneralEntryProperties (LightweightClass propertiesClassIn)
			{
			// One standard General category instance is shared by all twelve properties, so they
			// appear together.
			IECInstance	standardAttribute = PropertyPane.CreateStandardCategoryAttribute (PropertyPane.PropertyCategory.General);

			string	nameLabel = PropertyManager.GetLocalizedString ("Name");
			string	descriptionLabel = PropertyManager.GetLocalizedString ("Description");
			string	codeLabel = PropertyManager.GetLocalizedString ("Number");
			string	lockLabel = PropertyManager.GetLocalizedString ("Lock");
			string	displayLabel = PropertyManager.GetLocalizedString ("Display");
			string	frozenLabel = PropertyManager.GetLocalizedString ("Frozen");
			string	plotLabel = PropertyManager.GetLocalizedString ("Plot");
			string	snapLabel = PropertyManager.GetLocalizedString ("Snap");
			string	byCellLabel = PropertyManager.GetLocalizedString ("ByCell");
			string	externalLabel = PropertyManager.GetLocalizedString ("External");
			string	readOnlyLabel = PropertyManager.GetLocalizedString ("ReadOnly");
			string	hiddenLabel = PropertyManager.GetLocalizedString ("Hidden");

			// The numeric argument counts down from 999 by one per property, giving each property
			// in the category a distinct value in the order added.
			propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Name", nameLabel, m_string, LevelEntryPropertySelector.Name, 999, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Description", descriptionLabel, m_string, LevelEntryPropertySelector.Description, 998, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("Code", codeLabel, m_int, LevelEntryPropertySelector.Code, 997, standardAttribute, PropertyPane.PropertyExtendedType.None, false, null, null));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Lock", lockLabel, m_bool, LevelEntryPropertySelector.Lock, 996, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Display", displayLabel, m_bool, LevelEntryPropertySelector.Display, 995, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Frozen", frozenLabel, m_bool, LevelEntryPropertySelector.Frozen, 994, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Plot", plotLabel, m_bool, LevelEntryPropertySelector.Plot, 993, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Snap", snapLabel, m_bool, LevelEntryPropertySelector.Snap, 992, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("ByCell", byCellLabel, m_bool, LevelEntryPropertySelector.ByCell, 991, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("External", externalLabel, m_bool, LevelEntryPropertySelector.External, 990, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("ReadOnly", readOnlyLabel, m_bool, LevelEntryPropertySelector.ReadOnly, 989, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Hidden", hiddenLabel, m_bool, LevelEntryPropertySelector.Hidden, 988, standardAttribute, false));
			}
			
		/// <summary>
		/// Adds the override colour, style and weight values together with their three on/off
		/// flags. All six go into a custom category named OverrideSymbology.
		/// </summary>
		private void FillOverrideSymbologyEntryProperties (LightweightClass propertiesClassIn)
			{
			// Creates a named category with a localized label and the value 200000. The by-level
			// category below is built with the same value.
			IECInstance standardAttribute = PropertyPane.CreateCategory ("OverrideSymbology",
																		PropertyManager.GetLocalizedString ("OverrideSymbology"),
																		null,
																		200000);

			string colorLabel = PropertyManager.GetLocalizedString ("Color");
			string styleLabel = PropertyManager.GetLocalizedString ("Style");
			string weightLabel = PropertyManager.GetLocalizedString ("Weight");
			string colorFlagLabel = PropertyManager.GetLocalizedString ("ColorFlag");
			string styleFlagLabel = PropertyManager.GetLocalizedString ("StyleFlag");
			string weightFlagLabel = PropertyManager.GetLocalizedString ("WeightFlag");

			// The Override prefix keeps these property names distinct from the ByLevel properties
			// that share the same Color, Style and Weight labels within the one class.
			propertiesClassIn.Add (LightweightPropertyHelper.CreateColorProperty ("OverrideColor", colorLabel, m_color, LevelEntryPropertySelector.Color, 999, standardAttribute, false));
			// Style and weight are plain integers tagged with the LineStyle and LineWeight
			// extended types; the integer values come from GetIntDelegate.
			propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("OverrideStyle", styleLabel, m_int, LevelEntryPropertySelector.Style, 998, standardAttribute, PropertyPane.PropertyExtendedType.LineStyle, false, null, null));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("OverrideWeight", weightLabel, m_int, LevelEntryPropertySelector.Weight, 997, standardAttribute, PropertyPane.PropertyExtendedType.LineWeight, false, null, null));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("OverrideColorFlag", colorFlagLabel, m_bool, LevelEntryPropertySelector.ColorFlag, 996, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("OverrideStyleFlag", styleFlagLabel, m_bool, LevelEntryPropertySelector.StyleFlag, 995, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("OverrideWeightFlag", weightFlagLabel, m_bool, LevelEntryPropertySelector.WeightFlag, 994, standardAttribute, false));
			}

		/// <summary>
		/// Adds the by-level colour, style and weight, read from the element's ElementColor,
		/// ElementStyle and ElementWeight members rather than the override members.
		/// </summary>
		private void FillByLevelSymbologyEntryProperties (LightweightClass propertiesClassIn)
			{
			IECInstance standardAttribute = PropertyPane.CreateCategory ("ByLevelSymbology",
																		PropertyManager.GetLocalizedString ("ByLevelSymbology"),
																		null,
																		200000);

			string colorLabel = PropertyManager.GetLocalizedString ("Color");
			string styleLabel = PropertyManager.GetLocalizedString ("Style");
			string weightLabel = PropertyManager.GetLocalizedString ("Weight");

			// Numbering restarts at 999 here because this property sits in its own category.
			propertiesClassIn.Add (LightweightPropertyHelper.CreateColorProperty ("ByLevelColor", colorLabel, m_color, LevelEntryPropertySelector.ElementColor, 999, standardAttribute, false));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("ByLevelStyle", styleLabel, m_int, LevelEntryPropertySelector.ElementStyle, 998, standardAttribute, PropertyPane.PropertyExtendedType.LineStyle, false, null, null));
			propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("ByLevelWeight", weightLabel, m_int, LevelEntryPropertySelector.ElementWeight, 997, standardAttribute, PropertyPane.PropertyExtendedType.LineWeight, false, null, null));
			}
			
		/// <summary>
		/// Builds the single level class on first access by running the general, override and
		/// by-level fill methods in turn. All three write into the same LightweightClass.
		/// </summary>
		private LightweightClass LevelTableEntryPropertyClass
			{
			get
				{
				if (null == m_levelPropertyClass)
					{
					// The class is stored in the field before it is filled, and the null check
					// keeps later reads from adding the properties a second time.
					m_levelPropertyClass = new LightweightClass ("LevelTableProperties");
					FillGeneralEntryProperties (m_levelPropertyClass);
					FillOverrideSymbologyEntryProperties (m_levelPropertyClass);
					FillByLevelSymbologyEntryProperties (m_levelPropertyClass);
					}

				return m_levelPropertyClass;
				}
			}
		
		/// <summary>
		/// Accepts only non-null table-entry elements that lie on the level table. Anything else
		/// gets NoProperties and adds nothing to the list. The category mask is not consulted.
		/// </summary>
		public override PropertyStatus GetProperties (ECInstanceList propertyListOut, Element mstnElement, PropertyPane.PropertyCategory categoryMask)
			{			
			if (null==mstnElement || (Element.ElementType.TableEntry != mstnElement.Type))
				return PropertyStatus.NoProperties;

			// Elements that pass this check are what the level delegates later cast to
			// LevelEntryElement.
			if (mstnElement.LevelID != LevelIDs.Tables.Level)
                return PropertyStatus.NoProperties;

			// Exactly one instance is added for each qualifying element.
			propertyListOut.Add (LevelTableEntryPropertyClass.CreateInstance (mstnElement));
									
			return PropertyStatus.Success;
			}		
			
		/// <summary>
		/// Always reports NoProperties and sets the output value to null, whatever the arguments.
		/// </summary>
		public virtual PropertyStatus EvaluateProperty (out Object	valueOut, string classNameIn, string accessStringIn, Object sourceObjIn)
			{
			valueOut = null;
			return PropertyStatus.NoProperties;
			}
		}


	// Table properties of a Table entry item
	[InstanceOnLoad]
	public class TableEntryPropertyEnabler : BaseElementPropertyEnabler
		{
		/// <summary>
		/// Built on the first read of Schema. It holds three classes, one for each supported style
		/// table.
		/// </summary>
		IECSchema								m_schema = null;
		/// <summary>
		/// Each of these three classes is built lazily by its own property, the first time that
		/// property is read.
		/// </summary>
		LightweightClass					m_textstylePropertyClass = null;
		LightweightClass					m_linestylePropertyClass = null;
		LightweightClass					m_dimensionstylePropertyClass = null;

		/// <summary>
		/// Used only by the dimension style class, through FillGeneralTableEntryProperties. The
		/// text and line style classes build their own string types with their own delegates.
		/// </summary>
		LightweightStringType					m_string;
		
		public TableEntryPropertyEnabler () : base ("TableEntryPropertyEnabler", PropertyManager.GetLocalizedString("Table Entry Properties"))
			{
			// Unlike the level enabler, this type gets both a getter and a setter.
			m_string = new LightweightStringType (new LightweightStringType.ValueDelegate(GetStringDelegate), new LightweightStringType.SetDelegate (SetStringDelegate));
			PropertyManager.Instance.AddElementPropertyEnabler (this);
			}

		/// <summary>
		/// Reading Schema forces all three classes to be built at once, in the order text,
		/// dimension, then line style.
		/// </summary>
		public override IECSchema Schema
			{
			get
				{
				if (null == m_schema)
					{
					m_schema = new ECSchema ("TableSchema", 1, 0, "tables");
						m_schema.AddClass (TextstyleTableEntryPropertyClass);
						m_schema.AddClass (DimensionstyleTableEntryPropertyClass);
						m_schema.AddClass (LinestyleTableEntryPropertyClass);
					}
					
				return m_schema;
				}
			}

		/// <summary>
		/// Returns an empty string for elements that are not table entries. Otherwise it reads Name
		/// or Description through the TableEntry type, and any other selector also gives an empty
		/// string.
		/// </summary>
		private string GetStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					element = (Element) instanceDataIn;

			if (element.Type != Element.ElementType.TableEntry)
				return "";

			Internal.MicroStation.Elements.TableEntry	mstnElement = (Internal.MicroStation.Elements.TableEntry) element;
			if (null == mstnElement)
				return "";

			switch (selector)
				{
				case TablePropertySelector.Name:			return mstnElement.Name;
				case TablePropertySelector.Description:	return mstnElement.Description;
				
				default:										return "";
				}
			}

		/// <summary>
		/// Mirrors GetStringDelegate for writing. Non-table-entry elements and unknown selectors
		/// are ignored without any error.
		/// </summary>
		private void SetStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					element = (Element) instanceDataIn;

			if (element.Type != Element.ElementType.TableEntry)
				return;

			Internal.MicroStation.Elements.TableEntry	mstnElement = (Internal.MicroStation.Elements.TableEntry) element;
			if (null == mstnElement)
				return;

			// Selectors other than Name and Description fall out of the switch with no change made
			// to the element.
			switch (selector)
				{
				case TablePropertySelector.Name:			mstnElement.Name = valueIn; break;
				case TablePropertySelector.Description:	mstnElement.Description = valueIn; break;
				}
			}
		
		/// <summary>
		/// Reads the name of a text style entry through the TextStyle type. Name is the only
		/// selector it handles; all others yield an empty string.
		/// </summary>
		private string GetTextstyleStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					mstnElement = (Element) instanceDataIn;

			if ((mstnElement.Type != Element.ElementType.TableEntry) &&
				(mstnElement.LevelID != LevelIDs.Tables.TextStyle))
				return "";

			TextStyle	textstyle = (TextStyle) mstnElement;
			if (null == textstyle)
				return "";

			switch (selector)
				{
				case TablePropertySelector.Name:			return textstyle.Name;
				
				default:										return "";
				}
			}

		/// <summary>
		/// Writes a new name through the TextStyle type. It returns without changes when the
		/// element is not a table entry or when the selector is not Name.
		/// </summary>
		private void SetTextstyleStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					mstnElement = (Element) instanceDataIn;

			if (mstnElement.Type != Element.ElementType.TableEntry)
				return;

			TextStyle	textstyle = (TextStyle) mstnElement;
			if (null == textstyle)
				return;

			switch (selector)
				{
				case TablePropertySelector.Name:			textstyle.Name = valueIn; break;
				}
			}
		
		/// <summary>
		/// Line-style counterpart of GetTextstyleStringDelegate, reading Name through the LineStyle
		/// type and checking the line style definition table level.
		/// </summary>
		private string GetLinestyleStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					mstnElement = (Element) instanceDataIn;

			if ((mstnElement.Type != Element.ElementType.TableEntry) &&
				(mstnElement.LevelID != LevelIDs.Tables.LineStyleDef))
				return "";

			LineStyle	linestyle = (LineStyle) mstnElement;
			if (null == linestyle)
				return "";

			switch (selector)
				{
				case TablePropertySelector.Name:			return linestyle.Name;
				
				default:										return "";
				}
			}

		/// <summary>
		/// Writes a new name through the LineStyle type. Non-table-entry elements and selectors
		/// other than Name are ignored.
		/// </summary>
		private void SetLinestyleStringDelegate (Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
			{
			TablePropertySelector		selector = (TablePropertySelector) propertyDataIn;
			Element					mstnElement = (Element) instanceDataIn;

			if (mstnElement.Type != Element.ElementType.TableEntry)
				return;

			LineStyle	linestyle = (LineStyle) mstnElement;
			if (null == linestyle)
				return;

			switch (selector)
				{
				case TablePropertySelector.Name:			linestyle.Name = valueIn; break;
				}
			}
		
		/// <summary>
		/// Sets an optional DWG property name on the property before adding it to the class.
		/// </summary>
		private void AddProperty (LightweightClass propertiesClassIn, IECProperty property, string dwgName)
		{
			// A null dwgName skips the DWG mapping, so the property is added without one.
			if (null != dwgName)
				PropertyPane.SetDWGPropertyName (property, dwgName);
							  
			propertiesClassIn.Add (property);
		}

		/// <summary>
		/// Used only by the dimension style class. Name gets a DWG name and Description does not.
		/// </summary>
		private void FillGeneralTableEntryProperties (LightweightClass propertiesClassIn)
			{
			IECInstance	standardAttribute = PropertyPane.CreateStandardCategoryAttribute (PropertyPane.PropertyCategory.General);

			// A null label is passed here, unlike the level properties, which all use localized
			// labels.
			AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateStringProperty ("Name", null, m_string, TablePropertySelector.Name, 999, standardAttribute, true), "Name");
			AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateStringProperty ("Description", null, m_string, TablePropertySelector.Description, 998, standardAttribute, true), null);
			}

			
		/// <summary>
		/// Holds a single Name property, backed by a string type created here and wired to the text
		/// style delegates, so it never goes through m_string.
		/// </summary>
		private LightweightClass TextstyleTableEntryPropertyClass
			{
			get
				{
				if (null == m_textstylePropertyClass)
					{
					m_textstylePropertyClass = new LightweightClass ("TextStyleTableProperties");
					// This type is local to the build. It stays reachable only through the
					// property that holds it.
					LightweightStringType	textstringString = new LightweightStringType (new LightweightStringType.ValueDelegate(GetTextstyleStringDelegate), new LightweightStringType.SetDelegate (SetTextstyleStringDelegate));
					IECInstance	standardAttribute = PropertyPane.CreateStandardCategoryAttribute (PropertyPane.PropertyCategory.General);

					AddProperty (m_textstylePropertyClass, LightweightPropertyHelper.CreateStringProperty ("Name", null, textstringString, TablePropertySelector.Name, 999, standardAttribute, true), "Name");
					}

				return m_textstylePropertyClass;
				}
			}
		
		/// <summary>
		/// Built from the shared general fill, so dimension styles expose both Name and Description
		/// through m_string and the TableEntry delegates.
		/// </summary>
		private LightweightClass DimensionstyleTableEntryPropertyClass
			{
			get
				{
				if (null == m_dimensionstylePropertyClass)
					{
					m_dimensionstylePropertyClass = new LightweightClass ("DimensionStyleTableProperties");
					FillGeneralTableEntryProperties (m_dimensionstylePropertyClass);
					}

				return m_dimensionstylePropertyClass;
				}
			}
		/// <summary>
		/// Built the same way as the text style class, but wired to the line style delegates.
		/// </summary>
		private LightweightClass LinestyleTableEntryPropertyClass
			{
			get
				{
				if (null == m_linestylePropertyClass)
					{
					m_linestylePropertyClass = new LightweightClass ("LineStyleTableProperties");
					LightweightStringType	textstringString = new LightweightStringType (new LightweightStringType.ValueDelegate(GetLinestyleStringDelegate), new LightweightStringType.SetDelegate (SetLinestyleStringDelegate));
					IECInstance	standardAttribute = PropertyPane.CreateStandardCategoryAttribute (PropertyPane.PropertyCategory.General);

					AddProperty (m_linestylePropertyClass, LightweightPropertyHelper.CreateStringProperty ("Name", null, textstringString, TablePropertySelector.Name, 999, standardAttribute, true), "Name");
					}

				return m_linestylePropertyClass;
				}
			}
		
		/// <summary>
		/// Picks one class by the element's table level: text style, then dimension style, then
		/// line style definition. Non-table-entry elements and any other level return NoProperties
		/// with nothing added. For example, an entry on the dimension style level gets one
		/// DimensionStyleTableProperties instance and the result Success.
		/// </summary>
		public override PropertyStatus GetProperties (ECInstanceList propertyListOut, Element mstnElement, PropertyPane.PropertyCategory categoryMask)
			{			
			if (null==mstnElement || (Element.ElementType.TableEntry != mstnElement.Type))
				return PropertyStatus.NoProperties;

			if (mstnElement.LevelID == LevelIDs.Tables.TextStyle)
				propertyListOut.Add (TextstyleTableEntryPropertyClass.CreateInstance (mstnElement));
			else
				if (mstnElement.LevelID == LevelIDs.Tables.DimensionStyle)
					propertyListOut.Add (DimensionstyleTableEntryPropertyClass.CreateInstance (mstnElement));
				else
					if (mstnElement.LevelID == LevelIDs.Tables.LineStyleDef)
						propertyListOut.Add (LinestyleTableEntryPropertyClass.CreateInstance (mstnElement));
					else	
						return PropertyStatus.NoProperties;
									
			return PropertyStatus.Success;
			}		
			
		/// <summary>
		/// Always reports NoProperties with a null value, as the level enabler does.
		/// </summary>
		public virtual PropertyStatus EvaluateProperty (out Object	valueOut, string classNameIn, string accessStringIn, Object sourceObjIn)
			{
			valueOut = null;
			return PropertyStatus.NoProperties;
			}
		}
	}
