// Stand-in for Bentley.EC.Controls.OpenRepositoryControlEventHookCode (EC framework): the hook codes of the
// open-repository control's events.
namespace Bentley.EC.Controls
{
    public enum OpenRepositoryControlEventHookCode
    {
        OpenFile = 1,
    }
}
