// Stand-in for Bentley.ECObjects.Instance.IECRelationshipInstance (EC framework): an instance relating a source
// instance to a target instance.
namespace Bentley.ECObjects.Instance
{
    public interface IECRelationshipInstance : IECInstance
    {
        IECInstance Source { get; set; }
        IECInstance Target { get; set; }
    }
}
