// Stand-in for Bentley.UI.Controls.WinForms.GradientKeyEventArgs (Bentley UI controls library): the gradient key
// an event is about; the handler may replace it or cancel the change.
using System.ComponentModel;

namespace Bentley.UI.Controls.WinForms
{
    public class GradientKeyEventArgs : CancelEventArgs
    {
        public GradientKeyColor GradientKey { get; set; }

        public GradientKeyEventArgs(GradientKeyColor gradientKey) { GradientKey = gradientKey; }
    }
}
