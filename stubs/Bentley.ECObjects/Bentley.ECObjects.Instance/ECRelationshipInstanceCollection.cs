// Stand-in for the EC framework's list of the relationship instances an instance takes part in.
using System.Collections;
using System.Collections.Generic;

namespace Bentley.ECObjects.Instance
{
    public class ECRelationshipInstanceCollection : IECRelationshipInstanceCollection
    {
        readonly List<IECRelationshipInstance> relationships = new List<IECRelationshipInstance>();

        public ECRelationshipInstanceCollection() { }

        /// <summary>The relationships of an instance (the owner).</summary>
        public ECRelationshipInstanceCollection(IECInstance owner) { Owner = owner; }

        public IECInstance Owner { get; }

        public int Count => relationships.Count;

        public void Add(IECRelationshipInstance relationship)
        {
            if (!relationships.Contains(relationship)) relationships.Add(relationship);
        }

        public bool Remove(IECRelationshipInstance relationship) => relationships.Remove(relationship);

        public IEnumerator<IECRelationshipInstance> GetEnumerator() => relationships.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
