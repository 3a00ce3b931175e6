// Stand-in for the MicroStation host's model handle: a hold on a loaded model, released when done.
namespace Bentley.Internal.MicroStation
{
    public class ModelHandle
    {
        public bool Released { get; private set; }
        public void ReleaseModel() => Released = true;

        /// <summary>The model held (set by its ModelReference).</summary>
        internal HostStandIn.ModelRecord Model { get; set; }

        public SheetDefinition SheetDefinition => new SheetDefinition(Model);
    }
}
