// Stand-in for the native MDL struct portargs (Building Mechanical native code): the state of a scan for the port
// with a given sequence number, only passed by pointer.
public struct portargs
{
    public int portNumber;
    public int portIndex;
    public int foundPort;
}
