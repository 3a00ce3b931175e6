namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// A tree of nodes the customize dialogs and the template selector show (the merged lists of tree nodes).
    /// </summary>
    public interface ITreeDataModel
    {
    }
}
