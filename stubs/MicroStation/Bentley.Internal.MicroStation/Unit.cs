// Stand-in for Bentley.Internal.MicroStation.Unit (MicroStation host API): a working unit of the units table:
// base (1 metre, 2 degree), system (1 English, 2 metric), numerator/denominator (units per base) and label.
using System.Linq;

namespace Bentley.Internal.MicroStation
{
    public class Unit
    {
        public Unit(int number, string name, string label, int unitBase, int system, double numerator, double denominator)
        {
            Number = number;
            Name = name;
            Label = label;
            Base = unitBase;
            System = system;
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Number { get; }
        public int UnitNumber => Number;
        /// <summary>The plural name (the stand-in's names are plural).</summary>
        public string Plural => Name;
        public string Name { get; }
        public string Label { get; set; }
        public int Base { get; }
        public int System { get; }
        public double Numerator { get; set; }
        public double Denominator { get; }

        static readonly Unit[] table =
        {
            new Unit(1, "Meters", "m", 1, 2, 1, 1),
            new Unit(2, "Millimeters", "mm", 1, 2, 1000, 1),
            new Unit(3, "Centimeters", "cm", 1, 2, 100, 1),
            new Unit(4, "Kilometers", "km", 1, 2, 1, 1000),
            new Unit(5, "Feet", "'", 1, 1, 1, 0.3048),
            new Unit(6, "Inches", "\"", 1, 1, 1, 0.0254),
            new Unit(7, "Survey Feet", "sf", 1, 1, 3937, 1200),
        };

        public static Unit[] GetAll(UnitKind kind) => table.ToArray();

        /// <summary>The unit of that number, or null.</summary>
        public static Unit GetUnitFromNumber(int number) => table.FirstOrDefault(u => u.Number == number);

        public static Unit GetStandardFeet() => GetUnitFromNumber(5);

        public override string ToString() => Name;
    }
}
