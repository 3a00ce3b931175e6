// Stand-in for the native MDL struct elementcolordata (MicroStation native API): element colour data, used only through pointers.
public struct elementcolordata
{
}
