using Bentley.UI.Controls.WinForms.GroupPanel;
using Bentley.Ustn;
using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.WinForms.ViewAttributesDialogInterface
{
    /// <summary>
    /// A panel that contains a collection of ViewAttributes.
    /// </summary>
    public abstract partial class ViewAttributesGroupPanel : GroupPanel
    {
        /// <summary>
        /// Raw pointer to the native editing context. The GC neither tracks nor frees it, so it
        /// stays valid only while the native dialog keeps the context alive.
        /// </summary>
        private unsafe VADEditingContext* m_editingContext;

        #region Constructors & destructors

        /// <summary>
        /// Releases the managed resources of the panel.
        /// </summary>
        private void DisposeManaged()
        {
            // Explicit disposal routes through here, so the unmanaged cleanup runs on both the
            // Dispose and the finalizer paths.
            DisposeUnmanaged();
        }

        /// <summary>
        /// Your destructor may do what it wants in this method, but you must also call the base Dispose(bool disposing) method
        /// </summary>
        /// <param name="disposing">True if called from directly from user code. False if called from the garbage collector thread</param>
        protected override void Dispose(bool disposing)
        {
            // Each branch calls base.Dispose in a finally block, so the control's own resources
            // are released even if this class's cleanup throws.
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path must not touch other managed objects, so it skips
                // DisposeManaged and goes straight to the unmanaged cleanup.
                try
                {
                    DisposeUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Called when the <see langword="GroupPanel"/> minimum size is changed.
        /// </summary>
        public event EventHandler MinimumSizeChanged;

        #endregion

        #region Public abstract methods

        /// <summary> Get the editing context of this panel.
        /// </summary>
        /// <returns> an VADEditingContext object </returns>
        public virtual unsafe VADEditingContext* GetEditingContext()
        {
            // This can be null. Overrides may supply the context from elsewhere, so callers should
            // use this method rather than assume the field.
            return m_editingContext;
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Gets or sets the size that is the lower limit that <see cref="GroupPanel.GetPreferredSize (System.Drawing.Size)"/>
        /// can specify.
        /// </summary>
        public override System.Drawing.Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }
            set
            {
                // The base setter runs first, so handlers that read MinimumSize see the new value.
                base.MinimumSize = value;
                // This fires on every set, even when the assigned size equals the current one. No
                // comparison is made.
                OnMinimumSizeChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Called when the defaultMinimumSize field is modified.
        /// </summary>
        /// <param name="args">The empty event args.</param>
        public virtual void OnMinimumSizeChanged(EventArgs args)
        {
            // With no subscribers, nothing is raised.
            if (null != MinimumSizeChanged)
            {
                MinimumSizeChanged(this, args);
            }
        }
        #endregion

        #region Public virtual methods

        /// <summary>
        /// Called when the dialog that hosts the <see langword="GroupPanel"/> is dismissed
        /// </summary>
        /// <param name="result">The result returned when the dialog is dismissed.</param>
        public virtual void OnModalDialogDismissed (System.Windows.Forms.DialogResult result)
        {

        }
        /// <summary>
        /// Called once to add the <see langword="GroupPanel"/> to the container. In a modal dialog the container is dialog itself,
        /// if the dialog is modeless the container will host tabs for each panel added.
        /// </summary>
        /// <param name="groupPanelContainer">Reference to the <see langword="GroupPanelContainer"/> to add the this panel to.</param>
        /// <param name="builtInGroupPanels">All of the built in group panels.</param>
        /// <param name="editingContext">The View Attributes dialog's editing context.</param>
        public unsafe virtual void AddToGroupPanelContainer(GroupPanelContainer groupPanelContainer, System.Collections.Generic.Dictionary<BuiltInViewAttributesGroupPanels, GroupPanel> builtInGroupPanels, VADEditingContext* editingContext)
        {

        }
        /// <summary>
        /// Called once at the beginning of the dialog to synchronize the dialog back to the settings.
        /// </summary>
        public virtual void SynchronizeWithSettings()
        {

        }
        /// <summary>
        /// Copies the settings from one view to another.
        /// </summary>
        /// <param name="sourceViewIndex">Index of the source view. Indexes are 0 based.</param>
        /// <param name="destinationViewIndex">Index of the destination view. Indexes are 0 based.</param>
        public virtual void CopySettings(int sourceViewIndex, int destinationViewIndex)
        {

        }
        #endregion
    }

    /// <summary>
    /// An abstract tabpage that leverages the View Attributes Dialog Interface
    /// </summary>
    public abstract partial class ViewSeedOptionsTabPage : System.Windows.Forms.TabPage
    {
        /// <summary>
        /// Raw native pointer. It is null from construction until a derived class stores one.
        /// </summary>
        private unsafe VADEditingContext* m_editingContext;

        #region Constructors & destructors

        /// <summary>
        /// Constructs a default instance of the ViewSeedOptionsTabPage class.
        /// </summary>
        protected unsafe ViewSeedOptionsTabPage ()
        {
            // This starts as null, so GetEditingContext returns null until the field is assigned.
            m_editingContext = null;
        }

        /// <summary>
        /// Releases the managed resources of the tab page.
        /// </summary>
        private void DisposeManaged()
        {
            // Disposing explicitly also releases the unmanaged state, the same as the finalizer
            // path does.
            DisposeUnmanaged();
        }

        /// <summary>
        /// Your destructor may do what it wants in this method, but you must also call the base Dispose(bool disposing) method
        /// </summary>
        /// <param name="disposing">True if called from directly from user code. False if called from the garbage collector thread</param>
        protected override void Dispose(bool disposing)
        {
            // Both branches call base.Dispose in a finally block, so the TabPage is always
            // disposed even if this class's cleanup throws.
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    DisposeUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary> Get the editing context of this panel.
        /// </summary>
        /// <returns> an VADEditingContext object </returns>
        public unsafe VADEditingContext* GetEditingContext ()
        {
            // Unlike the group panel version, this is not virtual. It always returns the stored
            // field, which may be null.
            return m_editingContext;
        }
        /// <summary>
        /// Copies the settings from one view to another.
        /// </summary>
        /// <param name="sourceViewIndex">Index of the source view. Indexes are 0 based.</param>
        /// <param name="destinationViewIndex">Index of the destination view. Indexes are 0 based.</param>
        public virtual void CopySettings (int sourceViewIndex, int destinationViewIndex)
        {
        }
        #endregion
    }

    /// <summary>
    /// Name of the built in view attributes group panels.
    /// </summary>
    public enum BuiltInViewAttributesGroupPanels:int
    {
        /// <summary>
        /// Name of the saved views group panel.
        /// </summary>
        SavedViews = 1,
        /// <summary>
        /// Name of the presentation group panel.
        /// </summary>
        Presentation = 0,
    };

    /// <summary>
    /// Attaches this interface to your add-in so that you can receive commands to construct custom ViewSeedOptionTabPages.
    /// </summary>
    public interface IViewSeedOptionsTabPageManager
    {
        /// <summary>
        /// Create a list of one or more tab pages.
        /// </summary>
        /// <param name="editingContext">Editing context of the dialog.</param>
        /// <returns>A list of one or more tab pages.</returns>
        unsafe System.Collections.Generic.IEnumerable<ViewSeedOptionsTabPage> CreateTabPages(VADEditingContext* editingContext);
    }

    /// <summary>
    /// Attribute class which identifies a class as being a ViewAttributes plugin
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ViewAttributesPluginAttribute : Attribute
    {
        /// <summary>
        /// Constructs a default instance of the ViewAttributesPluginAttribute class.
        /// </summary>
        public ViewAttributesPluginAttribute ()
        {
        }
    }

    /// <summary>
    /// Attribute class which identifies a class as being a 
    /// pluggable into the View Seed Options dialog
    /// </summary>
    [AttributeUsage (AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ViewSeedOptionsTabPageManagerAttribute : Attribute
    {
        /// <summary>
        /// Constructs a default instance of the ViewSeedOptionsTabPageManagerAttribute class.
        /// </summary>
        public ViewSeedOptionsTabPageManagerAttribute ()
        {
        }
    }
}
