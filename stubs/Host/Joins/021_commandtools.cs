// Joins 021_commandtools to the host's tool loop: MicroStation hands the input events of a view to the callbacks of
// the active tool. "host tool place" / "host tool modify" start a placement (PrimitiveToolHelper) or modify
// (ElementSetToolHelper) tool whose events are printed; the other "host tool ..." key-ins are the user's input.
// For a modify tool the host stands in for MicroStation's element-set tool: "host tool locate", a drag and "host tool
// fence" call the tool's locate, agenda, drag-select, fence and modify callbacks in MicroStation's order, printing each
// with what it returned, and write the elements modified.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.MicroStation.Tools;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Ustn.Events;
using HostStandIn;

namespace Host.Joins
{
    public static unsafe class CommandToolsJoin
    {
        static PrimitiveToolAdapter tool;
        static readonly Dictionary<int, IntPtr> views = new Dictionary<int, IntPtr>();

        static PrimitiveToolAdapter Tool => tool ?? Start(new PrimitiveToolHelper());

        static string Text(double value) => value.ToString(CultureInfo.InvariantCulture);

        static PrimitiveToolAdapter Start(PrimitiveToolAdapter newTool)
        {
            tool = newTool;
            EventHandler<ButtonEventArgs> print(string name) => (s, e) => Session.Out.WriteLine(
                $"{name} at {Text(e.Point.X)},{Text(e.Point.Y)},{Text(e.Point.Z)} screen {e.ScreenPoint.X},{e.ScreenPoint.Y} view {((Viewport*)e.Viewport->_tag0)->viewNumber}"
                + (e.ShiftKey ? " shift" : "") + (e.ControlKey ? " ctrl" : "") + (e.AltKey ? " alt" : ""));
            tool.DataButtonEvent += print("data button");
            tool.ResetButtonEvent += print("reset button");
            tool.ModelMotionEvent += print("motion");
            tool.ModelNoMotionEvent += print("no motion");
            tool.ModelMotionStoppedEvent += print("motion stopped");
            tool.ModelStartDragEvent += print("start drag");
            tool.ModelEndDragEvent += print("end drag");
            tool.MouseWheelEvent += print("mouse wheel");
            tool.ComplexDynamicsEvent += print("dynamics");
            tool.DecorateScreenEvent += (s, e) => Session.Out.WriteLine($"decorate view {((Viewport*)e.Viewport->_tag0)->viewNumber}");
            tool.ModifierKeyTransitionEvent += (s, e) => Session.Out.WriteLine($"key {e.Key} {(e.WentDown ? "down" : "up")}");
            tool.RestartCommandEvent += (s, e) => Session.Out.WriteLine("restart");
            tool.UndoCommandEvent += (s, e) => Session.Out.WriteLine("undo");
            tool.InstallTool();
            Session.Out.WriteLine("tool " + tool.GetType().Name + " started");
            return tool;
        }

        // The host's view of that number.
        static Viewport* View(int number)
        {
            if (number < 1 || number > 8) throw new ArgumentException($"no view {number}: the host has views 1 to 8");
            if (!views.TryGetValue(number, out var vp))
            {
                views[number] = vp = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Viewport));
                ((Viewport*)vp)->viewNumber = number;
            }
            return (Viewport*)vp;
        }

        // "x,y[,z] [screenX,screenY] [view=N] [shift] [ctrl] [alt]" (view 1 when none is named)
        static MstnButtonEvent Event(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var points = words.Where(w => w.Contains(',')).Select(w => w.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).Concat(new double[3]).ToArray())
                .Concat(new[] { new double[3], new double[3] }).ToArray();
            var view = words.FirstOrDefault(w => w.StartsWith("view=", StringComparison.OrdinalIgnoreCase));
            return new MstnButtonEvent
            {
                point = new Bentley.Ustn._dPoint3d { x = points[0][0], y = points[0][1], z = points[0][2] },
                viewPoint = new Bentley.Ustn._dPoint3d { x = points[1][0], y = points[1][1] },
                viewport = (IntPtr)View(view == null ? 1 : int.Parse(view.Substring(5), CultureInfo.InvariantCulture)),
                qualifierMask = (words.Contains("shift") ? 1u : 0) | (words.Contains("ctrl") ? 2u : 0) | (words.Contains("alt") ? 4u : 0),
            };
        }

        // "EVENT to EVENT"
        static MstnButtonEvent[] Ends(string unparsed)
        {
            var ends = unparsed.Split(new[] { " to " }, StringSplitOptions.None);
            if (ends.Length != 2) throw new ArgumentException("give FROM to TO");
            return new[] { Event(ends[0]), Event(ends[1]) };
        }

        static T Step<T>(string callback, T result)
        {
            Session.Out.WriteLine($"{callback} -> {result}");
            return result;
        }

        static ElementSetToolAdapter ModifyTool()
        {
            var set = (tool ?? Start(new ElementSetToolHelper())) as ElementSetToolAdapter;
            if (set == null) Session.Out.WriteLine($"the active tool {tool.GetType().Name} is no element-set tool");
            return set;
        }

        // The elements of the active model with all (inside) or any (overlap) of their points in the box of the view.
        static List<ElementRecord> InBox(Bentley.Ustn._dPoint3d a, Bentley.Ustn._dPoint3d b, bool overlap)
        {
            bool inside(double[] p) => p[0] >= Math.Min(a.x, b.x) && p[0] <= Math.Max(a.x, b.x) && p[1] >= Math.Min(a.y, b.y) && p[1] <= Math.Max(a.y, b.y);
            return Session.ActiveModel.Elements.Where(e => e.Points.Count > 0 && (overlap ? e.Points.Any(inside) : e.Points.All(inside))).ToList();
        }

        // MicroStation's modify of the agenda: the tool sets up, modifies each entry (clipped by the fence when it
        // clips), then completes; an entry modified is written back, or added as a copy when the tool keeps originals.
        static void Modify(ElementSetToolAdapter set, List<ElementRecord> agenda, MstnButtonEvent ev, bool clip)
        {
            Session.Out.WriteLine("agenda: " + (agenda.Count == 0 ? "empty" : string.Join(" ", agenda.Select(e => e.Id))));
            if (agenda.Count == 0 || !Step("SetupForModify", set.SetupForModify(&ev, false))) return;
            var original = Step("IsModifyOriginal", set.IsModifyOriginal);
            var fence = new FenceParams();
            foreach (var element in agenda)
            {
                var handle = new EditElemHandle((Bentley.IElementRef*)Bentley.IElementRef.For(element), Mdl.ModelRefOf(element.Model));
                if (!original) Mdl.mdlElmdscr_duplicate(&handle.descr, handle.descr);
                var status = Step($"{(clip ? "OnElementModifyClip" : "OnElementModify")} element {element.Id}",
                    clip ? set.OnElementModifyClip(&handle, &fence, 0) : set.OnElementModify(&handle));
                if (status == 0 && original) Session.Out.WriteLine("modified " + element);
                else if (status == 0) Mdl.mdlElmdscr_add(handle.descr);
            }
            Step("OnModifyComplete", set.OnModifyComplete(&ev));
        }

        [HostKeyin("host tool place")]
        public static void Place(string unparsed) => Start(new PrimitiveToolHelper());

        [HostKeyin("host tool modify")]
        public static void Modify(string unparsed) => Start(new ElementSetToolHelper());

        [HostKeyin("host tool data")]
        public static void Data(string unparsed) { var ev = Event(unparsed); Tool.OnDataButton(&ev); }

        [HostKeyin("host tool reset")]
        public static void Reset(string unparsed) { var ev = Event(unparsed); Tool.OnResetButton(&ev); }

        [HostKeyin("host tool motion")]
        public static void Motion(string unparsed) { var ev = Event(unparsed); Tool.OnModelMotion(&ev); }

        [HostKeyin("host tool nomotion")]
        public static void NoMotion(string unparsed) { var ev = Event(unparsed); Tool.OnModelNoMotion(&ev); }

        [HostKeyin("host tool stopped")]
        public static void Stopped(string unparsed) { var ev = Event(unparsed); Tool.OnModelMotionStopped(&ev); }

        // "EVENT to EVENT": the data button goes down at the first and up at the second; a modify tool drag-selects.
        [HostKeyin("host tool drag")]
        public static void Drag(string unparsed)
        {
            var ends = Ends(unparsed);
            fixed (MstnButtonEvent* from = &ends[0], to = &ends[1])
            {
                Tool.OnModelStartDrag(from);
                Tool.OnModelEndDrag(to);
                if (!(tool is ElementSetToolAdapter set)) return;
                var anchor = from->point;
                Step("GetDragAnchorPoint", set.GetDragAnchorPoint(&anchor));
                var overlap = Step("GetDragSelectOverlapMode", set.GetDragSelectOverlapMode(to));
                var fence = new FenceParams();
                if (Step("BuildDragSelectAgenda", set.BuildDragSelectAgenda(&fence, to)))
                    Modify(set, InBox(anchor, to->point, overlap), *to, false);
            }
        }

        // "EVENT to EVENT": a fence block over those corners, accepted at the second; the modify tool processes its elements.
        [HostKeyin("host tool fence")]
        public static void Fence(string unparsed)
        {
            var set = ModifyTool();
            if (set == null) return;
            var ends = Ends(unparsed);
            var elements = InBox(ends[0].point, ends[1].point, Step("IsFenceOverlap", set.IsFenceOverlap));
            var clip = Step("IsFenceClip", set.IsFenceClip);
            if (!clip || Step("DoFenceClip", set.DoFenceClip()) == 0)
                Modify(set, elements, ends[1], clip);
        }

        // "ID ... [view=N] [shift] [ctrl] [alt]": a data button on each element (at its first point) to locate it.
        [HostKeyin("host tool locate")]
        public static void Locate(string unparsed)
        {
            var set = ModifyTool();
            if (set == null) return;
            var ev = Event(string.Join(" ", unparsed.Split(' ').Where(w => !long.TryParse(w, out _))));
            var agenda = new List<ElementRecord>();
            var reason = stackalloc sbyte[256];
            foreach (var id in unparsed.Split(' ').Where(w => long.TryParse(w, out _)).Select(long.Parse))
            {
                var element = Session.ActiveModel.Find(id);
                if (element == null) { Session.Out.WriteLine($"no element {id} in model {Session.ActiveModel.Name}"); continue; }
                var p = element.Points.FirstOrDefault() ?? new double[3];
                ev.point = new Bentley.Ustn._dPoint3d { x = p[0], y = p[1], z = p[2] };
                var hit = new HitPath { elementRef = (Bentley.IElementRef*)Bentley.IElementRef.For(element) };
                var path = set.DoLocate(&ev, agenda.Count == 0, 0);
                Session.Out.WriteLine("DoLocate -> " + (path == null ? "none, the host's locate hits element " + id : "the tool's hit"));
                if (path == null) path = &hit;
                reason[0] = 0;
                if (!Step("OnPostLocate", set.OnPostLocate(path, reason))) { Session.Out.WriteLine("not accepted: " + new string(reason)); continue; }
                var entry = set.BuildLocateAgenda(path, &ev);
                Session.Out.WriteLine("BuildLocateAgenda -> " + (entry == null ? "none, the host adds the hit element" : "the tool's entry"));
                agenda.Add(entry == null ? Bentley.IElementRef.Element(path->elementRef) : Mdl.ElementOf(entry->descr));
                if (!Step("WantAdditionalLocate", set.WantAdditionalLocate(&ev))) { Modify(set, agenda, ev, false); agenda.Clear(); }
            }
            if (agenda.Count > 0) Modify(set, agenda, ev, false);
        }

        [HostKeyin("host tool wheel")]
        public static void Wheel(string unparsed) { var ev = new MstnMouseWheelEvent { buttonEvent = Event(unparsed) }; Tool.OnMouseWheel(&ev); }

        [HostKeyin("host tool dynamics")]
        public static void Dynamics(string unparsed) { var ev = Event(unparsed); Tool.OnComplexDynamics(&ev); }

        // "[VIEW]": the host has the view's decorations drawn (view 1 when none is named).
        [HostKeyin("host tool decorate")]
        public static void Decorate(string unparsed) => Tool.OnDecorateScreen(View(unparsed.Length == 0 ? 1 : int.Parse(unparsed, CultureInfo.InvariantCulture)));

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

        // Releases the active tool, as the host does when another command starts.
        [HostKeyin("host tool exit")]
        public static void Exit(string unparsed)
        {
            if (tool == null) { Session.Out.WriteLine("no active tool"); return; }
            var name = tool.GetType().Name;
            tool.Dispose();
            tool = null;
            Session.Out.WriteLine("host dropped tool " + name);
        }
    }
}
