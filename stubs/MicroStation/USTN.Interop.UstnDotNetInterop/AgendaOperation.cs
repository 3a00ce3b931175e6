// Stand-in for USTN.Interop.UstnDotNetInterop.AgendaOperation (MicroStation .NET interop): what the host is about to
// do with the elements of an agenda.
namespace USTN.Interop.UstnDotNetInterop
{
    public enum AgendaOperation
    {
        NotSpecified = 0,
        Delete = 1,
        Modify = 2,
    }
}
