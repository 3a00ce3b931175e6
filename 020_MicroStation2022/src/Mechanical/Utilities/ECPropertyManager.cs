/*
 * Decides how each EC property appears in the property pane by looking the property up in the
 * plant schema and reading its PROPERTY_DISPLAY_STATUS custom attribute. FilterProperty starts
 * from a default result and resolves the matching plant-schema property. It then maps the
 * attribute's status number to hidden, shown or read-only. Finally, it hides calculated properties
 * when more than one instance list is shown.
 */
using System;
using System.Reflection;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Properties;
using Bentley.Internal.MicroStation;

namespace Bentley.Plant.Utilities
{
   public class PhysicalModelerPresentationFilter : IECPresentationFilter
    {

        #region IECPresentationFilter Members

        public PresentationFilterReturnValue FilterProperty(string requestor, string controlType, string propertyEnabler, string category, string stateFileName, IECPropertyValue propertyValue, ECInstanceListSet instanceListSet)
        {
            // Read-only is the result whenever no plant-schema property or display status is
            // found, except in the ECXAttributesEnabler case just below.
            PresentationFilterReturnValue retValue = PresentationFilterReturnValue.ReadOnlyProperty;

            if (propertyEnabler == "ECXAttributesEnabler")
            {
                //Element members and preset attributes are always show 
                retValue = PresentationFilterReturnValue.ShowProperty;
            }

            try
            {
                //Get the property from plant schema so we can read its PROPERTY_DISPLAY_STATUS attribute
                IECProperty prop = propertyValue.Property;
                string propName = propertyValue.Property.Name;

                // Class names containing a double underscore are shown by default and are resolved
                // through the text after the last "__". For example, a class "A__PIPE" maps to
                // plant class "PIPE". If that class or the property is missing from the plant
                // schema, prop keeps the original property.
                if (propertyValue.Property.ClassDefinition.Name.Contains("__"))
                {
                    retValue = PresentationFilterReturnValue.ShowProperty;
                    //Get the base class name
                    int index = propertyValue.Property.ClassDefinition.Name.LastIndexOf("__");
                    string plantClass = propertyValue.Property.ClassDefinition.Name.Substring(index + 2);

                    if (SchemaUtilities.PlantSchema[plantClass] != null)
                    {
                        prop = SchemaUtilities.PlantSchema.GetClass(plantClass)[propName];
                    }
                }
                else
                {
                    // Other classes must exist in the plant schema under exactly the same name.
                    // Otherwise the default chosen above is returned without any attribute lookup.
                    IECClass plantClass1 = SchemaUtilities.PlantSchema.GetClass(propertyValue.Property.ClassDefinition.Name);
                    if (plantClass1 == null)
                        return retValue;

                    prop = plantClass1[propName];
                }
                if (prop == null)
                    return retValue;

                IECInstance caInstance = prop.GetCustomAttributes("PROPERTY_DISPLAY_STATUS");
                string property = "GENERAL_STATUS";

                // The ECXAttributesEnabler reads its own status field, so one property can be
                // visible through that enabler and hidden in the general pane.
                if (propertyEnabler == "ECXAttributesEnabler")
                {
                    property = "ELEMENTINFO_STATUS";
                }
                if (caInstance != null)
                {
                    IECPropertyValue pv = caInstance.GetPropertyValue(property);
                    if (pv != null)
                    {
                        // A null status value counts as 1 (show). Values other than 0, 1 and 2
                        // leave the earlier result unchanged.
                        int status = 1;
                        if (!pv.IsNull)
                            status = pv.IntValue;
                        if (status == 0)
                        {
                            retValue = PresentationFilterReturnValue.HiddenProperty;
                        }
                        else if (status == 1)
                        {
                            retValue = PresentationFilterReturnValue.ShowProperty;
                        }
                        else if (status == 2)
                        {
                            retValue = PresentationFilterReturnValue.ReadOnlyProperty;
                        }
                    }
                }

                //Hide all plant properties for multiselection (VSTFS 304695)
                if (instanceListSet.Count > 1)
                {
                    // For multiselection, only properties carrying
                    // CalculatedECPropertySpecification in the plant schema are hidden. All other
                    // properties keep the status decided above.
                    IECClass plantClass = SchemaUtilities.PlantSchema.GetClass(prop.ClassDefinition.Name);
                    if (plantClass == null)
                        return retValue;

                    IECProperty plantProperty = plantClass[propertyValue.Property.Name];                    

                    IECInstance calcAttribute = plantProperty.GetCustomAttributes("CalculatedECPropertySpecification");
                    if (calcAttribute != null)
                        retValue = PresentationFilterReturnValue.HiddenProperty;
                }

            }
            catch (Exception)
            {                
                // The exception is rethrown unchanged, so the caller sees the original failure and
                // stack.
                throw;
            }

            return retValue;
        }


        #endregion

    }
}
