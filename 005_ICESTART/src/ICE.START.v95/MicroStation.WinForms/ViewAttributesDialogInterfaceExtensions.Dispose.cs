namespace Bentley.MicroStation.WinForms.ViewAttributesDialogInterface
{
    public abstract partial class ViewAttributesGroupPanel
    {
        /// <summary>
        /// Releases the unmanaged resources of the panel: its reference to the dialog's editing context.
        /// </summary>
        private unsafe void DisposeUnmanaged()
        {
            m_editingContext = null;
        }
    }

    public abstract partial class ViewSeedOptionsTabPage
    {
        /// <summary>
        /// Releases the unmanaged resources of the tab page: its reference to the dialog's editing context.
        /// </summary>
        private unsafe void DisposeUnmanaged()
        {
            m_editingContext = null;
        }
    }
}
