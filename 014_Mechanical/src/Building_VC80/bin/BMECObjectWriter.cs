/*
 * Serializes a BMECObject by calling its Create method and then always reports success;
 * BMECPropertyContainer hands this writer out by default.
 */
using System.Runtime.InteropServices;
using Bentley.ApplicationFramework.Interfaces;

namespace Bentley.Building.Mechanical.Api
{
    public class BMECObjectWriter : IPropertyContainerSerialization
    {
        private BMECObject _object;

        public BMECObjectWriter(BMECObject theObject)
        {
            _object = theObject;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Serialize()
        {
            _object.Create();

            return true;
        }
    }
}
