/*
 * Provides helpers for one entry of a template data grid's context menu. Three of them take a
 * struct at the end of an element instance's text-style-override, line-style or material array and
 * fill it from Settings. The item-type command collects candidate classes from schemas stored in
 * the selected node's design file and from library files listed by the MS_ITEMSLIB configuration
 * variable. It keeps only visible domain classes, drops types already present on an editable
 * selected node, and offers the rest in a modal form. A schema locator and an event hook on this
 * entry are registered around that form and are always removed in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation;
using Bentley.MicroStation.Interfaces;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.Templates.Support;
using Bentley.Collections;

namespace Bentley.MicroStation.Templates.Support
{
    public unsafe partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle,
                                             IStandardCheckProperties
    {
        internal partial class ElementParamsMenuEntry : ECContextMenuEntry, Bentley.ECSystem.Extensibility.IEventHookHandler
        {
            /// <summary>
            /// Picks the struct to fill, writes the single member named by entryName, and returns
            /// that struct, or null when no struct can be found. With no first property value, the
            /// instance's TextStyleOverrides array is used. Otherwise the first property value is
            /// used directly when it is a struct, or as an array when it is not. An entryName that
            /// matches none of the listed names changes nothing, but the struct is still returned.
            /// </summary>
            private IECPropertyValue
            AddTextStyleOverrides
            (
                IECInstance instance,
                string entryName
            )
            {
                IECStructValue structValue;

                // This factor scales lengths taken from Settings. It is what UORsToMeters returns
                // for 1.0 in the active model, so with a result of 1000 a Settings text height of
                // 0.25 is stored as 250.
                double uorsPerMeter = (double)TemplateExtensionManager.UORsToMeters
                                                (1.0, Bentley.Internal.MicroStation.ModelReference.Active);
                if (null == this.m_firstPropertyValue)
                    {
                    IECArrayValue paramsArrayValue =
                        instance.GetPropertyValue("TextStyleOverrides") as IECArrayValue;
                    // GetPropertyValue is tried first and the instance indexer is the fallback.
                    // The method returns null only when neither of them gives an array.
                    if (null == paramsArrayValue)
                        {
                        paramsArrayValue = instance["TextStyleOverrides"] as IECArrayValue;
                        if (null == paramsArrayValue)
                            return null;
                        }
                    // The index equals the current count, so with three entries the struct is
                    // taken at index 3, the position after every existing entry. The as cast
                    // leaves null when the element there is not a struct.
                    int structIndex = paramsArrayValue.Count;
                    structValue = paramsArrayValue[structIndex] as IECStructValue;
                    }
                else
                    {
                    IECPropertyValue propValue = this.m_firstPropertyValue;
                    // A first value that is not a struct is treated as an array and handled like
                    // the instance array above, again indexing at its count.
                    if (true != propValue.IsStruct)
                        {
                        IECArrayValue paramsArrayValue = propValue as IECArrayValue;
                        int structIndex = paramsArrayValue.Count;
                        structValue = paramsArrayValue[structIndex] as IECStructValue;
                        }
                    else
                        structValue = this.m_firstPropertyValue as IECStructValue;
                    }
                // This catches a missing element and a failed struct cast from either branch.
                if (null == structValue)
                    return null;
                // Exactly one member is written per call, chosen by an exact, case-sensitive match
                // of entryName. Height, width, line spacing and character spacing are multiplied
                // by uorsPerMeter. Slant, both justifications, the three flags and line length are
                // copied without scaling.
                if (entryName.Equals("TextStyleOverrides_TextHeight"))
                    {
                    structValue["TextHeight"].DoubleValue =
                                                Settings.TextHeight * uorsPerMeter;
                    }
                else if (entryName.Equals("TextStyleOverrides_TextWidth"))
                    {
                    structValue["TextWidth"].DoubleValue =
                                                Settings.TextWidth * uorsPerMeter;
                    }
                else if (entryName.Equals("TextStyleOverrides_Font"))
                    {
                    structValue["Font"].StringValue = Settings.Font;
                    }
                else if (entryName.Equals("TextStyleOverrides_TextSlant"))
                    {
                    structValue["TextSlant"].DoubleValue =
                            (double)Settings.TextSlant;
                    }
                else if (entryName.Equals("TextStyleOverrides_TextJustification"))
                    {
                    structValue["TextJustification"].IntValue =
                                (int)Settings.TextJustification;
                    }
                else if (entryName.Equals("TextStyleOverrides_NodeJustification"))
                    {
                    structValue["NodeJustification"].IntValue =
                                (int)Settings.NodeJustification;
                    }
                else if (entryName.Equals("TextStyleOverrides_LineSpacing"))
                    {
                    structValue["LineSpacing"].DoubleValue =
                                Settings.LineSpacing * uorsPerMeter;
                    }
                else if (entryName.Equals("TextStyleOverrides_CharacterSpacing"))
                    {
                    structValue["CharacterSpacing"].DoubleValue =
                                Settings.CharacterSpacing * uorsPerMeter;
                    }
                else if (entryName.Equals("TextStyleOverrides_UseFractions"))
                    {
                    bool useFractions = Settings.UseFractions;
                    structValue["UseFractions"].NativeValue = useFractions;
                    }
                else if (entryName.Equals("TextStyleOverrides_UseVerticalText"))
                    {
                    bool useVerticalText = Settings.UseVerticalText;
                    structValue["UseVerticalText"].NativeValue = useVerticalText;
                    }
                else if (entryName.Equals("TextStyleOverrides_UnderlineText"))
                    {
                    bool underlineText = Settings.UnderlineText;
                    structValue["UnderlineText"].NativeValue = underlineText;
                    }
                else if (entryName.Equals("TextStyleOverrides_LineLength"))
                    {
                    structValue["LineLength"].IntValue = Settings.LineLength;
                    }
                return structValue;
            }

            /// <summary>
            /// Takes a struct at the index equal to the LineStyleParams array count and fills it
            /// from Settings.LineStyleParams. The scale is always written; the other six values are
            /// written only when addAllProperties is true. Start width, end width and shift
            /// distance are multiplied by uorsPerMeter, while dash scale, gap scale and shift
            /// fraction are copied as they are. Because of the direct casts, a missing or wrongly
            /// typed array makes this method throw instead of returning null.
            /// </summary>
            private IECPropertyValue
            AddLineStyleParams
            (
                IECInstance instance,
                bool addAllProperties
            )
            {
                double uorsPerMeter = (double)TemplateExtensionManager.UORsToMeters
                                                (1.0, Bentley.Internal.MicroStation.ModelReference.Active);

                IECArrayValue paramsArrayValue =
                            (IECArrayValue)instance["LineStyleParams"];
                int structIndex = paramsArrayValue.Count;
                IECStructValue structValue = (IECStructValue)paramsArrayValue[structIndex];

                LineStyleParams currentParams = Settings.LineStyleParams;

                structValue["LSScale"].NativeValue = currentParams.scale;
                if (addAllProperties)
                    {
                    structValue["DashScale"].NativeValue = currentParams.dashScale;
                    structValue["GapScale"].NativeValue = currentParams.gapScale;
                    // For example, a start width of 0.002 with a factor of 1000 is stored as 2.
                    structValue["StartWidth"].NativeValue = currentParams.startWidth * uorsPerMeter;
                    structValue["EndWidth"].NativeValue = currentParams.endWidth * uorsPerMeter;
                    structValue["ShiftDistance"].NativeValue = currentParams.distPhase * uorsPerMeter;
                    structValue["ShiftFraction"].NativeValue = currentParams.fractPhase;
                    }
                return structValue;
            }

            /// <summary>
            /// Takes a struct at the index equal to the Materials array count and stores the
            /// material name in Value and the palette in Type. As with the line-style path, a
            /// missing or wrongly typed array or struct throws.
            /// </summary>
            private IECPropertyValue
            AddMaterialEntry
            (
                IECInstance instance
            )
            {
                IECArrayValue paramsArrayValue = (IECArrayValue)instance["Materials"];
                int structIndex = paramsArrayValue.Count;
                IECStructValue structValue = (IECStructValue)paramsArrayValue[structIndex];

                structValue["Value"].StringValue = Settings.MaterialName;
                structValue["Type"].StringValue = Settings.Palette;
                return structValue;
            }

            /// <summary>
            /// Lets the user choose an item type and adds a new instance of it to each editable
            /// selected node. The first selected node supplies the design file used for the schema
            /// locator, the stored-schema list and the schema import. Any exception, including
            /// those raised while listing types, showing the form or importing, ends in an error
            /// message box and is not passed on.
            /// </summary>
            private void
            ExecuteItemCommand
            (
            )
            {
                ItemTypeSelectionForm itemTypeSelectionForm = null;

                try
                    {
                    // The command does nothing when nothing is selected or when the first
                    // selection is not an ECXDataTreeNode.
                    if (0 == m_dataGridControl.SelectedDataTreeNodes.Count)
                        return;
                    ECXDataTreeNode dataTreeNode =
                                    m_dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode;
                    if (null == dataTreeNode)
                        return;

                    if (false == m_dataGridControl.IgnoreShowNullsCustomAttribute)
                        m_dataGridControl.IgnoreShowNullsCustomAttribute = true;

                    // The locator is added before the item types are gathered and is removed in
                    // the finally block below, after the dialog closes.
                    ElementTemplateStoredSchemaLocator locater =
                                new ElementTemplateStoredSchemaLocator(dataTreeNode.DgnFileP);
                    Bentley.ECObjects.ECObjects.AddSchemaLocater(locater);

                    List<IECClass> itemTypes =
                                    GetAvailableItemTypes(dataTreeNode);

                    IECClass selectedItemType = null;
                    try
                        {
                        // This entry is registered as an event-hook handler only while the dialog
                        // is open. The finally block unregisters it whatever the dialog result.
                        Bentley.ECSystem.Extensibility.EventHookManager.RegisterEventHook(
                                                                                    this);

                        itemTypeSelectionForm = new ItemTypeSelectionForm(itemTypes);
                        itemTypeSelectionForm.Modal = true;
                        itemTypeSelectionForm.AttachAsTopLevelForm(null, true);

                        // Any result other than OK leaves selectedItemType null, so nothing is
                        // added.
                        if (DialogResult.OK == itemTypeSelectionForm.ShowDialog())
                            {
                            selectedItemType = itemTypeSelectionForm.SelectedItemType;
                            }
                        }
                    finally
                        {
                        // The form is disposed only if it was created and has not already been
                        // disposed.
                        if (null != itemTypeSelectionForm)
                            {
                            if (false == itemTypeSelectionForm.IsDisposed)
                                itemTypeSelectionForm.Dispose();
                            }
                        Bentley.ECSystem.Extensibility.EventHookManager.UnregisterEventHook(
                                                                                        this);
                        Bentley.ECObjects.ECObjects.RemoveSchemaLocater(locater);
                        }

                    // A type without a schema is skipped, because its schema must be imported
                    // before the instance can be attached.
                    if (null != selectedItemType && null != selectedItemType.Schema)
                        {
                        IECInstance instance = selectedItemType.CreateInstance();
                        if (null != instance)
                            {
                            // One instance is created with the fixed id TemplateItem, and that
                            // same object is added to every editable selected node.
                            instance.InstanceId = "TemplateItem";
                            foreach (IECProperty prop in selectedItemType)
                                {
                                IECPropertyValue propertyValue = instance[prop.Name];
                                }
                            IECInstance roamingCategory = null;
                            // A category is built from the item type's name, display label and
                            // description with priority 10. It is attached only when the instance
                            // has no InstanceCategory yet and the creation returns a category.
                            if (false ==
                                instance.ExtendedData.ContainsKey(
                                                        "InstanceCategory"))
                                {
                                roamingCategory = ECPropertyPane.CreateCategory(
                                                        selectedItemType.Name,
                                                        selectedItemType.DisplayLabel,
                                                        selectedItemType.Description,
                                                        10, true);
                                if (null != roamingCategory)
                                    {
                                    instance.ExtendedDataValueSetter.Add(
                                                        "InstanceCategory", roamingCategory);
                                    }
                                }
                            // The schema is imported once, into the first selected node's design
                            // file, just before the first editable node receives the instance. If
                            // that import fails, the loop stops and no node is changed. Read-only
                            // nodes are skipped and never trigger the import.
                            bool schemaImported = false;
                            foreach (ECXDataTreeNode selectedNode in
                                                 m_dataGridControl.SelectedDataTreeNodes)
                                {
                                if (true == selectedNode.IsReadOnly)
                                    continue;
                                if (false == schemaImported)
                                    {
                                    schemaImported =
                                        ECXDataTreeNode.CheckAndImportSchema(
                                                            dataTreeNode.DgnFileP,
                                                            selectedItemType.Schema);
                                    if (false == schemaImported)
                                        break;
                                    }
                                // The instance is registered in the node's category and
                                // non-standard class list before it is added to the node's
                                // instance list.
                                selectedNode.SetCategoryAndAddToNonStandardClassList(
                                                                        instance);
                                selectedNode.ECInstanceList.Add(instance);
                                }
                            }
                        }
                    }
                catch (Exception exc)
                    {
                    MessageBox.Show
                          (
                          exc.Message,
                          TemplateExtensionManager.GetLocalizedString(
                                                        "ERROR_LoadItemTypesFromFile_Title"),
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Error
                          );
                    }
                }

            /// <summary>
            /// Collects item types from each library file listed by the MS_ITEMSLIB configuration
            /// variable, checking class visibility but not library visibility. A file that fails to
            /// load is reported in a message box that names its path and the error, and the
            /// remaining files are still read. Results are appended in file order, and duplicates
            /// are not removed.
            /// </summary>
            private List<IECClass>
            GetItemTypesFromConfigVariable
            (
            )
            {
                List<IECClass> itemTypes = new List<IECClass>();

                FileNameList itemTypeLibraryPaths = new FileNameList();
                itemTypeLibraryPaths.LoadUsingCfgVariable("MS_ITEMSLIB", true);
                foreach ( Bentley.Internal.MicroStation.FileName itemLibraryPath in itemTypeLibraryPaths )
                    {
                    try 
                        {
                        IList<IECClass> _itemTypes = GetItemTypesFromLibraries(
                                                     GetItemTypeLibrariesFromFile(null,
                                                                                  itemLibraryPath.FullName,
                                                                                  false),
                                                                             false, true);
                        itemTypes.AddRange(_itemTypes);
                        }
                    catch (Exception exc)
                        {
                        // The localized format string receives the library path, and the exception
                        // text is appended after a blank line.
                        string msg = string.Format(
                                        TemplateExtensionManager.GetLocalizedString("ERROR_LoadItemTypesFromFile"),
                                        itemLibraryPath.FullName);
                        msg = msg + "\n\n" + exc.Message;
                        string title = TemplateExtensionManager.GetLocalizedString("ERROR_LoadItemTypesFromFile_Title");

                        MessageBox.Show( msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        continue;
                        }
                    }
                return itemTypes;
            }

            /// <summary>
            /// Returns the item types the user may still add. These are the visible types from
            /// schemas stored in the node's design file, followed by those from the MS_ITEMSLIB
            /// libraries, minus any type already present on an editable selected node. A null node
            /// yields an empty list.
            /// </summary>
            private List<IECClass> GetAvailableItemTypes(ECXDataTreeNode dataTreeNode)
                {
                List<IECClass> itemTypes = new List<IECClass>();

                if (null == dataTreeNode)
                    return itemTypes;

                //  Get list of schemas in the DgnFile
                IList<IECSchema> schemaList =
                    ECXDataTreeNode.GetStoredSchemas(dataTreeNode.DgnFileP);

                // Stored schemas are checked for visibility at both the schema and the class
                // level.
                IList<IECClass> _itemTypes =
                    GetItemTypesFromLibraries(schemaList, true, true);
                itemTypes.AddRange(_itemTypes);
                itemTypes.AddRange(GetItemTypesFromConfigVariable());

                List<IECClass> itemTypesRemoveExisting =
                    new List<IECClass>();
                foreach (IECClass itemType in itemTypes)
                    {
                    bool isNewItemType = true;
                    foreach (ECXDataTreeNode selectedNode in
                             m_dataGridControl.SelectedDataTreeNodes)
                        {
                        if (true == selectedNode.IsReadOnly)
                            continue;

                        foreach (IECInstance instance in selectedNode.ECInstanceList)
                            {
                            // A type counts as present when its name, display label and schema all
                            // match. The schema test uses == on interface references, which is
                            // reference equality, so the schema objects must be the same object.
                            // One matching instance on any editable selected node is enough to
                            // drop the type, and read-only nodes are ignored.
                            if (null != instance.ClassDefinition &&
                                null != instance.ClassDefinition.Schema &&
                                instance.ClassDefinition.DisplayLabel == itemType.DisplayLabel &&
                                instance.ClassDefinition.Name == itemType.Name &&
                                instance.ClassDefinition.Schema == itemType.Schema)
                            {
                                isNewItemType = false;
                                break;
                            }
                        }

                        if (isNewItemType == false)
                            break;
                        }

                    if (true == isNewItemType)
                        itemTypesRemoveExisting.Add(itemType);
                    }

                return itemTypesRemoveExisting;
                }

            /// <summary>
            /// Stores the state used by the methods above. This overload also records a category,
            /// which the shorter overload leaves at its default.
            /// </summary>
            internal
            ElementParamsMenuEntry
            (
                string name,
                string displayLabel,
                int priority,
                bool enabled,
                bool breakBefore,
                bool breakAfter,
                IECContextMenuEntry parentEntry,
                IECPropertyValue firstPropertyValue,
                ECEnumerablePropertyDescriptor propertyDescriptor,
                TemplateDataGrid dataGridControl,
                BaseElementParamsExtender extender,
                string category
            ) :
            base(name, displayLabel, priority, enabled, breakBefore, breakAfter, parentEntry)
                {
                m_firstPropertyValue = firstPropertyValue;
                m_propDescr = propertyDescriptor;
                m_extender = extender;
                m_dataGridControl = dataGridControl;
                m_category = category;
                }

            internal
            ElementParamsMenuEntry
            (
                string name,
                string displayLabel,
                int priority,
                bool enabled,
                bool breakBefore,
                bool breakAfter,
                IECContextMenuEntry parentEntry,
                IECPropertyValue firstPropertyValue,
                ECEnumerablePropertyDescriptor propertyDescriptor,
                TemplateDataGrid dataGridControl,
                BaseElementParamsExtender extender
            ) :
            base(name, displayLabel, priority, enabled, breakBefore, breakAfter, parentEntry)
                {
                m_firstPropertyValue = firstPropertyValue;
                m_propDescr = propertyDescriptor;
                m_extender = extender;
                m_dataGridControl = dataGridControl;
                }

            /// <summary>
            /// Flattens schemas into their domain classes, in schema order and then class order.
            /// Each flag turns on the CanShowInItemTypeSelector test at one level: a schema that
            /// fails is skipped with all its classes, and a class that fails is skipped on its own.
            /// A null list gives an empty result.
            /// </summary>
            internal static IList<IECClass>
            GetItemTypesFromLibraries
            (
                IList<IECSchema> itemTypeLibraries,
                bool checkLibraryVisibility,
                bool checkItemTypeVisibility
            )
                {
                List<IECClass> itemTypes = new List<IECClass>();
                if (null == itemTypeLibraries)
                    return itemTypes;

                foreach (IECSchema itemTypeLibrary in itemTypeLibraries)
                    {
                    if (checkLibraryVisibility == true &&
                        false == CanShowInItemTypeSelector(itemTypeLibrary))
                        continue;

                    IECClass[] classes = itemTypeLibrary.GetClasses();
                    for (int classIndex = 0; classIndex < classes.Length; classIndex++)
                        {
                        IECClass ecClass = classes[classIndex];
                        // Only domain classes are returned; any other class in the schema is never
                        // offered.
                        if (true == ecClass.IsDomainClass)
                            {
                            if (checkItemTypeVisibility == true &&
                                false == CanShowInItemTypeSelector(ecClass))
                                continue;
                            itemTypes.Add(ecClass);
                            }
                        }
                    }
                return itemTypes;
                }

            /// <summary>
            /// Decides from the item-type-selector opt-in custom attribute whether a schema or
            /// class may be listed. A null container is never shown. Without the attribute, a class
            /// is shown and a schema is not. With the attribute, its Hidden property decides, and a
            /// missing or null Hidden counts as shown.
            /// </summary>
            internal static bool
            CanShowInItemTypeSelector
            (
                IExtensibleMetadata customAttributeContainer
            )
                {
                if (null == customAttributeContainer)
                    return false;

                // This cast is used only to tell a schema from a class when the attribute is
                // absent.
                IECSchema ecSchema = customAttributeContainer as IECSchema;
                IECInstance customAttribute = customAttributeContainer.GetCustomAttributes(
                                                ItemTypeSelectorOptInCAClass);
                if (null == customAttribute)
                // For Backwards Compatibility, if the CA is not present on a Class, then default to
                // true, unless the class itself is the schema. We don't support this behavior for Schemas.
                return
                (
                    (null == ecSchema)
                    ?
                        true
                    :
                        false
                );

                IECPropertyValue propertyValue = customAttribute.GetPropertyValue("Hidden");
                if (null != propertyValue && false == propertyValue.IsNull)
                    {
                    bool itemTypeHidden = true;
                    // bool.TryParse ignores case and sets the out value to false when parsing
                    // fails. So True hides the item, false shows it, and an unparseable string
                    // such as yes also shows it.
                    bool.TryParse(propertyValue.StringValue, out itemTypeHidden);

                    return
                    (
                        (false == itemTypeHidden)
                        ?
                            true
                        :
                            false
                    );
                    }

                // This is reached when Hidden is missing or null, and the item is then shown.
                return true;
                }

        }
    }
}
