// Stand-in for MicroStation's internal class Bentley.Internal.MicroStation.ManagedDgnCore (reached by reflection):
// makes empty print surrogates, the EC-enabled stand-ins for a print definition or print set that has no values.
namespace Bentley.Internal.MicroStation
{
    public static class ManagedDgnCore
    {
        public static object CreateEmptyPrintDefinitionSurrogate() => new PrintSurrogate("PrintDefinition");
        public static object CreateEmptyPrintSetSurrogate() => new PrintSurrogate("PrintSet");
    }
}
