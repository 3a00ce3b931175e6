// Joins 021_commandtools to the host's tool loop: MicroStation hands the input events of a view to the callbacks of
// the active tool. "host tool place" / "host tool modify" start a placement (PrimitiveToolHelper) or modify
// (ElementSetToolHelper) tool whose events are printed; the other "host tool ..." key-ins are the user's input.
using System;
using System.Globalization;
using System.Linq;
using Bentley.MicroStation.Tools;
using Bentley.Ustn;
using Bentley.Ustn.Events;
using HostStandIn;

namespace Host.Joins
{
    public static class CommandToolsJoin
    {
        static PrimitiveToolAdapter tool;

        static PrimitiveToolAdapter Tool => tool ?? Start(new PrimitiveToolHelper());

        static PrimitiveToolAdapter Start(PrimitiveToolAdapter newTool)
        {
            tool = newTool;
            EventHandler<ButtonEventArgs> print(string name) => (s, e) => Session.Out.WriteLine(
                $"{name} at {e.Point.X.ToString(CultureInfo.InvariantCulture)},{e.Point.Y.ToString(CultureInfo.InvariantCulture)},{e.Point.Z.ToString(CultureInfo.InvariantCulture)} screen {e.ScreenPoint.X},{e.ScreenPoint.Y}");
            tool.DataButtonEvent += print("data button");
            tool.ResetButtonEvent += print("reset button");
            tool.ModelMotionEvent += print("motion");
            tool.MouseWheelEvent += print("mouse wheel");
            tool.ComplexDynamicsEvent += print("dynamics");
            tool.ModifierKeyTransitionEvent += (s, e) => Session.Out.WriteLine($"key {e.Key} {(e.WentDown ? "down" : "up")}");
            tool.RestartCommandEvent += (s, e) => Session.Out.WriteLine("restart");
            tool.UndoCommandEvent += (s, e) => Session.Out.WriteLine("undo");
            tool.InstallTool();
            Session.Out.WriteLine("tool " + tool.GetType().Name + " started");
            return tool;
        }

        // "x,y[,z] [screenX,screenY]"
        static MstnButtonEvent Event(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double[] xyz(int i) => (i < words.Length ? words[i] : "0").Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).Concat(new double[3]).ToArray();
            var p = xyz(0); var s = xyz(1);
            return new MstnButtonEvent { point = new Bentley.Ustn._dPoint3d { x = p[0], y = p[1], z = p[2] }, viewPoint = new Bentley.Ustn._dPoint3d { x = s[0], y = s[1] } };
        }

        [HostKeyin("host tool place")]
        public static void Place(string unparsed) => Start(new PrimitiveToolHelper());

        [HostKeyin("host tool modify")]
        public static void Modify(string unparsed) => Start(new ElementSetToolHelper());

        [HostKeyin("host tool data")]
        public static unsafe void Data(string unparsed) { var ev = Event(unparsed); Tool.OnDataButton(&ev); }

        [HostKeyin("host tool reset")]
        public static unsafe void Reset(string unparsed) { var ev = Event(unparsed); Tool.OnResetButton(&ev); }

        [HostKeyin("host tool motion")]
        public static unsafe void Motion(string unparsed) { var ev = Event(unparsed); Tool.OnModelMotion(&ev); }

        [HostKeyin("host tool wheel")]
        public static unsafe void Wheel(string unparsed) { var ev = new MstnMouseWheelEvent { buttonEvent = Event(unparsed) }; Tool.OnMouseWheel(&ev); }

        [HostKeyin("host tool dynamics")]
        public static unsafe void Dynamics(string unparsed) { var ev = Event(unparsed); Tool.OnComplexDynamics(&ev); }

        // "KEY down|up"
        [HostKeyin("host tool key")]
        public static void Key(string unparsed)
        {
            var words = unparsed.Split(' ');
            Tool.OnModifierKeyTransition(words.Length > 1 && words[1] == "down", int.Parse(words[0], CultureInfo.InvariantCulture));
        }

        [HostKeyin("host tool undo")]
        public static void Undo(string unparsed) => Tool.OnUndoAction();

        [HostKeyin("host tool restart")]
        public static void Restart(string unparsed) => Tool.OnRestartCommand();
    }
}
