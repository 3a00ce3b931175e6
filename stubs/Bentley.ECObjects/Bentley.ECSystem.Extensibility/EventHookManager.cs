// Stand-in for Bentley.ECSystem.Extensibility.EventHookManager (EC framework): hands each triggered event to the hooks
// registered for that application.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECSystem.Extensibility
{
    public static class EventHookManager
    {
        static readonly List<IEventHookHandler> hooks = new List<IEventHookHandler>();

        /// <summary>How TriggerEvent calls the hooks.</summary>
        [System.Flags]
        public enum TriggerEventFlags
        {
            None = 0,
            NONE = None,
            /// <summary>Stops at the first hook that sets a non-zero return code.</summary>
            RETURN_TRUE_UPON_FIRST_NON_ZERO_RETURN = 1,
        }

        public static int TriggerEvent(string application, int hookCode, object args, bool stopWhenHandled, TriggerEventFlags flags)
        {
            if ((flags & TriggerEventFlags.RETURN_TRUE_UPON_FIRST_NON_ZERO_RETURN) == 0)
                return TriggerEvent(application, hookCode, args, stopWhenHandled);
            foreach (var hook in hooks.ToList().Where(h => h.ApplicationTypes != null && h.ApplicationTypes.Contains(application)))
            {
                var returnCode = 0;
                var handled = hook.EventCallback(application, hookCode, args, ref returnCode);
                if (returnCode != 0) return returnCode;
                if (handled && stopWhenHandled) break;
            }
            return 0;
        }

        public static void RegisterEventHook(IEventHookHandler hook)
        {
            // a null hook (DgnTreeSupplier registers its instance before it is assigned) is not kept
            if (hook != null && !hooks.Contains(hook)) hooks.Add(hook);
        }

        public static void UnregisterEventHook(IEventHookHandler hook) => hooks.Remove(hook);

        /// <summary>Calls the hooks of that application; with stopWhenHandled, stops at the first that handles it.
        /// Returns the return code the hooks set.</summary>
        public static int TriggerEvent(string application, int hookCode, object args, bool stopWhenHandled)
        {
            var returnCode = 0;
            foreach (var hook in hooks.ToList().Where(h => h.ApplicationTypes != null && h.ApplicationTypes.Contains(application)))
                if (hook.EventCallback(application, hookCode, args, ref returnCode) && stopWhenHandled) break;
            return returnCode;
        }
    }
}
