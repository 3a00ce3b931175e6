// Stand-in for Bentley.ECPlugin.Common.ECRepositoryConnectionHelper (EC-on-DGN common library): builds the location
// string of a repository connection from a file and a model name.
namespace Bentley.ECPlugin.Common
{
    public static class ECRepositoryConnectionHelper
    {
        public static string BuildLocation(string fileName, string modelName) => fileName + "|" + modelName;
    }
}
