// Stand-in host: a context of MicroStation's component view (frame2d), which shows chosen ("featured") elements in the
// views: highlighted, zoomed to (their range times the zoom factor), isolated, or with the model's other graphic
// elements transparent; with select on, activating it or turning select on puts them into the selection set. It keeps
// its featured elements, its settings (hilite, zoom, isolate, transparency, select) and the views it acts on. When it
// is activated or its display changes, each of its views is redrawn: printed as a message (once view updates resume,
// if suspended). The stand-in host has one view window open: view 1 (index 0), the selected view.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HostStandIn
{
    public class ComponentView
    {
        public static readonly int[] OpenViews = { 0 };

        readonly HashSet<string> on = new HashSet<string>();
        bool suspended, changed;
        public double ZoomFactor = 1;
        public readonly List<ElementRecord> Featured = new List<ElementRecord>();
        public readonly List<ElementRecord> Selected = new List<ElementRecord>();
        public readonly SortedSet<int> Views = new SortedSet<int>(OpenViews);

        public bool Is(string setting) => on.Contains(setting);

        /// <summary>Turns a setting on or off: a display setting redraws the views, select on selects the featured elements.</summary>
        public void Set(string setting, bool value)
        {
            if (!(value ? on.Add(setting) : on.Remove(setting))) return;
            if (setting != "select") Changed();
            else if (value) SelectFeatured();
        }

        public void Suspend(bool suspend)
        {
            suspended = suspend;
            if (!suspend && changed) Redraw();
        }

        public void ClearFeatured()
        {
            Featured.Clear();
            Changed();
        }

        public void Activate()
        {
            if (Is("select")) SelectFeatured();
            Changed();
        }

        void SelectFeatured()
        {
            var added = Featured.Where(e => !Session.SelectionSet.Contains(e)).ToList();
            if (added.Count == 0) return;
            Session.SelectionSet.AddRange(added);
            Selected.AddRange(added);
            Session.Message("selection set: " + Ids(Session.SelectionSet));
        }

        /// <summary>Takes the elements it selected out of the selection set again.</summary>
        public void UndoSelect()
        {
            if (Selected.Count == 0) return;
            Session.SelectionSet.RemoveAll(Selected.Contains);
            Selected.Clear();
            Session.Message("selection set: " + Ids(Session.SelectionSet));
        }

        void Changed()
        {
            changed = true;
            if (!suspended) Redraw();
        }

        void Redraw()
        {
            changed = false;
            var shown = new List<string>();
            if (Featured.Count > 0)
            {
                if (Is("hilite")) shown.Add("highlighted " + Ids(Featured));
                if (Is("zoom")) shown.Add($"zoomed to {Ids(Featured)} ({Range()})");
                if (Is("isolate")) shown.Add("isolated " + Ids(Featured));
                if (Is("transparency")) shown.Add("transparent " + Ids(Featured.Select(e => e.Model).Distinct().SelectMany(m => m.Elements)
                    .Where(e => !Featured.Contains(e) && Bentley.Internal.MicroStation.Elements.Element.FromRecord(e).IsGraphics)));
            }
            foreach (var view in Views)
                Session.Message($"view {view + 1}: " + (shown.Count == 0 ? "all elements displayed" : string.Join("; ", shown)));
        }

        /// <summary>The range of the featured elements' points, grown about its centre by the zoom factor.</summary>
        string Range()
        {
            var points = Featured.SelectMany(e => e.Points).ToList();
            if (points.Count == 0) return "no range";
            var corners = new[] { -1, 1 }.Select(side => string.Join(",", Enumerable.Range(0, 3).Select(i =>
            {
                double low = points.Min(p => p[i]), high = points.Max(p => p[i]);
                return ((low + high) / 2 + side * (high - low) / 2 * ZoomFactor).ToString("0.###", CultureInfo.InvariantCulture);
            })));
            return string.Join(" - ", corners);
        }

        static string Ids(IEnumerable<ElementRecord> elements)
        {
            var ids = string.Join(", ", elements.Select(e => e.Id));
            return ids.Length == 0 ? "none" : ids;
        }
    }
}
