// Joins 010_PropertyManager to the host: what the user does in MicroStation before the property manager shows
// something. "host pmgr select ID ..." makes elements of the active model the selection set (then "PMGR FROMSELECTION"
// shows them); "host pmgr element ID" prints the properties the element enablers give for an element; "host pmgr file
// PATH" prints those the object enablers give for a non-DGN file (the host's summary information of it); "host pmgr
// dgnfile" those they give for the active design file, "host pmgr level NAME" those of a level,
// "host pmgr textstyle NAME" those of a text style (config TEXTSTYLES).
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
                    Session.Out.WriteLine($"{instance.ClassDefinition.Name}.{value.AccessString} = {value.StringValue}");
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

        [HostKeyin("host pmgr file")]
        public static void FileProperties(string unparsed) =>
            Print(PropertyManager.Instance.GetObjectProperties(new FileSummaryInformation(unparsed.Trim())));
    }
}
