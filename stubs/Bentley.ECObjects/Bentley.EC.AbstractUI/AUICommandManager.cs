// Stand-in for Bentley.EC.AbstractUI.AUICommandManager (EC framework: abstract UI): the registry of the command manager
// extensions that offer the commands of a display item.
using System.Collections.Generic;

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
    }
}
