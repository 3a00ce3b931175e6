// Stand-in for Bentley.ConfigurableECPlugin.StandardDisplayItemType (EC framework): the accessor of the kind of a display
// item (the same key DisplayItemType reads).
namespace Bentley.ConfigurableECPlugin
{
    public class StandardDisplayItemType : Bentley.Collections.NamedValueAccessor<StandardDisplayItemType, string>
    {
    }
}
