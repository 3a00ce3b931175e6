// Stand-in for the native MDL struct transform (MicroStation native API): a 3x4 matrix, rotation columns 0..2 and the
// translation in column 3, row-major: form3d[4 * row + column].
public struct transform
{
    public unsafe fixed double form3d[12];
}
