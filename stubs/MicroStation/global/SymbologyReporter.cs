// Stand-in for the native MDL struct SymbologyReporter (MicroStation native API): collects the symbology differences
// a template check finds, used only through pointers.
public struct SymbologyReporter
{
    /// <summary>Whether the element reported on is filled, and its fill mode.</summary>
    public int isFilled, fillMode;
}
