/*
 * Turns on instance-change events, with instances included, for one repository connection and
 * registers itself with the event hook manager. It then writes a trace line for each changed
 * instance and relationship. The constructor fetches the connection's event options by a fixed id
 * and enables only instance-change events. EventCallback reacts only to hook code 1 under the
 * instance-changed key, for the same connection object, and only when the classification is not
 * Deleted. The finalizer unregisters the hook.
 */
using System;

using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence;
using Bentley.ECSystem;
using Bentley.ECObjects.Instance;

namespace Bentley.Plant.Utilities
{
  public class InstanceChangeEventHook : IEventHookHandler
  {
    private RepositoryConnection m_DGNConnection = null;
    InstanceChangeEventOptionsValues m_instanceChangeEventOptionsValues;
    /// <summary>
    /// ApplicationTypes returns this array, so the hook asks only for events under the
    /// instance-changed application key.
    /// </summary>
    string[] m_appTypes = new string[] { InstanceChangedEvent.ApplicationKey };

    public string[] ApplicationTypes
    {
      get
      {
        return m_appTypes;
      }
    }

    public RepositoryConnection DGNConnection
    {
      get
      {
        return m_DGNConnection;
      }
      set
      {
        m_DGNConnection = value;
      }
    }

    public InstanceChangeEventHook(RepositoryConnection dgnConn)
    {
      EventHookManager.RegisterEventHook(this);
      m_DGNConnection = dgnConn;

      // Undo/redo, resource and dependency events are switched off below, so only plain instance
      // changes reach EventCallback.
      InstanceChangeEventOptions ChangeEventOptions = InstanceChangeEventOptions.GetInstanceChangeEventOptions(dgnConn);
      m_instanceChangeEventOptionsValues = ChangeEventOptions.GetInstanceChangeEventOptionsById("AAEVENTTEST");
      m_instanceChangeEventOptionsValues.ListenToInstanceChangeEvents = true;
      m_instanceChangeEventOptionsValues.ListenToUndoRedoEvents = false;
      m_instanceChangeEventOptionsValues.IncludeInstanceInEvents = true; // the callback reads the instance of each change
      m_instanceChangeEventOptionsValues.ListenToResourceChangeEvents = false;
      m_instanceChangeEventOptionsValues.ListenToDependencyEvents = false;

    }

    /// <summary>
    /// Unregistration happens only here, so the hook stays registered until the garbage collector
    /// finalizes the object.
    /// </summary>
    ~InstanceChangeEventHook()
    {
      EventHookManager.UnregisterEventHook(this);
    }

    /// <summary>
    /// Returns true only when it handled the event, and returnCode is never written.
    /// </summary>
    public bool EventCallback(string application, int hookCode, object args, ref int returnCode)
    {
      if (application.Equals(InstanceChangedEvent.ApplicationKey) && hookCode == 1)
      {
        InstanceChangedEvent eventArgs = (InstanceChangedEvent)args;

        // Casting both sides to object forces a reference comparison, so events from any other
        // connection object are ignored.
        if ((object)(eventArgs.Arguments.Connection) != (object)m_DGNConnection)
          return false;
        if (eventArgs.Arguments.ChangeClassification == ChangeClassification.Deleted)
          return false;

        string MessageAll = "";

        // For each record, the GUID comes from the deleted instance when there is one, otherwise
        // from the instance after the change, giving lines like "<record> - [<guid>]".
        foreach (InstanceChangeRecord rec in ((InstanceChangedEvent)args).Arguments.InstanceChangeRecords)
        {
          IECPropertyValue pv = null;
          if (rec.DeletedInstance != null)
          {
            pv = rec.DeletedInstance["GUID"];
          }
          else
          {
            pv = rec.InstanceAfterChange["GUID"];
          }
          MessageAll += rec.ToString() + " - [" + pv.StringValue + "]\n";
        }

        foreach (InstanceChangeRecord rec in ((InstanceChangedEvent)args).Arguments.RelationshipChangeRecords)
        {
          MessageAll += rec.ToString() + "\n";
        }

        // The whole batch goes to the trace listeners in one write.
        System.Diagnostics.Trace.Write(MessageAll);
        return true;
      }
      return false;
    }

  }
}
