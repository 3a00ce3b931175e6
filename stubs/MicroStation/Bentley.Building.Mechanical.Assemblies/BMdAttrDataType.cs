// Stand-in for Bentley.Building.Mechanical.Assemblies.BMdAttrDataType (Building Mechanical's older component
// registration): the data type of a component property.
namespace Bentley.Building.Mechanical.Assemblies
{
    public enum BMdAttrDataType
    {
        String = 0,
        Integer = 1,
        Double = 2,
        Distance = 3,
        Angle = 4,
        Boolean = 5
    }
}
