// Stand-in for Bentley.Internal.MicroStation.Elements.NamedGroup (MicroStation host API): a named group of elements.
// In the design-file stand-in a group is an element "NamedGroup name=N description=D members=ID:F:B:G,..." where F, B,
// G are the member's forward, backward and group propagation (0 group lock, 1 never, 2 always); the group is reached
// by its element reference (ElementRef, an IElementRef*) and its model's index (DgnModelRef).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class NamedGroup : IDisposable
    {
        public enum Propagation // as the host's: 0 follows the group lock (the pane lists Group Lock, Never, Always as 0, 1, 2)
        {
            IfGroupLock = 0,
            Never = 1,
            Always = 2,
            None = Never,
            Both = Always,
            GroupLock = IfGroupLock,
        }

        readonly ElementRecord record;

        public unsafe NamedGroup(IntPtr elementRef, IntPtr modelRef)
        {
            record = Bentley.IElementRef.Element((Bentley.IElementRef*)elementRef) ?? throw new ArgumentException("no named group " + elementRef);
        }

        NamedGroup(ElementRecord record) { this.record = record; }

        public string Name => record.Properties.TryGetValue("name", out var name) ? name : "";
        public string Description
        {
            get { return record.Properties.TryGetValue("description", out var description) ? description : ""; }
            set { record.Properties["description"] = value; }
        }

        /// <summary>The group's type (record property grouptype=...), empty for a plain group.</summary>
        public string Type => record.Properties.TryGetValue("grouptype", out var type) ? type : "";

        /// <summary>Whether selecting a member selects the group (record property selectable=, on unless false).</summary>
        public bool IsSelectable
        {
            get { return !record.Properties.TryGetValue("selectable", out var on) || bool.Parse(on); }
            set { record.Properties["selectable"] = value.ToString().ToLowerInvariant(); }
        }

        /// <summary>Read-only when its model is.</summary>
        public bool IsReadOnly => new ModelReference(record.Model).IsReadOnly;

        public int MemberCount => Members().Count;

        /// <summary>The members that are named groups themselves.</summary>
        public int GroupCount => Members().Keys.Count(id => string.Equals(record.Model.Find(id)?.Type, "NamedGroup", StringComparison.OrdinalIgnoreCase));

        /// <summary>The propagation new members get (record property defaultprop=F:B:G).</summary>
        public void GetDefaultPropagationFlags(out Propagation forward, out Propagation backward, out Propagation group)
        {
            var flags = record.Properties.TryGetValue("defaultprop", out var text) ? text.Split(':').Select(int.Parse).ToArray() : new[] { 0, 0, 0 };
            forward = (Propagation)flags[0];
            backward = (Propagation)flags[1];
            group = (Propagation)flags[2];
        }

        public void SetDefaultPropagationFlags(Propagation forward, Propagation backward, Propagation group) =>
            record.Properties["defaultprop"] = (int)forward + ":" + (int)backward + ":" + (int)group;
        public IntPtr ElementRef => Bentley.IElementRef.For(record);
        public IntPtr DgnModelRef => new IntPtr(record.Model.File.Models.IndexOf(record.Model));

        Dictionary<long, int[]> Members()
        {
            var members = new Dictionary<long, int[]>();
            if (record.Properties.TryGetValue("members", out var list))
                foreach (var entry in list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = entry.Split(':').Select(p => int.Parse(p)).ToArray();
                    members[parts[0]] = new[] { parts.Length > 1 ? parts[1] : 0, parts.Length > 2 ? parts[2] : 0, parts.Length > 3 ? parts[3] : 0 };
                }
            return members;
        }

        void Write(Dictionary<long, int[]> members) =>
            record.Properties["members"] = string.Join(",", members.Select(m => m.Key + ":" + string.Join(":", m.Value)));

        static IEnumerable<NamedGroup> GroupsOf(Element element) =>
            element.Record.Model.Elements.Where(e => string.Equals(e.Type, "NamedGroup", StringComparison.OrdinalIgnoreCase))
                .Select(e => new NamedGroup(e)).Where(g => g.Members().ContainsKey(element.ElementID));

        public static int GetContainingGroupsCount(Element element) => GroupsOf(element).Count();
        public static ArrayList GetContainingGroups(Element element) => new ArrayList(GroupsOf(element).ToList());

        public void GetPropagationFlags(out Propagation forward, out Propagation backward, out Propagation group, Element member)
        {
            var flags = Members()[member.ElementID];
            forward = (Propagation)flags[0];
            backward = (Propagation)flags[1];
            group = (Propagation)flags[2];
        }

        void Set(Element member, int index, Propagation value)
        {
            var members = Members();
            members[member.ElementID][index] = (int)value;
            Write(members);
        }

        public void SetForwardPropagation(Element member, Propagation value) => Set(member, 0, value);
        public void SetBackwardPropagation(Element member, Propagation value) => Set(member, 1, value);
        public void SetGroupPropagation(Element member, Propagation value) => Set(member, 2, value);

        public void Dispose() { }
    }
}
