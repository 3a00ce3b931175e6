// Stand-in for Bentley.Exceptions.EnvironmentalException (EC framework: an exception that says the environment (data, files, host) is not as expected).
using System;

namespace Bentley.Exceptions
{
    public class EnvironmentalException : Exception
    {
        public EnvironmentalException(string message) : base(message) { }
        public EnvironmentalException(string message, Exception innerException) : base(message, innerException) { }
    }
}
