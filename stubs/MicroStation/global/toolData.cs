// Stand-in for the native MDL struct toolData (MicroStation native API): a tool of a toolbox or task the customize
// code builds for the host (its icon, its command, its tool tip and prompt), used through pointers.
public unsafe struct toolData
{
    public TaskIconDataT taskIconData;
    public ToolIdDataT toolIdData;
    public CommonAttributesT commonAttributes;
    public char* introStringP;
    public char* tipStringP;
    public uicriteria* toggleStateCriteriaP;

    public unsafe struct TaskIconDataT
    {
        public int type;
        public int display;
        public int iconId;
        public uint iconType;
        public char* iconNameP;
        public char* iconTaskId;
    }


    public unsafe struct ToolIdDataT
    {
        public uint cmdType;
        public char* cmdTask;
        public uint commandNumber;
        public uint resourceId;
    }


    public struct CommonAttributesT
    {
        public int displayTitleBar;
    }
}
