namespace Bentley.ApplicationFramework.Interfaces
{
    /// <summary>
    /// A view (e.g. a tool settings pane) showing a property container and a tool-state container.
    /// </summary>
    public interface IPropertyContainerView
    {
        Bentley.ApplicationFramework.Interfaces.IPropertyContainer PropertyContainer { get; set; }

        Bentley.ApplicationFramework.Interfaces.IToolStateInstanceContainer ToolStateInstanceContainer { get; set; }

        void Show();

        void Close();
    }
}
