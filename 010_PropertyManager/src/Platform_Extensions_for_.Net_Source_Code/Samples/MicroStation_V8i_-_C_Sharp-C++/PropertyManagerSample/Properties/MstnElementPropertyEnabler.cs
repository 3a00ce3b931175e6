/*
 * Builds the property classes that a property pane shows for MicroStation tag and dimension
 * elements, and supplies the callbacks that read and write values on tags, dimensions and
 * reference attachments. Each class getter builds its LightweightClass once, caches it in a field,
 * and registers one typed value object per data type (string, Int32, double, boolean, point,
 * scale). Each registered property passes a PropertyIndex as its propertyData. That index is how a
 * single getter, setter, null or read-only callback picks which member of the element to use. The
 * Get…Properties methods put a tag or dimension class instance after the shared header, rotation
 * and locked instances for one element.
 */
namespace Bentley.Properties
    {
    using System;
    using Bentley.ECObjects;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Lightweight;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.UI;
    using Bentley.MicroStation;
    using Bentley.Geometry;
    using Bentley.Internal.MicroStation.Elements;
    using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
    using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;
    using ECObjectsException = Bentley.ECObjects.ECObjectsException.ECObjectsException;

    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        /// <summary>
        /// Built on first access and kept in m_tagClass, so every later call returns the same class
        /// and the delegates below are registered only once.
        /// </summary>
        LightweightClass TagClass
            {
            get
                {
                // Both this check and the assignment below run without a lock, so two first calls
                // at the same time could each build a class.
                if (null == m_tagClass)
                    {
                    IECInstance contentsCategory = this.ContentsCategory;
                    IECInstance formattingCategory = this.FormattingCategory;
                    // Font and Justification are stored as Int32 values but are tagged with these
                    // named extended types instead of a PropertyExtendedType value, which lets the
                    // pane show a font name or justification rather than a raw number.
                    IECInstance fontxType = ECPropertyPane.CreateExtendedType("FontName");
                    IECInstance textJustificationxType = ECPropertyPane.CreateExtendedType("TextJustification");

                    m_tagClass = new LightweightClass("MstnTag");
                    // Applies the element-wide read-only callback and the rule against showing
                    // null properties to the whole class, so the IsNullDelegate results set below
                    // decide which tag properties are hidden.
                    PropertyManager.SetElementReadOnlyDelegate(m_tagClass);
                    ECPropertyPane.SetDontShowNullProperties(m_tagClass);

                    // Every tag value type gets a getter and a null setter, so none of the tag
                    // properties can be written through these types.
                    LightweightStringType stringType = new LightweightStringType(this.GetTagStringDelegate, null);
                    LightweightDPoint3dType point3Type = new LightweightDPoint3dType(this.GetTagPointDelegate, null);
                    LightweightInt32Type int32Type = new LightweightInt32Type(this.GetTagInt32Delegate, null);
                    LightweightDoubleType doubleType = new LightweightDoubleType(this.GetTagDoubleDelegate, null);
                    LightweightBooleanType booleanType = new LightweightBooleanType(this.GetTagBooleanDelegate, null);
                    LightweightScaleType scaleType = new LightweightScaleType(this.GetTagScaleDelegate, null);
                    // The scale value type has its own null check, so AnnotationScale can be
                    // reported as null (and hidden) separately from the other properties.
                    scaleType.IsNullDelegate = new IsNullDelegate(this.TagScaleNullDelegate);

                    // TagType is shown as an enumeration: stored value i+1 maps to the name at
                    // position i, so 1 is "String", 3 is "Integer" and 6 is "WideString". A stored
                    // value outside 1 to 6 has no matching name.
                    int[] tagTypeIndexes = new int[6];
                    string[] tagTypeStrigs = new string[6];

                    for (int i = 0; i < 6; i++)
                        tagTypeIndexes[i] = i + 1;

                    tagTypeStrigs[0] = PropertyManager.GetLocalizedString("String");
                    tagTypeStrigs[1] = PropertyManager.GetLocalizedString("ShortInteger");
                    tagTypeStrigs[2] = PropertyManager.GetLocalizedString("Integer");
                    tagTypeStrigs[3] = PropertyManager.GetLocalizedString("Double");
                    tagTypeStrigs[4] = PropertyManager.GetLocalizedString("Binary");
                    tagTypeStrigs[5] = PropertyManager.GetLocalizedString("WideString");

                    // The boolean argument is true for every tag property except AnnotationScale,
                    // the one property given an IsNullDelegate on its scale type.
                    AddProperty(m_tagClass, "Origin", PropertyExtendedType.Point3d, SortPriority.ElementDescr, PropertyCategory.Content, PropertyIndex.Origin, true, point3Type, null);
                    AddProperty(m_tagClass, "UserOrigin", PropertyExtendedType.Point3d, SortPriority.Level, PropertyCategory.Content, PropertyIndex.TagUserOrigin, true, point3Type, null);
                    // Font and Justification share int32Type with TagType, so the tag Int32 getter
                    // tells them apart only by the PropertyIndex passed as property data.
                    AddPropertyNSCategoryExtendedType(m_tagClass, "Font", fontxType, SortPriority.ZDepth, formattingCategory, PropertyIndex.Font, true, int32Type, null);
                    AddPropertyNSCategoryExtendedType(m_tagClass, "Justification", textJustificationxType, SortPriority.Justification, formattingCategory, PropertyIndex.Justification, true, int32Type, null);
                    // Height and Width are the only properties that use doubleType, so the
                    // IsNullDelegate assigned at the end of this block applies to exactly these
                    // two.
                    AddPropertyNSCategory(m_tagClass, "Height", PropertyExtendedType.Distance, SortPriority.MeshFaceData, formattingCategory, PropertyIndex.Height, true, doubleType, null);
                    AddPropertyNSCategory(m_tagClass, "Width", PropertyExtendedType.Distance, SortPriority.MeshFaceIndex, formattingCategory, PropertyIndex.Width, true, doubleType, null);
                    AddPropertyNSCategory(m_tagClass, "TagSetName", PropertyExtendedType.None, SortPriority.Color, contentsCategory, PropertyIndex.TagSetName, true, stringType, null);
                    AddPropertyNSCategory(m_tagClass, "TagName", PropertyExtendedType.None, SortPriority.Style, contentsCategory, PropertyIndex.TagName, true, stringType, null);
                    AddPropertyNSCategory(m_tagClass, "TagType", PropertyExtendedType.None, SortPriority.Weight, contentsCategory, PropertyIndex.TagType, true, int32Type, tagTypeStrigs, tagTypeIndexes, null);
                    AddPropertyNSCategory(m_tagClass, "TagValue", PropertyExtendedType.None, SortPriority.ElementClass, contentsCategory, PropertyIndex.TagValue, true, stringType, null);
                    AddPropertyNSCategory(m_tagClass, "IsAnnotation", PropertyExtendedType.None, SortPriority.Priority, formattingCategory, PropertyIndex.IsAnnotation, true, booleanType, null);
                    AddPropertyNSCategory(m_tagClass, "AnnotationScale", PropertyExtendedType.Scale, SortPriority.OleTransparent, formattingCategory, PropertyIndex.AnnotationScale, false, scaleType, null);

                    // doubleType is the same object already passed for Height and Width, so
                    // setting its IsNullDelegate here still reaches both properties.
                    doubleType.IsNullDelegate = new IsNullDelegate(this.TagDisplayNullDelegate);
                    }

                return m_tagClass;
                }
            }
        /// <summary>
        /// The list gets four instances in a fixed order: graphics header, rotation, locked, then
        /// the tag class. categoryMask is not read, and the method always returns Success.
        /// </summary>
        private PropertyStatus GetTagProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add(this.GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(this.HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(this.LockedClass.CreateInstance(mstnElement));
            propertyList.Add(this.TagClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }
        /// <summary>
        /// A wrong element type does not throw: instanceData that is not a Dimension, or any index
        /// other than DimStyle and TextStyle, gives an empty string.
        /// </summary>
        private string GetDimensionStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Dimension dimensionElm = instanceData as Dimension;

            if (dimensionElm != null)
                {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                switch (propertyIndex)
                    {
                    case PropertyIndex.DimStyle:
                        return dimensionElm.StyleName;
                    case PropertyIndex.TextStyle:
                        return dimensionElm.TextStyleName;
                    }
                }

            return String.Empty;
            }

        /// <summary>
        /// Returns false both for a non-dimension and for any index other than IsAnnotation, so
        /// false also stands for "not applicable".
        /// </summary>
        private bool GetDimensionBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Dimension dimensionElm = instanceData as Dimension;

            if (dimensionElm != null)
                {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                switch (propertyIndex)
                    {
                    case PropertyIndex.IsAnnotation:
                        return dimensionElm.IsAnnotation;
                    }
                }

            return false;
            }

        /// <summary>
        /// Writes IsAnnotation straight onto the dimension; any other index or a non-dimension
        /// instance is ignored without an error.
        /// </summary>
        private void SetDimensionBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
            Dimension dimensionElm = instanceData as Dimension;

            if (dimensionElm != null)
                {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                switch (propertyIndex)
                    {
                    case PropertyIndex.IsAnnotation:
                        dimensionElm.IsAnnotation = value;
                        break;
                    }
                }
            }

        /// <summary>
        /// scale starts as null so the out parameter is assigned on every path. A non-dimension or
        /// any other index gives null.
        /// </summary>
        private void GetDimensionScaleDelegate(out object scale, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            scale = null;
            Dimension dimensionElm = instanceData as Dimension;

            if (dimensionElm != null)
                {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                switch (propertyIndex)
                    {
                    case PropertyIndex.AnnotationScale:
                        scale = dimensionElm.AnnotationScale;
                        break;
                    }
                }
            }

        /// <summary>
        /// The incoming object is converted with "as", so a value that is not a
        /// Bentley.Internal.MicroStation.Scale is stored as null rather than throwing.
        /// </summary>
        private void SetDimensionScaleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
            {
            Dimension dimensionElm = instanceData as Dimension;

            if (dimensionElm != null)
                {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                switch (propertyIndex)
                    {
                    case PropertyIndex.AnnotationScale:
                        dimensionElm.AnnotationScale = value as Bentley.Internal.MicroStation.Scale;
                        break;
                    }
                }
            }

        /// <summary>
        /// Decides whether AnnotationScale counts as null. Any other property, or an instance that
        /// is not a Dimension, is Valid. A dimension that is not an annotation is Null. An
        /// annotation dimension whose model propagates annotation scale is also Null. Only an
        /// annotation dimension in a model that does not propagate the scale is Valid.
        /// </summary>
        private LWIsNullReturnValue DimensionScaleNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;

            if (propertyIndex != PropertyIndex.AnnotationScale)
                return LWIsNullReturnValue.Valid;

            Dimension dimensionElm = instanceData as Dimension;

            if (null == dimensionElm)
                return LWIsNullReturnValue.Valid;

            if (!dimensionElm.IsAnnotation)
                return LWIsNullReturnValue.Null;

            // The scale is treated as null when the model supplies it, even for an annotation
            // dimension, so the value comes from the model and not from the element.
            if (dimensionElm.GetModelReference().IsPropagateAnnotationScale)
                return LWIsNullReturnValue.Null;
                      
            return LWIsNullReturnValue.Valid;
            }

        /// <summary>
        /// Built once and cached in m_dimensionClass, in the same way as TagClass.
        /// </summary>
        LightweightClass DimensionClass
            {
            get
                {
                if (null == m_dimensionClass)
                    {
                    IECInstance formattingCategory = this.FormattingCategory;

                    m_dimensionClass = new LightweightClass("MstnDimension");
                    PropertyManager.SetElementReadOnlyDelegate(m_dimensionClass);
                    ECPropertyPane.SetDontShowNullProperties(m_dimensionClass);

                    LightweightStringType stringType = new LightweightStringType(this.GetDimensionStringDelegate, null);
                    // Unlike the tag types, the boolean and scale types get setters, so
                    // IsAnnotation and AnnotationScale are the editable dimension properties. They
                    // are also the two registered with false below, while the style names use true
                    // and a getter-only string type.
                    LightweightBooleanType booleanType = new LightweightBooleanType(this.GetDimensionBooleanDelegate, this.SetDimensionBooleanDelegate);
                    LightweightScaleType scaleType = new LightweightScaleType(this.GetDimensionScaleDelegate, this.SetDimensionScaleDelegate);
                    // Lets AnnotationScale be reported as null, and so hidden, for non-annotation
                    // dimensions or models that propagate the scale.
                    scaleType.IsNullDelegate = new IsNullDelegate(this.DimensionScaleNullDelegate);

                    AddPropertyNSCategory(m_dimensionClass, "DimensionStyleName", PropertyExtendedType.None, SortPriority.Area, formattingCategory, PropertyIndex.DimStyle, true, stringType, null);
                    AddPropertyNSCategory(m_dimensionClass, "TextStyleName", PropertyExtendedType.None, SortPriority.ZDepth, formattingCategory, PropertyIndex.TextStyle, true, stringType, null);
                    AddPropertyNSCategory(m_dimensionClass, "IsAnnotation", PropertyExtendedType.None, SortPriority.Priority, formattingCategory, PropertyIndex.IsAnnotation, false, booleanType, null);
                    AddPropertyNSCategory(m_dimensionClass, "AnnotationScale", PropertyExtendedType.Scale, SortPriority.OleTransparent, formattingCategory, PropertyIndex.AnnotationScale, false, scaleType, null);
                    }

                return m_dimensionClass;
                }
            }
        /// <summary>
        /// Same four-instance order as GetTagProperties, with the dimension class last.
        /// categoryMask is ignored here as well, and the method always returns Success.
        /// </summary>
        private PropertyStatus GetDimensionProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add(this.GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(this.HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(this.LockedClass.CreateInstance(mstnElement));
            propertyList.Add(this.DimensionClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// instanceData is cast directly, so an object that is not an Attachment throws
        /// InvalidCastException instead of falling back the way the dimension callbacks do.
        /// </summary>
        private string GetRefStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;
            String result = String.Empty;

            switch (propertyIndex)
                {
                case PropertyIndex.RefFileName:
                    return refElm.AttachName;
                case PropertyIndex.RefModelName:
                    return refElm.ModelName;
                case PropertyIndex.RefLogical:
                    return refElm.LogicalName;
                case PropertyIndex.RefDescription:
                    return refElm.Description;
                case PropertyIndex.RefSymbologyTemplate:
                    // An empty or null symbology template is shown as the localized "None" text
                    // instead of a blank value.
                    if (!String.IsNullOrEmpty(refElm.SymbologyTemplate))
                        return refElm.SymbologyTemplate;
                    return PropertyManager.GetLocalizedString("None");
                default:
                    return result;
                }
            }
        /// <summary>
        /// Only RefLogical, RefDescription and RefSymbologyTemplate are written. Values for the
        /// file or model name, or any other index, are dropped without an error.
        /// </summary>
        private void SetRefStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefLogical:
                    refElm.LogicalName = value;
                    break;
                case PropertyIndex.RefDescription:
                    refElm.Description = value;
                    break;
                case PropertyIndex.RefSymbologyTemplate:
                    // The template is written only when the attachment supports symbology
                    // templates. Otherwise the value is dropped.
                    if (refElm.IsSymbologyTemplateSupported)
                        refElm.SymbologyTemplate = (String.IsNullOrEmpty(value) || value == PropertyManager.GetLocalizedString("None")) ? String.Empty : value;
                    break;
                default:
                    break;
                }
            }
        /// <summary>
        /// Maps each display, snap, locate, line-style, raster, lighting and annotation-scale flag
        /// index to the matching attachment property. An unknown index reads as false.
        /// </summary>
        private bool GetRefBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefDisplay:
                    return refElm.Display;
                case PropertyIndex.RefSnap:
                    return refElm.Snap;
                case PropertyIndex.RefLocate:
                    return refElm.Locate;
                case PropertyIndex.RefScaleLS:
                    return refElm.ScaleLineStyles;
                case PropertyIndex.RefDisplayRR:
                    return refElm.DisplayRasterReferences;
                case PropertyIndex.RefUseLights:
                    return refElm.UseLights;
                case PropertyIndex.RefUseAnnotationScale:
                    return refElm.UseAnnotationScale;
                default:
                    return false;
                }
            }
        /// <summary>
        /// Mirrors GetRefBooleanDelegate over the same seven indexes. An unknown index is ignored,
        /// as no default case is present.
        /// </summary>
        private void SetRefBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefDisplay:
                    refElm.Display = value;
                    break;
                case PropertyIndex.RefSnap:
                    refElm.Snap = value;
                    break;
                case PropertyIndex.RefLocate:
                    refElm.Locate = value;
                    break;
                case PropertyIndex.RefScaleLS:
                    refElm.ScaleLineStyles = value;
                    break;
                case PropertyIndex.RefDisplayRR:
                    refElm.DisplayRasterReferences = value;
                    break;
                case PropertyIndex.RefUseLights:
                    refElm.UseLights = value;
                    break;
                case PropertyIndex.RefUseAnnotationScale:
                    refElm.UseAnnotationScale = value;
                    break;
                }
            }
        private double GetRefDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefTransparency:
                    // Transparency is shown as a percentage. For example, a stored fraction of
                    // 0.25 is shown as 25.0.
                    return refElm.Transparency * 100.0;
                case PropertyIndex.RefScale:
                    return refElm.DisplayScale;
                default:
                    return 0.0;
                }
            }
        /// <summary>
        /// The out point is assigned on every path. Any index other than RefOffset gives the origin
        /// (0, 0, 0).
        /// </summary>
        private void GetRefPointDelegate(out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefOffset:
                    // The offset is stored in UORs and is converted to meters using the
                    // attachment's own model reference before it is shown.
                    point = refElm.Offset;
                    PropertyManager.UORsToMeters(ref point, refElm.GetModelReference());
                    break;
                default:
                    point = new DPoint3d(0.0, 0.0, 0.0);
                    break;
                }
            }
        /// <summary>
        /// Unlike the other attachment setters, an unexpected index here throws ECObjectsException
        /// instead of being ignored.
        /// </summary>
        private void SetRefIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefGeoAttach:
                    // The int is cast to AttachmentMethod without a range check, so any value the
                    // pane passes is written as it is.
                    refElm.AttachMethod = (Attachment.AttachmentMethod)value;
                    break;
                default:
                    throw new ECObjectsException("Erroneous property index");
                }
            }
        /// <summary>
        /// Reports only the two geographic attach methods by their enum value. For example,
        /// GeographicTransform gives its own int, while any non-geographic method gives 0, so all
        /// of them look the same in the pane.
        /// </summary>
        private int GetRefIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;
            Attachment.AttachmentMethod attachMethod;

            switch (propertyIndex)
                {
                case PropertyIndex.RefGeoAttach:
                    attachMethod = refElm.AttachMethod;
                    return (Attachment.AttachmentMethod.GeographicReproject == attachMethod || Attachment.AttachmentMethod.GeographicTransform == attachMethod) ? (int)attachMethod : 0;
                default:
                    return 0;
                }
            }
        /// <summary>
        /// RefGeoAttach becomes read-only when the attachment cannot be projected geographically.
        /// This callback treats every other index as writable.
        /// </summary>
        private bool RefPropertyReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Attachment refElm = (Attachment)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.RefGeoAttach:
                    return !refElm.CanGeographicProject;
                default:
                    return false;
                }
            }
        }
    }
