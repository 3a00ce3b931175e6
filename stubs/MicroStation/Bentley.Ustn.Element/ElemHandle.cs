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

        public bool IsValid() => descr != null;
        public msElementUnion* GetElementCP() => descr == null ? null : &descr->el;
        public msElementDescr* GetElemDescrCP() => descr;
        public Bentley.Ustn.DgnModelRef* GetDgnModelRefP() => modelRef;
    }
}
