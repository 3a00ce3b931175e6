/*
 * Builds the right-click menu for the element attributes editor's data grid and fills new array
 * members of an element-parameters instance with default values. GetMenuItems is the entry point:
 * it checks the grid, the requestor and the selection, then sends the selected category to one
 * helper per category, and each helper adds entries through AddMenuEntry. Each category gets its
 * own block of numbers, counting down from a base value, and a trailing Remove entry gets 90999,
 * below every category block. The ElementParamsMenuEntry helpers take the slot at index Count of a
 * named array and write values taken from Settings into it.
 */
#region Using Statements
using System;
using Bentley.PowerPlatform;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.InteropServices;
using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation;

#endregion

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Provide the element template extension support for ElementParams.
	/// </summary>
	/// <remarks>
	/// <para>
	/// In a separate component (i.e. class library) implement the class and derived classes. 
	/// Instantiate the extender against the document in .mdlapp or .pkgdef file.
	/// </para>
	/// <para>
	/// Global _USTN_IDPREFIX (with value defined as shortname of element template standard reference for the project) 
	/// must be set after TemplateExtensionManager.DefineSupportedExtensions is called and before TemplateExtensionManager.AddForMicroStationApp is called.
	/// </para>
	/// </remarks>
	public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
	{
		#region Static Menu Provider

		internal partial class ElementParamsMenuProvider : IECContextMenuProvider
		{
			/// <summary>
			/// Keeps the owning extender so that every entry created here can be handed to it.
			/// </summary>
			public ElementParamsMenuProvider(BaseElementParamsExtender extender)
			{
				m_extender = extender;
			}

			#region IECContextMenuProvider Members

			/// <summary>
			/// Returns null rather than an empty array whenever no menu applies: a control that is
			/// not a TemplateDataGrid, no selected nodes, a value being edited, or a requestor
			/// other than the attributes editor.
			/// </summary>
			public virtual ECObjects.UI.IECContextMenuEntry[] GetMenuItems(string requestor, string controlType, bool isEditingValue, string category, System.ComponentModel.ICustomTypeDescriptor typeDescriptor, ECObjects.Instance.IECPropertyValue firstPropertyValue, ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor, object control, ECObjects.UI.ContextMenuEntryArray menuCollection)
			{
				TemplateDataGrid dataGridControl = control as TemplateDataGrid;
				if (null == dataGridControl)
					return null;

				if ((null != dataGridControl.SelectedDataTreeNodes) && (0 != dataGridControl.SelectedDataTreeNodes.Count))
				{
					if (isEditingValue)
						return null;

					// This menu option is valid only from the element attributes editor
					if (requestor != "ElementParams_Editor")
						return null;

					// One read-only node among the selected nodes turns off every entry. The
					// entries are still added, so the menu shows them disabled instead of hiding
					// them.
					bool enableEntries = true;

					foreach (ECXDataTreeNode xdataTreeNode in dataGridControl.SelectedDataTreeNodes)
					{
						if (xdataTreeNode.IsReadOnly)
							enableEntries = false;
					}

					ContextMenuEntryArray menuEntriesArray = new ContextMenuEntryArray();

					// With no category and no type descriptor, a null first value goes to
					// AddAllMenuItems. A non-null first value goes to the category path with a
					// null category, which adds only a possible Remove entry.
					if ((null == category) && (null == typeDescriptor))
					{
						if (null == firstPropertyValue)
						{
							AddAllMenuItems(menuEntriesArray, firstPropertyValue, propertyDescriptor, dataGridControl, enableEntries);
						}
						else
						{
							AddMenuItemsForCategory(menuEntriesArray, category, firstPropertyValue.Property.Name, firstPropertyValue, propertyDescriptor, dataGridControl, enableEntries);
						}
					}
					else
					{
						// This branch is also taken when only typeDescriptor is set, so category
						// may still be null here; the category helper then treats it as not
						// handled.
						if (null == firstPropertyValue)
						{
							AddMenuItemsForCategory(menuEntriesArray, category, null, firstPropertyValue, propertyDescriptor, dataGridControl, enableEntries);
						}
						else
						{
							AddMenuItemsForCategory(menuEntriesArray, category, firstPropertyValue.Property.Name, firstPropertyValue, propertyDescriptor, dataGridControl, enableEntries);
						}
					}

					return menuEntriesArray.ToArray();
				}

				return null;
			}

			/// <summary>
			/// Dispatches on the exact, case-sensitive category name. includeProperty is passed
			/// down to each helper as its include filter. Categories without a branch, and a null
			/// category, set notHandled, which decides whether a category-level Remove is offered.
			/// Example: "General" gives Levels 99998, Colors 99997, LineStyles 99996 and Weights
			/// 99995, then ElementClasses 99993, because that helper skips the offset 5.
			/// </summary>
			void AddMenuItemsForCategory(ContextMenuEntryArray menuEntries, string category, string includeProperty, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries)
			{
				bool notHandled = false;
				if (null == category)
				{
					notHandled = true;
				}
				else if (category.Equals("General"))
				{
					AddMenuItemsForGeneralCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						99999);
				}
				else if (category.Equals("Linear"))
				{
					AddMenuItemsForLinearCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						98999);
				}
				else if (category.Equals("Text"))
				{
					// A primitive selected value is swapped for its container, so a member picked
					// inside TextStyleOverrides routes to the override items instead of the full
					// text category.
					IECPropertyValue textStyleOverrides = firstValue;
					if ((null != firstValue) && (firstValue.IsPrimitive))
						textStyleOverrides = firstValue.Container as IECPropertyValue;

					if (textStyleOverrides != null && textStyleOverrides.Property.Name.Equals("TextStyleOverrides"))
					{
						// include is passed as null here, not includeProperty, so the override
						// entries are not narrowed to the selected property.
						AddMenuItemsForTextOverride(menuEntries, null, null, textStyleOverrides, propDescr, control, enableEntries,
							97999);
					}
					else
					{
						AddMenuItemsForTextCategory(menuEntries, includeProperty, null, textStyleOverrides, propDescr, control, enableEntries,
							97999);
					}
				}
				else if (category.Equals("Cell"))
				{
					AddMenuItemsForCellCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						96999);
				}
				else if (category.Equals("ActivePoints"))
				{
					AddMenuItemsForPointCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						95999);
				}
				else if (category.Equals("Pattern"))
				{
					AddMenuItemsForPatternCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						94999, true);
				}
				else if (category.Equals("Multiline"))
				{
					AddMenuEntry(menuEntries, includeProperty, "MlineStyles", "MENU_Mline_Style", 93999,
						enableEntries, false, false, null, firstValue, propDescr, control);
				}
				else if (category.Equals("Dimension"))
				{
					AddMenuEntry(menuEntries, includeProperty, "DimensionStyles", "MENU_Dimension_Style", 92999,
						enableEntries, false, false, null, firstValue, propDescr, control);
				}
				else if (category.Equals("DetailingSymbols"))
				{
					AddMenuItemsForDetailSymbolStylesCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries,
						92899);
				}
				else if (category.Equals("Materials") && FeatureAspects.IsAllowed(
					RenderMigrationMessages.RenderMaterialMigration_FeatureAspectProviderID))
				{
					AddMenuEntry(menuEntries, includeProperty, "Materials", "MENU_Material", 91999,
						enableEntries, false, false, null, firstValue, propDescr, control);
				}
				else
				{
					// not handled, should handle all from IStandardCheckProperties if included in ECXAttributes
					notHandled = true;
				}

				// A Remove for the selected property is added only when the value belongs to an
				// instance of the base element-params class. Otherwise a category header that no
				// branch handled gets a Remove carrying the category name. A handled category with
				// no selected property gets no Remove.
				if ((null != includeProperty) && (null != firstValue) && (firstValue.Instance.ClassDefinition.Name.Equals(BaseElementParamsExtender.BaseClassName)))
				{
					string menuText = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
					menuEntries.Add(new ElementParamsMenuEntry("Remove", menuText, 90999
						, enableEntries, /* isHeader */ false, /* isChecked */ false, /* parent */ (IECContextMenuEntry)null, firstValue, propDescr, control, m_extender));
				}
				else if ((null != category) && notHandled)
				{
					// cover "remove" for category header selected node
					string menuText = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
					menuEntries.Add(new ElementParamsMenuEntry("Remove", menuText, 90999
						, enableEntries, /* isHeader */ false, /* isChecked */ false, /* parent */ (IECContextMenuEntry)null, firstValue, propDescr, control, m_extender, category));
				}
			}

			#region Add Menu Items by skeleton category, named base on mcs

			/// <summary>
			/// Adds the twelve text override entries, numbered categoryValue - 100 down to
			/// categoryValue - 111; with 97999 that is 97899 to 97888. Each entry's enabled state
			/// comes from EnabledTextOverride, applied to the override struct and the caller's
			/// enableEntries.
			/// </summary>
			void AddMenuItemsForTextOverride(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				IECStructValue structValue = null;
				if (null == firstValue)
				{
					// With no selected value, entries are added only when exactly one node is
					// selected, that node is an ECXDataTreeNode, and it holds an instance of the
					// base class. Otherwise nothing is added. On this path structValue stays null
					// when passed to EnabledTextOverride.
					if (1 != control.SelectedDataTreeNodes.Count)
						return;

					ECXDataTreeNode headerNode = control.SelectedDataTreeNodes[0] as ECXDataTreeNode;
					if (null == headerNode)
						return;

					if (headerNode.GetECInstanceByClassName(BaseElementParamsExtender.BaseClassName) == null)
						return;
				}
				else
				{
					// The struct is the value itself when TextStyleOverrides is selected, and the
					// container when one of its members is selected. If the container is not a
					// struct, the as cast leaves it null.
					if (firstValue.Property.Name.Equals("TextStyleOverrides"))
					{
						if (firstValue.IsStruct)
							structValue = firstValue as IECStructValue;
					}
					else
					{
						structValue = firstValue.Container as IECStructValue;
					}
				}

				AddMenuEntry(menuEntries, include, "TextStyleOverrides_TextHeight", "MENU_TextHeight", categoryValue - 100, EnabledTextOverride(structValue, "TextHeight", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_TextWidth", "MENU_TextWidth", categoryValue - 101, EnabledTextOverride(structValue, "TextWidth", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_Font", "MENU_Font", categoryValue - 102, EnabledTextOverride(structValue, "Font", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_TextSlant", "MENU_TextSlant", categoryValue - 103, EnabledTextOverride(structValue, "TextSlant", enableEntries), false, false, parent, firstValue, propDescr, control);

				AddMenuEntry(menuEntries, include, "TextStyleOverrides_TextJustification", "MENU_TextJustification", categoryValue - 104, EnabledTextOverride(structValue, "TextJustification", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_NodeJustification", "MENU_NodeJustification", categoryValue - 105, EnabledTextOverride(structValue, "NodeJustification", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_LineLength", "MENU_LineLength", categoryValue - 106, EnabledTextOverride(structValue, "LineLength", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_LineSpacing", "MENU_LineSpacing", categoryValue - 107, EnabledTextOverride(structValue, "LineSpacing", enableEntries), false, false, parent, firstValue, propDescr, control);

				AddMenuEntry(menuEntries, include, "TextStyleOverrides_CharacterSpacing", "MENU_CharacterSpacing", categoryValue - 108, EnabledTextOverride(structValue, "CharacterSpacing", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_UseFractions", "MENU_UseFractions", categoryValue - 109, EnabledTextOverride(structValue, "UseFractions", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_UseVerticalText", "MENU_UseVerticalText", categoryValue - 110, EnabledTextOverride(structValue, "UseVerticalText", enableEntries), false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TextStyleOverrides_UnderlineText", "MENU_UnderlineText", categoryValue - 111, EnabledTextOverride(structValue, "UnderlineText", enableEntries), false, false, parent, firstValue, propDescr, control);
			}

			/// <summary>
			/// The text style entry (categoryValue - 1) is added unless the selected property name
			/// starts with "TextStyleOverride_". The override items are added in either case.
			/// </summary>
			void AddMenuItemsForTextCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				IECContextMenuEntry overridesMenuEntry = null;
				if (null == firstValue || !(firstValue.Property.Name.StartsWith("TextStyleOverride_")))
				{
					AddMenuEntry(menuEntries, include, "TextStyles", "MENU_Text_Style", categoryValue - 1, enableEntries, false, false, parent,
						firstValue, propDescr, control);

					// Add a Text Style Overrides branch if firstValue is null
					//			- if firstValue is not null currently the tree expands to all of the override children properties
					if (null == firstValue)
					{
						// With a parent the label is the plain overrides text. At top level, the
						// add word and that text are put into MENU_AddFormatString, so a top-level
						// entry reads as an add action.
						string menuText;
						if (null != parent)
							menuText = GetString("MENU_Text_Style_Overrides");
						else
							menuText = string.Format(GetString("MENU_AddFormatString"), GetString("MENU_AddString"), GetString("MENU_Text_Style_Overrides"));
						// This branch entry, numbered categoryValue - 2, becomes the parent of the
						// override entries added below. When firstValue is set, overridesMenuEntry
						// stays null and those entries go in at top level.
						overridesMenuEntry = new ElementParamsMenuEntry("TextStyleOverrides", menuText, categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control, m_extender);
						menuEntries.Add(overridesMenuEntry);
					}
				}

				// Add overrides for Text as child of TextStyleOverrides or as top level items from Setup
				AddMenuItemsForTextOverride(menuEntries, include, overridesMenuEntry, firstValue, propDescr, control, enableEntries, categoryValue);
			}

			/// <summary>
			/// Adds cell name, scale, terminator and terminator scale at categoryValue - 1 to - 4.
			/// </summary>
			void AddMenuItemsForCellCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				AddMenuEntry(menuEntries, include, "CellNames", "MENU_Cell_Name", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Scales", "MENU_Cell_Scale", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Terminators", "MENU_Terminator", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TerminatorScales", "MENU_Terminator_Scale", categoryValue - 4, enableEntries, false, false, parent, firstValue, propDescr, control);
			}

			/// <summary>
			/// Adds the three active point kinds at categoryValue - 1 to - 3. The matching array
			/// values are filled by AddPointCellArrayEntry.
			/// </summary>
			void AddMenuItemsForPointCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				AddMenuEntry(menuEntries, include, "ActivePoints_PointCell", "MENU_PointCell", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "ActivePoints_PointChar", "MENU_PointChar", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "ActivePoints_PointLine", "MENU_PointLine", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
			}

			/// <summary>
			/// Adds seven symbology entries. The offsets run 1 to 4 and then 6 to 8.
			/// </summary>
			void AddMenuItemsForGeneralCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				AddMenuEntry(menuEntries, include, "Levels", "MENU_Level", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Colors", "MENU_Color", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "LineStyles", "MENU_Line_Style", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Weights", "MENU_Weight", categoryValue - 4, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "ElementClasses", "MENU_Element_Class", categoryValue - 6, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Transparencies", "MENU_Transparency", categoryValue - 7, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "Priorities", "MENU_Priority", categoryValue - 8, enableEntries, false, false, parent, firstValue, propDescr, control);

				// The line style parameter submenu is built only when there is no include filter,
				// or when the filter is exactly "LineStyleParams".
				if ((null != include) && (!include.Equals("LineStyleParams")))
				{
					return;
				}

				IECContextMenuEntry lineStyleParamsMenuEntry;
				string menuText;
				if (null != parent)
					menuText = GetString("MENU_LineStyle_Param");
				else
					menuText = string.Format(GetString("MENU_AddFormatString"), GetString("MENU_AddString"), GetString("MENU_LineStyle_Param"));
				// The parent entry is given fixed numbers instead of ones derived from
				// categoryValue, and a null value and descriptor. Its two children, numbered 1000
				// and 999, carry the real first value and descriptor.
				lineStyleParamsMenuEntry = new ElementParamsMenuEntry("LineStyleParams", menuText, 100, enableEntries, false, false, parent, null, null, control, m_extender);
				menuEntries.Add(lineStyleParamsMenuEntry);
				menuEntries.Add(new ElementParamsMenuEntry("CommonLineStyleParams", GetString("MENU_CommonLineStyle_Param"), 1000, enableEntries, false, false, lineStyleParamsMenuEntry, firstValue, propDescr, control, m_extender));

				menuText = TemplateExtensionManager.GetLocalizedString("MENU_AllLineStyle_Param");
				menuEntries.Add(new ElementParamsMenuEntry("AllLineStyleParams", menuText, 999, enableEntries, false, false, lineStyleParamsMenuEntry, firstValue, propDescr, control, m_extender));
			}

			/// <summary>
			/// Adds area mode, fill mode and fill color at categoryValue - 1 to - 3.
			/// </summary>
			void AddMenuItemsForLinearCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				AddMenuEntry(menuEntries, include, "AreaModes", "MENU_Area_Mode", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "FillModes", "MENU_Fill_Mode", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "FillColors", "MENU_Fill_Color", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
			}

			/// <summary>
			/// Adds the five detailing symbol style entries at categoryValue - 1 to - 5; from 92899
			/// that is 92898 down to 92894.
			/// </summary>
			void AddMenuItemsForDetailSymbolStylesCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue)
			{
				AddMenuEntry(menuEntries, include, "ElevationCalloutStyles", "MENU_ElevationCalloutStyles", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "SectionCalloutStyles", "MENU_SectionCalloutStyles", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "DetailCalloutStyles", "MENU_DetailCalloutStyles", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "TitleTextStyles", "MENU_TitleTextStyles", categoryValue - 4, enableEntries, false, false, parent, firstValue, propDescr, control);
				AddMenuEntry(menuEntries, include, "DrawingTitleStyles", "MENU_DrawingTitleStyles", categoryValue - 5, enableEntries, false, false, parent, firstValue, propDescr, control);
			}

			/// <summary>
			/// The dispatcher always passes true, which selects the seven pattern array entries.
			/// false selects only the area patterning and hatching pair. Both sets reuse offsets 1
			/// and 2.
			/// </summary>
			void AddMenuItemsForPatternCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECObjects.UI.ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, int categoryValue, bool fromCategorySelection)
			{
				if (false == fromCategorySelection)
				{
					AddMenuEntry(menuEntries, include, "AreaPatterningProps", "MENU_AreaPatterning", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "HatchingProps", "MENU_Hatching", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
				}
				else
				{
					AddMenuEntry(menuEntries, include, "PatternCells", "MENU_Pattern_Cell", categoryValue - 1, enableEntries, false, false, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "PatternScales", "MENU_Pattern_Scale", categoryValue - 2, enableEntries, false, false, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "AreaPatternDeltas", "MENU_Area_Pattern_Delta", categoryValue - 3, enableEntries, false, false, parent, firstValue, propDescr, control);
					// This entry passes true for the second flag after enableEntries. Every other
					// call in this file passes false there.
					AddMenuEntry(menuEntries, include, "AreaPatternAngles", "MENU_Area_Pattern_Angle", categoryValue - 4, enableEntries, false, true, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "PatternDeltas", "MENU_Pattern_Deltas", categoryValue - 5, enableEntries, false, false, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "PatternAngles", "MENU_Pattern_Angles", categoryValue - 6, enableEntries, false, false, parent, firstValue, propDescr, control);
					AddMenuEntry(menuEntries, include, "PatternIsAnnotationArray", "MENU_Pattern_IsAnnotation", categoryValue - 7, enableEntries, false, false, parent, firstValue, propDescr, control);
				}
			}

			#endregion

			#endregion
		}

		#endregion

		#region Static Menu Entry Class

		internal partial class ElementParamsMenuEntry : ECContextMenuEntry, Bentley.ECSystem.Extensibility.IEventHookHandler
		{
			/// <summary>
			/// Value, descriptor, grid and extender are held so the entry can act on the selection
			/// that opened the menu.
			/// </summary>
			IECPropertyValue m_firstPropertyValue;
			ECObjects.UI.ECEnumerablePropertyDescriptor m_propDescr;
			BaseElementParamsExtender m_extender;
			TemplateDataGrid m_dataGridControl;
			string[] m_appTypes;

			/// <summary>
			/// The category name appears only on the Remove entries built for a category header.
			/// </summary>
			private string m_category;

			/// <summary>
			/// Each Add helper casts the named property to an array, reads its Count, and works on
			/// the struct at index Count, one past the existing members. Example: with 3 members,
			/// index 3 is used. This helper writes value as a string into the given struct member
			/// and returns that member, or null if it is not a property value.
			/// </summary>
			IECPropertyValue AddArrayMember(IECInstance instance, string arrayName, string structureMember, string value)
			{
				IECPropertyValue pValue;

				IECArrayValue arrValue = (IECArrayValue)instance[arrayName];
				int count = arrValue.Count;
				pValue = (arrValue[count] as IECStructValue)[structureMember] as IECPropertyValue;

				if (null != pValue)
				{
					pValue.StringValue = value;
					return pValue;
				}
				return null;
			}

			/// <summary>
			/// Same slot and lookup as AddArrayMember, but it writes a native object and has no
			/// null check.
			/// </summary>
			IECPropertyValue AddArrayNativeMember(IECInstance instance, string arrayName, string structureMember, object nativeValue)
			{
				IECPropertyValue pValue;

				IECArrayValue arrValue = (IECArrayValue)instance[arrayName];
				int count = arrValue.Count;
				pValue = (arrValue[count] as IECStructValue)[structureMember] as IECPropertyValue;
				pValue.NativeValue = nativeValue;

				return pValue;
			}

			/// <summary>
			/// Same slot and lookup as AddArrayMember, but it writes an int and has no null check.
			/// </summary>
			IECPropertyValue AddArrayIntMember(IECInstance instance, string arrayName, string structureMember, int intValue)
			{
				IECPropertyValue pValue;

				IECArrayValue arrValue = (IECArrayValue)instance[arrayName];
				int count = arrValue.Count;
				pValue = (arrValue[count] as IECStructValue)[structureMember] as IECPropertyValue;
				pValue.IntValue = intValue;

				return pValue;
			}

			/// <summary>
			/// Fills X and Y of the new slot with the area pattern deltas from Settings, each
			/// multiplied by the factor that UORsToMeters gives for 1.0 in the active model.
			/// Example: a factor of 0.001 and a delta X of 2.0 store 0.002.
			/// </summary>
			IECPropertyValue AddAreaPatternDeltas(IECInstance instance, string arrayName)
			{
				IECArrayValue arrValue = (IECArrayValue)instance[arrayName];
				int count = arrValue.Count;
				IECStructValue pStructValue = (IECStructValue)arrValue[count];

				double uorsPerMeter = TemplateExtensionManager.UORsToMeters(1.0, ModelReference.Active);

				double deltaX;
				double deltaY;

				deltaX = Settings.AreaPatternDeltaX * uorsPerMeter;
				deltaY = Settings.AreaPatternDeltaY * uorsPerMeter;

				pStructValue["X"].NativeValue = deltaX;
				pStructValue["Y"].NativeValue = deltaY;

				return pStructValue;
			}

			/// <summary>
			/// Same conversion as AddAreaPatternDeltas, but it uses the PatternDeltaX and
			/// PatternDeltaY settings. It returns the struct, not a member.
			/// </summary>
			IECPropertyValue AddPatternDeltas(IECInstance instance, string arrayName)
			{
				IECArrayValue arrValue = (IECArrayValue)instance[arrayName];
				int count = arrValue.Count;
				IECStructValue pStructValue = (IECStructValue)arrValue[count];

				double uorsPerMeter = TemplateExtensionManager.UORsToMeters(1.0, ModelReference.Active);

				double deltaX;
				double deltaY;

				deltaX = Settings.PatternDeltaX * uorsPerMeter;
				deltaY = Settings.PatternDeltaY * uorsPerMeter;

				pStructValue["X"].NativeValue = deltaX;
				pStructValue["Y"].NativeValue = deltaY;

				return pStructValue;
			}

			/// <summary>
			/// Always uses the "ActivePoints" array. The string it writes to Value depends on the
			/// point type, and Type gets the enum's int value. A type not named in the switch
			/// leaves Value as it is but still sets Type.
			/// </summary>
			IECPropertyValue AddPointCellArrayEntry(IECInstance instance, PointType activePointType)
			{
				IECPropertyValue pValue;

				IECArrayValue arrValue = (IECArrayValue)instance["ActivePoints"];
				int count = arrValue.Count;
				IECStructValue pStructValue = (IECStructValue)arrValue[count];
				pValue = pStructValue["Value"] as IECPropertyValue;
				switch (activePointType)
				{
					case PointType.Cell:
						pValue.StringValue = string.Empty; //requires cell library to reset linkage
						break;
					case PointType.Character:
						// An empty point character setting falls back to "X", so a character point
						// never gets an empty value.
						if (Settings.PointCharacter.Length > 0)
							pValue.StringValue = Settings.PointCharacter;
						else
							pValue.StringValue = "X";
						break;
					case PointType.Line:
						pValue.StringValue = Settings.PointCellName;
						break;
				}
				pStructValue["Type"].NativeValue = (int)activePointType;

				return pStructValue;
			}

			/// <summary>
			/// Copies both pattern angles from Settings as they are, with none of the unit
			/// conversion applied to the deltas.
			/// </summary>
			IECPropertyValue AddPatternAngles(IECInstance instance)
			{
				IECArrayValue arrValue = (IECArrayValue)instance["PatternAngles"];
				int count = arrValue.Count;
				IECStructValue pStructValue = (IECStructValue)arrValue[count];

				double angle1;
				double angle2;

				angle1 = Settings.PatternAngle1;
				angle2 = Settings.PatternAngle2;

				pStructValue["Angle1"].NativeValue = angle1;
				pStructValue["Angle2"].NativeValue = angle2;

				return pStructValue;
			}
		}

		#endregion
	}
}
