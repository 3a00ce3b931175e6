// Stand-in for Bentley.EC.AbstractUI.IAUICommandExecutorExtension (EC framework): an extension that executes the EC
// browser commands it knows; true when it handled the command.
using Bentley.Collections;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.AbstractUI
{
    public interface IAUICommandExecutorExtension
    {
        bool ExecuteCommand(RepositoryConnection connection, string commandID, IExtendedParameters parameters);
    }
}
