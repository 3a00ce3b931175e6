// Stand-in for Bentley.ECObjects.ECObjectsException.CantConvert (EC framework): a value that can't be converted.
using System;

namespace Bentley.ECObjects.ECObjectsException
{
    public class CantConvert : InvalidCastException
    {
        public CantConvert(string fromType, string toType)
            : base("can't convert " + fromType + " to " + toType) { }
    }
}
