// Stand-in for Bentley.Units.Core.UnitSpecification (units library): the unit a property value is given in (null
// when the property names none).
namespace Bentley.Units.Core
{
    public class UnitSpecification
    {
        public UnitSpecification(Unit unit) { Unit = unit; }

        public Unit Unit { get; }
    }
}
