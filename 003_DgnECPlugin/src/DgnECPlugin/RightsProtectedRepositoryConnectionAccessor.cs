using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Extended data of a connection to a rights-protected file: whether its EC data may be exported.
    /// </summary>
    public class RightsProtectedRepositoryConnectionAccessor : NamedValueAccessor<RightsProtectedRepositoryConnectionAccessor, RightsProtectedRepositoryConnectionAccessor>
        {
        bool m_isExportAllowed;

        public RightsProtectedRepositoryConnectionAccessor (bool isExportAllowed)
            {
            // Fixed at construction; the accessor has no way to change it.
            m_isExportAllowed = isExportAllowed;
            }

        public bool IsExportAllowed { get { return m_isExportAllowed; } }
        }
    }
