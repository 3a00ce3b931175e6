// Stand-in for the native MDL struct guiTreeModel (MicroStation native API): a GUI tree model, used only through pointers.
public struct guiTreeModel
{
}
