// Stand-in for Bentley.ECPlugin.Common.ECRepositoryConnectionHelper (EC-on-DGN common library): builds the location
// string of a repository connection from a file and a model name.
namespace Bentley.ECPlugin.Common
{
    public static class ECRepositoryConnectionHelper
    {
        public static string BuildLocation(string fileName, string modelName) => fileName + "|" + modelName;

        /// <summary>The location that names the active model.</summary>
        public const string ActiveModelLocation = "ActiveModel";

        /// <summary>Splits a location built by BuildLocation into its file and model name (the model is empty when the
        /// location names only a file).</summary>
        public static void ParseLocation(string location, out string fileName, out string modelName)
        {
            location = location ?? "";
            var separator = location.LastIndexOf('|');
            fileName = separator < 0 ? location : location.Substring(0, separator);
            modelName = separator < 0 ? "" : location.Substring(separator + 1);
        }
    }
}
