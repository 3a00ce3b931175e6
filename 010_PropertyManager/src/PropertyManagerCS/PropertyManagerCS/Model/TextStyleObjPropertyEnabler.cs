/*
 * Exposes the public properties declared on TextStyle to the property pane as one lightweight EC
 * class inside its own schema. The schema and class are built lazily and stored in static fields,
 * so all enabler instances share them. Building the class creates the read-only and is-null
 * delegates and fills a table of category and extended-type overrides for known property names. It
 * then hands that table to ReflectedTypeHelper, which adds the properties. GetProperties wraps
 * each TextStyle in an instance of that class, and the delegates decide, per style and per
 * property, which values are editable and which show as not available.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Bentley.MicroStation;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;

namespace Bentley.Properties.Model
    {
    /// <summary>
    /// This class creates an Enabler that allows DynamicProperties to display TextstyleObj Properties.
    /// Users wishing to add geometry information to their instance should implement this call via
    /// and identical process.
    /// </summary>
    [InstanceOnLoad]
    public class TextStyleObjPropertyEnabler : BaseObjectPropertyEnabler
        {
        #region Data

        /// <summary>
        /// Static and lazily assigned, so a second enabler instance reuses the schema and class
        /// built by the first.
        /// </summary>
        static IECSchema m_schema;
        static LightweightClass m_generalPropertiesClass;
        /// <summary>
        /// Instance fields assigned only when the static class is first built; the class keeps the
        /// delegates created at that time.
        /// </summary>
        ReadOnlyDelegate m_rodelegate;
        IsNullDelegate m_isNullDelegate;

        #endregion Data


        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TextStyleObjPropertyEnabler()
            : base("TextStyleObjPropertyEnabler", PropertyManager.GetLocalizedString("TextStyle Obj Properties"))
            {
            // Registers with the PropertyManager only if no enabler under this name is registered
            // yet, so constructing several instances adds just one.
            if (null == PropertyManager.Instance.GetObjectPropertyEnabler("TextStyleObjPropertyEnabler"))
                PropertyManager.Instance.AddObjectPropertyEnabler(this);
            }

        #endregion Constructors


        #region Enabling Logic  (defines what properties will appear)

        /// <summary>
        /// Defines the schema that contains the class
        /// </summary>
        public override IECSchema Schema
            {
            get
                {
                if (null == m_schema)
                    {
                    // m_schema is assigned before AddClass, so a read of Schema made while the
                    // class is being built returns this schema instead of creating another.
                    m_schema = new ECSchema("DgnTextStyleObjSchema", 1, 0, "dgntextstyleobj");
                    m_schema.AddClass(GeneralTextStylePropertiesClass);
                    }

                return m_schema;
                }
            }

            // makes certain properties read only
        bool TextStyleReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Any instance data that is not a TextStyle, and any library style, is entirely
            // read-only, while missing property data makes nothing read-only. Otherwise a property
            // first becomes read-only when a session capability tied to its name is not enabled.
            // If it is still editable after that, it becomes read-only when another setting of the
            // same style makes it irrelevant.
            TextStyle textStyle = instanceData as TextStyle;
            if (null == textStyle )
                return true;

            if(textStyle.IsLibraryStyle)
                    return true;

            if (null == propertyData)
                return false;

            // The name is never made read only here.
            PropertyInfo pi = propertyData as PropertyInfo;
            // Name stays editable for any non-library style and skips the capability and
            // dependency checks below.
            if (pi.Name == "Name")
                return false;

            bool readOnly = false;
            // Each listed name is tied to one capability number, except Backgroundborder and
            // LineOffset, which need two each. Underlinestyle and Underlinestyleflag share a
            // number, as do Overlinestyle and Overlinestyleflag. Names not listed pass this stage
            // unchanged.
            switch (pi.Name)
                {
                case "Font":
                    // The session is queried every time the delegate runs, so a change in
                    // capabilities shows up without rebuilding the class.
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(50)) ? true : false;
                    break;
                case "ShxBigFont":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(54)) ? true : false;
                    break;
                case "Height":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(55)) ? true : false;
                    break;
                case "Width":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(56)) ? true : false;
                    break;
                case "Color":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(57)) ? true : false;
                    break;
                case "Just":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(58)) ? true : false;
                    break;
                case "Bold":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(75)) ? true : false;
                    break;
                case "Underline":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(76)) ? true : false;
                    break;
                case "Underlinestyle":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(77)) ? true : false;
                    break;
                case "Underlinestyleflag":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(77)) ? true : false;
                    break;
                case "Underlinecolor":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(78)) ? true : false;
                    break;
                case "Underlineweight":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(79)) ? true : false;
                    break;
                case "UnderlineOffset":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(80)) ? true : false;
                    break;
                case "Overline":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(81)) ? true: false;
                    break;
                case "Overlinestyle":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(82)) ? true : false;
                    break;
                case "Overlinestyleflag":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(82)) ? true : false;
                    break;
                case "Overlinecolor":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(83)) ? true : false;
                    break;
                case "Overlineweight":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(84)) ? true : false;
                    break;
                case "OverlineOffset":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(85)) ? true : false;
                    break;
                case "Vertical":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(86)) ? true : false;
                    break;
                case "Italics":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(87)) ? true : false;
                    break;
                case "SlantAngle":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(88)) ? true : false;
                    break;
                case "Backgroundstyleflag":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(89)) ? true : false;
                    break;
                case "Backgroundborder":
                    // Read-only if either of the two capabilities is disabled.
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(90) || 
                                !Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(91)) ? true: false;
                    break;
                case "BackgroundBorderColor":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(92)) ? true: false;
                    break;
                case "Backgroundfillcolor":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(93)) ? true : false;
                    break;
                case "BackgroundBorderStyle":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(94)) ? true : false;
                    break;
                case "BackgroundBorderWeight":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(95)) ? true : false; 
                    break;
                case "Superscript":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(97)) ? true : false;
                    break;
                case "Subscript":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(98)) ? true : false;
                    break;
                case "LineLength":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(99)) ? true : false;
                    break;
                case "LineSpacing":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(100)) ? true : false;
                    break;
                case "LineSpacingType":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(101)) ? true : false;
                    break;
                case "InterCharSpacing":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(102)) ? true : false;
                    break;
                case "FixedSpacing":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(103)) ? true : false;
                    break;
                case "Fractions":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(104)) ? true : false;
                    break;
                case "LineOffset":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(105) ||
                                !Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(106)) ? true: false;
                    break;
                case "FullJustification":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(107)) ? true : false;
                    break;
                case "Backwards":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(109)) ? true : false;
                    break;
                case "Upsidedown":
                    readOnly = (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled(110)) ? true : false;
                    break;
                }

            // Past this return readOnly is always false, so the plain assignments in the next
            // switch behave the same as the |= ones.
            if (readOnly)
                    return true;

            // Second stage, dependencies among the style's own settings; for example, with Italics
            // false SlantAngle is read-only, and with ColorFlag false Color is read-only.
            switch (pi.Name)
                {
                case "ShxBigFont":
                    // Read-only when the style has no font or its font type is anything other than
                    // MstnFontType.Shx.
                    readOnly |= (null == textStyle.Font || MstnFontType.Shx != textStyle.Font.GetType());
                    break;
                case "SlantAngle":
                    readOnly |= !textStyle.Italics;
                    break;
                case "Color":
                    readOnly |= !textStyle.ColorFlag;
                    break;
                case "Fractions":
                    // Fractions and Vertical lock each other: Vertical true makes Fractions
                    // read-only, and Fractions true makes Vertical read-only.
                    readOnly = textStyle.Vertical;
                    break;
                case "Vertical":
                    readOnly = textStyle.Fractions;
                    break;
                case "Bold":
                    // Read-only only when a font is present and its type is MstnFontType.True; a
                    // null font leaves Bold editable.
                    readOnly = (null != textStyle.Font && MstnFontType.True == textStyle.Font.GetType());
                    break;
                case "Underlinestyleflag":
                case "UnderlineOffset":
                    // The flag and the offset need only Underline to be true.
                    readOnly = (false == textStyle.Underline);
                    break;
                case "Underlinestyle":
                case "Underlinecolor":
                case "Underlineweight":
                    // Style, color and weight need both Underline and Underlinestyleflag; for
                    // example, Underline true with Underlinestyleflag false leaves Underlinecolor
                    // read-only while UnderlineOffset stays editable.
                    readOnly = (false == textStyle.Underline || false == textStyle.Underlinestyleflag);
                    break;
                case "Overlinestyleflag":
                case "OverlineOffset":
                    // Same rules as for underline, driven by Overline and Overlinestyleflag.
                    readOnly = (false == textStyle.Overline);
                    break;
                case "Overlinestyle":
                case "Overlinecolor":
                case "Overlineweight":
                    readOnly = (false == textStyle.Overline || false == textStyle.Overlinestyleflag);
                    break;
                case "Backgroundborder":
                case "BackgroundBorderColor":
                case "Backgroundfillcolor":
                case "BackgroundBorderStyle":
                case "BackgroundBorderWeight":
                    // Every background property, Backgroundborder included, needs
                    // Backgroundstyleflag to be set.
                    readOnly = (false == textStyle.Backgroundstyleflag);
                    break;
                }
            return readOnly;
            }

        LWIsNullReturnValue TextStyleIsNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Reports how a value is presented: a missing style or PropertyInfo gives
            // ShowClassInNoVariableDataMode, and a null Font or ShxBigFont gives DisplayNA.
            TextStyle style = instanceData as TextStyle;
            if (null == style)
                {
                return LWIsNullReturnValue.ShowClassInNoVariableDataMode;
                }

            PropertyInfo pi = propertyData as PropertyInfo;
            if (null == pi)
                {
                return LWIsNullReturnValue.ShowClassInNoVariableDataMode;
                }
            switch (pi.Name)
                {
                case "Font":
                    if (null == style.Font)
                        {
                        return LWIsNullReturnValue.DisplayNA;
                        }
                    break;
                case "ShxBigFont":
                    if (null == style.ShxBigFont)
                        {
                        return LWIsNullReturnValue.DisplayNA;
                        }
                    break;
                }

            // All other properties, and a Font or ShxBigFont that has a value, are shown normally.
            return LWIsNullReturnValue.ShowPropertyWithVariableData;
            }

        /// <summary>
        /// Fills the override list with the desired categories
        /// </summary>
        /// <param name="list"></param>
        private void FillOVerridesForCategory(Dictionary<PropertyInfo, ReflectedPropertyOverrides> list, PropertyInfo[] properties)
            {
            string stLocalizedDetails = PropertyManager.GetLocalizedString("Details");
            // The five categories are created once per call and shared by their properties; their
            // priorities descend in steps of 10000, from Details at 400000 to Background at
            // 360000.
            IECInstance detailsCategory = ECPropertyPane.CreateCategory("DetailsCategory", stLocalizedDetails, null, 400000, true);
            string stLocalizedGeneral = PropertyManager.GetLocalizedString("General");
            IECInstance generalCategory = ECPropertyPane.CreateCategory("FormattingCategory", stLocalizedGeneral, null, 390000, true);
            string stLocalizedSpacing = PropertyManager.GetLocalizedString("Spacing");
            IECInstance spacingCategory = ECPropertyPane.CreateCategory("SpacingCategory", stLocalizedSpacing, null, 380000, true);
            string stLocalizedUnderlineOverline = PropertyManager.GetLocalizedString("Underline-Overline");
            IECInstance underOverCategory = ECPropertyPane.CreateCategory("Underline-OverlineCategory", stLocalizedUnderlineOverline, null, 370000, true);
            string stLocalizedBackground = PropertyManager.GetLocalizedString("Background");
            IECInstance bkGroundCategory = ECPropertyPane.CreateCategory("BackgroundCategory", stLocalizedBackground, null, 360000, true);
            foreach (PropertyInfo pi in properties)
                {
                // Every declared property gets an entry, even one matched by no case below, so
                // afterwards the table has one entry per PropertyInfo. Unmatched entries keep a
                // null category and fall back to the attribute's category.
                if (!list.ContainsKey(pi))
                    {
                    // create a new property override.
                    list.Add(pi, new ReflectedPropertyOverrides());
                    }
                ReflectedPropertyOverrides pOveride = list[pi];

                switch (pi.Name)
                    {
                    case "Name":
                    case "FileName":
                    case "IsLibraryStyle":
                        pOveride.Catergory = detailsCategory;
                        break;
                    case "Font":
                    case "ShxBigFont":
                    case "Height":
                    case "Width":
                    case "Color":
                    case "Just":
                    case "Bold":
                    case "Italics":
                    case "Underline":
                    case "Overline":
                    case "ColorFlag":
                    case "Fractions":
                    case "Vertical":
                    case "FullJustification":
                    case "NodeJust":
                    case "SlantAngle":
                        pOveride.Catergory = generalCategory;
                        break;
                    case "LineLength":
                    case "LineSpacing":
                    case "FixedSpacing":
                    case "LineOffset":
                    case "InterCharSpacing":
                    case "LineSpacingType":
                    case "Superscript":
                    case "Subscript":
                    case "Backwards":
                    case "Upsidedown":
                    case "MarginJustification":
                    case "AcadInterCharSpacing":
                        pOveride.Catergory = spacingCategory;
                        break;
                    case "Underlinestyleflag":
                    case "Underlinestyle":
                    case "Underlineweight":
                    case "Underlinecolor":
                    case "UnderlineOffset":
                    case "Overlinestyleflag":
                    case "Overlinestyle":
                    case "Overlineweight":
                    case "Overlinecolor":
                    case "OverlineOffset":
                        pOveride.Catergory = underOverCategory;
                        break;
                    case "Backgroundstyleflag":
                    case "BackgroundBorderStyle":
                    case "BackgroundBorderWeight":
                    case "BackgroundBorderColor":
                    case "Backgroundfillcolor":
                    case "Backgroundborder":
                        pOveride.Catergory = bkGroundCategory;
                        break;
                    default:
                        break;
                    }
                }
            }

        /// <summary>
        /// Create a list that will override and provide additional information types
        /// </summary>
        /// <returns>Type helper</returns>
        private void FillTypeConverters(Dictionary<PropertyInfo, ReflectedPropertyOverrides> list, PropertyInfo[] properties)
            {
            // Each extended type is created once per call and shared by all properties that use
            // it.
            IECInstance textJustificationType = ECPropertyPane.CreateExtendedType("TextJustification");
            IECInstance textLineSpacingType = ECPropertyPane.CreateExtendedType("TextLineSpacingType");
            IECInstance shxFontType = ECPropertyPane.CreateExtendedType("FontName");
            IECInstance bigFontType = ECPropertyPane.CreateExtendedType("BigFontName");
            IECInstance fileName = ECPropertyPane.CreateExtendedType("PropertyManagerFileName");
            IECInstance textStyleBoolType = ECPropertyPane.CreateExtendedType("TextStyleBool");
            // Only the TextStyleBool extended type is given a type converter here.
            ECPropertyPane.SetExtendedTypeTypeConverter(textStyleBoolType, typeof(TextStyleBoolTypeConverter));

            foreach (PropertyInfo pi in properties)
                {
                // Reuses an entry made by FillOVerridesForCategory or adds one, so the two Fill
                // methods may run in either order.
                if (!list.ContainsKey(pi))
                    {
                    list.Add(pi, new ReflectedPropertyOverrides());
                    }
                ReflectedPropertyOverrides pOveride = list[pi];

                // Names not listed keep a null ExtendedType, so SetExtendedType uses the
                // attribute's extended type if it names one.
                switch (pi.Name)
                    {
                    case "Font":
                        pOveride.ExtendedType = shxFontType;
                        break;
                    case "ShxBigFont":
                        pOveride.ExtendedType = bigFontType;
                        break;
                    case "Just":
                    case "NodeJust":
                        pOveride.ExtendedType = textJustificationType;
                        break;
                    case "LineSpacingType":
                        pOveride.ExtendedType = textLineSpacingType;
                        break;
                    case "FileName":
                        pOveride.ExtendedType = fileName;
                        break;
                    case "IsLibraryStyle":
                    case "ColorFlag":
                    case "Bold":
                    case "Italics":
                    case "Underline":
                    case "Overline":
                    case "Fractions":
                    case "Vertical":
                    case "FullJustification":
                    case "FixedSpacing":
                    case "Backwards":
                    case "Upsidedown":
                    case "Superscript":
                    case "Subscript":
                    case "MarginJustification":
                    case "Underlinestyleflag":
                    case "Overlinestyleflag":
                    case "Backgroundstyleflag":
                    case "AcadInterCharSpacing":
                        pOveride.ExtendedType = textStyleBoolType;
                        break;
                    default:
                        break;
                    }
                }
            }

        /// <summary>
        /// Utility function to create a property helper that will give Bentley.ECObjects.UI instructions on how to display certain properties.
        /// </summary>
        /// <returns></returns>
        private ReflectedTypeHelper GetTypePopulator()
            {
            // 45 is only the initial capacity; the dictionary grows if TextStyle declares more
            // properties.
            Dictionary<PropertyInfo, ReflectedPropertyOverrides> overrides = new Dictionary<PropertyInfo, ReflectedPropertyOverrides>(45);

            // extracting the type information from the style and not the element.
            Type elementType = typeof(TextStyle);
            // Uses the same binding flags as ReflectedTypeHelper.FillProperties, so the
            // PropertyInfo keys here are the ones it looks up.
            PropertyInfo[] pis = elementType.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);

            // fill the property override list
            FillOVerridesForCategory(overrides, pis);

            // fill the type converter
            FillTypeConverters(overrides, pis);

            // m_rodelegate and m_isNullDelegate must already be assigned when this runs; the
            // GeneralTextStylePropertiesClass getter creates them first.
            return new ReflectedTypeHelper(elementType, overrides, m_rodelegate, m_isNullDelegate);
            }

        #endregion Enabling Logic  (defines what properties will appear)


        #region Retrieveing Properties

        /// <summary>
        /// Populate the class and add the properties to that class.
        /// </summary>
        private LightweightClass GeneralTextStylePropertiesClass
            {
            get
                {
                // Built at most once while the static field stays set; later reads return the same
                // class.
                if (null == m_generalPropertiesClass)
                    {
                    m_generalPropertiesClass = new TStyleClass("GeneralTextStyleObjProperties", Schema);
                    // The delegates are created before GetTypePopulator, which passes them to
                    // ReflectedTypeHelper for every generated property.
                    m_rodelegate = new ReadOnlyDelegate(TextStyleReadOnlyDelegate);
                    m_isNullDelegate = new IsNullDelegate(TextStyleIsNullDelegate);
                    // The class-level read-only delegate is the same one given to each property.
                    m_generalPropertiesClass.IsReadOnlyDelegate = m_rodelegate;

                    ReflectedTypeHelper th = GetTypePopulator();
                    th.FillProperties(m_generalPropertiesClass);
                    }
                return m_generalPropertiesClass;
                }
            }

        /// <summary>
        /// Check that the source object is a text style and, if so, add an instance
        /// holding its properties
        /// </summary>
        /// <param name="propertyListOut">List to place properties in</param>
        /// <param name="sourceObjectIn">Source object to verify the type</param>
        /// <returns>Property retrieve result</returns>
        public override PropertyStatus GetProperties(ECInstanceList propertyListOut, object sourceObjectIn)
            {
            // Any source that is not a TextStyle yields NoProperties, and nothing is added to the
            // list.
            TextStyle style = sourceObjectIn as TextStyle;
            if (null == style)
                {
                return PropertyStatus.NoProperties;
                }

            // Each call adds one new instance over the given style; the delegates above cast their
            // instanceData back to TextStyle.
            propertyListOut.Add(GeneralTextStylePropertiesClass.CreateInstance(style));
            return PropertyStatus.Success;
            }

        /// <summary>
        /// Evaluate the single Property that matches the arguments.  Called for the Dynamic Properties Evaluate operation
        /// </summary>
        /// <param name="valueOut">Value of string (bindstring) to display, etc.</param>
        /// <param name="classNameIn">Specific namespace prefix.class name to find</param>
        /// <param name="accessStringIn">Specifit propert to find</param>
        /// <param name="sourceObjIn">Source object to use to access the data (exists when Dynamic Prioeprties are enabled)</param>
        /// <returns>ref: PropertyStatus</returns>
        public virtual PropertyStatus EvaluateProperty(out object valueOut, string classNameIn, string accessStringIn, object sourceObjIn)
            {
            // Always reports NoProperties with a null value; because the method is virtual, a
            // derived class can supply a real evaluation.
            valueOut = null;
            return PropertyStatus.NoProperties;
            }
        #endregion Retrieveing properties 
        }
    }
