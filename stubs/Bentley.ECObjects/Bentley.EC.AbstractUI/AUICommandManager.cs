// Stand-in for Bentley.EC.AbstractUI.AUICommandManager (EC framework: abstract UI): the registry of the command manager
// extensions that offer the commands of a display item.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.ECSystem.Session;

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

        public IList<IAUICommandManagerExtension> Extensions => extensions;

        /// <summary>The commands every registered extension offers for the item.</summary>
        public AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters context)
        {
            var items = new AUICommandItemList("CommandManager", "The commands of the registered extensions");
            foreach (var extension in extensions)
            {
                var offered = extension.GetCommandItems(session, displayItem, context);
                if (offered != null) foreach (var item in offered) items.Add(item);
            }
            return items;
        }
    }
}
