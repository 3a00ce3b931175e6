// Stand-in for the native struct Bentley.Ustn.MstnMouseWheelEvent (MicroStation native API): a button event followed by
// the wheel data, so that a pointer to it is also a pointer to its button event.
namespace Bentley.Ustn
{
    public struct MstnMouseWheelEvent
    {
        public MstnButtonEvent buttonEvent;
    }
}
