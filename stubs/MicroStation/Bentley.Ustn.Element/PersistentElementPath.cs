// Stand-in for Bentley.Ustn.Element.PersistentElementPath (native MicroStation persistent element path, used only through pointers).
namespace Bentley.Ustn.Element
{
    public struct PersistentElementPath
    {
        /// <summary>Stand-in host: the id of the element the path names (in its home model).</summary>
        public ulong elementId;

        /// <summary>How a path is remapped when the element that holds it is copied.</summary>
        public enum CopyOption
        {
            NoTransform = 0,
            Input = 1,
            Output = 2,
        }
    }
}
