using System;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECInstanceManager
    {
        /// <summary>
        /// Returns the expanded value of a MicroStation configuration variable.
        /// </summary>
        /// <param name="variable">name of the configuration variable.</param>
        /// <returns>the value of the variable, or an empty string when it is not defined.</returns>
        static public string FindConfigVariableName(string variable)
        {
            string value = Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar(variable);

            return (null == value) ? String.Empty : value;
        }

        /// <summary>
        /// Returns the next tag number of the instance's class: one more than the current one (SetCurrentTagNumber).
        /// </summary>
        public int GetNumber(IECInstance instance)
        {
            if (null == instance)
                return 0;

            if (null == _numberHashtable)
                _numberHashtable = new System.Collections.Hashtable();

            string className = instance.ClassDefinition.Name;
            int number = (_numberHashtable[className] is int) ? (int)_numberHashtable[className] + 1 : 1;
            _numberHashtable[className] = number;
            return number;
        }

        /// <summary>
        /// Initializes the property values of an instance.
        /// </summary>
        /// <param name="instance">instance to initialize.</param>
        /// <param name="initializeAllValues">true to reset every value, false to initialize only the values not yet there.</param>
        public void InitializeInstance(IECInstance instance, bool initializeAllValues)
        {
            if (null == instance)
                return;

            foreach (IECProperty property in instance.ClassDefinition)
            {
                if (initializeAllValues)
                    InitializePropertyValue(instance.FindPropertyValue(property.Name, true, true, true));
                else
                    InitializeProperty(instance, property);
            }
        }
    }
}
