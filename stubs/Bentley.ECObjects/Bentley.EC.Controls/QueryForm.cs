// Stand-in for Bentley.EC.Controls.QueryForm (EC framework): the dialog that defines a search (an ECQuery) on a
// connection. The stand-in dialog has no fields of its own: OK keeps the query it was opened with.
using System.Windows.Forms;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class QueryForm : Form
    {
        public QueryForm(RepositoryConnection connection, ECQuery query)
        {
            Connection = connection;
            Query = query;
            Text = "Define Search";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public RepositoryConnection Connection { get; }
        public ECQuery Query { get; set; }
        public bool ShowOnlyClassesWithInstances { get; set; }
    }
}
