// Stand-in for the native MDL struct rotMatrix (MicroStation native API), used only through pointers.
public struct rotMatrix
{
    /// <summary>Row-major 3x3 matrix: form3d[3 * row + column].</summary>
    public unsafe fixed double form3d[9];
}
