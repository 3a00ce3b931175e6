/*
 * Supplies read-only header properties for one kind of MicroStation application element. Elements
 * of the application type, on the application-info level and with signature 22587 get a single
 * instance showing a data type, a name and a sort value. The constructor builds the string type
 * bound to GetStringDelegate, creates the header category and registers the enabler with
 * PropertyManager. The schema and header class are built on first use and then cached. Each value
 * read casts the instance data back to the element, extracts its app info by trying tag values in
 * a fixed order, and returns the field the property asks for.
 */
using System;
using System.Drawing.Design;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.Templates.Support;


using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Expressions;
using Bentley.Collections;
using Bentley.ECObjects.UI;

namespace Bentley.Properties.CustomizationData
{
    [InstanceOnLoadAttribute]
    public class CustomizationDataPropertyEnabler : BaseElementPropertyEnabler
    {
        /// <summary>
        /// Created on the first read of Schema and reused after that.
        /// </summary>
        IECSchema m_schema;

        /// <summary>
        /// Null until CustomizationHeaderPropertiesClass is first read, then cached.
        /// </summary>
        LightweightClass m_headerPropertiesClass;
        /// <summary>
        /// Category that all three header properties are placed in; it is created once per enabler
        /// in the constructor.
        /// </summary>
        IECInstance      m_HeaderCategory;

        /// <summary>
        /// Shared by all three properties; the CustomizationPropertyType each property carries as
        /// property data tells GetStringDelegate which value to return.
        /// </summary>
        LightweightStringType m_string;

        public CustomizationDataPropertyEnabler()
            : base("CustomizationDataPropertyEnabler", PropertyManager.GetLocalizedString("CustomizationDataProperties"))
        {
            m_string = new LightweightStringType(GetStringDelegate, SetStringDelegate);

            m_HeaderCategory = ECPropertyPane.CreateCategory(
                                "Header_Category",
                                PropertyManager.GetLocalizedString("Header"),
                                null,
                                300000, true);

            PropertyManager.Instance.AddElementPropertyEnabler(this);
        }

        /// <summary>
        /// Returns true only when all three checks pass: application element type, application-info
        /// level and signature 22587. A null element fails the first check before any of its
        /// members is read.
        /// </summary>
        private bool IsValidElement(Element mstnElement)
        {
            if ((null == mstnElement) || (Element.ElementType.ApplicationElement != mstnElement.Type))
                return false;

            if (LevelIDs.ApplicationInfo != mstnElement.LevelID)
                return false;

            if (22587 != mstnElement.AppElemSignature)
                return false;

            return true;
        }

        /// <summary>
        /// Adds DataType, Name and SortValue, each tagged with its CustomizationPropertyType so
        /// GetStringDelegate can tell them apart; all three share m_string and the header category.
        /// </summary>
        private void DefineHeaderProperties(LightweightClass propertiesClassIn)
        {
            propertiesClassIn.Add(LightweightPropertyHelper.CreateStringProperty("DataType",  PropertyManager.GetLocalizedString("DataType"),  m_string, CustomizationPropertyType.DataType,  999, m_HeaderCategory , false));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateStringProperty("Name",      PropertyManager.GetLocalizedString("Name"),      m_string, CustomizationPropertyType.Name,      998, m_HeaderCategory , false));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateStringProperty("SortValue", PropertyManager.GetLocalizedString("SortValue"), m_string, CustomizationPropertyType.SortValue, 997, m_HeaderCategory , false));
        }

        private LightweightClass CustomizationHeaderPropertiesClass
        {
            get
            {
                if (null == m_headerPropertiesClass)
                {
                    m_headerPropertiesClass = new LightweightClass("CustomizationHeaderProperties");

                    // The delegate returns true for every property, so every header value reads as
                    // read-only.
                    m_headerPropertiesClass.IsReadOnlyDelegate = CustomizationHeaderReadOnlyDelegate;
                    
                    DefineHeaderProperties(m_headerPropertiesClass);
                }

                return m_headerPropertiesClass;
            }
        }

        private bool CustomizationHeaderReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            return true;
        }

        public override IECSchema Schema
        {
            get
            {
                if (null == m_schema)
                {
                    m_schema = new ECSchema("CustomizationHeaderSchema", 1, 0, "customizationheader");
                    // The schema holds exactly one class; reading
                    // CustomizationHeaderPropertiesClass here builds that class if it does not
                    // exist yet.
                    m_schema.AddClass(CustomizationHeaderPropertiesClass);
                }

                return m_schema;
            }
        }
        
        private string GetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
        {
            // The property data is the CustomizationPropertyType given in DefineHeaderProperties,
            // and the instance data is the element passed to CreateInstance in GetProperties.
            CustomizationPropertyType CPType = (CustomizationPropertyType) propertyDataIn;

            Element mstnElement = (Element) instanceDataIn;

            // Bail out now that we are passed in anything bad
            if (!IsValidElement(mstnElement))
                return "";
            
            //if we have made it this far then the element must have our appinfo
            
            ushort appinfoTag = 22587;
            ushort extractTag = 1;

            string dataType = PropertyManager.GetLocalizedString("Unknown");

            bool isGroup     = false;
            string name      = String.Empty;
            int sortOrder    = 0;

            // Tag 1 is tried first. A return code of 0 means the element carried data for that
            // tag, which fills name, sortOrder and isGroup; isGroup then picks the group label or
            // the single label.
            int returnCode = FragmentAttributes.ExtractFromHandle(ref name, ref sortOrder, ref isGroup, appinfoTag, extractTag, mstnElement);

            // first find out if the element is a template or templategroup
            if (0 == returnCode)
            {
                if (isGroup)
                    dataType = PropertyManager.GetLocalizedString("TemplateGroup");
                else
                    dataType = PropertyManager.GetLocalizedString("Template");
            }
            else
            {
                if (0 != returnCode)
                {
                    // On failure the tags are tried in the order 32, 16, 2, and the chain stops at
                    // the first one that returns 0. dataType is reassigned after every try, so it
                    // ends with the label of the last tag tried. For example, if 32 fails and 16
                    // succeeds, the 16 labels stand and the tag 2 block is skipped.
                    extractTag = 32;

                    returnCode = FragmentAttributes.ExtractFromHandle(ref name, ref sortOrder, ref isGroup, appinfoTag, extractTag, mstnElement);

                    if (isGroup)
                        dataType = PropertyManager.GetLocalizedString("Menu");
                    else
                        dataType = PropertyManager.GetLocalizedString("MenuItem");
                }

                if (0 != returnCode)
                {
                    extractTag = 16;
                    returnCode = FragmentAttributes.ExtractFromHandle(ref name, ref sortOrder, ref isGroup, appinfoTag, extractTag, mstnElement);

                    if (isGroup)
                        dataType = PropertyManager.GetLocalizedString("TaskToolbox");
                    else
                        dataType = PropertyManager.GetLocalizedString("TaskTool");
                }

                if (0 != returnCode)
                {
                    extractTag = 2;
                    returnCode = FragmentAttributes.ExtractFromHandle(ref name, ref sortOrder, ref isGroup, appinfoTag, extractTag, mstnElement);

                    if (isGroup)
                        dataType = PropertyManager.GetLocalizedString("Toolbox");
                    else
                        dataType = PropertyManager.GetLocalizedString("Tool");
                }

                // if we somehow have app info but we cant figure out the customization type
                if (0 != returnCode)
                    return "";
            }

            // Reached only after some tag returned 0; SortValue is formatted by int.ToString with
            // the current culture.
            switch (CPType)
            {
                case CustomizationPropertyType.DataType:
                    return dataType;
                case CustomizationPropertyType.Name:
                    return name;
                case CustomizationPropertyType.SortValue:
                    return sortOrder.ToString();
                // Any other selector gives an empty string rather than an error.
                default:
                    return "";
            }

        }

        /// <summary>
        /// Has no body; the header class reports every property as read-only.
        /// </summary>
        private void SetStringDelegate(object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
        {
        }

        /// <summary>
        /// An element that passes IsValidElement gets exactly one header instance. Any other
        /// element returns NoProperties and leaves the list unchanged.
        /// </summary>
        public override PropertyStatus GetProperties(ECInstanceList propertyListOut, Element mstnElement, ECPropertyPane.PropertyCategory categoryMask)
        {
            if (!IsValidElement(mstnElement))
            {
                return PropertyStatus.NoProperties;
            }
            else
            {
                propertyListOut.Add(CustomizationHeaderPropertiesClass.CreateInstance(mstnElement));
            }

            return PropertyStatus.Success;
        }

        /// <summary>
        /// This method is used to evaluate the values for the custom properties that are added by this enabler.
        /// </summary>
        /// <param name="valueOut">Output: the value of the property</param>
        /// <param name="classNameIn">The class name that was used in the evaluation expression to specify this property</param>
        /// <param name="accessStringIn">The accessstring that was used in the evaluation expression to specify the property</param>
        /// <param name="sourceObjIn">The object to get the properties from</param>
        /// <AutoGenSummary>
        ///   <EcPropertyEnablers/>
        /// </AutoGenSummary>
        /// <DocSummary/>
        ///<InterOp>ECEvaluateProperty</InterOp>
        public virtual PropertyStatus EvaluateProperty(out object valueOut, string classNameIn, string accessStringIn, Object sourceObjIn)
        {
            // Always reports no properties with a null value, whatever class name, access string
            // or source object is passed.
            valueOut = null;
            return PropertyStatus.NoProperties;
        }
    }
}
