// Stand-in for Bentley.Windowing.WindowManager (MicroStation window manager): docks forms in the host frame; the
// stand-in host keeps the list of docked contents and reports each docking as a host message.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Bentley.Windowing
{
    public class WindowManager
    {
        static readonly WindowManager forMicroStation = new WindowManager();

        public static WindowManager GetForMicroStation() => forMicroStation;

        public List<WindowContent> Contents { get; } = new List<WindowContent>();

        public WindowContent DockPanel(Form form, object userName, string description, DockLocation location)
        {
            var content = new WindowContent(form, userName, description, location);
            Contents.Add(content);
            HostStandIn.Session.Message($"docked window '{userName}' at {location}");
            return content;
        }
    }
}
