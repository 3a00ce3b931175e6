// Stand-in for the native ElementAgenda (MicroStation host: a list of element handles), only passed by pointer: its
// entries are an array of EditElemHandle in native memory (p_first, elemCount), grown by ElementAgendaAPI.Add.
namespace Bentley.Ustn.Element
{
    public unsafe struct ElementAgenda
    {
        public EditElemHandle* p_first;
        public int elemCount;
    }
}
