// Stand-in for Bentley.IECInstancePropertyCount (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: tells how many properties of a class a reader keeps).
namespace Bentley
{
    public interface IECInstancePropertyCount
    {
    }
}
