/*
 * Enumerates the RelationAccessor objects for one EC instance, identified by its local key and a
 * directed relationship, by forwarding to an inner accessor enumerator. Every enumerator member
 * tolerates that inner enumerator being null: Current yields null, MoveNext returns false, and
 * Reset and Dispose do nothing, so an empty result needs no separate path. Disposal follows the
 * standard Dispose(bool) pattern.
 */
namespace Bentley.DGNECPlugin
{
    using Bentley.ECObjects.Schema;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class RelationAccessorEnumeratorOnElemHandle : IEnumerator<RelationAccessor>
    {
        private string m_thisECInstanceLocalKey;
        private DirectedRelationship m_directedRelationship;
        private RelationBlockSetCache m_relationBlockSetCache;
        private IEnumerator<RelationAccessor> m_accessorList;

        public virtual RelationAccessor Current
        {
            get
            {
                return ((m_accessorList == null) ? null : m_accessorList.Current);
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return ((m_accessorList == null) ? null : m_accessorList.Current);
            }
        }

        public virtual string ThisECInstanceLocalKey
        {
            get
            {
                return this.m_thisECInstanceLocalKey;
            }
        }

        public virtual DirectedRelationship DirectedRelation
        {
            get
            {
                return this.m_directedRelationship;
            }
        }

        public virtual bool MoveNext()
        {
            // Short-circuit evaluation means a null inner enumerator reports an empty sequence
            // instead of throwing.
            return ((m_accessorList != null) && m_accessorList.MoveNext());
        }

        public virtual void Reset()
        {
            if (m_accessorList != null)
            {
                m_accessorList.Reset();
            }
        }

        /// <summary>
        /// Only the explicit path (dispose == true) releases the inner enumerator; a call with
        /// false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool dispose)
        {
            if (dispose)
            {
                this.DisposeAccessorList();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the garbage collector that finalization of this object is no longer required
            // once it has been disposed explicitly.
            GC.SuppressFinalize(this);
        }

        private void DisposeAccessorList()
        {
            if (m_accessorList != null)
            {
                m_accessorList.Dispose();
            }
        }
    }
}
