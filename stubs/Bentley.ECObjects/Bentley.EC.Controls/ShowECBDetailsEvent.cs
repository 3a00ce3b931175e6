// Stand-in for Bentley.EC.Controls.ShowECBDetailsEvent (EC framework): raised when the EC browser asks for its details
// pane, optionally to focus it when it is open.
using Bentley.ECSystem.Extensibility;

namespace Bentley.EC.Controls
{
    public class ShowECBDetailsEvent : ECEvent
    {
        public const string APPLICATION = "ECBShowDetails";

        public ShowECBDetailsEvent(bool focusIfOpen) { FocusIfOpen = focusIfOpen; }

        public bool FocusIfOpen { get; }
        public override string Application => APPLICATION;
        public override int EventCode => 1;
    }
}
