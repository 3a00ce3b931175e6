// Stand-in for the native header of an msElementDescr (MicroStation native API): the element reference it was read from, the number of its components.
public unsafe struct msElementDescrHeader
{
    public Bentley.IElementRef* elementRef;

    /// <summary>The number of components of a complex element (cell).</summary>
    public uint nElem;

    /// <summary>The model the element was read from (its redline model when it has one).</summary>
    public Bentley.Ustn.DgnModelRef* redlineModelRefP;
}
