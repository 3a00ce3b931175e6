// Stand-in for Bentley.ECObjects.Instance.ECInstanceList (EC framework): a list of instances shown together, with
// whether they hold 2D or 3D data.
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public class ECInstanceList : List<IECInstance>
    {
        public bool Has3DData { get; set; }
        public bool Has2DData { get; set; }

        /// <summary>The first instance of the class of that name, or null.</summary>
        public IECInstance GetInstanceByClassName(string className) => Find(i => i.ClassDefinition.Name == className);
    }
}
