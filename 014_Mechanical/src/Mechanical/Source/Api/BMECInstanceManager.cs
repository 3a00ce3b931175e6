using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Bentley.Ustn;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.DGNECPlugin;
using Bentley.Plant.TypeConverters;
using Bentley.ECSystem;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.EC.Persistence;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Singleton that manages access to the default BMEC instances.
    /// </summary>
    public partial class BMECInstanceManager : IDisposable
    {
        static BMECInstanceManager   s_instance = null;      
        string                      _path;
        Hashtable                   _instances;
        bool                        _readOnly;

        IECSchema                   _schema;

        InstanceCacheManager        _instanceCacheManager;      // Instance Cache

        /// <summary>
        /// Store a list the nozzle instance MODIFIER_CLASS_NAMES in the Nozzle Type Map for display
        /// in the  PBE.  This list contains the DisplayLabel and IECClass.
        /// </summary>
        Dictionary<string, IECClass >     _nozzleTypes;

        Dictionary<string, string>  _alwaysInitClasses;

        List<string>                _alwaysInitProperties;

        Hashtable                   _numberHashtable;

        public Dictionary<string, string> GuidCache;

        public BMECInstanceManager()
        {
            _instances = new Hashtable();
            _instanceCacheManager = new InstanceCacheManager();
            // LoadInstanceFile adds to _instances, so the table must exist before this call.
            LoadInstances();
            _numberHashtable = null;
            GuidCache = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the BMECInstanceManager singleton.
        /// </summary>
        /// <returns>BMECInstanceManager singleton.</returns>
        static public BMECInstanceManager Instance
        {
            get
            {   
                // The first access constructs the manager, which reads every instance file.
                // Creation is not guarded by a lock.
                if ( null == s_instance )
                    s_instance = new BMECInstanceManager();
                return s_instance;
            }           
        }

        /// <summary>
        /// Returns the InstanceCacheManager cache manager.
        /// </summary>
        /// <returns>InstanceCacheManager cache manager.</returns>
        public InstanceCacheManager CacheManager
        {
            get
            {
                return _instanceCacheManager;
            }
        }

        /// <summary>
        /// Returns true if the instance manager is read only.
        /// </summary>
        /// <returns>true if the instance manager is read only.</returns>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
        }

        /// <summary>
        /// Returns the schema.
        /// </summary>
        /// <returns>the schema.</returns>
        public IECSchema Schema
        {
            get
            {
                
                if (null == _schema)
                {
                    BMECApi api = BMECApi.Instance;

                    api.SetUpSchemaLocator();

                    ICollection<IECSchema>  supplementalSchemaInfos;
                    IECSchema               primarySchema;

                    SupplementedSchemaBuilder supplementedSchemaBuilder = new SupplementedSchemaBuilder();

                    string primarySchemaName = FindConfigVariableName("OPM_PRIMARY_SCHEMA");
                    // With no primary schema configured, null is returned and _schema stays null.
                    // The lookup is then retried on the next access.
                    if (String.IsNullOrEmpty(primarySchemaName))
                        return _schema;

                    // The Minor match type lets a schema with a matching major version but a
                    // different minor version be found.
                    primarySchema = ECObjects.ECObjects.LocateSchema(primarySchemaName, SchemaMatchType.Minor, null, null);
                    SetUpTypeConverters(primarySchema);
                    // _schema is still null at this point, so on this first build no supplemental
                    // names are excluded as already supplemented.
                    supplementalSchemaInfos = BuildSupplementalSchemaList();
                    if (null != supplementalSchemaInfos && supplementalSchemaInfos.Count > 0)
                    {
                        _schema = supplementedSchemaBuilder.BuildSchema(primarySchema, supplementalSchemaInfos);
                    }
                    else
                        _schema = primarySchema;
                        
                    _schema = SetUpTypeConverters(_schema);
                }
                return _schema;
            }
        }

        /// <summary>
        /// Returns the BMEC schema file path.
        /// </summary>
        /// <returns>BMEC schema file path.</returns>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// Returns a string vector containing the instance file names.
        /// </summary>
        /// <returns>a string vector containing the instance file names.</returns>
        public List<string> InstanceFiles
        {
            get
            {
                // Returns bare file names relative to _path, matching how LoadInstanceFile builds
                // paths. A missing directory makes GetFiles throw.
                FileInfo[] files = new DirectoryInfo(_path).GetFiles();
                List<string> fileNames = new List<string>();

                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fileInfo = files[i];

                    fileNames.Add(fileInfo.Name);
                }

                return fileNames;
            }
        }

        /// <summary>
        /// Returns a map containing the IECClasses which are the MODIFIER_CLASS_NAMEs
        /// defined within the Nozzle Type Map.The map contains the classes with their nozzle display label as a key. 
        /// </summary>
        /// <returns>a map containing the IECClasses defined within the NOzzle Type Map.</returns>
        public Dictionary<string, IECClass> NozzleTypes
        {
            get
            {
                // Built once from the schema and then cached.
                if (null == _nozzleTypes)
                {
                    BMECApi api = BMECApi.Instance;

                    _nozzleTypes = new Dictionary<string, IECClass>();

                    foreach (IECClass ecClass in this.Schema)
                    {
                        if (!ecClass.IsCustomAttribute && ecClass.IsDomainClass)
                        {
                            if (api.InstanceDefinedAsClass(ecClass, "NOZZLE_TYPE_MAP",true))
                            {
                                // The map class itself also matches the test above and is
                                // excluded.
                                if (ecClass.Name != "NOZZLE_TYPE_MAP")
                                {
                                   if (ecClass.Name != "FREEFORM")
                                   {
                                        // Keyed by display label, so two nozzle classes sharing a
                                        // label make Add throw ArgumentException.
                                        _nozzleTypes.Add(ecClass.DisplayLabel, ecClass);
                                    }
                                   else
                                   {
                                       // FREEFORM always uses the fixed key "Freeform", whatever
                                       // its display label is.
                                       _nozzleTypes.Add("Freeform",ecClass);
                                   }
                                }
                            }
                        }
                    }
                }
                return _nozzleTypes;
            }
        }

        /// <summary>
        /// Returns the hashtable of instances.
        /// </summary>
        /// <returns>the hashtable of instances.</returns>
        public Hashtable Instances
        {
            get
            {
                return _instances;
            }
            set
            {
                _instances = value;
            }
        }

        /// <summary>
        /// Returns the BMECInstance with the given name.
        /// </summary>
        /// <param name="name">instance name.</param>
        /// <returns>the BMECInstance with the given name.</returns>
        public BMECInstance FindInstance( String name )
        {
            foreach ( DictionaryEntry entry in _instances )
            {
                BMECInstance bmecInstance = entry.Value as BMECInstance;
                // This is a linear scan on Name, not a lookup by hashtable key.
                if ( bmecInstance.Name == name )
                    return bmecInstance;
            }
            return null;
        }

        /// <summary>
        /// Returns the BMECInstance who class name property matches className and
        /// whose Default property is true.
        /// </summary>
        /// <param name="className">class name.</param>
        /// <returns>the BMECInstance with the matching class name.</returns>
        public BMECInstance FindDefaultInstance( String className )
        {
            foreach ( DictionaryEntry entry in _instances )
            {
                BMECInstance bmecInstance = entry.Value as BMECInstance;
                // If several default instances share a class, which one is returned follows
                // hashtable order, which is not defined.
                if ( bmecInstance.ClassName == className && bmecInstance.Default)
                    return bmecInstance;
            }
            return null;
        }

        /// <summary>
        /// Creates an instance of the given class name and optionally applies the
        /// default values specified in the schema.
        /// </summary>
        /// <param name="className">class name.</param>
        /// <param name="setDefaultValues">true to apply the schema's default values.</param>
        /// <returns>the populated ECInstance.</returns>
        public IECInstance CreateECInstance( string className, bool setDefaultValues)
        {
            // This reads the _schema field, not the Schema property, so it returns null until
            // Schema has been built.
            if ((_schema != null) && (_schema.GetClass(className) != null))
            {
                IECInstance ecInstance = _schema.GetClass( className ).CreateInstance();
                if ( ecInstance != null )
                {
                    this.InitializeInstance(ecInstance, false);
                    if (setDefaultValues)
                    {
                        this.SetDefaultValues(ecInstance, true);
                    }
                    // Every instance created here gets the same InstanceId.
                    ecInstance.InstanceId = "new instance";
                }
                return ecInstance;
            }
            else
                return null;
        }
        public IECInstance CreateECInstance(string className)
        {
            return this.CreateECInstance(className, true);
        }
        public IECInstance CreateECInstance(BMECInstance bmInstance)
        {
            Hashtable    propertyList = bmInstance.Properties;
            IECInstance  ecInstance = this.CreateECInstance(bmInstance.ClassName);

            if ( null != ecInstance)
            {
                this.InitializeInstance(ecInstance);

                foreach (IECProperty property in ecInstance.ClassDefinition)
                {
                    IECPropertyValue propertyValue = ecInstance.GetPropertyValue(property.Name);
                    BMECProperty bmecProperty = propertyList[property.Name] as BMECProperty;

                    if (null == bmecProperty)
                    {
                        bmecProperty = new BMECProperty();
                        bmecProperty.Name = property.Name;
                        // Only writable, non-null primitive values are copied. Otherwise the new
                        // property keeps the value BMECProperty starts with.
                        if ( null != propertyValue && propertyValue.IsPrimitive && propertyValue.IsNull == false  && propertyValue.IsReadOnly == false )
                            bmecProperty.Value = propertyValue.StringValue;
                        // Properties the stored instance lacks are added to its own table. This
                        // mutates the caller's BMECInstance, and SaveInstanceFile will later write
                        // these properties unless their value is empty or "0".
                        propertyList.Add(bmecProperty.Name, bmecProperty);
                    }
                    else if ( null != propertyValue && propertyValue.IsPrimitive )
                    {
                        bool isReadOnly = property.IsReadOnly;
                        // The read-only flag on the class property is cleared so the stored value
                        // can be written even into properties the schema marks read-only. The flag
                        // is then restored, so other instances of the class see it unchanged.
                        property.IsReadOnly = false;
                        propertyValue.StringValue = bmecProperty.Value;
                        property.IsReadOnly = isReadOnly;
                    }
                }
            }

            return ecInstance;
        }

        public void InitializeInstance(IECInstance instance)
        {
            this.InitializeInstance(instance, true);
        }

        /// <summary>
        /// Creates the partial instance id of the given element.
        /// </summary>
        /// <param name="modelRef">model of the element.</param>
        /// <param name="elementRef">element.</param>
        /// <returns>the partial instance id.</returns>
        public unsafe string CreatePartialInstanceId(DgnModelRef* modelRef, IElementRef* elementRef)
        {
            BMECApi api = BMECApi.Instance;
            IntPtr modelRefPtr = (IntPtr)modelRef;

            return DgnECPersistence.CreatePartialInstanceId(api.Connection, modelRefPtr, Mdl.elementRef_getElemID(elementRef));
        }

        /// <summary>
        /// Commits the given instance through the persistence service.
        /// </summary>
        /// <param name="instance">instance to commit.</param>
        public void CommitInstance(IECInstance instance)
        {
            BMECApi api = BMECApi.Instance;

            using (ChangeSet changeSet = new ChangeSet())
            {
                // The instance is always committed as Modified, whether or not it already exists.
                changeSet.Add(instance, ChangeSetElementState.Modified);
                try
                {
                    api.BMPersistenceService.CommitChangeSet(api.Connection, changeSet);
                }
                catch (Exception ex)
                {
                    api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                    api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                    // The bare throw keeps the original stack trace. The change set is disposed by
                    // the using block even on failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the unit of measurements per master set for the current modelRef.
        /// </summary>
        /// <returns>unit of measurements per master set for the current modelRef.</returns>
        static public unsafe double GetUORPerSub()
        {
            DgnModelRef* modelRef = Mdl.mdlModelRef_getActive();

            return Mdl.mdlModelRef_getUorPerSub( modelRef );

        }

        /// <summary>
        /// Sets a MicroStation variable.
        /// </summary>
        /// <param name="variable">name of the variable to set.</param>
        /// <param name="value">value to which the variable will be set.</param>
        /// <returns>true if the variable was set.</returns>
        static public unsafe bool SetConfigVariable( string variable, string value )
        {
            System.IntPtr   variablePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(variable);
            sbyte*          variableChar = (sbyte*) variablePtr.ToPointer();

            System.IntPtr   valuePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            sbyte*          valueChar = (sbyte*) valuePtr.ToPointer();

            // Both strings are marshalled as ANSI. The file is rewritten only if defining the
            // variable returned 0, and true means both calls returned 0.
            if (0 == Mdl.mdlSystem_defineCfgVar(variableChar, valueChar, 4) &&
                0 == Mdl.mdlSystem_rewriteCfgVarFile(0, variableChar, valueChar) )
            {
                return true;
            }

            return false;
        }

        static public void SetToolState(string name, string state)
        {
            IToolStateInstance toolStateInstance = BMECApi.Instance.ToolStateInstanceContainer[name];
            // A name for which the container returns null is ignored.
            if (null != toolStateInstance)
                toolStateInstance.Value = state;
        }

        /// <summary>
        /// Finds the first domain class of the schema whose instances are defined as the given class.
        /// </summary>
        /// <param name="className">class name.</param>
        /// <returns>the found class or null.</returns>
        public IECClass FindECClass(string className)
        {
            IECClass foundClass = null;
            BMECApi api = BMECApi.Instance;

            foreach (IECClass eClass in Schema)
            {
                IECInstance instance;
                if (!eClass.IsCustomAttribute && eClass.IsDomainClass )
                {
                    // A throwaway instance is created for each domain class. The first match in
                    // schema enumeration order wins.
                    instance = eClass.CreateInstance();
                    if (api.InstanceDefinedAsClass(instance, className,true))
                    {
                        foundClass = eClass;
                        break;
                    }
                }
            }

            return foundClass;
        }

        /// <summary>
        /// Loads the instances stored in the given file.
        /// </summary>
        /// <param name="fileName">File name to be loaded.</param>
        public void LoadInstanceFile(string fileName)
        {
            // _path is concatenated, not combined, so it must end with a directory separator. For
            // example, "C:\inst\" + "a.xml".
            XmlTextReader   xmlReader = new XmlTextReader(_path + fileName);
            // With no resolver, the reader does not fetch external DTDs or entities.
            xmlReader.XmlResolver = null;
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;

            while(xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if ("Instance" == xmlReader.Name)
                    {
                        BMECInstance    instance = new BMECInstance();

                        instance.FileName   = fileName;
                        instance.Name       = xmlReader.GetAttribute("Name");
                        instance.Shape      = xmlReader.GetAttribute("Shape");
                        instance.SchemaName = xmlReader.GetAttribute("Schema");
                        instance.ClassName  = xmlReader.GetAttribute("Class");
                        // Only the exact lowercase "true" sets Default. "True" or a missing
                        // attribute gives false.
                        instance.Default    = "true" == xmlReader.GetAttribute("Default") ? true : false;

                        // Get all the properties.
                        this.ReadProperties(instance, xmlReader);

                        // Name is the key across all loaded files. A duplicate name in any file
                        // throws ArgumentException, and a missing Name throws
                        // ArgumentNullException. Either one aborts loading, including from the
                        // constructor.
                        _instances.Add(instance.Name, instance);
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.EndElement)
                {
                    // Reading stops at the closing Instances tag, and anything after it is
                    // ignored.
                    if ("Instances" == xmlReader.Name)
                        break;
                }
            }

            xmlReader.Close();
        }

        /// <summary>
        /// Loads the properties of an instance from the xml reader and places them in the given hashtable.
        /// </summary>
        /// <param name="instance">BMEC instance to load properties from.</param>
        /// <param name="xmlReader">xml reader.</param>
        protected void ReadProperties(BMECInstance instance, XmlTextReader xmlReader)
        {
            Hashtable       properties = instance.Properties;
            BMECProperty    bmecProperty;

            // This reads until the closing Properties tag, whatever the Instance boundaries are,
            // so each Instance element must contain a Properties element. The caller's loop
            // resumes after that tag.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if ("Property" == xmlReader.Name)
                    {
                        bmecProperty = new BMECProperty();
                        bmecProperty.Name = xmlReader.GetAttribute("Name");
                        bmecProperty.Value = xmlReader.GetAttribute("Value");
                        // A repeated property name within one instance throws ArgumentException.
                        properties.Add(bmecProperty.Name, bmecProperty);
                    }
                }
                else if (XmlNodeType.EndElement == xmlReader.NodeType)
                {
                    if ("Properties" == xmlReader.Name)
                        break;
                }
            }
        }

        /// <summary>
        /// Save the file with the instance properties which have changed.
        /// </summary>
        /// <param name="fileName">File name to be saved.</param>
        public void SaveInstanceFile(string fileName)
        {
            // When _readOnly is set then file IO is disallowed.
            if (_readOnly)
                return;
         
            // FileMode.Create truncates an existing file. The file ends up holding only the
            // instances whose FileName equals fileName.
            FileStream  stream = new FileStream(_path + fileName, FileMode.Create);
            // The file is written as UTF-16.
            XmlTextWriter xmlWriter = new XmlTextWriter(stream, Encoding.Unicode);

            xmlWriter.Indentation = 4;
            xmlWriter.IndentChar = ' ';
            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("Instances");

            foreach( DictionaryEntry entry in _instances )
            {
                BMECInstance bmecInstance = entry.Value as BMECInstance;
                
                if (bmecInstance.FileName != fileName)
                    continue;

                xmlWriter.WriteStartElement("Instance");
                xmlWriter.WriteAttributeString("Name", bmecInstance.Name);
                xmlWriter.WriteAttributeString("Shape", bmecInstance.Shape);
                xmlWriter.WriteAttributeString("Schema", bmecInstance.SchemaName);
                xmlWriter.WriteAttributeString("Class", bmecInstance.ClassName);
                xmlWriter.WriteAttributeString("Default", bmecInstance.Default ? "true" : "false"); 
                xmlWriter.WriteStartElement("Properties");

                foreach (DictionaryEntry property in bmecInstance.Properties)
                {
                    BMECProperty bmecProperty = (BMECProperty)property.Value;

                    // Empty values and "0" are not written. After a reload such properties are
                    // absent and keep whatever initialization gives them. Value must not be null
                    // here.
                    if (bmecProperty.Value.Length == 0 || bmecProperty.Value == "0")
                        continue;

                    xmlWriter.WriteStartElement("Property");
                    xmlWriter.WriteAttributeString("Name", bmecProperty.Name);
                    xmlWriter.WriteAttributeString("Value", bmecProperty.Value);
                    xmlWriter.WriteEndElement();
                }

                // Closes Properties; the next call closes Instance.
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
            xmlWriter.Close();

            stream.Close();
        }

        /// <summary>
        /// Saves each file that holds at least one instance.
        /// </summary>
        public void SaveInstanceFiles()
        {
            // When _readOnly is set then file IO is disallowed.
            if (_readOnly)
                return;

            List<string> saveFileNames = new List<string>();

            foreach (DictionaryEntry entry in _instances)
            {
                BMECInstance bmecInstance = entry.Value as BMECInstance;
                // This collects distinct file names, so each file is written once. Files whose
                // instances were all removed are not rewritten.
                if ( false == saveFileNames.Contains(bmecInstance.FileName) )
                    saveFileNames.Add(bmecInstance.FileName);
            }

            foreach ( string fileName in saveFileNames )
                SaveInstanceFile( fileName );
        } 

        public static IECSchema GetApplicationSchema()
        {
            return BMECInstanceManager.Instance.Schema;
        }

        public static IECSchema GetApplicationInfoSchema()
        {
            return GetApplicationSchema();
        }

        public static IECSchema GetModelingViewSchema()
        {
            return GetApplicationSchema();
        }

        /// <summary>
        /// Applies the default values specified in the schema to the instance.
        /// </summary>
        /// <param name="instance">IECInstance</param>
        /// <param name="overrideExistingValues">If true overrides existing property values.</param>
        public void SetDefaultValues(IECInstance instance, bool overrideExistingValues)
        {
            if (instance == null)
                return;

            IECPropertyValue pv = null;
            String strValue = null;

            try
            {
                IECClass ecClass = instance.ClassDefinition;
                if (null == ecClass)
                    return;
                foreach (IECProperty ecProperty in ecClass)
                {
                    pv = instance.GetPropertyValue(ecProperty.Name);

                    IECInstance caInstance = ecProperty.GetCustomAttributes("DEFAULT_VALUE");

                    if (caInstance != null && null != caInstance["VALUE"])
                    {
                        if (null == pv)
                        {
                            // This is the fallback when GetPropertyValue yields nothing. If it
                            // also returns null, the property is skipped.
                            pv = instance.FindPropertyValue(ecProperty.Name, true, false, false);
                            if (null == pv)
                                continue;
                        }

                        // Read-only values never receive defaults.
                        if (!pv.IsReadOnly)
                        {
                            strValue = caInstance["VALUE"].StringValue;

                            // A string default is written when overriding, or when the current
                            // value is null or empty.
                            if ((ECObjects.ECObjects.StringType == pv.Type) && (overrideExistingValues || pv.IsNull || null == pv.StringValue || pv.StringValue == string.Empty))
                            {
                                pv.StringValue = strValue;
                                continue;
                            }
                            // A stored 0 counts as unset, so a default replaces it even when
                            // overrideExistingValues is false. For example, with DEFAULT_VALUE
                            // "2.5", a value of 0 becomes 2.5 but a value of 1.0 is kept.
                            if ((ECObjects.ECObjects.DoubleType == pv.Type) && (!String.IsNullOrEmpty(strValue)) && (overrideExistingValues || pv.IsNull || 0 == pv.DoubleValue))
                            {
                                // Invariant culture is used, so "2.5" parses the same under every
                                // locale. A malformed default throws FormatException, which is
                                // reported and rethrown below.
                                pv.DoubleValue = double.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                continue;
                            }
                            if ((ECObjects.ECObjects.IntegerType == pv.Type) && (!String.IsNullOrEmpty(strValue)) && (overrideExistingValues || pv.IsNull || 0 == pv.IntValue))
                            {
                                // Unlike the double branch, this parse uses the current culture.
                                pv.IntValue = int.Parse(strValue);
                                continue;
                            }
                            // Booleans ignore both overrideExistingValues and the existing value,
                            // so a default boolean is always written.
                            if ((ECObjects.ECObjects.BooleanType == pv.Type) && (!String.IsNullOrEmpty(strValue)))
                            {
                                pv.NativeValue = bool.Parse(strValue);
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // The timestamp is set only when the property has no DEFAULT_VALUE
                        // attribute. It uses local time and is overwritten on every call.
                        if (ecProperty.Name == "CREATE_TIMESTAMP")
                        {
                            pv = instance.GetPropertyValue(ecProperty.Name);
                            if (null != pv)
                            {
                                DateTime dt = DateTime.Now;
                                pv.NativeValue = dt;
                            }
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                BMECApi api = BMECApi.Instance;
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, ex.StackTrace);
                throw;
            }

            return;

        }

        /// <summary>
        /// Retrieves the default values for properties as specified in the schema to the instance.
        /// </summary>
        /// <param name="instance">IECInstance</param>
        /// <param name="propName">Property name to retrieve the default value for</param>
        /// <returns>Default value for the property</returns>
        public string GetDefaultValue(IECInstance instance, string propName)
        {
            string value = string.Empty;

            if (instance == null)
                return value;

            IECClass ecClass = null;
            IECPropertyValue pv = null;
            IECInstance caInstance = null;
            IECProperty ecProperty = null;
            Exception exception = null;

            try
            {
                ecClass = instance.ClassDefinition;
                if (null == ecClass)
                    return value;

                pv = instance.GetPropertyValue(propName);

                if (null != pv && !pv.IsReadOnly)
                {
                    ecProperty = instance.ClassDefinition[propName];
                    caInstance = ecProperty.GetCustomAttributes("DEFAULT_VALUE");
                    // Without a DEFAULT_VALUE attribute, the current value is returned. A missing
                    // or read-only property yields an empty string.
                    value = pv.StringValue;

                    if (caInstance != null && null != caInstance["VALUE"])
                    {
                        value= caInstance["VALUE"].StringValue;
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                BMECApi api = BMECApi.Instance;
                api.SendToMessageCenter(MessageCenterAction.Message_Error, exception.Message);
                api.SendToMessageCenter(MessageCenterAction.Message_Error, exception.StackTrace);
                throw;
            }

            return value;
        }

        public void InitializePropertyValue(IECPropertyValue propValue)
        {
            if (null == propValue || propValue.IsReadOnly)
                return;

            // Calculated values are derived, so they are left alone.
            if (propValue as IECCalculatedPropertyValue != null)
                return;

            if (propValue.IsPrimitive)
            {
                InitializePrimitivePropertyValue(propValue);
            }
            else if (propValue.IsArray)
            {
                InitializeArrayPropertyValue(propValue as IECArrayValue);
            }
            else if (propValue.IsStruct)
            {
                InitializeStructPropertyValue(propValue as IECStructValue);
            }
        }

        private void InitializeArrayPropertyValue(IECArrayValue arrayPropValue)
        {
            // Each element is initialized in turn, recursing into nested arrays and structs.
            for (int i = 0; i < arrayPropValue.Count; i++)
            {
                InitializePropertyValue(arrayPropValue[i]);
            }
            return;
        }

        private void InitializePrimitivePropertyValue(IECPropertyValue propValue)
        {
            Exception exception = null;
            try
            {
                Type nativeType = (propValue.Type as IECPrimitiveType).NativeCLRType;

                if (typeof(System.Double) == nativeType)
                    propValue.DoubleValue = (System.Double)0.0f;
                else if (typeof(System.Int32) == nativeType)
                    propValue.IntValue = 0;
                else if (typeof(bool) == nativeType)
                    propValue.NativeValue = (object)false;
                else if (typeof(DateTime) == nativeType)
                {
                    // DateTime values are left unchanged.
                }
                else
                {
                    // Any other primitive type, such as string, is reset to empty.
                    propValue.StringValue = string.Empty;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                BMECApi api = BMECApi.Instance;
                api.SendToMessageCenter(MessageCenterAction.Message_Error, exception.ToString());
                throw exception;
            }
            return;
        }

        private void InitializeStructPropertyValue(IECStructValue structPropValue)
        {
            foreach (IECProperty ecProperty in structPropValue.ClassDefinition)
            {
                InitializeProperty(structPropValue, ecProperty);
            }
            return;
        }

        public void InitializeProperty(IECValueContainer valueContainer, IECProperty property)
        {
            IECPropertyValue pv = valueContainer.GetPropertyValue(property.Name);
            if (null == pv)
            {
                // A member is initialized only when GetPropertyValue returns null, so existing
                // values are left untouched.
                pv = valueContainer.FindPropertyValue(property.Name, true, true, true);
                InitializePropertyValue(pv);
            }
        }

        /// <summary>
        /// Registers the type converters and editors of the extended types used by the schema.
        /// </summary>
        private IECSchema SetUpTypeConverters(IECSchema schema)
        {
            // These registrations go through static ECPropertyPane calls, so they apply across the
            // process, and calling this again repeats the same mappings.
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("HEAD_TYPE_LIST"), typeof(HeadTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("HEAD2_TYPE_LIST"), typeof(Head2TypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("ROOF_TYPE_LIST"), typeof(RoofTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("FOUNDATION_TYPE_LIST"), typeof(FoundationTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("LEG_TYPE_LIST"), typeof(LegTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("SERVICE_LIST"), typeof(ServiceTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("PIPELINE_LIST_WITH_BLANK_ENTRY"), typeof(PipelineWithBlankEntryTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("SPEC_LIST"), typeof(SpecificationTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("PIPELINE_LIST"), typeof(PipeLineTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("DIAMETER_LIST"), typeof(NominalDiameterTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("DEPTH_LIST"), typeof(DepthTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("MAINDIA_LIST"), typeof(HVACMainDiameterTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("MAINWIDTH_LIST"), typeof(HVACWidthTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("MAINHEIGHT_LIST"), typeof(HVACHeightTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("LOOKUP_VALUE_MAP"), typeof(ValueMapLookupTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("LOOKUP_VALUE_MAP_USE_DISPLAY_LABEL"), typeof(ValueMapLookupTypeConverterUseDL));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("UNIT_OF_MEASURE"), typeof(DimTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("BEND_POINT_RADIUS_LIST"), typeof(BendRadiusTypeConverter));

            // The classification types get a WinForms UI editor rather than a type converter, and
            // both use the same editor type.
            IECInstance systemClassification = ECPropertyPane.CreateExtendedType("SYSTEM_CLASSIFICATION");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(systemClassification, typeof(KKSSystemCodeTypeConverter));

            IECInstance unitClassification = ECPropertyPane.CreateExtendedType("UNIT_CLASSIFICATION");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(unitClassification, typeof(KKSSystemCodeTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.CreateExtendedType("SQL_QUERY"), typeof(SQLQueryTypeConverter));

            IECInstance instance = ECPropertyPane.CreateExtendedType("DESIGN_STATE");
            ECPropertyPane.SetExtendedType(schema["PLANT_BASE_OBJECT"]["DESIGN_STATE"], instance);
            ECPropertyPane.SetExtendedTypeTypeConverter(instance, typeof(PWDesignStateTypeConverter));

            if (null != schema)
            {
                // Every property with these names, in any class, gets the editor. Matching is by
                // name alone.
                foreach (IECClass ecClass in schema.GetClasses())
                {
                    foreach (IECProperty property in ecClass)
                    {
                        if (property.Name == "SYSTEM_CLASSIFICATION")
                            ECPropertyPane.SetExtendedType(property, systemClassification);
                        else if (property.Name == "UNIT_CLASSIFICATION")
                            ECPropertyPane.SetExtendedType(property, unitClassification);
                    }
                }
            }

            return schema;
        }

        protected void LoadInstances()
        {
            BMECApi api = BMECApi.Instance;
            string path = FindConfigVariableName("OPM_DIR_INSTANCES");

            // _path is kept even when it is empty or the directory is missing, and then no
            // instances are loaded.
            _path = path;

            // Empty path is valid in that some apps may not need instances.
            if ( null != path && _path != "")
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);

                if (directoryInfo.Exists)
                {
                    FileInfo[] files = directoryInfo.GetFiles();

                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo fileInfo = files[i];

                        // Every file in the directory is parsed as an instances XML file, whatever
                        // its extension. An XmlException propagates out of the constructor.
                        this.LoadInstanceFile(fileInfo.Name);
                    }
                }
            }
        }


        /// <summary>
        /// This collection is the supplemental schemas specified in the OPM_SUPPLEMENTAL_SCHEMA config variable.  The collection will be an intersection of supplemental schemas from the config variable
        /// and supplemental schemas already supplemented through the DIG file.
        /// </summary>
        public ICollection<IECSchema> BuildSupplementalSchemaList()
        {
            String supplementalSchemaList = FindConfigVariableName("OPM_SUPPLEMENTAL_SCHEMA");

            // Empty entries are dropped. For example, "A;;B;" yields "A" and "B".
            String[] names = supplementalSchemaList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            String suppSchemaName;

            Dictionary<String, IECSchema> suppSchemas = new Dictionary<String, IECSchema>();
            ArrayList alreadySupplementedSchemas = new ArrayList();

            IECSchema suppSchema;
            IECSchema dataFileSchema = this._schema;


            if (null != dataFileSchema && dataFileSchema.IsSupplemented)
            {
                // The data file schema may already be supplemented, in this case we don't want to try to supplement by those
                // same schemas again with the ECDiff name's schema, because in the DIG file, this supplemental schema may
                // be a "higher" version.
                alreadySupplementedSchemas.AddRange(_schema.SupplementalInformation.SupplementalSchemaNames);
            }

            for (int i = 0; i < names.Length; i++)
            {
                suppSchemaName = names[i];

                // Repeated names in the config value are located once, and names already
                // supplementing _schema are skipped.
                if (!alreadySupplementedSchemas.Contains(suppSchemaName) && !suppSchemas.ContainsKey(suppSchemaName))
                {

                    suppSchema = ECObjects.ECObjects.LocateSchema(suppSchemaName, SchemaMatchType.Minor, null, null);

                    // Names that cannot be located are dropped without notice.
                    if (null != suppSchema)
                    {
                        suppSchemas.Add(suppSchemaName, suppSchema);
                    }
                }
            }

            return suppSchemas.Values;
        }

        /// <summary>
        /// When an instance is found on a placed element, Spec processing runs on all instance.  Include overriding spec processing to increment
        /// the tag for a given class.  This method accepts an instance for a given class, finds the instance's class name, and looks for the value
        /// the NUMBER property contains.  It uses this number as the SetValue for the incremenent spec processing.
        /// </summary>
        public void SetCurrentTagNumber(IECInstance instance)
        {
            if (instance == null)
                return;

            // Created on first use.
            if (null == _numberHashtable)
                _numberHashtable = new Hashtable();

            IECPropertyValue number = instance.GetPropertyValue("NUMBER");
            if (null != number && !number.IsNull)
            {
                int currNumber = 0;
                // The table is keyed by class name, so the last call wins. A NUMBER that is not an
                // integer leaves the previous entry untouched and only logs a warning.
                if (true == number.TryGetIntValue(out currNumber))
                    _numberHashtable[instance.ClassDefinition.Name] = currNumber;
                else
                    BMECApi.Instance.SendToMessageCenter(MessageCenterAction.Message_Warning, BMECApi.Instance.GetLocalizedString("SetCurrentTagWarning"));
            }
        }

        private void DisposeCacheManager()
        {
            InstanceCacheManager cacheManager = _instanceCacheManager;
            if (null != cacheManager)
            {
                ((IDisposable)cacheManager).Dispose();
                // Clearing the field makes a second Dispose a no-op. After disposal, CacheManager
                // returns null.
                _instanceCacheManager = null;
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeCacheManager();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string EvaluateClassName(string className)
        {
            // Checks for specific config variable in the package first
            string primary_class_config_var = FindConfigVariableName("OPM_" + className);

            ArrayList subClasses = this.GetChildClasses(className);

            // The configured class is returned only if it is still one of the children that passed
            // the spec query. Otherwise control falls through and a child is picked below.
            if (!string.IsNullOrEmpty(primary_class_config_var))
            {
                foreach (string child in subClasses)
                {
                    // Each entry from GetChildClasses has the form "DisplayLabel|ClassName", so
                    // index 1 is the class name. For example, "Pump|PUMP_A" gives "PUMP_A".
                    string spc_code = child.Split('|')[1];
                    if (primary_class_config_var == spc_code)
                    {
                        return primary_class_config_var;
                    }
                }
            }

            // Only the first child is used, because the loop returns on its first pass and writes
            // that choice back to the config variable. With no children, the class name comes back
            // unchanged and the variable is not touched.
            foreach (string child in subClasses)
            {
                string spc_code = child.Split('|')[1];

                // Update the dynamic config variable to the classcode and return it
                SetConfigVariable("OPM_" + className, spc_code);
                return spc_code;
            }

            return className;
        }

        public ArrayList GetChildClasses(string className)
        {
            // _schema is read directly below, so Schema must have been built before this is
            // called.
            ArrayList childClasses = new ArrayList();

            // Check if this is a valid query if not nothing needs to be returned.
            IECClass eClass = _schema.GetClass(className);
            if (null == eClass)
                return childClasses;

            // Find all the custom attributes instances whose class name is Placeable_Child_Classes
            List<IECInstance> attrs = new List<IECInstance>(eClass.GetCustomAttributeList());
            IECInstance thisAttribute = null;
            foreach (IECInstance eAtt in attrs)
            {
                // Only the first attribute of this class is used.
                if (eAtt.ClassDefinition.Name.Equals("OpenPlant_3D_Placeable_Child_Classes"))
                {
                    thisAttribute = eAtt;
                    break;
                }
            }



            if (null != thisAttribute)
            {
                IECArrayValue arrayList = (IECArrayValue)thisAttribute["EC_CLASS_NAME"];
   
                if (!arrayList.IsNull)
                {
                    ArrayList eclist = new ArrayList();
             
                    // The parent class is a candidate too and is tried first, followed by the
                    // array entries in order without repeats.
                    eclist.Add(className);

                    // Populate a list of child EC Classes to collect instances for
                    foreach (IECPropertyValue child in arrayList)
                    {
                        if (!eclist.Contains(child.StringValue))
                            eclist.Add(child.StringValue);
                    }

                    // Check for primary class in the defined config variable.
                    string placeableClassName = FindConfigVariableName("OPM_PLACEABLE_CLASS_NAME");
                    // The configured placeable class is tried last, if it is not already listed.
                    if (!String.IsNullOrEmpty(placeableClassName) && !(eclist.Contains(placeableClassName)))
                    {
                        eclist.Add(placeableClassName);
                    }

                    BMECApi api = BMECApi.Instance;


                    // Attempt to obtain a list if instances based on the query
                    foreach (string child in eclist)
                    {

                        IECInstance item = this.CreateECInstance(child);

                        if (api.SpecProcessor != null)
                        {
                            // Current preferences are filled in before the query so the query runs
                            // against them.
                            api.SpecProcessor.FillCurrentPreferences(item, true);
                        }

                        List<IECInstance> instances = api.RunSpecQuery( item, false);

                        // A class is kept only if the spec query returns at least one instance.
                        if (instances.Count > 0)
                            childClasses.Add(_schema[child].DisplayLabel + '|' + child);
                    }
                }
            }
            return childClasses;

           
        }

        /// <summary>
        /// This function shrinks the supplemental schemas and shrinks attached referenced schemas such as "BentleyBase.ecschema.xml", "BentleyCommunications.ecschema.xml",
        /// "OpenPlant_Core_Base.ecschema.xml", "OpenPlant_3D_Base.ecschema.xml" based on a collection of properties created by HarvestPackageProperties routine.
        /// 
        /// The theory is we will remove all traces of classes in those files are not used and className.attlib.props.xml file will contain all property names relating to the specified class.
        /// </summary>
        /// <param name="schema">The in-memory shrunk or non-shrunk schema that comes from ECPersistence for the specific design file with supplemental schemas attached.</param>
        /// <param name="propertyColl">The names of the properties to keep.</param>

        public void ShrinkSchema(IECSchema schema, Dictionary<string, int> propertyColl)
        {
            IECSchema[] refSchemas = schema.GetReferencedSchemas();
            for ( int index = 0; index < refSchemas.Length; index++ )
            {
                IECSchema refSchema = refSchemas[index];

                // Referenced schemas whose names start with OpenPlant or BentleyBase are shrunk
                // first, recursively.
                if (refSchema.Name.StartsWith("OpenPlant") || refSchema.Name.StartsWith("BentleyBase"))
                    ShrinkSchema(refSchema, propertyColl);
            }

            // OpenPlant_3D itself keeps all its properties, although its references are still
            // shrunk above.
            if (schema.Name == "OpenPlant_3D")
                return;

            // Traverse the classes in the attributeschema
            IECClass cls;
            List<IECClass> alClasses = new List<IECClass>();
            alClasses.AddRange(schema.GetClasses());

            for (int i = 0; i < alClasses.Count; i++)
            {
                cls = alClasses[i];
                // These classes keep every property regardless of propertyColl.
                if (cls.Name.StartsWith("ASSOCIATED_ITEM_")
                    || cls.Name == "TRANSFORM3D"
                    || cls.Name == "OPMS_DATA"
                    || cls.Name == "OPMS_BLOBDATA"
                    || cls.Name.Contains("VALUE_MAP"))
                    continue;

                IECProperty ecProperty;

                List<IECProperty> alProperties = new List<IECProperty>();

                // Properties are copied out first because cls.Remove changes the class being
                // enumerated.
                IEnumerator<IECProperty> propertyEnumerator = cls.GetEnumerator(false);
                while (propertyEnumerator.MoveNext())
                    alProperties.Add(propertyEnumerator.Current);

                for (int j = 0; j < alProperties.Count; j++)
                {
                    ecProperty = alProperties[j];

                    // Matching is by property name only, so a name kept for one class is kept in
                    // every class. Only the dictionary keys matter; the int values are ignored.
                    if (!propertyColl.ContainsKey(ecProperty.Name))
                    {
                        System.Diagnostics.Debug.WriteLine(String.Format("Removing \"{0}\" from \"{1}\"", ecProperty.Name, cls.Name));
                        cls.Remove(ecProperty.Name);
                    }
                }
            }
        }
    }
}
