// Stand-in for Bentley.EC.Persistence.LoadModifiers (EC framework): how much of each found instance a query loads.
namespace Bentley.EC.Persistence
{
    public enum LoadModifiers
    {
        Default,
        LoadPrimaryClassOnly,
        LoadRelationshipInstances = 2,
        REGISTER_EC_GUIDS = 4,
        None = Default,
        NONE = Default,
    }
}
