/*
 * Binds the NamedValueAccessor base to DgnRepositoryConnection values as its own accessor type,
 * adding no members.
 */
using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    public class DgnRepositoryConnectionAccessor : NamedValueAccessor<DgnRepositoryConnectionAccessor, DgnRepositoryConnection>
        {
        public DgnRepositoryConnectionAccessor ()
            {
            }
        }
    }
