/*
 * Supplies the Ustn_ElementParams behaviour of element templates: it seeds a new leaf template
 * node with default symbology taken from the active settings, compares a local node's
 * element-params instance with a DGN library node's one for standards checking, applies template
 * data to element handles, and builds a context menu for adding properties. CompareInstanceData
 * and GetCheckTypes use the same set of BaseElementParams_* check tags. The first runs a compare
 * only when its tag followed by a pipe appears in the checkTypes string. The second lists those
 * tags with localized descriptions. Applying symbology goes through
 * ProcessApplyElementParamsToSingleHandle, and children are handled by a separate pass. The nested
 * ElementParamsMenuProvider builds an Add menu tree whose entries all carry the same extender
 * reference.
 */
using System;
using Bentley.PowerPlatform;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Templates.Support;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.Element;
using Bentley.MicroStation;
using Bentley.ECObjects.UI;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Bentley.MicroStation.Templates.Support
    {
    public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
        {
        /// <summary>
        /// Class name looked up on both nodes in CompareInstanceData; if either node has no
        /// instance of this class, the compare reports no difference.
        /// </summary>
        private static string s_className = "Ustn_ElementParams";
        private static string s_itemTypeSelectorOptInCAClass = "ItemTypeSelectorOptIn";
        private static double s_minScaleValue = 1e-7;

        /// <summary>
        /// Only nodes with AllowChildren false get an instance, so container nodes are left
        /// untouched here. The instance is created from the schema class named by ClassName and
        /// seeded with the active level, color, weight and line style before it is added to the
        /// node's list. A fresh template therefore starts with the current symbology.
        /// </summary>
        public virtual void CreateNewInstanceData (ECXDataTreeNode newTemplateInstance)
            {

            // NOTE -- ListAsset file and Input File nodes and Division or Choice nodes DO NOT support data instances
            // NOTE -- the node will attempt to pickup data from descendants if it is not capable

            if (!newTemplateInstance.AllowChildren)
                {
                // Fill in default symbology
                IECInstance instance;
                // If CreateInstance returns null, nothing is added and the node stays without an
                // instance; no error is raised.
                if (null != (instance = ((ECClass)m_schema.GetClass (ClassName)).CreateInstance ()))
                    {
                    // Read once and wrapped in an ElementColor with ColorSupport.All, so the
                    // default color goes through the native-value setter rather than being stored
                    // as text.
                    int activeColor = Settings.ActiveColor;

                    // Each default targets the "Value" member of the named property; level and
                    // line style are stored by their names, not by numeric ids.
                    AddDefaultPropertyValue (instance, "Levels", "Value",       Settings.LevelName);
                    AddDefaultNativePropertyValue (instance, "Colors", "Value", new ElementColor (ColorSupport.All, activeColor));
                    // Weight is converted to text with ToString, unlike color, which is passed as
                    // a native value.
                    AddDefaultPropertyValue (instance, "Weights", "Value",      Settings.LineWeight.ToString());
                    AddDefaultPropertyValue (instance, "LineStyles", "Value",   Settings.LineStyleName);

                    // Added only after every default has been set, so the node's list receives the
                    // instance fully seeded.
                    newTemplateInstance.ECInstanceList.Add (instance);
                    }
                }
            }

        /// <summary>
        /// Marshalled as a one-byte bool for native callers. Returns true only when both nodes and
        /// both Ustn_ElementParams instances exist and at least one selected compare sets
        /// differenceFound. differenceXmlText, fixableError and differenceFound are passed by
        /// reference to each helper, so every selected compare can update them in turn. A null
        /// checkTypes runs every compare. Otherwise a group runs only if its tag plus a trailing
        /// pipe occurs in the string: "BaseElementParams_Level|BaseElementParams_Color|" runs just
        /// Level and Color. The pipe stops "BaseElementParams_LineStyleParams|" from also selecting
        /// the LineStyle compare.
        /// </summary>
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool CompareInstanceData (ECXDataTreeNode localNode, ECXDataTreeNode dgnlibNode, ref string differenceXmlText, string checkTypes, out bool fixableError)
            {
            // dgnLibInstance is assigned inside the combined condition below, and only when the
            // local lookup succeeds, because && stops after a null local instance.
            IECInstance dgnLibInstance;
            IECInstance localInstance;
            // NOTE -- ListAsset file and Input File nodes and Division or Choice nodes DO NOT support data instances
            // NOTE -- the node will attempt to pickup data from descendants if it is not capable

            bool differenceFound = false;
            // Set before any check because an out parameter must be assigned on every return path,
            // including the early return of false.
            fixableError = false;
            // If either node is null, the whole block is skipped and the method falls through to
            // return false.
            if (null != localNode && null != dgnlibNode)
                {
                // Raw pointer to the first loaded cache of the local node's file, which is why the
                // method is unsafe. It is fetched even when the instance lookups below fail.
                DgnCache* pCache = DgnFile.dgnFileObj_getFirstLoadedCache(localNode.DgnFileP);

                // Ratio of units of resolution per master unit to units per meter; for example,
                // 10000 per master and 1000 per meter give 10. It goes only to the line style
                // params, text override and pattern delta compares, which are the helpers here
                // that take a scale argument.
                double scale = DgnCache.dgnCache_getUorPerMaster (pCache) / DgnCache.dgnCache_getUorPerMeter (pCache);

                // ignore unique instances
                if (null != (localInstance = localNode.GetECInstanceByClassName(s_className))  &&  null != (dgnLibInstance = dgnlibNode.GetECInstanceByClassName (s_className)))
                    {

                    // Level
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Level|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Levels", "BaseElementParams_Level", GetString ("SCPROPERTY_Level"));

                    // Color
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Color|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Colors", "BaseElementParams_Color", GetString ("SCPROPERTY_Color"));
                    // LineStyle
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_LineStyle|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "LineStyles", "BaseElementParams_LineStyle", GetString ("SCPROPERTY_LineStyle"));

                    // LineStyleParams
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_LineStyleParams|"))
                        ProcessLineStyleParamCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "BaseElementParams_LineStyleParams", scale);
                    // Weights
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Weight|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Weights", "BaseElementParams_Weight", GetString ("SCPROPERTY_Weight"));

                    // Class
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Class|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "ElementClasses", "BaseElementParams_Class", GetString ("SCPROPERTY_Class"));
                    // Priority
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Priority|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Priorities", "BaseElementParams_Priority", GetString ("SCPROPERTY_Priority"));

                    // Transparency
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Transparency|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Transparencies", "BaseElementParams_Transparency", GetString ("SCPROPERTY_Transparency"));
                    // Material
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_Material|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Materials", "BaseElementParams_Material", GetString ("SCPROPERTY_Material"));
                    // Text Style
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_TextStyleName|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "TextStyles", "BaseElementParams_TextStyleName", GetString ("SCPROPERTY_TextStyle"));
                    // Text Overrides
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_TextOverrides|"))
                        ProcessTextOverrideStructureCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, scale);

                    // Cell Name
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_CellName|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "CellNames", "BaseElementParams_CellName", GetString ("SCPROPERTY_CellName"));
                    // Cell Scale
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_CellScale|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "Scales", "BaseElementParams_CellScale", GetString ("SCPROPERTY_CellScale"));
                    // Active Point
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_ActivePoint|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "ActivePoints", "BaseElementParams_ActivePoint", GetString ("SCPROPERTY_ActivePoint"));

                    // Area Mode
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_AreaMode|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "AreaModes", "BaseElementParams_AreaMode", GetString ("SCPROPERTY_AreaMode"));
                    // Fill Type
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_FillType|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "FillTypes", "BaseElementParams_FillType", GetString ("SCPROPERTY_FillType"));
                    // Fill Color
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_FillColor|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "FillColors", "BaseElementParams_FillColor", GetString ("SCPROPERTY_FillColor"));

                    // Pattern Params
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_PatternParams|"))
                        {
                        // All seven pattern compares report under the single tag
                        // BaseElementParams_PatternParams and differ only in their localized
                        // property labels. They run one after another, and each can set
                        // differenceFound on its own, so a mismatch in one does not stop the rest.
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "PatternCells", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_AreaPatternCell"));
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "PatternScales", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_AreaPatternScale"));
                        // AreaPatternAngles goes through ProcessAngleValueCompare, while
                        // PatternAngles below uses ProcessPatternAnglesValueCompare, so the two
                        // angle properties are handled by different helpers.
                        ProcessAngleValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "AreaPatternAngles", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_AreaPatternAngles"));
                        // Both delta properties receive the scale computed above; the other
                        // pattern compares do not.
                        ProcessPatternDeltaValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "AreaPatternDeltas", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_AreaPatternDeltas"), scale);
                        ProcessPatternAnglesValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "PatternAngles", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_PatternAngles"));
                        ProcessPatternDeltaValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "PatternDeltas", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_PatternDeltas"), scale);
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "PatternIsAnnotationArray", "BaseElementParams_PatternParams", GetString ("SCPROPERTY_AreaPatternIsAnnotation"));
                        }

                    // Dimension Style
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_DimensionStyleName|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "DimensionStyles", "BaseElementParams_DimensionStyleName", GetString ("SCPROPERTY_DimensionStyle"));

                    // Detail Symbol Style
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_DetailSymbolStylePath|"))
                        {
                        // Five style properties share the tag
                        // BaseElementParams_DetailSymbolStylePath, and all of them are plain value
                        // compares.
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "TitleTextStyles", "BaseElementParams_DetailSymbolStylePath", GetString ("SCPROPERTY_TitleTextStyles"));
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "DrawingTitleStyles", "BaseElementParams_DetailSymbolStylePath", GetString ("SCPROPERTY_DrawingTitleStyles"));
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "DetailCalloutStyles", "BaseElementParams_DetailSymbolStylePath", GetString ("SCPROPERTY_DetailCalloutStyles"));
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "ElevationCalloutStyles", "BaseElementParams_DetailSymbolStylePath", GetString ("SCPROPERTY_ElevationCalloutStyles"));
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "SectionCalloutStyles", "BaseElementParams_DetailSymbolStylePath", GetString ("SCPROPERTY_SectionCalloutStyles"));
                        }

                    // Mline Style
                    if (checkTypes == null  || -1 != checkTypes.IndexOf ("BaseElementParams_MlineStyleName|"))
                        ProcessValueCompare (ref differenceXmlText, ref fixableError, ref differenceFound, localInstance, dgnLibInstance, "MlineStyles", "BaseElementParams_MlineStyleName", GetString ("SCPROPERTY_MlineStyle"));


                    // Reached only when both instances were found. A non-null checkTypes that
                    // names none of the tags, such as an empty string, runs no compare and returns
                    // false here.
                    return differenceFound;
                    }
                }

            // A missing node or a missing instance on either side counts as no difference, and
            // fixableError stays false.
            return false;
            }

        // Primary method for applying symbology 
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool ApplySymbologyToElement (EditElemHandle* graphicElemHandle, ECXDataTreeNode templateDataNode)
            {
            // Passes no original instance list and false for mustReferenceMatchingTemplate, and
            // applies only to this handle; there is no child pass here.
            return ProcessApplyElementParamsToSingleHandle (graphicElemHandle, templateDataNode, null, false);
            }

        // Attaches the material linkages required by the template
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool AttachRequiredElementLinkages (EditElemHandle* element, ECXDataTreeNode templateDataNode)
            {
            // Hands the same element handle and template node straight to AttachMaterialLinkages
            // and returns its result.
            return AttachMaterialLinkages (element, templateDataNode);
            }

        // This is used for ProcessApplyElementParamsForModel only
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool ProcessApplyElementParamsToHandle (EditElemHandle* ehandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, [MarshalAs (UnmanagedType.U1)] bool mustReferenceMatchingTemplate)
            {
            // apply to top level element
            bool ElementsWereChanged = ProcessApplyElementParamsToSingleHandle (ehandle, templateToApply, originalECInstanceList, mustReferenceMatchingTemplate);

            // Apply to children
            if (ApplyElementParamsToChildren (ehandle, templateToApply, originalECInstanceList, true))
                ElementsWereChanged = true;

            // True if either the top-level pass or the child pass changed something. The child
            // pass runs whatever the first result was, because it is a separate statement and not
            // a short-circuit OR. It is called with true as its last argument.
            return ElementsWereChanged;
            }

        // Initial entry point forApplyElementParams only, do not use for children
        // This version does not attach linkages
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool ApplyElementParams (EditElemHandle* elemHandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, [MarshalAs (UnmanagedType.U1)] bool mustReferenceMatchingTemplate)
            {
            // Unlike ProcessApplyElementParamsToHandle, this forwards the caller's arguments
            // unchanged to ProcessApplyElementParams and adds no child pass of its own.
            return ProcessApplyElementParams (elemHandle, templateToApply, originalECInstanceList, mustReferenceMatchingTemplate);
            }

        /// <summary>
        /// Builds one string of sibling Check elements, one per tag. Each element carries the
        /// invariant type tag and a description read from the resource key "CHECK_" followed by
        /// that tag. There is no enclosing root element, so the result is a bare sequence of
        /// elements.
        /// </summary>
        public virtual string GetCheckTypes()
            {
            // Annotation Check Type tags should use only invariant characters. See PatternSymbologyExtender.cs.

            string operationCheckTypes = String.Empty;

            // Level
            String localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Level");
            // Each step feeds the accumulated text back in as {0}, so the string grows by one
            // element per group. After this line it holds just the Level element, and after the
            // next it holds Level followed by Color.
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Level", localizedString);

            // Color
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Color");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Color", localizedString);

            // LineStyle
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_LineStyle");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_LineStyle", localizedString);

            // Weights
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Weight");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Weight", localizedString);

            // Class
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Class");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Class", localizedString);
            // Priority
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Priority");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Priority", localizedString);
            // Transparency
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Transparency");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Transparency", localizedString);

            // LineStyleParams
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_LineStyleParams");
            // Listed after Transparency here, although CompareInstanceData checks it right after
            // LineStyle. The order only affects this listing, because compares are selected by
            // substring search, not by position.
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_LineStyleParams", localizedString);

            // Material
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_Material");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_Material", localizedString);

            // Text Style
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_TextStyleName");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_TextStyleName", localizedString);
            // Text Overrides
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_TextOverrides");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_TextOverrides", localizedString);

            // Cell Name
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_CellName");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_CellName", localizedString);
            // Cell Scale
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_CellScale");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_CellScale", localizedString);
            // Active Point
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_ActivePoint");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_ActivePoint", localizedString);

            // Area Mode
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_AreaMode");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_AreaMode", localizedString);
            // Fill Type
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_FillType");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_FillType", localizedString);
            // Fill Color
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_FillColor");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_FillColor", localizedString);

            // Pattern Params
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_PatternParams");
            // One entry covers all seven pattern property compares, which share this tag.
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_PatternParams", localizedString);

            // Dimension Style
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_DimensionStyleName");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_DimensionStyleName", localizedString);

            // Mline Style
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_MlineStyleName");
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_MlineStyleName", localizedString);

            // Detail Symbol Style
            localizedString = TemplateExtensionManager.GetLocalizedString ("CHECK_BaseElementParams_DetailSymbolStylePath");
            // Detail symbol style is listed last, after Mline style, which is the reverse of the
            // compare order.
            operationCheckTypes = String.Format ("{0}<Check type=\"{1}\" description=\"{2}\"/>", operationCheckTypes, "BaseElementParams_DetailSymbolStylePath", localizedString);

            // Never null: the seed is String.Empty, and String.Format always returns a string.
            return operationCheckTypes;
            }

        //---------------------------------------------------------------  CopyNonNullValues  ---------------------
        //  Copies each of the source instance's property values into the target instance, ignoring any null values or read only values.

        internal static void CopyNonNullValues (IECInstance sourceInstance, IECInstance targetInstance)
            {

            // If either argument is null, the call does nothing.
            if (null != sourceInstance && null != targetInstance)
                {
                // Names are collected first so that one CopyInstanceData call copies only the
                // chosen properties.
                List<string> nonNullPropertyList = new List<string>();

                // Compile a list of properties that are not null
                foreach (IECProperty property in sourceInstance.ClassDefinition)
                    {
                    // Looked up by name on the source; a property with no value object is skipped.
                    IECPropertyValue propertyValue = sourceInstance.GetPropertyValue (property.Name);

                    // Read-only values and null values are both left out of the list given to
                    // CopyInstanceData.
                    if (null != propertyValue && !propertyValue.IsReadOnly && !propertyValue.IsNull)
                        nonNullPropertyList.Add (property.Name);
                    }

                // Copy from source to target
                if (nonNullPropertyList.Count > 0)
                    ECInstanceHelper.CopyInstanceData (sourceInstance, targetInstance, nonNullPropertyList);
                }
            }


//-----------------------------------------------------------------  ElementParamsMenuProvider  ---------------------
/// <summary>
/// This class provides specialized context menu entries for all properties in the lib file on the schematree control.
/// </summary>

    internal partial class ElementParamsMenuProvider : IECContextMenuProvider
        {
        /// <summary>
        /// The same reference is passed into every ElementParamsMenuEntry this provider builds.
        /// </summary>
        BaseElementParamsExtender m_extender;


        /// <summary>
        /// Resolves a resource key through TemplateExtensionManager, the same lookup GetCheckTypes
        /// uses for its descriptions.
        /// </summary>
        private string GetString (string key)
            {
            return TemplateExtensionManager.GetLocalizedString (key);
            }



        /// <summary>
        /// Decides whether the Add entry for one text override is enabled. It returns false when
        /// the category is disabled or when the struct already holds a non-null value at
        /// accessString, and true otherwise. A null struct, or a missing or null member, counts as
        /// absent, so the entry is offered.
        /// </summary>
        [return: MarshalAs (UnmanagedType.U1)]
        private bool EnabledTextOverride (IECStructValue valueStruct, string accessString, [MarshalAs (UnmanagedType.U1)] bool enableEntries)
            {
            // don't enable if category is not enabled
            if (!enableEntries)
                return false;

            // don't enable if currently present
            if (null != valueStruct)
                {
                IECPropertyValue valueProperty = valueStruct.GetPropertyValue (accessString);
                if (null != valueProperty  &&  !valueProperty.IsNull)
                    return false;
                }

            // If here then enabled if no property value or null
            return true;
            }

        /// <summary>
        /// Adds the actual menu entries
        /// </summary>

        private void AddMenuEntry (ContextMenuEntryArray menuEntries, string name, string include, string entryKey, int priority, bool enabled, bool breakBefore, bool breakAfter, IECContextMenuEntry parent, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control)
            {
            // Submenu items will only accept submenus with a tag which is the same, or which is the same up to an underscore
            if (null == name  ||  name.Equals (include)  ||  include.StartsWith (String.Format ("{0}_", name)))
                {
                // Reached only when name is null, equals include, or is a prefix of include
                // followed by an underscore. For example, name "Text" admits "Text" and
                // "Text_Font" but not "TextStyles"; any other include adds nothing.
                string format;

                // A child entry shows just its localized label. An entry without a parent takes
                // its text from MENU_AddFormatString, with the add word and the label filled in as
                // its two arguments.
                if (null != parent)
                    format = GetString (entryKey);
                else
                    format = String.Format (GetString ("MENU_AddFormatString"), GetString ("MENU_AddString"), GetString (entryKey));

                // Each entry gets the provider's extender and the grid control, along with the
                // property value and descriptor it acts on.
                menuEntries.Add (new ElementParamsMenuEntry (include, format, priority, enabled, breakBefore, breakAfter, parent, firstValue, propDescr, control, m_extender)); 
                }
            }

        /// <summary>
        /// Builds the whole Add tree: one root entry, then category parents and single entries, all
        /// parented to it. Priorities drop by about 1000 per group starting from 100999, so each
        /// group has its own band. Category parents are always enabled and carry no property value
        /// or descriptor, while leaf entries use enableEntries. Each category's items come from its
        /// own helper, which receives the parent's priority.
        /// </summary>
        private void AddAllMenuItems (ContextMenuEntryArray menuEntries, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries)
            {
            // The root entry has no parent, so it is the top of the tree that every following
            // entry hangs from.
            IECContextMenuEntry parent = new ElementParamsMenuEntry ("Add", GetString ("MENU_Add"), 100999, true, false, false, null, null, null, control, m_extender);

            menuEntries.Add (parent);

            ElementParamsMenuEntry parentEntry;

            // General category. The null second argument and the parent's priority are passed to
            // the helper in the same way for each category below.
            parentEntry = new ElementParamsMenuEntry ("General", GetString ("MENU_General"), 99999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            AddMenuItemsForGeneralCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 99999);

            parentEntry = new ElementParamsMenuEntry ("Linear", GetString ("MENU_Linear"), 98999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            AddMenuItemsForLinearCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 98999);

            parentEntry = new ElementParamsMenuEntry ("Text", GetString ("MENU_Text"), 97999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            AddMenuItemsForTextCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 97999);

            parentEntry = new ElementParamsMenuEntry ("Cell", GetString ("MENU_Cell"), 96999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            AddMenuItemsForCellCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 96999);

            parentEntry = new ElementParamsMenuEntry ("Point", GetString ("MENU_Point"), 95999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            AddMenuItemsForPointCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 95999);

            parentEntry = new ElementParamsMenuEntry ("Pattern", GetString ("MENU_Pattern"), 94999, true, false, false, parent, null, null, control, m_extender);
            menuEntries.Add (parentEntry);
            // Pattern is the only category helper given an extra trailing argument, here false.
            AddMenuItemsForPatternCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 94999, false);

            // Mline and dimension styles are single entries directly under Add rather than
            // categories; the Mline entry starts a separator through breakBefore.
            menuEntries.Add (new ElementParamsMenuEntry ("MlineStyles", GetString ("MENU_Mline_Style"), 93999, enableEntries, true, false, parent, firstValue, propDescr, control, m_extender));

            menuEntries.Add (new ElementParamsMenuEntry ("DimensionStyles", GetString ("MENU_Dimension_Style"), 92999, enableEntries, false, false, parent, firstValue, propDescr, control, m_extender));

            // Detail symbol style dialog does not use check enabled status, always allowed
            parentEntry = new ElementParamsMenuEntry ("DetailSymbolStyles", GetString ("Title_DefineDetailSymbolProperties"), 92899, true, false, false, parent, null, null, control, m_extender);
            // The detail symbol parent's priority of 92899 places it between dimension style
            // (92999) and material (91999). Its label comes from a dialog title resource, not a
            // MENU_ key.
            menuEntries.Add (parentEntry);
            AddMenuItemsForDetailSymbolStylesCategory (menuEntries, null, parentEntry, firstValue, propDescr, control, enableEntries, 92899);

            // Only visible if material aspect id is turned on
            if (FeatureAspects.IsAllowed (AspectID.PPLUS_q1_2008_06))
                menuEntries.Add (new ElementParamsMenuEntry ("Materials", GetString ("MENU_Material"), 91999, enableEntries, true, false, parent, firstValue, propDescr, control, m_extender));


            // The Item entry appears only when the _USTN_TEMPLATES_ALLOW_ITEMS configuration
            // variable is defined. Its value is not read, so any definition turns the entry on.
            if (Bentley.Internal.MicroStation.Environment.IsVariableDefined ("_USTN_TEMPLATES_ALLOW_ITEMS"))
                {
                // Item editor
                string localizedString = TemplateExtensionManager.GetLocalizedString ("MENU_Item");
                // This has the lowest priority in the menu and, like Mline and Material, is
                // preceded by a separator.
                menuEntries.Add (new ElementParamsMenuEntry ("Item", localizedString, 90999, enableEntries, true, false, parent, firstValue, propDescr, control, m_extender));
                }
            }
        }
        } // end -- Class BaseElementParamsExtender
    } // end -- Namespace
