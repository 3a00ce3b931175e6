// Stand-in for the native MDL struct guiTreeNode (MicroStation native API): a node of a GUI tree model, used only through pointers.
public struct guiTreeNode
{
}
