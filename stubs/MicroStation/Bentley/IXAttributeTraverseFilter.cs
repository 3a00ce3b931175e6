// Stand-in for Bentley.IXAttributeTraverseFilter (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: a filter called for each XAttribute a traversal of an element meets).
namespace Bentley
{
    public interface IXAttributeTraverseFilter
    {
    }
}
