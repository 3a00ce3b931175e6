// Stand-in for Bentley.Internal.MicroStation.MSDocumentMoniker (MicroStation document management): the name that
// finds a document; here its full path.
namespace Bentley.Internal.MicroStation
{
    public class MSDocumentMoniker
    {
        public MSDocumentMoniker(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }
    }
}
