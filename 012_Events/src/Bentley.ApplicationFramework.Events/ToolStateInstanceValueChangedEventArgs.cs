using System;

namespace Bentley.ApplicationFramework.Events
    {
    /// <summary>
    /// Class to capture event arguments when a tool's ToolStateInstance property value has changed.
    /// </summary>
    public class ToolStateInstanceValueChangedEventArgs : System.EventArgs
        {
        /// <summary>
        /// Only the two-argument constructor sets these. After the parameterless one, both stay
        /// null and so do Identifier and Value.
        /// </summary>
        private string _identifier;
        private string _value;
        
        /// <summary>
        /// Constructs an empty event.
        /// </summary>
        public ToolStateInstanceValueChangedEventArgs()
        {
        }

        /// <summary>
        /// Constructs a full event.
        /// </summary>
        /// <param name="identifier">the name of the property</param>
        /// <param name="value">the name of the current property string value </param>
        public ToolStateInstanceValueChangedEventArgs(string identifier, string value)
            {
            _identifier = identifier;
            _value = value;
            }
        /// <summary>
        /// Gets the property identifier within the ToolStateInstance.  In the case of a container, this is the name of the containing listitem or group
        /// </summary>
        public string Identifier
            {
            get
                {
                return _identifier;
                }
            }
        /// <summary>
        /// Gets the property Value within the ToolStateInstance.  In the case of a container, this is the name of the containing listitem or group's value.
        /// </summary>
        public string Value
            {
            get
                {
                return _value;
                }
            }

        }
    /// <summary>
    /// Class to capture event arguments when a container's sub-Property has changed.
    /// <seealso cref="ToolStateInstanceValueChangedEventArgs.Identifier"/>
    /// </summary>
    public class ToolStateInstanceContainerValueChangedEventArgs : ToolStateInstanceValueChangedEventArgs
        {
        /// <summary>
        /// Being private, this keeps outside code on the two-argument constructor, so a container
        /// event is always built with an identifier and value passed in. Because it derives from
        /// the value-changed args, it can be raised wherever those are expected. A handler checks
        /// for this type to tell a sub-property change from a plain one.
        /// </summary>
        private ToolStateInstanceContainerValueChangedEventArgs()
            {
            }
        /// <summary>
        /// Constructs a full event.
        /// </summary>
        /// <param name="identifier">the name of the property</param>
        /// <param name="value">the name of the current property string value </param>
        public ToolStateInstanceContainerValueChangedEventArgs(string identifier, string value)
            : base(identifier, value)
            {
            }
        }
    }
