// Stand-in for the native MDL struct menudata (MicroStation native API): a pull-down menu the customize code builds
// for the host (its name, and the data of an application menu or of a user menu), used through pointers.
public unsafe struct menudata
{
    public int menuType;
    public char* menuNameP;
    public U u;

    public unsafe struct U
    {
        public AppMenuDataT appMenuData;
        public UserMenuT userMenu;
    }


    public unsafe struct AppMenuDataT
    {
        public int menuId;
        public int menuAttributes;
        public int menuHelpInfo;
        public char* menuHelpTaskId;
        public int menuHookId;
        public int menuSearchId;
        public int menuHasIcon;
        public int menuIconID;
        public int menuIconType;
        public char* menuIconTaskId;
        public char* menuIconName;
    }


    public unsafe struct UserMenuT
    {
        public int menuId;
        public int showMenu;
        public uicriteria* showHideCriteriaP;
        public uicriteria* enableDisableCriteriaP;
    }
}
