// Stand-in for Bentley.EC.Controls.OpenRepositoryControl (EC framework): opens a connection to a repository (asking the
// user only where the location is missing; the stand-in opens the location given).
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Controls
{
    public class OpenRepositoryControl
    {
        public ECSession Session { get; set; }

        public RepositoryConnection Open(string ecPluginId, bool showDialog, string location, ConnectionInfo connectionInfo, bool allowCancel) =>
            Open(ecPluginId, showDialog, location, connectionInfo, allowCancel, true);

        /// <summary>Opens the connection through the repository connection service (null when it cannot be opened and
        /// the user may cancel).</summary>
        public RepositoryConnection Open(string ecPluginId, bool showDialog, string location, ConnectionInfo connectionInfo, bool allowCancel, bool allowChangeOfDataSource)
        {
            try
            {
                return RepositoryConnectionServiceFactory.GetService().Open(Session, ecPluginId, location, connectionInfo, null);
            }
            catch (System.Exception) when (allowCancel)
            {
                return null;
            }
        }
    }
}
