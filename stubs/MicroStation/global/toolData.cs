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

    // The tool's linkage form (tool id, tool tip, task, icon, command and its argument), as the NamedTool API fills it.
    public char* toolId;
    public char* balloonStr;
    public char* taskId;
    public int linkageType;
    public int classId;
    public int linkageVersion;
    public char* pIconName;
    public int commandNumber;
    public char* unparsed;
    public int id1;
    public int id2;
    public tagToolDisplay toolDisplay;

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
