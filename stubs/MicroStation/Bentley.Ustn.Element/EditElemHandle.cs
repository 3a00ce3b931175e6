// Stand-in for the native struct Bentley.Ustn.Element.EditElemHandle (MicroStation native API), used only through pointers.
namespace Bentley.Ustn.Element
{
    public unsafe struct EditElemHandle
    {
        /// <summary>The element descriptor the handle holds (callers read it as the handle's first word).</summary>
        public msElementDescr* descr;

        /// <summary>The model the handle was given (read as an ElemHandle's model, its second word).</summary>
        public Bentley.Ustn.DgnModelRef* modelRef;

        /// <summary>The descriptor the handle holds, without loading one.</summary>
        public msElementDescr* PeekElement(bool allowNull) => descr;

        public void SetDgnModelRef(Bentley.Ustn.DgnModelRef* modelRef) => this.modelRef = modelRef;

        /// <summary>The element the handle holds.</summary>
        public msElementUnion* ElementCP => descr == null ? null : &descr->el;

        /// <summary>The element reference the descriptor was read from.</summary>
        public Bentley.IElementRef* ElementRef => descr == null ? null : descr->h.elementRef;

        /// <summary>The model of the element.</summary>
        public Bentley.Ustn.DgnModelRef* ModelRef
        {
            get
            {
                var record = ElementRef == null ? null : Bentley.IElementRef.Element(ElementRef);
                return record == null ? null : Mdl.ModelRefOf(record.Model);
            }
        }

        /// <summary>Stand-in host: a handle on the element a reference names (its descriptor read from the model).</summary>
        public EditElemHandle(Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
            var record = Bentley.IElementRef.Element(elemRef);
            descr = record == null ? null : Mdl.CreateElmdscr(record);
            if (descr != null) descr->h.elementRef = elemRef;
            this.modelRef = modelRef;
        }
    }
}
