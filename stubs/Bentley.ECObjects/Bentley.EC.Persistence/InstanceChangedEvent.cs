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

        public InstanceChangedEventArguments Arguments { get; }

        /// <summary>The event of the changes the arguments report; the sender is not kept.</summary>
        public InstanceChangedEvent(InstanceChangedEventArguments arguments, object sender)
        {
            Arguments = arguments;
        }

        /// <summary>Calls the hooks registered for ApplicationKey (hook code 1) with the event; returns what they returned.</summary>
        public int Trigger(bool stopWhenHandled) =>
            Bentley.ECSystem.Extensibility.EventHookManager.TriggerEvent(ApplicationKey, 1, this, stopWhenHandled);
    }
}
