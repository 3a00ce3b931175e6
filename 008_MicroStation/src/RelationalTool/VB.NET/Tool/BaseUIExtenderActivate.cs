/*
 * Activates a named tool. It first applies the settings and locks stored in the tool's instance,
 * then queues the tool's command string as a key-in from the tools input source.
 */
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseUIExtender
    {
        // Applies the tool's settings and locks, then starts its command (its key-in).
        private void ActivateToolCommand (IECInstance toolInstance, string toolPath)
            {
            // Settings go first, so the command starts with them already active.
            ApplyItemSettings (toolInstance);
            IECPropertyValue cmdString = toolInstance.GetPropertyValue ("NamedTool.ProcessingData.CmdString");
            // A null or empty command string leaves the settings applied but starts no command;
            // the key-in is queued rather than run at once.
            if (null != cmdString && !cmdString.IsNull && 0 < cmdString.StringValue.Length)
                Bentley.Internal.MicroStation.Session.Instance.EnqueueKeyinFrom (cmdString.StringValue, Bentley.Internal.MicroStation.Session.InputSource.Tools);
            }

        // Makes the tool's settings and locks the active ones.
        private void ApplyItemSettings (IECInstance toolInstance)
            {
            // Settings and locks are each optional; a value that is not a value container is
            // skipped.
            IECValueContainer settings = toolInstance.GetPropertyValue ("NamedTool.Tool_Settings.Settings") as IECValueContainer;
            if (null != settings)
                ActivateSettings (settings);
            IECValueContainer locks = toolInstance.GetPropertyValue ("NamedTool.Tool_Settings.Locks") as IECValueContainer;
            if (null != locks)
                ActivateLocks (locks);
            }
    }
}
