// Stand-in for Bentley.Building.Mechanical.Assemblies.BMechAttributeAttribute (Building Mechanical's older component
// registration): one property of a component script, its label, data type and least value. Nothing here reads the
// properties of a script through it, so it keeps only the least value it may be given.
using System;

namespace Bentley.Building.Mechanical.Assemblies
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BMechAttributeAttribute : Attribute
    {
        public BMechAttributeAttribute(string name, string label) { }

        public BMechAttributeAttribute(string name, string label, BMdAttrDataType dataType) { }

        public double MinValue { get; set; } = double.MinValue;
    }
}
