// Stand-in for Bentley.Windowing.WindowContent (MicroStation window manager): a form docked in the host frame.
using System.Windows.Forms;

namespace Bentley.Windowing
{
    public class WindowContent
    {
        public WindowContent(Form form, object userName, string description, DockLocation location)
        {
            Form = form;
            UserName = userName;
            Description = description;
            Location = location;
        }

        public Form Form { get; }
        public object UserName { get; }
        public string Description { get; }
        public DockLocation Location { get; }
        public bool CanDockHorizontally { get; set; }
        public bool CanDockVertically { get; set; }
    }
}
