namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// The tool-state instances of a tool, by name.
    /// </summary>
    public interface IToolStateInstanceContainer
    {
        /// <summary>
        /// The tool-state instance of that name, or null.
        /// </summary>
        Bentley.ApplicationFramework.Interfaces.IToolStateInstance this[string name] { get; }

        void Add(string name, Bentley.ApplicationFramework.Interfaces.IToolStateInstance toolStateInstance);

        void Remove(string name);
    }
}
