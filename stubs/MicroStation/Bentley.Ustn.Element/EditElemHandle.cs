// Stand-in for the native struct Bentley.Ustn.Element.EditElemHandle (MicroStation native API), used only through pointers.
namespace Bentley.Ustn.Element
{
    public unsafe struct EditElemHandle
    {
        /// <summary>The element descriptor the handle holds (callers read it as the handle's first word).</summary>
        public msElementDescr* descr;
    }
}
