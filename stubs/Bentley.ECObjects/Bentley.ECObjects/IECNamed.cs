// Stand-in for Bentley.ECObjects.IECNamed (EC framework): something with a name and a display label.
namespace Bentley.ECObjects
{
    public interface IECNamed
    {
        string Name { get; set; }
        string DisplayLabel { get; set; }
    }
}
