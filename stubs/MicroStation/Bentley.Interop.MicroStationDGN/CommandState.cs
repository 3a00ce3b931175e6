// Stand-in for Bentley.Interop.MicroStationDGN.CommandState (MicroStation COM automation): the host's current command.
// StartLocate makes a locate command current; the host picks an element for it (see Pick), StartDefaultCommand ends it.
namespace Bentley.Interop.MicroStationDGN
{
    public class CommandState
    {
        public ILocateCommandEvents CurrentLocate { get; private set; }
        public LocateCriteria LocateCriteria { get; private set; }

        public void StartLocate(ILocateCommandEvents locate)
        {
            CurrentLocate?.Cleanup();
            CurrentLocate = locate;
            locate.Start();
        }

        public LocateCriteria CreateLocateCriteria(bool includeLocked) => new LocateCriteria(includeLocked);
        public void SetLocateCriteria(LocateCriteria criteria) => LocateCriteria = criteria;
        public void EnableAccuSnap() { }
        public void SetLocateCursor() { }

        public void StartDefaultCommand()
        {
            var locate = CurrentLocate;
            CurrentLocate = null;
            locate?.Cleanup();
        }

        /// <summary>The user picks the element at a point for the current locate: its filter is asked, then it is
        /// accepted, or the locate fails (the host says so). False when no locate is current.</summary>
        public bool Pick(Element element, Point3d point)
        {
            var locate = CurrentLocate;
            if (locate == null) return false;
            bool accepted = true;
            locate.LocateFilter(element, ref point, ref accepted);
            if (accepted) locate.Accept(element, ref point, null);
            else
            {
                HostStandIn.Session.Message("element " + element.ID + " not accepted");
                locate.LocateFailed();
            }
            return true;
        }
    }
}
