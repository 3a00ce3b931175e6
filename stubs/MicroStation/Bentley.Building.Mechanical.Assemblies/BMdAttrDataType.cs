// Stand-in for Bentley.Building.Mechanical.Assemblies.BMdAttrDataType (Building Mechanical's older component
// registration): the data type of a component property.
namespace Bentley.Building.Mechanical.Assemblies
{
    public enum BMdAttrDataType
    {
        Distance = 3
    }
}
