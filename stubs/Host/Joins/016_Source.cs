// Joins 016_Source to the host: a tap port placed on a pipe. OpenPlant (native, not in the repository) relates a
// TAP_PORT instance to the pipe a tap is placed on and draws the tap port's graphics (016's TapPort.CreateTapGraphics)
// with the pipe. "host place tap CLASS [PROPERTY=VALUE ...] AT=x,y,z [AT=x,y,z ...] [TAP.PROPERTY=VALUE ...]" creates
// the pipe, an instance of CLASS, relates a TAP_PORT at each AT (its LOCATION_X/Y/Z; TAP.PROPERTY=VALUE sets a value of
// each, e.g. TAP.OUTSIDE_DIAMETER=8 TAP.DIRECTION_Z=1 TAP.ORIENTATION_X=1) by PIPING_COMPONENT_HAS_PORT, lets 014's
// BMECObject read the pipe's tap ports and writes the graphics of each into the active model.
using System;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using HostStandIn;

namespace Host.Joins
{
    public static class TapPortJoin
    {
        [HostKeyin("host place tap")]
        public static unsafe void PlaceTap(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Schema reads the schema OPM_PRIMARY_SCHEMA names on first use
            var pipe = words.Length == 0 || null == BMECInstanceManager.Instance.Schema ? null : BMECInstanceManager.Instance.CreateECInstance(words[0]);
            if (null == pipe) { Session.Out.WriteLine("no class " + words.FirstOrDefault()); return; }
            var pairs = words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToList();
            foreach (var pair in pairs.Where(p => !p[0].StartsWith("TAP.")))
            {
                if (pair[0] != "AT") { pipe[pair[0]].StringValue = pair[1]; continue; }
                var tap = BMECInstanceManager.Instance.CreateECInstance("TAP_PORT");
                if (null == tap) { Session.Out.WriteLine("no class TAP_PORT"); return; }
                var at = NozzleManagerJoin.Point(pair[1]);
                tap["LOCATION_X"].DoubleValue = at.X;
                tap["LOCATION_Y"].DoubleValue = at.Y;
                tap["LOCATION_Z"].DoubleValue = at.Z;
                foreach (var value in pairs.Where(p => p[0].StartsWith("TAP."))) tap[value[0].Substring(4)].StringValue = value[1];
                var relationship = (IECRelationshipInstance)new Bentley.ECObjects.Schema.ECRelationshipClass("PIPING_COMPONENT_HAS_PORT").CreateInstance();
                relationship.Source = pipe;
                relationship.Target = tap;
            }
            foreach (TapPort port in new BMECObject(pipe).TapPorts)
            {
                Session.Out.WriteLine("tap port at " + port.Location + ", diameter " + port.Diameter);
                foreach (var holder in port.CreateTapGraphics())
                    Mdl.mdlElmdscr_add(holder.GetElementDescr(false));
            }
        }
    }
}
