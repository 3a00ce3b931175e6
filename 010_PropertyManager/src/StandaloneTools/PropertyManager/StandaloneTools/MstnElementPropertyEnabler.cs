/*
 * Builds and caches the lightweight EC classes that describe element header properties for a
 * property pane, and reads line style values back out of elements. CreateHeaderClass makes the
 * shared property types, each pairing a value delegate with a set delegate, and registers every
 * header property against a PropertyIndex, sort priority and category. Graphics elements get a
 * larger class than non-graphics ones. The lazy getters build each class or type once and keep it
 * in a field for reuse. The line style helpers edit modifier flags on LineStyleParams, convert
 * stored widths between master units and UORs, and report scale, widths and phases to the pane.
 */
using System;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using ECPropertyPane = Bentley.ECObjects.UI.ECPropertyPane;
using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;

namespace Bentley.Properties
    {
    /// <summary>
    /// InstanceOnLoad class for PropertyManager Tool.
    /// </summary>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        /// <summary>
        /// Builds one header class; passing true adds the presentation and symbology properties
        /// that only graphic elements carry. The property types made here are shared by many
        /// properties. Variants of the same type differ only in whether an IsNull delegate, an
        /// IsReadOnly delegate or both are attached, so the variant a property uses decides whether
        /// it can show as null or be locked against edits.
        /// </summary>
        private LightweightClass CreateHeaderClass(bool graphics)
            {
            PropertyCategory headerCategory = PropertyCategory.BaseInformation;
            PropertyCategory modificationCategory = PropertyCategory.ModificationInformation;;
            PropertyCategory componentCategory = PropertyCategory.ComponentInformation;
            PropertyExtendedType colorType = PropertyExtendedType.Color;
            PropertyExtendedType symbolTemplateType = PropertyExtendedType.SymbolTemplate;
            PropertyExtendedType weightType = PropertyExtendedType.Weight;
            PropertyExtendedType styleType = PropertyExtendedType.Style;
            PropertyExtendedType classType = PropertyExtendedType.ElementClass;
            PropertyExtendedType thicknessType = PropertyExtendedType.Thickness;
            PropertyExtendedType levelType = PropertyExtendedType.Level;
            PropertyExtendedType transparencyType = PropertyExtendedType.Transparency;
            PropertyExtendedType priorityType = PropertyExtendedType.Priority;
            PropertyExtendedType templateType = PropertyExtendedType.Template;

            // Every string, int, bool and double header type made below routes its reads and
            // writes through these same eight methods, so one delegate serves many properties.
            LightweightStringType.ValueDelegate stringValueDelegate = new LightweightStringType.ValueDelegate(GetHeaderStringDelegate);
            LightweightStringType.SetDelegate stringSetDelegate = new LightweightStringType.SetDelegate(SetHeaderStringDelegate);
            LightweightInt32Type.ValueDelegate intValueDelegate = new LightweightInt32Type.ValueDelegate(GetHeaderIntDelegate);
            LightweightInt32Type.SetDelegate intSetDelegate = new LightweightInt32Type.SetDelegate(SetHeaderIntDelegate);
            LightweightBooleanType.ValueDelegate boolValueDelegate = new LightweightBooleanType.ValueDelegate(GetHeaderBooleanDelegate);
            LightweightBooleanType.SetDelegate boolSetDelegate = new LightweightBooleanType.SetDelegate(SetHeaderBooleanDelegate);
            LightweightDoubleType.ValueDelegate doubleValueDelegate = new LightweightDoubleType.ValueDelegate(GetHeaderDoubleDelegate);
            LightweightDoubleType.SetDelegate doubleSetDelegate = new LightweightDoubleType.SetDelegate(SetHeaderDoubleDelegate);

            // These two delegates are attached only to the type variants that need them; a type
            // without them never reports a null or read-only state through them.
            IsNullDelegate nullDelegate = new IsNullDelegate(HeaderPropertyNullDelegate);
            ReadOnlyDelegate readOnlyDelegate = new ReadOnlyDelegate(HeaderPropertyReadOnlyDelegate);

            // The two variants get different class names, so graphic and non-graphic headers stay
            // distinct classes even though both are built by this method.
            string className = graphics ? "MstnGraphHeader" : "MstnHeader";
            LightweightClass headerClass = new LightweightClass(className, false);

            LightweightInt32Type int32PType = new LightweightInt32Type(intValueDelegate, intSetDelegate);
            LightweightBooleanType boolType = new LightweightBooleanType(boolValueDelegate, boolSetDelegate);
            // ElementID and ModifiedTime get a value delegate and a null set delegate, unlike the
            // other types here.
            LightweightInt64Type int64PType = new LightweightInt64Type(new LightweightInt64Type.ValueDelegate(GetElementIDDelegate), null);
            LightweightDateTimeType timePType = new LightweightDateTimeType(new LightweightDateTimeType.ValueDelegate(GetModifiedTimeDelegate), null);

            // Carries only the null delegate and is shared by Description and Model.
            LightweightStringType stringtype = new LightweightStringType(stringValueDelegate, stringSetDelegate);
            stringtype.IsNullDelegate = nullDelegate;

            // Set up the same way as stringtype, with a null delegate and no read-only delegate;
            // DetailSymbolTemplate is its only user.
            LightweightStringType readOnlyStringType = new LightweightStringType(stringValueDelegate, stringSetDelegate);
            readOnlyStringType.IsNullDelegate = nullDelegate;

            // Carries only the read-only delegate, with no null delegate; the Template property
            // uses it.
            LightweightStringType unsetableStringType = new LightweightStringType(stringValueDelegate, stringSetDelegate);
            unsetableStringType.IsReadOnlyDelegate = readOnlyDelegate;

            LightweightBooleanType nullableBoolType = new LightweightBooleanType(boolValueDelegate, boolSetDelegate);
            nullableBoolType.IsNullDelegate = nullDelegate;

            // The most widely shared type, with both null and read-only delegates. Level, Linkages
            // and XAttributes use it, and so do Weight, Style, ElementClass, Priority and
            // GraphicGroup for graphic elements.
            LightweightInt32Type nullableInt32PType = new LightweightInt32Type(intValueDelegate, intSetDelegate);
            nullableInt32PType.IsNullDelegate = nullDelegate;
            nullableInt32PType.IsReadOnlyDelegate = readOnlyDelegate;

            // Carries both delegates and is shared by Transparency and Thickness.
            LightweightDoubleType unsetableDoubleType = new LightweightDoubleType(doubleValueDelegate, doubleSetDelegate);
            unsetableDoubleType.IsNullDelegate = nullDelegate;
            unsetableDoubleType.IsReadOnlyDelegate = readOnlyDelegate;

            // The string after the type, such as "ObjectName" or "Layer", is passed only for some
            // properties; the others pass null here.
            AddProperty(headerClass, "Description", PropertyExtendedType.None,
                        SortPriority.ElementDescr, headerCategory, PropertyIndex.ElementDescr, true,
                        stringtype, "ObjectName");
            AddProperty(headerClass, "Level", levelType, SortPriority.Level, headerCategory, PropertyIndex.Level,
                        false, nullableInt32PType, "Layer");

            // The properties returned by AddProperty are kept so extended types can be attached to
            // them once all the base properties exist.
            IECProperty pv1;
            IECProperty pv2;
            IECProperty pStdPropID = AddProperty(headerClass, "ElementID", PropertyExtendedType.None,
                                                 SortPriority.ElementDescr, componentCategory,
                                                 default(PropertyIndex), true, int64PType, null);
            AddProperty(headerClass, "Model", PropertyExtendedType.None, SortPriority.ElementDescr,
                        modificationCategory, PropertyIndex.Model, true, stringtype, null);
            AddProperty(headerClass, "ModifiedTime", PropertyExtendedType.None, SortPriority.Level,
                        modificationCategory, default(PropertyIndex), true, timePType, null);
            AddProperty(headerClass, "ElementSize", PropertyExtendedType.None, SortPriority.Color,
                        componentCategory, PropertyIndex.ElementSize, true, int32PType, null);
            AddProperty(headerClass, "FilePos", PropertyExtendedType.None, SortPriority.Weight,
                        componentCategory, PropertyIndex.FilePos, true, int32PType, null);
            pv1 = AddProperty(headerClass, "Linkages", PropertyExtendedType.None, SortPriority.ElementClass,
                              componentCategory, PropertyIndex.Linkages, false, nullableInt32PType, null);
            pv2 = AddProperty(headerClass, "XAttributes", PropertyExtendedType.None, SortPriority.FillType,
                              componentCategory, PropertyIndex.XAttributes, false, nullableInt32PType, null);
            AddProperty(headerClass, "DetailSymbolTemplate", symbolTemplateType, SortPriority.ZDepth,
                        headerCategory, PropertyIndex.DetailSymbolTemplate, false, readOnlyStringType, null);

            // Each extended type is named after its property. ElementID also gets
            // ElementIdTypeConverter as the converter between the stored Int64 and the text the
            // pane shows.
            IECInstance pEdLinks = ECPropertyPane.CreateExtendedType("Linkages");
            ECPropertyPane.SetExtendedType(pv1, pEdLinks);
            IECInstance pEdAttrs = ECPropertyPane.CreateExtendedType("XAttributes");
            ECPropertyPane.SetExtendedType(pv2, pEdAttrs);
            IECInstance pEdStdPropID = ECPropertyPane.CreateExtendedType("ElementID");
            ECPropertyPane.SetExtendedType(pStdPropID, pEdStdPropID);

            ECPropertyPane.SetExtendedTypeTypeConverter(pEdStdPropID, typeof(ElementIdTypeConverter));

            AddAnnotationLinkProperty(headerClass);
            AddDwgCustomObjectInfoProperty(headerClass);
            
            // Some properties are different for graphics and nongraphics elements
            if (graphics)
                {
                // Only this branch touches presentationCategory, and only GraphicGroup uses it.
                PropertyCategory presentationCategory = PropertyCategory.Presentation;
            
                LightweightBooleanType nullableBoolType2 = new LightweightBooleanType(boolValueDelegate, boolSetDelegate);
                nullableBoolType2.IsNullDelegate = nullDelegate;
                LightweightBooleanType nullableBoolType3 = new LightweightBooleanType(boolValueDelegate, boolSetDelegate);
                nullableBoolType3.IsNullDelegate = nullDelegate;

                // DisplayStyle has its own value and set delegates and no null or read-only
                // delegate, unlike the other header strings.
                LightweightStringType.ValueDelegate displayStyleValueDelegate = new LightweightStringType.ValueDelegate(GetBaseDisplayStyleStringDelegate);
                LightweightStringType.SetDelegate displayStyleSetDelegate = new LightweightStringType.SetDelegate(SetBaseDisplayStyleStringDelegate);
                LightweightStringType nullableStringType = new LightweightStringType(displayStyleValueDelegate, displayStyleSetDelegate);                
                
                // The category instance is created with a localized label and a sort value of
                // 100000.
                IECInstance presentationCategoryInstance = ECPropertyPane.CreateCategory("Presentation", PropertyManager.GetLocalizedString("Presentation"), null, 100000, true);

                // Create the extended type for the DisplayStyle property
                IECInstance extTypeDisplayStyle = ECPropertyPane.CreateExtendedType("DisplayStyle");
                // The extended type gives DisplayStyle a type converter and a WinForms UI editor
                // before the property is created with it.
                ECPropertyPane.SetExtendedTypeTypeConverter(extTypeDisplayStyle, typeof(DisplayStyleTypeConverter));
                ECPropertyPane.SetExtendedTypeWinFormUIEditor(extTypeDisplayStyle, typeof(DisplayStyleEditorForElement));

                // This helper takes a category instance and an extended type instance instead of
                // the enum values that AddProperty takes.
                IECProperty displayStyleProperty = AddPropertyNSCategoryExtendedType(headerClass, "DisplayStyle", extTypeDisplayStyle, SortPriority.DisplayStyle,
                                                             presentationCategoryInstance, PropertyIndex.DisplayStyle, false,
                                                             nullableStringType, null);
                
                // After the property has been added under the Presentation category instance, its
                // category is set again to ModificationInformation.
                ECPropertyPane.SetCategory(displayStyleProperty, PropertyCategory.ModificationInformation);

                // Color uses the cached ElementColorType rather than a type built in this method,
                // so both header variants would share that one instance.
                AddProperty(headerClass, "Color", colorType, SortPriority.Color, headerCategory,
                            PropertyIndex.Color, false, ElementColorType, "TrueColor");
                AddProperty(headerClass, "Weight", weightType, SortPriority.Weight, headerCategory,
                            PropertyIndex.Weight, false, nullableInt32PType, "Lineweight");

                IECProperty propStyle = AddProperty(headerClass, "Style", styleType, SortPriority.Style,
                                                    headerCategory, PropertyIndex.Style, false, nullableInt32PType,
                                                    "Linetype");

                AddProperty(headerClass, "ElementClass", classType, SortPriority.ElementClass,
                            headerCategory, PropertyIndex.ElementClass, false, nullableInt32PType, null);
                AddProperty(headerClass, "Transparency", transparencyType, SortPriority.Transparency,
                            headerCategory, PropertyIndex.Transparency, false, unsetableDoubleType, null);
                AddProperty(headerClass, "Priority", priorityType, SortPriority.Priority,
                            headerCategory, PropertyIndex.Priority, false, nullableInt32PType, null);

                AddProperty(headerClass, "Template", templateType, SortPriority.Template,
                            headerCategory, PropertyIndex.ElementTemplate, false, unsetableStringType, null);

                // Modified and New take a pair of display strings for the true and false states
                // plus a trailing null, in place of the single trailing string the other calls
                // pass.
                AddProperty(headerClass, "Modified", PropertyExtendedType.None, SortPriority.Template,
                            modificationCategory, PropertyIndex.Modified, true, boolType,
                            "Modified", "Unmodified", null);
                AddProperty(headerClass, "New", PropertyExtendedType.None, SortPriority.Transparency,
                            modificationCategory, PropertyIndex.New, true, boolType,
                            "New", "NotNew", null);

                // Solid, ViewDependent and Snappable share nullableBoolType, so they can be null,
                // but they have no read-only delegate, unlike Modified and New, which use the
                // plain boolType.
                AddProperty(headerClass, "Solid", PropertyExtendedType.None, SortPriority.Weight,
                            modificationCategory, PropertyIndex.SolidHole, false, nullableBoolType,
                            "Solid", "Hole", null);
                AddProperty(headerClass, "ViewDependent", PropertyExtendedType.None,
                            SortPriority.FillColor,
                            modificationCategory, PropertyIndex.ViewDependent, false,
                            nullableBoolType, "ViewDependent", "ViewIndependent", null);
                AddProperty(headerClass, "Snappable", PropertyExtendedType.None,
                            SortPriority.FillType,
                            modificationCategory, PropertyIndex.Snappable, false, nullableBoolType,
                            "Snappable", "NotSnappable", null);

                // LineStyleParams is added as a struct-typed property; its members are read by
                // delegates such as GetLineStyleDoubleDelegate below.
                AddProperty(headerClass, "LineStyleParams", PropertyExtendedType.None, SortPriority.LineStyleParams,
                            modificationCategory, PropertyIndex.LineStyleParams, false, LineStyleParamsStruct, null);

                AddProperty(headerClass, "Thickness", thicknessType, SortPriority.Thickness,
                            modificationCategory, PropertyIndex.Thickness, false, unsetableDoubleType, "Thickness");

                AddProperty(headerClass, "GraphicGroup", PropertyExtendedType.None, SortPriority.OleRotationMode,
                            presentationCategory, PropertyIndex.GraphicGroup, false, nullableInt32PType, null);

                // Style is flagged with SetRequiresReload, as the Locked property is in
                // LockedClass.
                ECPropertyPane.SetRequiresReload(propStyle);
                }

            // These two class-wide settings run for both variants, after every property has been
            // added.
            PropertyManager.SetElementReadOnlyDelegate(headerClass);
            ECPropertyPane.SetDontShowNullProperties(headerClass);

            return headerClass;
            }

        /// <summary>
        /// Built on first access and kept in m_graphicsHeaderClass, so CreateHeaderClass(true) runs
        /// once per enabler instance.
        /// </summary>
        private LightweightClass GraphicsHeaderClass
            {
            get
                {
                if (null == m_graphicsHeaderClass)
                    m_graphicsHeaderClass = CreateHeaderClass(true);
                return m_graphicsHeaderClass;
                }
            }

        /// <summary>
        /// Same lazy pattern as GraphicsHeaderClass, with the non-graphic variant cached in
        /// m_nonGraphicsHeaderClass.
        /// </summary>
        private LightweightClass NonGraphicsHeaderClass
            {
            get
                {
                if (null == m_nonGraphicsHeaderClass)
                    m_nonGraphicsHeaderClass = CreateHeaderClass(false);
                return m_nonGraphicsHeaderClass;
                }
            }

        /// <summary>
        /// Read-only test for the Locked property, attached at class level in LockedClass. The
        /// checks run in order and the first one that matches returns true. The element is read
        /// only when its model is read only, inactive or a self attachment, when its level is
        /// locked, when its type is UNKNOWN or RENODE, when its parent is a complex shape or
        /// string, or when PropertyManager.UnmodifiableComponent says so. When there is no model
        /// reference, the model checks are skipped rather than failing.
        /// </summary>
        private bool LockedBitReadonly(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element element = (Element)instanceData;

            ModelReference modelRef = element.GetModelReference();
            if (modelRef != null)
                {
                if (modelRef.IsReadOnly)
                    return true;

                if (!modelRef.IsActive || modelRef.IsSelfAttachmentToActive) // can't set to a reference, active model, cutter or clipper element (self attachment)
                    return true;
                }

            if (element.Level.IsLocked)             // Level is locked
                return true;

            if (Element.ElementType.UNKNOWN == element.Type)
                return true;

            if (ParentIsComplexShapeOrString(element))
                return true;

            if (PropertyManager.UnmodifiableComponent(element))
                return true;

            if (Element.ElementType.RENODE == element.Type)
                return true;

            return false;
            }

        /// <summary>
        /// Null test for the Locked value. It reports AlwaysNull for UNKNOWN elements, and for
        /// every element when the session lacks the FileLocking capability; otherwise it reports
        /// NeverNull. LockedClass is marked with SetDontShowNullProperties.
        /// </summary>
        private LWIsNullReturnValue LockedBitIsNull(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element element = (Element)instanceData;
            Element.ElementType type = element.Type;
            if (Element.ElementType.UNKNOWN == type || !Session.Instance.IsCapabilityEnabled(Capability.FileLocking))
                return LWIsNullReturnValue.LW_NULLVALUERETURN_AlwaysNull;

            return LWIsNullReturnValue.LW_NULLVALUERETURN_NeverNull;
            }

        /// <summary>
        /// A separate small class, MstnLockedElement, built once on first access. Its read-only
        /// delegate is set on the class itself, while its null delegate sits on the boolean type.
        /// </summary>
        private LightweightClass LockedClass
            {
            get
                {
                if (null == m_lockedClass)
                    {
                    PropertyCategory baseCategory = PropertyCategory.ModificationInformation;
                    LightweightBooleanType.ValueDelegate boolValueDelegate = new LightweightBooleanType.ValueDelegate(GetHeaderBooleanDelegate);
                    LightweightBooleanType.SetDelegate boolSetDelegate = new LightweightBooleanType.SetDelegate(SetHeaderBooleanDelegate);
                    LightweightBooleanType nullableBoolType = new LightweightBooleanType(boolValueDelegate, boolSetDelegate);

                    // The read-only delegate goes on the class and the null delegate on the type,
                    // because the two are set on different objects.
                    m_lockedClass = new LightweightClass("MstnLockedElement");
                    m_lockedClass.IsReadOnlyDelegate = new ReadOnlyDelegate(LockedBitReadonly);
                    nullableBoolType.IsNullDelegate = new IsNullDelegate(LockedBitIsNull);

                    IECProperty pLocked = AddProperty(m_lockedClass, "Locked", PropertyExtendedType.None,
                                                      SortPriority.Priority, baseCategory, PropertyIndex.Locked, false,
                                                      nullableBoolType, null);


                    // Labels the true and false states with localized Locked and Unlocked strings
                    // in place of plain boolean text.
                    ECPropertyPane.SetBooleanDisplayStrings(pLocked, PropertyManager.GetLocalizedString("Locked"),
                                                               PropertyManager.GetLocalizedString("Unlocked"));

                    ECPropertyPane.SetRequiresReload(pLocked);
                    ECPropertyPane.SetDontShowNullProperties(m_lockedClass);
                    }
                return m_lockedClass;
                }
            }

        /// <summary>
        /// Built once and cached; it has both the header null delegate and the header read-only
        /// delegate, and CreateHeaderClass uses it for Color.
        /// </summary>
        private LightweightElementColorType ElementColorType
            {
            get
                {
                if (null == m_elementColorType)
                    {
                    LightweightElementColorType.ValueDelegate valueDelegate = new LightweightElementColorType.ValueDelegate(GetElementColorDelegate);
                    LightweightElementColorType.SetDelegate setDelegate = new LightweightElementColorType.SetDelegate(SetElementColorDelegate);

                    m_elementColorType = new LightweightElementColorType(valueDelegate, setDelegate);
                    m_elementColorType.IsNullDelegate = new IsNullDelegate(HeaderPropertyNullDelegate);
                    m_elementColorType.IsReadOnlyDelegate = new ReadOnlyDelegate(HeaderPropertyReadOnlyDelegate);
                    }
                return m_elementColorType;
                }
            }

        /// <summary>
        /// Uses the same color delegates as ElementColorType but attaches no null delegate, so only
        /// its read-only state comes from the header delegates.
        /// </summary>
        private LightweightElementColorType DetailingSymbolColorType
            {
            get
                {
                if (null == m_detailingSymbolColorType)
                    {
                    LightweightElementColorType.ValueDelegate valueDelegate = new LightweightElementColorType.ValueDelegate(GetElementColorDelegate);
                    LightweightElementColorType.SetDelegate setDelegate = new LightweightElementColorType.SetDelegate(SetElementColorDelegate);

                    m_detailingSymbolColorType = new LightweightElementColorType(valueDelegate, setDelegate);
                    m_detailingSymbolColorType.IsReadOnlyDelegate = new ReadOnlyDelegate(HeaderPropertyReadOnlyDelegate);
                    }
                return m_detailingSymbolColorType;
                }
            }

        /// <summary>
        /// Adds or clears one modifier bit. Adding to null params creates a new LineStyleParams so
        /// the bit has somewhere to live. Clearing on null params does nothing and leaves them
        /// null. For example, modifiers 0b0101 with a flag of 0b0100 cleared becomes 0b0001, and
        /// with 0b0010 added becomes 0b0111.
        /// </summary>
        private void SetLineStyleParameterFlag(ref LineStyleParams lsParams, LineStyleFlags modifier, bool addOrRemove)
            {
            if (addOrRemove)
                {
                if (null == lsParams)
                    lsParams = new LineStyleParams();
                lsParams.modifiers |= (uint)modifier;
                }
            else
                {
                if (null != lsParams)
                    lsParams.modifiers &= ~((uint)modifier);
                }
            }

        // NOTE: It adds the linestyle parameter if it isn't there. If you remove a parameter you should check to see if none of them are set on the StyleParams and set the StyleParam to null...
        private void SetLineStyleParameterFlag(ref Element element, LineStyleFlags modifier, bool addOrRemove)
            {
            // Works on the element's params. They are written back only when non-null, so a remove
            // on an element without params leaves the element unchanged. After a remove, the
            // params stay on the element even if no modifier bits are left.
            LineStyleParams lsParams = element.LineStyleParams;
            SetLineStyleParameterFlag(ref lsParams, modifier, addOrRemove);
            if (null != lsParams)
                element.LineStyleParams = lsParams;
            }

        /// <summary>
        /// True only when params exist and the flag's bit is set. For example, modifiers 0b0110
        /// with a flag of 0b0010 gives true, and null params give false for any flag.
        /// </summary>
        private bool IsLinestyleParamPresent(LineStyleParams lsParams, LineStyleFlags flag)
            {
            return (null != lsParams && (0 != (lsParams.modifiers & (long)flag)));
            }

        /// <summary>
        /// A constant width means a start width with no end width; in that case
        /// GetLineStyleDoubleDelegate reports startWidth as the global width.
        /// </summary>
        private bool IsConstantLinestyleWidth(LineStyleParams lsParams)
            {
            return (IsLinestyleParamPresent(lsParams, LineStyleFlags.START_WIDTH) &&
                    !IsLinestyleParamPresent(lsParams, LineStyleFlags.END_WIDTH));
            }

        /// <summary>
        /// Multiplies only the widths whose flags are set, using the element model's UORs per
        /// master unit. For example, a start width of 2.5 with 10000 UORs per master unit becomes
        /// 25000. The UOR_WIDTH flag itself is not changed here, and null params leave nothing to
        /// convert.
        /// </summary>
        private void ConvertWidthsFromMasterUnitsToUORs(ref LineStyleParams lsParams, Element element)
            {
            double uorsPerMasterUnit = element.GetModelReference().UORsPerMasterUnit;
            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.START_WIDTH))
                {
                lsParams.startWidth = lsParams.startWidth * uorsPerMasterUnit;
                }

            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.END_WIDTH))
                {
                lsParams.endWidth = lsParams.endWidth * uorsPerMasterUnit;
                }
            }

        /// <summary>
        /// Reverse of ConvertWidthsFromMasterUnitsToUORs. For example, an end width of 25000 with
        /// 10000 UORs per master unit becomes 2.5. Only widths whose flags are set are divided.
        /// </summary>
        private void ConvertWidthsFromUORsToMasterUnits(ref LineStyleParams lsParams, Element element)
            {
            double uorsPerMasterUnit = element.GetModelReference().UORsPerMasterUnit;
            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.START_WIDTH))
                {
                lsParams.startWidth = lsParams.startWidth / uorsPerMasterUnit;
                }

            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.END_WIDTH))
                {
                lsParams.endWidth = lsParams.endWidth / uorsPerMasterUnit;
                }
            }

        /// <summary>
        /// Value delegate for the double members of line style params; propertyData is cast to a
        /// PropertyIndex to pick the member. Widths are returned in meters. When the instance is
        /// not an Element, or when the member's flag is not set, it falls through to 0, except for
        /// scale.
        /// </summary>
        private double GetLineStyleDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element element = instanceData as Element;
            if (null != element)
                {
                LineStyleParams lsParams = element.LineStyleParams;

                PropertyIndex index = (PropertyIndex)propertyData;
                switch (index)
                    {
                    // A missing scale reads as 1.0, the neutral factor, instead of the 0 every
                    // other absent member gets.
                    case PropertyIndex.LSScale:
                        {
                        if (IsLinestyleParamPresent(lsParams, LineStyleFlags.SCALE))
                            {
                            return lsParams.scale;
                            }
                        return 1.0;
                        }
                    case PropertyIndex.LSStartWidth:
                        // The UOR_WIDTH flag tells whether the stored width is in UORs or master
                        // units, and so chooses which PropertyManager conversion to meters
                        // applies.
                        if (IsLinestyleParamPresent(lsParams, LineStyleFlags.START_WIDTH))
                            {
                            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.UOR_WIDTH))
                                return PropertyManager.UORsToMeters(lsParams.startWidth, element.GetModelReference());
                            else
                                return PropertyManager.MasterUnitsToMeters(lsParams.startWidth, element.GetModelReference());
                            }
                        break;
                    case PropertyIndex.LSEndWidth:
                        if (IsLinestyleParamPresent(lsParams, LineStyleFlags.END_WIDTH))
                            {
                            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.UOR_WIDTH))
                                return PropertyManager.UORsToMeters(lsParams.endWidth, element.GetModelReference());
                            else
                                return PropertyManager.MasterUnitsToMeters(lsParams.endWidth, element.GetModelReference());
                            }
                        break;
                    // Global width has a value only for a constant width, a start width without an
                    // end width. When the line tapers, this case breaks out and returns 0.
                    case PropertyIndex.LSGlobalWidth:
                        if (IsConstantLinestyleWidth(lsParams))
                            {
                            if (IsLinestyleParamPresent(lsParams, LineStyleFlags.UOR_WIDTH))
                                return PropertyManager.UORsToMeters(lsParams.startWidth, element.GetModelReference());
                            else
                                return PropertyManager.MasterUnitsToMeters(lsParams.startWidth, element.GetModelReference());
                            }
                        break;
                    // Distance and fraction phases are returned as stored, with no unit
                    // conversion, unlike the widths.
                    case PropertyIndex.LSDistancePhase:
                        if (IsLinestyleParamPresent(lsParams, LineStyleFlags.DIST_PHASE))
                            return lsParams.distPhase;
                        break;
                    case PropertyIndex.LSFractionPhase:
                        if (IsLinestyleParamPresent(lsParams, LineStyleFlags.FRACT_PHASE))
                            return lsParams.fractPhase;
                        break;
                    }
                }

            // Reached for non-Element instances, for members whose flag is not set, and for any
            // index without a case above.
            return 0;
            }
        }
    }
