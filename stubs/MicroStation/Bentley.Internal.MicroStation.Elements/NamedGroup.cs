// Stand-in for Bentley.Internal.MicroStation.Elements.NamedGroup (MicroStation host API): a named group of elements.
// In the design-file stand-in a group is an element "NamedGroup name=N description=D members=ID:F:B:G,..." where F, B,
// G are the member's forward, backward and group propagation; the group is reached by its element id (ElementRef) and
// its model's index (DgnModelRef).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class NamedGroup : IDisposable
    {
        public enum Propagation
        {
            Never = 0,
            Always = 1,
            IfGroupLock = 2,
        }

        readonly ElementRecord record;

        public NamedGroup(IntPtr elementRef, IntPtr modelRef)
        {
            var model = HostStandIn.Session.ActiveFile.Models[(int)modelRef];
            record = model.Find((long)elementRef) ?? throw new ArgumentException("no named group " + elementRef);
        }

        NamedGroup(ElementRecord record) { this.record = record; }

        public string Name => record.Properties.TryGetValue("name", out var name) ? name : "";
        public string Description => record.Properties.TryGetValue("description", out var description) ? description : "";
        public IntPtr ElementRef => new IntPtr(record.Id);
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
