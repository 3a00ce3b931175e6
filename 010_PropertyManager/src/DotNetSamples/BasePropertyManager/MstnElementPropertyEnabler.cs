/*
 * Exposes a MicroStation element's line style parameters and its annotation links as lightweight
 * EC properties. The getter and setter delegates receive the element as instanceData and a
 * PropertyIndex as propertyData. They read element.LineStyleParams, change individual flags or
 * fields, and assign the params back to the element. IsLineStyleNullDelegate decides which
 * properties exist for the current element and mode. LineStyleParamsStruct builds the property
 * class once, caches it in m_lineStyleParamsStruct, and wires all delegates to it. The static
 * annotation-link helpers resolve an Element or NamedGroup to its element reference and walk the
 * DesignLinks annotation tree to count, name or expand its top-level links.
 */
using System;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;

using Bentley.MicroStation;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.MicroStation.Templates;

using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;

using Bentley.DesignLinks;

namespace Bentley.Properties
{
    using NamedGroup = Bentley.Internal.MicroStation.Elements.NamedGroup;

    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {
        #region linestyle parameters handling

        /// <summary>
        /// Setter for every double-valued line style property. It reads element.LineStyleParams,
        /// changes the field selected by the PropertyIndex in propertyData, and assigns the params
        /// back to the element at the end. A non-Element instance is ignored.
        /// </summary>
        void SetLineStyleDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
            Element element = instanceData as Element;

            if (null != element)
            {
                PropertyIndex propIndex = (PropertyIndex)propertyData;
                // Only the LSScale case uses enable: any nonzero value, e.g. 2.5, turns the SCALE
                // flag on, and 0.0 turns it off.
                bool enable = 0.0 != value;
                LineStyleParams lineStyleParams = element.LineStyleParams;

                switch (propIndex)
                {
                    case PropertyIndex.LSScale:
                        // Passed by ref so the flag change lands in the params that are written
                        // back at the end of the method.
                        SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.SCALE, enable);
                        if (null != lineStyleParams)
                            lineStyleParams.scale = value;
                        break;
                    case PropertyIndex.LSStartWidth:
                    // LSGlobalWidth shares this branch, so a constant width is kept in startWidth.
                    // This is why switching to Tapered mode copies startWidth into endWidth.
                    case PropertyIndex.LSGlobalWidth:
                        if (null != lineStyleParams)
                        {
                            // The stored unit follows TRUE_WIDTH: with the flag set, widths are
                            // kept in UORs, and without it in master units. The incoming value is
                            // in meters either way, so the flag must be correct before a width is
                            // written.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH))
                                lineStyleParams.startWidth = PropertyManager.MetersToUORs(value, element.GetModelReference());
                            else
                                lineStyleParams.startWidth = PropertyManager.MetersToMasterUnits(value, element.GetModelReference());
                        }
                        break;
                    // Same unit rule as the start width, applied to the taper end.
                    case PropertyIndex.LSEndWidth:
                        if (null != lineStyleParams)
                        {
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH))
                                lineStyleParams.endWidth = PropertyManager.MetersToUORs(value, element.GetModelReference());
                            else
                                lineStyleParams.endWidth = PropertyManager.MetersToMasterUnits(value, element.GetModelReference());
                        }
                        break;
                    // The distance phase is converted to UORs whatever the TRUE_WIDTH flag says,
                    // unlike the widths above.
                    case PropertyIndex.LSDistancePhase:
                        if (null != lineStyleParams)
                            lineStyleParams.distPhase = PropertyManager.MetersToUORs(value, element.GetModelReference());
                        break;
                    case PropertyIndex.LSFractionPhase:
                        // The fraction phase is a plain ratio and is stored without unit
                        // conversion.
                        if (null != lineStyleParams)
                            lineStyleParams.fractPhase = value;
                        break;
                }

                // The element gets the changed params only through this assignment. When the
                // params are null, the element is left as it was.
                if (null != lineStyleParams)
                    element.LineStyleParams = lineStyleParams;
            }
        }

        /// <summary>
        /// Getter for the two Yes/No line style properties. LSTrueWidth reports the TRUE_WIDTH flag
        /// and LSThroughCorner reports NO_COSMETIC_BREAK. Any other index, or a non-Element
        /// instance, yields false.
        /// </summary>
        bool GetLineStyleBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            Element element = instanceData as Element;

            if (null != element)
            {
                LineStyleParams lineStyleParams = element.LineStyleParams;
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                {
                    case PropertyIndex.LSTrueWidth:
                        return IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH);
                    case PropertyIndex.LSThroughCorner:
                        return IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.NO_COSMETIC_BREAK);
                }
            }

            return false;
        }

        /// <summary>
        /// Setter for the Yes/No properties. Changing TrueWidth must also convert existing widths,
        /// because the unit of the width fields depends on that flag.
        /// </summary>
        void SetLineStyleBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
        {
            Element element = instanceData as Element;

            if (null != element)
            {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                {
                    case PropertyIndex.LSTrueWidth:
                        LineStyleParams lineStyleParams = element.LineStyleParams;

                        // Conversion is only needed when a start or end width is in use. Otherwise
                        // only the flag changes.
                        if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH) ||
                            IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH))
                        {
                            // When TRUE_WIDTH goes from set to clear, UOR widths are converted to
                            // master units. The else branch handles clear-to-set. Setting the flag
                            // to the value it already has converts nothing.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH) && !value)
                            {
                                ConvertWidthsFromUORsToMasterUnits(ref lineStyleParams, element);
                            }
                            else
                            {
                                if (!IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH) && value)
                                {
                                    ConvertWidthsFromMasterUnitsToUORs(ref lineStyleParams, element);
                                }
                            }
                        }

                        // The flag is written after any conversion, and the same params object is
                        // then assigned back to the element.
                        SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.TRUE_WIDTH, value);
                        element.LineStyleParams = lineStyleParams;
                        break;
                    case PropertyIndex.LSThroughCorner:
                        // This overload takes the element itself, so no local params are read or
                        // assigned here.
                        SetLineStyleParameterFlag(ref element, LineStyleFlags.NO_COSMETIC_BREAK, value);
                        break;
                }
            }
        }

        /// <summary>
        /// Getter for the three enumerated modes: width, shift and corner. Each mode is derived
        /// from the flags, which are tested in a fixed priority order.
        /// </summary>
        int GetLineStyleInt32Delegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            Element element = instanceData as Element;

            if (null != element)
            {
                LineStyleParams lineStyleParams = element.LineStyleParams;

                if (null != lineStyleParams)
                {
                    PropertyIndex propIndex = (PropertyIndex)propertyData;

                    switch (propIndex)
                    {
                        case PropertyIndex.LSWidthMode:
                            // Constant is checked first because the Constant setter also turns on
                            // PHYSICAL_START_WIDTH, which the Tapered test below would otherwise
                            // match. With no physical width flag set, the mode is None.
                            if (IsConstantLinestyleWidth(lineStyleParams))
                                return (int)LineStyleWidthMode.Constant;
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH) || IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH))
                                return (int)LineStyleWidthMode.Tapered;
                            return (int)LineStyleWidthMode.None;
                        case PropertyIndex.LSShiftMode:
                            // If several phase flags are set, DISTANCE_PHASE wins, then
                            // FRACTION_PHASE, then CENTERED_PHASE. The setter keeps at most one of
                            // them set.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.DISTANCE_PHASE))
                                return (int)LineStyleShiftMode.Distance;
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.FRACTION_PHASE))
                                return (int)LineStyleShiftMode.Fraction;
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.CENTERED_PHASE))
                                return (int)LineStyleShiftMode.Centered;
                            return (int)LineStyleShiftMode.None;
                        case PropertyIndex.LSCornerMode:
                            // CORNER_BREAK is checked before NO_COSMETIC_BREAK. With neither flag
                            // set, the corner behaviour comes from the line style itself.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.CORNER_BREAK))
                                return (int)LineStyleCornerMode.Break;
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.NO_COSMETIC_BREAK))
                                return (int)LineStyleCornerMode.Through;
                            return (int)LineStyleCornerMode.FromLineStyle;
                    }
                }
            }

            // Reached for a non-Element instance, for null params, or for an index this switch
            // does not handle.
            return (int)LineStyleWidthMode.None;
        }

        /// <summary>
        /// Setter for the enumerated modes. Each choice becomes a combination of flags, and the
        /// competing flags are cleared so the getter reads the same mode back.
        /// </summary>
        void SetLineStyleInt32Delegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
        {
            Element element = instanceData as Element;

            if (null != element)
            {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                {
                    case PropertyIndex.LSWidthMode:
                    {
                        // A value outside the three width modes matches no case and changes
                        // nothing. The same holds for the shift and corner switches below.
                        switch ((LineStyleWidthMode) value)
                        {
                            case LineStyleWidthMode.None:
                                // None clears both physical width flags and TRUE_WIDTH. The stored
                                // width values are left as they are.
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.PHYSICAL_START_WIDTH, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.PHYSICAL_END_WIDTH, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.TRUE_WIDTH, false);
                                break;
                            case LineStyleWidthMode.Constant:
                            {
                                LineStyleParams lineStyleParams = element.LineStyleParams;

                                // Constant mode always ends with TRUE_WIDTH set. Widths still in
                                // master units are therefore converted to UORs first, but only
                                // when a physical width flag shows that a width is in use.
                                if (!IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.TRUE_WIDTH))
                                {
                                    if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH) || IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH))
                                        ConvertWidthsFromMasterUnitsToUORs(ref lineStyleParams, element);
                                }

                                // Constant is recognised by this pattern: TRUE_WIDTH and
                                // PHYSICAL_START_WIDTH on, PHYSICAL_END_WIDTH off. The single
                                // width lives in startWidth.
                                SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.TRUE_WIDTH, true);
                                SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH, true);
                                SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH, false);

                                element.LineStyleParams = lineStyleParams;
                            }
                            break;
                        case LineStyleWidthMode.Tapered:
                            {
                                LineStyleParams lineStyleParams = element.LineStyleParams;

                                // Leaving constant mode seeds endWidth from startWidth, so the
                                // taper starts out even. For example, a constant width of 0.5
                                // becomes start 0.5 and end 0.5.
                                if (IsConstantLinestyleWidth(lineStyleParams))
                                    lineStyleParams.endWidth = lineStyleParams.startWidth;

                                // Tapered sets both physical flags but leaves TRUE_WIDTH alone, so
                                // the widths keep their current unit.
                                SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH, true);
                                SetLineStyleParameterFlag(ref lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH, true);

                                element.LineStyleParams = lineStyleParams;
                            }
                            break;
                        }
                        break;
                    }

                    case PropertyIndex.LSShiftMode:
                    {
                        switch ((LineStyleShiftMode) value)
                        {
                            // Each shift mode sets at most one of the three phase flags and clears
                            // the other two. None clears all three. The phase values themselves
                            // are not touched.
                            case LineStyleShiftMode.None:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.DISTANCE_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.FRACTION_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CENTERED_PHASE, false);
                                break;
                            case LineStyleShiftMode.Distance:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.DISTANCE_PHASE, true);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.FRACTION_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CENTERED_PHASE, false);
                                break;
                            case LineStyleShiftMode.Fraction:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.DISTANCE_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.FRACTION_PHASE, true);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CENTERED_PHASE, false);
                                break;
                            case LineStyleShiftMode.Centered:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.DISTANCE_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.FRACTION_PHASE, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CENTERED_PHASE, true);
                                break;
                        }
                        break;
                    }

                    case PropertyIndex.LSCornerMode:
                    {
                        switch ((LineStyleCornerMode) value)
                        {
                            // FromLineStyle clears both corner flags. Break and Through each set
                            // exactly one of them, which matches the getter's order of tests.
                            case LineStyleCornerMode.FromLineStyle:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CORNER_BREAK, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.NO_COSMETIC_BREAK, false);
                                break;
                            case LineStyleCornerMode.Break:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CORNER_BREAK, true);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.NO_COSMETIC_BREAK, false);
                                break;
                            case LineStyleCornerMode.Through:
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.CORNER_BREAK, false);
                                SetLineStyleParameterFlag(ref element, LineStyleFlags.NO_COSMETIC_BREAK, true);
                                break;
                        }
                        break;        
                    }

                }
            }
        }

        /// <summary>
        /// Determine if the Linestyle widths property should be null
        /// </summary>
        LWIsNullReturnValue IsLineStyleNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            // instanceData is cast directly to Element, so this delegate is meant only for element
            // instances.
            Element e = (Element)instanceData;
            Element.ElementType eType = e.Type;
            // Line style parameters are offered only when Style is outside 0 through 7 and the
            // element is one of the listed curve-like types. In every other case, e.g. a line with
            // style 3, each line style property returns Nullify.
            if (e.Style < 0 || e.Style > 7)
            {
                // get basic linestyle info from the element
                if (Element.ElementType.LINE == eType ||
                    Element.ElementType.LINE_STRING == eType ||
                    Element.ElementType.SHAPE == eType ||
                    Element.ElementType.CURVE == eType ||
                    Element.ElementType.BSPLINE_CURVE == eType ||
                    Element.ElementType.ARC == eType ||
                    Element.ElementType.ELLIPSE == eType ||
                    Element.ElementType.COMPLEX_CHAIN == eType ||
                    Element.ElementType.COMPLEX_SHAPE == eType ||
                    Element.ElementType.MULTILINE == eType)
                {
                    LineStyleParams lineStyleParams = e.LineStyleParams;
                    
                    PropertyIndex propIndex = (PropertyIndex) propertyData;

                    // A property is kept only when the current mode uses it, so the visible set
                    // follows the mode chosen in the Int32 setter. For example, in Constant mode
                    // LSGlobalWidth is kept, while LSStartWidth reaches break and is nullified.
                    switch (propIndex)
                    {
                        case PropertyIndex.LSStartWidth:
                        case PropertyIndex.LSEndWidth:
                            // Start and end widths appear only for a tapered width: a physical
                            // width flag is set and the width is not constant.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH) || 
                                IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH))
                            {
                                if (!IsConstantLinestyleWidth(lineStyleParams))
                                    return LWIsNullReturnValue.KeepExisting;
                            }
                            break;
                        case PropertyIndex.LSGlobalWidth:
                            // The global width appears only in constant mode.
                            if (IsConstantLinestyleWidth(lineStyleParams))
                                return LWIsNullReturnValue.KeepExisting;
                            break;
                        case PropertyIndex.LSTrueWidth:
                            // TrueWidth is shown whenever any width is in use, whether Tapered or
                            // Constant.
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_START_WIDTH) || 
                                IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.PHYSICAL_END_WIDTH))
                                return LWIsNullReturnValue.KeepExisting;
                            break;
                        case PropertyIndex.LSDistancePhase:
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.DISTANCE_PHASE))
                                return LWIsNullReturnValue.KeepExisting;
                            break;
                        case PropertyIndex.LSFractionPhase:
                            if (IsLinestyleParamPresent(lineStyleParams, LineStyleFlags.FRACTION_PHASE))
                                return LWIsNullReturnValue.KeepExisting;
                            break;
                        // Scale and the three mode properties reach this default and are always
                        // kept for qualifying elements, as is LSThroughCorner.
                        default:
                            return LWIsNullReturnValue.KeepExisting;
                    }
                }
            }

            // Reached for styles 0 through 7, for other element types, and for any case above that
            // falls through to break.
            return LWIsNullReturnValue.Nullify;
        }

        /// <summary>
        /// Builds the lightweight struct class for all line style properties on first access and
        /// caches it in m_lineStyleParamsStruct. Later reads return the cached instance.
        /// </summary>
        LightweightClass LineStyleParamsStruct
        {
            get
            {
                if (m_lineStyleParamsStruct == null)
                {
                    PropertyCategory linestyleCategory = PropertyCategory.Linestyles;

                    PropertyExtendedType lsScaleExtType = PropertyExtendedType.LinetypeStyle;
                    PropertyExtendedType lsWidthExtType = PropertyExtendedType.Width;

                    // Each value array pairs by position with the display-string array that
                    // follows it. For example, index 1 here is Constant and index 1 of the strings
                    // is "Constant", so both arrays must keep the same order.
                    int[] lstypeWidths = 
                    {
                        (int)LineStyleWidthMode.None, 
                        (int)LineStyleWidthMode.Constant, 
                        (int)LineStyleWidthMode.Tapered
                    };

                    string[] lstypeWidthDisplayStrings = 
                    { 
                        PropertyManager.GetLocalizedString("None"), 
                        PropertyManager.GetLocalizedString("Constant"), 
                        PropertyManager.GetLocalizedString("Tapered") 
                    };

                    int[] lstypeShifts = 
                    {
                        (int)LineStyleShiftMode.None, 
                        (int)LineStyleShiftMode.Distance, 
                        (int)LineStyleShiftMode.Fraction, 
                        (int)LineStyleShiftMode.Centered
                    };

                    string[] lstypeShiftDisplayStrings = 
                    { 
                        PropertyManager.GetLocalizedString("None"), 
                        PropertyManager.GetLocalizedString("Distance"), 
                        PropertyManager.GetLocalizedString("Fraction"), 
                        PropertyManager.GetLocalizedString("Centered") 
                    };

                    int[] lstypeCorner = 
                    { 
                        (int)LineStyleCornerMode.FromLineStyle,
                        (int)LineStyleCornerMode.Break, 
                        (int)LineStyleCornerMode.Through
                    };

                    string[] lstypeCornerDisplayStrings = 
                    { 
                        PropertyManager.GetLocalizedString("FromLineStyle"), 
                        PropertyManager.GetLocalizedString("BreakCorner"), 
                        PropertyManager.GetLocalizedString("ThroughCorner")
                    };

                    m_lineStyleParamsStruct = new LightweightClass("LineStyleParametersStruct", true);

                    // One type object per value kind is shared by all properties of that kind. The
                    // delegates cast propertyData to PropertyIndex, so each property below is
                    // registered with its own PropertyIndex.
                    LightweightDoubleType doubleType = new LightweightDoubleType(GetLineStyleDoubleDelegate, new LightweightDoubleType.SetDelegate(SetLineStyleDoubleDelegate));
                    LightweightBooleanType booleanType = new LightweightBooleanType(GetLineStyleBooleanDelegate, new LightweightBooleanType.SetDelegate(SetLineStyleBooleanDelegate));
                    LightweightInt32Type int32Type = new LightweightInt32Type(GetLineStyleInt32Delegate, new LightweightInt32Type.SetDelegate(SetLineStyleInt32Delegate));

                    // All three types share one null delegate, which switches on the property
                    // index to decide visibility.
                    int32Type.IsNullDelegate = new IsNullDelegate(IsLineStyleNullDelegate);
                    doubleType.IsNullDelegate = new IsNullDelegate(IsLineStyleNullDelegate);
                    booleanType.IsNullDelegate = new IsNullDelegate(IsLineStyleNullDelegate);

                    LightweightProperty lsScale = AddProperty(m_lineStyleParamsStruct, "LSScale", lsScaleExtType, SortPriority.LSScale, linestyleCategory, PropertyIndex.LSScale, false, doubleType, "LinetypeScale");
                    // The mode properties are registered with their display strings and matching
                    // values, so the pane shows a choice list whose values the Int32 delegates
                    // cast to the mode enums.
                    LightweightProperty lsWidth = AddProperty(m_lineStyleParamsStruct, "LSWidthMode", PropertyExtendedType.Default, SortPriority.LSWidthMode, linestyleCategory, PropertyIndex.LSWidthMode, false, int32Type, lstypeWidthDisplayStrings, lstypeWidths, null);
                    // LSStartWidth and LSEndWidth use the Width extended type, as does
                    // LSDistancePhase below, matching the meter values the double setter converts.
                    LightweightProperty lsConstantWidth = AddProperty(m_lineStyleParamsStruct, "LSStartWidth", lsWidthExtType, SortPriority.LSStartWidth, linestyleCategory, PropertyIndex.LSStartWidth, false, doubleType);
                    LightweightProperty lsTaperedEndWidth = AddProperty(m_lineStyleParamsStruct, "LSEndWidth", lsWidthExtType, SortPriority.LSEndWidth, linestyleCategory, PropertyIndex.LSEndWidth, false, doubleType);
                    LightweightProperty lsGlobalWidth = AddProperty(m_lineStyleParamsStruct, "LSGlobalWidth", lsWidthExtType, SortPriority.LSGlobalWidth, linestyleCategory, PropertyIndex.LSGlobalWidth, false, doubleType, "ConstantWidth");

                    // LSTrueWidth goes through AddYNProperty with the shared boolean type, so its
                    // value is read and written by the boolean delegates.
                    AddYNProperty(m_lineStyleParamsStruct, "LSTrueWidth", PropertyExtendedType.Default, SortPriority.LSTrueWidth, linestyleCategory, PropertyIndex.LSTrueWidth, false, booleanType);
                    LightweightProperty lsShift = AddProperty(m_lineStyleParamsStruct, "LSShiftMode", PropertyExtendedType.Default, SortPriority.LSShiftMode, linestyleCategory, PropertyIndex.LSShiftMode, false, int32Type, lstypeShiftDisplayStrings, lstypeShifts, null);
                    AddProperty(m_lineStyleParamsStruct, "LSDistancePhase", lsWidthExtType, SortPriority.LSDistancePhase, linestyleCategory, PropertyIndex.LSDistancePhase, false, doubleType);
                    AddProperty(m_lineStyleParamsStruct, "LSFractionPhase", PropertyExtendedType.Default, SortPriority.LSFractionPhase, linestyleCategory, PropertyIndex.LSFractionPhase, false, doubleType);
                    LightweightProperty lsCorner = AddProperty(m_lineStyleParamsStruct, "LSCornerMode", PropertyExtendedType.Default, SortPriority.LSCornerMode, linestyleCategory, PropertyIndex.LSCornerMode, false, int32Type, lstypeCornerDisplayStrings, lstypeCorner, null);
                    // LSThroughCorner has sort priority 0 and is hidden below. Its flag can also
                    // be set through the Through choice of LSCornerMode.
                    LightweightProperty lsCornerThrough = AddProperty(m_lineStyleParamsStruct, "LSThroughCorner", PropertyExtendedType.Default, 0, linestyleCategory, PropertyIndex.LSThroughCorner, false, booleanType, "Enabled", "Disabled", "LinetypeGeneration");

                    // Scale must be a small positive number, while widths may be 0.
                    lsScale.MinimumValue = 0.00000001;
                    lsConstantWidth.MinimumValue = 0.0;
                    lsTaperedEndWidth.MinimumValue = 0.0;
                    lsGlobalWidth.MinimumValue = 0.0;

                    // These mode properties change which other properties are null, so the pane
                    // must reload after an edit to show or hide the dependent fields.
                    ECPropertyPane.SetRequiresReload(lsWidth);
                    ECPropertyPane.SetRequiresReload(lsShift);
                    ECPropertyPane.SetRequiresReload(lsCorner);
                    ECPropertyPane.HideProperty(lsCornerThrough, true, true);

                    // Works with IsLineStyleNullDelegate: properties for which it returns Nullify
                    // are not shown.
                    ECPropertyPane.SetDontShowNullProperties(m_lineStyleParamsStruct);
                }

                return m_lineStyleParamsStruct;
            }
        }
        #endregion


        /// <summary>
        /// Counts the top-level children of the element's annotation link tree. The result is 0
        /// when no link manager is available or the tree read reports failure.
        /// </summary>
        static int GetAnnotationLinkCountFromElement(IntPtr elementRef)
        {
            int linkCount = 0;

            ILinkManager mgmt = Bentley.DesignLinks.DesignLinks.GetManager();
            ILinkTree tree = null;

            // A return value of 0 from ReadAnnotationLinkTree is treated as success, and only then
            // is tree used.
            if (null != mgmt && 0 == mgmt.ReadAnnotationLinkTree(ref tree, elementRef, false))
            {
                Bentley.DesignLinks.ILinkTreeBranch root = tree.GetRoot();
                linkCount = root.GetChildCount();
            }

            return linkCount;
        }

        /// <summary>
        /// Resolves the element and model references of the object behind a property value, which
        /// may be an Element or a NamedGroup. Any other object leaves both as IntPtr.Zero.
        /// </summary>
        static void GetLinkElementRefAndModelRefFromPropertyValue(out IntPtr elementRef, out IntPtr modelRef, IECPropertyValue propertyValue)
        {
            elementRef = IntPtr.Zero;
            modelRef = IntPtr.Zero;

            object obj = propertyValue.Instance.ReferenceObject;

            Element element;
            if (null != (element = obj as Element))
            {
                elementRef = element.ElementRef;
                modelRef = element.ModelRef;
            }
            else
            {
                NamedGroup namedGroup;
                if (null != (namedGroup = obj as NamedGroup))
                {
                    elementRef = namedGroup.ElementRef;
                    modelRef = namedGroup.DgnModelRef;
                }
            }
        }

        /// <summary>
        /// Does the same resolution as above but returns only the element reference. It is used by
        /// the delegates, which receive the raw instance object rather than a property value.
        /// </summary>
        static IntPtr GetLinkElementRefFromObject(object instanceData)
        {
            Element element;
            if (null != (element = instanceData as Element))
            {
                return element.ElementRef;
            }

            NamedGroup namedGroup;
            if (null != (namedGroup = instanceData as NamedGroup))
            {
                return namedGroup.ElementRef;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Builds the property list for one annotation link, chosen by the property value's
        /// ArrayIndex. It also returns the link's name in formTitle and the tree that was read in
        /// linkTree. The result is null for a zero reference, a negative index, a failed read or a
        /// missing child.
        /// </summary>
        static ECInstanceList GetAnnotationLinksFromPropertyValue(out string formTitle, out ILinkTree linkTree, IECPropertyValue propertyValue)
        {
            formTitle = null;
            linkTree = null;

            IntPtr elementRef; IntPtr modelRef;

            GetLinkElementRefAndModelRefFromPropertyValue(out elementRef, out modelRef, propertyValue);

            if (IntPtr.Zero != elementRef && propertyValue.ArrayIndex >= 0)
            {
                ILinkManager linkManager = Bentley.DesignLinks.DesignLinks.GetManager();

                if (null != linkManager && 0 == linkManager.ReadAnnotationLinkTree(ref linkTree, elementRef, false /* NOT inOnlyThisModelRef */))
                {
                    Bentley.DesignLinks.ILinkTreeBranch root = linkTree.GetRoot();

                    if (propertyValue.ArrayIndex > root.GetChildCount())
                        return null;

                    Bentley.DesignLinks.ILinkTreeNode child = root.GetChild(propertyValue.ArrayIndex);

                    if (null != child)
                    {
                        formTitle = child.GetName();
                        // The child node is wrapped together with the element and model
                        // references, so PropertyManager can produce properties for it as for any
                        // other object.
                        LinkElementWrapper linkElementWrapper = new LinkElementWrapper(elementRef, modelRef, child);
                        return PropertyManager.Instance.GetObjectProperties(linkElementWrapper);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the name of the annotation link at arrayIndex, which supplies one array
        /// element's string. A negative index, an index at or past the child count, or a failed
        /// tree read yields null.
        /// </summary>
        static string GetAnnotationLinkStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            IntPtr elementRef = GetLinkElementRefFromObject(instanceData);

            if (arrayIndex >= 0)
            {
                ILinkManager linkManager = Bentley.DesignLinks.DesignLinks.GetManager();
                ILinkTree linkTree = null;

                if (null != linkManager && 0 == linkManager.ReadAnnotationLinkTree(ref linkTree, elementRef, false))
                {
                    Bentley.DesignLinks.ILinkTreeBranch root = linkTree.GetRoot();

                    // Valid indexes run from 0 to the child count minus one. For example, with 3
                    // links, index 3 returns null.
                    if (arrayIndex < root.GetChildCount())
                    {
                        Bentley.DesignLinks.ILinkTreeNode child = root.GetChild(arrayIndex);

                        return child.GetName();
                    }
                }
            }

            return null;
        }

        static void SetAnnotationLinkStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string valueIn)
        {
        }

        /// <summary>
        /// Supplies the array length for the annotation link property: the number of top-level
        /// links of the element or named group behind instanceData.
        /// </summary>
        static int GetAnnotationLinkCountDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            IntPtr elementRef = GetLinkElementRefFromObject(instanceData);

            return GetAnnotationLinkCountFromElement(elementRef);
        }
    }
}
