/*
 * Takes a snapshot of a mechanical object so that later edits can be undone. The constructor
 * clones the object's instance and each port instance and stores the transform. It then subscribes
 * to property-change events on the live instances. From then on, OnECPropertyValueChanged records,
 * for each live instance, the names of the properties that change. RollBack copies only those
 * recorded properties from the clones back onto the live instances and restores the transform.
 * Dispose unsubscribes and disposes the clones, after which the entry can no longer roll back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// only used internally
    /// </summary>
    internal class MarkEntry:IDisposable
    {
        private IBMECObject _object=null;
        /// <summary>
        /// Clone taken at construction and used as the source of values by RollBack.
        /// </summary>
        private IECInstance _instance=null;
        /// <summary>
        /// Maps each live port instance present at construction to its clone.
        /// </summary>
        private Dictionary<IECInstance, IECInstance> _portInstances=null;
        private DTransform3d _transform;
        /// <summary>
        /// Changed property names for each live instance; keys are added only in the constructor.
        /// </summary>
        private Dictionary<IECInstance, List<string>> _propertiesChanged;

        /// <summary>
        /// the object has to be protected until an end-command or an undo-entry is created in the mdl-application
        /// </summary>
        public MarkEntry(IBMECObject @object)
        {
            _object = @object;
            _instance = (IECInstance) @object.Instance.Clone();
            _portInstances=new Dictionary<IECInstance,IECInstance>();
            _propertiesChanged = new Dictionary<IECInstance, List<string>>();

            _transform = _object.Transform3d;
            // Every watched instance gets an empty list before handlers are attached, so
            // OnECPropertyValueChanged can index it without a missing-key check.
            _propertiesChanged.Add(_object.Instance, new List<string>());
            foreach (Port port in _object.Ports)
            {
                // Dictionary.Add throws if two ports share the same instance.
                _portInstances.Add(port.Instance, (IECInstance)port.Instance.Clone());
                _propertiesChanged.Add(port.Instance, new List<string>());
            }
            AddEventHandling();
        }

        private void AddEventHandling()
        {
            _object.Instance.ECPropertyValueChanged += OnECPropertyValueChanged;
            foreach (Port port in _object.Ports)
            {
                port.Instance.ECPropertyValueChanged += OnECPropertyValueChanged;
            }
        }

        private void ClearEventHandling()
        {
            _object.Instance.ECPropertyValueChanged -= OnECPropertyValueChanged;
            foreach (Port port in _object.Ports)
            {
                port.Instance.ECPropertyValueChanged -= OnECPropertyValueChanged;
            }
        }

        /// <summary>
        /// if the associated object should roll-back the changes to the described condition given by the instance
        /// </summary>
        public void RollBack()
        {
            // Handlers are detached first so that the copies below, which change live values, are
            // not recorded as new edits.
            ClearEventHandling();
            foreach (var propName in _propertiesChanged[_object.Instance])
            {
                GraphicsOperationHelper.CopyProperty(_object.Instance, _instance, propName);
            }
            foreach(var port in _object.Ports)
            {
                // Each port must be one that was present at construction; a port whose instance is
                // not a key makes the indexer throw KeyNotFoundException.
                var cachedPortInst = _portInstances[port.Instance];
                if (null == cachedPortInst)
                    continue;                
                foreach (var propName in _propertiesChanged[port.Instance])
                {
                    GraphicsOperationHelper.CopyProperty(port.Instance, cachedPortInst, propName);
                }
            }
            // The transform is restored whole, whether or not it changed. Recorded names are not
            // cleared, so a later RollBack copies the same properties again.
            _object.Transform3d = _transform;
            AddEventHandling();
        }

        public void OnECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            var property = args.PropertyValue;
            var instance = property.Container as IECInstance;
            if (null != instance)
            {
                var name = property.Property.Name;
                var list = _propertiesChanged[instance];
                // Each name is kept once; a property changed five times is copied back once.
                if (!list.Contains(name))
                    list.Add(name);
            }
        }

        private void ReleaseResources()
        {
            // Unsubscribing goes through _object, so it has to run before that field is set to
            // null.
            ClearEventHandling();
            _object = null;
            if (null!=_propertiesChanged)
            {
                foreach (var list in _propertiesChanged)
                {
                    IDisposable d = list.Value as IDisposable;
                    list.Value.Clear();
                    if(null!=d)
                        d.Dispose();
                }
                IDisposable iDisposable = _propertiesChanged as IDisposable;
                _propertiesChanged.Clear();
                if(null!=iDisposable)
                    iDisposable.Dispose();
                _propertiesChanged = null;
            }
            // The clones belong to this entry and are disposed here; the live instances are not.
            IDisposable disposable = _instance as IDisposable;
            if (null != _instance)
            {
                if (null != disposable)
                    disposable.Dispose();
                _instance = null;
            }
            if (null != _portInstances)
            {
                foreach (IECInstance inst in _portInstances.Values)
                {
                    IDisposable d = inst as IDisposable;
                    if (null != d)
                        d.Dispose();
                }
                _portInstances.Clear();
                IDisposable iDisposable = _portInstances as IDisposable;
                if (null != iDisposable)
                    iDisposable.Dispose();
                _portInstances = null;
            }
            
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
