using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Delegate that can be passed to ECXElementAccessor.TraverseElementsInNamedGroup to call when traversing members in the named group.
    /// </summary>
    /// <param name="displayPath">A display path that identifies the location of the group and its members.</param>
    /// <param name="groupP">Pointer to a in-memory copy of the group header element.</param>
    /// <param name="index">One-based index indicating the index if the current member being processed.</param>
    /// <param name="args">Provided by the caller of TraverseElementsInNamedGroup.</param>
    /// <returns>Zero on success, non-zero to immediately abort the TraverseElementsInNamedGroup call.</returns>
	public unsafe delegate int TraverseElementsInNamedGroup ( DisplayPath* displayPath, NamedGroup* groupP, int index, void* args );
    }
