// Stand-in for the native MDL struct FontNumMap (MicroStation native API): a font-number map (the file's fonts), used
// only through pointers.
public unsafe struct FontNumMap
{
    public int count;
    public Bentley.Ustn.Font* fonts;
}
