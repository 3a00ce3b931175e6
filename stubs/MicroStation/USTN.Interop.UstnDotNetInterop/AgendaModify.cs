// Stand-in for USTN.Interop.UstnDotNetInterop.AgendaModify (MicroStation .NET interop): how the elements of an agenda
// are modified (moved in place, or copied).
namespace USTN.Interop.UstnDotNetInterop
{
    public enum AgendaModify
    {
        NotSpecified = 0,
        Original = 1,
        Copy = 2,
        ClipOriginal = 3,
        ClipCopy = 4,
    }
}
