// Stand-in for the native struct Bentley.Ustn.Element.elementcolordata (MicroStation native API): an element colour as
// a value descriptor carries it (its kind, and its colour index); used only through pointers.
namespace Bentley.Ustn.Element
{
    public struct elementcolordata
    {
        /// <summary>1 by level, 2 by cell, else by element.</summary>
        public int type;
        public int color;
    }
}
