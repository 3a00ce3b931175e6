// Stand-in for Bentley.Internal.MicroStation.ModelItem (MicroStation host API): an entry of a design file's model
// index (a model that need not be loaded): name, description, type, 2D/3D, as its ModelReference says.
namespace Bentley.Internal.MicroStation
{
    public class ModelItem
    {
        public enum ItemType { Design = 0, Sheet = 1, Drawing = 3 }

        readonly ModelReference model;

        public ModelItem(HostStandIn.ModelRecord model) { this.model = new ModelReference(model); }

        public string ModelName => model.Name;
        public string ModelDescription => model.Description;
        public ItemType Type => (ItemType)model.ExtendedType;
        public bool Is3D => model.Is3D;
    }
}
