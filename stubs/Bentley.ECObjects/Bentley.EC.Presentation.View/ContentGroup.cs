// Stand-in for Bentley.EC.Presentation.View.ContentGroup (EC presentation framework): one group of a view's content,
// shown by the display its DisplayType names (e.g. "PropertyPane").
namespace Bentley.EC.Presentation.View
{
    public class ContentGroup
    {
        public string DisplayType { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<Bentley.EC.Persistence.Query.ECQuery> Queries { get; set; }
        public System.Collections.Generic.List<FieldDisplayInfo> FieldDisplayInfos { get; set; }
        public System.Collections.Generic.IDictionary<string, object> CustomAttributes { get; } = new System.Collections.Generic.Dictionary<string, object>();
    }
}
