/*
 * Supplies the property-pane definitions and value callbacks for shared cell instances, notes and
 * section clips. Each lightweight type is built from a getter and a setter delegate. The pane
 * calls these with the element as instanceData and a PropertyIndex as propertyData, and each
 * delegate branches on that index. Separate null delegates hide or lock AnnotationScale when the
 * element is not an annotation or its model propagates annotation scale. Section clip lengths and
 * origin are converted between the model's UORs and meters on every read and write, so the pane
 * works in meters while the element keeps UORs.
 */
using System;

using Bentley.ECObjects;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Geometry;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;
using ECObjectsException = Bentley.ECObjects.ECObjectsException.ECObjectsException;

namespace Bentley.Properties
{
    /// <summary>
    /// The MstnElementPropertyEnabler defines a schema containing the properties of a microstation element.
    /// The enabler contains methods to retrieve the properties for a given element.
    /// </summary>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    #region MstnElementPropertyEnabler Members
    {
        #region Cell Instance properties & methods

        /// <summary>
        /// Decides how AnnotationScale is shown for a shared cell instance. Any other property
        /// index, or an instance that is not a SharedCellInstance, is reported NotNull and left
        /// alone. A non-annotation cell reports Unsettable. So does an annotation cell whose model
        /// propagates annotation scale, because the scale is then governed by the model rather than
        /// by the cell. Only an annotation cell in a non-propagating model gets an editable scale.
        /// </summary>
        LWIsNullReturnValue SharedCellInstanceScaleNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex index = (PropertyIndex)propertyData;
            if (index != PropertyIndex.AnnotationScale)
                return LWIsNullReturnValue.NotNull;

            // The is-check comes before the cast below, so other instance types pass as NotNull
            // instead of throwing.
            if (!(instanceData is SharedCellInstance))
                return LWIsNullReturnValue.NotNull;

            SharedCellInstance cell = (SharedCellInstance)instanceData;
            if (!cell.IsAnnotation)
                return LWIsNullReturnValue.Unsettable;

            // This is reached only for annotation cells, because the IsAnnotation test above
            // returns first.
            if (cell.GetModelReference().IsPropagateAnnotationScale)
                return LWIsNullReturnValue.Unsettable;

            return LWIsNullReturnValue.NotNull;
            }
        
        /// <summary>
        /// Lazily creates and returns a class to hold Microstation Cell element properties.
        /// </summary>
        LightweightClass SharedCellInstanceClass
            {
            get
                {
                // The class is built on the first access and cached in the field, so every later
                // call returns the same class with its delegates already attached.
                if (m_sharedCellInstanceClass == null)
                    {
                    PropertyCategory genCat = PropertyCategory.GeneralCategory;
                    PropertyCategory dispCat = PropertyCategory.DisplayCategory;
                    m_sharedCellInstanceClass = new LightweightClass("MstnSharedCellInstanceProperties");
                    PropertyManager.SetElementReadOnlyDelegate(m_sharedCellInstanceClass);
                    ECPropertyPane.SetDontShowNullProperties(m_sharedCellInstanceClass);
                    PropertyExtendedType pointET           = PropertyExtendedType.DPoint3d;
                    PropertyExtendedType annotationScaleET = PropertyExtendedType.Scale;
                    // The name type has no setter, so Name can only be read through this type.
                    LightweightStringType  cellNameType    = new LightweightStringType (GetSharedCellInstanceStringDelegate, null);
                    LightweightDPoint3dType cellPointType  = new LightweightDPoint3dType (GetSharedCellInstancePointDelegate, SetSharedCellInstancePointDelegate);
                    LightweightBooleanType  annotationType = new LightweightBooleanType(GetSharedCellInstanceBooleanDelegate, SetSharedCellInstanceBooleanDelegate);

                    LightweightDoubleType valueType  = new LightweightDoubleType ( GetDoubleParamsDelegate, SetDoubleParamsDelegate);
                    LightweightScaleType annotaionScaleType = new LightweightScaleType(GetSharedCellInstanceScaleDelegate, SetSharedCellInstanceScaleDelegate);
                    // AnnotationScale gets its own null delegate, covering the annotation and
                    // propagation rules. The display null delegate assigned further down is not
                    // used for it.
                    annotaionScaleType.IsNullDelegate = new IsNullDelegate(SharedCellInstanceScaleNullDelegate);

                    // Origin and Point share one point type. The point delegates tell them apart
                    // by the PropertyIndex passed as property data, Origin versus InsertionPoint.
                    this.AddProperty (m_sharedCellInstanceClass, "Origin",            pointET, SortPriority.ElementDescr, dispCat, PropertyIndex.Origin,  false, cellPointType, true, false, "InsertionPoint");
                    this.AddProperty (m_sharedCellInstanceClass, "Point",             pointET, SortPriority.ElementDescr, dispCat, PropertyIndex.InsertionPoint, false, cellPointType, true, false, "Coordinates");
                    // The returned property is kept so that it can be hidden from the pane after
                    // the class is filled.
                    IECProperty propName = AddProperty (m_sharedCellInstanceClass, "Name",            PropertyExtendedType.None, SortPriority.ElementDescr, genCat, PropertyIndex.Name,  true,  cellNameType, "Name");
                    // IsAnnotation and AnnotationPurpose share one boolean type and are told apart
                    // only by their PropertyIndex.
                    AddProperty (m_sharedCellInstanceClass, "IsAnnotation",    PropertyExtendedType.None, SortPriority.Priority,    genCat, PropertyIndex.IsAnnotation,  false, annotationType, null);
                    AddProperty (m_sharedCellInstanceClass, "AnnotationPurpose",   PropertyExtendedType.None, SortPriority.Priority,    genCat, PropertyIndex.AnnotationPurpose,  true, annotationType, null);
                    AddProperty (m_sharedCellInstanceClass, "AnnotationScale", annotationScaleET, SortPriority.OleTransparent, genCat, PropertyIndex.AnnotationScale, false, annotaionScaleType, null);

                    ECPropertyPane.HideProperty(propName);// We'll rely on having Element.Name instead

                    // One SharedCellDisplayNullDelegate instance is shared by the point, double
                    // and boolean types, so all of them follow the same null rules.
                    IsNullDelegate sharedCelIsNullDelegate = new IsNullDelegate(SharedCellDisplayNullDelegate);
                    cellPointType.IsNullDelegate = sharedCelIsNullDelegate;
                    valueType.IsNullDelegate = sharedCelIsNullDelegate;
                    annotationType.IsNullDelegate = sharedCelIsNullDelegate;
                    }
                return m_sharedCellInstanceClass;
                }
            }

        /// <summary>
        /// Returns shared cell instance properties.
        /// </summary>
        /// <param name="propertyList">The instance list to which the properties are added.</param>
        /// <param name="mstnElement">The element whose properties are requested.</param>
        /// <param name="categoryMask">The mask defining which property categoires to include.</param>
        PropertyStatus GetSharedCellInstanceProperties(ECInstanceList propertyList, Bentley.Internal.MicroStation.Elements.Element mstnElement, PropertyCategory categoryMask)
            {
            // Instances are appended in a fixed order: graphics header, rotation, scale, the
            // cell's own properties, then lock state. Each one wraps the same element.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(HasScaleClass.CreateInstance(mstnElement));
            propertyList.Add(SharedCellInstanceClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            // Success is returned unconditionally once the five instances have been appended.
            return PropertyStatus.Success;
            }
        #endregion

        #region Note & TextString properties & methods

        public IECInstance TextStringEditorET
            {
            get
                {
                // The extended type is created once and cached. Later calls reuse the same
                // instance with its editor and formatter already registered.
                if (m_textStringEditorET == null)
                    {
                    m_textStringEditorET = ECPropertyPane.CreateExtendedType("TextStringProperties");
                    //Specify that the FormattedTextDialog UIType Editor should be used on this class
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_textStringEditorET, typeof(TextStringEditor));

                    // The formatter controls how the string value is displayed in the pane, while
                    // the UI editor above handles editing it.
                    ECPropertyPane.SetExtendedTypePropertyValueFormatter(m_textStringEditorET, new StringPropertyFormatter());
                    }
                return m_textStringEditorET;
                }
            }

        /// <summary>
        /// Returns true, meaning read-only, when the text behind the property does not report
        /// IsSimpleString. For a Note the test uses the note's text element, whatever the property
        /// index. For Text and TextNode only the TextString index is checked. Every other element
        /// type, index or failed cast yields false, so the property stays editable.
        /// </summary>
        bool TextPropertyReadOnlyDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propVal)
            {
            Element eElem = instanceDataIn as Element;

            switch (eElem.Type)
                {
                case Element.ElementType.Note:
                    {
                    Note note = eElem as Note;
                    // An element typed as Note that is not a Note object breaks out of the switch
                    // and returns false.
                    if (note == null)
                        break;
                    Element teElem = note.TextElement;
                    Text text = teElem as Text;
                    // If the note's text element is not a Text, the property is treated as
                    // editable.
                    return text != null && !text.IsSimpleString;
                    }
                case Element.ElementType.Text:
                case Element.ElementType.TextNode:
                    {
                    Text text = eElem as Text;
                    PropertyIndex propIndex = (PropertyIndex) propertyDataIn;
                    if (propIndex == PropertyIndex.TextString)
                        return !text.IsSimpleString;
                    break;
                    }
                default:
                    break;
                }
            return false;
            }

        /// <summary>
        /// Returns the note's text only for the TextString index. A non-Note instance, or any other
        /// index, yields an empty string rather than null.
        /// </summary>
        string GetNoteStringDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            Note note = instanceDataIn as Note;
            if (note != null)
                {
                PropertyIndex propIndex = (PropertyIndex) propertyDataIn;

                if (propIndex == PropertyIndex.TextString)
                    {
                    return note.TextString;
                    }
                // otherwise, we're confused at how it got here...
                }
            return String.Empty;
            }

        /// <summary>
        /// Writes the text string to a note. A non-Note instance throws ECObjectsException, while a
        /// Note with any index other than TextString is silently ignored.
        /// </summary>
        void SetNoteStringDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
            {
            Note note = instanceDataIn as Note;
            if (note != null)
                {
                PropertyIndex propIndex = (PropertyIndex) propertyDataIn;

                if (propIndex != PropertyIndex.TextString)
                    return;

                note.TextString = valueIn;
                }
            else
                {
                throw new ECObjectsException("Erroneous element type");
                }
            }

        /// <summary>
        /// Only IsAnnotation is backed by the note. Every other index, and any non-Note instance,
        /// reads as false.
        /// </summary>
        bool GetNoteBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Note note = instanceData as Note;
            if (note != null)
                {
                PropertyIndex index = (PropertyIndex) propertyData;
                if (index == PropertyIndex.IsAnnotation)
                    return note.IsAnnotation;
                }
            return false;
            }

        /// <summary>
        /// Writes IsAnnotation to a note. Non-Note instances and other indices are ignored without
        /// error.
        /// </summary>
        void SetNoteBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
            Note note = instanceData as Note;
            if (note != null)
                {
                PropertyIndex index = (PropertyIndex) propertyData;
                if (index != PropertyIndex.IsAnnotation)
                    return;

                note.IsAnnotation = value;
                }
            }

        /// <summary>
        /// The out parameter starts as null and stays null unless the instance is a Note and the
        /// index is AnnotationScale.
        /// </summary>
        void GetNoteScaleDelegate(out object scale, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            scale = null;
            Note note = instanceData as Note;
            if (note != null)
                {
                PropertyIndex index = (PropertyIndex) propertyData;
                if (index != PropertyIndex.AnnotationScale)
                    return;
                
                scale = note.AnnotationScale;
                }
            }

        void SetNoteScaleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
            {
            Note note = instanceData as Note;
            if (note != null)
                {
                PropertyIndex index = (PropertyIndex) propertyData;
                if (index != PropertyIndex.AnnotationScale)
                    return;

                // The 'as' cast means a value that is not a Scale is stored as null rather than
                // raising an exception.
                note.AnnotationScale = value as Bentley.Internal.MicroStation.Scale;
                }
            }

        /// <summary>
        /// Uses the same rules as the shared cell version. Other indices and non-Note instances
        /// report NotNull. A note that is not an annotation, or whose model propagates annotation
        /// scale, reports Unsettable.
        /// </summary>
        LWIsNullReturnValue NoteScaleNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex index = (PropertyIndex)propertyData;
            if (index != PropertyIndex.AnnotationScale)
                return LWIsNullReturnValue.NotNull;

            if (!(instanceData is Note))
                return LWIsNullReturnValue.NotNull;

            Note note = (Note)instanceData;
            if (!note.IsAnnotation)
                return LWIsNullReturnValue.Unsettable;

            if (note.GetModelReference().IsPropagateAnnotationScale)
                return LWIsNullReturnValue.Unsettable;

            return LWIsNullReturnValue.NotNull;
            }
        
        /// <summary>
        /// Lazily creates and returns a class to hold Microstation Note element properties.
        /// </summary>
        LightweightClass NoteClass
            {
            get
                {
                // The class is built once on first access and cached in the field. After that it
                // is returned directly.
                if (m_noteClass == null)
                    {
                    m_noteClass = new LightweightClass("NoteProperties");
                    ECPropertyPane.SetDontShowNullProperties(m_noteClass);
                    PropertyExtendedType annotationScaleET = PropertyExtendedType.Scale;
                    LightweightStringType  noteStringType  = new LightweightStringType  (GetNoteStringDelegate, SetNoteStringDelegate);
                    LightweightBooleanType  annotationType = new LightweightBooleanType (GetNoteBooleanDelegate, SetNoteBooleanDelegate);
                    
                    LightweightScaleType annotaionScaleType = new LightweightScaleType (GetNoteScaleDelegate, SetNoteScaleDelegate);
                    annotaionScaleType.IsNullDelegate = new IsNullDelegate(NoteScaleNullDelegate);

                    // The read-only delegate is attached only to the string type. IsAnnotation and
                    // AnnotationScale therefore remain settable whatever the text content is.
                    ReadOnlyDelegate textPropertyReadOnlyDelegate = new ReadOnlyDelegate(TextPropertyReadOnlyDelegate);

                    noteStringType.IsReadOnlyDelegate = textPropertyReadOnlyDelegate;

                    // TextString is given TextStringEditorET, so the pane edits it with
                    // TextStringEditor and displays it through StringPropertyFormatter.
                    AddPropertyNSCategoryExtendedType (m_noteClass, "TextString", TextStringEditorET, SortPriority.MeshFaceData, ContentsCategory, PropertyIndex.TextString, false, noteStringType, null);

                    // IsAnnotation and AnnotationScale are placed in FormattingCategory, while
                    // TextString sits in ContentsCategory.
                    AddPropertyNSCategory (m_noteClass, "IsAnnotation",      PropertyExtendedType.None, SortPriority.Priority,    FormattingCategory, PropertyIndex.IsAnnotation,  false, annotationType, null);
                    AddPropertyNSCategory (m_noteClass, "AnnotationScale",   annotationScaleET, SortPriority.OleTransparent, FormattingCategory, PropertyIndex.AnnotationScale, false, annotaionScaleType, null);
                    }
                return m_noteClass;
                }
            }
        #endregion

        #region Section Clip properties & methods
        
        /// <summary>
        /// Maps each crop or PreserveUp index to the matching flag on the clip. Unknown indices and
        /// non-SectionClip instances read as false.
        /// </summary>
        bool GetSectionClipBooleanDelegate(object instanceData,  object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SectionClip clip = instanceData as SectionClip;
            if (clip != null)
                {
                PropertyIndex index = (PropertyIndex)propertyData;
                switch (index)
                    {
                    case PropertyIndex.LeftCrop:
                        return clip.LeftCrop;
                    case PropertyIndex.RightCrop:
                        return clip.RightCrop;
                    case PropertyIndex.FrontCrop:
                        return clip.FrontCrop;
                    case PropertyIndex.BackCrop:
                        return clip.BackCrop;
                    case PropertyIndex.TopCrop:
                        return clip.TopCrop;
                    case PropertyIndex.BottomCrop:
                        return clip.BottomCrop;
                    case PropertyIndex.PreserveUp:
                        return clip.PreserveUp;
                    }
                }
            return false;
            }

        /// <summary>
        /// Writes the flag chosen by the index. A non-SectionClip instance or an index outside the
        /// crop and PreserveUp set changes nothing.
        /// </summary>
        void  SetSectionClipBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {   
            SectionClip clip = instanceData as SectionClip;
            if (clip != null)
                {
                PropertyIndex index = (PropertyIndex)propertyData;
                switch (index)
                    {
                    case PropertyIndex.LeftCrop:
                        clip.LeftCrop = value;
                        break;
                    case PropertyIndex.RightCrop:       
                        clip.RightCrop = value;
                        break;
                    case PropertyIndex.FrontCrop:
                        clip.FrontCrop = value;
                        break;
                    case PropertyIndex.BackCrop:
                        clip.BackCrop = value;
                        break;
                    case PropertyIndex.TopCrop:
                        clip.TopCrop = value;
                        break;
                    case PropertyIndex.BottomCrop:
                        clip.BottomCrop = value;
                        break;
                    case PropertyIndex.PreserveUp:
                        clip.PreserveUp = value;
                        break;
                    }
                }
            }

        void SetSectionClipDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {   
            SectionClip clip = instanceData as SectionClip;
            if (clip == null)
                return;

            // The pane supplies meters, and the conversion happens before the switch, so every
            // case below stores UORs. For example, in a model with 1000 UORs per meter, an entry
            // of 2.5 becomes 2500.
            value = PropertyManager.MetersToUORs(value, clip.GetModelReference());

            PropertyIndex index = (PropertyIndex)propertyData;
            switch (index)
                {
                case PropertyIndex.FrontDepth:
                    clip.FrontDepth = value;
                    break;
                case PropertyIndex.BackDepth:
                    clip.BackDepth = value;
                    break;
                case PropertyIndex.TopHeight:
                    clip.TopHeight = value;
                    break;
                case PropertyIndex.BottomHeight:
                    clip.BottomHeight = value;
                    break;
                case PropertyIndex.ClipWidth:
                    // ClipWidth accepts only positive values, so zero or a negative width is
                    // dropped silently. Depths and heights accept any value.
                    if (value > 0)
                        clip.ClipWidth = value;
                    break;
                }
            }
        
        /// <summary>
        /// Reads the stored UOR value and converts it to meters for the pane, mirroring the setter.
        /// A non-SectionClip instance or an unknown index returns 0.0 without conversion.
        /// </summary>
        double GetSectionClipDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SectionClip clip = instanceData as SectionClip;
            if (clip == null)
                return 0.0;

            double result = 0.0;

            PropertyIndex index = (PropertyIndex)propertyData;
            switch (index)
                {
                case PropertyIndex.FrontDepth:
                    result = clip.FrontDepth;
                    break;
                case PropertyIndex.BackDepth:
                    result = clip.BackDepth;
                    break;
                case PropertyIndex.TopHeight:
                    result = clip.TopHeight;
                    break;
                case PropertyIndex.BottomHeight:
                    result = clip.BottomHeight;
                    break;
                case PropertyIndex.ClipWidth:
                    result = clip.ClipWidth;
                    break;
                default:
                    return 0.0;
                }
            // The conversion uses the clip's own model reference, so the meter value depends on
            // that model's units.
            result = PropertyManager.UORsToMeters(result, clip.GetModelReference());

            return result;
            }

        /// <summary>
        /// Only ClipOrigin is backed by the clip. A non-SectionClip instance or any other index
        /// yields the point (0, 0, 0).
        /// </summary>
        void GetSectionClipPointDelegate (out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SectionClip clip = instanceData as SectionClip;
            if (clip == null)
                {
                    point = new DPoint3d (0.0, 0.0, 0.0); 
                    return;
                }

            PropertyIndex index = (PropertyIndex)propertyData;
            if (index == PropertyIndex.ClipOrigin)
                {
                point =  clip.ClipOrigin;
                // The origin is read in UORs and converted to meters in place through the ref
                // parameter.
                PropertyManager.UORsToMeters(ref point, clip.GetModelReference()); 
                return;
                }
            point = new DPoint3d(0.0, 0.0, 0.0); 
            }

        /// <summary>
        /// For ClipOrigin, valueIn is converted from meters to UORs in place before it is stored.
        /// Other indices and non-SectionClip instances change nothing.
        /// </summary>
        void SetSectionClipPointDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
            {
            SectionClip clip = instanceData as SectionClip;
            if (clip != null)
                {
                PropertyIndex index = (PropertyIndex)propertyData;
                if (index == PropertyIndex.ClipOrigin)
                    {
                    PropertyManager.MetersToUORs(ref valueIn, clip.GetModelReference()); 
                    clip.ClipOrigin = valueIn;
                    }
                }
            }

        #endregion

    }
    #endregion MstnElementPropertyEnabler Members
}
