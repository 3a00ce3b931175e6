// Stand-in for Bentley.EC.AbstractUI.AUICommandExecutor (EC framework: abstract UI): runs a command through the
// registered executor extensions (the first that handles it).
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.ECSystem.Repository;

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

        public IList<IAUICommandExecutorExtension> Extensions => extensions;

        /// <summary>Runs the command; false when no extension handled it.</summary>
        public bool ExecuteCommand(RepositoryConnection connection, string commandID, IExtendedParameters parameters)
        {
            foreach (var extension in extensions)
                if (extension.ExecuteCommand(connection, commandID, parameters)) return true;
            return false;
        }
    }
}
