using System; 
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains custom properties.
    /// </summary>
    public sealed class SettingsCustomProperty : MarshalByRefObject, ICloneable
    {
        private SettingsCustomPropertyType m_type;
        private string m_name;
        private string m_value;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SettingsCustomProperty()
        {
            // A property made this way has type Undefined and a null name and value until the
            // setters are used.
            m_type = SettingsCustomPropertyType.Undefined;
            m_name = null;
            m_value = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Custom property setting type.</param>
        /// <param name="name">Name of the custom property.</param>
        /// <param name="value">Custom property value/</param>
        public SettingsCustomProperty(SettingsCustomPropertyType type, string name, string value)
        {
            // The arguments are stored as given, with no check for null or empty strings.
            m_type = type;
            m_name = name;
            m_value = value;
        }

        /// <summary>
        /// Custom property setting type.
        /// </summary>
        public SettingsCustomPropertyType Type
        {
            get
            {
                return m_type;
            }

            set
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Custom property name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Custom property value.
        /// </summary>
        public string Value
        {
            get
            {
                return m_value;
            }

            set
            {
                m_value = value;
            }
        }

        /// <summary>
        /// Returns a hard copy of this.
        /// </summary>
        /// <returns>Object containing custom properties.</returns>
        public object Clone()
        {
            // The type is an enum and strings are immutable, so passing the same values gives an
            // independent copy.
            return new SettingsCustomProperty(this.Type, this.Name, this.Value);
        }
    }
}
