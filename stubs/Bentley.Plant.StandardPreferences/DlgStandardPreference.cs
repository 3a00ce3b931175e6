// Stand-in for Bentley.Plant.StandardPreferences.DlgStandardPreference (OpenPlant's standard preferences dialog): its
// table of network systems (the pipelines a component's LINENUMBER names) holds the design file's instances, read
// through 020's DgnUtilities.
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.Plant.Utilities;

namespace Bentley.Plant.StandardPreferences
{
    public class DlgStandardPreference
    {
        static readonly DlgStandardPreference instance = new DlgStandardPreference();

        public static DlgStandardPreference GetInstance() => instance;

        /// <summary>The design file's instance of the network system class (e.g. PIPING_NETWORK_SYSTEM) of that NAME, or null.</summary>
        public IECInstance GetInstanceFromTable(string networkSystem, string name) =>
            SchemaUtilities.PlantSchema?.GetClass(networkSystem) == null ? null : DgnUtilities.GetInstance().GetAllInstancesFromDgn(networkSystem, true)
                .Cast<IECInstance>().FirstOrDefault(i => i.GetPropertyValue("NAME")?.StringValue == name);
    }
}
