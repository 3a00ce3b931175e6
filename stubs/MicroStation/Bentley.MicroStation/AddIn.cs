// Stand-in for Bentley.MicroStation.AddIn (MicroStation host): the base of a managed application. The host
// (HostStandIn.Session) creates each subclass with its MDL descriptor and calls Run; objects that tie their
// lifetime to the add-in register in its Disposables.
using System;
using Bentley.ResourceManagement;

namespace Bentley.MicroStation
{
    public abstract class AddIn : IMatchLifetime
    {
        readonly DisposableList disposables = new DisposableList();

        protected AddIn(IntPtr mdlDesc)
        {
        }

        public DisposableList Disposables => disposables;

        /// <summary>The add-in's message center.</summary>
        public MessageCenter MessageCenter { get; } = new MessageCenter();

        public abstract int Run(string[] commandLine);

        /// <summary>Loads the assemblies named (';'-separated names or paths) by a config variable, as the host loads a part
        /// (creating its [InstanceOnLoad] classes and key-ins); true when the variable named any.</summary>
        public static bool LoadAssemblyListByConfigVar(string configVar, string taskId, System.Type attributeType, bool failOnError, object context)
        {
            var list = Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar(configVar);
            if (string.IsNullOrEmpty(list)) return false;
            foreach (var entry in list.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var name = entry.Trim();
                try
                {
                    var assembly = System.IO.File.Exists(name) ? System.Reflection.Assembly.LoadFrom(name) : System.Reflection.Assembly.Load(name);
                    HostStandIn.Session.LoadAssembly(assembly);
                }
                catch (System.Exception e)
                {
                    if (failOnError) throw;
                    HostStandIn.Session.Message($"could not load {name}: {e.Message}");
                }
            }
            return true;
        }

        /// <summary>Loads one of the host's add-in libraries by name: the stand-in knows "bentley.expressionevaluator",
        /// whose evaluator lives in the EC stand-in, and "frame2d", the component view (Mdl.componentView_*).</summary>
        public static bool LoadLibraryAddIn(string libraryName, string taskId, string domainName, string commandLine)
        {
            if (string.Equals(libraryName, "frame2d", System.StringComparison.OrdinalIgnoreCase))
            {
                Mdl.LoadMdlApplication(taskId);
                return true;
            }
            if (string.Equals(libraryName, "bentley.expressionevaluator", System.StringComparison.OrdinalIgnoreCase))
            {
                if (Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator == null)
                    Bentley.Internal.MicroStation.NamedExpressionManager.ExpressionEvaluator = new Bentley.ECObjects.Expressions.ExpressionEvaluator();
                return true;
            }
            HostStandIn.Session.Message("add-in library not found: " + libraryName);
            return false;
        }

        public static bool LoadLibraryAddIn(string libraryName, string taskId, string commandLine) => LoadLibraryAddIn(libraryName, taskId, null, commandLine);

        public delegate void EventHandler(AddIn sender, EventArgs e);
        public delegate void NewDesignFileEventHandler(AddIn sender, NewDesignFileEventArgs e);
        public delegate void CompressDesignFileEventHandler(AddIn sender, CompressDesignFileEventArgs e);
        public delegate void ModelChangedEventHandler(AddIn sender, ModelChangedEventArgs e);
        public delegate void ReferenceAttachedEventHandler(AddIn sender, ReferenceAttachedEventArgs e);
        public delegate void ReferenceDetachedEventHandler(AddIn sender, ReferenceDetachedEventArgs e);
        public delegate void UnloadingEventHandler(AddIn sender, UnloadingEventArgs e);

        /// <summary>Host events: the host stand-in raises them through the Raise... methods.</summary>
        public event NewDesignFileEventHandler NewDesignFileEvent;
        public event CompressDesignFileEventHandler CompressDesignFileEvent;
        public event ModelChangedEventHandler ModelChangedEvent;
        public event EventHandler ExitDesignFileStateEvent;
        public event ReferenceAttachedEventHandler ReferenceAttachedEvent;
        public event ReferenceDetachedEventHandler ReferenceDetachedEvent;
        public event UnloadingEventHandler UnloadingEvent;

        public void RaiseNewDesignFile(NewDesignFileEventArgs e) => NewDesignFileEvent?.Invoke(this, e);
        public void RaiseCompressDesignFile(CompressDesignFileEventArgs e) => CompressDesignFileEvent?.Invoke(this, e);
        public void RaiseModelChanged(ModelChangedEventArgs e) => ModelChangedEvent?.Invoke(this, e);
        public void RaiseExitDesignFileState() => ExitDesignFileStateEvent?.Invoke(this, EventArgs.Empty);
        public void RaiseReferenceAttached(ReferenceAttachedEventArgs e) => ReferenceAttachedEvent?.Invoke(this, e);
        public void RaiseReferenceDetached(ReferenceDetachedEventArgs e) => ReferenceDetachedEvent?.Invoke(this, e);
        public void RaiseUnloading(UnloadingEventArgs e) => UnloadingEvent?.Invoke(this, e);

        /// <summary>What the host tells about compressing the design file.</summary>
        public class CompressDesignFileEventArgs : EventArgs
        {
            public enum When { Before = 1, After = 2 }

            public CompressDesignFileEventArgs(When whenCode) { WhenCode = whenCode; }

            public When WhenCode { get; }
        }

        /// <summary>What the host tells about a model that changed.</summary>
        public class ModelChangedEventArgs : EventArgs
        {
            public enum ChangeType { Created = 1, Deleted = 2, Activated = 3, Renamed = 4 }

            public ModelChangedEventArgs(Bentley.Internal.MicroStation.ModelReference modelReference, ChangeType change) { ModelReference = modelReference; Change = change; }

            public Bentley.Internal.MicroStation.ModelReference ModelReference { get; }
            public ChangeType Change { get; }
        }

        /// <summary>What the host tells about a reference attached to the active model.</summary>
        public class ReferenceAttachedEventArgs : EventArgs
        {
            public ReferenceAttachedEventArgs(Bentley.Internal.MicroStation.ReferenceAttachment referenceAttachment) { ReferenceAttachment = referenceAttachment; }

            public Bentley.Internal.MicroStation.ReferenceAttachment ReferenceAttachment { get; }
        }

        /// <summary>What the host tells about a reference detached from the active model.</summary>
        public class ReferenceDetachedEventArgs : EventArgs
        {
            public ReferenceDetachedEventArgs(Bentley.Internal.MicroStation.ReferenceAttachment referenceAttachment) { ReferenceAttachment = referenceAttachment; }

            public Bentley.Internal.MicroStation.ReferenceAttachment ReferenceAttachment { get; }
        }

        /// <summary>The host asks whether the add-in may be unloaded.</summary>
        public class UnloadingEventArgs : EventArgs
        {
            public enum Response { Allow = 0, Refuse = 1 }

            public Response ResponseCode { get; set; }
        }

        /// <summary>What the host tells about opening or closing a design file.</summary>
        public class NewDesignFileEventArgs : EventArgs
        {
            public enum When { Before = 1, AfterDesignFileOpen = 2 }

            public NewDesignFileEventArgs(When whenCode, string name) { WhenCode = whenCode; Name = name; }

            public When WhenCode { get; }
            public string Name { get; }
        }

        /// <summary>What the host tells about a change of the selection set.</summary>
        public class SelectionChangedEventArgs : EventArgs
        {
            public enum ActionKind { SelectionSetAdded = 1, SelectionSetRemove = 2, SelectionSetEmpty = 3, SelectionSetChanging = 4, SelectionSetChanged = 5 }
        }
    }
}
