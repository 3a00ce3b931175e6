// Stand-in for Bentley.EC.Controls.InvokeTreeManagerDialog (EC browser UI): opens the EC tree manager dialog on a
// connection: the trees of the browser's tree suppliers, the one on the connection chosen, with its options control
// (Apply and OK accept the options).
using System.Linq;
using System.Windows.Forms;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class InvokeTreeManagerDialog
    {
        public InvokeTreeManagerDialog(RepositoryConnection connection, object owner)
        {
            Connection = connection;
            Owner = owner;
        }

        public RepositoryConnection Connection { get; }
        public object Owner { get; }

        public void Trigger(bool modal)
        {
            var trees = ((TreeSupplier[])Bentley.ECSystem.Extensibility.ExtensionDirectory.GetSharedImplementationsOf(typeof(TreeSupplier)))
                .SelectMany(s => s.GetDefaultTrees(new Bentley.ECSystem.Session.ECSession())).ToList();
            var tree = trees.FirstOrDefault(t => t.Connection == Connection) ?? trees.FirstOrDefault();
            using (var form = new Form { Text = "Manage Trees" + (tree == null ? "" : ": " + tree.TreeName) })
            {
                var apply = new Button { Text = "Apply", Dock = DockStyle.Bottom };
                form.Controls.Add(tree?.GetOptionsControl(apply) ?? new Panel());
                form.Controls.AddRange(new Control[] { apply, new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom },
                    new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom } });
                apply.Click += (sender, e) => tree?.AcceptOptions();
                if (form.ShowDialog() == DialogResult.OK) tree?.AcceptOptions();
            }
        }
    }
}
