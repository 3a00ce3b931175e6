// Stand-in for the native struct Bentley.Ustn.mdlDesc (MicroStation native API), used only through pointers.
namespace Bentley.Ustn
{
    public struct mdlDesc
    {
    }
}
