// Stand-in for the native MDL struct menuitemdata (MicroStation native API): an item of a pull-down or popup menu
// the customize code builds for the host (its text and type, and the data of an application item, a user item or
// its icon), used through pointers.
public unsafe struct menuitemdata
{
    public int itemType;
    public char* itemTextP;
    public U u;

    public unsafe struct U
    {
        public AppMenuItemDataT appMenuItemData;
        public UserMenuItemDataT userMenuItemData;
        public IconParamT iconParam;
    }


    public unsafe struct AppMenuItemDataT
    {
        public int mnuItemAccelerator;
        public int mnuItemCmdNumber;
        public char* mnuItemCmdTaskID;
        public char* mnuItemCmdStringP;
        public int mnuItemHasIcon;
        public int mnuItemHelpInfo;
        public char* mnuItemHelpTaskId;
        public int mnuItemHookId;
        public int mnuItemIconID;
        public char* mnuItemIconName;
        public char* mnuItemIconTaskId;
        public int mnuItemIconType;
        public byte mnuItemIsEnabled;
        public byte mnuItemMark;
        public int mnuItemSearchId;
        public int mnuItemSubMenuId;
        public int mnuItemSubType;
        public char* mnuItemUnparsedP;
    }


    public unsafe struct UserMenuItemDataT
    {
        public int accelerator;
        public char* cmdStringP;
        public int showMenu;
        public uicriteria* showHideCriteriaP;
        public uicriteria* enableDisableCriteriaP;
        public uicriteria* showMarkCriteriaP;
    }


    public unsafe struct IconParamT
    {
        public int hasIcon;
        public int iconId;
        public uint iconType;
        public char* iconNameP;
        public char* iconOwnerP;
        public int itemArg;
    }
}
