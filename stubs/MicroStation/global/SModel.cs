// Stand-in for SModel (native MDL struct: a model as the MDL API names it; its first int is the model reference number,
// used only through pointers).
public struct SModel
{
    public int modelRef;
}
