// Stand-in for the disposal of Bentley.Internal.MicroStation.ModelReference (MicroStation host): a reference that is
// disposed no longer holds its model.
namespace Bentley.Internal.MicroStation
{
    public partial class ModelReference : System.IDisposable
    {
        /// <summary>Whether the reference was disposed.</summary>
        public bool IsDisposed { get; private set; }

        public void Dispose() => IsDisposed = true;
    }
}
