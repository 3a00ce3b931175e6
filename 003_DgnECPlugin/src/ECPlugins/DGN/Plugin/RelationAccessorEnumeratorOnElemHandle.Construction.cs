namespace Bentley.DGNECPlugin
{
    using System.Collections.Generic;

    public partial class RelationAccessorEnumeratorOnElemHandle
    {
        /// <summary>
        /// An enumerator over no stored relationship path (the relationship has no block on the element).
        /// </summary>
        public RelationAccessorEnumeratorOnElemHandle (DirectedRelationship directedRelationship, string thisECInstanceLocalKey)
            : this (directedRelationship, thisECInstanceLocalKey, null)
        {
        }

        /// <summary>
        /// An enumerator over the stored relationship paths of the relationship for the instance of that local key.
        /// </summary>
        public RelationAccessorEnumeratorOnElemHandle (DirectedRelationship directedRelationship, string thisECInstanceLocalKey, IEnumerator<RelationAccessor> accessorList)
        {
            m_directedRelationship = directedRelationship;
            m_thisECInstanceLocalKey = thisECInstanceLocalKey;
            // accessorList is null when built through the two-argument constructor, which means
            // there are no stored paths to enumerate.
            m_accessorList = accessorList;
        }
    }
}
