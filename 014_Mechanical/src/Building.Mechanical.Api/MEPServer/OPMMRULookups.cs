using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    /// Stores the MRU list for a single ECClass.
    /// 
    internal class MRULookup
	{
        //lookup of property values
        private Dictionary<string, string> _properties = null;

        public MRULookup()
        {
            _properties = new Dictionary<string, string>();
        }

        /// Reads in a MRULookup from xml using the given XmlReader.
        /// 
        /// 
        /// <param name="xmlReader">The XmlReader used to read in the data.</param>
        public void Read(XmlTextReader xmlReader)
        {
            // Reads LookupItem elements until the closing MRULookup tag. The reader is left on
            // that end tag, so the caller's next Read continues with the following sibling.
            while (xmlReader.Read())
            {
                XmlNodeType type = xmlReader.NodeType;
                if (type == XmlNodeType.Element)
                {
                    string name = xmlReader.Name;
                    if ("LookupItem" == name)
                    {
                        // A missing PropertyName attribute returns null, and AddProperty then
                        // throws from the dictionary lookup.
                        string propertyName = xmlReader.GetAttribute("PropertyName");
                        string stringValue = "";

                        // If the element's content cannot be read as plain text, the XmlException
                        // is swallowed and the property is stored with an empty string.
                        try
                        {
                            xmlReader.MoveToContent();
                            stringValue = xmlReader.ReadElementString();
                        }
                        catch (XmlException xmlError)
                        {
                            //if there's nothing there just ignore the line
                            xmlError = null;
                        }

                        AddProperty(propertyName, stringValue);
                    }
                }
                else if (type == XmlNodeType.EndElement)
                {
                    string name = xmlReader.Name;
                    if ("MRULookup" == name)
                    {
                        break;
                    }
                }
            }
        }

        /// Writes out a MRULookup as xml using the given XmlTextWriter.
        /// 
        /// If the MRULookup has property names that are 
        /// mismatching case, they will be duplicated in the 
        /// file, then evenutally removed on the next Read.
        /// 
        /// <param name="xmlWriter">The xml writer to use for writing.</param>
        public void Write(XmlTextWriter xmlWriter)
        {

            // Writes one LookupItem per property, with the value in a child Value element. The
            // caller writes the enclosing MRULookup element and its ClassName.
            IEnumerator<KeyValuePair<string, string>> enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, string> tokenAndValue = enumerator.Current;
                string propertyName = tokenAndValue.Key;
                string value = tokenAndValue.Value;
                xmlWriter.WriteStartElement("LookupItem");
                xmlWriter.WriteAttributeString("PropertyName", propertyName);
                xmlWriter.WriteElementString("Value", value);
                xmlWriter.WriteEndElement();
            }

        }

        /// Gets the stored string value of a given property name
        /// 
        /// 
        /// <param name="propertyName">The name of the property in the MRULookup.</param>
        /// <returns> The string value stored in the lookup for the property
        /// 		</returns>
        public string GetPropertyValue(string propertyName)
        {
            // Returns null for an unknown name. LookupValues relies on that null to skip the
            // property.
            if (_properties.ContainsKey(propertyName))
            {
                return _properties[propertyName];
            }
            return null;
        }

        /// Gets the names of the properties stored in the lookup
        /// 
        /// 
        /// <returns> The property names stored in the lookup
        /// 		</returns>
        public List<string> GetProperties()
        {
            List<string> names = new List<string>();
            IEnumerator<KeyValuePair<string, string>> enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, string> tokenAndValue = enumerator.Current;
                string propertyName = tokenAndValue.Key;
                names.Add(propertyName);
            }
            return names;
        }

        /// Adds a propertyname, value pair to the lookup
        /// 
        /// If the property is already in the lookup its value is replaced.
        /// 
        /// <param name="propertyName">
        /// The name of the property in the MRULookup
        /// 		</param>
        /// <param name="valueString">
        /// The value of the property, in string format
        /// 		</param>
        public int AddProperty(string propertyName, string valueString)
        {
            // Keys are case-sensitive. The return value is always 0.
            if (!_properties.ContainsKey(propertyName))
            {
                _properties.Add(propertyName, valueString);
            }
            else
            {
                _properties[propertyName] = valueString;
            }
            return 0;
        }

    }

    /// A public class that remembers ECProperty values that have
    /// been set and sets them for instances of 
    /// the ECClasses that are being watched.
    /// 
	public partial class MRULookups
	{
        //file that has information regarding the most recently used
        //values for each element type as well as the most recently
        //used unit system
        private string _masterUnits = null;
        private string _subUnits = null;

        //the name of the file that stores data about most recently used
        //values lookups
        private string _mruLookupFile = null;

        //the actual lookups of property values
        private Hashtable _lookups = null; //dictionary of MRULookup classes

        //list of descriptor to exclude from lookups - dictionary of <ECClass name, List of ECProperty names>
        private Dictionary<string, List<string>> _exclusions = null;

        /// <summary>
        /// HasValues, LookupValues and Watch call Init while this is false.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// When true, the change handler is detached from watched instances and HasValues and
        /// LookupValues do nothing.
        /// </summary>
        private bool _disabled = false;

        /// <summary>
        /// An instance is kept in at most one of these lists. Only instances added while enabled
        /// get OnECPropertyValueChanged attached.
        /// </summary>
        private List<IECInstance> _enabledInstances = null;
        private List<IECInstance> _disabledInstances = null;

        public MRULookups()
        {
            _lookups = new Hashtable();
            _exclusions = new Dictionary<string, List<string>>();

            _initialized = false;
            _disabled = false;

            _enabledInstances = new List<IECInstance>();
            _disabledInstances = new List<IECInstance>();
        }

        /// Reads in the mru file.
        /// 
        /// Goes through the lookup file, instantiating and adding
        /// an MRULookup to the list of lookups for each ECClass found.
        /// 
        private int ReadFile()
        {
            // An empty name or a missing file returns the nonzero status and leaves the lookups
            // unchanged.
            if ("" == _mruLookupFile || !File.Exists(_mruLookupFile))
            {
                return 32768;
            }
            else
            {
                XmlTextReader xmlReader = new XmlTextReader(_mruLookupFile);
                // With no resolver, external references in the file are not fetched.
                xmlReader.XmlResolver = null;
                // Whitespace nodes are skipped, so the tests below see only element and
                // end-element nodes.
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                while (xmlReader.Read())
                {
                    XmlNodeType type = xmlReader.NodeType;
                    if (type == XmlNodeType.Element)
                    {
                        string name = xmlReader.Name;
                        if ("Units" == name)
                        {
                            ReadUnits(xmlReader);
                        }
                        else if ("MRULookup" == name)
                        {
                            MRULookup lookup = new MRULookup();
                            // ClassName has to be read before lookup.Read moves the reader off
                            // this element.
                            string className = xmlReader.GetAttribute("ClassName");
                            lookup.Read(xmlReader);
                            // Hashtable.Add throws on a class name already present. Each class may
                            // appear only once in the file, and the file must not be read twice
                            // into the same table.
                            _lookups.Add(className, lookup);
                        }
                    }
                    else if (type == XmlNodeType.EndElement)
                    {
                        if ("MRULookups" == xmlReader.Name)
                        {
                            xmlReader.Close();
                            break;
                        }
                    }
                }
                if (null != xmlReader)
                {
                    ((IDisposable)xmlReader).Dispose();
                }
                return 0;
            }
        }

        /// Writes out the MRULookup list to the xml file.
        /// 
        /// Writes out each MRULookup with the class name of the ECClass that it corresponds
        /// to.
        /// 
        private int WriteFile()
        {
            if ("" == _mruLookupFile)
            {
                return 32768;
            }

            //if we do not make sure that the directory exists, the XmlWriter
            //will fail
            System.IO.FileInfo fileInfo = new FileInfo(_mruLookupFile);
            // The directory is checked and created only when the file itself does not exist yet.
            if (!fileInfo.Exists)
            {
                System.IO.DirectoryInfo dirInfo = fileInfo.Directory;
                if (!dirInfo.Exists)
                {
                    try
                    {
                        dirInfo.Create();
                    }
                    catch (IOException ioError)
                    {
                        //Fail silently
                        ioError = null;
                        // Only IOException is caught here. Other failures from Create propagate to
                        // the caller.
                        return 32768;
                    }
                }
            }

            // FileMode.Create truncates an existing file, so the complete set of lookups is
            // rewritten on every commit.
            FileStream fileStream = new FileStream(_mruLookupFile, FileMode.Create);
            // Encoding.Unicode writes UTF-16 with a byte order mark, and the XML declaration
            // written below names the same encoding.
            XmlTextWriter xmlWriter = new XmlTextWriter(fileStream, Encoding.Unicode);
            xmlWriter.Indentation = 4;
            xmlWriter.IndentChar = ' ';
            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("MRULookups");

            xmlWriter.WriteStartElement("Units");
            // A null unit string is written as an empty attribute.
            xmlWriter.WriteAttributeString("master", _masterUnits);
            xmlWriter.WriteAttributeString("sub", _subUnits);
            xmlWriter.WriteEndElement();

            //go through each lookup and save it to the file
            IDictionaryEnumerator enumerator = _lookups.GetEnumerator();
            while (enumerator.MoveNext())
            {
                System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)enumerator.Current;

                string className = de.Key as string;
                MRULookup lookup = de.Value as MRULookup;

                //write all of the information for the ECClass to the file
                xmlWriter.WriteStartElement("MRULookup");
                xmlWriter.WriteAttributeString("ClassName", className);
                lookup.Write(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();

            xmlWriter.Close();
            if (null != xmlWriter)
            {
                ((IDisposable)xmlWriter).Dispose();
            }
            fileStream.Close();
            if (null != fileStream)
            {
                ((IDisposable)fileStream).Dispose();
            }
            return 0;
        }

        /// Reads in the units strings
        /// 
        /// Reads in the units strings from the xml file.
        /// 
        /// <param name="xmlReader">
        /// The XmlReader being used to do the reading.
        /// 		</param>
        private void ReadUnits(XmlTextReader xmlReader)
        {
            _masterUnits = xmlReader.GetAttribute("master");
            _subUnits = xmlReader.GetAttribute("sub");
        }

        ///	Callback method that gets executed when an object that is being watched has changed.
        /// 
        /// EventHandlerArgs object has information about the object, the property, the new and the old value.
        /// 
        /// <param name="sender"> </param>
        /// <param name="args"> </param>
        private void OnECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            IECPropertyValue propertyValue = args.PropertyValue;
            // Only values that are primitive, writable and non-null are remembered. Struct, array
            // and read-only values are ignored.
            if ((null != propertyValue) && propertyValue.IsPrimitive && !propertyValue.IsReadOnly && !propertyValue.IsNull)
            {
                IECInstance instance = propertyValue.Container as IECInstance;
                if (null != instance)
                {
                    IECProperty property = propertyValue.Property;
                    string className = instance.ClassDefinition.Name;
                    string propertyName = property.Name;
                    // The property is recorded unless it is excluded for this exact class name.
                    if ((!_exclusions.ContainsKey(className)) || (!(_exclusions[className]).Contains(propertyName)))
                    {
                        string value = propertyValue.StringValue;

                        // The first remembered value for a class creates its lookup. Later values
                        // replace the stored value property by property.
                        if (!_lookups.ContainsKey(className))
                        {
                            MRULookup lookup = new MRULookup();
                            lookup.AddProperty(propertyName, value);
                            _lookups.Add(className, lookup);
                        }
                        else
                        {
                            MRULookup lookup = _lookups[className] as MRULookup;
                            if (null != lookup)
                            {
                                lookup.AddProperty(propertyName, value);
                            }
                        }
                    }
                }
            }
        }

        /// Returns whether or not the lookup has any values for the given instance.
        /// 
        /// 
        /// <param name="instance">
        /// The instance that we are checking for existence in the mru lookups.
        /// 		</param>
        /// <returns> 
        /// Returns true if the ECClass of the instance has a lookup
        /// 		</returns>
        public bool HasValues(IECInstance instance)
        {
            if (!_initialized)
            {
                Init();
            }
            // A disabled MRULookups reports no values.
            if ((null != instance) && (!_disabled))
            {
                string className = instance.ClassDefinition.Name;
                return (_lookups.ContainsKey(className));
            }
            return false;
        }

        /// Performs the MRU lookup on an instance.
        /// 
        /// Finds all of the values in the MRULookups and sets them onto the
        /// instance.
        /// 
        /// <param name="instance">The instance to do the MRU lookup on.</param>
        public void LookupValues(IECInstance instance)
        {
            if (!_initialized)
            {
                Init();
            }
            if ((!_disabled)
                && (null != instance))
            {
                string className = instance.ClassDefinition.Name;
                if (_lookups.ContainsKey(className))
                {

                    MRULookup lookup = _lookups[className] as MRULookup;

                    if (null != lookup)
                    {
                        // Setting a value on a watched instance fires OnECPropertyValueChanged,
                        // which writes back into this same lookup. Iterating the copied name list
                        // from GetProperties keeps that write-back from disturbing the
                        // enumeration.
                        IEnumerator<string> enumerator = lookup.GetProperties().GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            string propertyName = enumerator.Current;
                            string stringValue = lookup.GetPropertyValue(propertyName);

                            if (null != stringValue)
                            {
                                IECPropertyValue propertyValue = instance.GetPropertyValue(propertyName);
                                // Calculated properties are skipped, since their values come from
                                // their calculation.
                                if (null != propertyValue && propertyValue as IECCalculatedPropertyValue == null)
                                {
                                    propertyValue.StringValue = stringValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        //stop watching this instance so that if we do a rule lookup we won't have the value come back
        public void Clear(IECInstance instance)
        {
            if (null != instance)
            {
                // Only enabled instances have the handler attached, so only they are unsubscribed.
                if (_enabledInstances.Contains(instance))
                {
                    _enabledInstances.Remove(instance);
                    instance.ECPropertyValueChanged -= OnECPropertyValueChanged;
                }
                if (_disabledInstances.Contains(instance))
                {
                    _disabledInstances.Remove(instance);
                }
                _exclusions.Clear();
            }
        }

        //start watching this instance so that we update MRULookups whenever any of its values change
        public void Watch(IECInstance instance)
        {
            if (!_initialized)
            {
                Init();
            }
            if (null != instance)
            {
                // While disabled, the instance is only recorded, so that re-enabling later
                // attaches the handler.
                if (_disabled)
                {
                    if (!_disabledInstances.Contains(instance))
                    {
                        _disabledInstances.Add(instance);
                    }
                    if (_enabledInstances.Contains(instance))
                    {
                        _enabledInstances.Remove(instance);
                    }
                }
                else
                {
                    instance.ECPropertyValueChanged += OnECPropertyValueChanged;
                    if (!_enabledInstances.Contains(instance))
                    {
                        _enabledInstances.Add(instance);
                    }
                    if (_disabledInstances.Contains(instance))
                    {
                        _disabledInstances.Remove(instance);
                    }
                }
            }
        }

        //write out any changes to the file system.  
        public void Commit()
        {
            // Nothing is written when there are no lookups, so an existing file is never replaced
            // by an empty one. The status from WriteFile is not returned.
            if (0 != _lookups.Count)
            {
                WriteFile();
            }
        }

        //exclude a property from most recently used lookups - i.e. don't remember it for ECClass
        public void AddExclusion(string className, string propertyName)
        {
            // Exclusions are kept per class name. Adding the same property twice has no extra
            // effect.
            if (_exclusions.ContainsKey(className))
            {
                List<string> propertyNames = _exclusions[className];
                if (!propertyNames.Contains(propertyName))
                {
                    propertyNames.Add(propertyName);
                }
            }
            else
            {
                List<string> propertyNames = new List<string>();
                propertyNames.Add(propertyName);
                _exclusions.Add(className, propertyNames);
            }
        }

        //delete an exclusion so that the property is remembered - i.e. overide the exclusion
        public void DeleteExclusion(string className, string propertyName)
        {
            // An unknown class or property is ignored. A list emptied here stays in the
            // dictionary.
            if (_exclusions.ContainsKey(className))
            {
                List<string> propertyNames = _exclusions[className];
                if (propertyNames.Contains(propertyName))
                {
                    propertyNames.Remove(propertyName);
                }
            }
        }

        /// Gets the filename of the mru lookup file that is being loaded/saved to
        /// 
        /// Returns the filename of the mru lookup file that is being loaded/saved to.
        /// 		
        public string FileName
        { // FileName
            get
            { // FileName.get()
                return _mruLookupFile;
            } // FileName.get()
        } // FileName

        public bool Disabled
        { // Disabled
            get
            { // Disabled.get()
                return _disabled;
            } // Disabled.get()

            set
            { // Disabled.set()
                // DE82728: If no change to disabled status, return early.
                if (_disabled == value)
                {
                    return;
                }

                _disabled = value;
                if (_disabled)
                {
                    //if we're going from enabled to disabled
                    //stop watching the enabled instances
                    IEnumerator<IECInstance> enumerator = _enabledInstances.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IECInstance instance = enumerator.Current;
                        instance.ECPropertyValueChanged -= OnECPropertyValueChanged;
                        _disabledInstances.Add(instance);
                    }
                    // The source list is cleared after the loop rather than inside it, because
                    // removing items during enumeration would throw. Each instance ends up in
                    // exactly one list.
                    _enabledInstances.Clear();
                }
                else
                {
                    //if we're going from disabled to enabled
                    //start watching the disabled instances
                    IEnumerator<IECInstance> enumerator = _disabledInstances.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IECInstance instance = enumerator.Current;
                        instance.ECPropertyValueChanged += OnECPropertyValueChanged;
                        _enabledInstances.Add(instance);
                    }
                    // Cleared after the loop for the same reason, leaving every instance in
                    // _enabledInstances.
                    _disabledInstances.Clear();
                }

            } // Disabled.set()
        } // Disabled
    }
}
