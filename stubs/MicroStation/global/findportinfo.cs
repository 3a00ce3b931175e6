// Stand-in for the native MDL struct findportinfo (Building Mechanical native code): the state of a scan for the
// nth port cell of a component, only passed by pointer.
public unsafe struct findportinfo
{
    public uint portNumber;
    public uint portIndex;
    public bool foundPort;
    public msElementDescr* portMsDescr;
}
