// Stand-in for Bentley.Ustn.Element.IXAttributeTransactionHandler (native MicroStation interface an XAttribute handler
// implements to hear of its XAttributes added, deleted or changed in a transaction; used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct IXAttributeTransactionHandler
    {
    }
}
