// Stand-in for Bentley.EC.AbstractUI.AUICommandExecutor (EC framework: abstract UI): the registry of the command
// executor extensions.
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>Runs the command through the first extension that handles it; whether one did.</summary>
        public bool ExecuteCommand(Bentley.ECSystem.Repository.RepositoryConnection connection, string commandID, Bentley.Collections.IExtendedParameters parameters) =>
            extensions.Any(e => e.ExecuteCommand(connection, commandID, parameters));
    }
}
