// Stand-in for Bentley.EC.Controls.OpenRepositoryControlEvent (EC framework): the application of the events the
// open-repository control triggers.
namespace Bentley.EC.Controls
{
    public static class OpenRepositoryControlEvent
    {
        public const string APPLICATION = "Bentley.EC.Controls.OpenRepositoryControl";
    }
}
