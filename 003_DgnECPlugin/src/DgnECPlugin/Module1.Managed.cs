using System;
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;
using Bentley.Ustn;

// Helpers of the plugin's mixed-mode module that its managed code calls as Module1.x.
internal static unsafe partial class Module1
{
    /// <summary>
    /// Whether the connection is an open connection to a DGN EC repository (its plugin is the DgnEC plugin and it was
    /// not closed).
    /// </summary>
    internal static bool IsValidConnection (RepositoryConnection connection)
    {
        if (null == connection || null == connection.RepositoryIdentifier || DgnECPersistence.PluginID != connection.RepositoryIdentifier.ECPluginID)
            return false;
        bool isClosed;
        return !(Bentley.Collections.NamedValueAccessor<RepositoryConnectionClosed, bool>.TryGetFrom (connection, out isClosed) && isClosed);
    }

    /// <summary>
    /// The policy of a DgnEC repository before the connection restricts it: every operation is allowed.
    /// </summary>
    internal static PersistenceServicePolicy CreateDefaultPolicy ()
    {
        PersistenceServicePolicy policy = new PersistenceServicePolicy ();
        PolicyAssertion allowed = new PolicyAssertion (true);
        policy.Selectable = allowed;
        policy.Insertable = allowed;
        policy.Updateable = allowed;
        policy.Deleteable = allowed;
        return policy;
    }

    /// <summary>
    /// The model ref that the host handed in the connection's extended parameters (DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr).
    /// </summary>
    internal static DgnModelRef* getDgnModelRef (IExtendedParameters extendedParameters)
    {
        IntPtr modelRef;
        if (null == extendedParameters || !extendedParameters.TryGetValueAs (DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr, out modelRef) || IntPtr.Zero == modelRef)
            throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentException ("The extended parameters hold no " + DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr));
        return (DgnModelRef*)modelRef.ToPointer ();
    }

    /// <summary>
    /// The cache that the host handed in the connection's extended parameters (DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr).
    /// </summary>
    internal static Bentley.DgnCache* getDgnCache (IExtendedParameters extendedParameters)
    {
        IntPtr cache;
        if (null == extendedParameters || !extendedParameters.TryGetValueAs (DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr, out cache) || IntPtr.Zero == cache)
            throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentException ("The extended parameters hold no " + DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr));
        return (Bentley.DgnCache*)cache.ToPointer ();
    }

    /// <summary>
    /// Checks the operations handed to ExecuteOperations: there must be some; an empty sequence is warned about.
    /// </summary>
    internal static void CheckWarnAndVerifyParameterCountForOperations (RepositoryConnection connection, object container, string comments, IList<ECOperation> operationSequence)
    {
        if (null == operationSequence)
            throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentNullException ("operationSequence"));
        if (0 == operationSequence.Count)
            Utils.Log.warning ("ExecuteOperations called with no operation on " + connection);
    }

    /// <summary>
    /// The instance an ElementKey names (the properties named, all when none are).
    /// </summary>
    internal static IECInstance GetIECInstanceForElementRef (DgnRepositoryConnection connection, ElementKey elementKey, LoadModifiers loadModifiers, IList<string> propertiesNames, IExtendedParameters extendedParameters)
    {
        if (null == elementKey)
            return null;
        return ECInstancePersistenceManager.LoadECInstance (connection, elementKey, loadModifiers, propertiesNames, extendedParameters);
    }

    /// <summary>
    /// The instance an ECXAttribute holds; null when it holds none.
    /// </summary>
    internal static IECInstance GetIECInstanceForXAttribute (DgnRepositoryConnection connection, Bentley.Ustn.Element.XAttributeHandle* xAttr, LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
    {
        string instanceId = Utils.GetInstanceIdForECXAttribute (connection, xAttr);
        if (null == instanceId)
            return null;
        ElementKey elementKey;
        if (!Utils.TryGetElementKey (connection, instanceId, out elementKey))
            return null;
        return ECInstancePersistenceManager.LoadECInstance (connection, elementKey, loadModifiers, null, extendedParameters);
    }

    /// <summary>
    /// The keys (class and ECInstanceId) of the instances stored on the element.
    /// </summary>
    internal static List<ECInstanceKey> GetECInstanceKeysFromElementRef (DgnRepositoryConnection connection, Bentley.IElementRef* elementRef, DgnModelRef* modelRef, IExtendedParameters extendedParameters)
    {
        return ECInstancePersistenceManager.GetAllECInstanceKeys (connection, elementRef, modelRef, extendedParameters);
    }
}
