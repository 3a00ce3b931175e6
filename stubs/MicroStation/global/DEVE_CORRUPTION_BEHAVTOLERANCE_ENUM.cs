// Stand-in for the native MDL enum DEVE_CORRUPTION_BEHAVTOLERANCE_ENUM (MicroStation native API): how freeing a
// descriptor treats corrupt data.
public enum DEVE_CORRUPTION_BEHAVTOLERANCE_ENUM
{
    DEVE_CORRUPTION_BEHAVTOLERANCE_Ignore = 0,
}
