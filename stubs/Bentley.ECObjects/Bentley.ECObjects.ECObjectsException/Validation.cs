// Stand-in for Bentley.ECObjects.ECObjectsException.Validation (EC framework): a value that does not pass validation.
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class Validation : ArgumentException
    {
        public Validation(string message) : base(message) { }
    }
}
