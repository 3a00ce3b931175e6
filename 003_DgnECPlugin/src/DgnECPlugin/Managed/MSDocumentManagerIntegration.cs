using System;
using System.IO;
using System.Windows.Forms;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The files the DGN tree reads and writes through the host's document manager: a DGN file to open, and saved
    /// searches (a tree's defined query, as ManageTreesDialog serializes it).
    /// </summary>
    internal static class MSDocumentManagerIntegration
    {
        internal const string SavedSearchExtension = ".ecquery";

        /// <summary>
        /// Asks the user for a DGN file; null when the user cancels.
        /// </summary>
        internal static string OpenDgnFile ()
        {
            using (OpenFileDialog dialog = new OpenFileDialog ())
            {
                dialog.Filter = "MicroStation DGN Files (*.dgn)|*.dgn|All Files (*.*)|*.*";
                dialog.CheckFileExists = true;
                return (DialogResult.OK == dialog.ShowDialog ()) ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// Saves the query under the name (the saved-search extension is added when missing).
        /// </summary>
        internal static void SaveQueryToFile (ECQuery query, string fileName)
        {
            if (null == query)
                throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentNullException ("query"));
            if (string.IsNullOrEmpty (fileName))
                throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentException ("No file name for the search.", "fileName"));
            if (!fileName.EndsWith (SavedSearchExtension, StringComparison.OrdinalIgnoreCase))
                fileName += SavedSearchExtension;
            File.WriteAllText (fileName, Bentley.EC.Controls.ManageTreesDialog.SerializeQueryToString (query, null));
        }

        /// <summary>
        /// Asks the user for a saved search and reads its query for the connection; null (and no file name) when the
        /// user cancels.
        /// </summary>
        internal static ECQuery OpenQueryFromFile (RepositoryConnection connection, out string fileName)
        {
            fileName = string.Empty;
            using (OpenFileDialog dialog = new OpenFileDialog ())
            {
                dialog.Filter = "Saved Searches (*" + SavedSearchExtension + ")|*" + SavedSearchExtension;
                dialog.CheckFileExists = true;
                if (DialogResult.OK != dialog.ShowDialog ())
                    return null;
                fileName = dialog.FileName;
            }
            return ReadQuery (connection, fileName);
        }

        /// <summary>
        /// The query a saved-search file holds, for the connection.
        /// </summary>
        internal static ECQuery ReadQuery (RepositoryConnection connection, string fileName)
        {
            return Bentley.EC.Controls.ManageTreesDialog.DeserializeQueryFromString (File.ReadAllText (fileName), connection);
        }
    }
}
