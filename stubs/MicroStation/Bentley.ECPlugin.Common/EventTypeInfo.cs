// Stand-in for Bentley.ECPlugin.Common.EventTypeInfo (EC plugin common library): the hook codes of the repository change
// events triggered for application "Bentley.EC.Persistence".
namespace Bentley.ECPlugin.Common
{
    public static class EventTypeInfo
    {
        public const int UndoRedoEvent = 101;
        public const int ClearUndoRedo = 102;
    }
}
