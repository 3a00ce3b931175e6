// Stand-in for Bentley.ECObjects.Instance.ECRelationshipInstance (EC framework): an in-memory relationship instance;
// setting its source or target enters it in that instance's relationship instances.
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class ECRelationshipInstance : StandaloneECInstance, IECRelationshipInstance
    {
        IECInstance source, target;

        public ECRelationshipInstance(IECRelationshipClass relationshipClass) : base(relationshipClass) { }

        public IECInstance Source
        {
            get { return source; }
            set { Detach(source, target); source = value; value?.GetRelationshipInstances().Add(this); }
        }

        public IECInstance Target
        {
            get { return target; }
            set { Detach(target, source); target = value; value?.GetRelationshipInstances().Add(this); }
        }

        void Detach(IECInstance end, IECInstance otherEnd)
        {
            if (end != null && end != otherEnd) end.GetRelationshipInstances().Remove(this);
        }
    }
}
