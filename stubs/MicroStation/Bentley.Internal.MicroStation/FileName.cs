// Stand-in for Bentley.Internal.MicroStation.FileName (MicroStation host API): a file name as stored (e.g. in a
// configuration variable) and in full.
using System.IO;

namespace Bentley.Internal.MicroStation
{
    public class FileName
    {
        public FileName(string storedName) { StoredName = storedName; }

        public string StoredName { get; }
        public string FullName => Path.GetFullPath(StoredName);

        public override string ToString() => FullName;
    }
}
