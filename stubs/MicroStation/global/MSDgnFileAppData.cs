// Stand-in for MSDgnFileAppData (native MDL struct: application data attached to an open design file, whose callbacks
// MicroStation calls on load, save, export and unload; used only through pointers).
public struct MSDgnFileAppData
{
}
