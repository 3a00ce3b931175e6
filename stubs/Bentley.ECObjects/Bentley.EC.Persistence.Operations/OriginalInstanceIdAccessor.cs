// Stand-in for Bentley.EC.Persistence.Operations.OriginalInstanceIdAccessor (EC framework): the ECInstanceId an inserted
// instance had before the repository gave it its own, kept on the execution result.
using Bentley.Collections;

namespace Bentley.EC.Persistence.Operations
{
    public class OriginalInstanceIdAccessor : NamedValueAccessor<OriginalInstanceIdAccessor, string>
    {
    }
}
