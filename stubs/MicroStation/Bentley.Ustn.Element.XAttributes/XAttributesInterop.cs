// Stand-in for Bentley.Ustn.Element.XAttributes.XAttributesInterop (MicroStation's native XAttribute interop, reached from
// mixed-mode code through pointers): the size of an XAttribute and the relationships a relationship-block partition holds.
// They are the native entry points, so they run only inside MicroStation.
using System.Runtime.InteropServices;

namespace Bentley.Ustn.Element.XAttributes
{
    public static unsafe class XAttributesInterop
    {
        const string Ustation = "ustation.dll";

        [DllImport(Ustation, EntryPoint = "XAttributeHandle_getSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SizeOf(XAttributeHandle* xAttr);

        [DllImport(Ustation, EntryPoint = "ECRelationshipBlock_getRelationshipsPerPartition", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetRelationshipsPerPartition(XAttributeHandle* xAttr);
    }
}
