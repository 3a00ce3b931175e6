// Stand-in for Bentley.Print.FolderSpec (MicroStation print library): the specification of a folder, held as its path.
namespace Bentley.Print
{
    public class FolderSpec
    {
        public FolderSpec(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public override string ToString() => FullPath;
    }
}
