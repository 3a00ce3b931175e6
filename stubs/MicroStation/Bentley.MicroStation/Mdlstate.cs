// Stand-in for Bentley.MicroStation.Mdlstate (MicroStation host API, mdlState_* functions): the command state. The
// stand-in host runs no interactive commands, so clearing the state and starting the default command leave nothing
// to do but tell it.
namespace Bentley.MicroStation
{
    public static class Mdlstate
    {
        public static void mdlState_clear() { }

        public static void mdlState_startDefaultCommand() => HostStandIn.Session.Message("default command started");
    }
}
