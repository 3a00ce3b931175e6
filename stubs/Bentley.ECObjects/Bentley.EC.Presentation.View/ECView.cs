// Stand-in for Bentley.EC.Presentation.View.ECView (EC presentation framework): the layout of the content shown for a
// node: its content groups, filled in by the view providers.
using System.Collections.Generic;

namespace Bentley.EC.Presentation.View
{
    public class ECView
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public List<ContentGroup> ContentGroups { get; set; } = new List<ContentGroup>();
    }
}
