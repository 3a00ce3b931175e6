// Stand-in for the native Building Mechanical struct componentdescrlists, used through pointers: the chain of element
// descriptors a gathered element collects.
public unsafe struct componentdescrlists
{
    public msElementDescr* first;
}
