/*
 * Central names for equipment components: tolerances below which a thickness, length or angle is
 * ignored, the property-name strings that equipment classes pass to BaseEquipment's
 * GetPropertyAs... and SetPropertyAs... helpers, the text values a head, roof, foundation or leg
 * type can take, an unimplemented-operation message and an axis enumeration. ThicknessTolerance is
 * the value Cylindrical and DoublePipeHeatExchanger compare against to skip near-zero geometry and
 * insulation. Several names in different groups hold the same string, so they read the same
 * property of an instance.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public partial class Constants
    {
        /// <summary>
        /// A distance that is considered small enough to be insignificant, in UORs
        /// </summary>
        public const double ThicknessTolerance = 1e-4;
        /// <summary>
        /// A distance that is considered small enough to be insignificant, in UORs
        /// </summary>
        public const double LengthTolerance = 1e-3;
        /// <summary>
        /// An angle that is considered small enough to be insignificant, in radians
        /// </summary>
        public const double AngleTolerance = 1e-3;

        // parameters that are common to all equipment objects
        public const string AllEquipment_InsulationThickness = "EQUIPMENT_INSULATION_THICKNESS";

        // parameters to define vessels
        public const string AllVessel_HeadType = "HEAD_TYPE";
        // defines for head Types
        public const string HeadType_None = "None";
        public const string HeadType_Hemispherical = "Hemispherical";
        public const string HeadType_SemiElliptical = "Semi-elliptical";
        /// <summary>
        /// HeadType_Cone and RoofType_Cone hold the same text, as do HeadType_None and
        /// FoundationType_None, so a string comparison against one also matches the other; which
        /// group a value belongs to comes only from the property it was read from.
        /// </summary>
        public const string HeadType_Cone = "Cone";

        // defines for roofType
        public const string RoofType_Cone = "Cone";
        public const string RoofType_Dome = "Dome";
        public const string RoofType_Flat = "Flat";
        public const string RoofType_InternalFloat = "Internal float";
        public const string RoofType_ExternalFloat = "External float";

        // defines for foundationType
        public const string FoundationType_None = "None";
        public const string FoundationType_Round = "Round";
        public const string FoundationType_Square = "Square";
        public const string FoundationType_Hexagonal = "Hexagonal";
        public const string FoundationType_Octagonal = "Octagonal";

        public const string LegType_Rectangular = "Rectangular";
        public const string LegType_Round = "Round";
        public const string LegType_Angle = "Angle";
        public const string LegType_SemiCirclular = "Semi-circular";

        // used for skid style pump
        public const string SkidPump_PumpDiameter = "PUMP_DIAMETER";
        /// <summary>
        /// Each of these is a property name, not a value. When passed to GetPropertyAsDouble, a
        /// name the instance lacks gives 0.0 (GetPropertyAsInt gives 0 and GetPropertyAsString an
        /// empty string), plus an error message naming it if reportMissing is true. A misspelt key
        /// therefore shows up as zero geometry rather than an exception.
        /// </summary>
        public const string SkidPump_PumpLength = "PUMP_LENGTH";
        public const string SkidPump_MotorDiameter = "MOTOR_DIAMETER";
        public const string SkidPump_MotorLength = "MOTOR_LENGTH";
        public const string SkidPump_DriverDiameter = "DRIVER_DIAMETER";
        public const string SkidPump_DriverLength = "DRIVER_LENGTH";
        public const string SkidPump_DriverCoverDiameter = "DRIVER_COVER_DIAMETER";
        public const string SkidPump_DriverCoverLength = "DRIVER_COVER_LENGTH";
        public const string SkidPump_DriverClToBase = "DRIVER_CL_TO_BASE";
        public const string SkidPump_MotorClToBaseEdge = "MOTOR_CL_TO_BASE_EDGE";
        public const string SkidPump_BaseLength = "BASE_LENGTH";
        public const string SkidPump_BaseSideToDriverCl = "BASE_SIDE_TO_DRIVER_CL";
        public const string SkidPump_BaseOtherSideToDriverCl = "BASE_OTHER_SIDE_TO_DRIVER_CL";
        public const string SkidPump_BaseThickness = "BASE_THICKNESS";
        public const string SkidPump_SuctionDirection = "SUCTION_DIRECTION";
        public const string SkidPump_SuctionLength = "SUCTION_LENGTH";
        public const string SkidPump_SuctionLengthPosition = "SUCTION_LENGTH_POSITION";
        public const string SkidPump_SuctionWidthPosition = "SUCTION_WIDTH_POSITION";
        public const string SkidPump_SuctionHeightPosition = "SUCTION_HEIGHT_POSITION";
        public const string SkidPump_DischargeDirection = "DISCHARGE_DIRECTION";
        public const string SkidPump_DischargeLength = "DISCHARGE_LENGTH";
        public const string SkidPump_DischargeLengthPosition = "DISCHARGE_LENGTH_POSITION";
        public const string SkidPump_DischargeWidthPosition = "DISCHARGE_WIDTH_POSITION";
        public const string SkidPump_DischargeHeightPosition = "DISCHARGE_HEIGHT_POSITION";

        // used for vertical tank
        public const string VerticalTank_HeadDiameter = "HEAD_DIAMETER";
        /// <summary>
        /// VerticalTank_HeadLength and VInlineTank_HeadLength both read HEAD_TAN_TAN, and the head
        /// diameter, body diameter and transition length keys of the two tank groups are equal too,
        /// so one instance answers either set of names.
        /// </summary>
        public const string VerticalTank_HeadLength = "HEAD_TAN_TAN";
        public const string VerticalTank_BodyDiameter = "BODY_DIAMETER";
        public const string VerticalTank_TransitionLength = "TRANSITION_LENGTH";
        public const string VerticalTank_BodyLengthAboveCl = "BODY_LENGTH";
        /// <summary>
        /// VerticalTank_BodyLengthBelowCl reads the same DISCHARGE_CL_TO_BODY_BASE property as
        /// VInlineTank_DischargeClAboveBody; only the string decides which property is read, not
        /// the constant's name.
        /// </summary>
        public const string VerticalTank_BodyLengthBelowCl = "DISCHARGE_CL_TO_BODY_BASE";
        public const string VerticalTank_LowerShellLength = "LOWER_SHELL_LENGTH";
        public const string VerticalTank_LowerShellDiameter = "LOWER_SHELL_DIAMETER";

        // used for vertical inline tank
        public const string VInlineTank_HeadDiameter = "HEAD_DIAMETER";
        public const string VInlineTank_HeadHeight = "HEAD_HEIGHT";
        public const string VInlineTank_HeadLength = "HEAD_TAN_TAN";
        public const string VInlineTank_BodyDiameter = "BODY_DIAMETER";
        public const string VInlineTank_TransitionLength = "TRANSITION_LENGTH";
        public const string VInlineTank_BodyLength = "BODY_LENGTH";
        public const string VInlineTank_SuctionLength = "SUCTION_LENGTH";
        public const string VInlineTank_SuctionClAboveBody = "SUCTION_CL_TO_BODY_BASE";
        public const string VInlineTank_DischargeLength = "DISCHARAGE_LENGTH";
        public const string VInlineTank_DischargeClAboveBody = "DISCHARGE_CL_TO_BODY_BASE";

        // defines for the storage tank
        public const string StorageTank_ShellDiameter = "DIAMETER";
        /// <summary>
        /// StorageTank_ShellLength is HEIGHT, the same key as VerticalVessel_ShellLength. The
        /// DIAMETER key above is shared with the spherical tank, horizontal vessel and vertical
        /// vessel diameters.
        /// </summary>
        public const string StorageTank_ShellLength = "HEIGHT";
        public const string StorageTank_RoofType = "ROOF_TYPE";
        public const string StorageTank_RoofHeight = "ROOF_HEIGHT";
        public const string StorageTank_FoundationType = "FOUNDATION_TYPE";
        public const string StorageTank_FoundationThickness = "FOUNDATION_THICKNESS";
        public const string StorageTank_FoundationDiameter = "FOUNDATION_DIAMETER";
        public const string StorageTank_FoundationSlope = "FOUNDATION_SLOPE";

        // defines for circular storage tank
        public const string StorageTank_BaseHeight = "BASEHEIGHT";
        public const string StorageTank_BaseDia = "BASEDIAMETER";

        // defines for Spherical tank
        public const string SphericalTank_Diameter = "DIAMETER";
        public const string SphericalTank_CenterToFloor = "CENTER_TO_FLOOR";
        /// <summary>
        /// NUMBER_OF_LEGS is also the key of VerticalVessel_NumberOfLegs.
        /// </summary>
        public const string SphericalTank_NumberOfLegs = "NUMBER_OF_LEGS";
        public const string SphericalTank_LegDiameter = "LEG_DIAMETER";
        public const string SphericalTank_LegHeight = "LEG_HEIGHT";
        public const string SphericalTank_CenterTankToCtrLeg = "CENTER_TANK_TO_CENTER_LEG";
        public const string SphericalTank_CenterFlrToCtrLeg = "CENTER_FLOOR_TO_CENTER_LEG";

        // defines for horizontal vessel
        public const string HorizontalVessel_ShellDiameter = "DIAMETER";
        public const string HorizontalVessel_ShellLength = "LENGTH_TAN_TAN";
        public const string HorizontalVessel_BaseToCl = "LENGTH_BASE_TO_CENTRELINE";
        public const string HorizontalVessel_SaddleLocation = "LENGTH_TAN_TO_SADDLE";
        public const string HorizontalVessel_SaddleSpacing = "LENGTH_SADDLE_TO_SADDLE";
        public const string HorizontalVessel_HeadHeight = "HEAD_LENGTH";
        /// <summary>
        /// HorizontalVessel_Head2Type and VerticalVessel_LowerHeadType both read HEAD2_TYPE, a key
        /// separate from AllVessel_HeadType, which is HEAD_TYPE.
        /// </summary>
        public const string HorizontalVessel_Head2Type = "HEAD2_TYPE";
        public const string HorizontalVessel_Head2Height = "HEAD2_LENGTH";
        public const string HorizontalVessel_SaddleThickness = "SADDLE_THICKNESS";
        public const string HorizontalVessel_SaddleWidth = "SADDLE_WIDTH";

        // defines for vetical vessel
        public const string VerticalVessel_ShellDiameter = "DIAMETER";
        public const string VerticalVessel_ShellLength = "HEIGHT";
        public const string VerticalVessel_HeadHeight = "HEAD_HEIGHT";
        public const string VerticalVessel_LowerHeadType = "HEAD2_TYPE";
        public const string VerticalVessel_LowerHeadHeight = "LOWER_HEAD_HEIGHT";
        public const string VerticalVessel_SurveyToFloor = "LENGTH_SURVEY_TO_FLOOR";
        public const string VerticalVessel_SkirtBaseDiameter = "SKIRT_BASE_DIAMETER";
        public const string VerticalVessel_NumberOfLegs = "NUMBER_OF_LEGS";
        public const string VerticalVessel_ShellLegOverlap = "SHELL_LEG_OVERLAP";
        public const string VerticalVessel_LegType = "LEG_TYPE";
        public const string VerticalVessel_LegWidth = "LEG_WIDTH";
        public const string VerticalVessel_LegDepth = "LEG_DEPTH";

        /// <summary>
        /// Same text as the message BaseEquipment throws, as a plain Exception, from
        /// CreateDimensions, CreateDrawingSymbol, CreateKeyPoints and CreateLabel, which write it
        /// out literally instead of using this constant.
        /// </summary>
        public const string Exception_Unimplemented = "The method or operation is not implemented.";

        #region Enumerations
        /// <summary>
        /// Values run 0, 1, 2 in X, Y, Z order, so casting a member to int gives the index of that
        /// axis in an x, y, z triple.
        /// </summary>
        public enum Direction
        {
            X = 0,
            Y = 1,
            Z = 2,
        }
        #endregion

    }
}
