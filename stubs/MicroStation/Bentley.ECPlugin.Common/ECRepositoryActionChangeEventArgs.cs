// Stand-in for Bentley.ECPlugin.Common.ECRepositoryActionChangeEventArgs (EC plugin common library: change records of an EC repository).
namespace Bentley.ECPlugin.Common
{
    public class ECRepositoryActionChangeEventArgs : System.EventArgs
    {
    }
}
