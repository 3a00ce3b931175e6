/*
 * Supplies a base for element property enablers that keeps a fixed name and label and builds every
 * lookup on one abstract fetch. A subclass fills an instance list for an element and supplies a
 * schema. GetInstance requests all categories and returns the first instance whose class matches;
 * GetPropertyValue reads an access string from that instance, and EvaluateProperty unwraps the
 * value to its native object. Each step returns null when the step before it found nothing.
 */
using Bentley.ECObjects.Instance;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
{
    public abstract class BaseElementPropertyEnabler : IElementPropertyEnabler
    {
        public BaseElementPropertyEnabler(string name, string displayLabel)
        {
            m_enablerName = name;
            m_displayLabel = displayLabel;
        }

        private string m_enablerName;
        private string m_displayLabel;

        #region IECNamed Members

        public virtual string Name
        {
            get
            {
                return m_enablerName;
            }
            // Assignments are ignored, so the name stays the one passed to the constructor.
            set
            {
            }
        }

        public virtual string DisplayLabel
        {
            get
            {
                return m_displayLabel;
            }
            set
            {
            }
        }

        #endregion

        public abstract PropertyStatus GetProperties(ECInstanceList instanceList, Element mstnElement, PropertyCategory categoryMask);

        public abstract Bentley.ECObjects.Schema.IECSchema Schema
        {
            get;
        }

        public virtual IECInstance GetInstance(string className, Element mstnElement)
        {
            ECInstanceList instanceList = new ECInstanceList();
            // Only a Success status is searched; any other status, or no class match, yields null.
            if (PropertyStatus.Success == GetProperties(instanceList, mstnElement, PropertyCategory.All))
                    foreach (IECInstance propertyInstance in instanceList)
                    if (PropertyManager.ClassMatches(propertyInstance.ClassDefinition, className))
                        return propertyInstance;
            return null;
        }

        public virtual IECPropertyValue GetPropertyValue(string className, string accessString, Element mstnElement)
        {
            IECInstance propertyInstance = GetInstance(className, mstnElement);
            if (null != propertyInstance)
            {
                // Any exception from the indexer is swallowed, so callers get null just as for a
                // missing instance.
                try
                {
                    return propertyInstance[accessString];
                }
                catch  { }
            }
            return null;
        }

        public virtual object EvaluateProperty(string className, string accessString, Element mstnElement)
        {
            IECPropertyValue propValue = GetPropertyValue(className, accessString, mstnElement);
            // A null result can mean no instance, no property value, or a native value that is
            // itself null.
            if (null != propValue)
                return propValue.NativeValue;
            return null;
        }
    }
}
