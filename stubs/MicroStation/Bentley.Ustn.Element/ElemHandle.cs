// Stand-in for Bentley.Ustn.Element.ElemHandle (native MicroStation element handle, used only through pointers).
namespace Bentley.Ustn.Element
{
    public unsafe struct ElemHandle
    {
        /// <summary>The element descriptor the handle holds.</summary>
        public msElementDescr* descr;

        /// <summary>The model the element belongs to.</summary>
        public Bentley.Ustn.DgnModelRef* modelRef;

        public ElemHandle(msElementDescr* descr, Bentley.Ustn.DgnModelRef* modelRef)
        {
            this.descr = descr;
            this.modelRef = modelRef;
        }

        /// <summary>The element reference the handle was made from, if any.</summary>
        public Bentley.IElementRef* elemRef;

        public msElementUnion* ElementCP => descr == null ? null : &descr->el;
        public Bentley.IElementRef* ElementRef => elemRef;
        public Bentley.Ustn.DgnModelRef* ModelRef => modelRef;

        /// <summary>Stand-in host: a handle on the element a reference names; the host reads the element into a
        /// descriptor, its header flagging a graphics element.</summary>
        public ElemHandle(Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
            this.elemRef = elemRef;
            this.modelRef = modelRef;
            var record = Bentley.IElementRef.Element(elemRef);
            descr = record == null ? null : Mdl.CreateElmdscr(record);
            if (descr != null && global::Bentley.Internal.MicroStation.Elements.Element.FromRecord(record).IsGraphics)
                descr->el.hdrFlags |= 0x1000;
        }

        /// <summary>The handle's own (smart-pointer) copies of its descriptor and element reference, as mixed-mode code
        /// frees them; m_isScanCritical says the handle owns the descriptor.</summary>
        public ElementDescrPtr m_elementDescr;
        public ElementRefPtr m_elemRef;
        public bool m_isScanCritical;

        public struct ElementDescrPtr { public msElementDescr* m_p; }
        public struct ElementRefPtr { public Bentley.IElementRef* m_p; }

        /// <summary>An iterator over the XAttributes of an element: the id of the current one.</summary>
        public struct XAttributeIter { public uint id; }

        public Bentley.IElementRef* GetElementRef() => elemRef;
        public bool IsValid() => descr != null;
        public msElementUnion* GetElementCP() => descr == null ? null : &descr->el;
        public msElementDescr* GetElemDescrCP() => descr;
        public Bentley.Ustn.DgnModelRef* GetDgnModelRefP() => modelRef;
        public Bentley.Ustn.DgnModelRef* GetDgnModelRef() => modelRef;
    }
}
