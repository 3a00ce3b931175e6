/*
 * Holds one placement point as an untyped value, a name, and a flag that marks it as a port.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Components
    {
    public class PlacementPoint
        {
        private bool _isPort = false;
        private object _value;
        private string _name;

        /// <summary>
        /// This form names the point OTHER, and IsPort stays false.
        /// </summary>
        public PlacementPoint (object value)
            {
            this._value = value;
            this._name = "OTHER";
            }

        /// <summary>
        /// Leaves Value and Name null.
        /// </summary>
        public PlacementPoint ()
            {
            this._isPort = false;
            }

        public bool IsPort
            {
            // U1 marshals the bool as a single byte for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isPort; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isPort = value; }
            }

        public object Value
            {
            get { return _value; }
            set { _value = value; }
            }

        public string Name
            {
            get { return _name; }
            set { _name = value; }
            }
        }
    }
