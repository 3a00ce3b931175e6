// Stand-in for Bentley.EC.AbstractUI.AUICommandManager (EC framework: abstract UI): the registry of the command manager
// extensions that offer the commands of a display item.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.EC.AbstractUI
{
    public class AUICommandManager
    {
        static AUICommandManager s_instance;
        readonly List<IAUICommandManagerExtension> extensions = new List<IAUICommandManagerExtension>();

        public static AUICommandManager GetInstance() => s_instance ?? (s_instance = new AUICommandManager());

        public void RegisterExtension(IAUICommandManagerExtension extension)
        {
            if (!extensions.Contains(extension)) extensions.Add(extension);
        }

        /// <summary>The command lists the extensions offer for the item in that context (a browser's tree).</summary>
        public List<AUICommandItemList> GetCommandItems(Bentley.ECSystem.Session.ECSession session, AUIDisplayItem displayItem, Bentley.Collections.IExtendedParameters context) =>
            extensions.Select(e => e.GetCommandItems(session, displayItem, context)).Where(l => l != null).ToList();
    }
}
