// Stand-in for Bentley.EC.Persistence.InstanceChangedEvent (EC framework): the event a repository triggers through the
// EventHookManager (application ApplicationKey, hook code 1) after instances changed.
namespace Bentley.EC.Persistence
{
    public class InstanceChangedEvent
    {
        public const string ApplicationKey = "Bentley.EC.Persistence.InstanceChangedEvent";

        public InstanceChangedEvent(InstanceChangedEventArgs arguments)
        {
            Arguments = arguments;
        }

        public InstanceChangedEventArgs Arguments { get; }
    }
}
