/*
 * Builds the EC schema and property-pane categories for element placement parameters kept in
 * templates, and provides helpers that read, write and compare the arrays of structs held in those
 * EC instances. The constructor creates the categories, builds and trims the schema, registers it
 * with ECXDataTree under s_className and adds a context menu provider, so each construction
 * repeats that registration. Native color, fill color and line style structures are read or
 * written through raw pointers at fixed byte offsets. Mismatches between an element and a template
 * are reported as small XML Error fragments. Static helpers pick array entries by index or by the
 * absence of a Criteria value, and empty virtual hooks let derived types react to session and file
 * events.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

using Bentley.MicroStation;
using Bentley.MicroStation.Templates.Support;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;



namespace Bentley.MicroStation.Templates.Support
    {
    unsafe public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
        {
        //
        // Enables access to elements property categories.
        //
        IECInstance m_GeneralCategory   = null;
        /// <summary>
        /// Each category field is assigned once in the constructor and given a descending sort
        /// priority there, so the General category sorts first and DetailingSymbols last.
        /// </summary>
        IECInstance m_CellCategory      = null;
        IECInstance m_TextCategory      = null;
        IECInstance m_PatternCategory   = null;
        IECInstance m_MultilineCategory = null;
        IECInstance m_DimensionCategory = null;
        IECInstance m_LinearCategory    = null;
        IECInstance m_ActivePointCategory = null;
        IECInstance m_MaterialCategory  = null;
        IECInstance m_DetailingSymbolsCategory = null;
        //
        // This schema provides the ECProperties elements use.
        //
        private ECSchema    m_schema;
        /// <summary>
        /// Returns the schema created and loaded in the constructor; it stays null only if the
        /// constructor did not finish.
        /// </summary>
        public virtual IECSchema Schema
            {
            get {return m_schema;}
            }
        //
        // The ClassName is the name of the ECClass used to store these parameters.
        //
        public static string BaseClassName
            {
            // Static form of the class name, usable without an instance;
            // GetMaterialNameAndPaletteFromTemplate relies on it rather than on the virtual
            // ClassName.
            get {return s_className;}
            }
        public virtual string ClassName
            {
            // Returns the same s_className as BaseClassName here, but it is virtual, so a derived
            // type can redirect ActivateElementParams to a different ECClass.
            get {return s_className;}
            }
        //
        // This schema is used by applications that allow type selector types with child types and versions to opt in to the version checker.
        //
        public static string ItemTypeSelectorOptInCAClass
            {
            // Exposes the stored custom-attribute class name as a read-only static value.
            get {return s_itemTypeSelectorOptInCAClass;}
            }
            
        
        //
        // This method determines if the specified element meets the requirements for the specified text style stored in the specified template.
        //
        unsafe private bool ElementMeetsTemplateTextStyleSpecification (SymbologyReporter* reporter, IECInstance localInstance, IECInstance originalInstance, ref string  defaultTextStyleName, bool *styleSpecified, string elementStyleName)
            {
            // Cleared first so a caller never sees a stale name when the early return below is
            // taken.
            defaultTextStyleName = string.Empty;
           
            // GetArrayInInstance returns null both for a missing array and for an empty one, so an
            // empty TextStyles array also counts as no requirement.
            IECArrayValue localTextStyleArray = GetArrayInInstance (localInstance, "TextStyles");
            if (null == localTextStyleArray)
                return  true;   // nothing to compare, so no need to match type.
            *styleSpecified =  true;
            IECArrayValue originalTextStyleArray = GetArrayInInstance (originalInstance, "TextStyles");
            // The element's style name is checked against the local array's Value entries, with
            // the original instance's array passed along, and the matching result decides the
            // return value.
            return PropertyMeetsStringSpecification (localTextStyleArray, originalTextStyleArray, "Value", elementStyleName, ref defaultTextStyleName, true, true, false, 0, string.Empty);
            }
            
        //
        // This method returns a string describing the specified color data.
        //
            private string GenerateColorString (elementcolordata* colorData)
                {
                // The by-level/by-cell codes are tested against the int at offset 0, while the
                // by-element/RGB/model codes are tested against the int at offset 4, so
                // colorByLevel and colorByElement can share the value 1 without clashing.
                const int           colorByLevel    = 1;
                const int           colorByCell     = 2;
                const int           colorByElement  = 1;
                const int           colorRGB        = 2;
                const int           colorModel      = 3;

                // A zero in the second int short-circuits everything, so a by-level or by-cell
                // code in the first int is never reported when the second int is zero.
                if (0 == *(int*)((Byte*)colorData + sizeof(Int32)))
                    return ColorNoneString;
                
                // Only the first int is tested here; any value other than 1 or 2 falls through to
                // the second switch.
                switch (*(int*)colorData)
                    {
                    case colorByLevel:
                        return ByLevelString;
                    case colorByCell:
                        return ByCellString;
                    }                    
                    
                string colorString = null;

                // Selects how the colour is printed from the second int; for example a second int
                // of 2 with ints 255, 0, 0 at offsets 12, 16 and 20 produces "[255,0,0]".
                switch (*(int*)((Byte*)colorData + sizeof(Int32)))
                    {
                    case colorByElement:
                        {
                        // By-element colours print only the single int found at byte offset 8,
                        // e.g. "5".
                        colorString = String.Format ("{0}", *(int*)((Byte*)colorData + 8));
                        break;
                        }
                    case colorRGB:
                        {
                        // The three ints at offsets 12, 16 and 20 are printed in order inside
                        // brackets.
                        colorString = String.Format ("[{0},{1},{2}]", *(int*)((Byte*)colorData + sizeof(Int32)*3), *(int*)((Byte*)colorData + sizeof(Int32)*4), *(int*)((Byte*)colorData + sizeof(Int32)*5));                            
                        break;
                        }
                        
                    case colorModel:
                        {
                        // new string(char*) reads UTF-16 characters until the first null
                        // character, so the text starting at offset 24 must be null-terminated
                        // within its 1024-byte slot before the second string begins at 24+1024.
                        string modelName = new string((char*)((Byte*)colorData+24));
                        string dgnFile   = new string((char*)((Byte*)colorData+24+1024));
                        // Output looks like "modelName:dgnFile [a,b,c]", reusing the same three
                        // ints as the RGB case.
                        colorString = String.Format ("{0}:{1} [{2},{3},{4}]", modelName, dgnFile, *(int*)((Byte*)colorData + sizeof(Int32)*3), *(int*)((Byte*)colorData + sizeof(Int32)*4), *(int*)((Byte*)colorData + sizeof(Int32)*5));
                        break;
                        }
                    }
                    
                return  colorString;
                }
        //
        // This method generates a string description of the specified fill color data.
        //
        unsafe private string GenerateFillColorString (elementfillcolordata* fillcolorData)
            {
            // An int value of 4 at byte offset 4 selects the gradient format; every other value is
            // printed as an ordinary colour.
            if (4 == *(int*)((byte*)fillcolorData + 4))
                {
                string fillColorString = GradientString;
                
                int i = 0;
                // The ushort at offset 2082 is the loop bound; the check is needed because the
                // do-while below would otherwise run once even when the count is zero.
                if (0 < *(ushort *) ((byte*) fillcolorData + 2082))
                    {
                    byte *theRed, theGreen, theBlue;
                    double *theLocation;
                    // Key colours are packed as three consecutive bytes starting at offset 2112,
                    // and key locations as consecutive doubles starting at offset 2136;
                    // PopulateGradientData writes the same layout.
                    theRed = (byte *)fillcolorData + 2112;
                    theGreen = (byte *)fillcolorData + 2113;
                    theBlue = (byte *)fillcolorData + 2114;
                    theLocation = (double *)((byte *)fillcolorData + 2136);
                    
                    do
                        {
                        // Each pass appends ":location,[r,g,b]" with the location to four
                        // decimals, so two keys at 0 and 1 give GradientString +
                        // ":0.0000,[r,g,b]:1.0000,[r,g,b]".
                        string colorString = string.Format ("{0}:{1:0.0000},[{2},{3},{4}]", fillColorString, *theLocation, (int)*(theRed), (int)*(theGreen), (int)*(theBlue));
                        fillColorString = colorString;
                        i++;
                        // theLocation advances by one double (8 bytes) while each colour pointer
                        // advances 3 bytes, keeping key i at 2136+8i and 2112+3i.
                        theLocation += 1;
                        theRed += 3;
                        theGreen += 3;
                        theBlue += 3;
                        }
                    while (i < *(ushort *) ((byte*) fillcolorData + 2082));
                    }
                    
                return fillColorString;
                }
            else
                {
                // The non-gradient case reuses GenerateColorString, relying on the leading fields
                // of the fill structure having the same layout as elementcolordata.
                return GenerateColorString ((elementcolordata *) fillcolorData);
                }
            }

        string GetString (string key)
            {
            // All user-visible labels in this class, such as SCLABEL_NotDefined, are looked up
            // through this localisation call.
            return TemplateExtensionManager.GetLocalizedString (key);
            }

            
        string FormatErrorString (string actualValue, string expectedValue, string checkType, string propertyDescription)
            {
            // The fragment is built in memory with UTF-16 encoding; since WriteStartDocument is
            // never called, the result has no XML declaration, only the Error element.
            MemoryStream ms = new MemoryStream ();
            XmlTextWriter xmlWriter = new XmlTextWriter (ms, UnicodeEncoding.Unicode);
            xmlWriter.Formatting = Formatting.None;
            xmlWriter.WriteStartElement ("Error");
            // The shape produced is <Error
            // DataType="checkType"><PropertyDescription/><ActualValue/><ExpectedValue/></Error>,
            // with the three strings as element text.
            xmlWriter.WriteAttributeString ("DataType", checkType);
            
            xmlWriter.WriteElementString ("PropertyDescription", propertyDescription);
            xmlWriter.WriteElementString ("ActualValue", actualValue);
            xmlWriter.WriteElementString ("ExpectedValue", expectedValue );

            xmlWriter.WriteEndElement();
            // Flushing before rewinding is required; without it the buffered bytes would not yet
            // be in the stream and ReadToEnd could return an incomplete fragment.
            xmlWriter.Flush();
     
            // The stream is rewound so the reader starts at the first byte written rather than at
            // the end.
            ms.Seek (0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader (ms);
            string resultString = sr.ReadToEnd();
            sr.Close();
            xmlWriter.Close();
            
            return resultString;
            }

            
        //
        // Use this method to generate a string describing the incompatibility between the element being placed and the target that requires it.
        //
        private string GenerateErrorString (IECPropertyValue localProperty, IECPropertyValue dgnlibProperty, string checkType, string propertyDescription)
            {
            string actualValue   = string.Empty;
            string expectedValue = string.Empty;
            
            // Case 1: the element lacks a value the template defines, so the actual value is
            // reported as the localised "not defined" label.
            if ((null == localProperty || localProperty.IsNull) && (null != dgnlibProperty && !dgnlibProperty.IsNull))
                {
                actualValue   = GetString ("SCLABEL_NotDefined");
                expectedValue = dgnlibProperty.StringValue;
                return FormatErrorString (actualValue, expectedValue, checkType, propertyDescription);
                }

            // Case 2: the element has a value the template does not define, so the expected side
            // gets the "not defined" label.
            if (null != localProperty && !localProperty.IsNull && (null == dgnlibProperty || dgnlibProperty.IsNull))
                {
                actualValue   = localProperty.StringValue;
                expectedValue = GetString ("SCLABEL_NotDefined");
                return FormatErrorString (actualValue, expectedValue, checkType, propertyDescription);
                }
                
            if (null != localProperty && !localProperty.IsNull && null != dgnlibProperty && !dgnlibProperty.IsNull)
                {
                // Case 3: both sides have values, compared case-insensitively, so "Arial" against
                // "ARIAL" produces no error.
                if (0 != string.Compare (localProperty.StringValue, dgnlibProperty.StringValue, true))
                    {
                    actualValue   = localProperty.StringValue;
                    expectedValue = dgnlibProperty.StringValue;
                    return FormatErrorString (actualValue, expectedValue, checkType, propertyDescription);
                    }
                }

            // An empty string means no mismatch, either because both sides are missing or null, or
            // because the values are equal ignoring case.
            return string.Empty;
            }
            
            private string GenerateElementErrorString (string elementValue, string templateValue, string checkType, string propertyDescription)
                {
                // Unlike GenerateErrorString, no comparison is made; the two strings are always
                // formatted as an error.
                return FormatErrorString (elementValue, templateValue, checkType, propertyDescription);
                }

            unsafe private bool ProcessApplyElementParams (EditElemHandle* element, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {

            // Delegates unchanged to the IApplyElementParamsToHandle implementation, so both entry
            // points behave identically.
            return ProcessApplyElementParamsToHandle (element, templateToApply, originalECInstanceList, mustReferenceMatchingTemplate);
                
            }


        private IECArrayValue GetArrayInInstance (IECInstance ecInstance, string arrayName)
            {
            if (null == ecInstance)
                return null;
                
            // The as cast yields null when the named property is not an array, and the Count check
            // turns an empty array into null as well, so callers test only for null.
            IECArrayValue arrayValue = ecInstance.GetPropertyValue (arrayName) as IECArrayValue;
            if (null != arrayValue  &&  arrayValue.Count > 0)
                return arrayValue;
            
            return null;
            }

        //
        // This method is used to return the property value of a struct value.
        //
        private IECPropertyValue GetPropertyInStruct (IECPropertyValue structProperty, string propertyName)
            {
            if (null == structProperty)
                return null;
            // The direct cast assumes structProperty is a struct value; a value of another kind
            // raises an InvalidCastException instead of returning null.
            IECPropertyValue valueProperty = ((IECStructValue)structProperty).GetPropertyValue (propertyName);
            if (null != valueProperty && !valueProperty.IsNull)
                return valueProperty;
            return null;
            }
            
        private IECPropertyValue GetPropertyInArrayByIndex (IECArrayValue array, int index, string propertyName)
            {
            if (null == array)
                return null;
            // The index is not range-checked here; callers must pass an index below the array's
            // Count.
            IECPropertyValue vp = ((IECStructValue)array [index]).GetPropertyValue (propertyName);
            if (null != vp  &&  !vp.IsNull)
                return vp;
            return null;
            }

        private IECPropertyValue AddDefaultNativePropertyValue (IECInstance instance, string arrayName, string propertyName, object value)
            {
            IECArrayValue array = (IECArrayValue)instance [arrayName];
            // Using the current Count as the index addresses the position just past the last
            // existing entry, which is where the new value is written.
            int index = array.Count;
            IECPropertyValue vp = ((IECStructValue)array[index])[propertyName];
            vp.NativeValue = value;
            return vp;
            }

        private IECPropertyValue AddDefaultPropertyValue (IECInstance instance, string arrayName, string propertyName, string valueString)
            {
            IECArrayValue array = (IECArrayValue)instance [arrayName];
            // Same pattern as AddDefaultNativePropertyValue, but the value is set through its
            // string form rather than as a native object.
            int index = array.Count;
            IECPropertyValue vp = ((IECStructValue)array[index])[propertyName];
            vp.StringValue = valueString;
            return vp;
            }

        //
        // This method is used to generate a property and add it to the specified category.
        //
        ECProperty GeneratePropertyInCategory (string name, IECType type, IECInstance category, int sortPriority)
            {
            ECProperty newProperty = new ECProperty (name, type);
            // The category decides which property-pane group shows the property, and the priority
            // orders it within that group.
            ECPropertyPane.SetCategory (newProperty, category);
            ECPropertyPane.SetPriority (newProperty, sortPriority);
            // Display labels come from keys built from the property name, so a property named
            // LSScale is labelled from the string "PROPERTY_LSScale".
            string localizedDisplayLabel = TemplateExtensionManager.GetLocalizedString(String.Format ("PROPERTY_{0}", name));
            newProperty.DisplayLabel = localizedDisplayLabel;
            return newProperty;
            }
            
        //
        // This method is used to generate a property.
        //
        ECProperty GenerateProperty (string name, IECType type, int sortPriority)
            {
            // Same as GeneratePropertyInCategory except that no category is set.
            ECProperty newProperty = new ECProperty (name, type);
            ECPropertyPane.SetPriority (newProperty, sortPriority);
            string localizedDisplayLabel = TemplateExtensionManager.GetLocalizedString(String.Format ("PROPERTY_{0}", name));
            newProperty.DisplayLabel = localizedDisplayLabel;
            return newProperty;
            }
            
        //
        // This method is used to generate a property with a custom extended type.
        //
        ECProperty GenerateExtendedTypeProperty (string name, IECType type, ECPropertyPane.PropertyExtendedType extendedType, int sortPriority)
            {
            ECProperty newProperty = new ECProperty (name, type);
            ECPropertyPane.SetPriority (newProperty, sortPriority);
            // The extended type is set before the label so the property is fully configured when
            // returned.
            ECPropertyPane.SetExtendedType (newProperty, extendedType);
            string localizedDisplayLabel = TemplateExtensionManager.GetLocalizedString(String.Format ("PROPERTY_{0}", name));
            newProperty.DisplayLabel = localizedDisplayLabel;
            return newProperty;
            }


        //
        //  This method extends the set of parameters being used to place a line to include detailed line style parameters that may be encoded in the specified element.
        //
        //
        unsafe static private void SetNativeLineStyleParams (global::StyleParam* lineStyleParams, IECStructValue valueStruct, Bentley.Internal.MicroStation.ModelReference mModelRef)
            {
            // Number of UORs per meter for the given model; lengths are stored in meters and
            // converted with it, e.g. a 0.002 m width with a factor of 10000 becomes 20 UORs.
            double factor = TemplateExtensionManager.MetersToUORs (1.0, mModelRef);         // read in meters, store in uors.

            IECPropertyValue valueProperty = valueStruct.GetPropertyValue ("LSScale");
            // Scale factors are unitless and are not converted; a zero scale is treated as absent,
            // so its modifier bit is not set.
            if (null != valueProperty && !valueProperty.IsNull && 0.0 != valueProperty.DoubleValue)
                {
                lineStyleParams->modifiers |= StyleModifierBits.scale;
                lineStyleParams->scale      = valueProperty.DoubleValue;
                }
                
            valueProperty = valueStruct.GetPropertyValue ("DashScale");
            if (null != valueProperty && !valueProperty.IsNull && 0.0 != valueProperty.DoubleValue)
                {
                lineStyleParams->modifiers    |= StyleModifierBits.dashScale;
                lineStyleParams->dashScale     = valueProperty.DoubleValue;
                }
                
            valueProperty = valueStruct.GetPropertyValue ("GapScale");
            if (null != valueProperty && !valueProperty.IsNull && 0.0 != valueProperty.DoubleValue)
                {
                lineStyleParams->modifiers   |= StyleModifierBits.gapScale;
                lineStyleParams->gapScale     = valueProperty.DoubleValue;
                }
                
            valueProperty = valueStruct.GetPropertyValue ("StartWidth");
            // Widths differ from the scales above: zero is accepted and sets the modifier, and the
            // value is converted from meters to UORs.
            if (null != valueProperty && !valueProperty.IsNull)
                {
                lineStyleParams->modifiers        |= StyleModifierBits.startWidth;
                lineStyleParams->startWidth        = valueProperty.DoubleValue * factor;
                }
            
            valueProperty = valueStruct.GetPropertyValue ("EndWidth");
            if (null != valueProperty && !valueProperty.IsNull)
                {
                lineStyleParams->modifiers      |= StyleModifierBits.endWidth;
                lineStyleParams->endWidth        = valueProperty.DoubleValue * factor;
                }
            
            valueProperty = valueStruct.GetPropertyValue ("ShiftDistance");
            if (null != valueProperty && !valueProperty.IsNull)
                {
                // Shift distance, shift fraction and center phase exclude one another, so the
                // other two bits are cleared before the distance bit is set.
                lineStyleParams->modifiers       &= (~(StyleModifierBits.shiftFraction | StyleModifierBits.centerPhase));
                lineStyleParams->modifiers       |= StyleModifierBits.shiftDistance;
                lineStyleParams->shiftDistance    = valueProperty.DoubleValue * factor;
                }
            else
                {
                // ShiftFraction is read only when no ShiftDistance is present, so a distance
                // always wins; the fraction is a ratio and is not scaled by the factor.
                valueProperty = valueStruct.GetPropertyValue ("ShiftFraction");
                if (null != valueProperty && !valueProperty.IsNull)
                    {
                    lineStyleParams->modifiers  &= (~(StyleModifierBits.shiftDistance | StyleModifierBits.centerPhase));
                    lineStyleParams->modifiers  |= StyleModifierBits.shiftFraction;
                    lineStyleParams->shiftFraction   = valueProperty.DoubleValue;
                    }
                }
            }

        unsafe static private int SetStructureEntryStringValue (IECValueContainer valueStruct, string propertyName, string valueString)
            {
            // A null container is skipped silently and SUCCESS is still returned, so callers
            // cannot detect that nothing was written.
            if (null != valueStruct)
                valueStruct[propertyName].StringValue = valueString;
            return SUCCESS;
            }
        
        static private string GetApplicableDetailingPropertyName (int symbolType)
            {
            // Values 0, 1, 3 and 4 map to specific style arrays; any other value, including 2 and
            // negatives, falls to the default.
            switch (symbolType)
                {
                case 0:
                    {
                    return "DrawingTitleStyles";
                    }
                case 1:
                    {
                    return "TitleTextStyles";
                    }
                case 3:
                    {
                    return "DetailCalloutStyles";
                    }
                case 4:
                    {
                    return "ElevationCalloutStyles";
                    }
                    
                default:
                    {
                    return "SectionCalloutStyles";
                    }
                }
            }

            
        //
        // A constructor that creates the schema to be used in the derived type.
        //
        public BaseElementParamsExtender()
            {
            string schemaName;
            string localizedCategoryDescription;
            schemaName = s_className;
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_General");
            // Category priorities fall from 300000 for General to 199992 for DetailingSymbols,
            // which fixes the order the categories appear in.
            m_GeneralCategory = ECPropertyPane.CreateCategory ("General", localizedCategoryDescription, null, 300000, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_ClosedLinear");
            m_LinearCategory = ECPropertyPane.CreateCategory ("Linear", localizedCategoryDescription, null, 200000, true);

            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Text");
            m_TextCategory = ECPropertyPane.CreateCategory ("Text", localizedCategoryDescription, null, 199999, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Cell");
            m_CellCategory = ECPropertyPane.CreateCategory ("Cell", localizedCategoryDescription, null, 199998, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_ActivePoint");
            m_ActivePointCategory = ECPropertyPane.CreateCategory ("ActivePoints", localizedCategoryDescription, null, 199997, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Pattern");
            m_PatternCategory = ECPropertyPane.CreateCategory ("Pattern", localizedCategoryDescription, null, 199996, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Multiline");
            m_MultilineCategory = ECPropertyPane.CreateCategory ("Multiline", localizedCategoryDescription, null, 199995, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Dimension");
            m_DimensionCategory = ECPropertyPane.CreateCategory ("Dimension", localizedCategoryDescription, null, 199994, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_Material");
            m_MaterialCategory = ECPropertyPane.CreateCategory ("Materials", localizedCategoryDescription, null, 199993, true);
            
            localizedCategoryDescription = TemplateExtensionManager.GetLocalizedString ("CATEGORY_DetailingSymbols");
            m_DetailingSymbolsCategory = ECPropertyPane.CreateCategory ("DetailingSymbols", localizedCategoryDescription, null, 199992, true);

            // The schema takes its name from s_className, the same name used below to register it
            // with ECXDataTree.
            m_schema = new ECSchema (schemaName, 1, 0, "tbep");
            // Categories are created before the schema is loaded, and trimming and registration
            // follow loading, so the registered schema is the fully loaded one.
            LoadSchema ();

            m_schema.TrimToSize ();
            ECXDataTree.AddSchema (m_schema, s_className);
            
            // The provider receives this extender, so it lives as long as the template extension
            // manager keeps it.
            TemplateExtensionManager.Instance.AddContextMenuProvider (new ElementParamsMenuProvider (this));
            }

//////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////
#region SEMI-PUBLIC MEMBERS
//
// The explicitly defined semi-public members are for data manipulation by derived types.
//

        //
        // This method transfers the contents of an ElementFillColor to the fillcolordata structure used by MicroStation.
        //
        unsafe public static int PopulateGradientData (elementfillcolordata *colorDataP, ElementFillColor elementColor)
            {
            // The pointer is checked by converting it to an int; either a null ElementFillColor or
            // a null pointer yields ERROR without writing anything.
            if (null != elementColor && 0 != (int)colorDataP)
                {
                colorDataP->gradientTint  = elementColor.GradientTint;
                colorDataP->gradientShift = elementColor.GradientShift;
                colorDataP->gradientAngle = elementColor.GradientAngle;
                colorDataP->gradientFlags = (ushort)elementColor.GradientFlags;
                colorDataP->displayMode   = (int)elementColor.GradientMode;
                // The key count is narrowed to Int16, so it must fit in that range.
                colorDataP->gradientNumKeys = (Int16) elementColor.NumGradientKeys;
                
                if (0 < elementColor.NumGradientKeys)
                    {
                    byte            *theRed, theGreen, theBlue;
                    double          *theLocation;
                    GradientKeyColor keyColor;
                    // Keys are written at the same offsets GenerateFillColorString reads: colours
                    // every 3 bytes from 2112, locations every 8 bytes from 2136.
                    theRed  = (byte *) colorDataP + 2112;
                    theGreen = (byte *) colorDataP + 2113;
                    theBlue = (byte *) colorDataP + 2114;
                    theLocation = (double *)((byte *) colorDataP + 2136);

                    int i = 0;
                    do
                        {
                        // When a key colour is null its slot is left unchanged, but the pointers
                        // still advance so later keys stay at their correct offsets.
                        keyColor = elementColor.GetGradientKeyColor (i);
                        if (null != keyColor)
                            {
                            *theLocation = keyColor.Location;
                            *theRed      = (byte) keyColor.Red;
                            *theGreen    = (byte) keyColor.Green;
                            *theBlue     = (byte) keyColor.Blue;
                            }
                        i++;
                        theLocation += 1;
                        theRed      += 3;
                        theGreen    += 3;
                        theBlue     += 3;
                        }
                    while (i < elementColor.NumGradientKeys);
                    }
                    
                return SUCCESS;
                }
            
            return ERROR;
            }
        //
        // This method returns the default style value stored in an ECXInstanceList.
        //
        String  GetDefaultStyleValue (ECInstanceList ecList, string className)
            {
            IECInstance ecInstance = ecList.GetInstanceByClassName (className);
            if (null != ecInstance)
                {
                // Only the first TextStyles entry counts as the default, read through an access
                // string that combines index and member.
                IECPropertyValue vp = ecInstance.GetPropertyValue ("TextStyles[0].Value");
                if (null != vp  &&  !vp.IsNull)
                    return vp.StringValue;
                }
                
            return String.Empty;
            }

        //
        // This method is used to clear a string value in an ECXInstanceList.  The string value specifies generic styles.
        //
        int ClearStyleValue (ECInstanceList ecList, string className, IStyleDefinitionListProvider styleDefinitionListProvider)
            {
            // Clearing is a modify call with an empty string and the add flag off.
            return ModifyStyleValue (ecList, className, styleDefinitionListProvider, string.Empty, false);
            }

        //
        // This method is used to set a string values in an ECXInstanceList.  The string value specifies generic styles.
        //
        int SetStyleValue (ECInstanceList ecList, string className, IStyleDefinitionListProvider styleDefinitionListProvider, string valueString)
            {
            // Set and Add differ only in the final flag passed to ModifyStyleValue: false here,
            // true in AddStyleValue.
            return ModifyStyleValue (ecList, className, styleDefinitionListProvider, valueString, false);
            }
            
        //
        // This method is used to add a string value in an ECXInstanceList.  The string value specifies generic styles.
        //
        int AddStyleValue (ECInstanceList ecList, string className, IStyleDefinitionListProvider styleDefinitionListProvider, string valueString)
            {
            return ModifyStyleValue (ecList, className, styleDefinitionListProvider, valueString, true);
            }

#endregion // ========= END of SEMI-PUBLIC MEMBERS =========

#region PUBLIC METHODS
//
// This method requires a struct type, and a struct.
//

        unsafe public static int SetValueArrayNextValue (IECValueContainer paramsStruct, string arrayName, string valueString, string criteriaString, string colorTypeString)
            {
            // ERROR is returned only for a null container; a null array inside it still returns
            // SUCCESS with nothing written.
            if (null == paramsStruct)
                return ERROR;
    
            // The direct cast requires the named member to be an array value.
            IECArrayValue array = (IECArrayValue)paramsStruct [arrayName];
            if (!array.IsNull)
                {
                // The new struct is addressed at index Count, just past the last entry, so each
                // call adds one entry.
                int index = array.Count;
                IECStructValue  valueStruct = (IECStructValue)array[index];
                SetStructureEntryStringValue (valueStruct, "Value", valueString);
                // A null criteria string leaves Criteria unset, and such entries are the ones
                // GetPropertyToActivate can return.
                if (null != criteriaString)
                    SetStructureEntryStringValue (valueStruct, "Criteria", criteriaString);

                // The Type member is written only for the array named exactly "Colors"; for other
                // arrays colorTypeString is ignored.
                if (null != colorTypeString && 0 == arrayName.CompareTo ("Colors"))
                    SetStructureEntryStringValue (valueStruct, "Type", colorTypeString);
                }
            return SUCCESS;
            }

        //
        // This method populates a patternParams with information related to map fills.
        //
        unsafe public static int GetPatternParamsFromInstance (patternParams* patternParams, IECInstance localInstance, double uorFactor)
            {
            // Convenience overload that supplies the active model as the model reference.
            return GetPatternParamsFromInstance (patternParams, localInstance, uorFactor, global::Module1.mdlModelRef_getActive ());
            }

        //
        // This method populates the specified material and palette names with the values stored in an ECInstance found in an ECXDataTreeNode.
        //
        public static int GetMaterialNameAndPaletteFromTemplate (ref string material, ref string palette, ECXDataTreeNode templateDataNode)
            {
            string paramsClassName = BaseClassName;
            // The lookup uses BaseClassName, not the virtual ClassName, so a derived type's
            // override does not change which instance is read here.
            IECInstance templateInstance = templateDataNode.GetECInstanceByClassName (paramsClassName);
            if (null == templateInstance)
                return ERROR;
            return GetMaterialNameAndPaletteFromTemplateInstance (ref material, ref palette, templateInstance);
            }
            
        //
        // This method returns the specified property's integer value.
        //
        public static int GetIntValue (IECPropertyValue propertyValueContainer, string accessString, int defaultValue)
            {
            // The container argument is cast to IECValueContainer, so it must be a struct or other
            // container value; a missing or null member yields defaultValue.
            IECPropertyValue intProperty = ((IECValueContainer)propertyValueContainer).GetPropertyValue (accessString);
            if (null != intProperty  &&  !intProperty.IsNull)
                return intProperty.IntValue;
            
            return defaultValue;
            }
            
        //
        // This method returns the specified property's double value.
        //
        public static double  GetDoubleValue (IECPropertyValue propertyValueContainer, string accessString, double defaultValue)
            {
            // Same contract as GetIntValue but for doubles: a missing or null member returns
            // defaultValue.
            IECPropertyValue doubleProperty = ((IECValueContainer)propertyValueContainer).GetPropertyValue (accessString);
            if (null != doubleProperty  &&  !doubleProperty.IsNull)
                return doubleProperty.DoubleValue;
            
            return defaultValue;
            }
            
        //
        // This method returns a string representing the specified enumerated value.
        //
        public static string GetNameForValue (int value, ECStandardValueMemberArray list)
            {
            // Returns the name of the first member whose value matches; duplicate values resolve
            // to the earliest member.
            foreach (ECStandardValueMember data in list)
                {
                if (data.Value == value)
                    return data.Name;
                }
                
            // An empty string means no member has the given value.
            return String.Empty;
            }

        //
        // This method returns the first property value with a non-zero length string in the specified array of structs.
        //
        public static unsafe IECPropertyValue GetPropertyToActivate (IECValueContainer arrayOfValues, string returnSubPropertyName)
            {
            IECPropertyValue  primaryArrayProperty = null;
            string criteria = string.Empty;
            
            // Entries that carry a non-empty Criteria are skipped, and the first entry without one
            // decides the result; e.g. [{Value:"A",Criteria:"x"},{Value:"B"}] with "Value" returns
            // the "B" value.
            foreach (ECStructValue aStructValue in arrayOfValues)
                {
                // Criteria is reset for every entry so a Criteria seen on an earlier entry does
                // not make this one skipped.
                criteria = string.Empty;
                // With an empty sub-property name the whole struct is the candidate, so the first
                // criteria-less struct itself is returned.
                if (0 == returnSubPropertyName.Length)      
                    primaryArrayProperty = aStructValue;    // start by assuming array value will be returned.
                
                foreach (IECPropertyValue subPropertyValue in aStructValue)
                    {
                    // Null members are ignored, so a Criteria member that is null counts as no
                    // criteria.
                    if (subPropertyValue.IsNull)
                        continue;
                        
                    if (subPropertyValue.Property.Name.Equals ("Criteria"))
                        criteria = subPropertyValue.StringValue;
                    
                    
                    if (returnSubPropertyName.Length > 0 && subPropertyValue.Property.Name.Equals (returnSubPropertyName))
                        primaryArrayProperty = subPropertyValue;
                    }
                
                if (null == primaryArrayProperty)
                    return null;
                if (criteria.Length > 0)
                    continue;
                // The first criteria-less entry ends the search even when its candidate is null;
                // later entries are not examined.
                if (!primaryArrayProperty.IsNull)
                    return primaryArrayProperty;
                return null;
                }

            // Reached when the array is empty or every entry has a criteria.
            return null;
            }

        //
        // This method returns the 0th property value in an array of structs defined for a specified instance.
        //
        public static IECPropertyValue GetDefaultPropertyValue (IECInstance instance, string arrayName, string propertyName)
            {
            // Entry 0 is treated as the default; null comes back when the array is missing, null
            // or empty.
            return GetArrayEntryPropertyValue (0, instance, arrayName, propertyName);
            }
            
            
            public static IECStructValue GetArrayEntryStructValue (int index, IECInstance instance, string arrayName)
                {
                IECArrayValue propertyValue = instance.GetPropertyValue (arrayName) as IECArrayValue;
                // Only the upper bound is checked, so callers must pass a non-negative index.
                if (null != propertyValue  &&
                        !propertyValue.IsNull  &&
                        index < propertyValue.Count)
                    {
                    return (IECStructValue ) propertyValue[index];
                    }
                return null;
                }

        //
        // This method returns the specified property value in the nth array instance of the specified struct array.
        //
            public static IECPropertyValue GetArrayEntryPropertyValue (int index, IECInstance instance, string arrayName, string propertyName)
                {
                // The as cast returns null for a non-array member, which the checks below turn
                // into a null result.
                IECArrayValue propertyValue = instance.GetPropertyValue (arrayName) as IECArrayValue;
                
                if (null != propertyValue  &&
                        !propertyValue.IsNull  &&
                        index < propertyValue.Count)
                    {
                    // Delegates to the overload that takes the array directly once the member is
                    // known to be a usable array.
                    return GetArrayEntryPropertyValue (index, propertyValue, propertyName);
                    }
                    
                return null;
                }

        //
        // This method returns the specified property value in the nth array instance of the specified struct array.
        //
            public static IECPropertyValue GetArrayEntryPropertyValue (int index, IECArrayValue arrayProperty, string propertyName)
                {
                if (null != arrayProperty  &&
                        !arrayProperty.IsNull  &&
                        arrayProperty.Count > index)
                    {
                    IECStructValue  valueStruct = (IECStructValue ) arrayProperty[index];
                    // Passing null as the property name returns the whole struct at that index
                    // instead of one of its members.
                    if (null == propertyName)
                        return valueStruct;

                    // The struct's indexer is used, unlike GetPropertyInStruct, which reads
                    // through GetPropertyValue and filters out null values.
                    return valueStruct [propertyName];
                    }

                return null;
                }

        //      
        // This method is called when the session starts.
        //
            public virtual void SessionStart()
                {
                }
                
        //
        // This method is called when the session ends.
        //
            public virtual void SessionShutdown()
                {
                }

        //
        // This method is called when a new file is open while microstation is running.
        //
            public virtual void HandleNewDesignFileEvent (AddIn.NewDesignFileEventArgs eventArgs)
                {
                }

        //
        // This method is called to notify managed applications to register xattribute handlers for their supported XMLSchema.
        //
            public virtual void InformExtendersOfSessionStart()
            {
            }
            
            
        //
        // Copy the essential parameters necessary for using the template while editing.
        //
            unsafe public virtual void CopyTemplateToFile (ECXDataTreeNode copiedTemplate, ECXDataTreeNode dgnLibTemplate)
                {
                // Nothing happens when either template or the source instance list is missing.
                if (null == copiedTemplate || null == dgnLibTemplate || null == dgnLibTemplate.ECInstanceList)
                    return;
                    
                // Go through the ECProperties stored in the templates on dgnlib, and see if they are from a schema that isn't already present
                // in the working file that contains our copy.  If so, add the schema.
                foreach (IECInstance ecInstance in dgnLibTemplate.ECInstanceList)
                    {
                    // A class whose schema is already registered needs no import and is skipped.
                    if (null != ECXDataTree.GetSchemaByClassName (ecInstance.ClassDefinition.Name))
                        continue;

                     // Only instances whose InstanceId is "TemplateItem" cause a schema import
                     // into the file of the copied template.
                     if (ecInstance.InstanceId == "TemplateItem")
                        ECXDataTreeNode.CheckAndImportSchema (copiedTemplate.DgnFileP, ecInstance.ClassDefinition.Schema);
                    }
                }
            
        //
        // This method returns a IECPropertyValue containing parameters to be used to place an element.
        //
            unsafe public virtual void ActivateElementParams (ECXDataTreeNode templateToActivate)
                {
                IECInstance     elementParams;
                string          elementParamsClassName;
                
                // Uses the virtual ClassName, so a derived type decides which instance in the
                // template supplies the parameters.
                elementParamsClassName = ClassName;
                elementParams = templateToActivate.GetECInstanceByClassName (elementParamsClassName);
                // A template with no instance of that class leaves the active parameters
                // unchanged.
                if (null != elementParams)
                    {
                    ActivateStoredElementParams (elementParams);
                    }
                }
#endregion // === END OF PUBLIC METHODS ===
    }
 }
