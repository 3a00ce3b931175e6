using System.Collections;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
    /// Provides information about the instance of the End Preparation.  Provider of properties and methods.
	/// Used by EndPrepSchemaReader.
    /// </summary>
    public class EndPrepTypeInfo
        {
        /// <summary>
        /// The class name and property map are only filled by the two-argument constructor or the
        /// PropertyMap setter.
        /// </summary>
        string endPrepTypeClassName;
        Hashtable propertyMap;
        IECInstance endPrepTypeInstance;
        IEndPrepScript endPrepScript;

		/// <summary>
		/// Constructor taking the End Prep class name and its property map
		/// </summary>
        public EndPrepTypeInfo(string endPrepTypeClassName, Hashtable propertyMap)
            {
            this.endPrepTypeClassName = endPrepTypeClassName;
            this.propertyMap = propertyMap;
            }

		/// <summary>
		/// Default constructor
		/// </summary>
		public EndPrepTypeInfo()
			{
			// The class name and property map stay null here, so ClassName returns null until an
			// instance is attached.
			this.endPrepTypeInstance = null;
			}

		/// <summary>
		/// Read the Class name of the End Prep
		/// </summary>
        public string ClassName
        {
            get
            {
                // An attached instance wins: its class definition name is returned instead of the
                // name given to the constructor.
                return endPrepTypeInstance != null ? endPrepTypeInstance.ClassDefinition.Name : endPrepTypeClassName;
            }
        }

		/// <summary>
		/// Read/Write access to the End Prep's Hash Table for properties
		/// </summary>
        public Hashtable PropertyMap
        {
            get { return propertyMap; }
            set { propertyMap = value; }
        }
        
		/// <summary>
		/// Read/Write access to the ECInstance of the End Prep
		/// </summary>
		public IECInstance Instance
        {
            get { return endPrepTypeInstance; }
            // Setting this changes what ClassName reports; setting it back to null brings back the
            // constructor's name.
            set { endPrepTypeInstance = value; }
        }

		/// <summary>
		/// Read/Write access to the End Prep Script interface
		/// </summary>
        public IEndPrepScript EndPrepScript
        {
            get { return endPrepScript; }
            set { endPrepScript = value; }
        }
    }
}
