// Stand-in for Bentley.EC.Controls.TreeDefinitionErrorEventArgs (EC framework): the message of an error of a tree.
namespace Bentley.EC.Controls
{
    public class TreeDefinitionErrorEventArgs : System.EventArgs
    {
        public TreeDefinitionErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }
}
