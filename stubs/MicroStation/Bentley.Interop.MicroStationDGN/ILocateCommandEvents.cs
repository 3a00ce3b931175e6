// Stand-in for Bentley.Interop.MicroStationDGN.ILocateCommandEvents (MicroStation COM automation): the callbacks of a
// locate command started by CommandState.StartLocate.
namespace Bentley.Interop.MicroStationDGN
{
    public interface ILocateCommandEvents
    {
        void Start();
        void Cleanup();
        void LocateFailed();
        void LocateReset();
        void Dynamics(ref Point3d point, View view, MsdDrawingMode drawingMode);
        void LocateFilter(Element element, ref Point3d point, ref bool accepted);
        void Accept(Element element, ref Point3d point, View view);
    }
}
