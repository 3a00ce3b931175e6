/*
 * Exposes design-file document properties as lightweight EC classes, and for files that are also
 * DWG wrappers, a set of DWG system variables as well. The constructor binds one value type per
 * data kind to a get/set delegate pair and then registers the enabler. The classes and the schema
 * are built lazily on first access. Each property carries a key that comes back to the delegates
 * as propertyData: a DgnFilePropertySelector value means a DgnFileObject member, and a name string
 * means a variable read or written through the DWG wrapper. GetProperties creates the instances
 * whose object becomes the delegates' instanceData.
 */
using System;
using System.Diagnostics;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

using Bentley.Geometry;
using Bentley.Units;
using Bentley.ECXAttributes;
using Bentley.MicroStation;

using DWGInstance = Bentley.Internal.RealDwg.DwgFileWrapper;

using ULong = System.UInt64;
using Int64 = System.Int64;

namespace Bentley.Properties.DgnFileObject
    {
    using DgnFileObject = Bentley.Internal.MicroStation.DgnFileObject;

    /// <summary>
    /// The constructor registers each new instance with PropertyManager.Instance, so creating the
    /// object is also what registers it.
    /// </summary>
    [InstanceOnLoad]
    public class DgnFilePropertyEnabler : BaseObjectPropertyEnabler
        {
        /// <summary>
        /// Cached schema, null until the first Schema read, then reused for every later read.
        /// </summary>
        private IECSchema               m_schema;
        /// <summary>
        /// Lazy caches for the two top-level classes, the system-variable element class and the
        /// design-history element class; each getter fills its own field once and returns the same
        /// object afterwards.
        /// </summary>
        private LightweightClass        m_dgnFilePropertiesClass;
        private LightweightClass        m_dwgFilePropertiesClass;
        private LightweightClass        m_sysVarPropertiesClass;
        private LightweightClass        m_designHistoryStruct;
        /// <summary>
        /// Shared value types, one per data kind. Every property of that kind points at the same
        /// instance, so the delegates must tell properties apart by the propertyData they receive,
        /// not by the type object.
        /// </summary>
        private LightweightStringType   m_string;
        private LightweightInt32Type    m_int;
        private LightweightInt64Type    m_int64;
        private LightweightDateTimeType m_dateTime;
        private LightweightBooleanType  m_boolean;
        private LightweightDoubleType   m_double;
        private LightweightDPoint3dType m_point3d;

        /// <summary>
        /// Constructor for DgnFilePropertyEnabler...
        /// </summary>
        public DgnFilePropertyEnabler () : base ("DgnFilePropertyEnabler", PropertyManager.GetLocalizedString( "DgnFile Properties"))
            {
            // Each value type wraps a get delegate and a set delegate. Properties built later
            // receive these objects, so all seven must be assigned before any class getter runs.
            m_int = new LightweightInt32Type (
                    new LightweightInt32Type.ValueDelegate      (GetIntDelegate),
                    new LightweightInt32Type.SetDelegate        (SetIntDelegate));
            m_int64 = new LightweightInt64Type (
                    new LightweightInt64Type.ValueDelegate      (GetInt64Delegate),
                    new LightweightInt64Type.SetDelegate        (SetInt64Delegate));
            m_string = new LightweightStringType (
                    new LightweightStringType.ValueDelegate     (GetStringDelegate),
                    new LightweightStringType.SetDelegate       (SetStringDelegate));
            m_dateTime = new LightweightDateTimeType (
                    new LightweightDateTimeType.ValueDelegate      (GetDateTimeDelegate),
                    new LightweightDateTimeType.SetDelegate        (SetDateTimeDelegate));
            m_boolean = new LightweightBooleanType (
                    new LightweightBooleanType.ValueDelegate      (GetBooleanDelegate),
                    new LightweightBooleanType.SetDelegate        (SetBooleanDelegate));
            m_double = new LightweightDoubleType (
                    new LightweightDoubleType.ValueDelegate      (GetDoubleDelegate),
                    new LightweightDoubleType.SetDelegate        (SetDoubleDelegate));
            m_point3d = new LightweightDPoint3dType (
                    new LightweightDPoint3dType.ValueDelegate      (GetDPoint3dDelegate),
                    new LightweightDPoint3dType.SetDelegate        (SetDPoint3dDelegate));

            // Registration comes after every value type is assigned, so a read of Schema or a
            // class getter during this call finds them ready.
            PropertyManager.Instance.AddObjectPropertyEnabler (this);
            }

        public override IECSchema Schema    // Only one of these per PropertyEnabler.
            {
            get
                {
                // Built once. Reading DgnFilePropertiesClass also builds DesignHistoryStruct, and
                // reading DwgFilePropertiesClass builds SysVarPropertiesClass, both as array
                // element types, so only the two top-level classes are added here.
                if (null == this.m_schema)
                    {
                    m_schema = new ECSchema ("DgnFileSchema", 1, 0, "dgnfile");
                    m_schema.AddClass (DgnFilePropertiesClass);
                    m_schema.AddClass (DwgFilePropertiesClass);
                    }
                return m_schema;
                }
            }
        /// <summary>
        /// Reads integer properties. An enum propertyData marks a DgnFileObject property: Format
        /// and the two version numbers are cast to int, and any other selector gives 0. Any other
        /// propertyData is taken as a system-variable name and read from the DWG wrapper; an empty
        /// name gives 0. propertyData must be non-null, because GetType is called on it.
        /// arrayIndexIn is not used.
        /// </summary>
        private int GetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            if (true == propertyDataIn.GetType().IsEnum)
                {
                DgnFilePropertySelector filePropSelector    = (DgnFilePropertySelector) propertyDataIn;
                DgnFileObject           dgnFileObject       = (DgnFileObject) (instanceDataIn);

                switch (filePropSelector)
                    {
                    // Format's int value is what the Format property's choice list in
                    // FillGeneralDgnFileProperties matches against, so -1 displays as Unknown and
                    // 3 as V8.
                    case DgnFilePropertySelector.Format:                return ((int)dgnFileObject.Format);
                    case DgnFilePropertySelector.FormatMajorVersion:    return ((int)dgnFileObject.FormatMajorVersion);
                    case DgnFilePropertySelector.FormatMinorVersion:    return ((int)dgnFileObject.FormatMinorVersion);
                    default: break;
                    }
                }
            else
                {
                // Non-enum propertyData must be a string, since pstr is used without a null check.
                string                  pstr                = propertyDataIn as string;
                // Casts directly, so the instance data on this path must be the DWG wrapper.
                DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

                // An empty name skips the wrapper call and falls through to the 0 below.
                if (0 < pstr.Length)
                    {
                    return (dwgInstance.GetInteger (pstr));
                    }
                }

            return 0;
            }
        /// <summary>
        /// Writes integer system variables by name only; there is no selector branch. The value
        /// goes to the wrapper under pstr, and an empty name writes nothing.
        /// </summary>
        private void SetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, int valueIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            if (0 < pstr.Length)
                {
                dwgInstance.SetInteger (pstr, valueIn);
                }
            }

        /// <summary>
        /// Only Filesize is answered. Every other selector, and any non-enum propertyData, gives 0.
        /// </summary>
        private Int64 GetInt64Delegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            if (true == propertyDataIn.GetType().IsEnum)
                {
                DgnFilePropertySelector filePropSelector    = (DgnFilePropertySelector) propertyDataIn;
                DgnFileObject           dgnFileObject       = (DgnFileObject) (instanceDataIn);

                switch (filePropSelector)
                    {
                    case DgnFilePropertySelector.Filesize:      return (dgnFileObject.Filesize);
                    default: break;
                    }
                }

            return 0;
            }
        private void SetInt64Delegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, Int64 valueIn)
            {
            }

        /// <summary>
        /// Reads string properties. Selector values map to the DgnFileObject's document fields. The
        /// three DesignHistoryRev selectors belong to the revision element class and pass
        /// arrayIndexIn to DesignHistoryObject as the revision index. A non-enum propertyData is a
        /// system-variable name read from the DWG wrapper.
        /// </summary>
        private string GetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            if (true == propertyDataIn.GetType().IsEnum)
                {
                DgnFilePropertySelector filePropSelector    = (DgnFilePropertySelector) propertyDataIn;
                DgnFileObject           dgnFileObject       = (DgnFileObject) (instanceDataIn);

                switch (filePropSelector)
                    {
                    case DgnFilePropertySelector.Author:                    return dgnFileObject.Author;
                    case DgnFilePropertySelector.Client:                    return dgnFileObject.Client;
                    case DgnFilePropertySelector.Comments:                  return dgnFileObject.Comments;
                    case DgnFilePropertySelector.Company:                   return dgnFileObject.Company;
                    case DgnFilePropertySelector.Editor:                    return dgnFileObject.Editor;
                    case DgnFilePropertySelector.Filename:                  return dgnFileObject.Filename;
                    case DgnFilePropertySelector.Keywords:                  return dgnFileObject.Keywords;
                    case DgnFilePropertySelector.LastSavedBy:               return dgnFileObject.LastSavedBy;
                    case DgnFilePropertySelector.Manager:                   return dgnFileObject.Manager;
                    case DgnFilePropertySelector.RevisionNumber:            return dgnFileObject.RevisionNumber;
                    case DgnFilePropertySelector.Subject:                   return dgnFileObject.Subject;
                    case DgnFilePropertySelector.Title:                     return dgnFileObject.Title;
                    // arrayIndexIn is the element index within the DesignRevisions array. That
                    // array's element count comes from GetDesignHistoryRevCountDelegate, which
                    // reads the same DesignHistoryObject.
                    case DgnFilePropertySelector.DesignHistoryRevNumber:    return dgnFileObject.DesignHistoryObject.get_DesignHistoryRevisionNumber (arrayIndexIn);
                    case DgnFilePropertySelector.DesignHistoryRevAuthor:    return dgnFileObject.DesignHistoryObject.get_DesignHistoryRevisionAuthor (arrayIndexIn);
                    case DgnFilePropertySelector.DesignHistoryRevNote:      return dgnFileObject.DesignHistoryObject.get_DesignHistoryRevisionNote (arrayIndexIn);
                    default: break;
                    }
                }
            else
                {
                string                  pstr                = propertyDataIn as string;
                DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

                // An empty name skips the wrapper and falls through to the empty-string result.
                if (0 < pstr.Length)
                    {
                    return (dwgInstance.GetString (pstr));
                    }
                }

            // Unmatched selectors and empty names return an empty string rather than null.
            return "";
            }
        /// <summary>
        /// Writes string properties. Only nine selectors are handled: Author, Client, Comments,
        /// Company, Keywords, LastSavedBy, Manager, Subject and Title. Editor, Filename,
        /// RevisionNumber and the design-history fields reach the default and change nothing.
        /// Name-keyed values go to the DWG wrapper.
        /// </summary>
        private void SetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, string valueIn)
            {
            if (true == propertyDataIn.GetType().IsEnum)
                {
                DgnFilePropertySelector filePropSelector    = (DgnFilePropertySelector) propertyDataIn;
                DgnFileObject           dgnFileObject       = (DgnFileObject) (instanceDataIn);

                switch (filePropSelector)
                    {
                    case DgnFilePropertySelector.Author:                    dgnFileObject.Author = valueIn; break;
                    case DgnFilePropertySelector.Client:                    dgnFileObject.Client = valueIn; break;
                    case DgnFilePropertySelector.Comments:                  dgnFileObject.Comments = valueIn; break;
                    case DgnFilePropertySelector.Company:                   dgnFileObject.Company = valueIn; break;
                    case DgnFilePropertySelector.Keywords:                  dgnFileObject.Keywords = valueIn; break;
                    case DgnFilePropertySelector.LastSavedBy:               dgnFileObject.LastSavedBy = valueIn; break;
                    case DgnFilePropertySelector.Manager:                   dgnFileObject.Manager = valueIn; break;
                    case DgnFilePropertySelector.Subject:                   dgnFileObject.Subject = valueIn; break;
                    case DgnFilePropertySelector.Title:                     dgnFileObject.Title = valueIn; break;
                    default: break;
                    }
                }
            else
                {
                string                  pstr                = propertyDataIn as string;
                DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

                // The same empty-name guard as the getters: nothing is written for an empty name.
                if (0 < pstr.Length)
                    {
                    dwgInstance.SetString (pstr, valueIn);
                    }
                }
            }

        /// <summary>
        /// Reads date properties through an out parameter. propertyData is cast to the selector
        /// with no enum check, and every date property built in this class uses a selector key:
        /// CreateDate, PlotDate, SaveDate and the revision Date field.
        /// </summary>
        private void GetDateTimeDelegate (out DateTime dateTimeOut, object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            DgnFilePropertySelector filePropSelector    = (DgnFilePropertySelector) propertyDataIn;
            DgnFileObject           dgnFileObject       = (DgnFileObject) (instanceDataIn);
            // The out parameter must be assigned on every path, so it starts as the default
            // DateTime, and unmatched selectors return that value.
            dateTimeOut = new DateTime();

            switch (filePropSelector)
                {
                case DgnFilePropertySelector.CreateDate:                dateTimeOut = dgnFileObject.CreateDate; break;
                case DgnFilePropertySelector.PlotDate:                  dateTimeOut = dgnFileObject.PlotDate; break;
                case DgnFilePropertySelector.SaveDate:                  dateTimeOut = dgnFileObject.SaveDate; break;
                // The revision date is indexed by arrayIndexIn, the same way as the revision
                // strings in GetStringDelegate.
                case DgnFilePropertySelector.DesignHistoryRevDate:      dateTimeOut = dgnFileObject.DesignHistoryObject.get_DesignHistoryRevisionDate (arrayIndexIn); break;
                default: break;
                }
            return;
            }
        private void SetDateTimeDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, ref DateTime valueIn)
            {
            System.Diagnostics.Debug.WriteLine ("Setting DateTime");
            }

        /// <summary>
        /// Reads double system variables by name. There is no selector branch, because every double
        /// property built here uses a name string. An empty name gives 0.0.
        /// </summary>
        private double GetDoubleDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            // Values pass through unscaled, unlike points, which GetDPoint3dDelegate converts from
            // storage units.
            if (0 < pstr.Length)
                {
                return dwgInstance.GetDouble (pstr);
                }

            return 0.0;
            }
        /// <summary>
        /// Writes double system variables by name, unscaled; an empty name writes nothing.
        /// </summary>
        private void SetDoubleDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, double valueIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            if (0 < pstr.Length)
                {
                dwgInstance.SetDouble (pstr, valueIn);
                }
            }

        /// <summary>
        /// Selector-keyed properties have no boolean values, so an enum propertyData returns false
        /// before any string cast. Every true/false property built here uses a name string.
        /// </summary>
        private bool GetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            if (false == propertyDataIn.GetType().IsEnum)
                {
                string                  pstr                = propertyDataIn as string;
                DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

                if (0 < pstr.Length)
                    {
                    return dwgInstance.GetBoolean (pstr);
                    }
                }
            return false;
            }
        /// <summary>
        /// Writes boolean system variables by name; an empty name writes nothing.
        /// </summary>
        private void SetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, bool valueIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            if (0 < pstr.Length)
                {
                dwgInstance.SetBoolean (pstr, valueIn);
                }
            }

        /// <summary>
        /// Reads point system variables and returns them in meters. INSBASE is read from the model
        /// reference's InsertionBase and converted with PropertyManager.UORsToMeters. Other names
        /// are read from the wrapper and divided by StorageUnitsPerMeter: with 1000 units per
        /// meter, a stored (2500, 0, 500) becomes (2.5, 0, 0.5). An empty name gives the origin.
        /// </summary>
        private void GetDPoint3dDelegate (out DPoint3d pointOut, object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            // Starts at the origin so the out parameter is defined on every path, including the
            // empty-name path.
            pointOut = new DPoint3d (0.0, 0.0, 0.0);

            switch (propertyDataIn as string)
                {
                case "INSBASE":
                    {
                    // This cast needs the wrapper to be a DgnFileObject too. GetProperties builds
                    // the DWG instance only after the source has passed its DgnFileObject check.
                    pointOut = ((DgnFileObject)dwgInstance).ModelReference.InsertionBase;
                    PropertyManager.UORsToMeters (ref pointOut, ((DgnFileObject)dwgInstance).ModelReference);
                    break;
                    }
                default:
                    {
                    if (0 < pstr.Length)
                        {
                        pointOut = dwgInstance.GetDPoint3d (pstr);
                        // The value is storage units per meter despite the local's name, so
                        // dividing by it converts storage units to meters.
                        double gridUnits2Inch = ((DgnFileObject)dwgInstance).ModelReference.StorageUnitsPerMeter;

                        // Guards the division. A zero or negative factor returns the point in raw
                        // storage units.
                        if (0.0 < gridUnits2Inch)
                            {
                            pointOut.ScaleInPlace (1.0 / gridUnits2Inch);
                            }
                        }
                    break;
                    }
                }
            return;
            }
        /// <summary>
        /// Inverse of GetDPoint3dDelegate: meter values come in and are converted back before
        /// storing. INSBASE goes through MetersToUORs onto InsertionBase. Other names are
        /// multiplied by StorageUnitsPerMeter, so (2.5, 0, 0.5) at 1000 units per meter is stored
        /// as (2500, 0, 500). valueIn is passed by ref, so the caller's point is also changed by
        /// the conversion.
        /// </summary>
        private void SetDPoint3dDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn, ref DPoint3d valueIn)
            {
            string                  pstr                = propertyDataIn as string;
            DWGInstance             dwgInstance         = (DWGInstance) (instanceDataIn);

            switch (propertyDataIn as string)
                {
                case "INSBASE":
                    {
                    // Converting before the assignment means InsertionBase receives model units,
                    // matching the UORsToMeters call on read.
                    PropertyManager.MetersToUORs (ref valueIn , ((DgnFileObject)dwgInstance).ModelReference);
                    ((DgnFileObject)dwgInstance).ModelReference.InsertionBase = valueIn;
                    break;
                    }
                default:
                    {
                    if (0 < pstr.Length)
                        {
                        // Uses the same factor as the getter, so a read after a write returns the
                        // meter values that were set.
                        double gridUnits2Inch = ((DgnFileObject)dwgInstance).ModelReference.StorageUnitsPerMeter;

                        if (0.0 < gridUnits2Inch)
                            {
                            // Scaling happens before SetDPoint3d so the wrapper stores storage
                            // units, matching the division done on read. A non-positive factor
                            // stores the value unscaled.
                            valueIn.ScaleInPlace (gridUnits2Inch);
                            }

                        dwgInstance.SetDPoint3d (pstr, valueIn);
                        }
                    break;
                    }
                }
            }
        /// <summary>
        /// Element class for the DesignRevisions array. It holds four fields, Number, Date, Author
        /// and Note, each keyed by a design-history selector so the string and date getters pick
        /// the revision by arrayIndexIn. It is built once and cached.
        /// </summary>
        private LightweightClass     DesignHistoryStruct
            {
            get
                {
                if (null == this.m_designHistoryStruct)
                    {
                    m_designHistoryStruct = new LightweightClass ("DgnHistoryProperties", true);
                    // One standard-category attribute instance is shared by all four fields.
                    IECInstance atts = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.Standard);

                    // The revision fields have no DWG counterpart, so null is passed as the DWG
                    // name.
                    AddProperty (m_designHistoryStruct, 
                            LightweightPropertyHelper.CreateStringProperty ("Number", PropertyManager.GetLocalizedString("Number"), m_string, DgnFilePropertySelector.DesignHistoryRevNumber, 699, atts, true), null);

                    AddProperty (m_designHistoryStruct, 
                            LightweightPropertyHelper.CreateProperty     ("Date", PropertyManager.GetLocalizedString("Date"), m_dateTime, DgnFilePropertySelector.DesignHistoryRevDate, 698, atts, true), null);

                    AddProperty (m_designHistoryStruct, 
                            LightweightPropertyHelper.CreateStringProperty ("Author", PropertyManager.GetLocalizedString("Author"), m_string, DgnFilePropertySelector.DesignHistoryRevAuthor, 697, atts, true), null);

                    AddProperty (m_designHistoryStruct, 
                            LightweightPropertyHelper.CreateStringProperty ("Note", PropertyManager.GetLocalizedString("Note"), m_string, DgnFilePropertySelector.DesignHistoryRevNote, 696, atts, true), null);
                    }
                return m_designHistoryStruct;
                }
            }
        /// <summary>
        /// Serves two roles: it is the count delegate of the DesignRevisions array and the value
        /// delegate of the DesignRevisionCount property, so both report the same number.
        /// propertyData and arrayIndexIn are ignored.
        /// </summary>
        private int GetDesignHistoryRevCountDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            DgnFileObject dgnFileObject = (DgnFileObject) (instanceDataIn);
            return dgnFileObject.DesignHistoryObject.DesignHistoryRevisionCount;
            }
        /// <summary>
        /// Tags the property with a DWG name when one is given, then adds it. A null dwgName skips
        /// the tagging.
        /// </summary>
        private void AddProperty (LightweightClass propertiesClassIn, IECProperty property, string dwgName)
            {
            if (null != dwgName)
                ECPropertyPane.SetDWGPropertyName (property, dwgName);

            propertiesClassIn.Add (property);
            return;
            }
        /// <summary>
        /// Fills in the general design file properties.
        /// </summary>
        private void FillGeneralDgnFileProperties (LightweightClass propertiesClassIn)
            {
            // A single category attribute is shared by every general property below.
            IECInstance     atts    = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.Standard);

            // The choice values pair with descrs by position: -1 Unknown, 0 Current, 1 V7, 2 V8,
            // up to 6 3DS. Both arrays hold eight entries, so a new format must be inserted at the
            // same index in both.
            int[] intVals       = {-1, 0, 1, 2, 3, 4, 5, 6};
            string[] descrs     = {PropertyManager.GetLocalizedString("Unknown"), PropertyManager.GetLocalizedString("Current"), PropertyManager.GetLocalizedString("V7"), PropertyManager.GetLocalizedString("V8"), 
		                           PropertyManager.GetLocalizedString("DWG"), PropertyManager.GetLocalizedString("DXF"), PropertyManager.GetLocalizedString("PDF"), PropertyManager.GetLocalizedString("3DS")};

            // Array of DesignHistoryStruct elements whose length comes from the revision count.
            // Reading DesignHistoryStruct here builds that element class on first use.
            LightweightArrayType    designHistoryRevisions  = new LightweightArrayType (DesignHistoryStruct, new LightweightArrayType.CountDelegate (GetDesignHistoryRevCountDelegate));
            // Uses its own int type instead of the shared m_int, because the count has its own
            // getter and a null setter.
            LightweightInt32Type    designHistoryRevCount   = new LightweightInt32Type (new LightweightInt32Type.ValueDelegate (GetDesignHistoryRevCountDelegate), null);
            // The fourth argument is the key that reaches the delegates as propertyData. The
            // trailing AddProperty argument is the DWG name, or null when there is none.
            AddProperty (propertiesClassIn,
                    LightweightPropertyHelper.CreateStringProperty ("Author", PropertyManager.GetLocalizedString("Author"), m_string, DgnFilePropertySelector.Author, 999, atts, false), "Author");
            AddProperty (propertiesClassIn,   
                    LightweightPropertyHelper.CreateStringProperty ("Client", PropertyManager.GetLocalizedString("Client"), m_string, DgnFilePropertySelector.Client, 998, atts, false), null);
            AddProperty (propertiesClassIn,   
                    LightweightPropertyHelper.CreateStringProperty ("Comments", PropertyManager.GetLocalizedString("Comments"), m_string, DgnFilePropertySelector.Comments, 997, atts, false), "Comments");
            AddProperty (propertiesClassIn,   
                    LightweightPropertyHelper.CreateStringProperty ("Company", PropertyManager.GetLocalizedString("Company"), m_string, DgnFilePropertySelector.Company, 996, atts, false), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateDateTimeProperty ("CreateDate", PropertyManager.GetLocalizedString("CreateDate"), m_dateTime, DgnFilePropertySelector.CreateDate, 886, atts, true), "CreateDate");
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("Editor", PropertyManager.GetLocalizedString("Editor"), m_string, DgnFilePropertySelector.Editor, 899, atts, true), null);
            AddProperty (propertiesClassIn, 
                    LightweightPropertyHelper.CreateFileNameProperty ("FileName", PropertyManager.GetLocalizedString("FileName"), m_string, DgnFilePropertySelector.Filename, 898, atts, true), "Filename");
            // FileSize is kept in a local so that FilesizePropertyFormatter's extended type can be
            // set on it after it is created with Standard.
            IECProperty fsz = LightweightPropertyHelper.CreateInt64Property ("FileSize", PropertyManager.GetLocalizedString("FileSize"), m_int64, DgnFilePropertySelector.Filesize, 897, atts, ECPropertyPane.PropertyExtendedType.Standard, true, null, null);
            AddProperty (propertiesClassIn, 
                    fsz, "Filesize");
            ECPropertyPane.SetExtendedType (fsz, FilesizePropertyFormatter.FileSizeExtendedType);
            // Format passes descrs and intVals as its choice list; the two version numbers pass
            // null and display as plain integers.
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateIntProperty ("Format", PropertyManager.GetLocalizedString("Format"), m_int, DgnFilePropertySelector.Format, 896, atts, ECPropertyPane.PropertyExtendedType.Standard, true, descrs,  intVals), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateIntProperty ("FormatMajorVersion", PropertyManager.GetLocalizedString("FormatMajorVersion"), m_int, DgnFilePropertySelector.FormatMajorVersion, 895, atts, ECPropertyPane.PropertyExtendedType.Standard, true, null, null), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateIntProperty ("FormatMinorVersion", PropertyManager.GetLocalizedString("FormatMinorVersion"), m_int, DgnFilePropertySelector.FormatMinorVersion, 894, atts, ECPropertyPane.PropertyExtendedType.Standard, true, null, null), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("Keywords", PropertyManager.GetLocalizedString("Keywords"), m_string, DgnFilePropertySelector.Keywords, 892, atts, false), "Keywords");
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("LastSavedBy", PropertyManager.GetLocalizedString("LastSavedBy"), m_string, DgnFilePropertySelector.LastSavedBy, 891, atts, true), "LastSavedBy");
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("Manager", PropertyManager.GetLocalizedString("Manager"), m_string, DgnFilePropertySelector.Manager, 890, atts, false), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateDateTimeProperty ("PlotDate", PropertyManager.GetLocalizedString("PlotDate"), m_dateTime, DgnFilePropertySelector.PlotDate, 885, atts, true), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("RevisionNumber", PropertyManager.GetLocalizedString("RevisionNumber"), m_string, DgnFilePropertySelector.RevisionNumber, 889, atts, true), null);
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateDateTimeProperty ("SaveDate", PropertyManager.GetLocalizedString("SaveDate"), m_dateTime, DgnFilePropertySelector.SaveDate, 884, atts, true), "SaveDate");
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("Subject", PropertyManager.GetLocalizedString("Subject"), m_string, DgnFilePropertySelector.Subject, 888, atts, false), "Subject");
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateStringProperty ("Title", PropertyManager.GetLocalizedString("Title"), m_string, DgnFilePropertySelector.Title, 887, atts, false), "Title");
            // The DgnFilePropertySelector key here is not read by the count getter, which uses
            // only the instance.
            AddProperty (propertiesClassIn,  
                    LightweightPropertyHelper.CreateIntProperty ("DesignRevisionCount", PropertyManager.GetLocalizedString("DesignRevisionCount"), designHistoryRevCount, DgnFilePropertySelector.DesignHistoryRevCount, 799, atts, ECPropertyPane.PropertyExtendedType.Standard, true, null, null), null);

            // The revisions array gets 0 as its key instead of a selector. Its pane options are
            // then set: always-expand off and the tabular extended type.
            LightweightProperty dhRevs = LightweightPropertyHelper.CreateProperty ("DesignRevisions", PropertyManager.GetLocalizedString("DesignRevisions"), designHistoryRevisions, 0, 798, atts, false);
            ECPropertyPane.SetAlwaysExpand (dhRevs, false);
            ECPropertyPane.SetExtendedType (dhRevs, ECPropertyPane.PropertyExtendedType.Tabular);
            AddProperty (propertiesClassIn, dhRevs, null);
            return;
            }

        /// <summary>
        /// Fills in the DWG system variable properties.
        /// </summary>
        private void FillDwgFileProperties (LightweightClass propertiesClassIn)
            {
            // For the system variables, every key is the upper-case variable name string that the
            // delegates pass to the DWG wrapper, and the display label argument is null.
            IECInstance     atts     = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.Standard);

            // Values pair with labels by position: 1 Scientific, 2 Decimal, up to 5 Fractional.
            // The same pair serves lunits and dimlunit.
            int[] angIntVals            = {1, 2, 3, 4, 5};
            string[] angDescrs          = {PropertyManager.GetLocalizedString("Scientific"), PropertyManager.GetLocalizedString("Decimal"), PropertyManager.GetLocalizedString("Engineering"), PropertyManager.GetLocalizedString("Architectural"), PropertyManager.GetLocalizedString("Fractional")};

            // Twenty-one values, 0 to 20, against twenty-one unit labels: for example 0 is
            // Undefined, 4 Millimeters and 6 Meters.
            int[] insIntVals            = {0,1,2,3,4,5,6,7,8,9,10,
                                           11,12,13,14,15,16,17,18,19,20};
            string[] insDescrs          = {PropertyManager.GetLocalizedString("Undefined"), PropertyManager.GetLocalizedString("Inches"), PropertyManager.GetLocalizedString("Feet"), PropertyManager.GetLocalizedString("Miles"), 
				                           PropertyManager.GetLocalizedString("Millimeters"), PropertyManager.GetLocalizedString("Centimeters"), PropertyManager.GetLocalizedString("Meters"), 
                                           PropertyManager.GetLocalizedString("Kilometers"), PropertyManager.GetLocalizedString("Microinches"), PropertyManager.GetLocalizedString("Mils"), 
				                           PropertyManager.GetLocalizedString("Yards"), PropertyManager.GetLocalizedString("Angstroms"), PropertyManager.GetLocalizedString("Nanometers"), 
				                           PropertyManager.GetLocalizedString("Microns"), PropertyManager.GetLocalizedString("Decimeters"), PropertyManager.GetLocalizedString("Dekameters"), 
				                           PropertyManager.GetLocalizedString("Hectometers"), PropertyManager.GetLocalizedString("Gigameters"), PropertyManager.GetLocalizedString("Astronomical"), 
				                           PropertyManager.GetLocalizedString("LightYears"), PropertyManager.GetLocalizedString("Parsecs")};

            int[] proxyIntVals          = {0, 1};
            string[] proxyDescrs        = {PropertyManager.GetLocalizedString("ProxyGraphicsOff"), PropertyManager.GetLocalizedString("ProxyGraphicsOn")};

            int[] metIntVals            = {0, 1};
            string[] metDescrs          = {PropertyManager.GetLocalizedString("English"), PropertyManager.GetLocalizedString("Metric")};

            // Forty-five codepage values, 0 to 44, against forty-five labels. Only Undefined is
            // localized; the rest are literal names. Pairing is positional, so one insertion
            // shifts every later label.
            int[] cpgIntVals            = {0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,
                                           23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42,43,44};
            string[] cpgDescrs          = {PropertyManager.GetLocalizedString("Undefined"), "ASCII", "ISO8859-1", "ISO8859-2", "ISO8859-3", "ISO8859-4", "ISO8859-5", 
				                           "ISO8859-6", "ISO8859-7", "ISO8859-8", "ISO8859-9", "DOS437", "DOS850", "DOS852", "DOS855", "DOS857", "DOS860", "DOS861", "DOS863", 
				                           "DOS864", "DOS865", "DOS869", "DOS932", "MAC-ROMAN", "BIG5", "KSC5601", "JOHAB", "DOS866", "ANSI 1250", "ANSI 1251", "ANSI 1252", 
				                           "GB2312", "ANSI 1253", "ANSI 1254", "ANSI 1255", "ANSI 1256", "ANSI 1257", "ANSI 874", "ANSI 932", "ANSI 936", "ANSI 949", "ANSI 950", 
				                           "ANSI 1361", "ANSI 1200", "ANSI 1258"};

            // Integer variables without a choice list (luprec, aunits, treedepth and others)
            // display as plain numbers.
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("lunits", null, m_int, "LUNITS", 599, atts, ECPropertyPane.PropertyExtendedType.Standard, false, angDescrs, angIntVals), "lunits");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("luprec", null, m_int, "LUPREC", 598, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "luprec");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("aunits", null, m_int, "AUNITS", 597, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "aunits");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("auprec", null, m_int, "AUPREC", 596, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "auprec");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("insunits", null, m_int, "INSUNITS", 595, atts, ECPropertyPane.PropertyExtendedType.Standard, false, insDescrs,  insIntVals), "insunits");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("treedepth", null, m_int, "TREEDEPTH", 594, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "treedepth");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("cecolor", null, m_int, "CECOLOR", 593, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "cecolor");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("proxygraphics", null, m_int, "PROXYGRAPHICS", 592, atts, ECPropertyPane.PropertyExtendedType.Standard, false, proxyDescrs, proxyIntVals), "proxygraphics");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("measurement", null, m_int, "MEASUREMENT", 591, atts, ECPropertyPane.PropertyExtendedType.Standard, false, metDescrs, metIntVals), "measurement");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("isolines", null, m_int, "ISOLINES", 589, atts, ECPropertyPane.PropertyExtendedType.Standard, false), "isolines");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("dimlunit", null, m_int, "DIMLUNIT", 587, atts, ECPropertyPane.PropertyExtendedType.Standard, false, angDescrs, angIntVals), "dimlunit");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateIntProperty ("dwgcodepage", null, m_int, "DWGCODEPAGE", 585, atts, ECPropertyPane.PropertyExtendedType.Standard, true, cpgDescrs, cpgIntVals), "dwgcodepage");

            // The point variables go through GetDPoint3dDelegate, so they are shown in meters;
            // insbase is read through the model reference instead of the wrapper.
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("extmin", null, m_point3d, "EXTMIN", 499,  atts, true), "extmin");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("extmax", null, m_point3d, "EXTMAX", 498,  atts, true), "extmax");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("limmin", null, m_point3d, "LIMMIN", 495,  atts, true), "limmin");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("limmax", null, m_point3d, "LIMMAX", 494,  atts, true), "limmax");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("insbase", null, m_point3d, "INSBASE", 491, atts, false), "insbase");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("ucsorg", null, m_point3d, "UCSORG", 490,  atts, true), "ucsorg");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("ucsxdir", null, m_point3d, "UCSXDIR", 489,  atts, true), "ucsxdir");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDPoint3dProperty ("ucsydir", null, m_point3d, "UCSYDIR", 488,  atts, true), "ucsydir");

            // The true/false variables reach the wrapper's GetBoolean and SetBoolean by name.
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("tilemode", null, m_boolean, "TILEMODE", 399,  atts, true), "tilemode");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("fillmode", null, m_boolean, "FILLMODE", 398, atts, true), "fillmode");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("orthomode", null, m_boolean, "ORTHOMODE", 397, atts, true), "orthomode");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("qtextmode", null, m_boolean, "QTEXTMODE", 396, atts, true), "qtextmode");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("mirrtext", null, m_boolean, "MIRRTEXT", 395, atts, true), "mirrtext");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("attmode", null, m_boolean, "ATTMODE", 394, atts, true), "attmode");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("dispsilh", null, m_boolean, "DISPSILH", 393, atts, true), "dispsilh");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("dimaso", null, m_boolean, "DIMASO", 392, atts, true), "dimaso");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("limcheck", null, m_boolean, "LIMCHECK", 391, atts, true), "limcheck");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("psltscale", null, m_boolean, "PSLTSCALE", 388, atts, true), "psltscale");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateTrueFalseProperty ("pstylemode", null, m_boolean, "PSTYLEMODE", 387, atts, true), "pstylemode");

            // The double variables pass through unchanged, with no unit scaling.
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("ltscale", null, m_double, "LTSCALE", 299, atts, false), "ltscale");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("celtscale", null, m_double, "CELTSCALE", 298, atts, false), "celtscale");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("textsize", null, m_double, "TEXTSIZE", 297, atts, false), "textsize");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("elevation", null, m_double, "ELEVATION", 296, atts, false), "elevation");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("thickness", null, m_double, "THICKNESS", 294, atts, false), "thickness");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("angbase", null, m_double, "ANGBASE", 293, atts, false), "angbase");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("psvpscale", null, m_double, "PSVPSCALE", 292, atts, false), "psvpscale");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("dimscale", null, m_double, "DIMSCALE", 291, atts, false), "dimscale");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("dimlfac", null, m_double, "DIMLFAC", 290, atts, false), "dimlfac");
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateDoubleProperty ("facetres", null, m_double, "FACETRES", 289, atts, false), "facetres");

            // HyperlinkBase is the only string variable; it uses the name path of the string
            // delegates.
            AddProperty (propertiesClassIn, LightweightPropertyHelper.CreateStringProperty ("HyperlinkBase", null, m_string, "HYPERLINKBASE", 199, atts, false), "HyperlinkBase");

            return;
            }

        /// <summary>
        /// Built on first read. Filling it adds the general properties and, through the revisions
        /// array, builds DesignHistoryStruct.
        /// </summary>
        private LightweightClass     DgnFilePropertiesClass
            {
            get
                {
                if (null == this.m_dgnFilePropertiesClass)
                    {
                    m_dgnFilePropertiesClass = new LightweightClass ("DgnFileProperties");
                    FillGeneralDgnFileProperties (m_dgnFilePropertiesClass);
                    }
                return m_dgnFilePropertiesClass;
                }
            }
        /// <summary>
        /// Element class of the SystemVariables array. It is built once, when
        /// DwgFilePropertiesClass first needs it.
        /// </summary>
        private LightweightClass     SysVarPropertiesClass
            {
            get
                {
                if (null == this.m_sysVarPropertiesClass)
                    {
                    m_sysVarPropertiesClass = new LightweightClass ("SysVarProperties", true);
                    FillDwgFileProperties (m_sysVarPropertiesClass);
                    }
                return m_sysVarPropertiesClass;
                }
            }
        /// <summary>
        /// Return the number of elements currently in the collection.
        /// </summary>
        private int GetSystemVariableCountDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            // The variables form a one-element array. Each variable is read from the wrapper by
            // name, and none of the name-path delegates uses arrayIndexIn, so every index would
            // show the same values.
            return 1;
            }
        /// <summary>
        /// The top-level DWG class holds a single property, SystemVariables, so every system
        /// variable appears grouped under that one entry.
        /// </summary>
        private LightweightClass     DwgFilePropertiesClass
            {
            get
                {
                if (null == this.m_dwgFilePropertiesClass)
                    {
                    m_dwgFilePropertiesClass = new LightweightClass ("DwgFileProperties");
                    IECInstance atts = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.Standard);
                    // Reading SysVarPropertiesClass here triggers FillDwgFileProperties on first
                    // use.
                    LightweightArrayType systemVariables = new LightweightArrayType (SysVarPropertiesClass, new LightweightArrayType.CountDelegate (GetSystemVariableCountDelegate));
                    LightweightProperty dsys = LightweightPropertyHelper.CreateProperty ("SystemVariables", PropertyManager.GetLocalizedString("SystemVariables"), 
                            systemVariables, DgnFilePropertySelector.SystemVariables, 300, atts, false);
                    ECPropertyPane.SetAlwaysExpand (dsys, false);
                    AddProperty (m_dwgFilePropertiesClass, dsys, null);
                    }
                return m_dwgFilePropertiesClass;
                }
            }
        /// <summary>
        /// Returns the requested list of instances corresponding to the passed-in input object.
        /// </summary>
        public override PropertyStatus GetProperties (ECInstanceList propertyListOut, object sourceObjectIn)
            { 
            // A source that is not a DgnFileObject adds nothing and returns NoProperties.
            DgnFileObject dgnFileObject = sourceObjectIn as DgnFileObject;
            if (null == dgnFileObject)
                return PropertyStatus.NoProperties;

            // Every DgnFileObject gets a DgnFileProperties instance, and the object becomes the
            // instance data seen by the selector branches of the delegates.
            propertyListOut.Add (DgnFilePropertiesClass.CreateInstance ((dgnFileObject)));

            // A second instance is added only when the same object is also a DWG wrapper, so one
            // object serves both classes and the INSBASE casts to DgnFileObject hold.
            DWGInstance dwgInstance = sourceObjectIn as DWGInstance;
            if (null != dwgInstance)
                {
                propertyListOut.Add (DwgFilePropertiesClass.CreateInstance ((dwgInstance)));
                }

            return PropertyStatus.Success;
            }

        public virtual PropertyStatus EvaluateProperty (out object valueOut, string classNameIn, string accessStringIn, object sourceObjIn)
            {
            valueOut = null;
            return PropertyStatus.NoProperties;
            }
        } // DgnFilePropertyEnabler
    }
