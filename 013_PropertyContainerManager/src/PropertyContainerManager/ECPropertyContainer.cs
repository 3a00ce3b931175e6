/*
 * Holds one EC schema, a class name and a lazily created instance of that class, and forwards the
 * instance's property-change notifications to its own subscribers. Assigning ECSchema checks that
 * the class name exists in the new schema, discards the current instance and registers the
 * container as a global schema locater, so EC lookups by name and version can find the schema.
 * Reading Instance afterwards builds a new instance from the schema and class name. Serialization
 * is a pluggable object that callers such as PropertyContainerManager use to persist changes.
 */
using System;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;

using Bentley.EC.Persistence;

using IServiceProvider = System.IServiceProvider;
using IPropertyChanging = Bentley.ApplicationFramework.Interfaces.IPropertyChanging;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.ApplicationFramework.Events;

namespace Bentley.ApplicationFramework
{
    public class ECPropertyContainer : Bentley.ApplicationFramework.Interfaces.IPropertyContainer, Bentley.ApplicationFramework.Interfaces.IPropertyConverter, Bentley.ECObjects.Schema.IECSchemaLocater
    {
        /// <summary>
        /// Name of the EC class that Instance creates; it is checked against the schema only when
        /// ECSchema is assigned, not when ClassName changes.
        /// </summary>
        private string _className;
        private Bentley.ECObjects.Schema.IECSchema _ecSchema;
        private Bentley.ECObjects.Instance.IECInstance _instance;
        private Bentley.ApplicationFramework.Interfaces.IPropertyContainerSerialization _serializer;

        public ECPropertyContainer(string className)
        {
            _className = className;
        }

        ~ECPropertyContainer()
        { }

        public virtual event System.EventHandler<Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs> PropertyValueChanged;

        public virtual event System.EventHandler<Bentley.ApplicationFramework.Events.ECSchemaChangedEventArgs> ECSchemaChanged;
        public virtual event System.EventHandler<Bentley.ApplicationFramework.Events.ECInstanceChangedEventArgs> ECInstanceChanged;

        public virtual Bentley.ECObjects.Schema.IECSchema ECSchema
        {
            get
            { return _ecSchema; }

            // A null value unregisters this container from the global schema locaters and raises
            // no ECSchemaChanged event.
            set
            {
                if (value == null)
                    Bentley.ECObjects.ECObjects.RemoveSchemaLocater(this);
                else
                {
                    // An empty or null class name skips the check, so any schema is accepted.
                    if (!String.IsNullOrEmpty(_className))
                    {
                        IECClass ecClass = value.GetClass(_className);

                        if (ecClass == null)
                            throw new ClassDoesNotExistInSchemaException("Class name " + _className + " does not exist in schema");
                    }

                    // Clearing the instance means the next Instance read creates a fresh one from
                    // the new schema rather than keeping one from the old schema.
                    _ecSchema = value;
                    _instance = null;
                    // Registering lets the EC library resolve this schema through LocateSchema.
                    Bentley.ECObjects.ECObjects.AddSchemaLocater(this);

                    SendECSchemaChangedEvent();
                }
            }
        }

        private void SendECSchemaChangedEvent()
        {
            if (ECSchemaChanged != null)
                ECSchemaChanged(this, new Bentley.ApplicationFramework.Events.ECSchemaChangedEventArgs());
        }

        private void SendECInstanceChangedEvent()
        {
            if (ECInstanceChanged != null)
                ECInstanceChanged(this, new Bentley.ApplicationFramework.Events.ECInstanceChangedEventArgs());
        }

        private void ECPropertyValueChanged(object sender, Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs e)
        {
            PropertyValueChanged(sender, e);
        }

        public virtual Bentley.ECObjects.Instance.IECInstance Instance
        {
            // ECSchema must be set before the first read, because CreateInstance indexes the
            // schema by ClassName.
            get
            {
                if (_instance == null)
                {
                    _instance = CreateInstance(ClassName);
                    // The handler relays the instance's changes through PropertyValueChanged so
                    // subscribers don't have to track instance replacement.
                    _instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(_instance_ECPropertyValueChanged);
                }

                return _instance;
            }

            set
            {
                // The old instance is unhooked first so its later changes no longer reach
                // PropertyValueChanged.
                if (_instance != null)
                {
                    _instance.ECPropertyValueChanged -= new ECPropertyValueChangedHandler(_instance_ECPropertyValueChanged);
                    _instance = null;
                }

                // Assigning null leaves the container with no instance and raises no
                // ECInstanceChanged event; the next get creates a new instance.
                if (value == null)
                    return;

                _instance = value;

                if (_instance != null)
                {
                    _instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(_instance_ECPropertyValueChanged);
                    SendECInstanceChangedEvent();
                }
            }
        }

        /// <summary>
        /// Forwards the original sender, so subscribers see the instance rather than this container
        /// as the source.
        /// </summary>
        private void _instance_ECPropertyValueChanged(object sender, Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs args)
        {
            if (PropertyValueChanged != null)
                PropertyValueChanged(sender, args);
        }

        /// <summary>
        /// Looks up the class by name in the current schema and asks it for a new instance.
        /// </summary>
        public virtual Bentley.ECObjects.Instance.IECInstance CreateInstance(string className)
        {
            return ECSchema[className].CreateInstance();
        }

        public virtual Bentley.ApplicationFramework.Interfaces.IPropertyContainerSerialization Serialization
        {
            get
            { return _serializer; }

            set
            {
                _serializer = value;
            }
        }

        public virtual void Dispose() { ECSchema = null; }   // no longer the schema's locater

        public virtual string ClassName
        {
            get
            { return _className; }

            set
            {
                _className = value;
            }
        }

        #region IPropertyConverter Implementation
        public virtual object ConvertFromString(string propertyAccessor, string text)
        {
            return null;
        }

        public virtual string ConvertToString(string propertyAccessor, object value)
        {
            return null;
        }
        #endregion

        #region IECSchemaLocater Implementation
        public int GetPriority(object context)
        {
            return 0;
        }

        /// <summary>
        /// Only an exact match on name, major version and minor version returns the schema; for
        /// example, a request for version 1.3 when the held schema is 1.2 returns null. The match
        /// type, parent schema and context are not consulted.
        /// </summary>
        public Bentley.ECObjects.Schema.IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor, Bentley.ECObjects.Schema.SchemaMatchType matchType, Bentley.ECObjects.Schema.IECSchema parentSchema, object context)
        {
            if (ECSchema != null && ECSchema.Name == schemaName && ECSchema.VersionMajor == versionMajor && ECSchema.VersionMinor == versionMinor)
                return ECSchema;
            else
                return null;
        }
        #endregion

    }
}
