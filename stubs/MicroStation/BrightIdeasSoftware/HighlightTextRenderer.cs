// Stand-in for BrightIdeasSoftware.HighlightTextRenderer (third-party ObjectListView control): highlights the text a
// filter matched.
using System.Drawing;

namespace BrightIdeasSoftware
{
    public class HighlightTextRenderer : BaseRenderer
    {
        public HighlightTextRenderer(TextMatchFilter filter) { Filter = filter; }

        public TextMatchFilter Filter { get; set; }
        public Pen FramePen { get; set; }
        public Brush FillBrush { get; set; }
    }
}
