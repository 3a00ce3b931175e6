using System;
using System.Collections;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// BMECInstance object
    /// </summary>
    public class BMECInstance : ICloneable
    {
        private String _name;
        private String _shape;
        private String _schemaName;
        private String _className;
        private bool _default;
        private Hashtable _properties;
        private String _fileName;



        /// <summary>
        /// ctor
        /// </summary>
        public BMECInstance()
        {
            // ToString returns this name until Name is set.
            _name = "NewInstance";
            _shape = String.Empty;
            _schemaName = String.Empty;
            _className = String.Empty;
            _fileName = String.Empty;
            _properties = new Hashtable();
        }

        #region methods

        /// <summary>
        /// returns the name of this instance
        /// </summary>
        public override string ToString()
        {
            return _name;
        }

        #endregion

        #region properties
        /// <summary>
        /// gets or sets whether this instance is the default
        /// </summary>
        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        /// <summary>
        /// gets  or sets the name of this instance
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// gets or sets the shape associated with this instance
        /// </summary>
        public String Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }

        /// <summary>
        /// gets or sets the schema name associated with this instance
        /// </summary>
        public String SchemaName
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }


        /// <summary>
        /// gets or sets the class name associated with this instance.
        /// </summary>
        public String ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        public String FileName
            {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// gets or sets a ref to the properties of this instance.
        /// </summary>
        public Hashtable Properties
        {
            // Returns the live table, not a copy. Assigning null makes a later Clone throw when it
            // enumerates the table.
            get { return _properties; }
            set { _properties = value; }
        }


        #endregion

        #region ICloneable Members

        /// <summary>
        /// Strings are immutable, so copying the field references is enough. The property table is
        /// rebuilt with a Clone of each BMECProperty, so editing the copy's properties leaves this
        /// instance untouched.
        /// </summary>
        public virtual object Clone()
        {
            BMECInstance newOne = new BMECInstance();

            string s = _name;
            newOne._name = s;

            string shape = _shape;
            newOne._shape = shape;

            string schema = _schemaName;
            newOne._schemaName = schema;

            string className = _className;
            newOne._className = className;

            string file = _fileName;
            newOne._fileName = file;

            bool isDefault = _default;
            newOne._default = isDefault;

   


            // Every value must be a non-null BMECProperty, or prop.Name throws. Clone keys the new
            // table by each property's Name, not by the original key, so two values sharing a Name
            // make Add throw.
            foreach (DictionaryEntry de in _properties)
            {
                BMECProperty prop = de.Value as BMECProperty;

                newOne._properties.Add(prop.Name,prop.Clone());

            }


            return newOne;
        }

        #endregion
    }


}
