// Stand-in for Bentley.Ustn.Element.TransactionType (native MicroStation enum: the kind of transaction a change belongs to).
namespace Bentley.Ustn.Element
{
    public enum TransactionType
    {
        Action,
        Undo,
        Redo,
        // the names the native headers give the same kinds (TRANSACTIONTYPE_*) and the transaction handler's (On*)
        TRANSACTIONTYPE_Action = Action,
        TRANSACTIONTYPE_Reverse = Undo,
        TRANSACTIONTYPE_Reinstate = Redo,
        OnCommit = Action,
        OnUndo = Undo,
        OnRedo = Redo,
    }
}
