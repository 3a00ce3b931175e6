// Stand-in for Bentley.EC.Controls.TreeDefinition (EC framework): what an EC browser tree shows: a named tree over a
// repository connection, hosted in a control, with the property pane's filters and menu providers.
using System;
using System.Windows.Forms;
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Controls
{
    public abstract class TreeDefinition : IDisposable
    {
        protected TreeDefinition(ECSession session, string name, RepositoryConnection connection, Control customControl, IExtendedParameters extendedParameters)
        {
            Session = session;
            Name = name;
            Connection = connection;
            CustomControl = customControl;
        }

        protected TreeDefinition(ECSession session, string name, RepositoryConnection connection, bool hideRootNode, bool allowMultiSelect, IExtendedParameters extendedParameters)
            : this(session, name, connection, (Control)null, extendedParameters)
        {
            HideRootNode = hideRootNode;
            AllowMultiSelect = allowMultiSelect;
            ExtendedParameters = extendedParameters;
        }

        /// <summary>A definition of a tree over the repository the identifier names (connected on activation).</summary>
        protected TreeDefinition(ECSession session, string name, RepositoryIdentifier repositoryIdentifier, bool hideRootNode, bool allowMultiSelect, IExtendedParameters extendedParameters)
            : this(session, name, (RepositoryConnection)null, hideRootNode, allowMultiSelect, extendedParameters ?? new ExtendedParameters())
        {
            RepositoryIdentifier = repositoryIdentifier;
        }

        /// <summary>The repository the tree shows (its connection's, when connected).</summary>
        public RepositoryIdentifier RepositoryIdentifier { get; protected set; }
        /// <summary>The identity under which the tree is saved.</summary>
        public string TreeID { get; set; }
        /// <summary>The presentation options of the tree (one instance of the presentation options class).</summary>
        public ECInstanceList PresentationOptions { get; set; }
        /// <summary>How the details pane lists the items.</summary>
        public View DetailsPaneListViewStyle { get; set; } = View.Details;
        /// <summary>Whether the tree accepts ad hoc (user typed) queries.</summary>
        public bool SupportsAdHocQueries { get; set; }
        /// <summary>The control that shows the tree's nodes.</summary>
        public NavigationTreeControl NavigationTreeControl { get; } = new NavigationTreeControl();
        /// <summary>Whether the tree's panel is the one open.</summary>
        public bool IsActive { get; set; }
        /// <summary>Whether the tree must be rebuilt before it is shown again.</summary>
        public bool ContentOutOfDate { get; set; }

        /// <summary>Tells the output of an error of the tree.</summary>
        public void FireErrorEvent(string message) => Console.Error.WriteLine("tree " + Name + ": " + message);

        /// <summary>Closes the tree's panel (it is no longer active).</summary>
        public void ClosePanel() => IsActive = false;

        /// <summary>The location of the repository of the connection (its identifier's).</summary>
        protected static string GetRepositoryLocationFromConnection(RepositoryConnection connection) =>
            connection?.RepositoryIdentifier?.Location ?? connection?.Location;

        public ECSession Session { get; }
        public string Name { get; set; }
        /// <summary>The name the tree window shows (the definition's name).</summary>
        public string TreeName { get { return Name; } set { Name = value; } }
        public RepositoryConnection Connection { get; private set; }
        public bool HideRootNode { get; }
        public bool AllowMultiSelect { get; }
        public IExtendedParameters ExtendedParameters { get; }
        public bool IsConnectionNullOrClosed => Connection == null || !Connection.IsOpen;

        public void SetConnection(RepositoryConnection connection) => Connection = connection;
        public Control CustomControl { get; }
        /// <summary>The hub that the tree's events pass through.</summary>
        public object EventHub { get; } = new object();
        public bool IsDisposed { get; private set; }
        public ECFilterList PropertyPaneFilterList { get; set; }
        public ECMenuProviderList PropertyPaneMenuProviderList { get; set; }
        public bool DoNotHandleEventsBetweenContentControls { get; set; }

        public event OnTreeDefinitionRefreshHandler OnTreeDefinitionRefresh;

        /// <summary>Refreshes the tree: tells the listeners of OnTreeDefinitionRefresh.</summary>
        public void Refresh() => OnTreeDefinitionRefresh?.Invoke(this);

        public virtual bool IsDefaultTreeDefinition => false;
        public virtual bool IsNameEditable => true;
        public virtual Control GetOptionsControl(Control applyButton) => null;
        public virtual void AcceptOptions() { }
        public virtual IECInstance GetInstanceToSave(RepositoryConnection connection) => null;
        public virtual void Activate(ECSession session) { }
        public virtual void EditConnection() { }

        /// <summary>Frees what a derived definition holds when the definition is disposed.</summary>
        protected virtual void ClearLocalResourcesOnDispose(bool disposing) { }
        public virtual void ActivateGroupPanel() { }
        /// <summary>The application types whose events reach EventCallback; none by default.</summary>
        public virtual string[] ApplicationTypes => new string[0];
        public virtual bool EventCallback(string application, int hookCode, object args, ref int returnCode) => false;
        public virtual int OrderPriority => 100;
        public virtual bool ShowWaitFormDuringRefresh { get; set; }

        public void Dispose() { ClearLocalResourcesOnDispose(true); IsDisposed = true; }
    }
}
