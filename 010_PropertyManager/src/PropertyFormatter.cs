/*
 * Builds one EC schema of formatter classes, on first need, from classes supplied by each format
 * provider, and converts format instances to and from binary and XML. Every public path reaches
 * the schema through the Schema property, which runs Initialize first. The same class also serves
 * as the schema locater for that name and as the string table. The binary reader and writer are
 * each given a new PropertyFormatter, and all instances answer from the same static table and
 * schema. Utils finds the ModelReference behind an instance's ReferenceObject.
 */
using System;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;

using Bentley.Internal.MicroStation;

using Bentley.Geometry;
using Bentley.Internal.MicroStation.Interop;

namespace Bentley.Properties
{
    /// <summary>
    /// Holds no instance state, so any PropertyFormatter answers LocateSchema and the indexer from
    /// the same static fields.
    /// </summary>
    public class PropertyFormatter : IECSchemaLocater, IStringTableAccessor
    {
		/// <summary>
		/// Builds the schema at most once per successful run: the null check returns early once
		/// s_formatterSchema is set.
		/// </summary>
		internal static void Initialize()
		{
			if (null != s_formatterSchema)
			{
				return;
			}

			// The version 1.0 given here must match the check in LocateSchema, or the registered
			// locater would never return this schema.
			ECSchema schema = new ECSchema(FORMATTER_SCHEMA_NAME, 1, 0, "BentleyPropertyManager");

            schema.AddClass(AngleFormatProvider.GetDGNFormatControllerClass());
            schema.AddClass(AngleFormatProvider.GetDWGFormatControllerClass());
            // The area provider is called with both flag values, so it adds one class for each.
            schema.AddClass(AreaFormatProvider.GetDGNFormatControllerClass(true));
            schema.AddClass(AreaFormatProvider.GetDGNFormatControllerClass(false));
            schema.AddClass(AreaFormatProvider.GetDWGFormatControllerClass());
            schema.AddClass(DateTimeFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(DirectionFormatProvider.GetDGNFormatControllerClass());
            schema.AddClass(DistanceFormatProvider.GetDGNFormatControllerClass());
            schema.AddClass(DistanceFormatProvider.GetDWGFormatControllerClass());
            schema.AddClass(EnumeratedFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(FileNameFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(FilesizeFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(CoordinatePointFormatProvider.GetDGNFormatControllerClassInternal());
            schema.AddClass(CoordinatePointFormatProvider.GetDWGFormatControllerClassInternal());
            schema.AddClass(UnitlessPointFormatProvider.GetFormatControllerClass());
            schema.AddClass(StringFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(BooleanFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(DoubleFormatProvider.GetFormatControllerClassInternal());
            schema.AddClass(IntegerFormatProvider.GetFormatControllerClassInternal());

            // Registers a fresh instance; since the locater reads only statics, which object is
            // registered does not matter.
            ECObjects.ECObjects.AddSchemaLocater(new PropertyFormatter());

            // Assigned last, so the guard above sees a schema only after all classes are added and
            // the locater is registered.
            s_formatterSchema = schema;
		}
		
		/// <summary>
		/// Every caller goes through this getter, so no code path sees the schema before Initialize
		/// has built it.
		/// </summary>
		internal static IECSchema Schema
		{
			get
			{
				Initialize();
				return s_formatterSchema;
			}
		}

        /// <summary>
        /// Deserializes against the built schema and passes a PropertyFormatter, so the reader has
        /// the same string table that the writer at 750 is given.
        /// </summary>
        internal static IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            IECSchema schema = Schema; 
            ECInstanceBinaryReader reader = new ECInstanceBinaryReader();
            return reader.DeserializeInstance(formatControl, schema, new PropertyFormatter());
        }

        /// <summary>
        /// The XML path passes only the schema; no string table is involved.
        /// </summary>
        internal static IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
        {
            IECSchema schema = Schema;
            ECInstanceXmlStringReader xmlStringReader = new ECInstanceXmlStringReader(schema, serializedFormatControl);
            return xmlStringReader.Deserialize();
        }

        internal static byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            // Reading Schema makes sure Initialize has run before serializing, even though the
            // writer call below takes only the instance and the table.
            IECSchema schema = Schema;

            ECInstanceBinaryWriter  writer = new ECInstanceBinaryWriter();

            return writer.SerializeInstance(formatControl, new PropertyFormatter());
        }

        /// <summary>
        /// Writes XML without touching Schema, so this path never triggers Initialize.
        /// </summary>
        internal static string CreateStringFromFormatInstance(IECInstance formatControl)
        {
            string result;
            ECInstanceXmlStringWriter xmlStringWriter = new ECInstanceXmlStringWriter();
            result = xmlStringWriter.Serialize(formatControl);
            return result;
        }

        #region IECSchemaLocater implementation

        /// <summary>
        /// Matches only the exact name and version 1.0; matchType, parentSchema and context are
        /// ignored. Any other request returns null.
        /// </summary>
        public IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor,
                                            SchemaMatchType matchType, IECSchema parentSchema, object context)
        {
            if (schemaName.Equals (FORMATTER_SCHEMA_NAME) &&
                versionMajor == 1 && versionMinor == 0)
            {
                return Schema;
            }
            return null;
        }

        /// <summary>
        /// Returns a fixed priority whatever the context.
        /// </summary>
        public int GetPriority(object context)
        {
            return 1000;
        }

        #endregion

        #region IStringTableAccessor implementation

        /// <summary>
        /// Maps a table position to its name; a negative or too-large index returns null instead of
        /// throwing.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (index >= 0 && index < s_indexedStrings.Length)
                    return s_indexedStrings[index];

                return null;
            }
        }

        /// <summary>
        /// Returns a fixed 100, above the 45 entries currently in s_indexedStrings.
        /// </summary>
        public int MaximumReservedIndex
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Linear search with string Equals, so matching is case-sensitive. The first match wins:
        /// "Case" yields 1 and "DistanceClass" yields 20, never 12 or 28. A null value throws
        /// NullReferenceException from value.Equals.
        /// </summary>
        public int IndexOf(string value)
        {
            int numStrings = s_indexedStrings.Length;

            for (int iString = 0; iString < numStrings; iString++)
            {
                if (value.Equals (s_indexedStrings[iString]))
                    return iString;
            }
            return (-1);    // value not found in the current index table
        }

        #endregion IStringTableAccessor implemenation

        #region Constants 

        // Master Formatter clss Properties

        internal const string FORMATTER_FORMAT				            = "Format";
        /// <summary>
        /// Read by the DWG coordinate and area formatters as the DWG format style; the area one
        /// turns styles 3 and 4 into 2.
        /// </summary>
        internal const string FORMATTER_LU_FORMAT						= "LuFmt";
        internal const string FORMATTER_FORMAT_INDEX					= "FormatIndex";

        internal const string FORMATTER_SCHEMA_NAME					    = "MstnPropertyFormatter"; 

        internal const string FORMATTER_MODE							= "Mode";
        /// <summary>
        /// A value of -1, the same as the default passed when reading it, keeps the model's active
        /// unit; any other value goes to Unit.GetUnitFromNumber.
        /// </summary>
        internal const string FORMATTER_MASTER_UNITS					= "MasterUnits";
        internal const string FORMATTER_SECONDARY_UNITS				    = "SecondaryUnits";

        /// <summary>
        /// Coded by range when read by the DGN coordinate, area and volume paths: 0-9 gives decimal
        /// places, 10-19 gives a fraction denominator of 2^(n-10), and 20 and up gives accuracy
        /// n-20 with bitMask 1. For example, 13 gives accuracy 8 with fraction bits on. Negative
        /// values keep the active setting.
        /// </summary>
        internal const string FORMATTER_ACCURACY						= "Accuracy";

        internal const string FORMATTER_LEADING_ZERO					= "LeadingZero";
        internal const string FORMATTER_LEADING_ZEROS				    = "LeadingZeros";
        internal const string FORMATTER_TRAILING_ZEROS					= "TrailingZeros";

        internal const string FORMATTER_DECIMAL_SEPARATOR			    = "DecimalSeparator";
        internal const string FORMATTER_ALLOW_NEGATIVE				    = "AllowNegative";

        internal const string FORMATTER_SHOW_LABEL					    = "ShowLabel";
        /// <summary>
        /// Values 0-5 set both label format and visibility. Even values hide the label and odd
        /// values show it; the pairs 0/1, 2/3 and 4/5 select label formats 1, 3 and 0.
        /// </summary>
        internal const string FORMATTER_LABEL_FORMAT					= "LabelFormat";

        /// <summary>
        /// For area and volume, values of 0 and up pick a unit by number. -3 selects the acres
        /// path, which scales feet by 1/sqrt(43560) and appends the localized Acres word. -2 turns
        /// active settings off.
        /// </summary>
        internal const string FORMATTER_UNITS							= "Units";
        internal const string FORMATTER_UNIT_DECORATOR                  = "UnitDecorator";

        internal const string FORMATTER_MINIMUM_WIDTH				    = "MinimumWidth";
        internal const string FORMATTER_RIGHT_ALIGNED					= "RightAligned";

        internal const string FORMATTER_USE_ACTIVE_SETTINGS			    = "UseActiveSettings";
        internal const string FORMATTER_USE_ACTIVE_MASTER_UNITS		    = "UseActiveMasterUnits";
        internal const string FORMATTER_USE_ACTIVE_SECONDARY_UNITS	    = "UseActiveSecondaryUnits";

        // Constants

        internal const string FORMATTER_NONE						    = "ParensNone";
        internal const string FORMATTER_DEFAULT						    = "ParensDefault";
        internal const string FORMATTER_TRUE							= "True";
        internal const string FORMATTER_FALSE							= "False";

        // Sub Format classes properties

        internal const string FORMATTER_NAME						    = "Name";
        internal const string FORMATTER_C_FORMAT_STRING				    = "CFormatString";
        internal const string FORMATTER_DESCRIPTION					    = "Description";

        internal const string FORMATTER_UPPER						    = "Upper";
        internal const string FORMATTER_LOWER						    = "Lower";
        internal const string FORMATTER_FIRST_CAPITAL					= "FirstCapital";
        internal const string FORMATTER_TITLE						    = "Title";

        // Separator constants

        internal const string FORMATTER_COMMA						    = "Comma";
        internal const string FORMATTER_SEMICOLON					    = "Semicolon";
        internal const string FORMATTER_SLASH						    = "Slash";
        internal const string FORMATTER_PERIOD						    = "Period";
        internal const string FORMATTER_SPACE						    = "Space";

        // Case constants

        internal const string FORMATTER_CASE							= "Case"; 

        // Date Time Format class constants

        internal const string FORMATTER_DATETIMEFORMAT				    = "DateTimeFormat";
        internal const string FORMATTER_DATETIMEFORMATSTRING			= "DTFmtStr";

        // FileName Format Class constants

        internal const string FORMATTER_ROOT							= "Root";
        internal const string FORMATTER_PATH							= "Path";
        internal const string FORMATTER_EXTENSION					    = "Extension";

        // Coordinate Class constants

        internal const string FORMATTER_COORDINATES					    = "Coordinates";

        // Boolean Class constants

        internal const string FORMATTER_BOOL_WORD						= "BoolWord";

        // Enumerated class constants

        internal const string FORMATTER_ENUM							= "EN";

        // Distance Class constants

        internal const string FORMATTER_BASE						    = "Base";
        internal const string FORMATTER_SYSTEM						    = "System";
        internal const string FORMATTER_NUMERATOR						= "Numerator";
        internal const string FORMATTER_DENOMINATOR					    = "Denominator";
        internal const string FORMATTER_LABEL							= "Label";

        internal const string FORMATTER_MASTERBASE					    = "MasterBase";
        internal const string FORMATTER_MASTERSYSTEM					= "MasterSystem";
        internal const string FORMATTER_MASTERNUMERATOR				    = "MasterNumerator";
        internal const string FORMATTER_MASTERDENOMINATOR				= "MasterDenominator";
        internal const string FORMATTER_MASTERLABEL					    = "MasterLabel";

        internal const string FORMATTER_SECONDARYBASE					= "SecondaryBase";
        internal const string FORMATTER_SECONDARYSYSTEM				    = "SecondarySystem";
        internal const string FORMATTER_SECONDARYNUMERATOR			    = "SecondaryNumerator";
        internal const string FORMATTER_SECONDARYDENOMINATOR			= "SecondaryDenominator";
        internal const string FORMATTER_SECONDARYLABEL				    = "SecondaryLabel";

        // property name constants

        internal const string FORMATTER_ANGLE_CLASS					    = "AngleClass";
        internal const string FORMATTER_DWG_ANGLE_CLASS                 = "DAng";
        internal const string FORMATTER_DIRECTION_CLASS				    = "DirectionClass";
        internal const string FORMATTER_AREA_CLASS					    = "AreaClass";
        internal const string FORMATTER_VOLUME_CLASS					= "Vol";
        internal const string FORMATTER_DWG_AREA_CLASS                  = "DArea";
        internal const string FORMATTER_DISTANCE_CLASS			        = "DistanceClass";
        internal const string FORMATTER_DWG_DISTANCE_CLASS              = "DDist";
        internal const string FORMATTER_DWG_ENUMERATED_CLASS            = "DEn";
        internal const string FORMATTER_FILE_NAME_CLASS				    = "FileNameClass";
        internal const string FORMATTER_COORDINATE_CLASS				= "CoordinateClass";
        internal const string FORMATTER_DWG_COORDINATE_CLASS			= "DCoord";
        internal const string FORMATTER_POINT3D_CLASS				    = "Point3dClass";
        internal const string FORMATTER_DWG_POINT3D_CLASS               = "DP3d";
        internal const string FORMATTER_STRING_CLASS					= "StringClass";
        internal const string FORMATTER_BOOLEAN_CLASS                   = "BooleanClass";
        internal const string FORMATTER_CLASS_FILESIZE                  = "FilesizeClass";
        internal const string FORMATTER_DOUBLE_CLASS                    = "DoubleClass";
        internal const string FORMATTER_INTEGER_CLASS                   = "IntegerClass";
    
        internal const string FORMATTER_PROPERTY_FORMATTER				= "Bentley.PropertyFormatter.01.00";
        internal const string FORMATTER_INSTANCE_ID					    = "instanceId";
        internal const string FORMATTER_PROPERTY_FORMATTER2			    = "Bentley.PropertyFormatter.02.00";

        internal const string FORMATTER_SQUARE_FEET_SUFFIX              = "SquareFeet";
        /// <summary>
        /// Used as the key for a localized word that is lowercased and appended after the area text
        /// in the -3 units case.
        /// </summary>
        internal const string FORMATTER_ACRES                           = "Acres";
        /// <summary>
        /// When present, this double multiplies the UOR value before formatting in the DWG
        /// coordinate, area and volume paths.
        /// </summary>
        internal const string FORMATTER_CONVERSION_FACTOR               = "CF";
        internal const string FORMATTER_PREFIX                          = "PX";
        internal const string FORMATTER_SUFFIX                          = "SX";
        /// <summary>
        /// Read as an int character code; the default '\0' is passed on unchanged.
        /// </summary>
        internal const string FORMATTER_THOUSANDS_SEPARATOR             = "TS";
        internal const string FORMATTER_LIST_SEPARATOR                  = "LS";
        /// <summary>
        /// ZMU and ZSU are passed negated to the model's formatting calls, so true in the overrides
        /// sends false to the formatter.
        /// </summary>
        internal const string FORMATTER_ZERO_MASTER_UNITS               = "ZMU";
        internal const string FORMATTER_ZERO_SECONDARY_UNITS            = "ZSU";

        #endregion

        /// <summary>
        /// An entry's position is the number the indexer and IndexOf use for that name. Because the
        /// binary reader and writer both get this table, reordering or inserting entries changes
        /// which name a stored number maps to.
        /// </summary>
        private static string[] s_indexedStrings = new string [] 
        {		
			FORMATTER_ACCURACY,
			FORMATTER_CASE,
			FORMATTER_DECIMAL_SEPARATOR,
			FORMATTER_UNITS,
			FORMATTER_MASTER_UNITS,
			FORMATTER_SECONDARY_UNITS,
			FORMATTER_LEADING_ZERO,
			FORMATTER_TRAILING_ZEROS,
			FORMATTER_ALLOW_NEGATIVE,
			FORMATTER_SHOW_LABEL,
			FORMATTER_MODE,
			FORMATTER_LABEL_FORMAT,
			FORMATTER_CASE,
			FORMATTER_DATETIMEFORMAT,
			FORMATTER_ROOT,
			FORMATTER_PATH,
			FORMATTER_EXTENSION,
			FORMATTER_COORDINATES,
			FORMATTER_ANGLE_CLASS,
			FORMATTER_AREA_CLASS,
			FORMATTER_DISTANCE_CLASS,
			FORMATTER_FILE_NAME_CLASS,
			FORMATTER_COORDINATE_CLASS,
            FORMATTER_POINT3D_CLASS,
			FORMATTER_STRING_CLASS,
            FORMATTER_BOOLEAN_CLASS,
            FORMATTER_DOUBLE_CLASS, 
			FORMATTER_FORMAT,
			FORMATTER_DISTANCE_CLASS,
			FORMATTER_BOOL_WORD,
			FORMATTER_PROPERTY_FORMATTER,
			FORMATTER_INSTANCE_ID,
			FORMATTER_PROPERTY_FORMATTER2,
			FORMATTER_MASTERBASE,
			FORMATTER_MASTERSYSTEM,
			FORMATTER_MASTERNUMERATOR,
			FORMATTER_MASTERDENOMINATOR,
			FORMATTER_MASTERLABEL,
			FORMATTER_SECONDARYBASE,
			FORMATTER_SECONDARYSYSTEM,
			FORMATTER_SECONDARYNUMERATOR,
			FORMATTER_SECONDARYDENOMINATOR,
			FORMATTER_SECONDARYLABEL,
			FORMATTER_C_FORMAT_STRING,
			FORMATTER_FORMAT_INDEX
        };
		
		/// <summary>
		/// Null until Initialize finishes; read only through the Schema property.
		/// </summary>
		private static ECSchema s_formatterSchema;

    }   // class PropertyFormatter

	/// <summary>
	/// Static-only helper with a private constructor, so it cannot be instantiated.
	/// </summary>
	public class Utils
	{
		private Utils(){}

		/// <summary>
		/// Extracts a Mstn ModelReference from an IECInstance. The ReferenceObject can be 
		/// either a Mstn ModelReference or an Element or null
		/// </summary>
		/// <returns></returns>
		public static ModelReference GetModelRefFromInstance(IECInstance instance)
		{
			if (null == instance)
			{
				return null;
			}
			
			// A ReferenceObject that is itself a ModelReference is returned as it is.
			ModelReference modelRef = instance.ReferenceObject as ModelReference;
			if (null != modelRef)
			{
				return modelRef;
			}
			
			Bentley.Internal.MicroStation.Elements.Element element 
							= instance.ReferenceObject as Bentley.Internal.MicroStation.Elements.Element;
			// A ReferenceObject that is neither a ModelReference nor an Element, including null,
			// yields null.
			if (null == element)
			{
				return null;
			}
			
			// For an element, the model reference comes from the element itself.
			return element.GetModelReference();
		}

	};
}
