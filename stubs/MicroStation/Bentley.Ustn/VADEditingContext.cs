// Stand-in for the native struct VADEditingContext (the View Attributes dialog's editing context), used only
// through pointers.
namespace Bentley.Ustn
{
    public struct VADEditingContext
    {
    }
}
