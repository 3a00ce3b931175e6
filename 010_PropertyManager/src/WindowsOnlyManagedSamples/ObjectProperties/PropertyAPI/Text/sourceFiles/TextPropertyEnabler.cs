/*
 * Exposes the properties of MicroStation text elements (string, style, font, size, justification,
 * line spacing, origin, colour, annotation state) as lightweight EC properties for a property
 * pane. The constructor builds the extended types and the typed accessor objects, then registers
 * every property on the supplied LightweightClass through the AddProperty helpers. Each property
 * carries a PropertyIndex, and each getter and setter delegate casts that value back to choose
 * which element attribute to read or write, mostly through a TextElementProcessor wrapped around
 * the element. Setters write into the element and then call CommitDocumentChanges. Separate
 * read-only and is-null delegates let the pane grey out or blank some properties depending on the
 * state of the element.
 */
using System;
using System.Drawing;

using Bentley.Geometry;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

using Bentley.MicroStation;
using Bentley.MicroStation.Text;
using Bentley.MicroStation.WinForms.ECPropertyPane;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Expressions;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.ECObjectsException;
using PropertyPane = Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.ECObjects.Lightweight;

namespace Bentley.Properties.TextProperties
    {
    /// <summary>
    /// Holds no per-element state: the element arrives as the instance data on each delegate call,
    /// so one enabler serves every text element shown through the class it fills.
    /// </summary>
    class TextPropertyEnabler // Text Elements
        {
        /// <summary>
        /// Receives the class passed to the constructor, and every property the constructor creates
        /// is added to it.
        /// </summary>
        private LightweightClass m_textClass;

        //Property Categories
        IECInstance m_textContentsCategory;
        /// <summary>
        /// Both category instances are stored from the constructor arguments, though the
        /// constructor registers properties using its parameters directly.
        /// </summary>
        IECInstance m_textFormattingCategory;

        //Property indices
        enum PropertyIndex
            {
            /// <summary>
            /// Each value is handed to a LightweightProperty as its index and comes back as the
            /// propertyData argument of the delegates, which cast it to PropertyIndex to pick a
            /// case, so the values must stay distinct; the gaps between them have no effect in this
            /// code.
            /// </summary>
            TextString = 300,
            FontName = 301,
            TextStyle = 303,
            LineSpacing = 304,
            Color = 305,

            FontBold = 353,
            FontUnderLine = 356,
            FontOverLine = 357,
            FontFractions = 358,
            FontVertical = 359,

            FontHeight = 360,
            FontWidth = 361,

            IsAnnotation = 362,
            TextUserOrigin = 363,
            TextJustification = 364,
            TextItalics = 365,
            TextSlantAngle = 366,
            TextLineSpacingType = 367,
            TextOrigin = 368,

            AnnotationScale = 369,

            };

        //Property sorting
        enum SortPriority:int
            {
            /// <summary>
            /// Member names mirror PropertyIndex so each registration picks the same-named entry;
            /// the value is cast to int and passed to SetPriority, and Color carries the largest
            /// value, 480000, while TextStyle carries the smallest, 153000.
            /// </summary>
            TextString = 290000,
            FontName = 280000,
            
            FontBold = 167000,
            FontUnderLine = 165000,
            FontOverLine = 164000,
            FontFractions = 163000,
            FontVertical = 162000,
            FontHeight = 161000,
            FontWidth = 160000,
            IsAnnotation = 159450,
            AnnotationScale = 159250,
            TextUserOrigin = 159000,
            TextOrigin = 158000,
            TextJustification = 157000,
            TextItalics = 156500,
            TextSlantAngle = 156000,
            LineSpacing = 155000,
            TextLineSpacingType = 154000,
            TextStyle = 153000,
            Color = 480000,
            };


        /// <summary>
        /// Registers one property with an IECInstance extended type and an IECInstance category;
        /// unlike the PropertyCategory overload it sets the extended type without a null check, and
        /// the property is added to targetClass before being returned so callers can adjust it
        /// further.
        /// </summary>
        private LightweightProperty AddProperty(LightweightClass targetClass, string name, IECInstance extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
            {
            LightweightProperty prop = new LightweightProperty(name, lwType, index);
            prop.SetExtendedType(extendedType);
            // A localized label replaces the display label only when the lookup returns non-null;
            // otherwise the property keeps whatever label LightweightProperty gives it from its
            // name.
            string localized = PropertyManager.GetLocalizedString(name);
            if (null != localized)
            	{
				prop.DisplayLabel = localized;
				}

            prop.SetCategory(category);
            prop.SetPriority((int)sortPriority);
            prop.SetDWGPropertyName(dwgName);
            prop.IsReadOnly = readOnly;
            targetClass.Add(prop);
            
            return prop;
            }
        /// <summary>
        /// Forwards unchanged to the IECInstance/IECInstance overload; it exists so the IECInstance
        /// extended type variant has the same NSCategory name as the enum variant used with
        /// IECInstance categories.
        /// </summary>
        private LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, IECInstance extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
            {
            return AddProperty(targetClass,name, extendedType, sortPriority, category, index, readOnly, lwType,dwgName);
            }

        //Property Categories are the orginal APIs
        private LightweightProperty AddProperty(LightweightClass targetClass, string name, IECInstance extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
            {
            // Variant taking the older PropertyCategory enum for the category but an IECInstance
            // extended type; the Color property goes through here with the colour extended type
            // and the Appearance category.
            LightweightProperty prop = new LightweightProperty(name, lwType, index);
            // A null extended type is skipped rather than passed to SetExtendedType, so callers
            // may register a property with no extended type.
            if (extendedType != null)
                {
                prop.SetExtendedType(extendedType);
                }
            string localized = PropertyManager.GetLocalizedString(name);
            if (null != localized)
                {
                prop.DisplayLabel = localized;
                }

            prop.SetCategory(category);
            prop.SetPriority((int)sortPriority);
            prop.SetDWGPropertyName(dwgName);
            prop.IsReadOnly = readOnly;
            targetClass.Add(prop);

            return prop;
            }

        /// <summary>
        /// Variant for the PropertyExtendedType enum, used for UserOrigin and Origin with the
        /// Linkage type and the Position category.
        /// </summary>
        private LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
            {
            LightweightProperty prop = new LightweightProperty(name, lwType, index);
            // Undefined is treated as "no extended type" and skipped; None is not Undefined, so
            // the AnnotationScale property still gets SetExtendedType(None).
            if (extendedType != PropertyExtendedType.Undefined)
                {
                prop.SetExtendedType(extendedType);
                }
            string localized = PropertyManager.GetLocalizedString(name);
            if (null != localized)
                {
                prop.DisplayLabel = localized;
                }

            prop.SetCategory(category);
            prop.SetPriority((int)sortPriority);
            prop.SetDWGPropertyName(dwgName);
            prop.IsReadOnly = readOnly;
            targetClass.Add(prop);

            return prop;
            }
        /// <summary>
        /// Combines an enum extended type with an IECInstance category by delegating to the enum
        /// overload with PropertyCategory.None and then replacing the category.
        /// </summary>
        private LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
            {
            // The enum overload cannot take an IECInstance category, so it is given None first and
            // SetCategory below overwrites it with the real category instance.
            LightweightProperty prop = AddProperty(targetClass, name, extendedType, sortPriority, PropertyCategory.None, index, readOnly, lwType, dwgName);
            prop.SetCategory(category);
            return prop;
            }

        //Read only delegate for properties, depending on element stuff
        private bool TextPropertyReadOnlyDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propVal)
            {
            // Returns true to mark the property read-only; anything that is not a Text element,
            // and any index not listed in the switch, is reported as editable.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement != null)
                {
                // This delegate is attached to the string, int and angle accessors, so it is asked
                // about every property using them, and only three indices change the answer.
                switch ((PropertyIndex)propertyDataIn)
                    {
                    case PropertyIndex.TextString:
                        {
                        // Text that is not a simple string cannot be edited through the
                        // single-string property, so TextString is locked for it.
                        if (ourTextElement.IsSimpleString == false)
                            {
                            return true;
                            }
                        break;
                        }
                    case PropertyIndex.FontVertical:
                        {
                        // Vertical is locked only when both conditions hold: the TextFontVertical
                        // capability is disabled and the element uses a TrueType font; with the
                        // capability enabled, the font is not even checked.
                        bool verticalCap = Session.Instance.IsCapabilityEnabled(ModificationCaps.TextFontVertical);
                        if (verticalCap == false)
                            {
                            TextElementProcessor ourProcessor = new TextElementProcessor(ref ourTextElement);
                            if (ourProcessor.HasTrueTypeFont == true)
                                {
                                return true;
                                }
                            }
                        break;
                        }

                    //Keep the slant angle grey if the element does not have italics
                    case PropertyIndex.TextSlantAngle:
                        {
                        TextElementProcessor ourProcessor = new TextElementProcessor(ref ourTextElement);
                        // The processor reports italics as an int, and only exactly 1 leaves the
                        // slant angle editable; 0 or any other value greys it out, matching the
                        // existing comment's intent.
                        if (1 != ourProcessor.Italics)
                            {
                            return true;
                            }
                        break;
                        }
                    }
                }
            return false;
            }


        /// <summary>
        /// TextClass is taken by ref and stored, and every property is added to that class object;
        /// the two category instances decide where contents and formatting properties appear, and
        /// textStringEditorET is used only as the extended type of TextString.
        /// </summary>
        public TextPropertyEnabler(ref LightweightClass TextClass, IECInstance textContentsCategory, IECInstance textFormattingCategory, IECInstance textStringEditorET)
            {
            this.m_textClass = TextClass;
            this.m_textContentsCategory = textContentsCategory;
            this.m_textFormattingCategory = textFormattingCategory;

            // Appearance and Position are PropertyCategory enum values, so properties using them
            // go through the PropertyCategory overloads instead of the IECInstance categories.
            PropertyCategory look = PropertyCategory.Appearance;
            PropertyCategory position = PropertyCategory.Position;

            PropertyExtendedType eType = PropertyExtendedType.FontStyle;
            PropertyExtendedType linkageType = PropertyExtendedType.Linkage;
            // None is deliberately distinct from Undefined: AddProperty skips Undefined but
            // applies None, so AnnotationScale is registered with an explicit None extended type.
            PropertyExtendedType scaleType = PropertyExtendedType.None;

            //Create all the delegates first
            LightweightStringType textStringAccess = new LightweightStringType(GetTextElementStringDelegate, SetTextElementStringDelegate);
            // Each accessor object pairs a getter and setter delegate for one value type; several
            // properties share one accessor, e.g. intAccess serves Vertical, Justification,
            // Italics, LineSpacingType and IsAnnotation, and the delegates tell them apart by
            // PropertyIndex.
            LightweightInt32Type intAccess = new LightweightInt32Type(GetTextElementIntDelegate, SetTextElementIntDelegate);
            LightweightDoubleType doubleAccess = new LightweightDoubleType(GetTextElementDoubleDelegate, SetTextElementDoubleDelegate);
            LightweightDPoint3dType doublePointAccess = new LightweightDPoint3dType(GetTextElementDPoint3dDelegate, SetTextElementDPoint3dDelegate);
            LightweightElementColorType eColorAccess = new LightweightElementColorType(GetTextElementColorDelegate, SetTextElementColorDelegate);
            LightWeightTextStyleType tsTypeAccess = new LightWeightTextStyleType(GetTextElementStyleDelegate, SetTextElementStyleDelegate);
            LightWeightTextAngleType tAngleTypeAccess = new LightWeightTextAngleType(GetTextElementAngleDelegate, SetTextElementAngleDelegate);
            LightWeightMstnFontType fontAccess = new LightWeightMstnFontType(GetTextElementFontDelegate, SetTextElementFontDelegate);
            LightweightScaleType scaleAccess = new LightweightScaleType(GetTextElementScaleDelegate, SetTextElementScaleDelegate);

            //Create the extended types
            IECInstance numericExtType = PropertyPane.CreateExtendedType("TextNumericProperties");
            // Height and Width share this numeric extended type, so its converter and formatter
            // apply to both.
            numericExtType.SetExtendedTypeTypeConverter(typeof(Bentley.Properties.TextProperties.TextPositiveNumTypeConverter));
            numericExtType.SetExtendedTypePropertyValueFormatter(new TextPositiveNumValueFormatter());

            IECInstance colorExtType = PropertyPane.CreateExtendedType("TextColor");
            colorExtType.SetExtendedTypeTypeConverter(typeof(TextColorTypeConverter));
            colorExtType.SetExtendedTypeWinFormUIEditor(typeof(Bentley.MicroStation.WinForms.ECPropertyPane.ColorEditor));
            colorExtType.SetExtendedTypePropertyValueFormatter(new TextColorPropertyFormatter());

            IECInstance lsExtType = PropertyPane.CreateExtendedType("TextLineSpacing");
            // Line spacing uses the ScaleTypeConverter type but the same positive-number formatter
            // as the numeric type.
            lsExtType.SetExtendedTypeTypeConverter(typeof(Bentley.Properties.TextProperties.ScaleTypeConverter));
            lsExtType.SetExtendedTypePropertyValueFormatter(new TextPositiveNumValueFormatter());

            // These three extended types are created by name only; no converter, editor or
            // formatter is attached to them here.
            IECInstance textJust = PropertyPane.CreateExtendedType("TextJustification");
            IECInstance textLSType = PropertyPane.CreateExtendedType("TextLineSpacingType");
            IECInstance fontNameExtType = PropertyPane.CreateExtendedType("FontName");

            IECInstance textAngleExtType = PropertyPane.CreateExtendedType("TextAngle");
            textAngleExtType.SetExtendedTypeTypeConverter(typeof(TextAngleTypeConnverter));
            // The angle type uses TextAngleTypeConnverter for conversion and an AngleTypeConverter
            // instance as its value formatter.
            textAngleExtType.SetExtendedTypePropertyValueFormatter(new AngleTypeConverter());

            IECInstance boolExtType = PropertyPane.CreateExtendedType("TextBool");
            boolExtType.SetExtendedTypeTypeConverter(typeof(TextBoolTypeConverter));

            //Assign the read only delegate to the correct delegates
            ReadOnlyDelegate roDelegate = TextPropertyReadOnlyDelegate;
            // Only these three accessors consult the read-only delegate; properties using the
            // double, point, colour, style, font and scale accessors are never greyed by it.
            textStringAccess.IsReadOnlyDelegate = roDelegate;
            intAccess.IsReadOnlyDelegate = roDelegate;
            tAngleTypeAccess.IsReadOnlyDelegate = roDelegate;

            IsNullDelegate isNullDelegate = TextScaleNullDelegate;
            // Only the scale accessor has an is-null delegate, so AnnotationScale is the only
            // property that can be forced to show as null.
            scaleAccess.IsNullDelegate = isNullDelegate;

            //Text Element Contents
            AddPropertyNSCategory(this.m_textClass, "TextString", textStringEditorET, SortPriority.TextString, textContentsCategory, PropertyIndex.TextString, false, textStringAccess, "Contents");
            // TextStyle passes the enum extended type FontStyle with an IECInstance category,
            // which selects the enum NSCategory overload.
            AddPropertyNSCategory(this.m_textClass, "TextStyle", eType, SortPriority.TextStyle, textContentsCategory, PropertyIndex.TextStyle, false, tsTypeAccess, "Style");

            //Text Element Properties
            AddPropertyNSCategory(this.m_textClass, "Vertical", boolExtType, SortPriority.FontVertical, textFormattingCategory, PropertyIndex.FontVertical, false, intAccess, "Direction");
            AddPropertyNSCategory(this.m_textClass, "FontName", fontNameExtType, SortPriority.FontName, textFormattingCategory, PropertyIndex.FontName, false, fontAccess, "Font Name");
            AddPropertyNSCategory(this.m_textClass, "Height", numericExtType, SortPriority.FontHeight, textFormattingCategory, PropertyIndex.FontHeight, false, doubleAccess, "Height");
            AddPropertyNSCategory(this.m_textClass, "Width", numericExtType, SortPriority.FontWidth, textFormattingCategory, PropertyIndex.FontWidth, false, doubleAccess, "Width");
            AddPropertyNSCategory(this.m_textClass, "Justification", textJust, SortPriority.TextJustification, textFormattingCategory, PropertyIndex.TextJustification, false, intAccess, "Justify");
            AddPropertyNSCategory(this.m_textClass, "SlantAngle", textAngleExtType, SortPriority.TextSlantAngle, textFormattingCategory, PropertyIndex.TextSlantAngle, false, tAngleTypeAccess, "Obliquing");
            AddPropertyNSCategory(this.m_textClass, "Italics", boolExtType, SortPriority.TextItalics, textFormattingCategory, PropertyIndex.TextItalics, false, intAccess, "Italics");
            AddPropertyNSCategory(this.m_textClass, "LineSpacingType", textLSType, SortPriority.TextLineSpacingType, textFormattingCategory, PropertyIndex.TextLineSpacingType, false, intAccess, "Line space style");
            AddPropertyNSCategory(this.m_textClass, "LineSpacing", lsExtType, SortPriority.LineSpacing, textFormattingCategory, PropertyIndex.LineSpacing, false, doubleAccess, "Line space distance");
            // UserOrigin is registered with a null DWG property name, unlike Origin, which maps to
            // the DWG name "Origin".
            AddProperty(this.m_textClass, "UserOrigin", linkageType, SortPriority.TextUserOrigin, position, PropertyIndex.TextUserOrigin, false, doublePointAccess, null);
            // The Origin property is kept in a variable so it can be hidden after registration; it
            // stays on the class and accessible through the point delegates.
            LightweightProperty origProp = AddProperty(this.m_textClass, "Origin", linkageType, SortPriority.TextOrigin, position, PropertyIndex.TextOrigin, false, doublePointAccess, "Origin");
            // Color is the only property registered through the IECInstance extended type with
            // PropertyCategory overload, placing it in Appearance instead of the formatting
            // category.
            AddProperty(this.m_textClass, "Color", colorExtType, SortPriority.Color, look, PropertyIndex.Color, false, eColorAccess, "Color");
            AddPropertyNSCategory(this.m_textClass, "IsAnnotation", boolExtType, SortPriority.IsAnnotation, textFormattingCategory, PropertyIndex.IsAnnotation, false, intAccess, "IsAnnotation");
            // AnnotationScale relies on TextScaleNullDelegate to appear null when the element is
            // not an annotation or its model propagates annotation scale.
            AddPropertyNSCategory(this.m_textClass, "AnnotationScale", scaleType, SortPriority.AnnotationScale, textFormattingCategory, PropertyIndex.AnnotationScale, false, scaleAccess, "AnnotationScale");

            // Hiding happens last, after the property has been added to the class.
            PropertyPane.HideProperty(origProp);
            }

        //Int delegates
        private int GetTextElementIntDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Getters return 0 instead of throwing when the instance is not Text; the same 0 is
            // returned for any index not handled below.
            Text ourTextElement = instanceDataIn as Text;
            if(ourTextElement == null)
                return 0;
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);
            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.TextStyle:
                    // TextStyleID is read from the element itself here, while the style delegate
                    // reads it through the processor.
                    return ourTextElement.TextStyleID;
                case PropertyIndex.TextJustification:
                    return processor.Justification;
                case PropertyIndex.TextLineSpacingType:
                    return processor.LineSpacingType;
                case PropertyIndex.TextItalics:
                    return processor.Italics;
                case PropertyIndex.FontVertical:
                    // Booleans become ints through Convert.ToInt32, so true yields 1 and false
                    // yields 0 for the bool extended type to display.
                    return Convert.ToInt32(processor.Vertical);
                case PropertyIndex.IsAnnotation:
                    return Convert.ToInt32(ourTextElement.IsAnnotation);
                }
            return 0;
            }
        private void SetTextElementIntDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, int valueIn)
            {
            // A non-Text instance is silently ignored, with no commit.
            Text ourTextElement = instanceDataIn as Text;
            if(ourTextElement == null)
                return;
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);
            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.TextStyle:
                    {
                    // The int is cast to uint, so a value of -1 would become uint.MaxValue; this
                    // case sets the style by ID without the checks done in the style delegate.
                    ourTextElement.SetTextStyleByID((uint)valueIn);
                    break;
                    }
                case PropertyIndex.TextJustification:
                    {
                    processor.Justification = valueIn;
                    break;
                    }
                case PropertyIndex.TextLineSpacingType:
                    {
                    processor.LineSpacingType = valueIn;
                    break;
                    }
                case PropertyIndex.TextItalics:
                    {
                    processor.Italics = valueIn;
                    break;
                    }
                case PropertyIndex.FontVertical:
                    {
                    // Convert.ToBoolean treats any non-zero int as true, so 2 sets vertical just
                    // as 1 does, and only 0 clears it.
                    bool checkVert = Convert.ToBoolean(valueIn);
                    processor.Vertical = checkVert;
                    break;
                    }
                case PropertyIndex.IsAnnotation:
                    {
                    bool election = Convert.ToBoolean(valueIn);
                    ourTextElement.IsAnnotation = election;
                    // Turning annotation on copies the model's sheet-definition annotation scale
                    // onto the element; turning it off leaves the stored scale untouched.
                    if (true == election)
                        {
                        ModelHandle handle = ourTextElement.GetModelReference().ModelHandle;
                        ourTextElement.AnnotationScale = handle.SheetDefinition.AnnotationScale;
                        // The model handle is released after the scale has been read, so the
                        // handle is not used beyond this block.
                        handle.ReleaseModel();
                        }
                    break;
                    }
                default:
                    // Unhandled indices return before the commit, so nothing is written for them.
                    return;
                }
            // Each handled case ends here, so the change made through the element or its processor
            // is committed once per call.
            ourTextElement.CommitDocumentChanges();
            }

        //String delegates

        private void SetTextElementStringDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
            {
            // Unlike the string getter, which returns empty, the setter throws when the instance
            // is not a Text element.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.TextString:
                    {
                    // Editing is only reached for simple strings when the read-only delegate is
                    // honoured by the pane, since TextString is locked otherwise.
                    ourTextElement.TextString = valueIn;
                    break;
                    }
                default:
                    return;
                }
            ourTextElement.CommitDocumentChanges();
            }
        private string GetTextElementStringDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Non-Text instances and unknown indices both yield string.Empty instead of null.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                return string.Empty;
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.TextString:
                    {
                    return ourTextElement.TextString;
                    }
                default:
                    return string.Empty;
                }
            }

        //Double delegates
        private double GetTextElementDoubleDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Returns 0 for a non-Text instance or an unhandled index, matching the int getter.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                return 0;
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);

            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.LineSpacing:
                    return processor.LineSpacing;
                case PropertyIndex.FontHeight:
                    return processor.Height;
                case PropertyIndex.FontWidth:
                    return processor.Width;
                }
            return 0;
            }
        private void SetTextElementDoubleDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, double valueIn)
            {
            // The double setter throws for non-Text instances; every index that reaches the
            // switch, handled or not, falls through to the commit.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);

            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.LineSpacing:
                    {
                    // LineSpacing, Height and Width are written through the processor and take
                    // effect on the element when CommitDocumentChanges runs below.
                    processor.LineSpacing = valueIn;
                    break;
                    }
                case PropertyIndex.FontHeight:
                    {
                    processor.Height = valueIn;
                    break;
                    }
                case PropertyIndex.FontWidth:
                    {
                    processor.Width = valueIn;
                    break;
                    }
                }
            ourTextElement.CommitDocumentChanges();
            }

        //Point delegates
        private void GetTextElementDPoint3dDelegate(out DPoint3d valueOut, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // The out value is set to the zero point first, so an unhandled index returns (0,0,0);
            // the exception below still leaves it assigned as C# requires for out parameters.
            valueOut = new DPoint3d(0,0,0);

            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            MicroStation.Text.TextBlock doc = ourTextElement.Document;

            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.TextUserOrigin:
                    {
                    // Both origins are read from the element's TextBlock document and then
                    // converted with UORsToMeters using the element's model, so the pane shows
                    // converted values.
                    doc.GetTextUserOrigin(out valueOut);
                    PropertyManager.UORsToMeters(ref valueOut, ourTextElement.GetModelReference());
                    break;
                    }
                case PropertyIndex.TextOrigin:
                    {
                    doc.GetTextOrigin(out valueOut);
                    PropertyManager.UORsToMeters(ref valueOut, ourTextElement.GetModelReference());
                    break;
                    }
                }
            }
        private void SetTextElementDPoint3dDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, ref DPoint3d valueIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            MicroStation.Text.TextBlock doc = ourTextElement.Document;

            switch ((PropertyIndex)propertyDataIn)
                {
                case PropertyIndex.TextUserOrigin:
                    {
                    // The incoming point is converted with MetersToUORs before being stored,
                    // reversing the getter; because valueIn is passed by ref, the caller's point
                    // is changed in place.
                    PropertyManager.MetersToUORs(ref valueIn, ourTextElement.GetModelReference());
                    doc.SetTextUserOrigin(ref valueIn);
                    break;
                    }
                case PropertyIndex.TextOrigin:
                    {
                    PropertyManager.MetersToUORs(ref valueIn, ourTextElement.GetModelReference());
                    doc.SetTextOrigin(ref valueIn);
                    break;
                    }
                default:
                    break;
                }
            // The commit runs for every index, including the default case that changed nothing.
            ourTextElement.CommitDocumentChanges();
            }

        //Color delegates
        private void GetTextElementColorDelegate(out ElementColor valueOut, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            // The processor is created before the switch, so it exists even for indices other than
            // Color.
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.Color:
                    {
                    valueOut = processor.Color;
                    break;
                    }
                default:
                    // Any index other than Color yields a null colour.
                    valueOut = null;
                    break;
                }
            }
        private void SetTextElementColorDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, ElementColor valueIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            TextElementProcessor processor = new TextElementProcessor(ref ourTextElement);
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.Color:
                    {
                    processor.Color = valueIn;
                    break;
                    }
                default:
                    break;
                }
            ourTextElement.CommitDocumentChanges();
            }

        //Text Angle delegates
        private void GetTextElementAngleDelegate(out Object valueOut, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Throws for non-Text instances; the processor is only created inside the SlantAngle
            // case.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");

            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.TextSlantAngle:
                    {
                    TextElementProcessor textProcessor = new TextElementProcessor(ref ourTextElement);
                    // The slant angle is passed through as an object, so its type is whatever the
                    // processor returns and the angle extended type converts it for display.
                    valueOut = textProcessor.SlantAngle;
                    break;
                    }
                default:
                    valueOut = null;
                    break;
                }
            }
        private void SetTextElementAngleDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn,Object valueIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.TextSlantAngle:
                    {
                    TextElementProcessor textProcessor = new TextElementProcessor(ref ourTextElement);
                    // The object from the pane is handed to the processor unchanged; any
                    // conversion is left to the processor and the angle type converter.
                    textProcessor.SlantAngle = valueIn;
                    break;
                    }
                default:
                    break;
                }
            ourTextElement.CommitDocumentChanges();
            }

        //Style delegates
        private void GetTextElementStyleDelegate(out object style, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue)
            {
            // Starts from null so every early return leaves the pane with no style; the index
            // check comes before the instance check.
            style = null;
            if (PropertyIndex.TextStyle != (PropertyIndex)propertyData) { return; }

            Text text = instanceData as Text;
            // The model reference is looked up from the property value's instance, and a missing
            // model returns null just like a non-Text element.
            ModelReference model = PropertyManager.GetModelRefFromInstance(propValue.Instance);
            if (text == null || model == null) { return; }

            int styleID = new TextElementProcessor(ref text).TextStyleID;
            // IDs below 1 are returned as a boxed int instead of a TextStyle, e.g. an ID of 0
            // yields style = 0, which the setter accepts back through its int branch.
            if (styleID < 1) { style = styleID; return; }

            // Positive IDs are resolved to a TextStyle object from the element's own DgnFile.
            style = TextStyle.GetByIDInFile((uint)styleID, text.DgnFile);
            }

        private void SetTextElementStyleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value)
            {
            // Ignores every index other than TextStyle and any non-Text instance, without
            // committing.
            if (PropertyIndex.TextStyle != (PropertyIndex)propertyData) { return; }

            Text text = instanceData as Text;
            if (text == null) { return; }

            int styleID = 0;

            if (value is TextStyle)
                {
                TextStyle newTextStyle = value as TextStyle;
                // A chosen TextStyle object is mapped to a style in the master file, since only
                // its ID is stored on the element.
                Bentley.Internal.MicroStation.DgnFileObject masterFile = Bentley.Internal.MicroStation.DgnFileObject.GetMasterFile();
                
                // A style missing from the master file is copied there, and the ID of the copy is
                // used.
                if (!newTextStyle.IsStylePresentInFile(masterFile.DgnFileIntPtr))
                    {
                    TextStyle copiedTextStyle = newTextStyle.CopyToFile(masterFile.DgnFileIntPtr);
                    styleID = (int)copiedTextStyle.ID;
                    }
                else
                    {
                    // When a style of that name already exists, the master file's copy found by
                    // name supplies the ID, even if the chosen object came from elsewhere.
                    TextStyle sameNameIndexTextStyle = TextStyle.GetByNameInFile(newTextStyle.Name, masterFile.DgnFileIntPtr);
                    styleID = (int)sameNameIndexTextStyle.ID;
                    }
                }
            else if (value is int)
                {
                // An int is used as the style ID directly, e.g. the 0 returned by the getter for
                // elements with no style.
                styleID = (int)value;
                }
            else
                {
                // Values that are neither TextStyle nor int are ignored, leaving the element
                // unchanged.
                return;
                }

            if (styleID != -1) //-1 when a user has hit X right after opening the ColorEditor controll
                {
                // The style is applied by ID and committed only in this branch, so a -1 value
                // changes nothing.
                text.SetTextStyleByID((uint)styleID);

                text.CommitDocumentChanges();
                }
            }

        //Mstn Font delegates
        private void GetTextElementFontDelegate(out object valueOut, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Throws for non-Text instances; any index other than FontName returns a null font.
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");

            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.FontName:
                    {
                    TextElementProcessor textProcessor = new TextElementProcessor(ref ourTextElement);
                    valueOut = textProcessor.FontName;
                    break;
                    }
                default:
                    valueOut = null;
                    break;
                }
            }
        private void SetTextElementFontDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn,Object valueIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.FontName:
                    {
                    TextElementProcessor textProcessor = new TextElementProcessor(ref ourTextElement);
                    // The value is cast with as, so an object that is not an MstnFont reaches the
                    // processor as null.
                    textProcessor.FontName = valueIn as MstnFont;
                    break;
                    }
                default:
                    break;
                }
            // The commit runs for every index, including unhandled ones.
            ourTextElement.CommitDocumentChanges();
            }

        //Scale delegates - Annotation Scale
        private void GetTextElementScaleDelegate(out object scale, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Scale starts as null so unhandled indices return null; a non-Text instance throws
            // instead.
            scale = null;

            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");

            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.AnnotationScale:
                    {
                    // The element's annotation scale is returned as an object; whether the pane
                    // shows it is decided separately by TextScaleNullDelegate.
                    scale = ourTextElement.AnnotationScale;
                    break;
                    }
                default:
                    break;
                }
            }
        private void SetTextElementScaleDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn,Object valueIn)
            {
            Text ourTextElement = instanceDataIn as Text;
            if (ourTextElement == null)
                throw new ECObjectsException("Erroneous element type");
            PropertyIndex propIndex = (PropertyIndex)propertyDataIn;
            switch (propIndex)
                {
                case PropertyIndex.AnnotationScale:
                    {
                    // The value is cast with as, so anything other than a Scale is assigned as
                    // null.
                    ourTextElement.AnnotationScale = valueIn as Scale;
                    break;
                    }
                default:
                    // Unhandled indices return before committing, unlike the font and angle
                    // setters.
                    return;
                }
            ourTextElement.CommitDocumentChanges();
            }

        //Scale delegates - Annotation Scale
        private LWIsNullReturnValue TextScaleNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Every index other than AnnotationScale, and any non-Text instance, is reported as
            // not null so its value displays normally.
            PropertyIndex pi = (PropertyIndex)propertyData;

            if (pi != PropertyIndex.AnnotationScale) { return LWIsNullReturnValue.NotNull; }
            if (!(instanceData is Text)) { return LWIsNullReturnValue.NotNull; }
            Text text = (Text)instanceData;

            // A text that is not an annotation has its scale forced to null, so the pane shows no
            // scale even though the getter still returns one.
            if (text.IsAnnotation == false) { return LWIsNullReturnValue.ForceNull; }
            // When the model propagates annotation scale, the element's own scale is also forced
            // to null; only an annotation in a non-propagating model shows its scale.
            if (text.GetModelReference().IsPropagateAnnotationScale == true) return LWIsNullReturnValue.ForceNull;

            return LWIsNullReturnValue.NotNull;
            }

        }
    }
