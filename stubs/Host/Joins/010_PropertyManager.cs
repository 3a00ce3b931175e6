// Joins 010_PropertyManager to the host: what the user does in MicroStation before the property manager shows
// something. "host pmgr select ID ..." makes elements of the active model the selection set (then "PMGR FROMSELECTION"
// shows them); "host pmgr element ID" prints the properties the element enablers give for an element; "host pmgr file
// PATH" prints those the object enablers give for a non-DGN file (the host's summary information of it); "host pmgr
// dgnfile" those they give for the active design file, "host pmgr level NAME" those of a level,
// "host pmgr textstyle NAME" those of a text style (config TEXTSTYLES), "host pmgr model [NAME]" those of a model,
// "host pmgr reference MODEL NAME" those of a reference attachment, "host pmgr namedgroup ID" those of a named group;
// "host pmgr setelement ID Class.Property = value" sets a property of an element (MstnElementPropertyEnabler).
using System;
using System.Globalization;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.General;
using Bentley.Properties;
using HostStandIn;

namespace Host.Joins
{
    public static class PropertyManagerJoin
    {
        static void Print(ECInstanceList instances)
        {
            foreach (IECInstance instance in instances)
                foreach (IECPropertyValue value in instance)
                {
                    // a null value shows empty and one whose getter fails its error, as the pane's rows do; the rest still print
                    string text;
                    try { text = value.IsNull ? "" : value.StringValue; }
                    catch (Exception e) { text = "<" + e.GetType().Name + ": " + e.Message + ">"; }
                    Session.Out.WriteLine($"{instance.ClassDefinition.Name}.{value.AccessString} = {text}");
                }
        }

        [HostKeyin("host pmgr select")]
        public static void Select(string unparsed)
        {
            Session.SelectionSet.Clear();
            foreach (var id in unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Session.SelectionSet.Add(Session.ActiveModel.Find(long.Parse(id, CultureInfo.InvariantCulture)));
            Session.Out.WriteLine($"{Session.SelectionSet.Count} selected");
        }

        [HostKeyin("host pmgr element")]
        public static void ElementProperties(string unparsed)
        {
            var record = Session.ActiveModel.Find(long.Parse(unparsed.Trim(), CultureInfo.InvariantCulture));
            var element = Bentley.Internal.MicroStation.Elements.Element.FromRecord(record);
            Print(PropertyManager.Instance.GetElementProperties(element, ECPropertyPane.PropertyCategory.All, true));
        }

        // What the user does typing a value into the property pane for one element: "host pmgr setelement ID
        // Class.Property = value" sets the value the element enablers give (MstnElementPropertyEnabler's setters write it
        // back to the element), then prints the element as the design file now holds it.
        [HostKeyin("host pmgr setelement")]
        public static void SetElementProperty(string unparsed)
        {
            var eq = unparsed.IndexOf('=');
            var words = unparsed.Substring(0, eq).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var record = Session.ActiveModel.Find(long.Parse(words[0], CultureInfo.InvariantCulture));
            var dot = words[1].Trim().IndexOf('.');
            string className = words[1].Trim().Substring(0, dot), access = words[1].Trim().Substring(dot + 1);
            var element = Bentley.Internal.MicroStation.Elements.Element.FromRecord(record);
            var instance = PropertyManager.Instance.GetElementProperties(element, ECPropertyPane.PropertyCategory.All, true)
                .Cast<IECInstance>().First(i => i.ClassDefinition.Name == className);
            instance[access].StringValue = unparsed.Substring(eq + 1).Trim();
            Session.Out.WriteLine($"{className}.{access} = {instance[access].StringValue}");
            Session.Out.WriteLine(record.ToString());
        }

        [HostKeyin("host pmgr dgnfile")]
        public static void DgnFileProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(Bentley.Internal.MicroStation.DgnFileObject.GetMasterFile()));

        [HostKeyin("host pmgr level")]
        public static void LevelProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(new Bentley.Internal.MicroStation.Level(Bentley.Internal.MicroStation.ModelReference.Active,
                (Bentley.Internal.MicroStation.LevelID)Bentley.Internal.MicroStation.Settings.GetLevelIdFromName(unparsed.Trim()))));

        [HostKeyin("host pmgr textstyle")]
        public static void TextStyleProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(Bentley.Internal.MicroStation.TextStyle.GetAll(true).First(t => t.Name == unparsed.Trim())));

        // A model of the active file (the active model when no name is given): its properties as the model dialog shows them.
        [HostKeyin("host pmgr model")]
        public static void ModelProperties(string unparsed)
        {
            var model = unparsed.Trim().Length == 0 ? Session.ActiveModel : Session.ActiveFile.Models.First(m => m.Name == unparsed.Trim());
            Print(PropertyManager.Instance.GetObjectProperties(new Bentley.Internal.MicroStation.ModelReference(model)));
        }

        // "host pmgr reference MODEL NAME": a reference attachment NAME of the active model showing model MODEL.
        [HostKeyin("host pmgr reference")]
        public static void ReferenceProperties(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Print(PropertyManager.Instance.GetObjectProperties(
                new Bentley.Internal.MicroStation.ReferenceAttachment(Session.ActiveFile.Models.First(m => m.Name == words[0]), words[1])));
        }

        // A named group (an element "NamedGroup name=..." of the active model) by its element id.
        [HostKeyin("host pmgr namedgroup")]
        public static void NamedGroupProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(new Bentley.Internal.MicroStation.Elements.NamedGroup(
                new IntPtr(long.Parse(unparsed.Trim(), CultureInfo.InvariantCulture)), new IntPtr(Session.ActiveFile.Models.IndexOf(Session.ActiveModel)))));

        [HostKeyin("host pmgr file")]
        public static void FileProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(new FileSummaryInformation(unparsed.Trim())));
    }
}
