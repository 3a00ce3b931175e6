// Stand-in for Bentley.Ustn.Element.XAttributes.XAttributesInterop (MicroStation's native XAttribute interop, reached from
// mixed-mode code through pointers): the size of an XAttribute (the host's, Mdl.XAttributeHandle_getSize) and the
// relationships a relationship-block partition holds (a native entry point, so it runs only inside MicroStation).
using System.Runtime.InteropServices;

namespace Bentley.Ustn.Element.XAttributes
{
    public static unsafe class XAttributesInterop
    {
        const string Ustation = "ustation.dll";

        public static uint SizeOf(XAttributeHandle* xAttr) => global::Mdl.XAttributeHandle_getSize(xAttr);

        [DllImport(Ustation, EntryPoint = "ECRelationshipBlock_getRelationshipsPerPartition", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetRelationshipsPerPartition(XAttributeHandle* xAttr);
    }
}
