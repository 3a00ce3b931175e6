using Bentley.Collections;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Extended parameter of a commit: the committed instance owns the element it is stored on.
    /// </summary>
    public class ECInstanceOwnsElementAccessor : NamedValueAccessor<ECInstanceOwnsElementAccessor, bool>
    {
    }
}
