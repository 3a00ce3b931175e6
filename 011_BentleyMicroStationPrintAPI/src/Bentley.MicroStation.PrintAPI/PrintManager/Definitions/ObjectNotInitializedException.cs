using System;

namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Thrown when an object is used before it has been initialized.
    /// </summary>
    public sealed class ObjectNotInitializedException : ApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="objectType">Type of the object that was not initialized.</param>
        public ObjectNotInitializedException(Type objectType)
            : base(string.Format("ObjectNotInitializedException: {0}", objectType.ToString()))
        {
        }
    }
}
