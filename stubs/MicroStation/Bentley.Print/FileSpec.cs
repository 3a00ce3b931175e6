// Stand-in for Bentley.Print.FileSpec (MicroStation print library): the specification of a file, held as its path.
namespace Bentley.Print
{
    public class FileSpec
    {
        public FileSpec(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public override string ToString() => FullPath;
    }
}
