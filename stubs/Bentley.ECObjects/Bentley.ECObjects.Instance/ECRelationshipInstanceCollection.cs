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

        public IECRelationshipInstance this[int index] { get => relationships[index]; set => relationships[index] = value; }
        public int IndexOf(IECRelationshipInstance relationship) => relationships.IndexOf(relationship);
        public void Insert(int index, IECRelationshipInstance relationship) { if (!relationships.Contains(relationship)) relationships.Insert(index, relationship); }
        public void RemoveAt(int index) => relationships.RemoveAt(index);
        public void Clear() => relationships.Clear();
        public bool Contains(IECRelationshipInstance relationship) => relationships.Contains(relationship);
        public void CopyTo(IECRelationshipInstance[] array, int arrayIndex) => relationships.CopyTo(array, arrayIndex);
        public bool IsReadOnly => false;

        public IEnumerator<IECRelationshipInstance> GetEnumerator() => relationships.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
