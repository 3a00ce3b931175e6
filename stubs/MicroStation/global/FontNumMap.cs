// Stand-in for the native MDL struct FontNumMap (MicroStation native API): a font-number map, used only through pointers.
public struct FontNumMap
{
}
