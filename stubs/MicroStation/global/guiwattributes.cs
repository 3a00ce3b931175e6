// Stand-in for the native MDL struct guiwattributes (MicroStation native API), used only through pointers.
public struct guiwattributes
{
}
