/*
 * Defines a static set of string constants that name the sizes, offsets, counts, sides and types
 * describing HVAC equipment shapes and their connection points, plus one error message text. Apart
 * from that message, each constant's value is spelled exactly like its identifier. Because
 * identifiers are unique, no two values clash, and a name found in text reads the same as the
 * constant. The class holds no state and has no methods, so there is no call order to keep. Since
 * the members are const, C# copies their values into each referencing assembly at compile time, so
 * a changed value reaches callers only after they are rebuilt.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Constants shared between the HVAC equipment components.
    /// </summary>
    public static class HvacConstants
    {
        #region Container Shape Constants

        /// <summary>
        /// These five size names carry no equipment prefix, unlike most groups below, and each
        /// value stays identical to its identifier.
        /// </summary>
        public const string DEPTH = "DEPTH";
        public const string HEIGHT = "HEIGHT";
        public const string LENGTH = "LENGTH";
        public const string THICKNESS = "THICKNESS";
        public const string WIDTH = "WIDTH";

        #endregion

        #region Connection Point Value Constants

        /// <summary>
        /// This is the only member whose value is a readable sentence with spaces rather than an
        /// upper-case token matching its name, so it serves as message text, not as a name.
        /// </summary>
        public const string EXCEPTION_WRONG_CONNECTION_TYPE = "Connection Type not valid";

        #endregion

        #region Angle Between Constants

        /// <summary>
        /// A one-name group whose value follows the same rule as the rest: identifier and text are
        /// spelled alike.
        /// </summary>
        public const string ANGLE_BETWEEN = "ANGLE_BETWEEN";

        #endregion

        #region Baffle Constants

        /// <summary>
        /// The prefix keeps this value distinct from the plain THICKNESS name above.
        /// </summary>
        public const string BAFFLE_THICKNESS = "BAFFLE_THICKNESS";

        #endregion

        #region Branch Extension Constants

        /// <summary>
        /// Changing either the identifier or the value on its own would break the name-equals-value
        /// match that the whole class keeps.
        /// </summary>
        public const string BRANCH_EXTENSION = "BRANCH_EXTENSION";

        #endregion

        #region Chilled Water Pump Constants

        /// <summary>
        /// The control group places its part by a top offset and a side offset, where the drain and
        /// electric supply groups use a bottom offset instead. It also gives a width, height and
        /// length rather than a diameter.
        /// </summary>
        public const string CONTROL_CONNECTION_SIDE = "CONTROL_CONNECTION_SIDE";
        public const string CONTROL_WIDTH = "CONTROL_WIDTH";
        public const string CONTROL_HEIGHT = "CONTROL_HEIGHT";
        public const string CONTROL_LENGTH = "CONTROL_LENGTH";
        public const string CONTROL_TOP_OFFSET = "CONTROL_TOP_OFFSET";
        public const string CONTROL_SIDE_OFFSET = "CONTROL_SIDE_OFFSET";

        /// <summary>
        /// Drain, electric supply and most later connection groups share one pattern: a connection
        /// side, a bottom offset, a side offset and a diameter, each prefixed with the group's
        /// name.
        /// </summary>
        public const string DRAIN_CONNECTION_SIDE = "DRAIN_CONNECTION_SIDE";
        public const string DRAIN_BOTTOM_OFFSET = "DRAIN_BOTTOM_OFFSET";
        public const string DRAIN_SIDE_OFFSET = "DRAIN_SIDE_OFFSET";
        public const string DRAIN_DIAMETER = "DRAIN_DIAMETER";

        /// <summary>
        /// Same four suffixes as the drain group, under the electric supply prefix.
        /// </summary>
        public const string ELECTRIC_SUPPLY_CONNECTION_SIDE = "ELECTRIC_SUPPLY_CONNECTION_SIDE";
        public const string ELECTRIC_SUPPLY_BOTTOM_OFFSET = "ELECTRIC_SUPPLY_BOTTOM_OFFSET";
        public const string ELECTRIC_SUPPLY_SIDE_OFFSET = "ELECTRIC_SUPPLY_SIDE_OFFSET";
        public const string ELECTRIC_SUPPLY_DIAMETER = "ELECTRIC_SUPPLY_DIAMETER";

        #endregion

        #region Damper Constants

        /// <summary>
        /// The frame names reuse three of the container axis words, and the FRAME_ prefix keeps
        /// their values apart from HEIGHT, LENGTH and WIDTH.
        /// </summary>
        public const string FRAME_HEIGHT = "FRAME_HEIGHT";
        public const string FRAME_LENGTH = "FRAME_LENGTH";
        public const string FRAME_WIDTH = "FRAME_WIDTH";
        public const string NUMBER_OF_VANES = "NUMBER_OF_VANES";

        #endregion

        #region Hot Water Boiler Constants

        /// <summary>
        /// A type selector name, alongside CHILLER_TYPE and NESTED_TYPE further down. Only the name
        /// is held here, not the set of allowed choices.
        /// </summary>
        public const string BOILER_TYPE = "BOILER_TYPE";

        /// <summary>
        /// The supply and return groups add a count name to the four-suffix connection pattern.
        /// They are the only boiler groups that do so.
        /// </summary>
        public const string SUPPLY_CONNECTION_SIDE = "SUPPLY_CONNECTION_SIDE";
        public const string SUPPLY_BOTTOM_OFFSET = "SUPPLY_BOTTOM_OFFSET";
        public const string SUPPLY_SIDE_OFFSET = "SUPPLY_SIDE_OFFSET";
        public const string SUPPLY_DIAMETER = "SUPPLY_DIAMETER";
        public const string NUMBER_OF_SUPPLIES = "NUMBER_OF_SUPPLIES";

        /// <summary>
        /// Mirrors the supply group name for name, with RETURN_ in place of SUPPLY_.
        /// </summary>
        public const string RETURN_CONNECTION_SIDE = "RETURN_CONNECTION_SIDE";
        public const string RETURN_BOTTOM_OFFSET = "RETURN_BOTTOM_OFFSET";
        public const string RETURN_SIDE_OFFSET = "RETURN_SIDE_OFFSET";
        public const string RETURN_DIAMETER = "RETURN_DIAMETER";
        public const string NUMBER_OF_RETURNS = "NUMBER_OF_RETURNS";

        /// <summary>
        /// Inlet gas, intake air and flue outlet keep the plain four-suffix pattern with no count.
        /// </summary>
        public const string INLET_GAS_CONNECTION_SIDE = "INLET_GAS_CONNECTION_SIDE";
        public const string INLET_GAS_BOTTOM_OFFSET = "INLET_GAS_BOTTOM_OFFSET";
        public const string INLET_GAS_SIDE_OFFSET = "INLET_GAS_SIDE_OFFSET";
        public const string INLET_GAS_DIAMETER = "INLET_GAS_DIAMETER";

        public const string INTAKE_AIR_CONNECTION_SIDE = "INTAKE_AIR_CONNECTION_SIDE";
        public const string INTAKE_AIR_BOTTOM_OFFSET = "INTAKE_AIR_BOTTOM_OFFSET";
        public const string INTAKE_AIR_SIDE_OFFSET = "INTAKE_AIR_SIDE_OFFSET";
        public const string INTAKE_AIR_DIAMETER = "INTAKE_AIR_DIAMETER";

        public const string FLUE_OUTLET_CONNECTION_SIDE = "FLUE_OUTLET_CONNECTION_SIDE";
        public const string FLUE_OUTLET_BOTTOM_OFFSET = "FLUE_OUTLET_BOTTOM_OFFSET";
        public const string FLUE_OUTLET_SIDE_OFFSET = "FLUE_OUTLET_SIDE_OFFSET";
        public const string FLUE_OUTLET_DIAMETER = "FLUE_OUTLET_DIAMETER";

        #endregion

        #region Air Handling Unit Constants

        /// <summary>
        /// Five base names. Unlike the connection groups, they carry no side, offset or diameter
        /// suffix.
        /// </summary>
        public const string BASE_OUTSIDE = "BASE_OUTSIDE";
        public const string BASE_INSIDE = "BASE_INSIDE";
        public const string BASE_TO_BOTTOM = "BASE_TO_BOTTOM";
        public const string BASE_HEIGHT = "BASE_HEIGHT";
        public const string BASE_LENGTH = "BASE_LENGTH";

        /// <summary>
        /// The fan names pair a count with a side, a diameter and a cylinder height, but have no
        /// offsets.
        /// </summary>
        public const string NUMBER_OF_FANS = "NUMBER_OF_FANS";
        public const string FAN_CONNECTION_SIDE = "FAN_CONNECTION_SIDE";
        public const string FAN_DIAMETER = "FAN_DIAMETER";
        public const string FAN_CYLINDER_HEIGHT = "FAN_CYLINDER_HEIGHT";

        /// <summary>
        /// Inlet is the only group in the class with a side distance as well as a side offset.
        /// These are two separate names and must not be merged.
        /// </summary>
        public const string NUMBER_OF_INLETS = "NUMBER_OF_INLETS";
        public const string INLET_CONNECTION_SIDE = "INLET_CONNECTION_SIDE";
        public const string INLET_DIAMETER = "INLET_DIAMETER";
        public const string INLET_BOTTOM_OFFSET = "INLET_BOTTOM_OFFSET";
        public const string INLET_SIDE_OFFSET = "INLET_SIDE_OFFSET";
        public const string INLET_SIDE_DISTANCE = "INLET_SIDE_DISTANCE";

        public const string OUTLET_CONNECTION_SIDE = "OUTLET_CONNECTION_SIDE";
        public const string OUTLET_BOTTOM_OFFSET = "OUTLET_BOTTOM_OFFSET";
        public const string OUTLET_SIDE_OFFSET = "OUTLET_SIDE_OFFSET";
        public const string OUTLET_DIAMETER = "OUTLET_DIAMETER";

        /// <summary>
        /// The overflow names have offsets and a diameter but no connection side name, unlike the
        /// inlet and outlet groups beside them.
        /// </summary>
        public const string OVERFLOW_BOTTOM_OFFSET = "OVERFLOW_BOTTOM_OFFSET";
        public const string OVERFLOW_SIDE_OFFSET = "OVERFLOW_SIDE_OFFSET";
        public const string OVERFLOW_DIAMETER = "OVERFLOW_DIAMETER";

        #endregion

        #region Chiller Constants

        public const string CHILLER_TYPE = "CHILLER_TYPE";

        /// <summary>
        /// The four chiller groups put two-part prefixes ahead of the same four suffixes. IN and
        /// OUT must stay in each value to keep all sixteen names distinct.
        /// </summary>
        public const string CHILLED_WATER_IN_CONNECTION_SIDE = "CHILLED_WATER_IN_CONNECTION_SIDE";
        public const string CHILLED_WATER_IN_BOTTOM_OFFSET = "CHILLED_WATER_IN_BOTTOM_OFFSET";
        public const string CHILLED_WATER_IN_SIDE_OFFSET = "CHILLED_WATER_IN_SIDE_OFFSET";
        public const string CHILLED_WATER_IN_DIAMETER = "CHILLED_WATER_IN_DIAMETER";

        public const string CHILLED_WATER_OUT_CONNECTION_SIDE = "CHILLED_WATER_OUT_CONNECTION_SIDE";
        public const string CHILLED_WATER_OUT_BOTTOM_OFFSET = "CHILLED_WATER_OUT_BOTTOM_OFFSET";
        public const string CHILLED_WATER_OUT_SIDE_OFFSET = "CHILLED_WATER_OUT_SIDE_OFFSET";
        public const string CHILLED_WATER_OUT_DIAMETER = "CHILLED_WATER_OUT_DIAMETER";

        /// <summary>
        /// The condenser groups repeat the chilled water pattern with CONDENSER_WATER_ in front.
        /// </summary>
        public const string CONDENSER_WATER_IN_CONNECTION_SIDE = "CONDENSER_WATER_IN_CONNECTION_SIDE";
        public const string CONDENSER_WATER_IN_BOTTOM_OFFSET = "CONDENSER_WATER_IN_BOTTOM_OFFSET";
        public const string CONDENSER_WATER_IN_SIDE_OFFSET = "CONDENSER_WATER_IN_SIDE_OFFSET";
        public const string CONDENSER_WATER_IN_DIAMETER = "CONDENSER_WATER_IN_DIAMETER";

        public const string CONDENSER_WATER_OUT_CONNECTION_SIDE = "CONDENSER_WATER_OUT_CONNECTION_SIDE";
        public const string CONDENSER_WATER_OUT_BOTTOM_OFFSET = "CONDENSER_WATER_OUT_BOTTOM_OFFSET";
        public const string CONDENSER_WATER_OUT_SIDE_OFFSET = "CONDENSER_WATER_OUT_SIDE_OFFSET";
        public const string CONDENSER_WATER_OUT_DIAMETER = "CONDENSER_WATER_OUT_DIAMETER";

        #endregion

        #region Filter Constants

        /// <summary>
        /// Two height names for filter parts. Each keeps its prefix, so neither equals the plain
        /// HEIGHT value.
        /// </summary>
        public const string FILTER_HEIGHT = "FILTER_HEIGHT";
        public const string BRACE_HEIGHT = "BRACE_HEIGHT";

        #endregion

        #region Humidifier Constants

        /// <summary>
        /// Each humidifier group extends the four-suffix pattern with a type, a quantity, a width
        /// and a height, giving eight names per group. Each group therefore carries a diameter name
        /// and also width and height names.
        /// </summary>
        public const string AIR_STD_IN_CONNECTION_SIDE = "AIR_STD_IN_CONNECTION_SIDE";
        public const string AIR_STD_IN_TYPE = "AIR_STD_IN_TYPE";
        public const string AIR_STD_IN_QUANTITY = "AIR_STD_IN_QUANTITY";
        public const string AIR_STD_IN_BOTTOM_OFFSET = "AIR_STD_IN_BOTTOM_OFFSET";
        public const string AIR_STD_IN_SIDE_OFFSET = "AIR_STD_IN_SIDE_OFFSET";
        public const string AIR_STD_IN_DIAMETER = "AIR_STD_IN_DIAMETER";
        public const string AIR_STD_IN_WIDTH = "AIR_STD_IN_WIDTH";
        public const string AIR_STD_IN_HEIGHT = "AIR_STD_IN_HEIGHT";

        /// <summary>
        /// The ALT groups mirror the STD groups name for name, so the same eight suffixes line up
        /// across all six humidifier groups.
        /// </summary>
        public const string AIR_ALT_IN_CONNECTION_SIDE = "AIR_ALT_IN_CONNECTION_SIDE";
        public const string AIR_ALT_IN_TYPE = "AIR_ALT_IN_TYPE";
        public const string AIR_ALT_IN_QUANTITY = "AIR_ALT_IN_QUANTITY";
        public const string AIR_ALT_IN_BOTTOM_OFFSET = "AIR_ALT_IN_BOTTOM_OFFSET";
        public const string AIR_ALT_IN_SIDE_OFFSET = "AIR_ALT_IN_SIDE_OFFSET";
        public const string AIR_ALT_IN_DIAMETER = "AIR_ALT_IN_DIAMETER";
        public const string AIR_ALT_IN_WIDTH = "AIR_ALT_IN_WIDTH";
        public const string AIR_ALT_IN_HEIGHT = "AIR_ALT_IN_HEIGHT";

        /// <summary>
        /// Outgoing air groups, with the same eight suffixes as the incoming ones.
        /// </summary>
        public const string AIR_STD_OUT_CONNECTION_SIDE = "AIR_STD_OUT_CONNECTION_SIDE";
        public const string AIR_STD_OUT_TYPE = "AIR_STD_OUT_TYPE";
        public const string AIR_STD_OUT_QUANTITY = "AIR_STD_OUT_QUANTITY";
        public const string AIR_STD_OUT_BOTTOM_OFFSET = "AIR_STD_OUT_BOTTOM_OFFSET";
        public const string AIR_STD_OUT_SIDE_OFFSET = "AIR_STD_OUT_SIDE_OFFSET";
        public const string AIR_STD_OUT_DIAMETER = "AIR_STD_OUT_DIAMETER";
        public const string AIR_STD_OUT_WIDTH = "AIR_STD_OUT_WIDTH";
        public const string AIR_STD_OUT_HEIGHT = "AIR_STD_OUT_HEIGHT";

        public const string AIR_ALT_OUT_CONNECTION_SIDE = "AIR_ALT_OUT_CONNECTION_SIDE";
        public const string AIR_ALT_OUT_TYPE = "AIR_ALT_OUT_TYPE";
        public const string AIR_ALT_OUT_QUANTITY = "AIR_ALT_OUT_QUANTITY";
        public const string AIR_ALT_OUT_BOTTOM_OFFSET = "AIR_ALT_OUT_BOTTOM_OFFSET";
        public const string AIR_ALT_OUT_SIDE_OFFSET = "AIR_ALT_OUT_SIDE_OFFSET";
        public const string AIR_ALT_OUT_DIAMETER = "AIR_ALT_OUT_DIAMETER";
        public const string AIR_ALT_OUT_WIDTH = "AIR_ALT_OUT_WIDTH";
        public const string AIR_ALT_OUT_HEIGHT = "AIR_ALT_OUT_HEIGHT";

        /// <summary>
        /// A lone depth name placed between the air and fume groups. Its H_ prefix keeps it
        /// separate from DEPTH.
        /// </summary>
        public const string H_DEPTH = "H_DEPTH";

        /// <summary>
        /// The fume groups exist only for outputs, with no incoming counterpart, and use the same
        /// eight suffixes.
        /// </summary>
        public const string FUME_STD_OUT_CONNECTION_SIDE = "FUME_STD_OUT_CONNECTION_SIDE";
        public const string FUME_STD_OUT_TYPE = "FUME_STD_OUT_TYPE";
        public const string FUME_STD_OUT_QUANTITY = "FUME_STD_OUT_QUANTITY";
        public const string FUME_STD_OUT_BOTTOM_OFFSET = "FUME_STD_OUT_BOTTOM_OFFSET";
        public const string FUME_STD_OUT_SIDE_OFFSET = "FUME_STD_OUT_SIDE_OFFSET";
        public const string FUME_STD_OUT_DIAMETER = "FUME_STD_OUT_DIAMETER";
        public const string FUME_STD_OUT_WIDTH = "FUME_STD_OUT_WIDTH";
        public const string FUME_STD_OUT_HEIGHT = "FUME_STD_OUT_HEIGHT";

        public const string FUME_ALT_OUT_CONNECTION_SIDE = "FUME_ALT_OUT_CONNECTION_SIDE";
        public const string FUME_ALT_OUT_TYPE = "FUME_ALT_OUT_TYPE";
        public const string FUME_ALT_OUT_QUANTITY = "FUME_ALT_OUT_QUANTITY";
        public const string FUME_ALT_OUT_BOTTOM_OFFSET = "FUME_ALT_OUT_BOTTOM_OFFSET";
        public const string FUME_ALT_OUT_SIDE_OFFSET = "FUME_ALT_OUT_SIDE_OFFSET";
        public const string FUME_ALT_OUT_DIAMETER = "FUME_ALT_OUT_DIAMETER";
        public const string FUME_ALT_OUT_WIDTH = "FUME_ALT_OUT_WIDTH";
        public const string FUME_ALT_OUT_HEIGHT = "FUME_ALT_OUT_HEIGHT";
        #endregion

        #region Incinerator Constants

        /// <summary>
        /// The incinerator region has five connection groups, each with exactly the four suffixes
        /// and no type or quantity.
        /// </summary>
        public const string GAS_IN_CONNECTION_SIDE = "GAS_IN_CONNECTION_SIDE";
        public const string GAS_IN_BOTTOM_OFFSET = "GAS_IN_BOTTOM_OFFSET";
        public const string GAS_IN_SIDE_OFFSET = "GAS_IN_SIDE_OFFSET";
        public const string GAS_IN_DIAMETER = "GAS_IN_DIAMETER";

        /// <summary>
        /// These AIR_IN_ values differ from the humidifier AIR_STD_IN_ and AIR_ALT_IN_ values only
        /// by the middle token, so they are easy to swap by mistake.
        /// </summary>
        public const string AIR_IN_CONNECTION_SIDE = "AIR_IN_CONNECTION_SIDE";
        public const string AIR_IN_BOTTOM_OFFSET = "AIR_IN_BOTTOM_OFFSET";
        public const string AIR_IN_SIDE_OFFSET = "AIR_IN_SIDE_OFFSET";
        public const string AIR_IN_DIAMETER = "AIR_IN_DIAMETER";

        public const string VACUUM_IN_CONNECTION_SIDE = "VACUUM_IN_CONNECTION_SIDE";
        public const string VACUUM_IN_BOTTOM_OFFSET = "VACUUM_IN_BOTTOM_OFFSET";
        public const string VACUUM_IN_SIDE_OFFSET = "VACUUM_IN_SIDE_OFFSET";
        public const string VACUUM_IN_DIAMETER = "VACUUM_IN_DIAMETER";

        public const string WATER_IN_CONNECTION_SIDE = "WATER_IN_CONNECTION_SIDE";
        public const string WATER_IN_BOTTOM_OFFSET = "WATER_IN_BOTTOM_OFFSET";
        public const string WATER_IN_SIDE_OFFSET = "WATER_IN_SIDE_OFFSET";
        public const string WATER_IN_DIAMETER = "WATER_IN_DIAMETER";

        /// <summary>
        /// Unlike gas, air, vacuum and water here, the waste prefix carries no IN or OUT.
        /// </summary>
        public const string WASTE_CONNECTION_SIDE = "WASTE_CONNECTION_SIDE";
        public const string WASTE_BOTTOM_OFFSET = "WASTE_BOTTOM_OFFSET";
        public const string WASTE_SIDE_OFFSET = "WASTE_SIDE_OFFSET";
        public const string WASTE_DIAMETER = "WASTE_DIAMETER";
        #endregion

        #region Nested Branch Constants

        /// <summary>
        /// The main width names are numbered 1 to 3. This numbering is separate from the RUN1 to
        /// RUN3 widths below.
        /// </summary>
        public const string MAIN_WIDTH1 = "MAIN_WIDTH1";
        public const string MAIN_WIDTH2 = "MAIN_WIDTH2";
        public const string MAIN_WIDTH3 = "MAIN_WIDTH3";
        public const string NESTED_TYPE = "NESTED_TYPE";

        /// <summary>
        /// Runs 1 and 3 each have a connection length, two numbered throat lengths, an angle, a
        /// radius and a width.
        /// </summary>
        public const string RUN1_CONNECTION_LENGTH = "RUN1_CONNECTION_LENGTH";
        public const string RUN1_THROAT_LENGTH1 = "RUN1_THROAT_LENGTH1";
        public const string RUN1_THROAT_LENGTH2 = "RUN1_THROAT_LENGTH2";
        public const string RUN1_ANGLE = "RUN1_ANGLE";
        public const string RUN1_RADIUS = "RUN1_RADIUS";
        public const string RUN1_WIDTH = "RUN1_WIDTH";
        /// <summary>
        /// Run 2 has only a connection length and a width, with no throat, angle or radius names.
        /// </summary>
        public const string RUN2_CONNECTION_LENGTH = "RUN2_CONNECTION_LENGTH";
        public const string RUN2_WIDTH = "RUN2_WIDTH";
        public const string RUN3_CONNECTION_LENGTH = "RUN3_CONNECTION_LENGTH";
        public const string RUN3_THROAT_LENGTH1 = "RUN3_THROAT_LENGTH1";
        public const string RUN3_THROAT_LENGTH2 = "RUN3_THROAT_LENGTH2";
        public const string RUN3_ANGLE = "RUN3_ANGLE";
        public const string RUN3_RADIUS = "RUN3_RADIUS";
        public const string RUN3_WIDTH = "RUN3_WIDTH";

        /// <summary>
        /// Vane names exist only for runs 1 and 3, the same runs that have angle and radius names.
        /// Run 2 has none.
        /// </summary>
        public const string RUN1_NUMBER_OF_VANES = "RUN1_NUMBER_OF_VANES";
        public const string RUN1_VANE_SIZES = "RUN1_VANE_SIZES";
        public const string RUN1_VANE_TYPE = "RUN1_VANE_TYPE";
        public const string RUN3_NUMBER_OF_VANES = "RUN3_NUMBER_OF_VANES";
        public const string RUN3_VANE_SIZES = "RUN3_VANE_SIZES";
        public const string RUN3_VANE_TYPE = "RUN3_VANE_TYPE";

        #endregion

        #region Side Branch Constants

        /// <summary>
        /// These two names have no group prefix. They stay distinct from prefixed names such as
        /// SUPPLY_DIAMETER or WASTE_CONNECTION_SIDE because every one of those carries its group's
        /// prefix.
        /// </summary>
        public const string CONNECTION_DIAMETER = "CONNECTION_DIAMETER";
        public const string CONNECTION_LENGTH = "CONNECTION_LENGTH";

        #endregion
    }
}
