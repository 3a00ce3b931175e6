// Stand-in for the host's XAttribute access (data attached to an element under a handler id and an attribute id).
// The attributes are kept in the in-memory element's properties as "xattr:MAJOR:MINOR:ID" = base64 data.
using System;
using Bentley;
using HostStandIn;

namespace Bentley.Internal.MicroStation.XAttributes
{
    public unsafe class XAttributeHandle
    {
        readonly ElementRecord element;
        readonly string key;

        public XAttributeHandle(IElementRef* elemRef, ushort handlerMajorId, ushort handlerMinorId, uint xAttrId)
        {
            element = IElementRef.Element(elemRef);
            key = $"xattr:{handlerMajorId}:{handlerMinorId}:{xAttrId}";
        }

        public bool IsValid => element != null && element.Properties.ContainsKey(key);

        public byte[] Data => IsValid ? Convert.FromBase64String(element.Properties[key]) : null;

        /// <summary>Adds or replaces the attribute; 0 on success.</summary>
        public int Write(byte[] data)
        {
            if (element == null) return 1;
            element.Properties[key] = Convert.ToBase64String(data);
            return 0;
        }

        /// <summary>Deletes the attribute; 0 on success.</summary>
        public int Delete() => IsValid && element.Properties.Remove(key) ? 0 : 1;
    }
}
