/*
 * Holds the EC property names that the support components read from and write to their object
 * instances, along with two numeric settings, an axis enum and message text. The string value is
 * what gets looked up, not the constant's name, so constants that share a string all address the
 * same property. UBoltAnchor, RiserClamp and the Supports base class use these names through
 * GetPropertyValue and GetDoubleValue.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class Constants
    {
        public const double ThicknessTolerance = 0.0001;
        public const double UBoltClearance = 0.15;

        /// <summary>
        /// Axis selector, in the default enum order: X is 0, Y is 1 and Z is 2.
        /// </summary>
        public enum Direction
        {
            X,
            Y,
            Z
        }

        #region Supports SchemaProperties

        /// <summary>
        /// UBoltAnchor.Setup reads this as the rod diameter of the U-bolt, and reads the leg length
        /// through UBolt_Length.
        /// </summary>
        public const string UBolt_Diameter = "UBOLT_DIAMETER";
        public const string UBolt_Length = "UBOLT_LENGTH";

        public const string TeeShoe_BaseLength = "TEESHOE_LENGTH";
        /// <summary>
        /// The tee shoe names reuse generic property strings (FLANGE_THICKNESS, WEB_THICKNESS,
        /// FLANGE_WIDTH). TeeShoe_Height has the same TOTAL_HEIGHT string as Top_Height and
        /// Total_Height, so all three read one property.
        /// </summary>
        public const string TeeShoe_BaseThickness = "FLANGE_THICKNESS";
        public const string TeeShoe_WebThickness = "WEB_THICKNESS";
        public const string TeeShoe_BaseWidth = "FLANGE_WIDTH";
        public const string TeeShoe_Height = "TOTAL_HEIGHT";

        /// <summary>
        /// AnglePlate_Width and Angle_Plate_Width further down both resolve to ANGLE_PLATE_WIDTH.
        /// </summary>
        public const string AnglePlate_Length = "ANGLE_PLATE_LENGTH";
        public const string AnglePlate_Thickness = "ANGLE_PLATE_THICKNESS";
        public const string AnglePlate_Width = "ANGLE_PLATE_WIDTH";

        public const string Box_Distance = "BOX_DISTANCE";
        public const string Box_Height = "BOX_HEIGHT";
        public const string Box_Thickness = "BOX_THICKNESS";
        public const string Box_Width = "BOX_WIDTH";
        public const string Center_Distance = "CENTER_DISTANCE";
        public const string Box_Length = "BOX_LENGTH";
        public const string Box_Clearance = "BOX_CLEARANCE";

        /// <summary>
        /// These two strings and Rod_Diameter/Rod_Length are written in mixed case rather than
        /// upper case. Hanger_Rod_Diameter further down maps to the separate string ROD_DIAMETER.
        /// </summary>
        public const string HangerBase_Diameter = "HangerBase_Diameter";
        public const string HangerBase_Width = "HangerBase_Width";

        public const string Rod_Diameter = "Rod_Diameter";
        public const string Rod_Length = "Rod_Length";

        /// <summary>
        /// RiserClamp.Setup reads these three for the clamp's overall length, plate thickness and
        /// plate width.
        /// </summary>
        public const string RiserClamp_Length = "RISERCLAMP_LENGTH";
        public const string RiserClamp_Thickness = "RISERCLAMP_THICKNESS";
        public const string RiserClamp_Width = "RISERCLAMP_WIDTH";

        /// <summary>
        /// The elbow support base names share BASE_LENGTH, BASE_THICKNESS and BASE_WIDTH with
        /// Base_Length, Base_Thickness and Base_Width further down, so each pair reads the same
        /// property.
        /// </summary>
        public const string ElbowSupport_BaseLength = "BASE_LENGTH";
        public const string ElbowSupport_BaseThickness = "BASE_THICKNESS";
        public const string ElbowSupport_BaseWidth = "BASE_WIDTH";
        public const string ElbowSupport_StanchionDiameter = "STANCHION_DIAMETER";
        public const string ElbowSupport_StanchionHeight = "STANCHION_HEIGHT";

        public const string Base_Diameter = "BASE_DIAMETER";
        public const string Base_Height = "BASE_HEIGHT";
        public const string Top_Diameter = "TOP_DIAMETER";
        public const string Top_Height = "TOTAL_HEIGHT";
        public const string Support_Height = "SUPPORT_HEIGHT";
        public const string Total_Length = "TOTAL_LENGTH";
        public const string Plate_Length = "SUPPORT_PLATE_LENGTH";
        public const string Plate_Width = "SUPPORT_PLATE_WIDTH";
        public const string Angle_Plate_Width = "ANGLE_PLATE_WIDTH";
        public const string Support_Diameter = "SUPPORT_DIAMETER";

        public const string Guide_Height = "GUIDE_HEIGHT";
        public const string Guide_Width = "GUIDE_WIDTH";
        public const string Guide_Thickness = "GUIDE_THICKNESS";
        public const string Guide_Count = "GUIDE_COUNT";

        public const string Support_Length = "SUPPORT_LENGTH";
        public const string Width = "WIDTH";
        public const string Height = "HEIGHT";
        public const string Pad_Length = "PAD_LENGTH";
        public const string Pad_Width = "PAD_WIDTH";

        /// <summary>
        /// Coordinates of the support point, which IsSupportPtAtMainPrt reads as stored and
        /// compares against the transformed main and run port locations.
        /// </summary>
        public const string SUPPORT_POINT_X = "SUPPORT_POINT_X";
        public const string SUPPORT_POINT_Y = "SUPPORT_POINT_Y";
        public const string SUPPORT_POINT_Z = "SUPPORT_POINT_Z";
        public const string Diameter = "DIAMETER";
        public const string Guide_Length = "GUIDE_LENGTH";
        public const string Thickness = "THICKNESS";
        public const string Distance = "DISTANCE";
        public const string Base_Plate_Length = "BASE_PLATE_LENGTH";
        public const string Vertical_Plate_Width = "VERTICAL_PLATE_WIDTH";
        public const string Vertical_Plate_Length = "VERTICAL_PLATE_LENGTH";
        public const string Plate_Thickness = "PLATE_THICKNESS";
        public const string Base_Width = "BASE_WIDTH";

        public const string Spring_Distance = "SPRING_DISTANCE";
        public const string Spring_Length = "SPRING_LENGTH";
        public const string Spring_Width = "SPRING_WIDTH";
        public const string Hanger_Rod_Diameter = "ROD_DIAMETER";
        public const string Spring_Top_Height = "TOP_HEIGHT";
        public const string Vertical_Plate_Height = "VERTICAL_PLATE_HEIGHT";
        public const string Base_Plate_Width = "BASE_PLATE_WIDTH";
        public const string Pipe_To_Cylinder = "PIPE_TO_CYLINDER";
        public const string Cylinder_Height = "CYLINDER_HEIGHT";
        public const string Beam_To_CylinderTop = "BEAM_TO_CYLINDERTOP";
        public const string Beam_Height = "BEAM_HEIGHT";
        public const string Cylinder_Diameter = "CYLINDER_DIAMETER";
        public const string Pipe_To_RodTop = "PIPE_TO_RODTOP";
        public const string Pipe_To_BeamTop = "PIPE_TO_BEAMTOP";
        public const string Distance_Between_Cylinder = "DISTANCE_BETWEEN_CYLINDER";
        public const string Support_Width = "SUPPORT_WIDTH";
        public const string Support_Breadth = "SUPPORT_BREADTH";
        public const string Pipe_Diameter = "PIPE_DIAMETER";
        public const string Channel_Length = "CHANNEL_LENGTH";
        /// <summary>
        /// SetSupportLength writes this property with the length each support computes, for example
        /// the U-bolt leg length or half the riser clamp length.
        /// </summary>
        public const string Length = "LENGTH";
        public const string Total_Height = "TOTAL_HEIGHT";
        public const string Base_Length = "BASE_LENGTH";
        public const string Base_Thickness = "BASE_THICKNESS";

        public const string Offset_X = "OFFSET_X";
        public const string Offset_Y = "OFFSET_Y";
        public const string Distance_From_Center = "DISTANCE_FROM_CENTER";


        public const string DESIGN_LENGTH_CENTER_TO_OUTLET_END = "DESIGN_LENGTH_CENTER_TO_OUTLET_END";

        #endregion

        /// <summary>
        /// Message carried by the exceptions that the Supports members CreateDimensions,
        /// CreateDrawingSymbol, CreateKeyPoints and CreateLabel throw.
        /// </summary>
        public const string Exception_Unimplemented = "The method or operation is not implemented.";
        /// <summary>
        /// Generic warning text for an entry that is replaced with a suitable value.
        /// </summary>
        public const string ERROR_INVALID_ENTRY = "Invalid value entered, setting it to appropriate value";
    }
}
