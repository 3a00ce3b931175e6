// Stand-in for LevelId (native MDL struct: a level id, used only through pointers).
public struct LevelId
{
}
