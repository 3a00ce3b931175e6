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
            set { Move(source, value); source = value; }
        }

        public IECInstance Target
        {
            get { return target; }
            set { Move(target, value); target = value; }
        }

        void Move(IECInstance from, IECInstance to)
        {
            if (from != null && from != source || from != null && from != target) from.GetRelationshipInstances().Remove(this);
            to?.GetRelationshipInstances().Add(this);
        }
    }
}
