// Stand-in for the native interface Bentley.Ustn.IDetailingSymbol (MicroStation detailing-symbol API): the definition of a
// detailing symbol (callout, section, drawing title, ...), used only through pointers; here it names the symbol's
// element in the design file.
namespace Bentley.Ustn
{
    public unsafe struct IDetailingSymbol
    {
        /// <summary>The element of the detailing symbol.</summary>
        public Bentley.IElementRef* elementRef;
    }
}
