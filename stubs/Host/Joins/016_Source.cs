// Joins 016_Source to the host: placing a component. MicroStation (through Building Mechanical's native code) sets up a
// component script (an IBMechComponent of 015/023), asks it for its 3D elements and writes the element descriptors of
// the ElementHolders it hands back into the active model. "host place component CLASS" does that for the component
// class of that name (full or short) found in the loaded part assemblies.
using System;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using HostStandIn;

namespace Host.Joins
{
    public static class ComponentPlacementJoin
    {
        [HostKeyin("host place component")]
        public static unsafe void PlaceComponent(string unparsed)
        {
            var name = unparsed.Trim();
            var type = Session.Assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(IBMechComponent).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name));
            if (type == null) { Session.Out.WriteLine($"no component class {name}"); return; }
            var component = (IBMechComponent)Activator.CreateInstance(type, true);
            component.Setup();
            foreach (var holder in component.Create3DElements().Where(h => h != null))
                Mdl.mdlElmdscr_add(holder.GetElementDescr(false));
        }
    }
}
