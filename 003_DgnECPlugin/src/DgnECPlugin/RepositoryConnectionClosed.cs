/*
 * Binds NamedValueAccessor to a bool value under its own accessor type, adding no members.
 */
using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    public class RepositoryConnectionClosed : NamedValueAccessor<RepositoryConnectionClosed, bool>
        {
        public RepositoryConnectionClosed ()
            {
            }
        }
    }
