// Stand-in for Bentley.Ustn.Element.ElementRefAPI (MicroStation C++/CLI element API) on edit handles: the element data,
// its element reference and its model (the host stand-in's active model).
namespace Bentley.Ustn.Element
{
    public static unsafe class ElementRefAPI
    {
        public static msElementUnion* mdlElement_getElement(EditElemHandle* handle) =>
            handle == null || handle->descr == null ? null : &handle->descr->el;

        public static Bentley.IElementRef* mdlElement_getRef(EditElemHandle* handle) =>
            handle == null || handle->descr == null ? null : handle->descr->h.elementRef;

        public static Bentley.Ustn.DgnModelRef* mdlElement_getFileAndModelRef(EditElemHandle* handle) =>
            handle == null ? null : Mdl.mdlModelRef_getActive();
    }
}
