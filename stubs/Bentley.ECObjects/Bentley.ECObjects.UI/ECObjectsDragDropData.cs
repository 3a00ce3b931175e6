// Stand-in for Bentley.ECObjects.UI.ECObjectsDragDropData (EC framework UI): what a property control drags: which
// property of which class of which enabler.
namespace Bentley.ECObjects.UI
{
    public class ECObjectsDragDropData
    {
        public string Moniker { get; set; }
        public string Enabler { get; set; }
        public string ClassName { get; set; }
        public string AccessString { get; set; }
    }
}
