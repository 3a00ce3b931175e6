/*
 * Moves symbology between element-template instances and elements. It reads the first entry of a
 * template's Levels, Colors, Weights and LineStyles arrays and then makes them the active
 * settings, writes them into an element descriptor and into child elements found by their "parent"
 * property, or compares them with an element's symbology for a standards report. Most readers go
 * through FirstArrayValue and FirstArrayString. These turn a missing instance or property, an
 * empty array or a null value into null, so each caller skips that setting instead of failing.
 * Material linkage and pattern parameters are read from first-entry arrays in the same way.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
    // Applying a template's element parameters to elements, the active settings taken from a template, the template
    // values compared with an element. The element's own symbology is its design-file record's level, colour, weight
    // and line style.
    public partial class BaseElementParamsExtender
    {
        /// <summary>
        /// Status codes handed back to native callers: zero for success and 32768 for any failure,
        /// so callers only test against SUCCESS.
        /// </summary>
        private const int SUCCESS = 0;
        private const int ERROR = 32768;

        // The first value of the array's structs, or null.
        private static IECPropertyValue FirstArrayValue (IECInstance instance, string arrayName)
            {
            // The property is used only if it is an array; a property of another type, or a null
            // instance, ends in null just like an empty array.
            IECArrayValue array = null == instance ? null : instance.GetPropertyValue (arrayName) as IECArrayValue;
            if (null == array || 0 == array.Count)
                return null;
            // Only the first array entry counts. Its "Value" member holds the setting, and a
            // missing or null member is returned as null so callers keep their current value.
            IECPropertyValue value = ((IECStructValue)array[0])["Value"];
            return (null == value || value.IsNull) ? null : value;
            }

        private static string FirstArrayString (IECInstance instance, string arrayName)
            {
            IECPropertyValue value = FirstArrayValue (instance, arrayName);
            if (null == value)
                return null;
            // Colours are stored as ElementColor values, so they become their index as text, for
            // example index 3 gives "3", which callers then parse with int.TryParse; other values
            // use their string form.
            ElementColor color = value.NativeValue as ElementColor;
            return null != color ? color.Index.ToString () : value.StringValue;
            }

        public static string GetActiveLevelName ()
            {
            return Settings.LevelName;
            }

        /// <summary>Makes the template's first level, colour, weight and line style the active settings.</summary>
        protected virtual void ActivateStoredElementParams (IECInstance elementParams)
            {
            string level = FirstArrayString (elementParams, "Levels");
            if (null != level)
                Settings.LevelName = level;
            // int.TryParse fails on null or non-numeric text, so an absent or unparsable colour or
            // weight leaves the active setting unchanged, while level and line style are set from
            // any non-null string.
            if (int.TryParse (FirstArrayString (elementParams, "Colors"), out int color))
                Settings.ActiveColor = color;
            if (int.TryParse (FirstArrayString (elementParams, "Weights"), out int weight))
                Settings.LineWeight = weight;
            string style = FirstArrayString (elementParams, "LineStyles");
            if (null != style)
                Settings.LineStyleName = style;
            }

        /// <summary>Sets (or, adding, appends) the style value of the class's instance in the list.</summary>
        private int ModifyStyleValue (ECInstanceList ecList, string className, IStyleDefinitionListProvider styleDefinitionListProvider, string valueString, bool addValue)
            {
            // ERROR comes back when the list has no instance of the class or its "TextStyles"
            // property is not an array; the text goes into the "Value" member of the chosen entry.
            IECInstance ecInstance = ecList.GetInstanceByClassName (className);
            if (null == ecInstance)
                return ERROR;
            IECArrayValue array = ecInstance.GetPropertyValue ("TextStyles") as IECArrayValue;
            if (null == array)
                return ERROR;
            int index = (addValue || 0 == array.Count) ? array.Count : 0;
            ((IECStructValue)array[index])["Value"].StringValue = valueString;
            return SUCCESS;
            }

        private static int GetMaterialNameAndPaletteFromTemplateInstance (ref string material, ref string palette, IECInstance templateInstance)
            {
            // Only the first Materials entry is read: its "Value" is the material name and its
            // "Type" the palette. The palette may come back null, but a null name makes the result
            // ERROR.
            IECArrayValue materials = templateInstance.GetPropertyValue ("Materials") as IECArrayValue;
            if (null == materials || 0 == materials.Count)
                return ERROR;
            IECStructValue materialStruct = (IECStructValue)materials[0];
            material = materialStruct["Value"]?.StringValue;
            palette = materialStruct["Type"]?.StringValue;
            return null == material ? ERROR : SUCCESS;
            }

        /// <summary>The item-type libraries (schemas) stored in the file; from the node's file when given.</summary>
        private static unsafe IList<IECSchema> GetItemTypeLibrariesFromFile (ECXDataTreeNode dataTreeNode, string fileName, bool importIntoNodeFile)
            {
            // With a node and no import, the schemas come from the node's own file and fileName is
            // ignored; otherwise a missing or empty file name gives an empty list rather than
            // null.
            if (null != dataTreeNode && !importIntoNodeFile)
                return ECXDataTreeNode.GetStoredSchemas (dataTreeNode.DgnFileP);
            if (string.IsNullOrEmpty (fileName) || !System.IO.File.Exists (fileName))
                return new List<IECSchema> ();
            IList<IECSchema> libraries = ECXDataTreeNode.GetStoredSchemas (Mdl.mdlDgnFileObj_open (fileName));
            // When importing, each schema read from the other file is checked and imported into
            // the node's file; without a node the schemas are only returned.
            if (importIntoNodeFile && null != dataTreeNode)
                foreach (IECSchema library in libraries)
                    ECXDataTreeNode.CheckAndImportSchema (dataTreeNode.DgnFileP, library);
            return libraries;
            }

        private static unsafe msElementDescr* DescrOf (EditElemHandle* elemHandle)
            {
            return (null == elemHandle) ? null : elemHandle->descr;
            }

        /// <summary>Writes the template's values into the element (those changed from the original list only, when
        /// given); when the element must refer to the template, others are left alone. True when the element changed.</summary>
        private unsafe bool ProcessApplyElementParamsToSingleHandle (EditElemHandle* elemHandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            // False means nothing was written: a null handle or descriptor, a null template, or a
            // template without an instance of this extender's class.
            msElementDescr* element = DescrOf (elemHandle);
            IECInstance instance = null == templateToApply ? null : templateToApply.GetECInstanceByClassName (ClassName);
            if (null == element || null == instance)
                return false;
            // When a matching reference is required, an element whose template reference differs
            // from the template's element ID is skipped untouched.
            if (mustReferenceMatchingTemplate &&
                TemplateReferenceAttributes.GetTemplateReference ((IntPtr)elemHandle->ElementRef) != templateToApply.ElementID)
                return false;

            IECInstance original = null == originalECInstanceList ? null : originalECInstanceList.GetInstanceByClassName (ClassName);
            Mdl.mdlElmdscr_getSymbology (element, out string level, out int color, out int weight, out int style);
            // The symbology is joined into text before and after, such as "A|3|0|0" against
            // "A|5|0|0". The result is therefore true only when some value really changed, even
            // though the descriptor is written either way.
            string before = string.Join ("|", level, color, weight, style);
            // ChangedValue yields null for a value the original list already held, and null keeps
            // the element's current value. For example, with colour 3 and template colour 5,
            // colour becomes 5 unless the original list also has colour 5.
            level = ChangedValue (instance, original, "Levels") ?? level;
            if (int.TryParse (ChangedValue (instance, original, "Colors"), out int value))
                color = value;
            if (int.TryParse (ChangedValue (instance, original, "Weights"), out value))
                weight = value;
            if (int.TryParse (ChangedValue (instance, original, "LineStyles"), out value))
                style = value;
            Mdl.mdlElmdscr_setSymbology (element, level, color, weight, style);
            return before != string.Join ("|", level, color, weight, style);
            }

        private static string ChangedValue (IECInstance instance, IECInstance original, string arrayName)
            {
            string value = FirstArrayString (instance, arrayName);
            // Without an original instance every template value counts as changed; with one, a
            // value equal to the original's first entry, including both being null, gives null.
            return (null != original && value == FirstArrayString (original, arrayName)) ? null : value;
            }

        /// <summary>Applies the template to the components of the element (record property parent=ID).</summary>
        private unsafe bool ApplyElementParamsToChildren (EditElemHandle* elemHandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            Bentley.IElementRef* element = (null == elemHandle) ? null : elemHandle->ElementRef;
            if (null == element)
                return false;
            bool changed = false;
            // Every element ref of the element's file is scanned, so the cost grows with the
            // file's size; only refs whose "parent" property equals this element's ID as text are
            // treated as children.
            foreach (IntPtr child in Mdl.dgnFileObj_getElementRefs (Mdl.elementRef_getDgnFileObj (element)))
                {
                if (!Mdl.elementRef_getProperties ((Bentley.IElementRef*)child).TryGetValue ("parent", out string parentId) || parentId != element->ElementId.ToString ())
                    continue;
                EditElemHandle childHandle = new EditElemHandle ((Bentley.IElementRef*)child, null);
                // Children are written with the reference check off, and the result is true when
                // any one child changed; the parent element itself is not written here.
                if (ProcessApplyElementParamsToSingleHandle (&childHandle, templateToApply, originalECInstanceList, false))
                    changed = true;
                }
            return changed;
            }

        /// <summary>Links the template's material to the element (record property material=NAME[|PALETTE]).</summary>
        public static unsafe bool AttachMaterialLinkages (EditElemHandle* elemHandle, ECXDataTreeNode templateDataNode)
            {
            msElementDescr* element = DescrOf (elemHandle);
            IECInstance instance = (null == templateDataNode) ? null : templateDataNode.GetECInstanceByClassName (BaseClassName);
            string material = null, palette = null;
            // Nothing is written unless the descriptor, the base-class instance and a material
            // name are all present.
            if (null == element || null == instance || SUCCESS != GetMaterialNameAndPaletteFromTemplateInstance (ref material, ref palette, instance))
                return false;
            // The "material" property holds the name alone, or name and palette joined by "|"; for
            // example Oak and Wood give "Oak|Wood".
            Mdl.mdlElmdscr_getProperties (element)["material"] = string.IsNullOrEmpty (palette) ? material : material + "|" + palette;
            return true;
            }

        private static unsafe bool IsElementFilled (SymbologyReporter* reporter)
            {
            // A null reporter reads as not filled, and GetElementFillMode likewise gives 0 for it.
            return null != reporter && 0 != reporter->isFilled;
            }

        private static unsafe int GetElementFillMode (SymbologyReporter* reporter)
            {
            return null == reporter ? 0 : reporter->fillMode;
            }

        /// <summary>Whether the element's level, colour, weight or line style differ from the template's; the
        /// differences are listed (as the standards report's rows) when a text is asked for. They are fixable.</summary>
        public virtual unsafe bool CompareElementData (ElemHandle* graphicElement, ECXDataTreeNode templateNode, ref string differenceXmlText, string checkTypes, out bool fixableError)
            {
            fixableError = false;
            IDictionary<string, string> element = (null == graphicElement) ? null : Mdl.elementRef_getProperties (graphicElement->elemRef);
            IECInstance instance = (null == templateNode) ? null : templateNode.GetECInstanceByClassName (s_className);
            // With no element properties or no template instance the result is false and
            // fixableError stays false.
            if (null == element || null == instance)
                return false;

            // Element values are compared as text with the template's first entries, so element
            // colour 3 matches a stored ElementColor of index 3 through FirstArrayString's "3".
            Mdl.elementRef_getSymbology (graphicElement->elemRef, out string level, out int color, out int weight, out int style);
            bool differenceFound = false;
            CompareElementValue (ref differenceXmlText, ref differenceFound, checkTypes, "BaseElementParams_Level", "SCPROPERTY_Level", level, FirstArrayString (instance, "Levels"));
            CompareElementValue (ref differenceXmlText, ref differenceFound, checkTypes, "BaseElementParams_Color", "SCPROPERTY_Color", color.ToString (), FirstArrayString (instance, "Colors"));
            CompareElementValue (ref differenceXmlText, ref differenceFound, checkTypes, "BaseElementParams_Weight", "SCPROPERTY_Weight", weight.ToString (), FirstArrayString (instance, "Weights"));
            CompareElementValue (ref differenceXmlText, ref differenceFound, checkTypes, "BaseElementParams_LineStyle", "SCPROPERTY_LineStyle", style.ToString (), FirstArrayString (instance, "LineStyles"));
            // Every difference found counts as fixable, so fixableError matches the return value.
            fixableError = differenceFound;
            return differenceFound;
            }

        private void CompareElementValue (ref string differenceXmlText, ref bool differenceFound, string checkTypes, string checkType, string descriptionKey, string elementValue, string templateValue)
            {
            // A setting the template leaves empty is never a difference.
            if (null == templateValue || templateValue == elementValue)
                return;
            // A null checkTypes checks everything. Otherwise the check type followed by "|" must
            // occur in it; for example "BaseElementParams_Color|BaseElementParams_Weight|" checks
            // colour and weight only.
            if (null != checkTypes && -1 == checkTypes.IndexOf (checkType + "|"))
                return;
            differenceFound = true;
            // With a null text the difference is only flagged; with a text, one error entry per
            // difference is appended.
            if (null != differenceXmlText)
                differenceXmlText += GenerateElementErrorString (elementValue, templateValue, checkType, GetString (descriptionKey));
            }
    }
}

namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseElementParamsExtender
    {
        /// <summary>Fills the pattern parameters from the template's first pattern cell, scale, angles and deltas
        /// (deltas in master units, scaled to the model by uorFactor); SUCCESS when the template has a pattern.</summary>
        unsafe public static int GetPatternParamsFromInstance (patternParams* patternParams, IECInstance localInstance, double uorFactor, Bentley.Ustn.DgnModelRef* modelRef)
            {
            // Cell, scale, angles and deltas are each optional. The result is SUCCESS when at
            // least one was found and filled in, and fields for missing parts keep what the caller
            // set.
            if (null == patternParams || null == localInstance)
                return ERROR;
            bool found = false;
            string cell = FirstArrayString (localInstance, "PatternCells");
            if (!string.IsNullOrEmpty (cell))
                {
                // The cell name is copied to unmanaged memory by Marshal.StringToHGlobalUni and is
                // not freed here, so whoever reads patternParams owns that memory and must release
                // it with Marshal.FreeHGlobal.
                patternParams->cellName = (char*)System.Runtime.InteropServices.Marshal.StringToHGlobalUni (cell);
                found = true;
                }
            IECPropertyValue scale = FirstArrayValue (localInstance, "PatternScales");
            if (null != scale)
                {
                // The scale is stored as given, without uorFactor.
                patternParams->scale = scale.DoubleValue;
                found = true;
                }
            IECStructValue angles = FirstArrayStruct (localInstance, "PatternAngles");
            if (null != angles)
                {
                patternParams->angle1 = angles["Angle1"].IsNull ? 0 : angles["Angle1"].DoubleValue;
                patternParams->angle2 = angles["Angle2"].IsNull ? 0 : angles["Angle2"].DoubleValue;
                found = true;
                }
            IECStructValue deltas = FirstArrayStruct (localInstance, "PatternDeltas");
            if (null != deltas)
                {
                // Deltas are turned from master units into model units; for example X 0.5 with
                // uorFactor 10000 gives space1 5000, and a null delta gives 0.
                patternParams->space1 = (deltas["X"].IsNull ? 0 : deltas["X"].DoubleValue) * uorFactor;
                patternParams->space2 = (deltas["Y"].IsNull ? 0 : deltas["Y"].DoubleValue) * uorFactor;
                found = true;
                }
            return found ? SUCCESS : ERROR;
            }

        private static IECStructValue FirstArrayStruct (IECInstance instance, string arrayName)
            {
            // Unlike FirstArrayValue, this does not accept a null instance; an empty array, or a
            // first entry that is not a struct, gives null.
            IECArrayValue array = instance.GetPropertyValue (arrayName) as IECArrayValue;
            return (null == array || 0 == array.Count) ? null : array[0] as IECStructValue;
            }
    }
}
