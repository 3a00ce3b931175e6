// Stand-in for the EC framework's base-class traversal callback: called for each base class with the caller's
// argument; returning true stops the traversal.
namespace Bentley.ECObjects.Schema
{
    public delegate bool TraverseBaseClassesCallback(IECClass baseClass, object arg);
}
