// Stand-in for Bentley.ECObjects.Units.UnitsConstants (EC units): names of the units custom attributes.
namespace Bentley.ECObjects.Units
{
    public static class UnitsConstants
    {
        /// <summary>The custom attribute naming a property's unit (its "UnitName" value).</summary>
        public const string UnitSpecification = "UnitSpecification";
    }
}
