// Stand-in for Bentley.EC.Controls.HelpRequestedEvent (EC framework): raised (hook code 14) when help (F1) is asked
// for on an EC control; carries the control and its help tag.
using System.Windows.Forms;
using Bentley.ECSystem.Extensibility;

namespace Bentley.EC.Controls
{
    public class HelpRequestedEvent : ECEvent
    {
        public const string APPLICATION = "ECHelpRequested";

        public HelpRequestedEvent(Control control, string helpTag)
        {
            Control = control;
            HelpTag = helpTag;
        }

        public Control Control { get; }
        public string HelpTag { get; }
        public override string Application => APPLICATION;
        public override int EventCode => 14;
    }
}
