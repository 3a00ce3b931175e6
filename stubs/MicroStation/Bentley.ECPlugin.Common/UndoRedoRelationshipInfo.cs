// Stand-in for Bentley.ECPlugin.Common.UndoRedoRelationshipInfo (EC plugin common library: change records of an EC repository).
namespace Bentley.ECPlugin.Common
{
    public class UndoRedoRelationshipInfo
    {
    }
}
