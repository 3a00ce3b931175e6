/*
 * Drives the plugin's element-changed callback the way the host calls it. The test stores one
 * instance through a DgnEC connection, then turns on instance-change events for that connection.
 * It runs the AddIn so it registers its native callbacks, and calls the registered function
 * pointer directly with a descriptor of the element holding the instance. A registered event hook
 * collects the resulting events. The test expects exactly one event, holding a single ADDED record
 * that names the stored instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Session;
using Xunit;

namespace DgnECPlugin.Tests
{
    // Job 4: MicroStation calls the change-track callbacks the plugin registered when its AddIn ran (EventManager.Init
    // hands it EventCallbacks' functions); an element that carries an instance was added, so the instance's connection
    // raises an instance changed event with the added instance.
    public class ChangeTrackCallbackTests
    {
        /// <summary>
        /// Reaches the AddIn's non-public constructor and the plugin's internal static members
        /// through reflection.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Keeps every InstanceChangedEvent it is handed and ignores any other arguments.
        /// </summary>
        class Listener : IEventHookHandler
        {
            public readonly List<InstanceChangedEvent> Events = new List<InstanceChangedEvent>();
            public string[] ApplicationTypes => new[] { InstanceChangedEvent.ApplicationKey };
            public bool EventCallback(string application, int hookCode, object args, ref int returnCode)
            {
                if (args is InstanceChangedEvent changed) Events.Add(changed);
                return false;
            }
        }

        [Fact]
        public unsafe void RegisteredElementChangeCallbackRaisesInstanceChangedEvent()
        {
            // A fresh one-model file. The commit below writes the model's only element, which the
            // callback is later pointed at.
            HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse("model Default\n", "changetrack.dgn");
            var schema = new ECSchema("Tracked", 1, 0, "tr");
            var valve = new ECClass("Valve");
            schema.AddClass(valve);
            // The connection loads only the ECXAttributes extension.
            var onlyECXAttributes = Bentley.Collections.ExtendedParameters.Create("ExtensionsFilter", new List<string> { "Bentley.DGNECPlugin.ECXAttributesExtension" });
            var connection = DgnECRepositoryConnectionProvider.GetInstance().Open(new ECSession(), "", new DgnECConnectionOptions { AllowEditing = true }.ConnectionInfoObject, onlyECXAttributes);
            var provider = DgnECPersistenceProvider.GetInstance();
            provider.ImportSchema(connection, schema, Bentley.Collections.ExtendedParameters.Create());
            var instance = valve.CreateInstance();
            var changeSet = new ChangeSet();
            changeSet.Add(instance, ChangeSetElementState.New);
            provider.CommitChangeSet(connection, changeSet, "", WriteModifiers.None, null, null, new Bentley.ECSystem.Operations.BatchExecutionController<IECInstance>(), Bentley.Collections.ExtendedParameters.Create());
            // Instance-change events are switched on under the id "test" only after the commit has
            // stored the instance.
            InstanceChangeEventOptions.GetInstanceChangeEventOptions(connection).GetInstanceChangeEventOptionsById("test").ListenToInstanceChangeEvents = true;

            // the host runs the plugin's AddIn, which registers the change-track callbacks
            var addIn = (Bentley.MicroStation.AddIn)Activator.CreateInstance(typeof(DgnECPluginAddIn), All, null, new object[] { IntPtr.Zero }, null);
            addIn.Run(new string[0]);
            var nativeMethods = typeof(DgnECPluginAddIn).Assembly.GetType("Bentley.DGNECPlugin.NativeMethods");
            // Fetches the function pointer that Run registered for the Changed callback.
            var function = (IntPtr)nativeMethods.GetMethod("GetChangeTrackFunction", All).Invoke(null, new object[] { CHANGE_TRACK_Callbacks.Changed });
            // The pointer is called as an unmanaged cdecl function taking the new descriptor, the
            // old descriptor, the change info and an int pointer.
            var callback = (delegate* unmanaged[Cdecl]<msElementDescr*, msElementDescr*, changeTrackInfo*, int*, void>)function;

            var listener = new Listener();
            EventHookManager.RegisterEventHook(listener);
            try
            {
                var model = HostStandIn.Session.ActiveModel;
                var descr = new msElementDescr();
                // The descriptor's header names the model's single element and the model it lives
                // in.
                descr.h.elementRef = (Bentley.IElementRef*)Bentley.IElementRef.For(model.Elements.Single());
                descr.h.redlineModelRefP = Mdl.ModelRefOf(model);
                int added = 2, cantBeUndone = 0;
                // There is no old descriptor, so null is passed. The int holding 2 is handed over
                // as the change info.
                callback(&descr, null, (changeTrackInfo*)&added, &cantBeUndone);
            }
            finally
            {
                // The hook is removed and the connection closed even when the callback throws, so
                // no later test receives this listener's events.
                EventHookManager.UnregisterEventHook(listener);
                DgnECRepositoryConnectionProvider.GetInstance().Close(connection, null);
            }

            // Exactly one event arrives, and it carries exactly one change record.
            var record = Assert.Single(Assert.Single(listener.Events).Arguments.InstanceChangeRecords);
            Assert.Equal(ChangeSetElementState.ADDED, record.InstanceChangeType);
            Assert.Equal(instance.InstanceId, record.InstanceIdBeforeChange);
        }
    }
}
