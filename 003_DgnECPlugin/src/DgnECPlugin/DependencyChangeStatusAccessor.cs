using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Extended data of an instance change record: the dependency change that caused it.
    /// </summary>
    public class DependencyChangeStatusAccessor : NamedValueAccessor<DependencyChangeStatusAccessor, DependencyChangeStatus>
        {
        }
    }
