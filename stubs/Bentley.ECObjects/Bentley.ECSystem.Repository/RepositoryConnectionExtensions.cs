// Stand-in for the EC framework's GetRepositoryConnection extension of extended parameters: the repository connection a
// request's context carries (set with NamedValueAccessor<RepositoryConnection, RepositoryConnection>.SetIn).
using Bentley.Collections;

namespace Bentley.ECSystem.Repository
{
    public static class RepositoryConnectionExtensions
    {
        public static RepositoryConnection GetRepositoryConnection(this IExtendedParameters extendedParameters)
        {
            NamedValueAccessor<RepositoryConnection, RepositoryConnection>.TryGetFrom(extendedParameters, out var connection);
            return connection;
        }
    }
}
