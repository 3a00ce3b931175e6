// Joins 014_Mechanical to the host: OpenPlant's placement commands (not in the repository) create components through
// BMECInstanceManager (instances of the schema the config variables OPM_DIR_SCHEMAS / OPM_PRIMARY_SCHEMA name) and
// BMECObject.Create (graphics of the component script, instance persisted in the model); the other parts reach
// 014 by name (FindConfigVariableName, CreateECInstance, Show*Message, MarkFeature). These key-ins call the same entries:
//   host bmec config NAME | host bmec instance CLASS
//   host bmec place CLASS [PORTS=n [PORT.PROPERTY=VALUE ...]] [ON=CLASS [ON.PROPERTY=VALUE ...]] [AT=X,Y,Z] [PROPERTY=VALUE ...]
// PORTS=n relates n FLUID_PORT instances (PORT_SEQUENCE_NUMBER 1..n) as the catalog hands a piping component
// (PIPING_COMPONENT_HAS_PORT, or the relationship HAS_PORT=NAME names, e.g. NOZZLE_HAS_PORT); PORT.PROPERTY=VALUE sets a property of each of them (the catalog's size, e.g.
// PORT.NOMINAL_DIAMETER=10 PORT.OUTSIDE_DIAMETER=10). ON=CLASS hands an instance of CLASS (with its ON.PROPERTY values)
// as BMECObject.RelatedInstance: the pipe a support sits on, or the equipment a NOZZLE or LUGS is placed on (TO=x,y,z:dx,dy,dz
// the port the nozzle is to reach; see 015_ComponentLibrary.cs). AT=X,Y,Z places it at that point (its graphics and ports moved).
// PATH=x,y,z;x,y,z;... hands a flexible component (FlexibleHose, HvacFlexibleDuct) its route path (015_ComponentLibrary.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Plant.Utilities;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using HostStandIn;
using USTN.Interop.UstnDotNetInterop;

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

        /// <summary>OpenPlant imports its schema into each design file it places components in: the API's connection.</summary>
        public static void ImportSchema()
        {
            var connection = MechanicalJobsJoin.Api.Connection;   // the API as OpenPlant hands it out: spec processor, active spec
            var provider = Bentley.DGNECPlugin.DgnECPersistenceProvider.GetInstance();
            if (!provider.GetLocalSchemaNames(connection).Contains(BMECInstanceManager.Instance.Schema.FullName))
                provider.ImportSchema(connection, BMECInstanceManager.Instance.Schema, Bentley.Collections.ExtendedParameters.Create());
        }

        [HostKeyin("host bmec instance")]
        public static void Instance(string unparsed)
        {
            var instance = Create(unparsed.Trim());
            if (null != instance) Print(instance);
        }

        /// <summary>Relates n FLUID_PORT instances (PORT_SEQUENCE_NUMBER 1..n, with the PORT. values) to the component, as the
        /// catalog hands them; false when the schema has no FLUID_PORT.</summary>
        public static bool AddPorts(IECInstance instance, int count, string hasPort, IEnumerable<string[]> portValues)
        {
            for (int i = 1; i <= count; i++)
            {
                var port = Create("FLUID_PORT");
                if (null == port) return false;
                port["PORT_SEQUENCE_NUMBER"].IntValue = i;
                foreach (var value in portValues) if (!Set(port, value[0].Substring(5), value[1])) return false;
                var relationship = (IECRelationshipInstance)((BMECInstanceManager.Instance.Schema.GetClass(hasPort) as IECRelationshipClass)
                    ?? new ECRelationshipClass(hasPort)).CreateInstance();
                relationship.Source = instance;
                relationship.Target = port;
            }
            return true;
        }

        static bool Set(IECInstance instance, string property, string value)
        {
            if (instance[property] == null) Session.Out.WriteLine("no property " + property);
            else instance[property].StringValue = value;
            return instance[property] != null;
        }

        [HostKeyin("host bmec place")]
        public static unsafe void Place(string unparsed)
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
                    foreach (var value in onValues) if (!Set(on, value[0].Substring(3), value[1])) return;
                    continue;
                }
                if (pair[0] == "HAS_PORT" || pair[0] == "TO" || pair[0] == "AT" || pair[0] == "PATH") continue;
                if (pair[0] != "PORTS") { if (!Set(instance, pair[0], pair[1])) return; continue; }
                if (!AddPorts(instance, int.Parse(pair[1]), hasPort, portValues)) return;
            }
            var placed = new BMECObject(instance) { RelatedInstance = on };
            foreach (var at in pairs.Where(p => p[0] == "AT").Select(p => NozzleManagerJoin.Point(p[1])))
                placed.Transform3d = new Bentley.Geometry.DTransform3d(1, 0, 0, at.X, 0, 1, 0, at.Y, 0, 0, 1, at.Z);
            // a nozzle or lugs ON equipment: the host's nozzle manager hands them their points (NozzleManagerJoin, 015)
            if (null != on && !NozzleManagerJoin.PlaceOnEquipment(placed, on, pairs.Where(p => p[0] == "TO").Select(p => p[1]).FirstOrDefault())) return;
            // a flexible component along a PATH=x,y,z;x,y,z;...: the host's route tool hands it (RouteToolJoin, 015)
            if (pairs.Any(p => p[0] == "PATH") && !RouteToolJoin.HandPath(placed, pairs.First(p => p[0] == "PATH")[1])) return;
            ImportSchema();
            var status = placed.Create();
            Session.Out.WriteLine(status == 0 ? "placed on element " + Mdl.elementRef_getElemID(BMECApi.Instance.GetElementRef(instance)) : "not placed: " + status);
            Print(instance);
        }
    }
}

namespace Host.Joins
{
    // OpenPlant, the application that loads 014, hands it a spec processor (ISpecProcessor) and the active spec; its
    // commands and MicroStation's agenda events call 014's jobs on the components placed. These key-ins do the same,
    // a component named by the id of its first element (as "host bmec place" prints it):
    //   host bmec spec CLASS [SIZE]           RunSpecQuery: the rows of the active spec (config OPM_ACTIVE_SPEC)
    //   host bmec connect ID1 ID2             ConnectPorts of the ports at the same location, the joints made
    //   host bmec fasteners ID1 ID2           FastenerPlacementUtility: the fasteners the spec gives for the joint
    //   host bmec replace ID CLASS [P=V ...]  ReplaceComponentEx by a new component of CLASS
    //   host bmec autofit ID1 ID2 DISCIPLINE [ELBOW_RADIUS]   AutoFittingManager: the fitting the rules give at their ports
    //   host bmec mru CLASS P=V ...           MRULookups: values set on one instance come back on the next of the class
    //   host bmec match ID1 ID2 DISCIPLINE    BMECInstanceMatchTool: ID2 takes ID1's match properties
    //   host bmec locate X,Y,Z                LocateObjectAtPoint / ScanObjectsAtPoint
    //   host bmec view promote|demote         PromoteView / DemoteView of the view's clip volume; IsViewPromoted
    //   host bmec hilite ID                   ViewComponent (select, zoom) and HiliteDatum at its ports
    //   host copy ID [ID ...] DX,DY,DZ | host move ID [ID ...] DX,DY,DZ   the host raises the pre-modify agenda event to
    //                                         BMAgendaManager.OnPreModifyAgenda (what it collects is printed), then
    //                                         copies (with the instances stored on them) or moves the elements
    public static unsafe class MechanicalJobsJoin
    {
        /// <summary>The spec processor OpenPlant hands in: the active spec's rows through 018's SpecReader.</summary>
        public class SpecProcessor : ISpecProcessor
        {
            static string Text(object value) => value is IECInstance ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

            static void Set(IECInstance instance, string name, string value)
            {
                var property = instance.GetPropertyValue(name);
                if (property != null && value != null) property.StringValue = value;
            }

            static string Spec(string specName) => string.IsNullOrEmpty(specName) ? BMECApi.Instance.CurrentSpecName : specName;

            /// <summary>The rows of the spec for the classes: one per size whose record matches the where clauses.</summary>
            static ECInstanceList Rows(IEnumerable<IECClass> classes, IDictionary where, string specName, bool displayDialog)
            {
                var rows = new ECInstanceList();
                var spec = Spec(specName);
                var query = where == null ? "" : string.Join(" AND ", where.Keys.Cast<object>().Where(k => Text(where[k]) != null).Select(k => "[" + k + "] = " + Text(where[k])));
                foreach (var ecClass in classes)
                    foreach (var size in DatabaseUtilities.SpecReader.GetValuesByStringQuery(spec, ecClass.Name + ".NOMINAL_DIAMETER", query))
                    {
                        var row = BMECInstanceManager.Instance.CreateECInstance(ecClass.Name) ?? ecClass.CreateInstance();
                        Set(row, "SPECIFICATION", spec);
                        Set(row, "NOMINAL_DIAMETER", size.ToString());
                        if (DatabaseUtilities.SpecReader.UpdateInstanceFromSpec(row) == null) continue;
                        // a record's PORTS=n: the catalog hands the component with n ports of its size
                        foreach (var ports in DatabaseUtilities.SpecReader.GetValuesByStringQuery(spec, ecClass.Name + ".PORTS", "[NOMINAL_DIAMETER] = " + size))
                            MechanicalJoin.AddPorts(row, int.Parse(ports.ToString()), "PIPING_COMPONENT_HAS_PORT", new[] { new[] { "PORT.NOMINAL_DIAMETER", size.ToString() } });
                        rows.Add(row);
                        if (!displayDialog && rows.Count > 0) return rows;
                    }
                return rows;
            }

            static Hashtable Size(double nominalDiameter) =>
                nominalDiameter >= double.MaxValue ? new Hashtable() : new Hashtable { { "NOMINAL_DIAMETER", nominalDiameter } };

            public ECInstanceList SelectSpec(IECInstance instance, bool displayDialog)
            {
                var size = instance.GetPropertyValue("NOMINAL_DIAMETER");
                var spec = instance.GetPropertyValue("SPECIFICATION");
                return Rows(new[] { instance.ClassDefinition }, size == null || size.IsNull ? null : new Hashtable { { "NOMINAL_DIAMETER", size.StringValue } },
                    spec == null || spec.IsNull ? null : spec.StringValue, displayDialog);
            }
            public ECInstanceList SelectSpec(List<IECClass> ecClass, Hashtable whereClauseList, string specName, bool displayDialog, string dialogTitle, Hashtable customSpecSettings) =>
                Rows(ecClass, whereClauseList, specName, displayDialog);
            public ECInstanceList SelectSpec(List<IECClass> ecClassList, Hashtable whereClauseList, string specName, bool displayDialog, string dialogTitle) =>
                Rows(ecClassList, whereClauseList, specName, displayDialog);
            public ECInstanceList SelectSpec(IECClass ecClass, Hashtable whereClauseList, string specName, bool displayDialog, string dialogTitle) =>
                Rows(new[] { ecClass }, whereClauseList, specName, displayDialog);
            public ECInstanceList SelectSpec(IECClass ecClass, double nominalDiameter, string specName, bool displayDialog, string dialogTitle) =>
                Rows(new[] { ecClass }, Size(nominalDiameter), specName, displayDialog);
            public ECInstanceList SelectSpec(List<IECClass> ecClassList, double nominalDiameter, string specName, bool displayDialog, IECInstance oldInstance) =>
                Rows(ecClassList, Size(nominalDiameter), specName, displayDialog);
            public IECInstance UpdateInstanceFromSpec(IECInstance instance) => DatabaseUtilities.SpecReader.UpdateInstanceFromSpec(instance);

            /// <summary>A preference is the design file's config variable OPM_PREF_NAME.</summary>
            public string GetCurrentPreferenceValue(string preferenceName) => BMECInstanceManager.FindConfigVariableName("OPM_PREF_" + preferenceName);

            public void FillCurrentPreferences(IECInstance instance, bool fillQueryableFields) => FillCurrentPreferences(instance, null);

            /// <summary>Each value the instance lacks: from the template instance, else from the preference of its name.</summary>
            public void FillCurrentPreferences(IECInstance instance, IECInstance templateInstance)
            {
                foreach (IECPropertyValue value in instance)
                {
                    if (value == null || !value.IsPrimitive || !value.IsNull) continue;
                    var template = templateInstance?.GetPropertyValue(value.AccessString);
                    var preference = template != null && !template.IsNull ? template.StringValue : GetCurrentPreferenceValue(value.AccessString);
                    if (!string.IsNullOrEmpty(preference)) value.StringValue = preference;
                }
            }
        }

        /// <summary>BMECApi as OpenPlant hands it out: with the spec processor and the design file's active spec.</summary>
        public static BMECApi Api
        {
            get
            {
                var api = BMECApi.Instance;
                if (api.SpecProcessor == null)
                {
                    api.SpecProcessor = new SpecProcessor();
                    api.CurrentSpecName = BMECInstanceManager.FindConfigVariableName("OPM_ACTIVE_SPEC");
                }
                return api;
            }
        }

        static string[] Words(string unparsed) => unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        static void Print(IECInstance instance) =>
            Session.Out.WriteLine(instance.ClassDefinition.Name + " " + instance.InstanceId + ": " +
                string.Join(", ", instance.Where(v => v != null && v.IsPrimitive && !v.IsNull).Select(v => v.AccessString + "=" + v.StringValue)));

        /// <summary>The component whose instance is on the element of that id in the active model, or null (told).</summary>
        static BMECObject Component(string id)
        {
            var modelRef = Mdl.mdlModelRef_getActive();
            var elementRef = ulong.TryParse(id, out var elementId) ? Mdl.dgnCache_findElemByID(Mdl.mdlModelRef_getCache(modelRef), elementId) : null;
            var instance = elementRef == null ? null : Api.FindInstance(elementRef, modelRef);
            if (instance == null) Session.Out.WriteLine("no component on element " + id);
            return instance == null ? null : Api.CreateBMECObjectForInstance(instance);
        }

        static _dPoint3d Point(string xyz)
        {
            var p = NozzleManagerJoin.Point(xyz);
            return new _dPoint3d { x = p.X, y = p.Y, z = p.Z };
        }

        /// <summary>The port pairs of the two components at the same location.</summary>
        static List<Tuple<Port, Port>> Mating(BMECObject a, BMECObject b) =>
            a.Ports.SelectMany(p => b.Ports.Where(q => p.Location.Distance(q.Location) < 1e-6).Select(q => Tuple.Create(p, q))).ToList();

        [HostKeyin("host bmec spec")]
        public static void Spec(string unparsed)
        {
            var words = Words(unparsed);
            var ecClass = words.Length == 0 || BMECInstanceManager.Instance.Schema == null ? null : BMECInstanceManager.Instance.Schema.GetClass(words[0]);
            if (ecClass == null) { Session.Out.WriteLine("host bmec spec CLASS [SIZE]: no class " + (words.Length == 0 ? "" : words[0])); return; }
            Session.Out.WriteLine("active spec " + Api.CurrentSpecName);
            var rows = words.Length > 1 ? Api.RunSpecQuery(ecClass, double.Parse(words[1], CultureInfo.InvariantCulture), "", true, null)
                : Api.RunSpecQuery(ecClass, new Hashtable(), "", true, "");
            Session.Out.WriteLine(rows.Count + " row(s)");
            foreach (IECInstance row in rows) Print(row);
        }

        [HostKeyin("host bmec connect")]
        public static void Connect(string unparsed)
        {
            var words = Words(unparsed);
            BMECObject a = words.Length > 1 ? Component(words[0]) : null, b = a == null ? null : Component(words[1]);
            if (b == null) return;
            var pairs = Mating(a, b);
            if (pairs.Count == 0) Session.Out.WriteLine("no ports at the same location");
            foreach (var pair in pairs)
            {
                Session.Out.WriteLine(Api.ConnectPorts(pair.Item1, pair.Item2) ? "connected" : "not connected");
                var joint = Api.GetJointInstance(pair.Item1);
                if (joint != null) Print(joint);
                var other = Api.GetConnectedComponent(a, pair.Item1);
                Session.Out.WriteLine("connected to " + (other == null ? "nothing" : other.Instance.InstanceId));
            }
        }

        [HostKeyin("host bmec fasteners")]
        public static void Fasteners(string unparsed)
        {
            var words = Words(unparsed);
            BMECObject a = words.Length > 1 ? Component(words[0]) : null, b = a == null ? null : Component(words[1]);
            if (b == null) return;
            foreach (var pair in Mating(a, b))
            {
                var utility = new FastenerPlacementUtility();
                utility.Init(a, b, pair.Item1, pair.Item2);
                // OpenPlant places fasteners on the joint of connected ports
                if (utility.GetJoint(pair.Item1) == null && utility.GetJoint(pair.Item2) == null) { Session.Out.WriteLine("no joint: connect them first"); continue; }
                utility.QueryFromSpec(a, b, pair.Item1, pair.Item2);
                var gasket = utility.GetGasketInstance();
                Session.Out.WriteLine(gasket == null ? "no gasket" : "gasket:");
                if (gasket != null) Print(gasket);
            }
        }

        [HostKeyin("host bmec replace")]
        public static void Replace(string unparsed)
        {
            var words = Words(unparsed);
            var old = words.Length > 1 ? Component(words[0]) : null;
            var instance = old == null ? null : BMECInstanceManager.Instance.CreateECInstance(words[1]);
            if (instance == null) { if (old != null) Session.Out.WriteLine("no class " + words[1]); return; }
            Api.CopyInstanceData(old.Instance, instance);
            foreach (var has in old.Instance.GetRelationshipInstances().Where(r => r.Source == old.Instance).ToList())
            {
                var relationship = (IECRelationshipInstance)((IECRelationshipClass)has.ClassDefinition).CreateInstance();
                relationship.Source = instance;
                relationship.Target = has.Target;
            }
            PlantUtilitiesJoin.Set(instance, words.Skip(2));
            var replaced = Api.ReplaceComponentEx(new BMECObject(instance), old, 1, false);
            Session.Out.WriteLine(replaced == null ? "not replaced" : "replaced by:");
            if (replaced != null) Print(replaced.Instance);
        }

        [HostKeyin("host bmec autofit")]
        public static void AutoFit(string unparsed)
        {
            var words = Words(unparsed);
            BMECObject a = words.Length > 1 ? Component(words[0]) : null, b = a == null ? null : Component(words[1]);
            if (b == null) return;
            var pairs = Mating(a, b);
            if (pairs.Count == 0) { Session.Out.WriteLine("no ports at the same location"); return; }
            var location = pairs[0].Item1.Location;
            var point = new _dPoint3d { x = location.X, y = location.Y, z = location.Z };
            var components = new List<BMECObject> { a, b };
            Api.FittingManager.Initialize();
            // the auto-fit tool's discipline and elbow radius setting
            Api.FittingManager.CurrentDiscipline = words.Length > 2 ? words[2] : "";
            Api.ToolStateInstanceContainer.Add("AUTOFIT_ELBOW_RADIUS", new BMToolStateInstance("AUTOFIT_ELBOW_RADIUS", "Elbow radius", words.Length > 3 ? words[3] : ""));
            Session.Out.WriteLine(0 == Api.FittingManager.CreateFitting(components, &point) ? "fitting created" : "no fitting");
        }

        [HostKeyin("host bmec mru")]
        public static void Mru(string unparsed)
        {
            var words = Words(unparsed);
            var first = words.Length == 0 || null == BMECInstanceManager.Instance.Schema ? null : BMECInstanceManager.Instance.CreateECInstance(words[0]);   // Schema read on first use
            if (first == null) { Session.Out.WriteLine("host bmec mru CLASS PROPERTY=VALUE ..."); return; }
            Api.Lookups.Watch(first);
            PlantUtilitiesJoin.Set(first, words.Skip(1));
            Api.Lookups.Clear(first);
            var next = BMECInstanceManager.Instance.CreateECInstance(words[0]);
            Api.Lookups.LookupValues(next);
            Session.Out.WriteLine(Api.Lookups.HasValues(next) ? "recently used values:" : "no recently used values");
            Print(next);
        }

        [HostKeyin("host bmec match")]
        public static void Match(string unparsed)
        {
            var words = Words(unparsed);
            BMECObject a = words.Length > 2 ? Component(words[0]) : null, b = a == null ? null : Component(words[1]);
            if (b == null) { if (words.Length < 3) Session.Out.WriteLine("host bmec match ID1 ID2 DISCIPLINE"); return; }
            List<string> matched = new List<string>(), queried = new List<string>();
            var status = new BMECInstanceMatchTool { Source = a.Instance, Target = b.Instance }.FindMatches(words[2], matched, queried);
            Session.Out.WriteLine(status + (matched.Count > 0 ? ": " + string.Join(", ", matched) : "") + (queried.Count > 0 ? "; asked: " + string.Join(", ", queried) : ""));
            Print(b.Instance);
        }

        [HostKeyin("host bmec locate")]
        public static void Locate(string unparsed)
        {
            var point = Point(unparsed.Trim());
            var located = Api.LocateObjectAtPoint((BMECObject)null, &point, 1);
            Session.Out.WriteLine("located: " + (located == null ? "nothing" : located.Instance.InstanceId));
            foreach (var obj in Api.ScanObjectsAtPoint(Mdl.mdlModelRef_getActive(), &point, null))
                Session.Out.WriteLine("at point: " + obj.Instance.ClassDefinition.Name + " " + obj.Instance.InstanceId);
        }

        static readonly DynamicViewSettings* view = (DynamicViewSettings*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(DynamicViewSettings));

        [HostKeyin("host bmec view")]
        public static void View(string unparsed)
        {
            var word = unparsed.Trim().ToLowerInvariant();
            var status = word == "promote" ? Api.PromoteView(view) : word == "demote" ? Api.DemoteView(view) : -1;
            Session.Out.WriteLine(status == 0 ? "view " + (Api.IsPromotedView(view) ? "promoted" : "not promoted") : "host bmec view promote|demote");
        }

        [HostKeyin("host bmec hilite")]
        public static void Hilite(string unparsed)
        {
            var component = Component(unparsed.Trim());
            if (component == null) return;
            Api.ViewComponent(component.Instance, true, true, false);
            Api.HiliteDatum(component.Ports.Select(p => p.Location).ToList(), false, false);
            Session.Out.WriteLine(Session.SelectionSet.Count + " element(s) selected");
        }

        // MicroStation's copy/move of the elements selected together (a component's elements among them): OpenPlant's agenda
        // manager hears of the agenda first and collects its components (printed); each element is then copied with its
        // XAttributes and the instances stored on it (a copied component element names its parent's copy), or moved.
        static void Modify(string unparsed, AgendaModify modify)
        {
            var words = Words(unparsed);
            var modelRef = Mdl.mdlModelRef_getActive();
            var agenda = new ElementAgenda();
            foreach (var word in words.Take(words.Length - 1))
            {
                var elementRef = ulong.TryParse(word, out var id) ? Mdl.dgnCache_findElemByID(Mdl.mdlModelRef_getCache(modelRef), id) : null;
                if (elementRef == null) { Session.Out.WriteLine("host copy|move ID [ID ...] DX,DY,DZ: no element " + word); return; }
                ElementAgendaAPI.Add(&agenda, elementRef, modelRef, false);
            }
            if (agenda.elemCount == 0) { Session.Out.WriteLine("host copy|move ID [ID ...] DX,DY,DZ"); return; }
            var offset = Point(words[words.Length - 1]);
            using (var agendaManager = new BMAgendaManager())
            {
                agendaManager.OnPreModifyAgenda(&agenda, AgendaOperation.Modify, modify, false);
                foreach (var entry in (IEnumerable)typeof(BMAgendaManager).GetField("_preModifyList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(agendaManager))
                {
                    var instance = (IECInstance)entry.GetType().GetProperty("Instance").GetValue(entry);
                    Session.Out.WriteLine("collected: " + instance.ClassDefinition.Name + " " + instance.InstanceId);
                }
            }
            var copies = new Dictionary<string, ElementRecord>();
            for (var eeh = (EditElemHandle*)agenda.p_first; eeh < (EditElemHandle*)agenda.p_first + agenda.elemCount; eeh++)
            {
                var element = Bentley.IElementRef.Element(ElementRefAPI.mdlElement_getRef(eeh));
                if (modify == AgendaModify.Copy)
                {
                    var copy = copies[element.Id.ToString()] = Session.ActiveModel.Add(Program.Copy(element));
                    Bentley.ECXAttributesManager.CopyInstances(ElementRefAPI.mdlElement_getRef(eeh), (Bentley.IElementRef*)Bentley.IElementRef.For(copy));
                    element = copy;
                }
                foreach (var p in element.Points) { p[0] += offset.x; p[1] += offset.y; p[2] += offset.z; }
                if (modify == AgendaModify.Original) Session.Out.WriteLine("moved " + element);
            }
            foreach (var copy in copies.Values)
                if (copy.Properties.TryGetValue("parent", out var parent) && copies.ContainsKey(parent)) copy.Properties["parent"] = copies[parent].Id.ToString();
        }

        [HostKeyin("host copy")]
        public static void Copy(string unparsed) => Modify(unparsed, AgendaModify.Copy);

        [HostKeyin("host move")]
        public static void Move(string unparsed) => Modify(unparsed, AgendaModify.Original);
    }
}
