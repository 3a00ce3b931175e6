// Stand-in for Bentley.ECSystem.Extensibility.IEventHookHandler (EC framework): a hook called for the events of the
// applications it names.
namespace Bentley.ECSystem.Extensibility
{
    public interface IEventHookHandler
    {
        string[] ApplicationTypes { get; }
        bool EventCallback(string application, int hookCode, object args, ref int returnCode);
    }
}
