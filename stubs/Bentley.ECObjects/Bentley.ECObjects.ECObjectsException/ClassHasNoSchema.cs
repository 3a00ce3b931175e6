// Stand-in for Bentley.ECObjects.ECObjectsException.ClassHasNoSchema (EC framework: an EC class that belongs to no schema).
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class ClassHasNoSchema : Exception
    {
        public ClassHasNoSchema(string message) : base(message) { }
    }
}
