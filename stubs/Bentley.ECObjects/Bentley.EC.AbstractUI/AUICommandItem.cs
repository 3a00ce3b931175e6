// Stand-in for Bentley.EC.AbstractUI.AUICommandItem (EC framework): one command of an EC browser menu or tool bar;
// its arguments are handed to the command executors when it is clicked.
using Bentley.Collections;

namespace Bentley.EC.AbstractUI
{
    public class AUICommandItem
    {
        public AUICommandItem(string commandId, IExtendedParameters commandArgs, string label, string details, string imageId, bool isChecked, bool enabled, bool visible)
        {
            CommandId = commandId;
            CommandArgs = commandArgs ?? ExtendedParameters.Create();
            Label = label;
            Details = details;
            ImageId = imageId;
            Checked = isChecked;
            Enabled = enabled;
            Visible = visible;
        }

        public AUICommandItem(string commandId, string label, string details)
            : this(commandId, null, label, details, null, false, true, true) { }

        public AUICommandItem(string commandId, string label, string details, string imageId, bool isChecked, bool enabled, bool visible)
            : this(commandId, null, label, details, imageId, isChecked, enabled, visible) { }

        public string CommandId { get; }
        public IExtendedParameters CommandArgs { get; set; }
        public string Label { get; }
        public string Details { get; }
        public string ImageId { get; }
        public bool Checked { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public override string ToString() => CommandId + (Checked ? " [on]" : "") + (Enabled ? "" : " (disabled)");
    }
}
