// Stand-in for the property enabler that MicroStation's print organizer registers with the property manager: the
// properties of a print set or print definition (class PrintSet / PrintDefinition) for EC fields and the property
// pane: its Name, a print set's number of print definitions (PrintDefCount) and the values the item holds, as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Properties;

namespace Bentley.MicroStation.Print
{
    class PrintSetItemPropertyEnabler : BaseObjectPropertyEnabler
    {
        public PrintSetItemPropertyEnabler() : base("PrintOrganizer", "Print Organizer") { }

        public override IECSchema Schema => null;

        public override PropertyStatus GetProperties(ECInstanceList instanceList, object srcObject)
        {
            if (!(srcObject is PrintSetItem item)) return PropertyStatus.NoProperties;
            var values = new Dictionary<string, object>(item.Values);
            if (item is IFolder folder) values[PrintFolderPropertyName.PrintDefCount] = folder.GetPrintDefinitionCount(true);
            var ecClass = new ECClass(((IPrintSetItem)item).ItemType.ToString());
            foreach (var name in values.Keys) ecClass.Add(new ECProperty(name, ECObjects.ECObjects.StringType));
            var instance = ecClass.CreateInstance();
            foreach (var pair in values) instance[pair.Key].StringValue = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            instanceList.Add(instance);
            return PropertyStatus.Success;
        }
    }
}
