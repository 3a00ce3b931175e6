using System;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;

using Bentley.ECObjects.Instance;

namespace Bentley.Properties
{
    /// <summary>
    /// Static helpers that convert between UOR values and display strings for coordinates, angles,
    /// areas and volumes, using either a model's active settings or the values held in a
    /// format-override instance.
    /// </summary>
    public class CoordinateFormatter
    {
        /// <summary>
        /// Only static members are used, so construction is blocked.
        /// </summary>
        private CoordinateFormatter(){}	// no instances

        /// <summary>
        /// Converts a X, Y or Z coordinate value in UORs to a MicroStation Coordinate string in user units.
        /// </summary>
        /// <param name="uors">The coordinate value</param>
        /// <param name="modelRef">Provides the current active accuracy and formatting settings.</param>
        /// <param name="coordinateIndex">specifies if this is the X, Y or Z coordinate.</param>
        /// <param name="useGlobalOrigin">specifies if the provided coordinate is relative to the global origin.</param>
        /// <returns>
        /// </returns>
        public static string CoordinateToString(double uors, ModelReference modelRef, int coordinateIndex, bool useGlobalOrigin)
        {
            // The global origin is subtracted before formatting so the string is relative to it;
            // CoordinateFromString adds it back. With an origin x of 1000 and uors of 1500, the
            // string shows 500. An index other than 0, 1 or 2 leaves the value unshifted.
            if (useGlobalOrigin)
            {
                Bentley.Geometry.DPoint3d globalOrigin = modelRef.GlobalOrigin;
                if (coordinateIndex == 0)
                {
                    uors -= globalOrigin.x;
                }
                else if (1 == coordinateIndex)
                {
                    uors -= globalOrigin.y;
                }
                else if (2 == coordinateIndex)
                {
                    uors -= globalOrigin.z;
                }
            }

            // No overrides here, so the model's active formatting applies throughout.
            return modelRef.FormatCoordinate(uors, false);
        }

        /// <summary>
        /// Converts a X, Y or Z coordinate value in UORs to a MicroStation Coordinate string using the provided
        /// settings in the formatOverrides.
        /// </summary>
        /// <param name="uors">The coordinate value</param>
        /// <param name="modelRef">Provides the current active accuracy and formatting settings.</param>
        /// <param name="coordinateIndex">specifies if this is the X, Y or Z coordinate.</param>
        /// <param name="useGlobalOrigin">specifies if the provided coordinate is relative to the global origin.</param>
        /// <returns>
        /// </returns>
        public static string CoordinateToString(double uors, ModelReference modelRef, IECInstance formatOverrides,
                                                    int coordinateIndex, bool useGlobalOrigin)
        {
            // The origin shift happens first, exactly as in the overload without overrides.
            if (useGlobalOrigin)
            {
                Bentley.Geometry.DPoint3d globalOrigin = modelRef.GlobalOrigin;
                if (coordinateIndex == 0)
                {
                    uors -= globalOrigin.x;
                }
                else if (1 == coordinateIndex)
                {
                    uors -= globalOrigin.y;
                }
                else if (2 == coordinateIndex)
                {
                    uors -= globalOrigin.z;
                }
            }
				
            int iProp = 0;
            bool showLabel = true;

            // For units we use -1 to indicate the use of the active settings
            int sepStyle = '.'; 
            int thousandsSeparator = '\0';
            int labelFormat = -1;
            int accuracy = BaseFormatProvider.DefaultUseActiveSetings;
            int bitMask = BaseFormatProvider.DefaultUseActiveSetings;
            int showFractionBits = BaseFormatProvider.DefaultUseActiveSetings;
            bool leadingZero = true;
            bool trailingZeros = true;
            bool zeroMasterUnits = true;
            bool zeroSecondaryUnits = true;
            // A null unit leaves the unit choice to the model; a unit is set only when the
            // override holds a number other than -1.
            Unit masterUnit = null;
            Unit secondaryUnit = null;

            if ( null != formatOverrides )
            {
                // Get property values from here.
                iProp = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LABEL_FORMAT, labelFormat);

				// LabelFormat values 0 to 5 pair a label format with a show flag: even values hide
				// the label, odd ones show it, and the pairs map to formats 1, 3 and 0 in turn. A
				// missing property returns labelFormat (-1), which matches no case, so labelFormat
				// stays -1 and showLabel stays true; any other value does the same.
				switch (iProp)
				{
					case 0x00:
						labelFormat = 1;
						showLabel = false;
						break;
					case 0x01:
						labelFormat = 1;
						showLabel = true;
						break;
					case 0x02:
						labelFormat = 3;
						showLabel = false;
						break;
					case 0x03:
						labelFormat = 3;
						showLabel = true;
						break;
					case 0x04:
						labelFormat = 0;
						showLabel = false;
						break;
					case 0x05:
						labelFormat = 0;
						showLabel = true;
						break;
				}//switch

				// -1, which is also the result when the property is absent, keeps the model's
				// master unit; any other number is looked up with Unit.GetUnitFromNumber.
				iProp = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_MASTER_UNITS, BaseFormatProvider.DefaultUseActiveSetings);
				if (iProp != -1)
				{
					masterUnit = Unit.GetUnitFromNumber(iProp);
				}

				iProp = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_SECONDARY_UNITS, BaseFormatProvider.DefaultUseActiveSetings);
				if (iProp != -1)
				{
					secondaryUnit = Unit.GetUnitFromNumber(iProp);
				}
						
				// Accuracy packs three encodings into one number. 20 and up gives accuracy iProp -
				// 20 with bitMask 1, so 22 gives 2; 10 to 19 gives a power of two with fraction
				// bits shown, so 13 gives 1 << 3 = 8; 0 to 9 is used as is. A negative value keeps
				// the active-setting defaults.
				iProp = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, BaseFormatProvider.DefaultUseActiveSetings);
				if (iProp >= 0)
				{
					if (iProp >= 20)
					{
						accuracy = iProp - 20;
						showFractionBits = 0;
						bitMask = 1;
					}
					else if (iProp >= 10)
					{
						accuracy = 1 << (iProp - 10);
						showFractionBits = 1;
						bitMask = 0;
					}
					else
					{
						accuracy = iProp;
						showFractionBits = 0;
						bitMask = 0;
					}
				}

                // Each flag falls back to its current default of true when the override lacks the
                // property.
                leadingZero         = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO,  leadingZero);
                trailingZeros       = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS,  trailingZeros);
                zeroMasterUnits     = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ZERO_MASTER_UNITS, zeroMasterUnits);
                zeroSecondaryUnits  = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ZERO_SECONDARY_UNITS, zeroSecondaryUnits);

                // Separators are held as character codes in an int; the defaults are '.' and '\0'.
                sepStyle            = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR,       sepStyle);

            	thousandsSeparator  = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_THOUSANDS_SEPARATOR, thousandsSeparator);
            }

            // showLabel is passed in two argument positions, and both zero-unit flags are passed
            // inverted, so true in the override becomes false at this call.
            string result = modelRef.FormatCoordinate(uors, showLabel, labelFormat, accuracy, bitMask, showFractionBits,
                                                       showLabel, leadingZero, trailingZeros, !zeroMasterUnits, !zeroSecondaryUnits,
                                                       sepStyle, thousandsSeparator, masterUnit, secondaryUnit, false);

            // the result is in user units. We check for case
            if (null != formatOverrides)
            {
                // Case conversion runs on the finished string, after units and label are added, so
                // it applies to the label text as well.
                result = BaseFormatProvider.ConvertCase(result, formatOverrides);
            }
					
            return result;
        }

        /// <summary>
        /// Converts a X, Y or Z coordinate value in UORs to string used when interfacing to DWG.
        /// </summary>
        /// <param name="uors">The coordinate value</param>
        /// <param name="modelRef">Provides the current active accuracy and formatting settings.</param>
        /// <param name="formatOverrides">The active format overrides.</param>
        /// <param name="coordinateIndex">specifies if this is the X, Y or Z coordinate.</param>
        /// <param name="useGlobalOrigin">specifies if the provided coordinate is relative to the global origin.</param>
        /// <returns>
        /// </returns>
        public static string CoordinateToStringForDWG(double uors, ModelReference modelRef, IECInstance formatOverrides,
                                                        int coordinateIndex, bool useGlobalOrigin)
        {
            // Origin shift as in CoordinateToString, done before the conversion factor below, so
            // the factor scales the already shifted value.
            if (useGlobalOrigin)
            {
                Bentley.Geometry.DPoint3d globalOrigin = modelRef.GlobalOrigin;
                if (coordinateIndex == 0)
                {
                    uors -= globalOrigin.x;
                }
                else if (1 == coordinateIndex)
                {
                    uors -= globalOrigin.y;
                }
                else if (2 == coordinateIndex)
                {
                    uors -= globalOrigin.z;
                }
            }

            // Without overrides, DefaultLuFormat and accuracy -1 are passed as they stand.
            int formatStyle          = BaseFormatProvider.DefaultLuFormat;
            int sepStyle    = '.';
            int thousandsSeparator   = '\0';
            int accuracy             = -1;
            bool leadingZero        = true;
            bool trailingZeros      = true;
            bool zeroMasterUnits    = true;
            bool zeroSecondaryUnits = true;

            if (null != formatOverrides)
            {
                formatStyle = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LU_FORMAT, formatStyle);
                accuracy    = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, accuracy);

                // The factor defaults to 1.0, leaving the value unchanged, and applies only when
                // formatOverrides is present; a factor of 2.0 turns 500 into 1000.
                double conversionFactor = (double)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_CONVERSION_FACTOR, 1.0);
                uors = conversionFactor * uors;

                leadingZero          = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO, leadingZero);
                trailingZeros        = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS, trailingZeros);
                zeroMasterUnits      = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ZERO_MASTER_UNITS, zeroMasterUnits);
                zeroSecondaryUnits   = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ZERO_SECONDARY_UNITS, zeroSecondaryUnits);
                sepStyle             = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR,       sepStyle);

                thousandsSeparator  = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_THOUSANDS_SEPARATOR, thousandsSeparator);

            }

            // The DWG call takes no unit, label or fraction settings; the zero-unit flags are
            // inverted as in the DGN path.
            string result = modelRef.FormatCoordinateForDwg(uors, formatStyle, accuracy,
                                                       leadingZero, trailingZeros, !zeroMasterUnits, !zeroSecondaryUnits,
                                                       sepStyle, thousandsSeparator, false);

            return result;
        }

        /// <summary>
        /// Convert the string to a X, Y, or Z coordinate relative to the provided model
        /// </summary>
        /// <param name="value">the string to convert</param>
        /// <param name="modelRef">The coordinate system to use to perfrom the conversion</param>
        /// <param name="coordinateIndex">Specifies if this is the X, Y or Z coordinate.</param>
        /// <param name="useGlobalOrigin">Indicates if the coordinate should be converted relative to the global origin.</param>
        /// <returns>The UOR value of the coordinate</returns>
        public static double CoordinateFromString(string value, ModelReference modelRef, int coordinateIndex, bool useGlobalOrigin)
        {
            // Parse first, then add the origin back, the reverse of the subtraction done when
            // formatting, so a round trip with the same modelRef and index returns the original
            // value.
            double result = modelRef.ParseCoordinate(value, false);
            if (useGlobalOrigin)
            {
                Bentley.Geometry.DPoint3d globalOrigin = modelRef.GlobalOrigin;
                if (coordinateIndex == 0)
                {
                    result += globalOrigin.x;
                }
                else if (1 == coordinateIndex)
                {
                    result += globalOrigin.y;
                }
                else if (2 == coordinateIndex)
                {
                    result += globalOrigin.z;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Convert the string to a X, Y, or Z coordinate relative to the provided model
        /// </summary>
        /// <param name="uors">The calulated UOR value of the coordinate</param>
        /// <param name="value">the string to convert</param>
        /// <param name="modelRef">The coordinate system to use to perfrom the conversion</param>
        /// <param name="coordinateIndex">Specifies if this is the X, Y or Z coordinate.</param>
        /// <param name="useGlobalOrigin">Indicates if the coordinate should be converted relative to the global origin.</param>
        /// <returns>status of the underlying ParseCoordinate call (0) is success.</returns>
        public static int CoordinateFromString(out double uors, string value, ModelReference modelRef,
                                                int coordinateIndex, bool useGlobalOrigin)
        {
            // The origin is added only when parsing reports status 0; on any other status uors is
            // left as ParseCoordinate set it and that status is returned.
            int status = modelRef.ParseCoordinate(out uors, value, false);
            if (0 == status)
            {
                if (useGlobalOrigin)
                {
                    Bentley.Geometry.DPoint3d globalOrigin = modelRef.GlobalOrigin;
                    if (coordinateIndex == 0)
                    {
                        uors = uors + globalOrigin.x;
                    }
                    else if (1 == coordinateIndex)
                    {
                        uors = uors + globalOrigin.y;
                    }
                    else if (2 == coordinateIndex)
                    {
                        uors = uors + globalOrigin.z;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Converts an angle in radians to a string using the default user settings
        /// </summary>
        /// <param name="angle">The value of the angle in radians</param>
        /// <param name="formatOverrides">Provides the angle format overrides </param>
        /// <param name="modelRef">The model reference to use. Must not be null.</param>
        /// <returns>string of the angle</returns>
        public static string AngleToString(double angle, IECInstance formatOverrides, bool useDWGFormat, ModelReference modelRef)
        {
            // angleFormat -1 and accuracy -1 are passed on when no overrides are given;
            // useActiveSettings is false in every path.
            AngleFormat angleFormat = (AngleFormat)(-1);
            bool useActiveSettings = false; 	
            int accuracy = -1;
            bool leadingZero = false;
            bool trailingZeros = false;
            bool allowNegatives = true;
            int sepStyle = '.';
				
            if (null != formatOverrides)
            {
                // Get the property values from here.
                angleFormat       = (AngleFormat) BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_FORMAT, angleFormat);
                accuracy          = (int) BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, accuracy);
                // The zero flags default to false when there are no overrides, but to true when
                // overrides exist and lack the property.
                leadingZero       = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO, true);
                trailingZeros     = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS, true);
                allowNegatives    = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ALLOW_NEGATIVE, allowNegatives);

                sepStyle            = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR,       sepStyle);
            }

            string result;
            // The DWG branch takes no accuracy or negative-angle setting; those overrides reach
            // only FormatAngle.
            if (useDWGFormat)
            {
                result = MdlString.FormatAngleForDwg(angle, angleFormat, leadingZero, trailingZeros, sepStyle);
            }
            else
            {
                result = MdlString.FormatAngle(angle, angleFormat, useActiveSettings, accuracy,
                                                leadingZero, trailingZeros, sepStyle, allowNegatives);
            }
            return result;
        }

        /// <summary>
        /// Converts an angle in radians to a string using the default user settings
        /// </summary>
        /// <param name="angle">The value of the direction in radians</param>
        /// <param name="formatOverrides">Provides the direction angle format overrides </param>
        /// <param name="modelRef">The model reference to use. Must not be null.</param>
        /// <returns>string of the angle</returns>
        public static string DirectionAngleToString(double angle, IECInstance formatOverrides, bool useDWGFormat, ModelReference modelRef)
        {
            AngleFormat angleFormat = (AngleFormat)(-1);
            bool useActiveSettings = false; 	
            int accuracy = -1;
            bool leadingZero = false;
            bool trailingZeros = false;
            // clockwise is never read from the overrides, so it is always false here.
            bool clockwise = false;
            AngleMode angleMode = (AngleMode)(-1);
            int sepStyle = '.';
				
            if (null != formatOverrides)
            {
                // Get the property values from here.
                angleFormat       = (AngleFormat)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_FORMAT, angleFormat);
                angleMode         = (AngleMode) BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_MODE, angleMode);
                accuracy          = (int) BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, accuracy);
                leadingZero       = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO, true);
                trailingZeros     = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS, true);

				sepStyle            = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR,       sepStyle);
            }
            string result;
            // An angleFormat of -2 forces the DWG formatter even when useDWGFormat is false; any
            // other value reaches FormatDirectionAngle only when useDWGFormat is false.
            if (useDWGFormat || (int)angleFormat == -2)
            {
                result = MdlString.FormatAngleForDwg(angle, angleFormat, leadingZero, trailingZeros, sepStyle);
            }
            else
            {
                result = MdlString.FormatDirectionAngle(angle, angleFormat, useActiveSettings, clockwise, angleMode, accuracy,
                                                        leadingZero, trailingZeros, sepStyle);
            }
            return result;
        }

        /// <summary>
        /// Produces the angle in radians from the provided string value
        /// </summary>
        /// <param name="value">The angle string</param>
        /// <returns>double value of the angle in radian</returns>
        public static double AngleFromString(string value, ModelReference modelRef)
        {
            return MdlString.ParseAngle(value);
        }

        /// <summary>
        /// Produces the angle in radians from the provided string value
        /// </summary>
        /// <param name="angle">The calulated angle value in radians</param>
        /// <param name="value">The angle string</param>
        /// <returns>status of the underlying ParseAngle call (0) is success.</returns>
        public static int AngleFromString(out double angle, string value, ModelReference modelRef)
        {
            angle = 0.0;
            // ParseAngle's status is returned unchanged; 0 means success.
            return MdlString.ParseAngle(out angle, value);
        }

        /// <summary>
        /// Produces the angle in radians from the provided string value
        /// </summary>
        /// <param name="value">The angle string</param>
        /// <returns>double value of the angle in radian</returns>
        public static double DirectionAngleFromString(string value, ModelReference modelRef)
        {
            return MdlString.ParseDirectionAngle(value);
        }

        /// <summary>
        /// Produces the angle in radians from the provided string value
        /// </summary>
        /// <param name="angle">The calulated direction angle value in radians</param>
        /// <param name="value">The angle string</param>
        /// <returns>status of the underlying ParseAngle call (0) is success.</returns>
        public static int DirectionAngleFromString(out double angle, string value, ModelReference modelRef)
        {
            return MdlString.ParseDirectionAngle(out angle, value);
        }

        /// <summary>
        /// Converts the square UORs to a string. The ShowLabel behavior is the same as when formatting the lable and is
        /// not overrideable. You should use the overloaded version that takes the formatOverrides instead.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="modelRef"></param>
        /// <returns></returns>
        public static string AreaToString(double area, ModelReference modelRef)
        {
            // No overrides are taken, so the label behaviour cannot be changed through this
            // overload.
            return modelRef.FormatArea(area, false);
        }

        // Common implementation for both Area and Volume string conversion
        private static string volumeOrAreaToString(double uors, ModelReference modelRef, IECInstance formatOverrides,
                                                    bool forArea, bool defaultShowLabel)
        {
            // Without overrides the result uses the model's active unit and accuracy, and the
            // label shows only if defaultShowLabel is true.
            bool showLabel = defaultShowLabel;
            int organizeNumber = 0;
            int sepStyle = '.';
            int thousandsSeparator = '\0';

            int accuracy = -1;
            int showFractionBits = -1;
            int bitMask = -1;
            bool leadingZero = true;
            bool trailingZeros = true;
            Unit unit = null;

            bool useActiveSettings = true;
				
            bool useUBaseMasterUnit = false;
            bool unitDecorator = false;

            if (null != formatOverrides)
            {
                showLabel = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_SHOW_LABEL,
                                                                                showLabel);

                // The Units property selects the output unit: 0 and up is a unit number, -3 is the
                // square-feet-with-acres form, -2 turns active settings off, and -1 (also the
                // result when the property is absent) or any other negative keeps them on.
                organizeNumber = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_UNITS, -1);
                if (organizeNumber >= 0)
                {
                    unit = Unit.GetUnitFromNumber(organizeNumber);
                }
                else if (organizeNumber == -3)
                {
                    // Note: For backward compatiblity, we support the Squarefeet suffix with the Acres output type.
                    // The Squarefeet suffix was only used when the Acre output type was specified. So we will use 
                    // the ubase master unit and then divide by the squre root of 43560 to and rely on the acre output
                    // to properly convert the values. 
					unit = Unit.GetStandardFeet();
                    // Math.Sqrt(43560) is about 208.71; dividing the linear numerator by it scales
                    // a squared value by the full 43560.
                    unit.Numerator = unit.Numerator/Math.Sqrt(43560);
                    useUBaseMasterUnit = true;
                }
                else 
                {
                    useActiveSettings = !(organizeNumber == -2);
                }

                sepStyle = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR, sepStyle);
                // organizeNumber is reused for accuracy, decoded with the same three ranges as in
                // CoordinateToString.
                organizeNumber = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, -1);
                if (organizeNumber >= 0)
                {
                    if (organizeNumber >= 20)
                    {
                        accuracy = (organizeNumber - 20);
                        showFractionBits = 0;
                        bitMask = 1;
                    }
                    else if (organizeNumber >= 10)
                    {
                        accuracy = 1 << (organizeNumber - 10);
                        showFractionBits = 1;
                        bitMask = 0;
                    }
                    else
                    {
                        accuracy = organizeNumber;
                        showFractionBits = 0;
                        bitMask = 0;
                    }
                }

                leadingZero = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO, leadingZero);
                trailingZeros = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS,
                                                                                    trailingZeros);
                sepStyle = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR, sepStyle);
								
				thousandsSeparator = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_THOUSANDS_SEPARATOR, thousandsSeparator);

                // Conversion factor to change square ubase master units or volume ubase master units to new units. Must be double type.
                IECPropertyValue propValue = formatOverrides.GetPropertyValue(PropertyFormatter.FORMATTER_CONVERSION_FACTOR);
                // Applied only when present and not null, otherwise uors is unchanged. It
                // multiplies the already squared or cubed value, so 2.0 turns an area of 100 into
                // 200.
                if (null != propValue && !propValue.IsNull) 
                {
                    uors *= propValue.DoubleValue;
                }

                // unitDecorator - Indicates if the string uses a unit decorator instead of more common M or D text. 
                unitDecorator = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_UNIT_DECORATOR, unitDecorator);
            }

            string result;
            if (forArea)
            {
                bool wantSquareFeet = false;
                // For the -3 form the formatter's own label is suppressed and the localized acres
                // word is appended instead, only when the label would otherwise have shown.
                if (useUBaseMasterUnit)
                {
                    wantSquareFeet = showLabel;
                    showLabel = false;
                }

                result = modelRef.FormatArea2(uors, showLabel, accuracy, bitMask, showFractionBits, 
											showLabel, leadingZero, trailingZeros, sepStyle, thousandsSeparator, unit, useActiveSettings, false, unitDecorator);

                if (wantSquareFeet)
                {
                    // The word is lower-cased and joined with one space, so "1.25" becomes "1.25"
                    // followed by a space and the word.
                    string squareFeet = PropertyManager.GetLocalizedString(PropertyFormatter.FORMATTER_ACRES).ToLower();
                    result = result + " " + squareFeet;
                }
            }
            else
            {
                // For volumes the -3 form still passes the scaled feet unit, but no suffix is ever
                // appended.
                result = modelRef.FormatVolume2(uors, showLabel, accuracy, bitMask, showFractionBits, 
											    showLabel, leadingZero, trailingZeros, sepStyle, thousandsSeparator, unit, useActiveSettings, false,
                                                unitDecorator);
            }

            if ( null != formatOverrides )
            {
                // Case conversion runs after the suffix is appended, so the suffix is converted
                // too.
                result = BaseFormatProvider.ConvertCase(result, formatOverrides);
            }

            return result;
        }

        /// <summary>
        /// This function converts UORs to an area string. The formatOverrides are the 'Dialog settings' and can specify which
        /// units to display.The units which can be used for Area are Acres and squared versions of the Mastre and Subunits.
        /// </summary>
        /// <param name="uors">The size to convert.</param>
        /// <param name="modelRef">The model reference to use. Must not be null.</param>
        /// <param name="formatOverrides">The format instance structure which contains the format prefererences.</param>
        /// <param name="defaultShowLabel">Indicates if the label should be shown or not if the formatOverrides are not specified or if
        /// ShowLabel is not specifed.</param>
        /// <returns>A string representation of the area.</returns>
        public static string AreaToString(double uors, ModelReference modelRef, IECInstance formatOverrides, bool defaultShowLabel)
        {
            return volumeOrAreaToString(uors, modelRef, formatOverrides, true, defaultShowLabel);
        }

        /// <summary>
        ///This function converts UORs to a volume string using the formatOverrides specified 
        /// </summary>
        /// <param name="uors">The volume to convert.</param>
        /// <param name="modelRef">The model reference to use. Must not be null.</param>
        /// <param name="formatOverrides">The format instance structure which cotains the format preferences</param>
        /// <param name="defaultShowLabel">Indicates if the label should be shown.</param>
        /// <returns>A string representation of the volume</returns>
        public static string VolumeToString(double uors, ModelReference modelRef, IECInstance formatOverrides, bool defaultShowLabel)
        {
            return volumeOrAreaToString(uors, modelRef, formatOverrides, false, defaultShowLabel);
        }

        /// <summary>
        /// No overrides: active settings, with the label shown only when defaultShowLabel is true.
        /// </summary>
        public static string VolumeToString(double uors, ModelReference modelRef, bool defaultShowLabel)
        {
            return volumeOrAreaToString(uors, modelRef, null, false, defaultShowLabel);
        }

        /// <summary>
        /// returns a string value for an area value. This is supposed to be used to transfer values between
        /// MicroStation and DWG. The user settings and format overrides are used to perform a coordinate to
        /// string conversion in DWG format.
        /// </summary>
        /// <param name="uors">area in UORs </param>
        /// <param name="modelRef">The model reference to use. Must not be null.</param>
        /// <param name="formatOverrides">The active format overrides</param>
        /// <returns>A sting value of the area formatted using the active DWG settings</returns>
        public static string AreaToStringForDwg(double uors, ModelReference modelRef, IECInstance formatOverrides)
        {
            int formatStyle = BaseFormatProvider.DefaultLuFormat;
            int accuracy = -1;      // If we don't override the setting will default to the value from the model.
            int sepStyle = '.';
            int thousandsSeparator = '\0';
            bool leadingZero = true;
            bool trailingZeros = true;

            if (null != formatOverrides)
            {
                formatStyle     = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LU_FORMAT, formatStyle);
                // Only a style taken from the overrides is collapsed; the default DefaultLuFormat
                // passes through as it is.
                if (formatStyle == 3 || formatStyle == 4)
                {
                    // Represent values as Ft and to units, otherwise dwg will use other special formatting types.
                    formatStyle = 2;
                }
                sepStyle = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_DECIMAL_SEPARATOR, sepStyle);

                thousandsSeparator = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_THOUSANDS_SEPARATOR, thousandsSeparator);
                accuracy = (int)BaseFormatProvider.GetOptionalPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_ACCURACY, accuracy);
                leadingZero = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_LEADING_ZERO,
                                                                                leadingZero);
                trailingZeros = BaseFormatProvider.GetOptionalBooleanPropertyValue(formatOverrides, PropertyFormatter.FORMATTER_TRAILING_ZEROS,
                                                                                    trailingZeros);

                // Conversion factor to change ubase master unit to new units. Must be double type.
                IECPropertyValue propValue = formatOverrides.GetPropertyValue(PropertyFormatter.FORMATTER_CONVERSION_FACTOR);
                if (null != propValue && !propValue.IsNull) 
                {
                    uors *= propValue.DoubleValue;
                }
            }

            string result = null;
            // The zero-unit flags are not part of the DWG area call.
            result = modelRef.FormatAreaForDwg(uors, formatStyle, accuracy,
                                              leadingZero, trailingZeros,
                                              sepStyle, thousandsSeparator, false);

            return result;
        }

        /// <summary>
        /// Converts a user area string into UORs. 
        /// </summary>
        /// <param name="value">The area string</param>
        /// <param name="modelRef">The coordinate system to use.</param>
        /// <returns>A double value in UORs</returns>
        public static double AreaFromString(string value, ModelReference modelRef)
        {
            // The global origin plays no part here, unlike in coordinate parsing.
            return modelRef.ParseArea(value, false);
        }
    }
}
