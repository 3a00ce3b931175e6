// Stand-in for Bentley.ECXRelationshipExtendedDataUndoRedo (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: the extended data of a relationship restored by undo/redo).
namespace Bentley
{
    public class ECXRelationshipExtendedDataUndoRedo
    {
    }
}
