// Stand-in for the native Building Mechanical struct componentbodylists (the solid bodies of a gathered element), used
// only through pointers.
public struct componentbodylists
{
}
