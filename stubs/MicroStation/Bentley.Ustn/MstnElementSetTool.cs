// Stand-in for the native class Bentley.Ustn.MstnElementSetTool (MicroStation native API): only its nested enums are
// used, and only through values cast from integers.
namespace Bentley.Ustn
{
    public struct MstnElementSetTool
    {
        public enum ClipResult { }
        public enum ElemSource { }
        public enum UsesDragSelect { }
        public enum UsesFence { }
        public enum UsesSelection { }
    }
}
