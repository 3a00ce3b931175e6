// Joins 014_Mechanical to the host: OpenPlant's placement commands (not in the repository) create components through
// BMECInstanceManager (instances of the schema the config variables OPM_DIR_SCHEMAS / OPM_PRIMARY_SCHEMA name) and
// BMECObject.Create (graphics of the component script, instance persisted in the model); the other parts reach
// 014 by name (FindConfigVariableName, CreateECInstance, Show*Message, MarkFeature). These key-ins call the same entries:
//   host bmec config NAME | host bmec instance CLASS
//   host bmec place CLASS [PORTS=n [PORT.PROPERTY=VALUE ...]] [ON=CLASS [ON.PROPERTY=VALUE ...]] [PROPERTY=VALUE ...]
// PORTS=n relates n FLUID_PORT instances (PORT_SEQUENCE_NUMBER 1..n) as the catalog hands a piping component
// (PIPING_COMPONENT_HAS_PORT, or the relationship HAS_PORT=NAME names, e.g. NOZZLE_HAS_PORT); PORT.PROPERTY=VALUE sets a property of each of them (the catalog's size, e.g.
// PORT.NOMINAL_DIAMETER=10 PORT.OUTSIDE_DIAMETER=10). ON=CLASS hands an instance of CLASS (with its ON.PROPERTY values)
// as BMECObject.RelatedInstance: the pipe a support sits on.
using System;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using HostStandIn;

namespace Host.Joins
{
    public static class MechanicalJoin
    {
        [HostKeyin("host bmec config")]
        public static void Config(string unparsed) => Session.Out.WriteLine(BMECInstanceManager.FindConfigVariableName(unparsed.Trim()));

        static IECInstance Create(string className)
        {
            if (null == BMECInstanceManager.Instance.Schema) { Session.Out.WriteLine("no schema: set OPM_DIR_SCHEMAS and OPM_PRIMARY_SCHEMA"); return null; }
            var instance = BMECInstanceManager.Instance.CreateECInstance(className);
            if (null == instance) Session.Out.WriteLine("no class " + className);
            return instance;
        }

        static void Print(IECInstance instance) =>
            Session.Out.WriteLine(instance.ClassDefinition.Name + " " + instance.InstanceId + ": " +
                string.Join(", ", instance.Where(v => v != null && v.IsPrimitive).Select(v => v.AccessString + "=" + (v.IsNull ? "" : v.StringValue))));

        [HostKeyin("host bmec instance")]
        public static void Instance(string unparsed)
        {
            var instance = Create(unparsed.Trim());
            if (null != instance) Print(instance);
        }

        [HostKeyin("host bmec place")]
        public static void Place(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var instance = words.Length == 0 ? null : Create(words[0]);
            if (null == instance) return;
            var pairs = words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToList();
            var portValues = pairs.Where(p => p[0].StartsWith("PORT.")).ToList();
            var onValues = pairs.Where(p => p[0].StartsWith("ON.")).ToList();
            var hasPort = pairs.Where(p => p[0] == "HAS_PORT").Select(p => p[1]).DefaultIfEmpty("PIPING_COMPONENT_HAS_PORT").First();
            IECInstance on = null;
            foreach (var pair in pairs.Except(portValues).Except(onValues))
            {
                if (pair[0] == "ON")
                {
                    if (null == (on = Create(pair[1]))) return;
                    foreach (var value in onValues) on[value[0].Substring(3)].StringValue = value[1];
                    continue;
                }
                if (pair[0] == "HAS_PORT") continue;
                if (pair[0] != "PORTS") { instance[pair[0]].StringValue = pair[1]; continue; }
                for (int i = 1; i <= int.Parse(pair[1]); i++)
                {
                    var port = Create("FLUID_PORT");
                    if (null == port) return;
                    port["PORT_SEQUENCE_NUMBER"].IntValue = i;
                    foreach (var value in portValues) port[value[0].Substring(5)].StringValue = value[1];
                    var relationship = (Bentley.ECObjects.Instance.IECRelationshipInstance)
                        new Bentley.ECObjects.Schema.ECRelationshipClass(hasPort).CreateInstance();
                    relationship.Source = instance;
                    relationship.Target = port;
                }
            }
            var status = new BMECObject(instance) { RelatedInstance = on }.Create();
            Session.Out.WriteLine(status == 0 ? "placed" : "not placed: " + status);
            Print(instance);
        }
    }
}
