// Stand-in for Bentley.Ustn.UstnApi (MicroStation C++/CLI helpers): the host stand-in's elements carry no B-rep or
// centerline geometry; agendas collect handles on the elements (ElementAgendaAPI).
namespace Bentley.Ustn
{
    public static unsafe class UstnApi
    {
        public static tfbreplist* GetBrepList(Bentley.IElementRef* elementRef, DgnModelRef* modelRef) => null;

        public static msElementDescr* GetCenterline(Bentley.IElementRef* elementRef, DgnModelRef* modelRef) => null;

        public static int AddToAgenda(Bentley.Ustn.Element.ElementAgenda* agenda, Bentley.IElementRef* elementRef, DgnModelRef* modelRef, bool hilite)
        {
            if (agenda == null || elementRef == null) return -1;
            if (0 == Bentley.Ustn.Element.ElementAgendaAPI.Find(agenda, elementRef, modelRef, 0, -1))
                Bentley.Ustn.Element.ElementAgendaAPI.Add(agenda, elementRef, modelRef, hilite);
            return 0;
        }
    }
}
