// Stand-in for the EC framework's IECProperty.RemoveCustomAttribute: drops a custom attribute from a property; the
// pane's "HideProperty" attribute is the property's hidden setting.
using System.Linq;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    public static class ECPropertyCustomAttributeRemoval
    {
        public static void RemoveCustomAttribute(this IECProperty property, string className)
        {
            if (className == "HideProperty") ECPropertyPane.GetSettings(property).Hidden = false;
            var list = (property as ECProperty)?.CustomAttributes ?? (property as LightweightProperty)?.CustomAttributes;
            list?.RemoveAll(a => a.ClassDefinition.Name == className);
        }
    }
}
