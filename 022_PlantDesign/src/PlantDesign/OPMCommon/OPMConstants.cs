/*
 * Defines string and integer constants for head, roof, foundation, leg, face, port, end and HVAC
 * component options, and builds sorted choice lists from some of them. OPMConstants holds fixed
 * values only, while OPMConstantLists turns groups of those values into ArrayLists through static
 * properties. Each list property allocates and sorts a new list on every read. Callers therefore
 * own what they get back and may change it without affecting other readers.
 */
#region Using directives

using System;
using System.Collections;
using System.Resources;
using System.Collections.Generic;


#endregion

namespace OPMCommon
{
    /// <summary>
    /// Central class for String Constants.
    /// </summary>
    public static class OPMConstants
    {
        /// <summary>
        /// Members declared const are copied into any assembly that compiles against them, so a
        /// changed value here reaches another assembly only after that assembly is rebuilt. The
        /// static readonly members further down are read at run time instead.
        /// </summary>
        public const String PORT_DIRECTION = "portDirection";
        public const String NON_PORT_DIRECTION = "nonPortDirection";
        public const String PORT_LOCATION = "portLocation";
        public const String NON_PORT_LOCATION = "nonPortLocation";
        public const String CENTER_LOCATION = "centerLocation";
        public const String ITEM_LOCATION = "itemLocation";
        public const String ITEM_DIRECTION = "itemDirection";
        public const String ITEM_DIRECTION_2 = "itemDirection2";
        public const String ITEM_RADIAL_CENTER = "itemRadialCenter";
        /// <summary>
        /// UNIT_SP_KEY is STD_PREF_PREFIX with "unit" appended, so editing either one on its own
        /// breaks that match.
        /// </summary>
        public const String UNIT_SP_KEY = "piping_component.unit";
        public const String STD_PREF_PREFIX = "piping_component.";
        /// <summary>
        /// The three POINT_CALCULATION values and DYNAMIC_SCRIPT are upper-case key names, unlike
        /// the lower camel-case location and direction names above.
        /// </summary>
        public const String POINT_CALCULATION_ASSEMBLY = "SCRIPT_ASSEMBLY";
        public const String POINT_CALCULATION_SCRIPT = "SCRIPT";
        public const String POINT_CALCULATION_NAMESPACE = "SCRIPT_NAMESPACE";
        public const String DYNAMIC_SCRIPT = "DYNAMIC_SCRIPT";
        public const String CONNECT_ITEM_SCRIPT = "ComputeNozzleLocationParameters";
        /// <summary>
        /// Head Types
        /// </summary>
        public const String NONE = "None";
        /// <summary>
        /// These values are the entries OPMConstantLists returns. They are spelled with spaces,
        /// hyphens and capitals exactly as shown, and that spelling decides their sorted order.
        /// </summary>
        public const String HEMISPHERICAL = "Hemispherical";
        public const String SEMI_ELLIPTICAL = "Semi-elliptical";
        public const String CONE = "Cone";
        public const String DOME = "Dome";
        public const String FLAT = "Flat";
        public const String EXTERNAL_FLOAT = "External float";
        public const String INTERNAL_FLOAT = "Internal float";
        /// <summary>
        /// Foundation Types
        /// </summary>
        public const String ROUND = "Round";
        public const String SQUARE = "Square";
        public const String HEXAGONAL = "Hexagonal";
        public const String OCTAGONAL = "Octagonal";
        /// <summary>
        /// Leg Types
        /// </summary>
        public const String RECTANGULAR = "Rectangular";
        public const String ANGLE = "Angle";
        /// <summary>
        /// Face Locations
        /// </summary>
        public const String SEMI_CIRCULAR = "Semi-circular";
        public const String END = "End";
        public const String SIDE = "Side";
        public const String TOP = "Top";
        public const String SOCKET_WELD_FEMALE = "SOCKET_WELD_FEMALE";
        public const String FLANGED = "FLANGED";
        public const String THREADED_FEMALE = "THREADED_FEMALE";
        public const String THREADED_MALE = "THREADED_MALE";
        public const String Metric = "Metric";

        /// <summary>
        /// Sets a limit of 50 for datum name length; nothing in this class applies it.
        /// </summary>
        public const Int32 MAX_DATUMNAME_LENGTH = 50;

        /// Dynamic Circuit Connector Features
        public static readonly string MAIN_PORT = "MAIN_PORT";
        public static readonly string RUN_PORT = "RUN_PORT";
        public static readonly string BRANCH_PORT = "BRANCH_PORT";
        public static readonly string INLET2_PORT = "INLET2_PORT";
        public static readonly string ELE_SUPPLY_PORT = "ELE_SUPPLY_PORT";
        public static readonly string RUN1_PORT = "RUN1_PORT";
        public static readonly string RUN2_PORT = "RUN2_PORT";
        public static readonly string RUN3_PORT = "RUN3_PORT";
        public static readonly string BRANCH1_PORT = "BRANCH1_PORT";
        public static readonly string BRANCH2_PORT = "BRANCH2_PORT";

        public static readonly string HVAC_PLAIN_END = "HVAC_PLAIN_END";
        public static readonly string HVAC_FLANGE_END = "HVAC_FLANGE_END";
        public static readonly string HVAC_MALE_END = "HVAC_MALE_END";
        public static readonly string HVAC_FEMALE_END = "HVAC_FEMALE_END";

        // ---------------PlaceHVACComponent constants--------------------
        public static readonly string HTOP = "TOP";
        /// <summary>
        /// HTOP and HSIDE hold upper-case TOP and SIDE, whereas TOP and SIDE above hold Top and
        /// Side. A case-sensitive comparison treats each pair as different values.
        /// </summary>
        public static readonly string HSIDE = "SIDE";
        public static readonly string VERTICAL = "VERTICAL";
        public static readonly string BOTTOM = "BOTTOM";
        public static readonly string FRONT = "FRONT";
        public static readonly string BACK = "BACK";
        public static readonly string CEILING = "CEILING";
        public static readonly string WALL = "WALL";
        public static readonly string FLOOR = "FLOOR";
        // -------------Diffuser Constants ------------------------------------------------------

        public static readonly string ONE_WAY = "ONE_WAY";
        public static readonly string TWO_WAY = "TWO_WAY";
        public static readonly string TWO_WAY_CORNER = "TWO_WAY_CORNER";
        public static readonly string THREE_WAY = "THREE_WAY";
        public static readonly string FOUR_WAY = "FOUR_WAY";
        public static readonly string MESH = "MESH";
        public static readonly string BAR_SLOTS = "BAR_SLOTS";
        public static readonly string STAR = "STAR";
        /// <summary>
        /// GFOUR_WAY holds the same text as FOUR_WAY, so code testing for one also matches the
        /// other.
        /// </summary>
        public static readonly string GFOUR_WAY = "FOUR_WAY";

        // ------------- RectangularGrilleComponent Constants-----------------
        public static readonly string RECTANGULAR_SLOTS = "RECTANGULAR_SLOTS";
        public static readonly string ROUND_SLOTS = "ROUND_SLOTS";
        public static readonly string WITH_COWL = "WITH_COWL";

        // ------------- Damper Constants --------------------------
        public static readonly string STRAIGHT_STYLE = "STRAIGHT_STYLE";
        public static readonly string CANT_STYLE = "CANT_STYLE";
        public static readonly string RAISED_CANT_STYLE = "RAISED_CANT_STYLE";
        /// <summary>
        /// HANGLE is upper-case ANGLE, which is distinct from ANGLE ("Angle") under a
        /// case-sensitive comparison.
        /// </summary>
        public static readonly string HANGLE = "ANGLE";

        // ------------Humidifier Constants ------------------------------------

        public static readonly string PERCENT = "PERCENT";
        public static readonly string SU_MU = "SU_MU";

        public static readonly string INLINE_BOTTOM = "INLINE_BOTTOM";
        public static readonly string INLINE_TOP = "INLINE_TOP";
        public static readonly string INLINE_CENTER = "INLINE_CENTER";
        public static readonly string FLUID = "FLUID";
        public static readonly string BELT_DRIVE = "BELT_DRIVE";
        public static readonly string CLOSED = "CLOSED";
        public static readonly string OPEN = "OPEN";

        // ------------PlaceHVACComponent Constants ------------------------------------
        public static readonly string STANDARD = "STANDARD";
        public static readonly string HALF_CUT = "HALF_CUT";

        public static readonly string SHORT_RADIUS = "SHORT_RADIUS";
        public static readonly string LONG_RADIUS = "LONG_RADIUS";
        public static readonly string SHORT_ANGLE = "SHORT_ANGLE";
        public static readonly string LONG_ANGLE = "LONG_ANGLE";

        /// <summary>
        /// LEGRECTANGULAR and HRECTANGULAR hold the same text, so a value read back cannot show
        /// which of the two was used. HROUND and HOVAL are upper-case, unlike ROUND ("Round").
        /// </summary>
        public static readonly string LEGRECTANGULAR = "RECTANGULAR";
        public static readonly string HROUND = "ROUND";
        public static readonly string HOVAL = "OVAL";
        public static readonly string HRECTANGULAR = "RECTANGULAR";


        // ------------Register Constants ------------------------------------
        public static readonly string WITH_HANDLE = "WITH_HANDLE";
        public static readonly string WITHOUT_HANDLE = "WITHOUT_HANDLE";

        // ------------Register Constants -Equal Tee-----------------------------

        public static readonly string Throat = "Throat";
        public static readonly string Straight = "Straight";
        public static readonly string Radius = "Radius";
        public static readonly string Combination = "Combination";
        // ------------Register Constants - Diffuser-----------------------------
        public static readonly string FLUSH = "FLUSH";


        // ------------Register Constants - Late 2007 HVAC 3.0 Variables -----------------------------
        public static readonly string FLANGE_IN = "FLANGE_IN";
        public static readonly string FLANGE_OUT = "FLANGE_OUT";
        public static readonly string HORIZONTAL = "HORIZONTAL";

    }
    /// <summary>
    ///  class for defining the Lists of constants
    /// </summary>
    public class OPMConstantLists
    {

        // Shared list instance.
        public static ArrayList list = new ArrayList();

        /// <summary>
        /// Gets Head Types List.
        /// </summary>
        public static ArrayList HEADTYPES
        {
            get
            {
                // Every getter in this class declares a local named list that hides the shared
                // static field. Nothing here adds to that field, and each read returns a separate
                // new ArrayList.
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.NONE);
                list.Add(OPMConstants.HEMISPHERICAL);
                list.Add(OPMConstants.SEMI_ELLIPTICAL);
                list.Add(OPMConstants.CONE);

                // ArrayList.Sort compares the strings with the current culture, so the four
                // entries come back as Cone, Hemispherical, None, Semi-elliptical rather than in
                // insertion order.
                list.Sort();

                return list;
            }
        }
        /// <summary>
        /// Returns the same entries in the same sorted order as HEADTYPES. Each property keeps its
        /// own copy of the Add calls, so a change to one does not reach the other.
        /// </summary>
        public static ArrayList HEAD2TYPES
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.NONE);
                list.Add(OPMConstants.HEMISPHERICAL);
                list.Add(OPMConstants.SEMI_ELLIPTICAL);
                list.Add(OPMConstants.CONE);

                list.Sort();

                return list;
            }
        }
        public static ArrayList ROOFTYPES
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.CONE);
                list.Add(OPMConstants.DOME);
                list.Add(OPMConstants.FLAT);
                list.Add(OPMConstants.INTERNAL_FLOAT);
                list.Add(OPMConstants.EXTERNAL_FLOAT);

                // Internal float is added before External float, but after sorting the order is
                // Cone, Dome, External float, Flat, Internal float.
                list.Sort();

                return list;
            }
        }
        public static ArrayList FOUNDATIONTYPES
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.NONE);
                list.Add(OPMConstants.ROUND);
                list.Add(OPMConstants.SQUARE); ;
                list.Add(OPMConstants.HEXAGONAL);
                list.Add(OPMConstants.OCTAGONAL);

                // Sorting yields Hexagonal, None, Octagonal, Round, Square, so None does not stay
                // at the head of the list.
                list.Sort();
                return list;
            }
        }

        public static ArrayList LEGTYPES
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.RECTANGULAR);
                list.Add(OPMConstants.ROUND);

                // ROUND is the same constant the foundation list uses, so renaming it changes
                // FOUNDATIONTYPES as well. Sorted, this list is Rectangular, Round.
                list.Sort();
                return list;
            }
        }

        public static ArrayList FACE_LOCATIONS
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(OPMConstants.END);
                list.Add(OPMConstants.SIDE);
                list.Add(OPMConstants.TOP);
                // The three values already sort as End, Side, Top, so Sort leaves their order
                // unchanged.
                list.Sort();
                return list;
            }
        }
    }
}
