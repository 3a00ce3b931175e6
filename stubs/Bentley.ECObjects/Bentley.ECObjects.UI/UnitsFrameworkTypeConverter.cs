// Stand-in for Bentley.ECObjects.UI.UnitsFrameworkTypeConverter (EC framework UI): a converter for values that carry a
// unit: the display string is the value followed by the short label of the property's unit (its UnitSpecification).
using System;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Units;
using Bentley.Units.Core;

namespace Bentley.ECObjects.UI
{
    public class UnitsFrameworkTypeConverter : ECCustomFormatTypeConverter
    {
        /// <summary>The unit specification of the property value; its Unit is null when the property names none.</summary>
        protected UnitSpecification GetUnitSpecificationForPropertyValue(IECPropertyValue propVal) =>
            new UnitSpecification(ECSchemaUnitsManager.GetPropertyValueUnit(propVal));

        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, CultureInfo culture, object value) =>
            WriteDisplayString(propVal, value, GetUnitSpecificationForPropertyValue(propVal), propertyDescriptor, coordinateIndex, culture);

        protected virtual string WriteDisplayString(IECPropertyValue propVal, object value, UnitSpecification propValUnitSpecification, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, CultureInfo culture)
        {
            var text = Convert.ToString(value, culture ?? CultureInfo.CurrentCulture) ?? string.Empty;
            return propValUnitSpecification?.Unit == null ? text : text + " " + propValUnitSpecification.Unit.ShortLabel;
        }
    }
}
