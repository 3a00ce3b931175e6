// Stand-in for Bentley.ECObjects.Units.ECSchemaUnitsManager (EC units): the unit of a property value, read from its
// property's UnitSpecification custom attribute ("UnitName").
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Units.Core;

namespace Bentley.ECObjects.Units
{
    public static class ECSchemaUnitsManager
    {
        /// <summary>The unit named by the property's UnitSpecification, or null.</summary>
        public static Unit GetPropertyValueUnit(IECPropertyValue propertyValue)
        {
            var spec = propertyValue?.Property.GetCustomAttributes(UnitsConstants.UnitSpecification);
            var name = spec?["UnitName"]?.StringValue;
            return name == null ? null : StandardUnits.Find(name);
        }
    }
}
