/*
 * Registers the physical modeler presentation filter with the global property manager and presents
 * itself as a property enabler bound to the plant schema. The enabler members return Disabled or
 * null, so it supplies no property values of its own. Its effect on the property pane comes
 * entirely from the registered filter.
 */
using System.Windows.Forms;
using Bentley.ECObjects.Instance;

using Bentley.ECObjects.XML;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Properties;
using Bentley.ECObjects.UI;

using ustn = Bentley.Interop.MicroStationDGN;


namespace Bentley.Plant.Utilities
{
    public class PlantPropertyManager : IElementPropertyEnabler
    {

        public PlantPropertyManager()
        {
            // A new filter object is passed to the property manager on every construction of this
            // class.
            Bentley.Properties.PropertyManager.Instance.AddPresentationFilter(new PhysicalModelerPresentationFilter());
        }

        #region IECEnablerPropertyAccess Members
               
        public PropertyStatus GetProperties(ECInstanceList instanceList, Bentley.Internal.MicroStation.Elements.Element mstnElement, PropertyCategory categoryMask)
        {
         
            // Disabled is returned for every element and category mask, so this enabler never
            // fills the instance list.
            return PropertyStatus.Disabled;
        }

        public IECPropertyValue GetPropertyValue(string className, string accessString, Bentley.Internal.MicroStation.Elements.Element mstnElement)
        {
            return null;
        }

        public object EvaluateProperty(string className, string accessString, Bentley.Internal.MicroStation.Elements.Element mstnElement)
        {
            return null;
        }

        public IECInstance GetInstance(string className, Bentley.Internal.MicroStation.Elements.Element mstnElement)
        {
            return null;
        }

        #endregion

        #region IECNamed Members

        /// <summary>
        /// The setters of DisplayLabel and Name discard the value, so both always report the fixed
        /// strings.
        /// </summary>
        public string DisplayLabel { get { return "Physical Modeler Property Enabler"; } set { } }

        public string Name { get { return "Bentley.Plant.Utilities.PlantPropertyManager"; } set { } }

        public Bentley.ECObjects.Schema.IECSchema Schema { get { return SchemaUtilities.PlantSchema; } }

        #endregion
    }
}
