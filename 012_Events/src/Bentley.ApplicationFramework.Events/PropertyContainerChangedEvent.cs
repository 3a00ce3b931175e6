using System.Diagnostics;

namespace Bentley.ApplicationFramework.Events
    {
    /// <summary>
    /// Event that identifies when a PropertyContainer has been changed.
    /// </summary>
    public class PropertyContainerChangedEvent : ApplicationFrameworkEvent
        {
        /// <summary>
        /// EventCode is for now, always 0.
        /// </summary>
        public override int EventCode
            {
            // Every instance returns 0, so handlers cannot tell one kind of change from another by
            // code; only Source and EventTier vary.
            [DebuggerStepThrough]
            get { return 0; }
            }

        /// <summary>
        /// Constructs an event.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventTier"></param>
        public PropertyContainerChangedEvent(object source, object eventTier)
            : base(source, eventTier)
            {
            }
        }
    }
