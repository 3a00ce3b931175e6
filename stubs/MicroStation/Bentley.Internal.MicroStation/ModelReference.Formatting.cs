// Stand-in for the MicroStation host's model-unit formatting of Bentley.Internal.MicroStation.ModelReference (second
// half of the class): coordinates, areas and volumes held in UORs written in the model's master units and read back.
// Master units are metres (label "m") unless a unit is given; the global origin is config GLOBAL_ORIGIN = x,y,z (UORs).
using System;
using System.Globalization;
using Bentley.Geometry;

namespace Bentley.Internal.MicroStation
{
    public partial class ModelReference
    {
        /// <summary>The model of that index in the active design file (a DgnModelRef handle, see NamedGroup).</summary>
        public ModelReference(System.IntPtr modelRef) : this(HostStandIn.Session.ActiveFile.Models[(int)modelRef]) { }

        public DPoint3d GlobalOrigin
        {
            get
            {
                if (Model?.File == null || !Model.File.ConfigVariables.TryGetValue("GLOBAL_ORIGIN", out var text)) return DPoint3d.Zero;
                var v = text.Split(',');
                Func<int, double> at = i => i < v.Length ? double.Parse(v[i], CultureInfo.InvariantCulture) : 0.0;
                return new DPoint3d(at(0), at(1), at(2));
            }
        }

        /// <summary>UORs per unit: the unit's numerator/denominator are units per metre.</summary>
        double UorsPer(Unit unit) => unit == null ? UORsPerMasterUnit : UORsPerMeter * unit.Denominator / unit.Numerator;

        static string Labelled(string number, bool showLabel, string label) => showLabel ? number + label : number;

        /// <summary>
        /// Labelled "m" here even when MASTER_UNIT_UORS changes the master unit, whereas the host
        /// writes the model's own master-unit label.
        /// </summary>
        public string FormatCoordinate(double uors, bool showLabel) =>
            Labelled(NumberText.Format(uors / UORsPerMasterUnit, -1, true, true, '.', 0), showLabel, "m");

        /// <summary>
        /// The host honours labelFormat, secondaryUnit and the fraction and sub-unit options; this
        /// stub ignores them and writes one decimal value in masterUnit, or in master units when
        /// none is given.
        /// </summary>
        public string FormatCoordinate(double uors, bool showLabel, int labelFormat, int accuracy, int bitMask, int showFractionBits,
            bool showSubUnitLabel, bool leadingZero, bool trailingZeros, bool showZeroMasterUnits, bool showZeroSubUnits,
            int sepStyle, int thousandsSeparator, Unit masterUnit, Unit secondaryUnit, bool forDisplay) =>
            Labelled(NumberText.Format(uors / UorsPer(masterUnit), accuracy, leadingZero, trailingZeros, sepStyle, thousandsSeparator),
                showLabel, masterUnit?.Label ?? "m");

        /// <summary>
        /// formatStyle and the zero-feet and zero-inch flags are ignored, so this stub never writes
        /// feet and inches as the host can.
        /// </summary>
        public string FormatCoordinateForDwg(double uors, int formatStyle, int accuracy, bool leadingZero, bool trailingZeros,
            bool showZeroFeet, bool showZeroInches, int sepStyle, int thousandsSeparator, bool forDisplay) =>
            NumberText.Format(uors / UORsPerMasterUnit, accuracy, leadingZero, trailingZeros, sepStyle, thousandsSeparator);

        public double ParseCoordinate(string text, bool forDisplay)
        {
            double uors;
            if (0 != ParseCoordinate(out uors, text, forDisplay)) throw new FormatException("not a coordinate: " + text);
            return uors;
        }

        /// <summary>0 when the text holds a number (master units), else an error status.</summary>
        public int ParseCoordinate(out double uors, string text, bool forDisplay)
        {
            double value;
            uors = 0;
            if (!NumberText.TryParse(text, out value)) return 1;
            uors = value * UORsPerMasterUnit;
            return 0;
        }

        public string FormatArea(double area, bool forDisplay) =>
            NumberText.Format(area / (UORsPerMasterUnit * UORsPerMasterUnit), -1, true, true, '.', 0) + " Sq m";

        public string FormatArea2(double uors, bool showLabel, int accuracy, int bitMask, int showFractionBits, bool showSubUnitLabel,
            bool leadingZero, bool trailingZeros, int sepStyle, int thousandsSeparator, Unit unit, bool useActiveSettings, bool forDisplay,
            bool unitDecorator)
        {
            double per = useActiveSettings || unit == null ? UORsPerMasterUnit : UorsPer(unit);
            return Labelled(NumberText.Format(uors / (per * per), accuracy, leadingZero, trailingZeros, sepStyle, thousandsSeparator),
                showLabel, " Sq " + (unit?.Label ?? "m"));
        }

        public string FormatVolume2(double uors, bool showLabel, int accuracy, int bitMask, int showFractionBits, bool showSubUnitLabel,
            bool leadingZero, bool trailingZeros, int sepStyle, int thousandsSeparator, Unit unit, bool useActiveSettings, bool forDisplay,
            bool unitDecorator)
        {
            double per = useActiveSettings || unit == null ? UORsPerMasterUnit : UorsPer(unit);
            return Labelled(NumberText.Format(uors / (per * per * per), accuracy, leadingZero, trailingZeros, sepStyle, thousandsSeparator),
                showLabel, " Cu " + (unit?.Label ?? "m"));
        }

        public string FormatAreaForDwg(double uors, int formatStyle, int accuracy, bool leadingZero, bool trailingZeros,
            int sepStyle, int thousandsSeparator, bool forDisplay) =>
            NumberText.Format(uors / (UORsPerMasterUnit * UORsPerMasterUnit), accuracy, leadingZero, trailingZeros, sepStyle, thousandsSeparator);

        public double ParseArea(string text, bool forDisplay)
        {
            double value;
            if (!NumberText.TryParse(text, out value)) throw new FormatException("not an area: " + text);
            return value * UORsPerMasterUnit * UORsPerMasterUnit;
        }
    }
}
