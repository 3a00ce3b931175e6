// Stand-in for Bentley.EC.AbstractUI.AUICommandExecutor (EC framework: abstract UI): the registry of the command
// executor extensions.
using System.Collections.Generic;

namespace Bentley.EC.AbstractUI
{
    public class AUICommandExecutor
    {
        static AUICommandExecutor s_instance;
        readonly List<IAUICommandExecutorExtension> extensions = new List<IAUICommandExecutorExtension>();

        public static AUICommandExecutor GetInstance() => s_instance ?? (s_instance = new AUICommandExecutor());

        public void RegisterExtension(IAUICommandExecutorExtension extension)
        {
            if (!extensions.Contains(extension)) extensions.Add(extension);
        }
    }
}
