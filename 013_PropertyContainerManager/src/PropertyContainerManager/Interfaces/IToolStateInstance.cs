namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// One named state value of a tool, held as a string.
    /// </summary>
    public interface IToolStateInstance
    {
        string Value { get; set; }
    }
}
