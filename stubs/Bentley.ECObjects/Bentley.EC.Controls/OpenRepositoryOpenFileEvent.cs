// Stand-in for Bentley.EC.Controls.OpenRepositoryOpenFileEvent (EC framework): the open-repository control asks the
// plugin of a provider to pick the file to open; the handler sets the location.
namespace Bentley.EC.Controls
{
    public class OpenRepositoryOpenFileEvent
    {
        public OpenRepositoryOpenFileEvent(string authenticationProviderID) { AuthenticationProviderID = authenticationProviderID; }

        public string AuthenticationProviderID { get; }
        public bool Handled { get; set; }
        public string Location { get; set; }
    }
}
