// Stand-in for Bentley.EC.Persistence.LoadModifiers (EC framework): how much of each found instance a query loads.
namespace Bentley.EC.Persistence
{
    public enum LoadModifiers
    {
        Default,
        LoadPrimaryClassOnly,
    }
}
