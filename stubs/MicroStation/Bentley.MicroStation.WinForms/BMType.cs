// Stand-in for Bentley.MicroStation.WinForms.BMType (MicroStation WinForms support): the kinds of bitmap a named icon
// is drawn from.
namespace Bentley.MicroStation.WinForms
{
    public enum BMType
    {
        SmallOneBitBitmap = 0,
        LargeOneBitBitmap = 1,
    }
}
