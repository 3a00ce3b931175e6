// Stand-in for Bentley.ECObjects.ECObjectsException.PropertyNotFound (EC framework: an EC property not found in its class).
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class PropertyNotFound : Exception
    {
        public PropertyNotFound(string message) : base(message) { }
    }
}
