using System.Reflection;
using Bentley.UI;
using Bentley.Interop;
using Bentley.MicroStation;

using Bentley.Internal;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.UI;


namespace Bentley.Properties
                {
    /// <summary>
    /// Interface for object-based property enablers. An object based enabler object knows how to present properties given
    /// an object. For example, given an element, it specifies the set of properties associated with elements.
    /// </summary>
    public abstract class BaseObjectPropertyEnabler : IObjectPropertyEnabler
        {
        /// <summary>
        /// Name and display label are fixed by the constructor; the property setters below never
        /// change these fields.
        /// </summary>
        private string      m_enablerName;
        private string      m_displayLabel;

        /// <summary>
        /// Returns whether this enabler enabled the "srcObject" object to provide properties.
        /// </summary>
        /// <param name="instanceList"></param>
        /// <param name="srcObject"></param>
        /// <returns></returns>
        public abstract PropertyStatus GetProperties(ECInstanceList instanceList, object srcObject);
        
        /// <summary>
        /// Get the schema associated with this property enabler.
        /// </summary>
        public abstract IECSchema Schema { get; }

        /// <summary>
        /// Constructor for the base class for all PropertyEnablers. It sets the enabler name and displayLabel.
        /// </summary>
        /// <param name="name">the name</param>
        /// <param name="displayLabel">the display label</param>
        public BaseObjectPropertyEnabler(string name, string displayLabel)
            {
            m_enablerName = name;
            m_displayLabel = displayLabel;
            }
        
        /// <summary>
        /// get/set the name of this PropertyEnabler.
        /// </summary>
        public virtual string Name { get { return m_enablerName; } set { ; } }
                
        /// <summary>
        /// get/set the display label of this textsource: now unused.
        /// </summary>
        public virtual string DisplayLabel { get { return m_displayLabel; } set { ; } }

        /// <summary>
        /// The same as GetProperties, but only deal with the instance matching the specified classname
        /// </summary>
        /// <param name="className"></param>
        /// <param name="srcObject"></param>
        /// <returns></returns>
        public virtual IECInstance GetInstance (string className, object srcObject)
            {
                {
                // A new list is filled on every call, so nothing is cached between lookups. The
                // first instance whose class matches wins, in the order GetProperties added them.
                // Null is returned when GetProperties does not report Success or when no instance
                // matches.
                ECInstanceList instanceList = new ECInstanceList();
                if (this.GetProperties(instanceList, srcObject) == PropertyStatus.Success)
                    {
                    foreach (IECInstance instance in instanceList)
                        {
                        if (PropertyManager.ClassMatches(instance.ClassDefinition, className))
                            return instance;
                        }
                    }
                else 
                    return null;
                }
            
            return null;
            }

        /// <summary>
        /// Get the named property from the named class, for a specific target object The same as GetProperties, but only deal with the instance matching the specified classname
        /// </summary>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="srcObject"></param>
        /// <returns></returns>
        public virtual IECPropertyValue GetPropertyValue(string className, string accessString, object srcObject)
            {
            // Null comes back both when no instance matches the class and when the indexer throws
            // for this access string, so callers cannot tell the two cases apart.
            IECInstance instance = this.GetInstance(className, srcObject);
            if (null != instance)
                {
                try
                    {
                    return instance[accessString];
                    }
                catch
                    {
                    // do nothing
                    }
                }
            return null;

            }

        /// <summary>
        /// Get the native value for the specified property
        /// </summary>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="srcObject"></param>
        /// <returns></returns>
        public virtual object EvaluateProperty (string className, string accessString, object srcObject)
            {
            // A null result is ambiguous: the lookup failed, or the property's native value is
            // itself null.
            IECPropertyValue propVal = this.GetPropertyValue(className, accessString, srcObject);
            if (null != propVal)
                return propVal.NativeValue;
            else
                return null;
            }

        }// end class BaseObjectPropertyEnabler
    }// end namespace Bentley.Properties
