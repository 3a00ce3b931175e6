// Stand-in for Bentley.Exceptions.ProgrammerException (EC framework: an exception that says the calling code is wrong).
using System;

namespace Bentley.Exceptions
{
    public class ProgrammerException : Exception
    {
        public ProgrammerException(string message) : base(message) { }
        public ProgrammerException(string message, Exception innerException) : base(message, innerException) { }
    }
}
