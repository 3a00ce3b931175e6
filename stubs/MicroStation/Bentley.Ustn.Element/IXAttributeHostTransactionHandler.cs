// Stand-in for Bentley.Ustn.Element.IXAttributeHostTransactionHandler (native MicroStation interface an XAttribute
// handler implements to hear of changes to the element that holds its XAttributes; used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct IXAttributeHostTransactionHandler
    {
    }
}
