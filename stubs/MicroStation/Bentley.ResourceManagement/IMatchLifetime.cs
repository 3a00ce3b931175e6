// Stand-in for Bentley.ResourceManagement.IMatchLifetime (host resource management): an object (an AddIn) whose
// lifetime others tie themselves to by registering in its Disposables list.
namespace Bentley.ResourceManagement
{
    public interface IMatchLifetime
    {
        DisposableList Disposables { get; }
    }
}
