// Stand-in for Bentley.Ustn.Element.TransactionType (native MicroStation enum: the kind of transaction a change belongs to).
namespace Bentley.Ustn.Element
{
    public enum TransactionType
    {
        Action,
        Undo,
        Redo,
    }
}
