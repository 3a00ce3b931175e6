using System;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// object describing a BMEC property
    /// </summary>
    public class BMECProperty : ICloneable
    {
        private String _name;
        private String _value;


        /// <summary>
        /// ctor
        /// </summary>
        public BMECProperty()
        {
            // Starts empty rather than null, so Name and Value read as non-null until a caller
            // sets null.
            _name = String.Empty;
            _value = String.Empty;
        }


        #region properties
        /// <summary>
        /// gets or sets the name of the property
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// gets or sets the value
        /// </summary>
        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }


        #endregion

        //ICloneable
        #region ICloneable Members

        /// <summary>
        /// clones this object
        /// </summary>
        public virtual object Clone()
        {
            BMECProperty newOne = new BMECProperty();
            newOne._name = _name;
            newOne._value = _value;

         

            return newOne;
        }

        #endregion
    }
}
