// Stand-in for Bentley.EC.Controls.InvokeTreeManagerDialog (EC browser UI): opens the EC tree manager dialog on a
// connection. The stand-in shows no dialog: it tells the listeners of Invoked what was asked.
using System;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class InvokeTreeManagerDialog
    {
        /// <summary>Raised by Trigger with the invoker (connection, modal flag).</summary>
        public static event Action<InvokeTreeManagerDialog> Invoked;

        public InvokeTreeManagerDialog(RepositoryConnection connection, object owner)
        {
            Connection = connection;
            Owner = owner;
        }

        public RepositoryConnection Connection { get; }
        public object Owner { get; }
        public bool Modal { get; private set; }

        public void Trigger(bool modal)
        {
            Modal = modal;
            Invoked?.Invoke(this);
        }
    }
}
