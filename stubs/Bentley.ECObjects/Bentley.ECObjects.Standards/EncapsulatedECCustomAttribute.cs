// Stand-in for Bentley.ECObjects.Standards.EncapsulatedECCustomAttribute<TContainer, TAttribute> (EC framework):
// finds the custom attribute of a property whose class is named like TAttribute and wraps it in a TAttribute.
using System;
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Standards
{
    public static class EncapsulatedECCustomAttribute<TContainer, TAttribute> where TAttribute : class
    {
        public static TAttribute Get(IECProperty property)
        {
            var attribute = property?.GetCustomAttributes().FirstOrDefault(a => a.ClassDefinition.Name == typeof(TAttribute).Name);
            return attribute == null ? null : (TAttribute)Activator.CreateInstance(typeof(TAttribute), attribute);
        }
    }
}
