namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Named by ECPropertyContainer's using alias; no member of it is called.
    /// </summary>
    public interface IPropertyChanging
    {
    }
}
