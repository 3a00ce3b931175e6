/*
 * Holds the property keys that code uses to read and write element properties, along with a few
 * fixed values, as public const strings in one static class. Nothing here runs. Each constant is
 * implicitly static and is compiled into every caller as its literal, so a changed value reaches
 * another assembly only after that assembly is rebuilt. Regions group keys by component family,
 * but only the string value matters. Most values repeat the constant's name, but several differ
 * from it and a few constants share one value, so the value is what must be matched when the same
 * key is written in another language or stored data.
 */
namespace OPMCommon
{
    /// <summary>
    /// This class holds all names of properties expected to be available at MicroStation
    /// When properties are added/removed, pl add/modify/delete here too to ensure uniform property names 
    /// across C++/C#/VBProjects
    /// </summary>
    public static class PropertyNames
    {
        #region All Element Properties - Generic

        /// <summary>
        /// Renaming a constant changes only the source. Editing a value changes the key that every
        /// caller reads and writes, so data saved under the old string will not be found under the
        /// new one.
        /// </summary>
        public const string ARCH_COUNT = "ARCH_COUNT";
        /// <summary>
        /// ASSEMBLY_NAME, CLASS_NAME and NAMESPACE are three separate keys, each stored under a
        /// value equal to its constant's name.
        /// </summary>
        public const string ASSEMBLY_NAME = "ASSEMBLY_NAME";
        /// <summary>
        /// BOX_DIAMETER is one of several BOX_ keys declared in different regions, including
        /// BOX_LENGTH, BOX_HEIGHT and BOX_DEPTH; each is a distinct string.
        /// </summary>
        public const string BOX_DIAMETER = "BOX_DIAMETER";
        public const string PIPE_GAP = "PIPE_GAP";
        public const string CELL_LIBRARY = "CELL_LIBRARY";
        public const string CLASS_NAME = "CLASS_NAME";
        /// <summary>
        /// DEFAULT_VALUE and VALUE in the nozzle region are different strings and so name different
        /// properties.
        /// </summary>
        public const string DEFAULT_VALUE = "DEFAULT_VALUE";
        public const string NAMESPACE = "NAMESPACE";
        /// <summary>
        /// DIAGRAM_CELL_NAME and DIAGRAM_CELL in the nozzle region differ only by the suffix, but
        /// they are still two separate keys.
        /// </summary>
        public const string DIAGRAM_CELL_NAME = "DIAGRAM_CELL_NAME"; 

        // standard EC property
        public const string EC_INSTANCEID = "EC_InstanceID";
        /// <summary>
        /// The value here is all upper case, while EC_INSTANCEID just above keeps the mixed-case
        /// value EC_InstanceID. An ordinal string comparison treats differently cased spellings as
        /// different, so the exact literal must be kept.
        /// </summary>
        public const string EC_CLASS_NAME = "EC_CLASS_NAME";

        /// <summary>
        /// The name and the value differ here. Code that uses ELEMENT_BLOB reads and writes the key
        /// Geometry, so a text search of data or other code for ELEMENT_BLOB will not find the
        /// stored key.
        /// </summary>
        public const string ELEMENT_BLOB = "Geometry";
        /// <summary>
        /// ELEMENT_TYPE and HANDLER_TYPE are separate keys; neither value is derived from the
        /// other.
        /// </summary>
        public const string ELEMENT_TYPE = "ELEMENT_TYPE";
        public const string HANDLER_TYPE = "HANDLER_TYPE";

        /// <summary>
        /// PARAMETRIC_PROPERTY_MARKER, DISPLAY_PREFIX and SECTION_NAME each store a value equal to
        /// the constant's name.
        /// </summary>
        public const string PARAMETRIC_PROPERTY_MARKER = "PARAMETRIC_PROPERTY_MARKER";
        public const string DISPLAY_PREFIX = "DISPLAY_PREFIX";
        public const string SECTION_NAME = "SECTION_NAME";
        /// <summary>
        /// The value uses mixed case with underscores, unlike the all-capitals constant name, so a
        /// hand-typed copy must follow the value rather than the name.
        /// </summary>
        public const string OPENPLANT_3D_CATALOGUE_ATTRIBUTEPROPERTIES = "OpenPlant_3D_Catalogue_AttributeProperties";
        public const string OPENPLANT_PHYSICAL_SUPPORT_MAP = "OPENPLANT_PHYSICAL_SUPPORT_MAP";

        /// <summary>
        /// This constant is a one-character separator, a colon, not a property key, so passing it
        /// where a key is expected names no property. Splitting a string on it yields one more part
        /// than the number of colons; for example, a string with one colon gives two parts.
        /// </summary>
        public const string UNITS_SEPARATOR = ":";
        /// <summary>
        /// The value is the mixed-case text Read_From_Spec, the same string as the Read_From_Spec
        /// constant in the supports region. The two constants compare equal, and using both as case
        /// labels in one switch statement is a C# compile error.
        /// </summary>
        public const string SPEC_DRIVEN_EQUIP = "Read_From_Spec";
        public const string COLUMN_ORDER = "COLUMN_ORDER";
        #endregion

        #region Property Names

        #region Aboveground Storage Tank

        // Legs type property value
        public const string LEG_TYPE_RECTANGULAR = "RECTANGULAR";
        /// <summary>
        /// ROUND, RECTANGULAR and OVAL are property values rather than keys, and they pair with the
        /// LEG_TYPE key in the StorageTank region. The three strings are distinct, so each can be
        /// its own case label.
        /// </summary>
        public const string LEG_TYPE_ROUND = "ROUND";
        public const string LEG_TYPE_OVAL = "OVAL";

        #endregion

        #region BRANCH_PIPE_TEE
        /// <summary>
        /// UNIT and UNIT_OF_MEASURE in the nozzle region are separate strings; one is not a
        /// shorthand for the other.
        /// </summary>
        public const string UNIT = "UNIT";
        public const string MAJOR_RADIUS = "MAJOR_RADIUS";
        public const string BRANCH_ANGLE = "BRANCH_ANGLE";
        /// <summary>
        /// The name says ANGLE_TURN, but the value is ANGLE, the same string as the ANGLE constant
        /// in a later Multi_Convex_Plate region. Both constants therefore address one property, and
        /// they cannot both be case labels in one switch.
        /// </summary>
        public const string ANGLE_TURN = "ANGLE";
        /// <summary>
        /// TRIM_ANGLE, BRANCH_ANGLE and BEND_ANGLE are independent keys, each equal to its name.
        /// </summary>
        public const string TRIM_ANGLE = "TRIM_ANGLE";

        #endregion

        #region Bend_Miter

        public const string BEND_ANGLE = "BEND_ANGLE";
        /// <summary>
        /// BEND_POINT_RADIUS is its own key and does not share a value with RADIUS or BRANCH_RADIUS
        /// declared later.
        /// </summary>
        public const string BEND_POINT_RADIUS = "BEND_POINT_RADIUS";

        #endregion

        #region Conduit_Run

        /// <summary>
        /// LENGTH_EFFECTIVE is distinct from LENGTH in the generic region; reading one never
        /// returns the other.
        /// </summary>
        public const string LENGTH_EFFECTIVE = "LENGTH_EFFECTIVE";

        #endregion

        #region Conduit_TConduit_Cross

        /// <summary>
        /// The three DESIGN_LENGTH_CENTER_TO_ keys here and the three _EFFECTIVE keys below are six
        /// separate strings, so each design length and its effective counterpart are stored
        /// independently.
        /// </summary>
        public const string DESIGN_LENGTH_CENTER_TO_BRANCH_END = "DESIGN_LENGTH_CENTER_TO_BRANCH_END";
        public const string DESIGN_LENGTH_CENTER_TO_RUN_END = "DESIGN_LENGTH_CENTER_TO_RUN_END";
        public const string DESIGN_LENGTH_CENTER_TO_OUTLET_END = "DESIGN_LENGTH_CENTER_TO_OUTLET_END";


        /// <summary>
        /// This group lists outlet, run and branch in the reverse order of the group above.
        /// Declaration order has no effect on const values, so reordering either group is harmless.
        /// </summary>
        public const string DESIGN_LENGTH_CENTER_TO_OUTLET_END_EFFECTIVE = "DESIGN_LENGTH_CENTER_TO_OUTLET_END_EFFECTIVE";
        public const string DESIGN_LENGTH_CENTER_TO_RUN_END_EFFECTIVE = "DESIGN_LENGTH_CENTER_TO_RUN_END_EFFECTIVE";
        public const string DESIGN_LENGTH_CENTER_TO_BRANCH_END_EFFECTIVE = "DESIGN_LENGTH_CENTER_TO_BRANCH_END_EFFECTIVE";
        #endregion

        #region ComponentStateManager

        /// <summary>
        /// DESIGN_STATE and DESIGN_STATUS differ only in their endings but are two keys. Swapping
        /// one for the other addresses a different property, and the compiler cannot catch the
        /// mistake.
        /// </summary>
        public const string DESIGN_STATE = "DESIGN_STATE";
        public const string DESIGN_STATUS = "DESIGN_STATUS";

        // Weight
        public const string DRY_WEIGHT = "DRY_WEIGHT";
        /// <summary>
        /// WEIGHT and WEIGHT_PER_LENGTH are separate from DRY_WEIGHT declared just above them. Each
        /// value equals its name.
        /// </summary>
        public const string WEIGHT = "WEIGHT";
        public const string WEIGHT_PER_LENGTH = "WEIGHT_PER_LENGTH";

        #endregion

        #region Generic

        /// <summary>
        /// END_PREPARATION is the base of END_PREPARATION_1, END_PREPARATION_2,
        /// END_PREPARATION_SIZE and END_PREPARATION_LENGTH declared later; all five are different
        /// strings.
        /// </summary>
        public const string END_PREPARATION = "END_PREPARATION";
        /// <summary>
        /// GUID is unrelated to the EC_InstanceID key above. The two are separate properties even
        /// if a caller fills both from one identifier.
        /// </summary>
        public const string GUID = "GUID";
        public const string LENGTH = "LENGTH";
        public const string FACING = "FACING";
        public const string HEIGHT = "HEIGHT";
        public const string WIDTH = "WIDTH";
        /// <summary>
        /// The value is written without an underscore, so LINE_NUMBER would be a different,
        /// undeclared key.
        /// </summary>
        public const string LINENUMBER = "LINENUMBER";
        #endregion

        #region Instrument_Ball

        /// <summary>
        /// MAX_ANGLE and MIN_ANGLE are separate from MAXIMUM_ANGLE_LIMIT in the Isolator region,
        /// which spells out the word in full.
        /// </summary>
        public const string MAX_ANGLE = "MAX_ANGLE";
        public const string MIN_ANGLE = "MIN_ANGLE";

        #endregion

        #region MCSInformation

        /// <summary>
        /// Each constant in this region is named with an MCS_ prefix, but its stored value begins
        /// with OPMS_. Searches of saved data or of code in other languages must use the OPMS_
        /// spelling.
        /// </summary>
        public const string MCS_CREATE_ID = "OPMS_CREATE_ID";
        public const string MCS_DELETE_ID = "OPMS_DELETE_ID";
        public const string MCS_MODIFY_ID = "OPMS_MODIFY_ID";
        public const string MCS_OPERATION_ID = "OPMS_OPERATION_ID";
        public const string MCS_CHECKOUT_STATUS = "OPMS_CHECKOUT_STATUS";
        /// <summary>
        /// The value ends in REFERENCED_ELEMENT, with a D that the constant's name lacks. Typing
        /// the name as a literal produces a different key.
        /// </summary>
        public const string OPMS_REFERENCE_ELEMENT = "OPMS_REFERENCED_ELEMENT";

        #endregion

        #region Name_Rating_Diameter

        /// <summary>
        /// NAME, RATING and DIAMETER are short, generic keys shared by many component kinds, so a
        /// change to one of these values affects every caller at once.
        /// </summary>
        public const string NAME = "NAME";
        public const string RATING = "RATING";
        public const string DIAMETER = "DIAMETER";
        /// <summary>
        /// NOMINAL_DIAMETER, NOMINAL_DIAMETER_BRANCH, NOMINAL_DIAMETER_RUN and
        /// NOMINAL_DIAMETER_BRANCH_END are four distinct keys, and NOMINAL_SIZE in the supports
        /// region is a fifth.
        /// </summary>
        public const string NOMINAL_DIAMETER = "NOMINAL_DIAMETER";
        /// <summary>
        /// The SPOOL_ID, SPOOL_NUMBER and SPOOL_PREFIX keys stand apart from SPOOL_COUNT in the
        /// HVAC region; each is stored under its own name.
        /// </summary>
        public const string SPOOL_ID = "SPOOL_ID";
        public const string SPOOL_NUMBER = "SPOOL_NUMBER";
        public const string SPOOL_PREFIX = "SPOOL_PREFIX";
        public const string NOMINAL_DIAMETER_BRANCH = "NOMINAL_DIAMETER_BRANCH";
        public const string NOMINAL_DIAMETER_RUN = "NOMINAL_DIAMETER_RUN";
        /// <summary>
        /// OUTSIDE_DIAMETER and INSIDE_DIAMETER are separate from INNER_DIAMETER in the diffuser
        /// region and from the OUTSIDE_DIAMETER_OF_ keys, so similar wording does not mean a shared
        /// key.
        /// </summary>
        public const string OUTSIDE_DIAMETER = "OUTSIDE_DIAMETER";
        public const string INSIDE_DIAMETER = "INSIDE_DIAMETER";
        public const string CENTER_TO_CENTER_LENGTH = "CENTER_TO_CENTER_LENGTH";

        #endregion

        #region NozzleManager

        /// <summary>
        /// The keys in this region and the two regions nested inside it all live in the one class.
        /// Nesting regions affects only how the editor folds code, not names or values.
        /// </summary>
        public const string NOZZLE_TYPE_INFO = "NOZZLE_TYPE_INFO";
        public const string PLACEMENT_TOOL = "PLACEMENT_TOOL";
        public const string PORT_SEQUENCE_NUMBER = "PORT_SEQUENCE_NUMBER";
        public const string TRANSFORMATION_MATRIX = "TRANSFORMATION_MATRIX";
        /// <summary>
        /// TYPE is a very short key, distinct from TYPE_FOR_DATUM, COMPONENT_TYPE and the other
        /// _TYPE keys.
        /// </summary>
        public const string TYPE = "TYPE";
        public const string TYPE_FOR_DATUM = "TYPE_FOR_DATUM";
        public const string UNIT_OF_MEASURE = "UNIT_OF_MEASURE";
        public const string VALUE = "VALUE";

        #region For CMR EP

        /// <summary>
        /// ORIGIN is distinct from ORIGIN_X, ORIGIN_Y and ORIGIN_Z declared later, so a single
        /// origin value and the three components are stored under different keys.
        /// </summary>
        public const string ORIGIN = "ORIGIN";
        public const string SPECID = "SPECID";
        /// <summary>
        /// LOCATION is distinct from SUPPORT_LOCATION, CONTROL_LOCATION, CONNECTION_LOCATION and
        /// the LOCATION_X, LOCATION_Y and LOCATION_Z triple.
        /// </summary>
        public const string LOCATION = "LOCATION";
        public const string DESCRIPTION = "DESCRIPTION";
        public const string SPECIFICATION = "SPECIFICATION";
        /// <summary>
        /// SPECIFICATION and STANDARD sit beside SPECID; the three values are unrelated strings.
        /// </summary>
        public const string STANDARD = "STANDARD";

        // Nozzle Manager and IJEquipment c++ interface related
        public const string NOZMGR_STATUS = "NOZMGR_STATUS";
        /// <summary>
        /// DIAGRAM_CELL and DIAGRAM_LIBRARY are separate from CELL_LIBRARY and DIAGRAM_CELL_NAME at
        /// the top of the class.
        /// </summary>
        public const string DIAGRAM_CELL = "DIAGRAM_CELL";
        public const string DIAGRAM_LIBRARY = "DIAGRAM_LIBRARY";
        public const string NOZZLE_PROPERTY = "NOZZLE_PROPERTY";


        // HVAC Supports
        public const string DATUM = "DATUM";
        /// <summary>
        /// NUMBER is a single generic word used as a key, distinct from every NUMBER_OF_ key below.
        /// </summary>
        public const string NUMBER = "NUMBER";

        #endregion

        #endregion

        #region Pipeline

        /// <summary>
        /// SYSTEM, SERVICE, INSULATION and INSULATION_THICKNESS each store a value equal to their
        /// names.
        /// </summary>
        public const string SYSTEM = "SYSTEM";
        public const string SERVICE = "SERVICE";
        public const string INSULATION_THICKNESS = "INSULATION_THICKNESS";
        public const string INSULATION = "INSULATION";

        #endregion

        #region PlatformStair

        /// <summary>
        /// HEAD_TYPE here and HEAD2_TYPE in the Platform region are two keys; the digit is part of
        /// the stored string.
        /// </summary>
        public const string HEAD_TYPE = "HEAD_TYPE";

        #endregion

        #region Platform

        public const string HEAD2_TYPE = "HEAD2_TYPE";

        #endregion

        #region StorageTank

        /// <summary>
        /// FOUNDATION_TYPE, ROOF_TYPE and LEG_TYPE are keys. LEG_TYPE is the one whose values the
        /// LEG_TYPE_ constants near the top supply.
        /// </summary>
        public const string FOUNDATION_TYPE = "FOUNDATION_TYPE";

        public const string ROOF_TYPE = "ROOF_TYPE";

        public const string LEG_TYPE = "LEG_TYPE";

        #endregion

        #region Various_Symbols

        /// <summary>
        /// Seven PARAM_ keys are declared: A through E, then R and T. A key formed from any other
        /// letter is not one of these constants.
        /// </summary>
        public const string PARAM_A = "PARAM_A";
        public const string PARAM_B = "PARAM_B";
        public const string PARAM_C = "PARAM_C";
        public const string PARAM_D = "PARAM_D";
        public const string PARAM_E = "PARAM_E";
        public const string PARAM_R = "PARAM_R";
        public const string PARAM_T = "PARAM_T";
        /// <summary>
        /// PROJECTION is a standalone key with no PARAM_ prefix, despite being grouped with the
        /// PARAM_ keys.
        /// </summary>
        public const string PROJECTION = "PROJECTION";

        #endregion

        #region Various_Equipment

        public const string BASE_CYLINDER_DIAMETER = "BASE_CYLINDER_DIAMETER";
        public const string TOP_CYLINDER_DIAMETER = "TOP_CYLINDER_DIAMETER";
        public const string TOP_CYLINDER_HEIGHT = "TOP_CYLINDER_HEIGHT";
        /// <summary>
        /// BASE_CYLINDER_LENGTH is distinct from BASE_CYLINDER_LEN in the Multi_Convex_Plate
        /// region. The two spellings name different properties, and using the wrong one reads an
        /// unrelated or empty entry.
        /// </summary>
        public const string BASE_CYLINDER_LENGTH = "BASE_CYLINDER_LENGTH";
        public const string GEAR_BOX_WIDTH = "GEAR_BOX_WIDTH";
        public const string GEAR_BOX_HEIGHT = "GEAR_BOX_HEIGHT";
        public const string GEAR_BOX_THICKNESS = "GEAR_BOX_THICKNESS";

        #endregion

        #region Multi_Convex_Plate

        /// <summary>
        /// This abbreviated key is not an alias of BASE_CYLINDER_LENGTH above; its value is spelled
        /// exactly as shown.
        /// </summary>
        public const string BASE_CYLINDER_LEN = "BASE_CYLINDER_LEN";
        public const string HEIGHT_FROM_CENTER = "HEIGHT_FROM_CENTER";
        public const string WHEEL_DIAMETER = "WHEEL_DIAMETER";

        #endregion

        #region Compressor_Horizontal

        /// <summary>
        /// The HOR_CYLINDER_ keys keep their abbreviated spellings in their values as well as in
        /// their names.
        /// </summary>
        public const string HOR_CYLINDER_LEN = "HOR_CYLINDER_LEN";
        public const string HOR_CYLINDER_DIA = "HOR_CYLINDER_DIA";

        #endregion

        #region RefineryEquipment

        public const string BOX_LENGTH = "BOX_LENGTH";
        public const string BOX_THICKNESS = "BOX_THICKNESS";

        #endregion

        #region TrayDuctflange

        /// <summary>
        /// NOMINAL_HEIGHT is also the value of TRAY_PORT_DEPTH in the Octagon_lightning_protection
        /// region, so writing either constant sets the same property.
        /// </summary>
        public const string NOMINAL_HEIGHT = "NOMINAL_HEIGHT";
        public const string NOMINAL_WIDTH = "NOMINAL_WIDTH";

        #endregion

        #region Tray

        /// <summary>
        /// NOMINAL_DEPTH is a separate key from NOMINAL_HEIGHT, even though TRAY_PORT_DEPTH's name
        /// suggests a depth.
        /// </summary>
        public const string NOMINAL_DEPTH = "NOMINAL_DEPTH";

        #endregion

        #region FlangedHalfCoupling

        public const string PIPE_FLANGE_THICKNESS = "PIPE_FLANGE_THICKNESS";
        public const string DESIGN_THICKNESS_OF_FLANGED_END = "DESIGN_THICKNESS_OF_FLANGED_END";
        /// <summary>
        /// OUTSIDE_DIAMETER_OF_FLANGED_END and OUTSIDE_WIDTH below are stored under their own
        /// names. OUTSIDE_WIDTH belongs with rectangular connections despite being declared in this
        /// region.
        /// </summary>
        public const string OUTSIDE_DIAMETER_OF_FLANGED_END = "OUTSIDE_DIAMETER_OF_FLANGED_END";

        // RectangularConnection_AbovegroundStorageTanks 
        public const string OUTSIDE_WIDTH = "OUTSIDE_WIDTH";

        #endregion

        #region StabInConnection

        public const string UPDATE_GRAPHICS = "UPDATE_GRAPHICS";
        public const string LENGTH_REFERENCE_POINT_TO_TAP_POINT = "LENGTH_REFERENCE_POINT_TO_TAP_POINT";
        /// <summary>
        /// STUBIN_LENGTH is spelled STUBIN in both name and value, even though the region heading
        /// is spelled differently. The value, not the heading, is the key.
        /// </summary>
        public const string STUBIN_LENGTH = "STUBIN_LENGTH";
        public const string BRANCH_CODE = "BRANCH_CODE";

        #endregion

        #region FlangedBaseFitting

        public const string DESIGN_DIAMETER_FOR_BASE_OF_FLANGED_BASE_FITTING = "DESIGN_DIAMETER_FOR_BASE_OF_FLANGED_BASE_FITTING";
        public const string DESIGN_THICKNESS_OF_BASE_FOR_FLANGED_BASE_FITTING = "DESIGN_THICKNESS_OF_BASE_FOR_FLANGED_BASE_FITTING";
        public const string DESIGN_THICKNESS_OF_RIBS_FOR_FLANGED_BASE_FITTING = "DESIGN_THICKNESS_OF_RIBS_FOR_FLANGED_BASE_FITTING";
        public const string LENGTH_CENTER_TO_BASE_FOR_FLANGED_BASE_FITTING = "LENGTH_CENTER_TO_BASE_FOR_FLANGED_BASE_FITTING";

        #endregion

        #region HVAC

        /// <summary>
        /// RIM_THICKNESS, HVAC_IDENTIFICATION_CODE, SHOP_FIELD and SPOOL_COUNT each store a value
        /// equal to their names.
        /// </summary>
        public const string RIM_THICKNESS = "RIM_THICKNESS";
        public const string HVAC_IDENTIFICATION_CODE = "HVAC_IDENTIFICATION_CODE";
        public const string SHOP_FIELD = "SHOP_FIELD";
        public const string SPOOL_COUNT = "SPOOL_COUNT";

        #endregion  HVAC

        #region Cross_Tray

        public const string TRAY_NUMBER = "TRAY_NUMBER";

        #endregion

        #region ConnectionPoint_Pod

        public const string DIST_TO_COLLAR = "DIST_TO_COLLAR";
        public const string COLLAR_DIAMETER = "COLLAR_DIAMETER";
        public const string COLLAR_THICKNESS = "COLLAR_THICKNESS";
        /// <summary>
        /// MAX_LENGTH and MIN_LENGTH are distinct from MAX_ANGLE and MIN_ANGLE; each value equals
        /// its name.
        /// </summary>
        public const string MAX_LENGTH = "MAX_LENGTH";
        public const string MIN_LENGTH = "MIN_LENGTH";

        #endregion

        #region Operator_Platform
        /// <summary>
        /// Stages are numbered from 1 to 3, but only stages 2 and 3 have an ANGLE_STAGE_ key. An
        /// ANGLE_STAGE_1 key is not declared.
        /// </summary>
        public const string STAGE_1 = "STAGE_1";
        public const string STAGE_2 = "STAGE_2";
        public const string STAGE_3 = "STAGE_3";
        public const string ANGLE_STAGE_2 = "ANGLE_STAGE_2";
        public const string ANGLE_STAGE_3 = "ANGLE_STAGE_3";
        public const string STAGE_WIDTH = "STAGE_WIDTH";

        #endregion

        #region Instrument_PneumaticActuator
        public const string ACTUATOR = "ACTUATOR";
        public const string ACTUATOR_DIAMETER = "ACTUATOR_DIAMETER";
        public const string ACTUATOR_LENGTH = "ACTUATOR_LENGTH";
        #endregion

        #region Pipe_Support_HSS_83
        /// <summary>
        /// Each key in this support region equals its name. LEFT_, MIDDLE_ and RIGHT_ prefixes are
        /// part of the stored strings.
        /// </summary>
        public const string LEFT_PLATE_HEIGHT = "LEFT_PLATE_HEIGHT";
        public const string LEFT_PLATE_THICKNESS = "LEFT_PLATE_THICKNESS";
        public const string PLATE_DEPTH = "PLATE_DEPTH";
        public const string MIDDLE_PLATE_HEIGHT = "MIDDLE_PLATE_HEIGHT";
        public const string MIDDLE_PLATE_THICKNESS = "MIDDLE_PLATE_THICKNESS";
        public const string LEFT_SHELL_HEIGHT = "LEFT_SHELL_HEIGHT";
        public const string LEFT_SHELL_LENGTH = "LEFT_SHELL_LENGTH";
        public const string LEFT_SHELL_DEPTH = "LEFT_SHELL_DEPTH";
        public const string SHELL_CENTER_TO_PLATE_BOTTOM = "SHELL_CENTER_TO_PLATE_BOTTOM";
        public const string RIGHT_PLATE_DEPTH = "RIGHT_PLATE_DEPTH";
        public const string RIGHT_PLATE_THICKNESS = "RIGHT_PLATE_THICKNESS";
        public const string TUBE_LENGTH = "TUBE_LENGTH";
        public const string TUBE_DIAMETER = "TUBE_DIAMETER";
        public const string LOWER_TUBE_CENTER_TO_PLATE_BOTTOM = "LOWER_TUBE_CENTER_TO_PLATE_BOTTOM";
        public const string TUBES_CENTER_TO_CENTER = "TUBES_CENTER_TO_CENTER";
        #endregion

        #region Pipe_Support_Shoe_84
        /// <summary>
        /// OVERALL_LENGTH and TOTAL_LENGTH in a later region are different keys.
        /// </summary>
        public const string OVERALL_LENGTH = "OVERALL_LENGTH";
        public const string SHELL_HEIGHT = "SHELL_HEIGHT";
        public const string SHELL_THICKNESS = "SHELL_THICKNESS";
        public const string SHELL_DEPTH = "SHELL_DEPTH";
        public const string PIPE_DIAMETER = "PIPE_DIAMETER";
        /// <summary>
        /// SURVEY_TO_CL_SUPPORT and the _CL_TO_CL keys keep the CL abbreviation in their values as
        /// written.
        /// </summary>
        public const string SURVEY_TO_CL_SUPPORT = "SURVEY_TO_CL_SUPPORT";
        public const string SUPPORT_WIDTH = "SUPPORT_WIDTH";
        public const string SUPPORT_DEPTH = "SUPPORT_DEPTH";
        public const string SUPPORT_CL_TO_CL = "SUPPORT_CL_TO_CL";
        public const string TOP_TO_UPPER_PIPE = "TOP_TO_UPPER_PIPE";
        public const string PIPE_CL_TO_CL = "PIPE_CL_TO_CL";
        public const string END_TO_UPPER_NOZZLE = "END_TO_UPPER_NOZZLE";
        public const string UPPER_NOZZLE_LENGTH = "UPPER_NOZZLE_LENGTH";
        public const string END_TO_LOWER_NOZZLE = "END_TO_LOWER_NOZZLE";
        public const string LOWER_NOZZLE_LENGTH = "LOWER_NOZZLE_LENGTH";
        #endregion

        #region Pipe_Support_RNS_85
        public const string SHELL_RIB_DIAMETER = "SHELL_RIB_DIAMETER";
        public const string SHELL_RIB_THICKNESS = "SHELL_RIB_THICKNESS";
        /// <summary>
        /// SMALL_SHELL_1ST_LENGTH and SMALL_SHELL_2ND_LENGTH use ordinal suffixes inside the key
        /// rather than trailing digits.
        /// </summary>
        public const string SMALL_SHELL_DIAMETER = "SMALL_SHELL_DIAMETER";
        public const string SMALL_SHELL_1ST_LENGTH = "SMALL_SHELL_1ST_LENGTH";
        public const string SMALL_SHELL_2ND_LENGTH = "SMALL_SHELL_2ND_LENGTH";
        public const string TRANSITION_LENGTH = "TRANSITION_LENGTH";
        public const string LARGE_SHELL_DIAMETER = "LARGE_SHELL_DIAMETER";
        public const string LARGE_SHELL_LENGTH = "LARGE_SHELL_LENGTH";
        public const string HEAD_HEIGHT = "HEAD_HEIGHT";
        public const string LARGE_SHELL_CL_TO_FLOOR = "LARGE_SHELL_CL_TO_FLOOR";
        public const string SHELL_DIAMETER = "SHELL_DIAMETER";
        #endregion

        #region Pipe_Support_Shoe_77
        /// <summary>
        /// SHELL_HEAD_DIAMETER and the other SHELL_ keys here are distinct from SHELL_DIAMETER in
        /// the previous region.
        /// </summary>
        public const string SHELL_HEAD_DIAMETER = "SHELL_HEAD_DIAMETER";
        public const string SHELL_HEAD_THICKNESS = "SHELL_HEAD_THICKNESS";
        public const string HEAD_RIB_THICKNESS = "HEAD_RIB_THICKNESS";
        public const string MIDDLE_RIB_DIAMETER = "MIDDLE_RIB_DIAMETER";
        public const string MIDDLE_RIB_THICKNESS = "MIDDLE_RIB_THICKNESS";
        public const string SPACING_FROM_HEAD_RIB_TO_MIDDLE_RIB = "SPACING_FROM_HEAD_RIB_TO_MIDDLE_RIB";
        public const string LEG_SPACING = "LEG_SPACING";
        public const string LEG_THICKNESS = "LEG_THICKNESS";
        public const string SPACING_RIB_TO_LEG_CL = "SPACING_RIB_TO_LEG_CL";
        public const string LEG_DEPTH = "LEG_DEPTH";
        public const string SHELL_CL_ABOVE_FLOOR = "SHELL_CL_ABOVE_FLOOR";
        public const string LEG_TOP_ABOVE_SHELL_CL = "LEG_TOP_ABOVE_SHELL_CL";
        #endregion

        #region Pipe_Support_Angle_79
        /// <summary>
        /// FLANGE_THICKNESS is separate from PIPE_FLANGE_THICKNESS and
        /// DESIGN_THICKNESS_OF_FLANGED_END, so flange thickness can live under three different keys
        /// depending on which constant a caller uses.
        /// </summary>
        public const string FLANGE_THICKNESS = "FLANGE_THICKNESS";
        public const string FLANGE_WIDTH = "FLANGE_WIDTH";
        public const string WEB_THICKNESS = "WEB_THICKNESS";
        public const string TOTAL_HEIGHT = "TOTAL_HEIGHT";
        public const string ANGLE_PLATE_THICKNESS = "ANGLE_PLATE_THICKNESS";
        public const string ANGLE_PLATE_WIDTH = "ANGLE_PLATE_WIDTH";
        #endregion

        #region Various_Supports
        /// <summary>
        /// The IS_ prefix marks these as flag-style keys by name only. Their values are plain
        /// strings like all the others.
        /// </summary>
        public const string IS_SUPPORT_TO_SUPPORT = "IS_SUPPORT_TO_SUPPORT";
        public const string IS_ELBOW_SUPPORT = "IS_ELBOW_SUPPORT";
        // VARIOUS SUPPORTS RELATED PROP
        // cut instance properties
        public const string Read_From_Spec = "Read_From_Spec";
        /// <summary>
        /// NOMINAL_SIZE is unrelated to NOMINAL_DIAMETER as far as this class is concerned; the two
        /// are stored separately.
        /// </summary>
        public const string NOMINAL_SIZE = "NOMINAL_SIZE";
        /// <summary>
        /// SUPPORT_CLASS_NAME, CLASS_NAME and EC_CLASS_NAME are three distinct keys.
        /// </summary>
        public const string SUPPORT_CLASS_NAME = "SUPPORT_CLASS_NAME";
        //SPREADER SUPPORT
        public const string Rod_Length = "Rod_Length";
        //pipe stop Element
        public const string COMPONENT_NAME = "COMPONENT_NAME";
        #endregion

        #region DuctflangeWithRectangularPorts

        public const string BOX_HEIGHT = "BOX_HEIGHT";

        #endregion

        #region PipeSupport

        public const string SUPPORT_LOCATION = "SUPPORT_LOCATION";
        /// <summary>
        /// IS_HEIGHT_BY_DATAPOINT is another flag-style key; its value equals its name.
        /// </summary>
        public const string IS_HEIGHT_BY_DATAPOINT = "IS_HEIGHT_BY_DATAPOINT";
        /// <summary>
        /// STATE is a generic key distinct from DESIGN_STATE and DESIGN_STATUS.
        /// </summary>
        public const string STATE = "STATE";
        public const string SUPPORT_DIAMETER = "SUPPORT_DIAMETER";

        #endregion

        #region Octagon_lightning_protection

        /// <summary>
        /// The name says TRAY_PORT_DEPTH, but the value is NOMINAL_HEIGHT, equal to the
        /// NOMINAL_HEIGHT constant in the TrayDuctflange region. Both constants therefore read and
        /// write one property, and they cannot both be case labels in a single switch.
        /// </summary>
        public const string TRAY_PORT_DEPTH = "NOMINAL_HEIGHT";

        #endregion

        #region Plate_Component

        /// <summary>
        /// DEPTH is a short, generic key distinct from the many compound _DEPTH keys.
        /// </summary>
        public const string DEPTH = "DEPTH";

        #endregion

        #region O&M_Component

        /// <summary>
        /// Two end points are each stored as three separate coordinate keys, X, Y and Z, so a
        /// caller must set all three for a complete point.
        /// </summary>
        public const string END1_X = "END1_X";
        public const string END1_Y = "END1_Y";
        public const string END1_Z = "END1_Z";
        public const string END2_X = "END2_X";
        public const string END2_Y = "END2_Y";
        public const string END2_Z = "END2_Z";

        /// <summary>
        /// The LOCATION_X, LOCATION_Y and LOCATION_Z keys hold a point as three components,
        /// separate from the single LOCATION key.
        /// </summary>
        public const string LOCATION_X = "LOCATION_X";
        public const string LOCATION_Y = "LOCATION_Y";
        public const string LOCATION_Z = "LOCATION_Z";

        public const string LENGTH_TO_BEND = "LENGTH_TO_BEND";
        public const string DEVICE_TYPE_CODE = "DEVICE_TYPE_CODE";
        public const string MANUFACTURER = "MANUFACTURER";
        /// <summary>
        /// MATERIAL and MANUFACTURER store values equal to their names.
        /// </summary>
        public const string MATERIAL = "MATERIAL";

        #endregion

        #region Tee_Rectangular

        public const string MAIN_WIDTH = "MAIN_WIDTH";
        public const string MAIN_HEIGHT = "MAIN_HEIGHT";
        public const string RUN_WIDTH = "RUN_WIDTH";
        public const string RUN_HEIGHT = "RUN_HEIGHT";
        public const string BRANCH_WIDTH = "BRANCH_WIDTH";
        public const string BRANCH_HEIGHT = "BRANCH_HEIGHT";
        public const string BRANCH_RADIUS = "BRANCH_RADIUS";
        /// <summary>
        /// BRANCH_RADIUS1 puts the digit after RADIUS, while BRANCH1_RADIUS in the HVAC_Transition
        /// region puts it after BRANCH. They are different keys, and mixing them up is not caught
        /// at compile time.
        /// </summary>
        public const string BRANCH_RADIUS1 = "BRANCH_RADIUS1";
        public const string BRANCH_RADIUS2 = "BRANCH_RADIUS2";
        public const string RISE_OFFSET = "RISE_OFFSET";
        /// <summary>
        /// RISE_OFFSET, RISE1_OFFSET and RISE2_OFFSET are three keys; RISE and RUN in the Rise_Run
        /// region are two more.
        /// </summary>
        public const string RISE1_OFFSET = "RISE1_OFFSET";
        public const string RISE2_OFFSET = "RISE2_OFFSET";
        public const string TEE_LENGTH = "TEE_LENGTH";

        #endregion

        #region Multi_Convex_Plate

        /// <summary>
        /// This region heading repeats an earlier Multi_Convex_Plate heading; region names need not
        /// be unique. ANGLE has the same value as ANGLE_TURN near the top.
        /// </summary>
        public const string ANGLE = "ANGLE";
        public const string ANGLE1 = "ANGLE1";
        public const string ANGLE2 = "ANGLE2";

        #endregion

        #region Elbow_Rectangular

        public const string BRANCH_DIAMETER = "BRANCH_DIAMETER";
        public const string BRANCH_LENGTH = "BRANCH_LENGTH";
        public const string BRANCH_OFFSET = "BRANCH_OFFSET";
        public const string MAIN_DIAMETER = "MAIN_DIAMETER";
        public const string RUN_DIAMETER = "RUN_DIAMETER";
        /// <summary>
        /// END_TYPE, with an underscore, and ENDTYPE in the next region are two different keys that
        /// differ only by one character.
        /// </summary>
        public const string END_TYPE = "END_TYPE";
        /// <summary>
        /// The value is spelled SYMETRIC with a single M, exactly as the name is, so that spelling
        /// must be kept.
        /// </summary>
        public const string SYMETRIC = "SYMETRIC";
        public const string AUTOSIZE = "AUTOSIZE";

        #endregion

        #region ElbowRectangular

        public const string ENDSEGMENT_ANGLE = "ENDSEGMENT_ANGLE";
        /// <summary>
        /// ENDTYPE has no underscore, unlike END_TYPE in the previous region. The two regions,
        /// Elbow_Rectangular and ElbowRectangular, are separate groupings too.
        /// </summary>
        public const string ENDTYPE = "ENDTYPE";
        public const string NUMBER_OF_SEGMENTS = "NUMBER_OF_SEGMENTS";
        public const string RADIUS = "RADIUS";
        /// <summary>
        /// RADIUS_TO_DIAMETER is its own key; the name describes a ratio, but the class holds only
        /// the string.
        /// </summary>
        public const string RADIUS_TO_DIAMETER = "RADIUS_TO_DIAMETER";
        public const string SEGMENT_ANGLE = "SEGMENT_ANGLE";
        public const string RUN_OFFSET = "RUN_OFFSET";

        #endregion

        #region HVAC_Transition

        /// <summary>
        /// The BRANCH1_ and BRANCH2_ keys form parallel sets. BRANCH2_EXTENSION sits in the
        /// branch-1 group, but grouping does not affect its value.
        /// </summary>
        public const string BRANCH1_ANGLE = "BRANCH1_ANGLE";
        public const string BRANCH1_DIAMETER = "BRANCH1_DIAMETER";
        public const string BRANCH1_HEIGHT = "BRANCH1_HEIGHT";
        public const string BRANCH1_RADIUS = "BRANCH1_RADIUS";
        public const string BRANCH1_WIDTH = "BRANCH1_WIDTH";
        public const string BRANCH1_OFFSET = "BRANCH1_OFFSET";
        public const string BRANCH1_LENGTH = "BRANCH1_LENGTH";
        public const string BRANCH1_EXTENSION = "BRANCH1_EXTENSION";
        public const string BRANCH2_EXTENSION = "BRANCH2_EXTENSION";

        public const string BRANCH2_ANGLE = "BRANCH2_ANGLE";
        public const string BRANCH2_DIAMETER = "BRANCH2_DIAMETER";
        public const string BRANCH2_HEIGHT = "BRANCH2_HEIGHT";
        public const string BRANCH2_RADIUS = "BRANCH2_RADIUS";
        public const string BRANCH2_WIDTH = "BRANCH2_WIDTH";
        public const string BRANCH2_LENGTH = "BRANCH2_LENGTH";
        public const string BRANCH2_OFFSET = "BRANCH2_OFFSET";

        #endregion

        #region Iolet_PnidEquipment_Damper

        public const string HANDLE_HEIGHT = "HANDLE_HEIGHT";
        public const string HANDLE_WIDTH = "HANDLE_WIDTH";
        public const string HANDLE_DEPTH = "HANDLE_DEPTH";


        #endregion

        #region Olet

        public const string CENTERLINE_OFFSET = "CENTERLINE_OFFSET";

        #endregion

        #region Elbow_Special_Rectangular

        /// <summary>
        /// DESIGN_LENGTH_MAIN_TO_RUN1 and DESIGN_LENGTH_MAIN_TO_RUN2 end with digits, while the
        /// RUN1_ and RUN2_ keys below begin with them. Each spelling is a separate key.
        /// </summary>
        public const string DESIGN_LENGTH_MAIN_TO_RUN1 = "DESIGN_LENGTH_MAIN_TO_RUN1";
        public const string DESIGN_LENGTH_MAIN_TO_RUN2 = "DESIGN_LENGTH_MAIN_TO_RUN2";
        public const string RUN1_HEIGHT = "RUN1_HEIGHT";
        public const string RUN1_WIDTH = "RUN1_WIDTH";
        public const string RUN2_HEIGHT = "RUN2_HEIGHT";
        public const string RUN2_WIDTH = "RUN2_WIDTH";
        /// <summary>
        /// CAP_TYPE and the _CONNECTION_LENGTH keys below each store a value equal to their names.
        /// </summary>
        public const string CAP_TYPE = "CAP_TYPE";
        public const string MAIN_CONNECTION_LENGTH = "MAIN_CONNECTION_LENGTH";
        public const string RUN_CONNECTION_LENGTH = "RUN_CONNECTION_LENGTH";
        public const string BRANCH_CONNECTION_LENGTH = "BRANCH_CONNECTION_LENGTH";
        public const string BRANCH1_CONNECTION_LENGTH = "BRANCH1_CONNECTION_LENGTH";
        public const string BRANCH2_CONNECTION_LENGTH = "BRANCH2_CONNECTION_LENGTH";
        public const string RUN1_DIAMETER = "RUN1_DIAMETER";
        public const string RUN2_DIAMETER = "RUN2_DIAMETER";

        #endregion

        #region Various_Duct_Accessories

        // IJInformation group
        public const string CELL_SYMBOL = "CELL_SYMBOL";
        /// <summary>
        /// The CONNECTION_ keys here are distinct from CONNECTION_LOCATION, CONNECTION_SIDE,
        /// CONNECTION_OFFSET and CONNECTION_LENGTH declared later.
        /// </summary>
        public const string CONNECTION_DIAMETER = "CONNECTION_DIAMETER";
        public const string CONNECTION_PROFILE = "CONNECTION_PROFILE";
        public const string CONNECTION_TYPE = "CONNECTION_TYPE";
        public const string BLADE_ANGLE = "BLADE_ANGLE";
        public const string BLADE_AXIS_DISTANCE = "BLADE_AXIS_DISTANCE";
        public const string BLADE_DEPTH = "BLADE_DEPTH";
        public const string BLADE_ORIENTATION = "BLADE_ORIENTATION";
        public const string BLADE_THICKNESS = "BLADE_THICKNESS";
        public const string BLADE_WIDTH = "BLADE_WIDTH";
        public const string CONNECTION_DISTANCE_SIDE = "CONNECTION_DISTANCE_SIDE";
        public const string CONNECTION_DISTANCE_TOP = "CONNECTION_DISTANCE_TOP";
        public const string CONTROL_DEPTH = "CONTROL_DEPTH";
        public const string CONTROL_DRIVE = "CONTROL_DRIVE";
        public const string CONTROL_LENGTH = "CONTROL_LENGTH";
        public const string CONTROL_LOCATION = "CONTROL_LOCATION";
        public const string CONTROL_DISTANCE_FROM_MAIN_END = "CONTROL_DISTANCE_FROM_MAIN_END";
        public const string CONTROL_SIDE_OFFSET = "CONTROL_SIDE_OFFSET";
        public const string CONTROL_TOP_OFFSET = "CONTROL_TOP_OFFSET";
        public const string CONTROL_WIDTH = "CONTROL_WIDTH";
        /// <summary>
        /// NUMBER_OF_BLADES separates the words with underscores, unlike ELBOW_NUMBEROF_VANES in a
        /// later region.
        /// </summary>
        public const string NUMBER_OF_BLADES = "NUMBER_OF_BLADES";

        // Properties specific for Balancing Damper, Flow Multi-leaf Control Damper
        public const string BLADE_DIAMETER = "BLADE_DIAMETER";

        #endregion

        #region Damper_MitreRectangular
        /// <summary>
        /// OFFSET is a short, generic key distinct from OFFSET_X, OFFSET_Y and the many compound
        /// _OFFSET keys.
        /// </summary>
        public const string OFFSET = "OFFSET";

        #endregion

        #region Fire_Damper

        /// <summary>
        /// RADIUS1 to RADIUS4 are separate from RADIUS1_1 through RADIUS2_2 in the
        /// Transition_Change_Of_Direction region.
        /// </summary>
        public const string RADIUS1 = "RADIUS1";
        public const string RADIUS2 = "RADIUS2";
        public const string RADIUS3 = "RADIUS3";
        public const string RADIUS4 = "RADIUS4";

        #endregion

        #region MitredBend_Rectangular
        /// <summary>
        /// NUMBEROF is run together in both name and value, so NUMBER_OF_VANES would be a different
        /// key.
        /// </summary>
        public const string ELBOW_NUMBEROF_VANES = "ELBOW_NUMBEROF_VANES";
        public const string ELBOW_VANE_TYPES = "ELBOW_VANE_TYPES";
        public const string ELBOW_VANE_SIZES = "ELBOW_VANE_SIZES";
        public const string DUCT_HEIGHT = "DUCT_HEIGHT";
        public const string DUCT_WIDTH = "DUCT_WIDTH";
        public const string DUCT_DIAMETER = "DUCT_DIAMETER";

        #endregion

        #region FD_InlineRectangular
        public const string INLINE_LENGTH = "INLINE_LENGTH";
        #endregion

        #region FD_MitreRectangular
        public const string WIDTH_OFFSET = "WIDTH_OFFSET";
        #endregion

        #region Elbow_4Vane_Rectangular
        public const string CENTER_OFFSET = "CENTER_OFFSET";
        #endregion

        #region Olet_3Port_RadialBranchType1
        public const string MAIN_LENGTH = "MAIN_LENGTH";
        public const string RUN1_LENGTH = "RUN1_LENGTH";
        public const string RUN2_LENGTH = "RUN2_LENGTH";
        #endregion

        #region Taper_Rectangular
        /// <summary>
        /// TAPER_LENGTH, TAPER1_LENGTH, TAPER2_LENGTH, TAPER_LENGTH1, TAPER_LENGTH2,
        /// BRANCH1_TAPER_LENGTH and BRANCH2_TAPER_LENGTH are all distinct strings.
        /// </summary>
        public const string TAPER_LENGTH = "TAPER_LENGTH";
        #endregion

        #region Isolator
        public const string FRAME_DIAMETER = "FRAME_DIAMETER";
        public const string FRAME_WIDTH = "FRAME_WIDTH";
        /// <summary>
        /// MAXIMUM_ANGLE_LIMIT spells MAXIMUM in full, unlike MAX_ANGLE, so the two never collide.
        /// </summary>
        public const string MAXIMUM_ANGLE_LIMIT = "MAXIMUM_ANGLE_LIMIT";
        public const string SADDLE_LENGTH = "SADDLE_LENGTH";
        #endregion

        #region Transition_Change_Of_Direction
        public const string CONE_ANGLE = "CONE_ANGLE";
        public const string CONE1_ANGLE = "CONE1_ANGLE";
        public const string CONE2_ANGLE = "CONE2_ANGLE";
        /// <summary>
        /// The two-digit RADIUS keys place an underscore between the digits; for example, RADIUS1_2
        /// and RADIUS12 would be different keys.
        /// </summary>
        public const string RADIUS1_1 = "RADIUS1_1";
        public const string RADIUS1_2 = "RADIUS1_2";
        public const string RADIUS2_1 = "RADIUS2_1";
        public const string RADIUS2_2 = "RADIUS2_2";
        public const string MAIN_EXTENSION1 = "MAIN_EXTENSION1";
        public const string MAIN_EXTENSION2 = "MAIN_EXTENSION2";
        #endregion

        #region External_Cowl
        public const string COWL_DEPTH = "COWL_DEPTH";
        public const string COWL_WIDTH = "COWL_WIDTH";
        public const string COWL_LENGTH = "COWL_LENGTH";
        public const string COWL_SETTING = "COWL_SETTING";
        #endregion

        #region Transition_Rectangular
        public const string TRANSITION1 = "TRANSITION1";
        public const string TRANSITION2 = "TRANSITION2";
        /// <summary>
        /// THICKNESS is a generic key distinct from every compound _THICKNESS key.
        /// </summary>
        public const string THICKNESS = "THICKNESS";
        #endregion

        #region Wind_Rain_Louver

        public const string BAR_THICKNESS = "BAR_THICKNESS";
        public const string BAR_DIRECTION = "BAR_DIRECTION";
        /// <summary>
        /// NUMBER_OF_BARS, NUMBER_OF_HORIZONTAL_BARS and NUMBER_OF_VERTICAL_BARS are three keys,
        /// and none is computed from the others here.
        /// </summary>
        public const string NUMBER_OF_BARS = "NUMBER_OF_BARS";
        public const string NUMBER_OF_HORIZONTAL_BARS = "NUMBER_OF_HORIZONTAL_BARS";
        public const string NUMBER_OF_VERTICAL_BARS = "NUMBER_OF_VERTICAL_BARS";
        public const string OUTER_WIDTH = "OUTER_WIDTH";
        public const string OUTER_DEPTH = "OUTER_DEPTH";
        public const string CANT_HEIGHT = "CANT_HEIGHT";
        public const string RAISED_HEIGHT = "RAISED_HEIGHT";

        #endregion

        #region Parallel_Blade
        public const string PITCH_TYPE = "PITCH_TYPE";
        /// <summary>
        /// PITCH and PITCH_TYPE are separate keys; their values equal their names.
        /// </summary>
        public const string PITCH = "PITCH";
        public const string DAMPER_DIAMETER = "DAMPER_DIAMETER";
        public const string DAMPER_WIDTH = "DAMPER_WIDTH";
        public const string DAMPER_SPACE_DISTANCE = "DAMPER_SPACE_DISTANCE";
        public const string NUMBER_OF_DAMPERS = "NUMBER_OF_DAMPERS";
        #endregion

        #region Linear_Diffuser
        public const string HORIZONTAL_ANGLE = "HORIZONTAL_ANGLE";
        public const string HORIZONTAL_SPACING = "HORIZONTAL_SPACING";
        public const string VERTICAL_ANGLE = "VERTICAL_ANGLE";
        public const string VERTICAL_SPACING = "VERTICAL_SPACING";
        public const string NUMBER_OF_STRIPS = "NUMBER_OF_STRIPS";
        public const string STRIP_THICKNESS = "STRIP_THICKNESS";
        public const string NUMBER_OF_SLOTS = "NUMBER_OF_SLOTS";
        public const string SLOT_THICKNESS = "SLOT_THICKNESS";
        #endregion

        #region Manual_Reset_Diffusers
        /// <summary>
        /// INNER_DIAMETER is not the same key as INSIDE_DIAMETER.
        /// </summary>
        public const string INNER_DIAMETER = "INNER_DIAMETER";
        #endregion

        #region RectangularTee_WithLengths
        public const string RUN1_OFFSET = "RUN1_OFFSET";
        public const string RUN2_OFFSET = "RUN2_OFFSET";
        #endregion

        #region Saddle_Reducer
        public const string SADDLE1_LENGTH = "SADDLE1_LENGTH";
        public const string SADDLE2_LENGTH = "SADDLE2_LENGTH";
        public const string TAPER1_LENGTH = "TAPER1_LENGTH";
        public const string TAPER2_LENGTH = "TAPER2_LENGTH";
        /// <summary>
        /// TAPER_LENGTH1 and TAPER_LENGTH2 sit alongside TAPER1_LENGTH and TAPER2_LENGTH in the
        /// same region. The digit position is part of each key, so the four are distinct.
        /// </summary>
        public const string TAPER_LENGTH1 = "TAPER_LENGTH1";
        public const string TAPER_LENGTH2 = "TAPER_LENGTH2";
        #endregion

        #region Box_For_Face_Bypass
        public const string BOX_BORDER = "BOX_BORDER";
        public const string BOX_DEPTH = "BOX_DEPTH";
        public const string BOX_TOPBORDER = "BOX_TOPBORDER";
        public const string BOX_TOPDEPTH = "BOX_TOPDEPTH";
        public const string BOX_TOPWIDTH = "BOX_TOPWIDTH";
        /// <summary>
        /// BOX_TOPBORDER, BOX_TOPDEPTH and BOX_TOPWIDTH join TOP to the next word without an
        /// underscore, and their values keep that spelling.
        /// </summary>
        public const string BOX_WIDTH = "BOX_WIDTH";
        #endregion

        #region Cased_Heater
        public const string CONNECTION_LOCATION = "CONNECTION_LOCATION";
        public const string GRILLE_DEPTH = "GRILLE_DEPTH";
        public const string GRILLE_THICKNESS = "GRILLE_THICKNESS";
        public const string GRILLE_TYPE = "GRILLE_TYPE";
        public const string GRILLE_WIDTH = "GRILLE_WIDTH";
        #endregion

        #region Exhaust_Fan
        public const string NOISE_EMISSION = "NOISE_EMISSION";
        #endregion

        #region n_

        /// <summary>
        /// The short heading of this region has no effect on the keys it groups; each value equals
        /// its name.
        /// </summary>
        public const string THROW_DISTANCE = "THROW_DISTANCE";
        public const string BODY_CONE_DIAMETER = "BODY_CONE_DIAMETER";
        public const string BODY_CONE_TOP_DIAMETER = "BODY_CONE_TOP_DIAMETER";
        public const string GRILLE_DIAMETER = "GRILLE_DIAMETER";
        public const string BODY_CONE_HEIGHT = "BODY_CONE_HEIGHT";
        public const string THROW_PATTERN = "THROW_PATTERN";
        public const string FACE_DIAMETER = "FACE_DIAMETER";

        #endregion

        #region NEW ADDED PROPERTIES

        #region Reheat_Coil_1
        public const string COMPONENT_SHAPE = "COMPONENT_SHAPE";
        public const string CONTROL_HEIGHT = "CONTROL_HEIGHT";
        /// <summary>
        /// COIL_OD keeps the abbreviation OD in its value.
        /// </summary>
        public const string COIL_OD = "COIL_OD";
        #endregion

        #region Reheat_Coil_2
        public const string COIL_OFFSET = "COIL_OFFSET";
        #endregion

        #region Reheat_Coil_3
        public const string COIL_CONNECTION_OFFSET = "COIL_CONNECTION_OFFSET";
        #endregion

        #region Reheat_Coil_4
        public const string COIL_TYPE = "COIL_TYPE";
        #endregion

        #region Reheat_Coil_5
        public const string COIL_CONNECTION_SIDE = "COIL_CONNECTION_SIDE";
        #endregion

        #region Impulse_Equalizer
        /// <summary>
        /// INLET2_DIAMETER and INLET_DIAMETER, declared after the HVAC_Reducer region, are separate
        /// keys.
        /// </summary>
        public const string INLET2_DIAMETER = "INLET2_DIAMETER";
        public const string INLET_OFFSET = "INLET_OFFSET";
        public const string INLET_SIDE_DISTANCE = "INLET_SIDE_DISTANCE";
        public const string INLET_BOTTOM_DISTANCE = "INLET_BOTTOM_DISTANCE";
        #endregion

        #region Induction_Unit
        public const string INDUCTION_DEPTH = "INDUCTION_DEPTH";
        public const string INDUCTION_WIDTH = "INDUCTION_WIDTH";
        public const string INDUCTION_LENGTH = "INDUCTION_LENGTH";
        public const string INDUCTION_BOTTOM_DISTANCE = "INDUCTION_BOTTOM_DISTANCE";
        public const string INDUCTION_SIDE_DISTANCE = "INDUCTION_SIDE_DISTANCE";
        #endregion

        #region Liquid_Injector
        public const string OUTLET_SIDE_DISTANCE = "OUTLET_SIDE_DISTANCE";
        public const string OUTLET_BOTTOM_DISTANCE = "OUTLET_BOTTOM_DISTANCE";
        #endregion

        #region Man_On_Man
        public const string CONTROL_CONNECTION_SIDE = "CONTROL_CONNECTION_SIDE";
        #endregion

        #region Pop_Riveted
        public const string CENTER_TO_TOP_DISTANCE = "CENTER_TO_TOP_DISTANCE";
        public const string SADDLE_SIZE = "SADDLE_SIZE";
        #endregion

        #region Ridge_Vent
        public const string RIDGE_DISTANCE = "RIDGE_DISTANCE";
        #endregion

        #region Rise_Run
        /// <summary>
        /// RISE and RUN are bare single-word keys distinct from RUN_ and RISE_ prefixed keys.
        /// </summary>
        public const string RISE = "RISE";
        public const string RUN = "RUN";
        #endregion

        #region SWO_Rectangular_Tee_Horizontal
        public const string IGNORE_FASTENERS = "IGNORE_FASTENERS";
        #endregion
        /// <summary>
        /// CREATE_TIMESTAMP sits outside any region and is distinct from CreateTime in the
        /// Transition region, which uses mixed case.
        /// </summary>
        public const string CREATE_TIMESTAMP = "CREATE_TIMESTAMP";

        #region Sanitary - New equipment related properties 

        public const string OUTSIDE_DIAMETER_OF_SOCKET_END = "OUTSIDE_DIAMETER_OF_SOCKET_END";
        public const string OUTSIDE_DIAMETER_OF_THREADED_SOCKET_END = "OUTSIDE_DIAMETER_OF_THREADED_SOCKET_END";
        public const string EXTERNAL_THREAD_MAJOR_DIAMETER = "EXTERNAL_THREAD_MAJOR_DIAMETER";
        public const string SOCKET_DEPTH = "SOCKET_DEPTH";
        public const string THREADED_LENGTH = "THREADED_LENGTH";
                #endregion
        /// <summary>
        /// The CLAMPED_END_ keys follow the close of the Sanitary region, so they are outside it.
        /// Region placement changes nothing about their values.
        /// </summary>
        public const string CLAMPED_END_WIDTH = "CLAMPED_END_WIDTH";
        public const string CLAMPED_END_DIAMETER = "CLAMPED_END_DIAMETER";

        #region Common property related to common catalog parts, used depending on the rectangularity of the component

        // Common properties related to all the components(rectangular / circular)
        public const string ORIGIN_X = "ORIGIN_X";
        /// <summary>
        /// Origin, direction and orientation are each split into X, Y and Z keys, so a full
        /// placement needs nine values.
        /// </summary>
        public const string ORIGIN_Y = "ORIGIN_Y";
        public const string ORIGIN_Z = "ORIGIN_Z";
        public const string DIRECTION_X = "DIRECTION_X";
        public const string DIRECTION_Y = "DIRECTION_Y";
        public const string DIRECTION_Z = "DIRECTION_Z";
        public const string ORIENTATION_X = "ORIENTATION_X";
        public const string ORIENTATION_Y = "ORIENTATION_Y";
        public const string ORIENTATION_Z = "ORIENTATION_Z";
        public const string BOTTOM_OFFSET = "BOTTOM_OFFSET";
        public const string TOP_OFFSET = "TOP_OFFSET";
        public const string BRANCH_AXIS = "BRANCH_AXIS";
        /// <summary>
        /// BRANCH_AXIS and BRANCH_TYPE are separate from BRANCH_CODE in the StabInConnection
        /// region.
        /// </summary>
        public const string BRANCH_TYPE = "BRANCH_TYPE";

        #endregion

        #region  HVAC_Reducer
        public const string BRANCH1_TAPER_LENGTH = "BRANCH1_TAPER_LENGTH";
        public const string BRANCH2_TAPER_LENGTH = "BRANCH2_TAPER_LENGTH";
        #endregion

        /// <summary>
        /// The keys from here to SPEC_FORMULA are declared outside any region and are still
        /// ordinary members of the class.
        /// </summary>
        public const string INLET_LENGTH = "INLET_LENGTH";
        public const string INLET_DIAMETER = "INLET_DIAMETER";
        public const string INLET_CONNECTION_SIDE = "INLET_CONNECTION_SIDE";
        public const string DRAIN_LENGTH = "DRAIN_LENGTH";
        public const string DRAIN_DIAMETER = "DRAIN_DIAMETER";
        /// <summary>
        /// WALL_THICKNESS is a separate key from THICKNESS and SHELL_THICKNESS.
        /// </summary>
        public const string WALL_THICKNESS = "WALL_THICKNESS";
        public const string COMPONENT_TYPE = "COMPONENT_TYPE";
        public const string CONNECTION_SIDE = "CONNECTION_SIDE";
        public const string CONNECTION_OFFSET = "CONNECTION_OFFSET";
        public const string OUTLET_DIAMETER = "OUTLET_DIAMETER";
        public const string OUTLET_LENGTH = "OUTLET_LENGTH";
        public const string TRANSITION_TYPE = "TRANSITION_TYPE";
        public const string SPEC_FORMULA = "SPEC_FORMULA";

        #region Nozzle Related Properties
        /// <summary>
        /// END_PREPARATION_SIZE and END_PREPARATION_LENGTH extend END_PREPARATION but are stored
        /// under their own keys.
        /// </summary>
        public const string END_PREPARATION_SIZE = "END_PREPARATION_SIZE";
        public const string END_PREPARATION_LENGTH = "END_PREPARATION_LENGTH";
        #endregion

        #region Motorized Axial Fan
        public const string FAN_LENGTH = "FAN_LENGTH";
        public const string MOTOR_HOUSING_WIDTH = "MOTOR_HOUSING_WIDTH";
        public const string MOTOR_HOUSING_DEPTH = "MOTOR_HOUSING_DEPTH";
        public const string MOTOR_HOUSING_LENGTH = "MOTOR_HOUSING_LENGTH";
        /// <summary>
        /// TYPE_OF_DRIVE is distinct from CONTROL_DRIVE in the duct accessory keys.
        /// </summary>
        public const string TYPE_OF_DRIVE = "TYPE_OF_DRIVE";
        #endregion

        #region Plenum (HVAC)
        public const string BASE_BODY_WIDTH = "BASE_BODY_WIDTH";
        public const string BASE_BODY_DEPTH = "BASE_BODY_DEPTH";
        public const string BASE_BODY_HEIGHT = "BASE_BODY_HEIGHT";
        public const string SWEEP_BODY_DEPTH = "SWEEP_BODY_DEPTH";
        public const string SWEEP_BODY_HEIGHT = "SWEEP_BODY_HEIGHT";
        public const string INLET_HEIGHT = "INLET_HEIGHT";
        /// <summary>
        /// DOOR_STATUS is a separate key from DESIGN_STATUS and NOZMGR_STATUS.
        /// </summary>
        public const string DOOR_STATUS = "DOOR_STATUS";

        #endregion

        #region VarioBlade
        public const string GATE_DIAMETER = "GATE_DIAMETER";
        public const string HOLDER_HEIGHT = "HOLDER_HEIGHT";
        public const string BLADE_HEIGHT = "BLADE_HEIGHT";
        public const string BLADE_DISTANCE = "BLADE_DISTANCE";
        public const string GATE_LENGTH = "GATE_LENGTH";
        public const string HOLDER_WIDTH = "HOLDER_WIDTH";
        public const string SCREW_POSITION_LENGTH = "SCREW_POSITION_LENGTH";

        #endregion

        #region Square Elbow cut-off type

        /// <summary>
        /// CUT_OFF_TYPE uses underscores between each word in both name and value.
        /// </summary>
        public const string CUT_OFF_TYPE = "CUT_OFF_TYPE";

        #endregion

        #region Narimet Wall Plates
        public const string TOTAL_WIDTH = "TOTAL_WIDTH";
        #endregion

        #region FabricDuctStraight (Fabric Duct)
        /// <summary>
        /// EQUIVALENT_DIAMETER and OUTSIDE_SURFACE_AREA each store a value equal to their names.
        /// </summary>
        public const string EQUIVALENT_DIAMETER = "EQUIVALENT_DIAMETER";
        public const string OUTSIDE_SURFACE_AREA = "OUTSIDE_SURFACE_AREA";
        #endregion

        /// <summary>
        /// OVAL_ROUND_WYE_TYPE and OVAL_WYE_TYPE are two distinct keys.
        /// </summary>
        public const string OVAL_ROUND_WYE_TYPE = "OVAL_ROUND_WYE_TYPE";
        public const string OVAL_WYE_TYPE = "OVAL_WYE_TYPE";

        public const string BOWL_DEPTH = "BOWL_DEPTH";
        
        public const string JOINT_NAME = "JOINT_NAME";
        /// <summary>
        /// END_PREPARATION_1 and END_PREPARATION_2 differ from the base END_PREPARATION key only by
        /// the suffix.
        /// </summary>
        public const string END_PREPARATION_1 = "END_PREPARATION_1";
        public const string END_PREPARATION_2 = "END_PREPARATION_2";
        /// <summary>
        /// MATCH_PROPERTY is a key like any other here; this class does not define what it matches.
        /// </summary>
        public const string MATCH_PROPERTY = "MATCH_PROPERTY";

        #region Y Pattern Tee
        public const string X_OFFSET = "X_OFFSET";
        public const string CROTCH_LENGTH = "CROTCH_LENGTH";
        #endregion

        #region STRAINER PROPERTIES

        // Strainer Body Properties
        public const string BODYTYPE = "BODYTYPE";

        // Accessories
        public const string CLEANING_SIDE = "CLEANING_SIDE";
        /// <summary>
        /// FAN_BOX_LENGTH, declared among the strainer accessories, pairs by name with
        /// FAN_BOX_WIDTH in the Fan_Compressor region but is a separate key.
        /// </summary>
        public const string FAN_BOX_LENGTH = "FAN_BOX_LENGTH";

        // Strainer E-WIDTH and E-HEIGHT
        public const string E_WIDTH = "E_WIDTH";
        /// <summary>
        /// E_WIDTH and E_HEIGHT keep the single-letter prefix in their values.
        /// </summary>
        public const string E_HEIGHT = "E_HEIGHT";

        // Tap Types
        public const string TAPTYPE = "TAPTYPE";

        #endregion

        #region Transition
        /// <summary>
        /// These four keys use mixed-case values that match their names exactly. An ordinal
        /// comparison against an all-capitals spelling would not match.
        /// </summary>
        public const string CreatedBy = "CreatedBy";
        public const string CreateTime = "CreateTime";
        public const string ModifiedBy = "ModifiedBy";
        public const string ModifyTime = "ModifyTime";
        #endregion

        public const string TEXT = "TEXT";

        /// <summary>
        /// DIMENSIONED_NOTE and TEXT store values equal to their names.
        /// </summary>
        public const string DIMENSIONED_NOTE = "DIMENSIONED_NOTE";
        #region STRAINER CONSTANTS

        // Body Gauge
        public const string GAUGE_DIAMETER = "GAUGE_DIAMETER";
        #endregion

        public const string CONNECTION_LENGTH = "CONNECTION_LENGTH";

        /// <summary>
        /// FACE_TO_CENTER_MAIN, FACE_TO_CENTER_RUN and FACE_TO_CENTER_BRANCH form a parallel set of
        /// three keys.
        /// </summary>
        public const string FACE_TO_CENTER_MAIN = "FACE_TO_CENTER_MAIN";
        public const string FACE_TO_CENTER_RUN = "FACE_TO_CENTER_RUN";
        public const string FACE_TO_CENTER_BRANCH = "FACE_TO_CENTER_BRANCH";
        public const string MITER_CUTS = "MITER_CUTS";
        public const string LENGTH_AFTER_BEND = "LENGTH_AFTER_BEND";

        public const string STYLE = "STYLE";
        /// <summary>
        /// The two RETURN_ELBOW_ keys are long but exact. Any truncation or reordering of the words
        /// produces a different key.
        /// </summary>
        public const string RETURN_ELBOW_CENTER_TO_CENTER_LENGTH_DESIGN = "RETURN_ELBOW_CENTER_TO_CENTER_LENGTH_DESIGN";
        public const string RETURN_ELBOW_BACK_TO_END_FACE_LENGTH_DESIGN = "RETURN_ELBOW_BACK_TO_END_FACE_LENGTH_DESIGN";

        public const string PLACEMENT_TYPE = "PLACEMENT_TYPE";
        /// <summary>
        /// GAUGE_DIA and GAUGE_DIAMETER in the strainer constants above are two distinct keys.
        /// </summary>
        public const string GAUGE_DIA = "GAUGE_DIA";

        public const string RUN_ANGLE = "RUN_ANGLE";
        #endregion

        #region Flow_Meter_Annubar

        public const string COIL_HOUSING_HEIGHT = "COIL_HOUSING_HEIGHT";

        #endregion

        #region Lined_Ball_Valve

        /// <summary>
        /// NOMINAL_DIAMETER_BRANCH_END is separate from NOMINAL_DIAMETER_BRANCH; the _END suffix is
        /// part of the stored string.
        /// </summary>
        public const string NOMINAL_DIAMETER_BRANCH_END = "NOMINAL_DIAMETER_BRANCH_END";
        public const string SOCKET_DEPTH_BRANCH_END = "SOCKET_DEPTH_BRANCH_END";
        public const string DESIGN_PORT_OFFSET_RUN_END = "DESIGN_PORT_OFFSET_RUN_END";

        #endregion

        #region Flangeless_Expansion_Joint

        public const string FLATS = "FLATS";

        #endregion

        #region Pipe_Support_1

        public const string PLATE_WIDTH = "PLATE_WIDTH";
        public const string PLATE_LENGTH = "PLATE_LENGTH";

        #endregion

        #region Slip_On_Ring_Plate

        /// <summary>
        /// Six keys describe two labelled points, three coordinates each, with values equal to
        /// their names.
        /// </summary>
        public const string P1_X = "P1_X";
        public const string P1_Y = "P1_Y";
        public const string P1_Z = "P1_Z";
        public const string P2_X = "P2_X";
        public const string P2_Y = "P2_Y";
        public const string P2_Z = "P2_Z";
        /// <summary>
        /// OUTSIDE_DIAMETER_OF_HUB joins the other OUTSIDE_DIAMETER_OF_ keys as a separate entry.
        /// </summary>
        public const string OUTSIDE_DIAMETER_OF_HUB = "OUTSIDE_DIAMETER_OF_HUB";

        #endregion

        #region Tap_End

        public const string STUB_OUTSIDE_DIAMETER = "STUB_OUTSIDE_DIAMETER";
        public const string STUB_THICKNESS = "STUB_THICKNESS";

        #endregion

        #region Tap_End_Pipe_Plate

        /// <summary>
        /// The value is spelled exactly as the constant's name, abbreviations included.
        /// </summary>
        public const string PLATE_THKNS_PLUS_PIPEOD = "PLATE_THKNS_PLUS_PIPEOD";

        #endregion

        #region Viewport

        public const string VIEWPORT_DIAMETER = "VIEWPORT_DIAMETER";
        public const string VIEWPORT_LENGTH = "VIEWPORT_LENGTH";

        #endregion

        #region AcousticFlowMeter

        /// <summary>
        /// The abbreviations LEN, OD and DIAM stay as written in the values; for example,
        /// CONN_PORT_DIAM is not the same key as a form ending in DIAMETER.
        /// </summary>
        public const string ATTACH_ROD_LEN = "ATTACH_ROD_LEN";
        public const string ATTACH_ROD_OD = "ATTACH_ROD_OD";
        public const string METER_LENGTH = "METER_LENGTH";
        public const string METER_WIDTH = "METER_WIDTH";
        public const string METER_HEIGHT = "METER_HEIGHT";
        public const string CONN_PORT_DIAM = "CONN_PORT_DIAM";
        public const string CONN_PORT_LEN = "CONN_PORT_LEN";
        #endregion

        #region Flowmeter

        /// <summary>
        /// COIL_HOUSING_LENGTH and COIL_HOUSING_WIDTH complete the COIL_HOUSING_HEIGHT key declared
        /// in an earlier region.
        /// </summary>
        public const string COIL_HOUSING_LENGTH = "COIL_HOUSING_LENGTH";
        public const string COIL_HOUSING_WIDTH = "COIL_HOUSING_WIDTH";

        #endregion

        #region TriangularMountedStraightLouver

        /// <summary>
        /// Reference point coordinates are stored as three separate keys, following the same X, Y
        /// and Z pattern as the other point keys.
        /// </summary>
        public const string REFERENCE_POINT_X = "REFERENCE_POINT_X";
        public const string REFERENCE_POINT_Y = "REFERENCE_POINT_Y";
        public const string REFERENCE_POINT_Z = "REFERENCE_POINT_Z";

        #endregion

        #region OPM IDL Property Names

        #region AC_Heat_Exchanger_Fan

        /// <summary>
        /// The nested regions from here to Handwheel_for_Gate_Valve group keys only for folding;
        /// every member is still a public const of this one class.
        /// </summary>
        public const string FAN_DIAMETER = "FAN_DIAMETER";
        public const string DISTANCE_BETWEEN_REFRIG_IN_OUT = "DISTANCE_BETWEEN_REFRIG_IN_OUT";
        public const string DISTANCE_REFRIG_OUT_FROM_LOWER = "DISTANCE_REFRIG_OUT_FROM_LOWER";
        public const string SPACE_BETWEEN_IN_TO_IN_PORTS = "SPACE_BETWEEN_IN_TO_IN_PORTS";
        public const string REFRIG_PORT_DIAMETER = "REFRIG_PORT_DIAMETER";
        public const string CONDENSER_DEPTH = "CONDENSER_DEPTH";
        public const string CONDENSER_WIDTH = "CONDENSER_WIDTH";
        public const string CONDENSER_HEIGHT = "CONDENSER_HEIGHT";
        public const string OVERFLOW_DIAMETER = "OVERFLOW_DIAMETER";
        public const string MAKE_UP_DIAMETER = "MAKE_UP_DIAMETER";
        /// <summary>
        /// PAIR_OF_REFRIG_PORTS keeps the REFRIG abbreviation in its value, matching the other
        /// REFRIG_ keys in this region.
        /// </summary>
        public const string PAIR_OF_REFRIG_PORTS = "PAIR_OF_REFRIG_PORTS";

        #endregion

        #region Condenser

        public const string LOWER_CONDENSER_HEIGHT = "LOWER_CONDENSER_HEIGHT";
        public const string UPPER_CONDENSER_HEIGHT = "UPPER_CONDENSER_HEIGHT";
        public const string OVERFLOW_HEIGHT = "OVERFLOW_HEIGHT";
        /// <summary>
        /// NUMBER_OF_FANS follows the underscored NUMBER_OF_ pattern.
        /// </summary>
        public const string NUMBER_OF_FANS = "NUMBER_OF_FANS";
        public const string PORT_SIDE = "PORT_SIDE";

        #endregion

        #region Evaporative_Cooler_Fan

        public const string SCRUBBER_DIAMETER = "SCRUBBER_DIAMETER";
        public const string SCRUBBER_HEIGHT = "SCRUBBER_HEIGHT";
        public const string RAINHOOD_DIAMETER = "RAINHOOD_DIAMETER";
        public const string MOTOR_BODY_DIAMETER = "MOTOR_BODY_DIAMETER";
        public const string MOTOR_BODY_HEIGHT = "MOTOR_BODY_HEIGHT";
        public const string AIR_OUTLET_DIAMETER = "AIR_OUTLET_DIAMETER";
        public const string AIR_OUTLET_LENGTH = "AIR_OUTLET_LENGTH";
        public const string AIR_INLET_DIAMETER = "AIR_INLET_DIAMETER";
        public const string AIR_INLET_LENGTH = "AIR_INLET_LENGTH";
        public const string RAINHOOD_HEIGHT = "RAINHOOD_HEIGHT";
        /// <summary>
        /// TOTAL_LENGTH is distinct from TOTAL_LENGTH_WITH_BASE, OVERALL_LENGTH and LENGTH.
        /// </summary>
        public const string TOTAL_LENGTH = "TOTAL_LENGTH";
        public const string MOTOR_BODY_WIDTH = "MOTOR_BODY_WIDTH";
        public const string PROPELLER_SPACE_LENGTH = "PROPELLER_SPACE_LENGTH";

        #endregion

        #region Evaporative_Condenser

        /// <summary>
        /// TOP_CYL_DIAMETER uses CYL, so it does not match TOP_CYLINDER_DIAMETER in the
        /// Various_Equipment region.
        /// </summary>
        public const string TOP_CYL_DIAMETER = "TOP_CYL_DIAMETER";
        public const string TOTAL_LENGTH_WITH_BASE = "TOTAL_LENGTH_WITH_BASE";

        #endregion

        #region Fan_Compressor 

        public const string MOTOR_CASE_DIAMETER = "MOTOR_CASE_DIAMETER";
        public const string FAN_WIDTH = "FAN_WIDTH";
        public const string FAN_DEPTH = "FAN_DEPTH";
        public const string RUN_SIDE = "RUN_SIDE";
        public const string FAN_BOX_WIDTH = "FAN_BOX_WIDTH";
        public const string FAN_ANGLE = "FAN_ANGLE";
        /// <summary>
        /// RADIUS_D is a single key whose value equals its name.
        /// </summary>
        public const string RADIUS_D = "RADIUS_D";

        #endregion

        #region Flowmeter_Stand_Type

        public const string STAND_LENGTH = "STAND_LENGTH";
        public const string SET_BACK = "SET_BACK";

        #endregion

        #region GateValveClosedForEquipmentCoding

        public const string NOMINAL_HANDLE_WIDTH = "NOMINAL_HANDLE_WIDTH";
        public const string UNION_RING_WIDTH = "UNION_RING_WIDTH";
        public const string UNION_RING_LIP_WIDTH = "UNION_RING_LIP_WIDTH";
        public const string UNION_RING_DIAMETER = "UNION_RING_DIAMETER";
        /// <summary>
        /// VALVE_BODY_LENGTH and the HANDWHEEL_ keys store values equal to their names.
        /// </summary>
        public const string VALVE_BODY_LENGTH = "VALVE_BODY_LENGTH";
        public const string HANDWHEEL_DIAMETER = "HANDWHEEL_DIAMETER";
        public const string HANDWHEEL_LENGTH = "HANDWHEEL_LENGTH";

        #endregion

        #region GateValveWithClosedHandwheelsAndHandlesForEquipmentCoding

        public const string BAR_LENGTH = "BAR_LENGTH";
        public const string HANDLE_LENGTH = "HANDLE_LENGTH";
        public const string CUBE_LENGTH = "CUBE_LENGTH";
        public const string CUBE_THICKNESS = "CUBE_THICKNESS";
        public const string CUBE_WIDTH = "CUBE_WIDTH";
        /// <summary>
        /// Only X and Y offsets are declared here; no OFFSET_Z constant exists in this class.
        /// </summary>
        public const string OFFSET_X = "OFFSET_X";
        public const string OFFSET_Y = "OFFSET_Y";
        public const string HANDLE_THICKNESS = "HANDLE_THICKNESS";
        public const string HANDLE_OFFSET = "HANDLE_OFFSET";

        #endregion

        #region GateValveWithClosedHandwheelsAndHandles

        public const string TOP_BOX_LENGTH = "TOP_BOX_LENGTH";

        #endregion

        #region GateValve_Pneumatic

        public const string DISTANCE_TO_PLATE = "DISTANCE_TO_PLATE";
        /// <summary>
        /// HALF_LEN_OF_PLATE keeps the LEN abbreviation in its value.
        /// </summary>
        public const string HALF_LEN_OF_PLATE = "HALF_LEN_OF_PLATE";   
        public const string DISTANCE_TO_ACTUATOR = "DISTANCE_TO_ACTUATOR";
        public const string DISTANCE1_FROM_CYLINDER = "DISTANCE1_FROM_CYLINDER";
        public const string DISTANCE2_FROM_CYLINDER = "DISTANCE2_FROM_CYLINDER";
        public const string VALVE_ATTACHMENT_DIAMETER = "VALVE_ATTACHMENT_DIAMETER";
        public const string TOTAL_DIAMETER = "TOTAL_DIAMETER";

        #endregion

        #region Gusset_Plates

        /// <summary>
        /// Support point coordinates follow the X, Y and Z triple pattern used by the other point
        /// keys.
        /// </summary>
        public const string SUPPORT_POINT_X = "SUPPORT_POINT_X";
        public const string SUPPORT_POINT_Y = "SUPPORT_POINT_Y";
        public const string SUPPORT_POINT_Z = "SUPPORT_POINT_Z";

        #endregion

        #region Handwheel_for_Gate_Valve

        public const string HUB_WIDTH = "HUB_WIDTH";
        public const string HUB_DEPTH = "HUB_DEPTH";
        /// <summary>
        /// FLAT_LENGTH is separate from FLATS in the Flangeless_Expansion_Joint region.
        /// </summary>
        public const string FLAT_LENGTH = "FLAT_LENGTH";

        #endregion

        #endregion

        #region To be excluded SG Tool Generated Properties etc.

        /// <summary>
        /// Both the name and the value break the all-capitals pattern used by most of the class:
        /// the name is Pascal case, and the value is the mixed-case GroupNames, which shares no
        /// text with the name's prefix.
        /// </summary>
        public const string OPSEGroupNamesPropertyName = "GroupNames";
        #endregion

        #endregion
    }
}
