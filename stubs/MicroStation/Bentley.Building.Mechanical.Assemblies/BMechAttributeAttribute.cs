// Stand-in for Bentley.Building.Mechanical.Assemblies.BMechAttributeAttribute (Building Mechanical's older component
// registration): one property of a component script, its label, data type and least value; holds what it is given.
using System;

namespace Bentley.Building.Mechanical.Assemblies
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BMechAttributeAttribute : Attribute
    {
        public BMechAttributeAttribute(string name, string label) : this(name, label, BMdAttrDataType.String) { }

        public BMechAttributeAttribute(string name, string label, BMdAttrDataType dataType)
        {
            Name = name;
            Label = label;
            DataType = dataType;
            MinValue = double.MinValue;
        }

        public string Name { get; }
        public string Label { get; }
        public BMdAttrDataType DataType { get; }
        public double MinValue { get; set; }
    }
}
