// Stand-in for Bentley.MicroStation.Mdlview (MicroStation host API, mdlView_* functions) on a view's clip-volume
// settings (DynamicViewSettings, which keep whether the clip volume is promoted and shows centre lines) and view zoom:
// the stand-in has no views, so a zoom is only told.
namespace Bentley.MicroStation
{
    public static unsafe class Mdlview
    {
        public static bool mdlView_isPromoted(Bentley.Ustn.DynamicViewSettings* dvs) => dvs != null && dvs->promoted != 0;

        public static int mdlView_showLineStyleCenters(Bentley.Ustn.DynamicViewSettings* dvs, bool showCenterlines)
        {
            if (dvs == null) return -1;
            dvs->showCenterlines = showCenterlines ? 1 : 0;
            return 0;
        }

        /// <summary>Centers the view on the point (zoom factor 1 keeps the zoom): the stand-in has no views, it tells where.</summary>
        public static int mdlView_zoom(int view, Bentley.Geometry.DPoint3d center, double zoomFactor)
        {
            HostStandIn.Session.Message($"view {view}: centered on {center.X} {center.Y} {center.Z}, zoom {zoomFactor}");
            return 0;
        }
    }
}
