/*
 * The same four operations as the element enabler contract, keyed on any source object instead of
 * an Element and with no category mask.
 */
using System;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
public interface IObjectPropertyEnabler : IPropertyEnabler
{
    PropertyStatus GetProperties(ECInstanceList instanceList, Object sourceObj);
    IECInstance GetInstance (string className, Object srcObject);
    IECPropertyValue GetPropertyValue(string className, string accessString, Object srcObject);
    object EvaluateProperty(string className, string accessString, Object srcObject);
}
}
