// Stand-in for Bentley.ECSystem.Repository.RepositoryIdentifier (EC framework): names a repository: the EC plugin that
// serves it, its location and labels.
namespace Bentley.ECSystem.Repository
{
    public class RepositoryIdentifier
    {
        public RepositoryIdentifier(string ecPluginID, string location, string displayLabel, string description, string imageMoniker)
        {
            ECPluginID = ecPluginID;
            Location = location;
            DisplayLabel = displayLabel;
            Description = description;
            ImageMoniker = imageMoniker;
        }

        public string ECPluginID { get; }
        public string Location { get; }
        public string DisplayLabel { get; }
        public string Description { get; }
        public string ImageMoniker { get; }

        public override string ToString() => ECPluginID + ":" + Location;
    }
}
