// Stand-in for StatusInt (native MDL enum: the status a native function returns).
public enum StatusInt
{
    SUCCESS = 0,
    ERROR = 0x8000,
}
