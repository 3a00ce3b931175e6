// Stand-in for Bentley.ECObjects.ECObjectsException.ECObjectsException (EC framework): an error of the EC framework
// with a message.
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class ECObjectsException : Exception
    {
        public ECObjectsException(string message) : base(message) { }
    }
}
