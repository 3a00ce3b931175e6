// Stand-in for Bentley.Interop.MicroStationDGN.View (MicroStation COM automation): a view window; the stand-in host
// has no views, so locates hand in none.
namespace Bentley.Interop.MicroStationDGN
{
    public interface View
    {
    }
}
