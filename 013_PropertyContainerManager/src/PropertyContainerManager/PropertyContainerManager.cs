/*
 * Ties together a property container, the view that displays it, a tool-state container and a
 * catalog identifier, keeping the view supplied with the current container and tool state.
 * Subscribers hear about property and catalog-name changes through the manager's own events, which
 * relay the container's and the identifier's events with the original sender. Assigning a view or
 * a container pushes the other pieces into the view, so they can be set in any order. Serialize
 * delegates to the container's serializer, and Dispose closes the view and drops every reference.
 */
using System;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECObjects;

using Bentley.ApplicationFramework;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.ApplicationFramework.Events;
using Bentley.Logging;

namespace Bentley.ApplicationFramework
{
    public class PropertyContainerManager : IDisposable
    {
        private Bentley.Logging.ILogger _logger;
        private Bentley.ApplicationFramework.Interfaces.ICatalogIdentifier _catalogIdentifier;
        private Bentley.ApplicationFramework.Interfaces.IPropertyContainer _propertyContainer;
        private Bentley.ApplicationFramework.Interfaces.IPropertyContainerView _propertyContainerView;
        private Bentley.ApplicationFramework.Interfaces.IToolStateInstanceContainer _toolStateInstanceContainer;
        private bool disposed = false;

        public PropertyContainerManager()
        { }

        ~PropertyContainerManager()
        { Dispose(false); }

        /// <summary>
        /// Only an explicit Dispose closes the view and releases references; the finalizer passes
        /// false, so it only marks the object as disposed. A second call does nothing because of
        /// the disposed flag.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (_propertyContainerView != null)
                    {
                        _propertyContainerView.Close();
                        _propertyContainerView = null;
                    }

                    if (_propertyContainer != null)
                        _propertyContainer = null;

                    if (_catalogIdentifier != null)
                        _catalogIdentifier = null;

                    if (_toolStateInstanceContainer != null)
                        _toolStateInstanceContainer = null;
                }
            }

            this.disposed = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose of the object and it's contained object. Suppress the finalize.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        public Bentley.Logging.ILogger Logger
        {
            get
            { return _logger; }

            set
            { _logger = value; }
        }

        private void LogTrace(string value)
        {
            if (Logger != null)
                Logger.trace(value);
        }

        private void LogError(string value)
        {
            if (Logger != null)
                Logger.error(value);
        }

        private void LogDebug(string value)
        {
            if (Logger != null)
                Logger.debug(value);
        }

        private void LogInfo(string value)
        {
            if (Logger != null)
                Logger.info(value);
        }

        private void LogWarning(string value)
        {
            if (Logger != null)
                Logger.warning(value);
        }

        public virtual event System.EventHandler<Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs> PropertyContainerValueChanged;

        public virtual event System.EventHandler<Bentley.ApplicationFramework.Events.CatalogInstanceNameChangedEventArgs> CatalogInstanceNameChanged;

        public virtual event System.EventHandler<System.EventArgs> PropertyContainerChanged;

        public virtual event System.EventHandler<System.EventArgs> PropertyContainerViewChanged;

        public void ShowView()
        {
            if (PropertyContainerView != null)
                PropertyContainerView.Show();
        }

        public void CloseView()
        {
            if (PropertyContainerView != null)
                PropertyContainerView.Close();
        }

        /// <summary>
        /// Returns false when there is no container or the container has no serializer; otherwise
        /// it returns the serializer's result.
        /// </summary>
        public bool Serialize()
        {
            if (PropertyContainer != null)
            {
                IPropertyContainerSerialization serializer = PropertyContainer.Serialization;

                if (serializer != null)
                    return serializer.Serialize();
            }

            return false;
        }

        public IToolStateInstanceContainer ToolStateInstanceContainer
        {
            get
            { return _toolStateInstanceContainer; }

            set
            {
                if (_toolStateInstanceContainer != null)
                    _toolStateInstanceContainer = null;

                // The new value, including null, is passed straight to the current view.
                _toolStateInstanceContainer = value;

                if (PropertyContainerView != null)
                    PropertyContainerView.ToolStateInstanceContainer = _toolStateInstanceContainer;
            }
        }

        public Bentley.ApplicationFramework.Interfaces.IPropertyContainer PropertyContainer
        {
            get
            { return _propertyContainer; }

            // The handler is moved from the old container to the new one so
            // PropertyContainerValueChanged always reflects the container currently held.
            set
            {
                if (_propertyContainer != null)
                {
                    _propertyContainer.PropertyValueChanged -= new EventHandler<ECPropertyValueChangedEventArgs>(OnPropertyValueChanged);
                    _propertyContainer = null;
                }

                _propertyContainer = value;

                // Assigning null raises no PropertyContainerChanged event and leaves the view's
                // container as it was.
                if (_propertyContainer != null)
                {
                    _propertyContainer.PropertyValueChanged += new EventHandler<ECPropertyValueChangedEventArgs>(OnPropertyValueChanged);

                    if (PropertyContainerChanged != null)
                        PropertyContainerChanged(this, new EventArgs());

                    if (PropertyContainerView != null)
                        PropertyContainerView.PropertyContainer = _propertyContainer;
                }
            }
        }

        public Bentley.ApplicationFramework.Interfaces.ICatalogIdentifier CatalogIdentifier
        {
            get
            { return _catalogIdentifier; }

            // The handler is rewired like PropertyContainer's, so only the current identifier's
            // name changes reach CatalogInstanceNameChanged.
            set
            {
                if (_catalogIdentifier != null)
                {
                    _catalogIdentifier.CatalogInstanceNameChanged -= new EventHandler<CatalogInstanceNameChangedEventArgs>(OnCatalogNameChanged);
                }

                _catalogIdentifier = value;

                if (_catalogIdentifier != null)
                {
                    _catalogIdentifier.CatalogInstanceNameChanged += new EventHandler<CatalogInstanceNameChangedEventArgs>(OnCatalogNameChanged);
                }
            }
        }

        public Bentley.ApplicationFramework.Interfaces.IPropertyContainerView PropertyContainerView
        {
            get
            { return _propertyContainerView; }

            set
            {
                // The previous view is closed before it is replaced, so assigning null closes the
                // view and leaves none.
                if (_propertyContainerView != null)
                {
                    _propertyContainerView.Close();
                    _propertyContainerView = null;
                }

                if (value != null)
                {
                    _propertyContainerView = value;

                    // Handlers run before the tool state and container are pushed into the new
                    // view, so at that moment the view may not yet show the manager's data.
                    if (PropertyContainerViewChanged != null)
                        PropertyContainerViewChanged(this, new EventArgs());

                    // Tool state is given to the view before the property container.
                    if (ToolStateInstanceContainer != null)
                        _propertyContainerView.ToolStateInstanceContainer = ToolStateInstanceContainer;

                    if (PropertyContainer != null)
                        _propertyContainerView.PropertyContainer = PropertyContainer;

                }
            }
        }

        private void OnCatalogNameChanged(object sender, CatalogInstanceNameChangedEventArgs e)
        {
            if (CatalogInstanceNameChanged != null)
                CatalogInstanceNameChanged(sender, e);
        }

        /// <summary>
        /// Passes the sender unchanged, so with ECPropertyContainer the sender is the EC instance
        /// whose property changed.
        /// </summary>
        private void OnPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs e)
        {
            if (PropertyContainerValueChanged != null)
                PropertyContainerValueChanged(sender, e);
        }
    }
}
