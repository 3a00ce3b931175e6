// Stand-in for Bentley.ECObjects.UI.ECContextMenuEntry (EC framework UI): an entry of a property control's context
// menu: its name, label, priority, state, separators and parent entry; Activated runs when the user picks it.
namespace Bentley.ECObjects.UI
{
    public class ECContextMenuEntry : IECContextMenuEntry
    {
        public ECContextMenuEntry(string name, string text, int priority, bool enabled, bool breakBefore, bool breakAfter, IECContextMenuEntry parent)
        {
            Name = name;
            Text = text;
            Priority = priority;
            Enabled = enabled;
            BreakBefore = breakBefore;
            BreakAfter = breakAfter;
            Parent = parent;
        }

        public string Name { get; }
        public string Text { get; }
        public int Priority { get; set; }
        public bool Enabled { get; set; }
        public bool BreakBefore { get; set; }
        public bool BreakAfter { get; set; }
        public IECContextMenuEntry Parent { get; }

        public virtual void Activated() { }
    }
}
