/*
 * Runs the change-threshold command from the DGN tree context menu by opening the tree manager
 * dialog for the given connection.
 */
using System;
using Bentley.ECSystem.Repository;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;

namespace Bentley.DGNECPlugin {
  internal class DgnTreeCommandExecutor : IAUICommandExecutorExtension {
    internal DgnTreeCommandExecutor(){
    }

    public virtual Boolean ExecuteCommand(RepositoryConnection connection, String commandID, IExtendedParameters parameters) {

      if (commandID == DgnTreeContextMenuExtension.COMMAND_CHANGETHRESHOLD) {
        // Invoke ECTree Manager dialog
        InvokeTreeManagerDialog invoker = new InvokeTreeManagerDialog(connection, null);
        invoker.Trigger(false);
        return true;
      }
      // Any other command ID returns false, which reports it as not handled here.
      return false;
    }
  }
}
