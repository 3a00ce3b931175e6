// Stand-in for Bentley.MicroStation.Mdlview (MicroStation host API, mdlView_* functions) on a view's clip-volume
// settings (DynamicViewSettings) and view zoom: the stand-in has no views, so no view is promoted, setting the display
// fails without settings and a zoom is only told.
namespace Bentley.MicroStation
{
    public static unsafe class Mdlview
    {
        public static bool mdlView_isPromoted(Bentley.Ustn.DynamicViewSettings* dvs) => false;

        public static int mdlView_showLineStyleCenters(Bentley.Ustn.DynamicViewSettings* dvs, bool showCenterlines) => dvs == null ? -1 : 0;

        /// <summary>Centers the view on the point (zoom factor 1 keeps the zoom): the stand-in has no views, it tells where.</summary>
        public static int mdlView_zoom(int view, Bentley.Geometry.DPoint3d center, double zoomFactor)
        {
            HostStandIn.Session.Message($"view {view}: centered on {center.X} {center.Y} {center.Z}, zoom {zoomFactor}");
            return 0;
        }
    }
}
