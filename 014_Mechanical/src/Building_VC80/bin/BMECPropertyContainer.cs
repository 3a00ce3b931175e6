/*
 * Presents a BMECObject as an EC property container whose schema and instance come from that
 * object. When the container raises an instance change, the object is reinitialized from the
 * container's instance. During that call a tool-state flag reads "true", so other code can tell a
 * change is in progress. Serialization defaults lazily to a BMECObjectWriter.
 */
using System;
using System.Runtime.InteropServices;

using Bentley.ApplicationFramework;
using Bentley.ApplicationFramework.Events;
using Bentley.ApplicationFramework.Interfaces;

namespace Bentley.Building.Mechanical.Api
{
    public class BMECPropertyContainer : ECPropertyContainer , IDisposable
    {
        private BMECObject _object;
        private IPropertyContainerSerialization _writer;

        private void OnECInstanceChanged(object sender, ECInstanceChangedEventArgs args)
        {
            IToolStateInstance ecInstance;

            // The flag entry may be absent, so both the set and the reset are guarded.
            ecInstance = BMECApi.Instance.ToolStateInstanceContainer["CURRENT_INSTANCE_CHANGED"];
            if(ecInstance != null)
                ecInstance.Value = "true";
            
            _object.ReInitialize(this.Instance);
            
            if(ecInstance != null)
                ecInstance.Value = "false";
        }
        
        public BMECPropertyContainer(BMECObject theObject)
            : base(theObject.ClassName)
        {

            _object = theObject;
            this.ECSchema = theObject.Schema;
            this.Instance = _object.Instance;
            ECInstanceChanged += new EventHandler<ECInstanceChangedEventArgs>(OnECInstanceChanged);
        }

        public BMECObject Object
        {
            get { return _object; }
        }

        public override IPropertyContainerSerialization Serialization
        {
            get
            {
                // Built on first read unless a writer was assigned; assigning null makes the next
                // read build a new default writer.
                if (_writer == null)
                {
                    _writer = new BMECObjectWriter(_object);
                }
                return _writer;
            }
            set
            {
                _writer = value;
            }
        }

        #region IDisposable Members

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                _object = null;
                this.ECSchema = null;
                this.Instance = null;
                // Removing a new delegate for the same method detaches the handler added in the
                // constructor, because delegates compare by target and method.
                ECInstanceChanged -= new EventHandler<ECInstanceChangedEventArgs>(OnECInstanceChanged);
            }
        }
        #endregion
    }
}
