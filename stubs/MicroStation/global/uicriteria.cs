// Stand-in for the native MDL struct uicriteria (MicroStation native API): the user-interface criteria of a customize entry (the criteria expression and the file it comes from), used through pointers.
public unsafe struct uicriteria
{
    public char* criteriaP;
    public char* dgnfileP;
}
