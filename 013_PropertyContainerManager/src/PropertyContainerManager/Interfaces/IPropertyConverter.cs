namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Converts a property value to and from its string form.
    /// </summary>
    public interface IPropertyConverter
    {
        object ConvertFromString(string propertyAccessor, string text);

        string ConvertToString(string propertyAccessor, object value);
    }
}
