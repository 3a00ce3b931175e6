/*
 * Static wrappers let native callers drive the mechanical component API singleton
 * (BMECApi.Instance) with raw pointers and plain values. Most wrappers turn an opaque key pointer
 * into an integer with IntPtr.ToInt32, look it up in api.ObjectCache.Find to get a BMECObject, and
 * pass that object to a matching api method. State lives on the singleton, not here: the
 * defer-commit, agenda, misaligned-fitting, auto-fitting and fastener settings written by one call
 * are what later calls read. Boolean results and parameters are marshalled as one byte. The
 * connection queries build on mdlBMECApi_isComponentConnectedToAtPort, and the port comparison and
 * rounding helpers work on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Plant.Utilities;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Ustation = Bentley.Ustn;
 
 

using System.ComponentModel;


/// <summary>
/// Some common interop methods.
/// </summary>
internal partial class Module1
{
    #region Placement methods
    /// <summary>
    /// Starts placement of the cached component whose cache id is the key pointer's value; a null
    /// key returns at once and nothing is started.
    /// </summary>
    internal static unsafe void mdlBMECApi_startPlacement(void* pKey)
    {
        if (IntPtr.Zero == (IntPtr)pKey)
        {
            return;
        }

        BMECApi api = BMECApi.Instance;
        // The pointer value itself is the cache id, so the same key always maps to the same cached
        // BMECObject.
        api.StartPlacement(api.ObjectCache.Find(new IntPtr(pKey).ToInt32()));
    }

    internal static void mdlBMECApi_ClearActivePlacementTool()
    {
        BMECApi.Instance.ClearActivePlacementTool();
    }

    internal static unsafe void mdlBMECApi_showPropertyPane(void* pKey)
    {
    }


    /// <summary>
    /// The singleton is asked to change discipline, and success is judged by reading
    /// CurrentDiscipline back and not by any return value. If the change is refused, the old
    /// discipline stays and false is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool mdlBMECApi_setCurrentDiscipline(ushort disipline)
    {
        BMECApi api = BMECApi.Instance;
        api.ChangeDiscipline(disipline);
        return api.CurrentDiscipline == disipline ? true : false;
    }

    /// <summary>
    /// Passes a snap point to the API only while a snap is active (mdlSnap_isActive returns
    /// nonzero). When no snap is active the call does nothing.
    /// </summary>
    internal static unsafe void mdlBMECApi_snappingElement(EditElemHandle* elemHandle, _dPoint3d* pSnapPoint)
    {
        if (mdlSnap_isActive() != 0)
        {
            // The native point's x, y and z fields are copied into a managed DPoint3d, so the API
            // never holds the caller's pointer.
            BMECApi.Instance.SnappingElement(elemHandle, new DPoint3d(pSnapPoint->x, pSnapPoint->y, pSnapPoint->z));
        }
    }

    /// <summary>
    /// Gets and checks if a placement request via a rule is valid.
    /// </summary>
    /// <param name="existingCompKey">An object key for the existing component.</param>
    /// <param name="newCompKey">An object key for the new component.</param>
    [return: MarshalAs( UnmanagedType.I1 )]
    internal static unsafe bool mdlBMECApi_validatePlacementCriteria( void* existingCompKey, int existingCompPortIndex,
                                                                       void* newCompKey, int newCompPortIndex, int showWarningDialog )
    {
        // Both keys follow the same pattern: the pointer value becomes the cache id, and a
        // component that is not found ends the check with false before any port is resolved.
        int ecInstanceId = new IntPtr( existingCompKey ).ToInt32();
        BMECApi api = BMECApi.Instance;
        BMECObject existingComp = api.ObjectCache.Find( ecInstanceId );
        if( existingComp == null )
            return false;
        List<Port> ports = existingComp.Ports;
        // Caller port indices are zero-based. An index equal to or above the port count returns
        // false here instead of reaching the port lookup.
        if( existingCompPortIndex >= ports.Count )
            return false;
        // GetPortBySequence is given a one-based sequence number, so caller index 0 asks for
        // sequence 1 and index 2 asks for sequence 3.
        Port oldPlacementPort = PortHelper.GetPortBySequence( ports, existingCompPortIndex + 1 );

        ecInstanceId = new IntPtr( newCompKey ).ToInt32();
        BMECObject newComp = api.ObjectCache.Find( ecInstanceId );
        if( newComp == null )
            return false;
        ports = newComp.Ports;
        if ( newCompPortIndex >= ports.Count )
            return false;
        Port newPlacementPort = PortHelper.GetPortBySequence( ports, newCompPortIndex + 1 );

        // showWarningDialog is passed through unchanged as an int; this wrapper does not read it.
        return api.ValidatePlacementCriteria( existingComp, oldPlacementPort, newComp, newPlacementPort, showWarningDialog );
    }


    /// <summary>
    /// Validates a joint at the given port on the component.
    /// </summary>
    /// <param name="existingCompKey">An EC instance id for an EC instance.</param>
    /// <param name="viewNum">The view number.</param>
    /// <returns>Returns true if the joint is valid.</returns>
    [return: MarshalAs( UnmanagedType.I1 )]
    internal static unsafe bool mdlBMECApi_validateJointAtPort( void* existingCompKey, int existingCompPortIndex,
                                                                 int viewNum, [MarshalAs(UnmanagedType.I1)] bool showWarningDialog )
    {
        // ValidateJointAtPort takes an int flag, so the one-byte bool is mapped to 1 for true and
        // 0 for false.
        int validateDlg = 0;
        if( showWarningDialog )
            validateDlg = 1;

        int ecInstanceId = new IntPtr( existingCompKey ).ToInt32();
        BMECApi api = BMECApi.Instance;
        BMECObject existingComp = api.ObjectCache.Find( ecInstanceId );
        if( existingComp == null )
            return false;
        List<Port> ports = existingComp.Ports;
        if( existingCompPortIndex >= ports.Count )
            return false;
        // Same zero-based to one-based mapping as in mdlBMECApi_validatePlacementCriteria: caller
        // index n selects sequence n + 1.
        Port port = PortHelper.GetPortBySequence( ports, existingCompPortIndex + 1 );

        return api.ValidateJointAtPort( existingComp, port, viewNum, validateDlg );
    }


    /// <summary>
    /// Runs connectivity validation on the cached component. A key that is not in the cache makes
    /// this a silent no-op.
    /// </summary>
    internal static unsafe void mdlBMECApi_validateConnectivity(void* pKey)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject bMECComponent = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        if (null != bMECComponent)
        {
            api.ValidateConnectivity(bMECComponent);
        }
    }

    /// <summary>
    /// Connect the ports of the component pointed to by pKey to nearby rigid or flex components.
    /// </summary>
    /// <param name="pKey">A pointer to the component to be connected.</param>
    internal static unsafe void mdlBMECApi_connectPorts(void* pKey)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject bMECComponent = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        if (null != bMECComponent)
        {
            api.ConnectPorts(bMECComponent);
        }
    }

    /// <summary>
    /// Disconnect all the ports of the component pointed to by pKey.
    /// </summary>
    /// <param name="pKey">A pointer to the component to be disconnected.</param>
    internal static unsafe void mdlBMECApi_deleteJoints(void* pKey)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject bMECComponent = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        if (null != bMECComponent)
        {
            api.DeleteJoints(bMECComponent);
        }
    }

    /// <summary>
    /// Delete all relationships that this component has, doesn't affect the relationship from containment relationship.
    /// </summary>
    /// <param name="pKey">A pointer to the component.</param>
    internal static unsafe void mdlBMECApi_deleteAllRelationships(void* pKey, [MarshalAs(UnmanagedType.I1)] bool forwardOnly)
    {
        // forwardOnly is passed straight through with the component's EC instance. A component
        // that is not found leaves all relationships untouched.
        BMECApi api = BMECApi.Instance;
        BMECObject bmecObject = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        if (null != bmecObject)
        {
            api.DeleteAllRelationships(bmecObject.Instance, forwardOnly);
        }
    }
    #endregion Placement methods

    #region Disconnection methods
    #endregion Disconnection methods

    #region Delete methods
    /// <summary>
    /// Reads the singleton's agenda-operation flag, which mdlBMECApi_setInAgendaOperation writes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool mdlBMECApi_getInAgendaOperation()
    {
        return BMECApi.Instance.InAgendaOperation;
    }

    internal static void mdlBMECApi_setInAgendaOperation([MarshalAs(UnmanagedType.I1)] bool inAgendaOperation)
    {
        BMECApi.Instance.InAgendaOperation = inAgendaOperation;
    }

    /// <summary>
    /// Returns the status from DeleteFromModel unchanged. The cache result goes to the API as
    /// found, with no pointer or null check in this wrapper.
    /// </summary>
    internal static unsafe int mdlBMECApi_deleteObjectFromModel(void* pKey)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject bmecComponent = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());

        return api.DeleteFromModel(bmecComponent);
    }
    #endregion Delete methods

    /// <summary>
    /// Sets the same DeferCommits flag that mdlBMECApi_commitsDefered reports.
    /// </summary>
    internal static void mdlBMECApi_deferCommits([MarshalAs(UnmanagedType.I1)] bool deferCommits)
    {
        BMECApi.Instance.DeferCommits = deferCommits;
    }

    internal static void mdlBMECApi_allowPlacedMisalignedFittings([MarshalAs(UnmanagedType.I1)] bool allowPlacedMisalignedFittings)
    {
        BMECApi.Instance.AllowPlacedMisalignedFittings = allowPlacedMisalignedFittings;
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static bool mdlBMECApi_commitsDefered()
    {
        return BMECApi.Instance.DeferCommits;
    }

    /// <summary>
    /// Asks the singleton to commit its deferred change set; the wrapper has no check of the
    /// DeferCommits flag.
    /// </summary>
    internal static void mdlBMECApi_commitDeferedChangeSet()
    {
        BMECApi.Instance.CommitDeferedChangeSet();
    }

    internal static void mdlBMECApi_deferHiliteDatum()
    {
        BMECApi.Instance.DeferHiliteDatum();
    }

    /// <summary>
    /// Uses the currently selected view index and hands the work to the overload that takes an
    /// explicit view.
    /// </summary>
    internal static unsafe void* mdlBMECApi_locateObjectAtPoint(_dPoint3d* pPoint)
    {
        return mdlBMECApi_locateObjectAtPoint(pPoint, mdlWindow_getSelectedViewIndex());
    }

    /// <summary>
    /// Same as the overload above, with a known component also passed along; the view is again the
    /// currently selected one.
    /// </summary>
    internal static unsafe void* mdlBMECApi_locateObjectAtPoint(void* knownComponent, _dPoint3d* pPoint)
    {
        return mdlBMECApi_locateObjectAtPoint(knownComponent, pPoint, mdlWindow_getSelectedViewIndex());
    }

    /// <summary>
    /// Scans around the point in the active model, starting from the known component's element. The
    /// element found is wrapped in a new object key, again for the active model.
    /// </summary>
    internal static unsafe void* mdlBMECApi_scanAtPoint(void* knownComponent, _dPoint3d* pPoint)
    {
        IElementRef* elemRef = mdlBMECObject_getElementRef(knownComponent);
        IElementRef* locElRef = BMECApi.Instance.ScanAtPoint(elemRef, mdlModelRef_getActive(), pPoint);

        return mdlBMECObject_create(locElRef, mdlModelRef_getActive());
    }

    /// <summary>
    /// Replacement runs only when both keys resolve to cached components. The third argument to
    /// ReplaceComponentEx is always 0 from this wrapper.
    /// </summary>
    internal static unsafe void mdlBMECApi_ReplaceComponent( void* targetKey, void* sourceKey )
    {
        BMECApi api = BMECApi.Instance;
        BMECObject sourceComponent = api.ObjectCache.Find( new IntPtr( sourceKey ).ToInt32() );
        BMECObject targetComponent = api.ObjectCache.Find( new IntPtr( targetKey ).ToInt32() );

        if ( targetComponent != null && sourceComponent != null )
            api.ReplaceComponentEx(targetComponent, sourceComponent, 0);
    }

    /// <summary>
    /// Determines if one mechanical component is connected to another
    /// </summary>
    /// <param name="firstKey">An object key of a mechanical component</param>
    /// <param name="secondKey">An object key of a mechanical component</param>
    /// <returns>True if they are connected</returns>
    [return: MarshalAs( UnmanagedType.I1 )]
    internal static unsafe bool mdlBMECApi_areComponentsConnected( void* firstKey, void* secondKey )
    {
        // Stays false unless some port of the first component is found connected to the second.
        bool foundConnectedPort = false;

        // Null keys, and a component compared with itself, return false without any lookup.
        if (IntPtr.Zero != (IntPtr)firstKey && IntPtr.Zero != (IntPtr)secondKey && (IntPtr)firstKey != (IntPtr)secondKey)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject existingComponent = api.ObjectCache.Find(new IntPtr(firstKey).ToInt32());
            if (null != existingComponent)
            {
                List<Port> ports = existingComponent.Ports;
                int index = 0;
                // A component with no ports skips the loop, so the result stays false.
                if (0 < ports.Count)
                {
                    do
                    {
                        // Ports are tried from index 0 upward and the loop stops at the first
                        // connected one. For example, with three ports and a connection only at
                        // index 1, the checks are index 0 (false) and index 1 (true), then the
                        // loop ends.
                        foundConnectedPort = mdlBMECApi_isComponentConnectedToAtPort(firstKey, index, secondKey);

                        if (foundConnectedPort)
                            break;

                        ++index;
                    } while (index < ports.Count);
                }
            }
        }
        return foundConnectedPort;
    }

    /// <summary>
    /// Determines if a component is linearly connected to another, only "in" and "out" ports are taken into consideration.
    /// </summary>
    /// <param name="firstKey">An object key of a mechanical component</param>
    /// <param name="secondKey">An object key of a mechanical component</param>
    /// <returns>True if they are connected linearly</returns>
    [return: MarshalAs(UnmanagedType.I1)] 
    internal static unsafe bool mdlBMECApi_areComponentsLinearlyConnected( void* firstKey, void* secondKey )
    {
        bool foundConnectedPort = false;

        // Null or identical keys return false, as in mdlBMECApi_areComponentsConnected.
        if (IntPtr.Zero != (IntPtr)firstKey && IntPtr.Zero != (IntPtr)secondKey && (IntPtr)firstKey != (IntPtr)secondKey)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject existingComponent = api.ObjectCache.Find(new IntPtr(firstKey).ToInt32());
            if (null != existingComponent)
            {
                if (null != existingComponent.Ports)
                {
                    List<Port> ports = existingComponent.Ports;
                    int portIndex = 0;

                    // Only the first two port indices (0 and 1) of the first component are
                    // checked. A connection made only through index 2 or higher leaves the result
                    // false.
                    while (portIndex < ports.Count && portIndex < 2)
                    {
                        foundConnectedPort = mdlBMECApi_isComponentConnectedToAtPort(firstKey, portIndex, secondKey);

                        if (foundConnectedPort)
                        {
                            break;
                        }
                        ++portIndex;
                    }

                    // A match from the first side is not enough: the second component must also
                    // show the first as connected through one of its own port indices 0 or 1. Both
                    // directions are needed for true.
                    if (foundConnectedPort)
                    {
                        // The flag is reset so that the reverse check alone decides the final
                        // answer.
                        foundConnectedPort = false;
                        int port = 0;
                        if (0 < mdlBMECObject_getPortCount(secondKey))
                        {
                            while (port < 2)
                            {
                                foundConnectedPort = mdlBMECApi_isComponentConnectedToAtPort(secondKey, port, firstKey);

                                if (foundConnectedPort)
                                {
                                    break;
                                }
                                ++port;
                                // The port count of the second component is read again after each
                                // step, so a component with a single port is checked only at index
                                // 0.
                                if (port >= mdlBMECObject_getPortCount(secondKey))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        return foundConnectedPort;
    }

    /// <summary>
    /// Determines if a specific port on a mechanical component is connected to another mechanical component.
    /// </summary>
    /// <param name="thisKey">An object key of a mechanical component</param>
    /// <param name="portIndex">The port index</param>
    /// <param name="otherKey">An object key of a mechanical component</param>
    /// <returns>True if they are connected at the port</returns>
    [return: MarshalAs( UnmanagedType.I1 )]
    internal static unsafe bool mdlBMECApi_isComponentConnectedToAtPort( void* thisKey, int portIndex, void* otherKey )
    {
        // Checks one port (a zero-based index used directly on the Ports list) against another
        // component by comparing element ids.
        bool foundConnectedPort = false;

        if (IntPtr.Zero != (IntPtr)thisKey && IntPtr.Zero != (IntPtr)otherKey)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject existingComponent = api.ObjectCache.Find(new IntPtr(thisKey).ToInt32());
            // The other component's element id is resolved from its key before the first component
            // is looked up. These ids are what get compared, not cache keys.
            ulong otherId = elementRef_getElemID( mdlBMECObject_getElementRef( otherKey ) );
            if (null != existingComponent)
            {
                List<Port> ports = existingComponent.Ports;
                // An index at or above the port count, like a null key or a missing component,
                // gives false.
                if (portIndex < ports.Count)
                {
                    // A port with no connected port instance gives false without any relationship
                    // lookup.
                    IECInstance connectedPort = api.GetConnectedPortInstance(ports[portIndex]);

                    if (null != connectedPort)
                    {
                        // Gathers instances related to the connected port through the network's
                        // component-to-port relationship, so the owning component of the far port
                        // can be identified.
                        ECInstanceList relatedInstances = api.GetAlongWithRelatedInstances(connectedPort, existingComponent.NetworkSysInfo.ComponentToPortRelation, false);
                        // The loop starts at 1, so the list's first entry is never compared.
                        for (int i = 1; i < relatedInstances.Count; i++)
                        {
                            if (null != relatedInstances[i])
                            {
                                IECInstance relatedComponent = relatedInstances[i] as IECInstance;
                                ulong id = elementRef_getElemID(api.GetElementRef(relatedComponent));
                                // Every non-null entry overwrites the flag and the loop does not
                                // break. The value returned is therefore the comparison for the
                                // last non-null entry in the list.
                                foundConnectedPort = (id == otherId) ? true : false;
                            }
                        }
                    }
                }
            }
        }

        return foundConnectedPort;
    }


    /// <summary>
    /// Auto-fits a component at a given data point.
    /// </summary>
    /// <param name="objectKey">An object key of a mechanical component.</param>
    /// <param name="location">Data point.</param>
    /// <param name="viewNum">The view number.</param>
    /// <returns>True if a connecting fitting was found and auto-fitted.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    internal static unsafe bool mdlBMECApi_autoFitComponent(void* objectKey, _dPoint3d* location, int viewNum)
    {
        // A null key returns false. Otherwise the cached component, as found, is passed to
        // AutoFitComponent with the caller's point and view.
        if (IntPtr.Zero != (IntPtr)objectKey)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject component = api.ObjectCache.Find(new IntPtr(objectKey).ToInt32());
            return api.AutoFitComponent(component, location, viewNum);
        }

        return false;
    }

    #region Misc Sync / GetProperty Methods

    internal static unsafe void mdlBMECApi_syncInstance(IElementRef* elementRef, DgnModelRef* modelRef)
    {
        BMECApi.Instance.SyncInstance(elementRef, modelRef);
    }

    /// <summary>
    /// The relationship name is read as a null-terminated UTF-16 string. A key that is not in the
    /// cache passes a null instance instead of failing, and the int strength is cast directly to
    /// StrengthType. The returned list is converted into a native vector of instance pointers for
    /// the caller.
    /// </summary>
    internal static unsafe std.q* mdlBMECApi_getRelatedInstancesByStrength(void* pKey, char* pRelationshipName, int relationshipStrength, [MarshalAs( UnmanagedType.I1 )] bool forward)
    {
        BMECApi api = BMECApi.Instance;
        string relationshipName = Marshal.PtrToStringUni( (IntPtr)pRelationshipName );
        BMECObject bmecComponent = api.ObjectCache.Find( new IntPtr( pKey ).ToInt32() );
        return ECInstanceListToStdVectorIECInstancePointer(
                                api.GetRelatedInstancesByStrength(
                                        null == bmecComponent ? null : bmecComponent.Instance,
                                        relationshipName,
                                        (StrengthType)relationshipStrength,
                                        forward) );
    }

    /// <summary>
    /// Same as the overload above, except that no direction flag is passed to
    /// GetRelatedInstancesByStrength.
    /// </summary>
    internal static unsafe std.q* mdlBMECApi_getRelatedInstancesByStrength(void* pKey, char* pRelationshipName, int relationshipStrength)
    {
        BMECApi api = BMECApi.Instance;
        string relationshipName = Marshal.PtrToStringUni( (IntPtr)pRelationshipName );
        BMECObject bmecComponent = api.ObjectCache.Find( new IntPtr( pKey ).ToInt32() );
        return ECInstanceListToStdVectorIECInstancePointer(
                                api.GetRelatedInstancesByStrength(
                                        null == bmecComponent ? null : bmecComponent.Instance,
                                        relationshipName,
                                        (StrengthType)relationshipStrength) );
    }

    /// <summary>
    /// This wrapper and the four below forward the dynamic view settings pointer to the API and
    /// return its result unchanged.
    /// </summary>
    [return: MarshalAs( UnmanagedType.I1 )]
    internal static unsafe bool mdlBMECApi_isPromotedView( DynamicViewSettings* dvs )
    {
        return BMECApi.Instance.IsPromotedView( dvs );
    }

    internal static unsafe int mdlBMECApi_promoteView( DynamicViewSettings* dvs )
    {
        return BMECApi.Instance.PromoteView( dvs );
    }

    internal static unsafe int mdlBMECApi_demoteView( DynamicViewSettings* dvs )
    {
        return BMECApi.Instance.DemoteView( dvs );
    }

    internal static unsafe int mdlBMECApi_getShowCenterlines( DynamicViewSettings* dvs, bool* showCenterlines )
    {
        return BMECApi.Instance.GetShowCenterlines( dvs, showCenterlines );
    }

    internal static unsafe int mdlBMECApi_setShowCenterlines( DynamicViewSettings* dvs, [ MarshalAs( UnmanagedType.I1 ) ] bool showCenterlines )
    {
        return BMECApi.Instance.SetShowCenterlines( dvs, showCenterlines );
    }
    #endregion Misc Sync / GetProperty Methods

    #region Fastener Placement
    /// <summary>
    /// Adds the cached component to the fastener placement reference set. The lookup result is
    /// passed on without a null check here.
    /// </summary>
    internal static unsafe void mdlBMECApi_addFastenerPlacementRefComponent(void* pKey)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject newRefComp = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        api.FastenerPlacementUtil.AddRefComponent(newRefComp);
    }

    internal static void mdlBMECApi_clearFastenerPlacementRefComponent()
    {
        // Clears the reference components first and then the fastener utility's cache, so neither
        // is left holding state from the previous placement.
        BMECApi api = BMECApi.Instance;
        api.FastenerPlacementUtil.ClearRefComponents();
        api.FastenerPlacementUtil.Cache.Clear();
    }

    internal static void mdlBMECApi_setFastenerPlacementAdjustmentToWafer([MarshalAs(UnmanagedType.I1)]bool waferedAdjustment)
    {
        BMECApi.Instance.FastenerPlacementUtil.WaferedAdjustment = waferedAdjustment;
    }
    #endregion Fastener Placement

    /// <summary>
    /// Sets FittingManager.Disabled, so true turns auto-fitting off and false turns it back on.
    /// </summary>
    internal static void mdlBMECApi_disableAutoFitting([MarshalAs(UnmanagedType.I1)]bool disable)
    {
        BMECApi.Instance.FittingManager.Disabled = disable;
    }

    #region Support managing
    /// <summary>
    /// Copy the pSupport and supports on that support to the pComponent and place it at location.
    /// </summary>
    internal static unsafe void mdlBMECApi_CopyAndPlaceSupport(void* pSupport, void* pComponent, _dPoint3d *location, [MarshalAs(UnmanagedType.I1)]bool bCpySupportsOnSupport)
    {
        // Pointer checks cover only the support key and the location. A null or unknown component
        // key is caught by the cache lookup check below, and then nothing is copied.
        if (IntPtr.Zero != (IntPtr)pSupport && IntPtr.Zero != (IntPtr)location)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject support = api.ObjectCache.Find(new IntPtr(pSupport).ToInt32());
            BMECObject component = api.ObjectCache.Find(new IntPtr(pComponent).ToInt32());
            if (null != support && null != component)
            {
                // The native point is copied field by field into a managed DPoint3d before it is
                // passed to CopyAndPlaceSupport.
                DPoint3d pt = new DPoint3d();
                pt.X = location->x;
                pt.Y = location->y;
                pt.Z = location->z;
                api.CopyAndPlaceSupport(support, component, pt, bCpySupportsOnSupport);
            }
        }
    }
    #endregion Support managing

    #region Component Transformation
    /// <summary>
    /// Translate a Component
    /// </summary>
    internal static unsafe void mdlBMECApi_TranslateComponent(void* pKey, _dPoint3d* location)
    {
        // Both the key and the location must be non-null, and the component must be in the cache,
        // before any translation happens.
        if (IntPtr.Zero != (IntPtr)pKey && IntPtr.Zero != (IntPtr)location)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject component = api.ObjectCache.Find(new IntPtr(pKey).ToInt32());
            if (null != component)
            {
                DPoint3d pt = new DPoint3d();
                pt.X = location->x;
                pt.Y = location->y;
                pt.Z = location->z;
                api.TranslateComponent(component, pt);
            }
        }
    }
    #endregion Component Transformation

    #region Elbowing
    /// <summary>
    /// Returns how many elbow radius types the fitting manager reports.
    /// </summary>
    internal static int mdlBMECApi_getElbowRadiusTypesCount()
    {
        return BMECApi.Instance.FittingManager.GetElbowRadiusTypesCount();
    }

    internal static unsafe int mdlBMECApi_getElbowRadiusTypeAtIndex(char* radType)
    {
        BMECApi api = BMECApi.Instance;
        // The argument is a radius type name, not an index. It is read as a UTF-16 string, and the
        // result is the index FittingManager reports for that name.
        return api.FittingManager.GetElbowRadiusTypeIndex(Marshal.PtrToStringUni((IntPtr)radType));
    }
    #endregion Elbowing

    #region Associations (PlantXplorer)
    /// <summary>
    /// Both pipe keys are looked up and passed on as found, so either may reach
    /// UpdateVariousAssociations as null.
    /// </summary>
    internal static unsafe void mdlBMECApi_UpdateVariousAssociations(void* pipe1, void* pipe2, [MarshalAs(UnmanagedType.I1)]bool bDeleteOrphans)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject pipe1Component = api.ObjectCache.Find(new IntPtr(pipe1).ToInt32());
        BMECObject pipe2Component = api.ObjectCache.Find(new IntPtr(pipe2).ToInt32());
        api.UpdateVariousAssociations(pipe1Component, pipe2Component, bDeleteOrphans);
    }

    internal static unsafe void mdlBMECApi_CopyISOSheetAssociation(void* compSrc, void* compNew)
    {
        BMECApi api = BMECApi.Instance;
        BMECObject srcComponent = api.ObjectCache.Find(new IntPtr(compSrc).ToInt32());
        BMECObject dstComponent = api.ObjectCache.Find(new IntPtr(compNew).ToInt32());
        // Nothing is copied unless both the source and the new component are in the cache.
        if (null == srcComponent || null == dstComponent)
            return;
        // A source with no related ISO sheet leaves the new component without an association.
        IECInstance iso = api.GetRelatedISOSheet(srcComponent.Instance);
        if (null != iso)
        {
            api.AssociateComponentWithISOSheet(dstComponent.Instance, iso);
        }
    }
    #endregion Associations (PlantXplorer)

    #region BMECPrimitives
    /// <summary>
    /// Classifies two ports as Identical (same kind and same size), EqualType (same kind, different
    /// size) or Unequal (different kinds, or a kind not handled here).
    /// </summary>
    internal static PortCompare ComparePorts(Port port1, Port port2)
    {
        PortCompare result = PortCompare.PORTCOMPARE_Unequal;
        RoundGasPort roundPort1 = port1 as RoundGasPort;
        RoundGasPort roundPort2 = port2 as RoundGasPort;
        TrayPort trayPort1 = port1 as TrayPort;
        TrayPort trayPort2 = port2 as TrayPort;
        NonRoundGasPort nonRoundPort1 = port1 as NonRoundGasPort;
        NonRoundGasPort nonRoundPort2 = port2 as NonRoundGasPort;

        // The fluid-port test runs first, so a pair that are both FluidPort is judged by
        // NOMINAL_DIAMETER even if it also matches one of the later casts.
        if (port1 is FluidPort && port2 is FluidPort)
        {
            // Sizes are compared with exact double equality, with no tolerance. Diameters of 100.0
            // and 100.0000001 give EqualType, not Identical.
            result = port1.Instance["NOMINAL_DIAMETER"].DoubleValue == port2.Instance["NOMINAL_DIAMETER"].DoubleValue
                ? PortCompare.PORTCOMPARE_Identical : PortCompare.PORTCOMPARE_EqualType;
        }
        else if (null != roundPort1 && null != roundPort2)
        {
            result = roundPort1.Diameter == roundPort2.Diameter
                ? PortCompare.PORTCOMPARE_Identical : PortCompare.PORTCOMPARE_EqualType;
        }
        else if (null != trayPort1 && null != trayPort2)
        {
            // Tray ports, and likewise the non-round gas ports below, are Identical only when both
            // width and height match. For example, 300x100 against 300x150 gives EqualType.
            result = (trayPort1.Width == trayPort2.Width && trayPort1.Height == trayPort2.Height)
                ? PortCompare.PORTCOMPARE_Identical : PortCompare.PORTCOMPARE_EqualType;
        }
        else if (null != nonRoundPort1 && null != nonRoundPort2)
        {
            result = (nonRoundPort1.Width == nonRoundPort2.Width && nonRoundPort1.Height == nonRoundPort2.Height)
                ? PortCompare.PORTCOMPARE_Identical : PortCompare.PORTCOMPARE_EqualType;
        }

        return result;
    }

    /// <summary>
    /// Rounds halves upward by adding 0.5 before the floor. With one decimal, 1.25 becomes
    /// floor(12.5 + 0.5) / 10 = 1.3, and -1.25 becomes floor(-12.5 + 0.5) / 10 = -1.2.
    /// </summary>
    internal static double RoundToDecimals(double inputVal, int numOfDecimals)
    {
        // A negative numOfDecimals rounds to tens, hundreds and so on. With -1, 1234 becomes
        // floor(123.4 + 0.5) / 0.1 = 1230.
        double factor = Math.Pow(10.0, numOfDecimals);
        return Math.Floor(factor * inputVal + 0.5) / factor;
    }

    /// <summary>
    /// Rounds components 0, 1 and 2 of the vector in place, each with RoundToDecimals.
    /// </summary>
    internal static unsafe void RoundVectorComponents(_dPoint3d* vec, int numOfDecimals)
    {
        mdlVec_setComponent(vec, RoundToDecimals(mdlVec_getComponent(vec, 0), numOfDecimals), 0);
        mdlVec_setComponent(vec, RoundToDecimals(mdlVec_getComponent(vec, 1), numOfDecimals), 1);
        mdlVec_setComponent(vec, RoundToDecimals(mdlVec_getComponent(vec, 2), numOfDecimals), 2);
    }

    /// <summary>
    /// Returns null both for a null key and for a key that is not in the cache, so callers need
    /// only one null check.
    /// </summary>
    internal static unsafe BMECObject GetObjectFromKey(void* pKey)
    {
        BMECObject bmecObject = null;
        if (IntPtr.Zero != (IntPtr)pKey)
        {
            bmecObject = BMECApi.Instance.ObjectCache.Find(new IntPtr(pKey).ToInt32());
        }
        return bmecObject;
    }

    internal static unsafe int mdlBMECObject_getConnectedComponents(ElemHandle* eh, ElementAgenda* agenda)
    {
        // A temporary key is built from the handle's element ref and model ref, so the handle can
        // be resolved through the object cache.
        void* pKey = mdlBMECObject_create(GetElementRefFromHandle(eh), GetModelRefFromHandle(eh));
        if (pKey == null)
        {
            // When no key can be created, the code 32768 is returned and the agenda is not
            // touched; the same code is used when the key does not resolve.
            return 32768;
        }

        BMECObject bmecObject = GetObjectFromKey(pKey);
        if (null == bmecObject)
        {
            return 32768;
        }

        // Otherwise the component fills the agenda and its status is returned.
        return bmecObject.GetConnectedComponents(agenda);
    }

    /// <summary>
    /// Writes the caller's transform to the component; an unknown key makes this a no-op, like the
    /// setup and get-transform wrappers below.
    /// </summary>
    internal static unsafe void mdlBMECObject_setTransform(void* pKey, transform* pTMatrix)
    {
        BMECObject bmecObject = GetObjectFromKey(pKey);
        if (null != bmecObject)
        {
            bmecObject.SetTransform(pTMatrix);
        }
    }

    internal static unsafe void mdlBMECObject_componentScriptSetup(void* pKey)
    {
        BMECObject bmecObject = GetObjectFromKey(pKey);
        if (null != bmecObject)
        {
            bmecObject.Component.Setup();
        }
    }

    internal static unsafe void mdlBMECObject_getTransform(void* pKey, transform* pTMatrix)
    {
        BMECObject bmecObject = GetObjectFromKey(pKey);
        if (null != bmecObject)
        {
            bmecObject.GetTransform(pTMatrix);
        }
    }

    /// <summary>
    /// Sets the value only when the component is found and the property name pointer is non-null.
    /// The name is read as a null-terminated UTF-16 string.
    /// </summary>
    internal static unsafe void mdlBMECObject_setPropertyValue(void* pKey, char* pProperty, double value)
    {
        BMECObject bmecObject = GetObjectFromKey(pKey);
        if (null != bmecObject && IntPtr.Zero != (IntPtr)pProperty)
        {
            string propertyName = Marshal.PtrToStringUni((IntPtr)pProperty);
            bmecObject.SetDoubleValue(propertyName, value);
        }
    }

    [return: MarshalAs(UnmanagedType.I1)]
    internal static unsafe bool mdlBMECObject_isParametric(void* pKey)
    {
        BMECObject bmecObject = GetObjectFromKey(pKey);
        // Defaults to true, so a missing component, a missing instance, or an UPDATE_GRAPHICS
        // property that is absent or null all count as parametric.
        bool isParametric = true;
        if (null != bmecObject && null != bmecObject.Instance)
        {
            IECPropertyValue propertyValue = bmecObject.Instance.GetPropertyValue("UPDATE_GRAPHICS");
            if (null != propertyValue && !propertyValue.IsNull)
            {
                // Only a stored UPDATE_GRAPHICS value of false makes the component non-parametric.
                // The native value is cast to bool directly.
                isParametric = (bool)propertyValue.NativeValue;
            }
        }
        return isParametric;
    }
    #endregion BMECPrimitives
}
