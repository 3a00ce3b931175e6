// Stand-in for the native struct TemplateCheckerIterator (MicroStation standards checker API): the state of a walk over
// the element templates a standards check compares with a DGN library; used only through pointers.
public unsafe struct TemplateCheckerIterator
{
    /// <summary>Non-zero while templates remain to be looked at.</summary>
    public int stillLooking;
    /// <summary>What is checked (a TemplateCheckType).</summary>
    public int CheckType;
    /// <summary>The DGN library compared with ("*" for any).</summary>
    public char* wDgnLibName;
    /// <summary>The check types asked for.</summary>
    public char* wCheckTypes;
    /// <summary>The template last returned.</summary>
    public ElementTemplate* currentElementTemplate;
    /// <summary>The session instance's element last returned (32-bit pointer value).</summary>
    public int currentSessionInstanceElementRef;
    /// <summary>The data-tree node the walk is at.</summary>
    public GcNodeRoot currentNode;
}
