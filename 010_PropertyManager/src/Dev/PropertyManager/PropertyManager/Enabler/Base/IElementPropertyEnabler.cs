/*
 * Contract for enablers that expose EC properties of a MicroStation Element: filling an instance
 * list limited by a category mask, or fetching one instance, property value or evaluated result by
 * class name and access string.
 */
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
{
public interface IElementPropertyEnabler : IPropertyEnabler
{
    PropertyStatus GetProperties(ECInstanceList instanceList, Element mstnElement, ECPropertyPane.PropertyCategory categoryMask);
    IECInstance GetInstance (string className, Element mstnElement);
    IECPropertyValue GetPropertyValue(string className, string accessString, Element mstnElement);
    object EvaluateProperty(string className, string accessString, Element mstnElement);
}
}
