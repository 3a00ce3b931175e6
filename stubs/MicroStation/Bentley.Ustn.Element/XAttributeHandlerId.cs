// Stand-in for Bentley.Ustn.Element.XAttributeHandlerId (native MicroStation XAttribute handler id: major id in the high
// 16 bits, minor id in the low 16 bits of one int).
namespace Bentley.Ustn.Element
{
    public struct XAttributeHandlerId
    {
        public int id;
    }
}
