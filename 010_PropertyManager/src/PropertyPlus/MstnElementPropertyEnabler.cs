/*
 * Exposes MicroStation multiline profiles, multiline cap settings and reference attachments as
 * lightweight EC property classes for a property pane. Each lightweight type is built from get and
 * set delegates that receive the element as instanceData and a PropertyIndex as propertyData, and
 * switch on that index to reach the matching Multiline or reference accessor. Profile values are
 * addressed by arrayIndex; when that index is negative, WhichMultilineCap reads the property's
 * access string to pick a cap, whose enum value is then used as the index. Both LightweightClass
 * properties build their class on first read and cache it in a field that later calls share, and
 * GetReferenceProperties returns instances of the cached attachment class along with header and
 * lock instances.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Lightweight;

using Bentley.Internal.MicroStation.Elements;

using Bentley.Internal.MicroStation;
using Bentley.MicroStation;
using Bentley.MicroStation.Templates;
using BMI = Bentley.Internal.MicroStation;

using Bentley.Geometry;


namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        //---------------------------------------------------------------------------------------------
        //  The multiline profile is really a lightweight struct.  Multilines have a profile for the count
        //  and a struct definition for each profile.  Each element profile is an array index.
        //---------------------------------------------------------------------------------------------
        //  These are the methods to Access each piece of profile data
        //---------------------------------------------------------------------------------------------
        private double GetComponentDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Reads one double field of a multiline profile for the pane; non-multiline input and
            // unhandled property indexes fall through to 0.0. Distance and line-style width are
            // stored in units of resolution and converted to meters through the element's own
            // model reference, while line-style scale has no unit and is returned as stored.
            Multiline       lineElem;
            
            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                // A negative index marks a cap property rather than an array entry; the cap chosen
                // from the access string is cast to int and used as the component index, so a
                // property whose access string names EndCap reads the EndCap slot.
                if (arrayIndex < 0)
                    arrayIndex = (int)WhichMultilineCap(propVal);

                // propertyData is cast without a check, so every property bound to these delegates
                // must carry a PropertyIndex as its property data.
                switch (whichProperty)
                    {
                    case PropertyIndex.MLDistance:
                        return PropertyManager.UORsToMeters(lineElem.GetProfileDistance(arrayIndex), lineElem.GetModelReference());
                    case PropertyIndex.LSScale:
                        return lineElem.GetProfileLineStyleScale(arrayIndex);
                    case PropertyIndex.LSStartWidth:
                        return PropertyManager.UORsToMeters(lineElem.GetProfileLineStyleWidth(arrayIndex), lineElem.GetModelReference());
                    // Cap angles exist only for the start and end caps; a joints access string
                    // maps to Top, matches neither branch, breaks out of the switch and returns
                    // 0.0.
                    case PropertyIndex.CapAngle:
                        if ((int)Multiline.MultilineCap.StartCap == arrayIndex)
                            return lineElem.StartCapAngle;
                        else if ((int)Multiline.MultilineCap.EndCap == arrayIndex)
                            return lineElem.EndCapAngle;
                        break;
                    }
                }

            // Shared fallback for a non-multiline instance, an unlisted PropertyIndex or a cap
            // without an angle.
            return 0.0;
            }
        //---------------------------------------------------------------------------------------------
        //  SetComponentDoubleDelegate
        //---------------------------------------------------------------------------------------------
        private void SetComponentDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            // Writes one double field back to the multiline, mirroring GetComponentDoubleDelegate:
            // the same cap mapping for negative indexes and the reverse unit conversion, so a
            // value typed in meters becomes units of resolution before it reaches the profile
            // setter.
            Multiline       lineElem;

            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                if (arrayIndex < 0)
                    arrayIndex = (int)WhichMultilineCap(propVal);

                switch (whichProperty)
                    {
                    // Width mode is accepted but ignored, returning before the element is touched.
                    case PropertyIndex.LSWidthMode:
                        return;
                    case PropertyIndex.MLDistance:
                        // Converting with the element's model reference keeps the stored distance
                        // consistent with what the getter converts back for display, so a value
                        // read and written unchanged round-trips.
                        value = PropertyManager.MetersToUORs (value, lineElem.GetModelReference());
                        lineElem.SetProfileDistance(arrayIndex, value);
                        break;
                    case PropertyIndex.LSScale:
                        // Scale is written as given, with no unit conversion, matching the getter.
                        lineElem.SetProfileLineStyleScale (arrayIndex, value);
                        break;
                    case PropertyIndex.LSStartWidth:
                        value = PropertyManager.MetersToUORs (value, lineElem.GetModelReference());
                        lineElem.SetProfileLineStyleWidth(arrayIndex, value);
                        break;
                    // Setting an angle for any cap other than start or end, such as the joints,
                    // leaves the element unchanged.
                    case PropertyIndex.CapAngle:
                        if ((int)Multiline.MultilineCap.StartCap == arrayIndex)
                            lineElem.StartCapAngle = value;
                        else if ((int)Multiline.MultilineCap.EndCap == arrayIndex)
                            lineElem.EndCapAngle = value;
                        break;
                    }
                }
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private void GetComponentColorDelegate(out ElementColor elementColor, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // The out parameter is cleared first; it stays null for non-multiline input and for
            // any property other than Color.
            elementColor = null;

            Multiline       lineElem;

            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                // Same cap mapping as the double delegates, so a cap color is read from the
                // component slot whose index equals the cap's enum value.
                if (arrayIndex < 0)
                    arrayIndex = (int)WhichMultilineCap(propVal);

                switch (whichProperty)
                    {
                    case PropertyIndex.Color:
                        elementColor = lineElem.GetComponentColor(arrayIndex);
                        break;
                    }
                }
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private void SetComponentColorDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ElementColor elementColor)
            {
            // Passes a color chosen in the pane to the profile component selected by arrayIndex,
            // or by the cap derived from the access string when the index is negative; property
            // indexes other than Color are ignored.
            Multiline       lineElem = (Multiline)instanceData;

            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                if (arrayIndex < 0)
                    arrayIndex = (int)WhichMultilineCap(propVal);

                switch (whichProperty)
                    {
                    case PropertyIndex.Color:
                        lineElem.SetComponentColor(arrayIndex, elementColor);
                        break;
                    }
                }
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private int GetComponentIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Returns the level, weight or line style of one profile component as an int, with the
            // same cap mapping for negative indexes; anything else yields 0.
            Multiline       lineElem;

            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                // A cap property reaches this path with a negative index, so its level, weight and
                // style come from the component slot matching the cap.
                if (arrayIndex < 0)
                    {
                    arrayIndex = (int)WhichMultilineCap (propVal);
                    }
                switch (whichProperty)
                    {
                    case PropertyIndex.Level:
                        return lineElem.GetComponentLevel(arrayIndex);
                    case PropertyIndex.Weight:
                        return lineElem.GetComponentWeight(arrayIndex);
                    case PropertyIndex.Style:
                        return lineElem.GetComponentStyle(arrayIndex);
                    }
                }

            return 0;
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private void SetComponentIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            // Integer setter for the same component fields, using the same cap mapping before the
            // switch.
            Multiline       lineElem;

            if (null != (lineElem = instanceData as Multiline))
                {
                PropertyIndex   whichProperty = (PropertyIndex)propertyData;

                if (arrayIndex < 0)
                    arrayIndex = (int)WhichMultilineCap(propVal);

                switch (whichProperty)
                    {
                    // Color is skipped on this path; the Color property of MultilineProfileStruct
                    // is bound to colorType, so its values arrive through
                    // SetComponentColorDelegate instead.
                    case PropertyIndex.Color:
                        break;
                    case PropertyIndex.Level:
                        lineElem.SetComponentLevel(arrayIndex, value);
                        break;
                    case PropertyIndex.Weight:
                        lineElem.SetComponentWeight(arrayIndex, value);
                        break;
                    case PropertyIndex.Style:
                        lineElem.SetComponentStyle(arrayIndex, value);
                        break;
                    }
                }
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private int GetProfileCountDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Reports the multiline's ProfileCount; arrayIndex and propVal are ignored, and
            // anything that is not a Multiline reports zero.
            Multiline       lineElem;
            
            if (null != (lineElem = instanceData as Multiline))
                return lineElem.ProfileCount;

            return 0;
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private LWIsNullReturnValue MultilineProfilePropertyNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Decides whether line-style scale and width are shown for a profile: a component
            // style below 0 or above 7 reports IsNull, so with null properties hidden on the
            // struct those two fields vanish for such styles. For example style 3 gives NotNull,
            // while -1 or 8 gives IsNull. arrayIndex goes straight to GetComponentStyle here, and
            // a non-multiline instance reports NotNull.
            Multiline       lineElem;

            if (null != (lineElem = instanceData as Multiline))
                {
                int     compStyle = lineElem.GetComponentStyle (arrayIndex);

                // The check is inclusive at both ends, so styles 0 and 7 both count as NotNull.
                if ((compStyle < 0) || (compStyle > 7))
                    return LWIsNullReturnValue.IsNull;
                else
                    return LWIsNullReturnValue.NotNull;
                }
            return LWIsNullReturnValue.NotNull;
            }
        //---------------------------------------------------------------------------------------------
        // ECObject - Multiline profile struct
        //  Each Multiline is represented as a count, followed by a lightweight struct.  The lightweight
        //  struct contains all fields.
        //---------------------------------------------------------------------------------------------
        LightweightClass MultilineProfileStruct
            {
            // Builds the profile struct class once, on first read, and caches it in
            // m_multilineProfileStruct; later reads return the same class with the delegates bound
            // here.
            get
                {
                if (null == m_multilineProfileStruct)
                {
                // Every profile property is placed in the Setup category.
                ECPropertyPane.PropertyCategory       propMask = ECPropertyPane.PropertyCategory.Setup;
                ECPropertyPane.PropertyExtendedType   propLevelExtendedType = ECPropertyPane.PropertyExtendedType.Level;
                ECPropertyPane.PropertyExtendedType   propColorExtendedType = ECPropertyPane.PropertyExtendedType.Color;
                ECPropertyPane.PropertyExtendedType   propWeightExtendedType = ECPropertyPane.PropertyExtendedType.Weight;
                ECPropertyPane.PropertyExtendedType   propDistanceExtendedType = ECPropertyPane.PropertyExtendedType.Distance;
                ECPropertyPane.PropertyExtendedType   propStyleExtendedType = ECPropertyPane.PropertyExtendedType.LineStyle;
    
                // Distance uses doubleType, while scale and width use scaleType, built from the
                // same delegates but carrying the IsNull check, so only scale and width can be
                // hidden while distance stays visible.
                LightweightDoubleType.ValueDelegate valueDelegate = new LightweightDoubleType.ValueDelegate(GetComponentDoubleDelegate);
                LightweightDoubleType.SetDelegate setDelegate = new LightweightDoubleType.SetDelegate(SetComponentDoubleDelegate);
                LightweightDoubleType doubleType = new LightweightDoubleType(valueDelegate, setDelegate);
    
                LightweightInt32Type.ValueDelegate valueIntDelegate = new LightweightInt32Type.ValueDelegate(GetComponentIntDelegate);
                LightweightInt32Type.SetDelegate setIntDelegate = new LightweightInt32Type.SetDelegate(SetComponentIntDelegate);
                LightweightInt32Type intType = new LightweightInt32Type(valueIntDelegate, setIntDelegate);
    
                LightweightElementColorType.ValueDelegate valueColorDelegate = new LightweightElementColorType.ValueDelegate(GetComponentColorDelegate);
                LightweightElementColorType.SetDelegate setColorDelegate = new LightweightElementColorType.SetDelegate(SetComponentColorDelegate);
                LightweightElementColorType   colorType = new LightweightElementColorType (valueColorDelegate, setColorDelegate);

                LightweightDoubleType           doubleTypeNonZero = new LightweightDoubleType (valueDelegate, setDelegate);
                LightweightDoubleType           scaleType = new LightweightDoubleType (valueDelegate, setDelegate);

                // The IsNull delegate is assigned through the LightweightType base, and only
                // scaleType receives it.
                IsNullDelegate valueMultilineProfileNullMethodDelegate = new IsNullDelegate(MultilineProfilePropertyNullDelegate);
                (scaleType as LightweightType).IsNullDelegate = valueMultilineProfileNullMethodDelegate;

                // The struct is named MlineProfile; each property added below is tagged with the
                // PropertyIndex that the delegates switch on.
                m_multilineProfileStruct = new LightweightClass ("MlineProfile", true);
    
                AddProperty (m_multilineProfileStruct, "Distance", propDistanceExtendedType, SortPriority.ProfileCount, propMask, PropertyIndex.MLDistance, false, doubleType);
                // Level and Weight share intType; the PropertyIndex on each property tells
                // GetComponentIntDelegate and SetComponentIntDelegate which accessor to call.
                AddProperty (m_multilineProfileStruct, "Level", propLevelExtendedType, SortPriority.Level, propMask, PropertyIndex.Level, false, intType);
                AddProperty (m_multilineProfileStruct, "Color", propColorExtendedType, SortPriority.Color, propMask, PropertyIndex.Color, false, colorType);
                AddProperty (m_multilineProfileStruct, "Weight", propWeightExtendedType, SortPriority.Weight, propMask, PropertyIndex.Weight, false, intType);

                // The Style property is kept so it can be flagged for reload below.
                IECProperty propStyle = AddProperty (m_multilineProfileStruct, "Style", propStyleExtendedType, SortPriority.Style, propMask, PropertyIndex.Style, false, intType);

                // Scale has no extended type, while width reuses the distance extended type,
                // matching the meter conversion the double delegates apply to width.
                IECProperty propScale = AddProperty (m_multilineProfileStruct, "LineStyleScale", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.LSScale, propMask, PropertyIndex.LSScale, false, scaleType);
                IECProperty propLSStartWidth = AddProperty (m_multilineProfileStruct, "LineStyleWidth", propDistanceExtendedType, SortPriority.LSStartWidth, propMask, PropertyIndex.LSStartWidth, false, scaleType);

                ECPropertyPane.SetRequiresReload (propStyle);               // The Scale. and Width. properties depend on the style.  Changing the style, requires refreshing the properties

                // The raw property name is replaced only while the display label still contains
                // it, so a label already supplied is kept; the fallback joins localized words,
                // giving for example Style Scale and Style Width.
                if (-1 != propScale.DisplayLabel.IndexOf ("LineStyleScale"))
                    propScale.DisplayLabel = string.Format ("{0} {1}", PropertyManager.GetLocalizedString ("Style"), PropertyManager.GetLocalizedString ("Scale"));
                if (-1 != propLSStartWidth.DisplayLabel.IndexOf ("LineStyleWidth"))
                    propLSStartWidth.DisplayLabel = string.Format ("{0} {1}", PropertyManager.GetLocalizedString ("Style"), PropertyManager.GetLocalizedString ("Width"));

                // Together with the IsNull delegate on scaleType, this hides scale and width
                // whenever the component style is outside 0 to 7.
                ECPropertyPane.SetDontShowNullProperties (m_multilineProfileStruct);
                }
            return m_multilineProfileStruct;
            }
            }
        //---------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------
        private Multiline.MultilineCap WhichMultilineCap (IECPropertyValue propVal)
            {
            // Picks a cap from the property's access string: text containing EndCap gives EndCap,
            // otherwise text containing Joints gives Top, and anything else keeps the StartCap
            // default.
            String          accessStr = propVal.AccessString;
            Multiline.MultilineCap    whichCap = Multiline.MultilineCap.StartCap;        // Start!

            // EndCap is tested first, so an access string containing both EndCap and Joints
            // resolves to EndCap.
            if (-1 != accessStr.IndexOf ("EndCap"))
                whichCap = Multiline.MultilineCap.EndCap;
            else if (-1 != accessStr.IndexOf ("Joints"))
                whichCap = Multiline.MultilineCap.Top;

            return whichCap;
            }
        //---------------------------------------------------------------------------------------------
        // ECObject - Multiline cap bool Get method
        //---------------------------------------------------------------------------------------------
        private bool GetMLineCapBoolDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
                    {
                    // Reads a cap flag chosen by PropertyIndex and by the cap parsed from the
                    // access string; arrayIndex is not consulted. A non-multiline instance returns
                    // false.
                    Multiline       lineElem;

                    if (null != (lineElem = instanceData as Multiline))
                        {
                        PropertyIndex           whichProperty = (PropertyIndex)propertyData;
                        // The cap is derived from the access string on every call.
                        Multiline.MultilineCap  whichCap = WhichMultilineCap (propVal);

                        switch (whichProperty)
                            {
                            case PropertyIndex.CapLine:

                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    {
                                    return lineElem.StartCapLine;
                                    }
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    {
                                    return lineElem.EndCapLine;
                                    }
                                else
                                    {
                                    // Any cap other than start or end, here Top from a joints
                                    // access string, reads the joints line flag.
                                    return lineElem.JointsLine;
                                    }

                            case  PropertyIndex.CapInnerArcs:

                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    {
                                    return lineElem.StartCapInnerArcs;
                                    }
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    {
                                    return lineElem.EndCapInnerArcs;
                                    }
                                // Only CapLine has a joints branch, so inner and outer arc flags
                                // for the joints break out and read as false.
                                break;

                            case  PropertyIndex.CapOuterArc:

                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    {
                                    return lineElem.StartCapOuterArc;
                                    }
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    {
                                    return lineElem.EndCapOuterArc;
                                    }
                                break;
                            }
                        }

                    return false;
                    }
        //---------------------------------------------------------------------------------------------
        // ECObject - Multiline cap bool Set method
        //---------------------------------------------------------------------------------------------
        private void SetMLineCapBoolDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
                    {
                    // Setter counterpart of GetMLineCapBoolDelegate with the same cap selection
                    // from the access string.
                    Multiline       lineElem;

                    if (null != (lineElem = instanceData as Multiline))
                        {
                        PropertyIndex   whichProperty = (PropertyIndex)propertyData;
                        Multiline.MultilineCap  whichCap = WhichMultilineCap (propVal);

                        switch (whichProperty)
                            {
                            // For CapLine any cap other than start or end writes JointsLine; the
                            // arc cases below have no joints branch and leave the element
                            // untouched for joints.
                            case PropertyIndex.CapLine:
                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    lineElem.StartCapLine = value;
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    lineElem.EndCapLine = value;
                                else
                                    lineElem.JointsLine = value;
                                break;

                            case  PropertyIndex.CapInnerArcs:
                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    lineElem.StartCapInnerArcs = value;
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    lineElem.EndCapInnerArcs = value;
                                break;

                            case  PropertyIndex.CapOuterArc:
                                if (Multiline.MultilineCap.StartCap == whichCap)
                                    lineElem.StartCapOuterArc = value;
                                else if (Multiline.MultilineCap.EndCap == whichCap)
                                    lineElem.EndCapOuterArc = value;
                                break;
                            }
                        }
                    }

        //---------------------------------------------------------------------------------------------
        // ECObject - ReferenceAttachment struct
        //---------------------------------------------------------------------------------------------
        LightweightClass ReferenceAttachmentClass
            {
            // Builds the reference attachment class on first access and caches it in
            // m_refAttachClass, so later reads share the same class and delegates.
            get
                {
                if (null == m_refAttachClass)
                    {
                    // All attachment properties are placed in a single Attachment category created
                    // here with a localized label.
                    IECInstance                    refCategory = ECPropertyPane.CreateCategory ("Attachment", PropertyManager.GetLocalizedString ("Attachment"), null, 100000);
                    ECPropertyPane.PropertyExtendedType   pointExtendedType = ECPropertyPane.PropertyExtendedType.Point;
                    ECPropertyPane.PropertyExtendedType   scaleExtendedType = ECPropertyPane.PropertyExtendedType.Scale;
                    ECPropertyPane.PropertyExtendedType   percentageExtendedType = ECPropertyPane.PropertyExtendedType.Percentage;
                    ECPropertyPane.PropertyExtendedType   templateExtendedType = ECPropertyPane.PropertyExtendedType.Template;
                
                    // One read-only delegate, RefPropertyReadOnlyDelegate, is attached to both the
                    // template string type and the geographic attachment int type.
                    ReadOnlyDelegate       refPropertyReadOnlyDelegate = new ReadOnlyDelegate (RefPropertyReadOnlyDelegate);

                    LightweightStringType.ValueDelegate valueStringVariableFieldDelegate = new LightweightStringType.ValueDelegate (GetRefStringDelegate);
                    LightweightStringType.SetDelegate setStringVariableFieldDelegate = new LightweightStringType.SetDelegate (SetRefStringDelegate);
                    LightweightBooleanType.ValueDelegate valueBooleanDelegate = new LightweightBooleanType.ValueDelegate (GetRefBooleanDelegate);
                    LightweightBooleanType.SetDelegate setBooleanDelegate = new LightweightBooleanType.SetDelegate (SetRefBooleanDelegate);
                    LightweightDoubleType.ValueDelegate valueDoubleDelegate = new LightweightDoubleType.ValueDelegate (GetRefDoubleDelegate);
                    LightweightDPoint3dType.ValueDelegate valuePointDelegate = new LightweightDPoint3dType.ValueDelegate (GetRefPointDelegate);
                    LightweightInt32Type.ValueDelegate valueIntDelegate = new LightweightInt32Type.ValueDelegate (GetRefIntDelegate);
                    LightweightInt32Type.SetDelegate setIntDelegate = new LightweightInt32Type.SetDelegate (SetRefIntDelegate);

                    LightweightStringType   stringType = new LightweightStringType (valueStringVariableFieldDelegate, setStringVariableFieldDelegate);
                    LightweightBooleanType  booleanType = new LightweightBooleanType (valueBooleanDelegate, setBooleanDelegate);
                    // Transparency, scale and offset receive only a value delegate; their set
                    // delegate is null.
                    LightweightDoubleType   doubleType = new LightweightDoubleType (valueDoubleDelegate, null);
                    LightweightDPoint3dType point3dType = new LightweightDPoint3dType (valuePointDelegate, null);
                    LightweightInt32Type    intWithEnumType = new LightweightInt32Type (valueIntDelegate, setIntDelegate);
                    // A second string type with the same delegates lets the read-only check be
                    // attached to Template without affecting file name, model name, logical name
                    // and description, which use stringType.
                    LightweightStringType   templateStringVariableFieldType = new LightweightStringType (valueStringVariableFieldDelegate, setStringVariableFieldDelegate);

                    templateStringVariableFieldType.IsReadOnlyDelegate = refPropertyReadOnlyDelegate;
                    intWithEnumType.IsReadOnlyDelegate = refPropertyReadOnlyDelegate;

                    // Values and names pair by position for the choices shown in the pane: 0 with
                    // NonGeographic, 30 with GeoTransformed, 31 with GeoReprojected, so both
                    // arrays must keep the same length and order.
                    int []      geoAttachValues = {0, 30, 31};

                    string []   geoAttachNames = {PropertyManager.GetLocalizedString("NonGeographic"),
                                                  PropertyManager.GetLocalizedString("GeoTransformed"),
                                                  PropertyManager.GetLocalizedString("GeoReprojected") };

                    // The class gets PropertyManager's element read-only delegate and, like the
                    // profile struct, hides null properties.
                    m_refAttachClass = new LightweightClass("MstnReferenceAttachment");
                    PropertyManager.SetElementReadOnlyDelegate(m_refAttachClass);

                    ECPropertyPane.SetDontShowNullProperties(m_refAttachClass);

                    // Each text property shares stringType; its PropertyIndex tells
                    // GetRefStringDelegate and SetRefStringDelegate which attachment field to read
                    // or write.
                    AddPropertyNSCategory (m_refAttachClass, "FileName", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefFileName, refCategory, PropertyIndex.RefFileName, true, stringType);
                    AddPropertyNSCategory (m_refAttachClass, "ModelName", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefModelName, refCategory, PropertyIndex.RefModelName, true, stringType);
                    AddPropertyNSCategory (m_refAttachClass, "LogicalName", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefLogical, refCategory, PropertyIndex.RefLogical, false, stringType);
                    AddPropertyNSCategory (m_refAttachClass, "Description", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefDescription, refCategory, PropertyIndex.RefDescription, false, stringType);
                    // These flag properties share booleanType, and each row's PropertyIndex
                    // selects the attachment flag that GetRefBooleanDelegate and
                    // SetRefBooleanDelegate touch.
                    AddYNPropertyNSCategory (m_refAttachClass, "Display", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefDisplay, refCategory, PropertyIndex.RefDisplay, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "Snap", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.RefSnap, refCategory, PropertyIndex.RefSnap, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "Locate", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.ProfileCount, refCategory, PropertyIndex.RefLocate, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "ScaleLineStyles", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.ElementDescr, refCategory, PropertyIndex.RefScaleLS, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "DisplayRasterRefs", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.Level, refCategory, PropertyIndex.RefDisplayRR, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "UseLights", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.Color, refCategory, PropertyIndex.RefUseLights, false, booleanType);
                    AddYNPropertyNSCategory (m_refAttachClass, "IsAnnotation", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.Template, refCategory, PropertyIndex.RefUseAnnotationScale, false, booleanType);

                    // Transparency uses the percentage extended type and scale the scale extended
                    // type, both read through GetRefDoubleDelegate.
                    AddPropertyNSCategory (m_refAttachClass, "Transparency", percentageExtendedType, SortPriority.Style, refCategory, PropertyIndex.RefTransparency, true, doubleType);
                    AddPropertyNSCategory (m_refAttachClass, "Scale", scaleExtendedType, SortPriority.Weight, refCategory, PropertyIndex.RefScale, true, doubleType);
                    AddPropertyNSCategory (m_refAttachClass, "Offset", pointExtendedType, SortPriority.FillType, refCategory, PropertyIndex.RefOffset, true, point3dType);
                    // The two arrays above are passed with the int type, so the pane shows the
                    // localized names while the stored value is the paired number.
                    AddPropertyNSCategory (m_refAttachClass, "GeographicAttach", ECPropertyPane.PropertyExtendedType.Undefined, SortPriority.FillColor, refCategory, PropertyIndex.RefGeoAttach, false, intWithEnumType, geoAttachNames, geoAttachValues);
                    // Template uses the separate string type carrying the read-only check.
                    AddPropertyNSCategory (m_refAttachClass, "Template", templateExtendedType, SortPriority.Template, refCategory, PropertyIndex.RefSymbologyTemplate, false, templateStringVariableFieldType);

                    // Rotation properties are added into the same Attachment category with no
                    // property-pane category mask.
                    AddRotationProperties (m_refAttachClass, ECPropertyPane.PropertyCategory.None, refCategory);
                    }

                return m_refAttachClass;
                }
            }

        /// <summary>
        /// Fills propertyList for a reference element with three instances in a fixed order: the
        /// non-graphics header, the lock state, then an instance of the class built by
        /// ReferenceAttachmentClass. categoryMask is not used, and the method reports Success in
        /// every case.
        /// </summary>
        private PropertyStatus GetReferenceProperties (ECInstanceList propertyList, Bentley.Internal.MicroStation.Elements.Element mstnElement, ECPropertyPane.PropertyCategory categoryMask)
            {
            propertyList.Add(NonGraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));

            // Reading ReferenceAttachmentClass here builds the class on the first call, so the
            // first reference shown pays the setup cost.
            propertyList.Add (ReferenceAttachmentClass.CreateInstance (mstnElement));
            return PropertyStatus.Success;
            }
        } // Class MstnElementPropertyEnabler
    } // namespace
