// Stand-in for the native MDL struct patternParams (MicroStation native API): pattern parameters, used only through pointers.
public struct patternParams
{
}
