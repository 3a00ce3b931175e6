// Stand-in for Bentley.ECObjects.Instance.ECInstanceListSet (EC framework): the instance lists of several objects.
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public class ECInstanceListSet : List<ECInstanceList>
    {
    }
}
