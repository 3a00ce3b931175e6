/*
 * Extends BMECApi with operations on the relationships between mechanical components, ports,
 * joints, seals, fasteners, supports, notes and ISO sheets. It also covers selection-event
 * forwarding and auto-fitting setup. Most methods walk relationship instances by class name,
 * starting from an instance refreshed through FindAllInformationOnInstance. Edits are collected in
 * ChangeSet objects and committed through BMPersistenceService on this.Connection. Port-joining
 * code first removes existing joints and then commits a new JOINT with one port relationship per
 * side. AutoFit and SelectSetChanged drive state held on the instance: _fastenerPlacementUtil,
 * _fittingManager and _eventManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.MicroStation;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;

using Bentley.Ustn;
using Bentley.Ustn.Element;

using Bentley.Geometry;
using Bentley.Plant.Utilities;

using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECApi : IDisposable
    {
        #region Component Support

        /// <summary>
        /// Puts each seal or fastener on the component's joints onto the same ISO sheet as the
        /// component. With bVerifyExistingRels, a seal's link to a third sheet is removed and
        /// replaced, with a warning. All removals are committed before all additions.
        /// </summary>
        public void UpdateComponentJointsForISO(IECInstance instance, [MarshalAs(UnmanagedType.U1)] bool bVerifyExistingRels)
        {
            IECRelationshipInstance sheetDeviceRel = null;

            // Any non-empty value other than "0" turns the whole method off, so "1" or "true"
            // skips it.
            var name = BMECInstanceManager.FindConfigVariableName(@"DISABLE_AUTO_FIX_FOR_ISO");
            if (!string.IsNullOrEmpty(name) && name != "0")
            {
                return;
            }

            // The refreshed instance replaces the argument, so the relationships read below come
            // from it.
            instance = FindAllInformationOnInstance(instance);
            // Only the first ISO_SHEET_HAS_DEVICE relationship is used; its Source is the sheet
            // that seals and fasteners will be linked to.
            foreach (IECRelationshipInstance rel in instance.GetRelationshipInstances())
            {
                if (InstanceDefinedAsClass(rel, "ISO_SHEET_HAS_DEVICE", true))
                {
                    sheetDeviceRel = rel;
                    break;
                }
            }
            // Only an instance that is related to an ISO sheet is processed.
            if (null == sheetDeviceRel)
            {
                return;
            }
            // The sheet and the relationship class are kept apart from sheetDeviceRel, because
            // that variable is reused below for each new relationship.
            IECInstance sheetInstance = sheetDeviceRel.Source;
            IECRelationshipClass sheetDeviceClass = sheetDeviceRel.ClassDefinition as IECRelationshipClass;

            string ordDrawing, newDrawing;

            // One set collects deletions and the other collects additions, so stale sheet links
            // are committed before the new links.
            using (ChangeSet removeRelChangeSet = new ChangeSet(), addRelChangeSet = new ChangeSet())
            {
                try
                {
                    // Each item here is a joint. It is refreshed and then searched for its seal
                    // and fastener relationships.
                    foreach (IECInstance jt in GetAllJointInstances(instance))
                    {
                        IECInstance comp2 = null, comp;

                        comp = jt;
                        IECInstance component = FindAllInformationOnInstance(comp);
                        // The other component on the joint is looked up only when verifying. A
                        // null result later means existing sheet links are left alone.
                        if (true == bVerifyExistingRels)
                        {
                            comp2 = FindOtherComponent(component, instance);
                        }

                        // Only JOINT_HAS_SEAL and JOINT_HAS_FASTENER relationships are handled;
                        // rel.Target is the seal or fastener.
                        foreach (IECRelationshipInstance rel in component.GetRelationshipInstances())
                        {
                            if ((false == InstanceDefinedAsClass(rel, "JOINT_HAS_SEAL", true)) && (false == InstanceDefinedAsClass(rel, "JOINT_HAS_FASTENER", true)))
                            {
                                continue;
                            }

                            bool bFallThru = false;

                            // Scans the seal or fastener's own sheet links. If it has none,
                            // bFallThru stays false and a new link to sheetInstance is queued.
                            foreach (IECRelationshipInstance rel1 in FindAllInformationOnInstance(rel.Target).GetRelationshipInstances())
                            {
                                if (false == InstanceDefinedAsClass(rel1, "ISO_SHEET_HAS_DEVICE", true))
                                {
                                    continue;
                                }
                                // When not verifying, or with no other component, any existing
                                // sheet link on the seal is kept and nothing is added.
                                if (false == bVerifyExistingRels || null == comp2)
                                {
                                    bFallThru = true;
                                    break;
                                }

                                // Finds the first sheet that the other component is on, if any.
                                IECInstance comp2Sheet = null;
                                comp2 = FindAllInformationOnInstance(comp2);
                                foreach (IECRelationshipInstance rel2 in comp2.GetRelationshipInstances())
                                {
                                    if (false == InstanceDefinedAsClass(rel2, "ISO_SHEET_HAS_DEVICE", true))
                                    {
                                        continue;
                                    }
                                    comp2Sheet = rel2.Source;
                                    break;
                                }
                                // The existing link is kept if the other component has no sheet,
                                // or if the seal is already on that component's sheet or this one.
                                // Example: seal on S1, other component on S2, this component on
                                // S3: none match, so the S1 link is removed and an S3 link is
                                // added.
                                if (null == comp2Sheet ||
                                    rel1.Source.InstanceId == comp2Sheet.InstanceId ||
                                    rel1.Source.InstanceId == sheetInstance.InstanceId)
                                {
                                    bFallThru = true;
                                    break;
                                }

                                // The loop goes on after a removal, so a seal linked to several
                                // foreign sheets can have several links queued. A later match
                                // still sets bFallThru and stops the new link.
                                removeRelChangeSet.Add(rel1, ChangeSetElementState.Deleted);

                                // These ISO_DRAWING values are read only for the warning message.
                                ordDrawing = ((IECValueContainer)rel1.Source).FindPropertyValue("ISO_DRAWING", false, false, false).StringValue;
                                newDrawing = ((IECValueContainer)sheetInstance).FindPropertyValue("ISO_DRAWING", false, false, false).StringValue;

                                // The message arguments are the other component's id, the old
                                // drawing and the new drawing, in that order.
                                SendToMessageCenter(MessageCenterAction.Message_Warning,
                                                    string.Format(GetLocalizedString("ISO_Invalid_Association"),
                                                                  comp2.InstanceId, ordDrawing, newDrawing));
                            }

                            // When bFallThru is set the seal keeps its current sheet and no new
                            // relationship is created for it.
                            if (bFallThru)
                            {
                                continue;
                            }

                            // A fresh relationship of the same class as the component's own sheet
                            // link, from sheetInstance to the seal or fastener.
                            sheetDeviceRel = ((IECClass)sheetDeviceClass).CreateInstance() as IECRelationshipInstance;
                            sheetDeviceRel.Source = sheetInstance;
                            sheetDeviceRel.Target = rel.Target;
                            addRelChangeSet.Add(sheetDeviceRel, ChangeSetElementState.New);
                        }
                    }
                    // Empty sets are not committed, so a component whose seals need no change
                    // causes no persistence call.
                    if (removeRelChangeSet.Count > 0)
                    {
                        BMPersistenceService.CommitChangeSet(this.Connection, removeRelChangeSet);
                    }
                    if (addRelChangeSet.Count > 0)
                    {
                        BMPersistenceService.CommitChangeSet(this.Connection, addRelChangeSet);
                    }
                }
                catch (Exception ex)
                {
                    // The error is reported and then rethrown. The using block still disposes both
                    // change sets, so nothing queued after the failure is committed here.
                    SendToMessageCenter(MessageCenterAction.Message_Error, ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the device on the far side of a joint: the first DEVICE_HAS_PORT source found
        /// through a PORT_HAS_JOINT port that is not comp1. The joint's relationships are read as
        /// passed, with no refresh, and the result is null if every port belongs to comp1.
        /// </summary>
        public IECInstance FindOtherComponent(IECInstance joint, IECInstance comp1)
        {
            IECInstance instanceRef = null;
            foreach (IECRelationshipInstance portRel in joint.GetRelationshipInstances())
            {
                IECInstance portSource;

                if (false == InstanceDefinedAsClass(portRel, "PORT_HAS_JOINT", true))
                {
                    continue;
                }
                portSource = FindAllInformationOnInstance(portRel.Source);
                foreach (IECRelationshipInstance rel2 in portSource.GetRelationshipInstances())
                {
                    if (false == InstanceDefinedAsClass(rel2, "DEVICE_HAS_PORT", true))
                    {
                        continue;
                    }

                    // Only the first DEVICE_HAS_PORT relationship of each port is considered. If
                    // it is comp1 the search moves to the joint's next port.
                    if (rel2.Source.InstanceId != comp1.InstanceId)
                    {
                        instanceRef = rel2.Source;
                    }
                    break;
                }
                if (null != instanceRef)
                {
                    break;
                }
            }
            return instanceRef;
        }
        /// <summary>
        /// Collects the devices owning the joint's ports, in relationship order, stopping at two. A
        /// null joint gives an empty list, and no duplicate check is made, so a joint whose ports
        /// share a device lists it twice.
        /// </summary>
        public ECInstanceList FindJointComponents(IECInstance joint)
        {
            ECInstanceList list = new ECInstanceList();
            if (null == joint)
            {
                return list;
            }
            joint = FindAllInformationOnInstance(joint);
            foreach (IECRelationshipInstance rel in joint.GetRelationshipInstances())
            {
                // This test matches the relationship class name exactly, unlike the
                // InstanceDefinedAsClass checks used elsewhere.
                if (((IECNamed)(rel.ClassDefinition)).Name != "PORT_HAS_JOINT")
                {
                    continue;
                }
                IECInstance source = FindAllInformationOnInstance(rel.Source);
                foreach (IECRelationshipInstance rel1 in source.GetRelationshipInstances())
                {
                    if (false == InstanceDefinedAsClass(rel1, "DEVICE_HAS_PORT", true))
                    {
                        continue;
                    }
                    list.Add(rel1.Source);
                    break;
                }
                // A joint links two ports, so the scan stops once two owners are found.
                if (2 == list.Count)
                {
                    break;
                }
            }

            return list;
        }

        #endregion

        #region Support
        /// <summary>
        /// Moves a support from one pipe to another; both instances must be PIPE classes or nothing
        /// happens. The old DEVICE_HAS_SUPPORT is deleted and committed first, then a new one from
        /// pipeTo is committed. The new link is created even when no old link was found.
        /// </summary>
        public void MoveSupportFromPipeToPipe(BMECObject pipeFrom, BMECObject pipeTo, IECInstance support)
        {
            if (InstanceDefinedAsClass(pipeFrom.Instance, "PIPE", true) && (InstanceDefinedAsClass(pipeTo.Instance, "PIPE", true)))
            {
                using (ChangeSet changeSet = new ChangeSet())
                {
                    // Only the first DEVICE_HAS_SUPPORT that runs from pipeFrom to this support is
                    // deleted.
                    foreach (IECRelationshipInstance rel in pipeFrom.Instance.GetRelationshipInstances())
                    {
                        if (rel.ClassDefinition.Name.Equals("DEVICE_HAS_SUPPORT"))
                        {
                            if (rel.Target.InstanceId == support.InstanceId && rel.Source.InstanceId == pipeFrom.Instance.InstanceId)
                            {
                                changeSet.Add(rel, ChangeSetElementState.Deleted);
                                break;
                            }
                        }
                    }
                    if (changeSet.Count > 0 && changeSet.HasChanges)
                    {
                        BMPersistenceService.CommitChangeSet(this.Connection, changeSet);
                    }
                    // The same change set is cleared and reused, so the deletion is not committed
                    // a second time with the new relationship.
                    changeSet.Clear();
                    var newRel = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance("DEVICE_HAS_SUPPORT");
                    newRel.Source = pipeTo.Instance;
                    newRel.Target = support;

                    changeSet.Add(newRel, ChangeSetElementState.New);
                    BMPersistenceService.CommitChangeSet(this.Connection, changeSet);
                }
            }
        }

        /// <summary>
        /// Same two-commit pattern as MoveSupportFromPipeToPipe, applied to the
        /// PIPING_COMPONENT_HAS_NOTE relationship between a pipe and a note.
        /// </summary>
        public void MoveNoteFromPipeToPipe(BMECObject pipeFrom, BMECObject pipeTo, IECInstance note)
        {
            if (InstanceDefinedAsClass(pipeFrom.Instance, "PIPE", true) && (InstanceDefinedAsClass(pipeTo.Instance, "PIPE", true)))
            {
                using (ChangeSet changeSet = new ChangeSet())
                {
                    foreach (IECRelationshipInstance rel in pipeFrom.Instance.GetRelationshipInstances())
                    {
                        if (rel.ClassDefinition.Name.Equals("PIPING_COMPONENT_HAS_NOTE"))
                        {
                            if (rel.Target.InstanceId == note.InstanceId && rel.Source.InstanceId == pipeFrom.Instance.InstanceId)
                            {
                                changeSet.Add(rel, ChangeSetElementState.Deleted);
                                break;
                            }
                        }
                    }
                    if (changeSet.Count > 0 && changeSet.HasChanges)
                    {
                        BMPersistenceService.CommitChangeSet(this.Connection, changeSet);
                    }
                    // Cleared so that only the new note relationship goes into the second commit.
                    changeSet.Clear();
                    var newRel = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance("PIPING_COMPONENT_HAS_NOTE");
                    newRel.Source = pipeTo.Instance;
                    newRel.Target = note;

                    changeSet.Add(newRel, ChangeSetElementState.New);
                    BMPersistenceService.CommitChangeSet(this.Connection, changeSet);
                }
            }
        }
        #endregion Support

        #region Fastener Support

        /// <summary>
        /// Each call replaces the cache with a new empty table, dropping any earlier entries.
        /// </summary>
        public void InitializeFastenerCache()
        {
            _fastenerCache = new Hashtable();
        }
        /// <summary>
        /// Sets the field to null, so it stays unset until InitializeFastenerCache is called again.
        /// </summary>
        public void ClearFastenerCache()
        {
            _fastenerCache = null;
        }

        #endregion

        #region Miscellaneous Support

        /// <summary>
        /// this method is for selectSetChanged event
        /// </summary>
        unsafe public void SelectSetChanged(AddIn.SelectionChangedEventArgs.ActionKind action, IElementRef *elementRef, DgnModelRef *modelRef)
        {
            // Nothing is translated or raised when no handler is attached to the event.
            if (null != _eventManager.SelectSetChangedEvent)
            {
                SelectionSetAction setAction;

                switch(action)
                {
                    case AddIn.SelectionChangedEventArgs.ActionKind.SelectionSetAdded:
                        setAction = SelectionSetAction.Add;
                        break;
                    case AddIn.SelectionChangedEventArgs.ActionKind.SelectionSetEmpty:
                        setAction = SelectionSetAction.Empty;
                        break;
                    case AddIn.SelectionChangedEventArgs.ActionKind.SelectionSetRemove:
                        setAction = SelectionSetAction.Remove;
                        break;
                    case AddIn.SelectionChangedEventArgs.ActionKind.SelectionSetChanged:
                        setAction = SelectionSetAction.Changed;
                        break;
                    case AddIn.SelectionChangedEventArgs.ActionKind.SelectionSetChanging:
                        setAction = SelectionSetAction.Changing;
                        break;
                    // Any action kind other than the five mapped above raises no event.
                    default:
                        // return if action is not one of the supported. 
                        return;

                }
                // The element and model pointers are handed to the event arguments as received.
                _eventManager.SelectSetChangedEvent(this, new SelectSetChangedEventArgs(setAction, elementRef, modelRef));

            }
            
        }

        #endregion

        #region AutoFitting
        /// <summary>
        /// Prepares the active context from the first component and then asks the fitting manager
        /// to build a fitting at location. It needs at least two components with a non-null first
        /// one, and returns true only when CreateFitting returns 0.
        /// </summary>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        unsafe public bool AutoFit(List<BMECObject> componentList, _dPoint3d* location)
        {
            if (2 <= componentList.Count && null != componentList[0])
            {
                bool isNozzle = Instance.InstanceDefinedAsClass(componentList[0].Instance, "NOZZLE", true);
                // If the component is NOZZLE, NetworkSegment could be null.
                if (null == componentList[0].NetworkSystem || null == componentList[0].NetworkSegment)
                {
                    // A non-nozzle source with no pipeline or segment stops the fit with an error
                    // message before any active settings change.
                    if(!isNozzle)
                    {
                        SendToMessageCenter(MessageCenterAction.Message_Error, GetLocalizedString("ActivePipelineOrSegmentOfSourceComponentsNotSetAutoFittingAborted"));
                        return false;
                    }
                }

                // The discipline, active pipeline and active segment all come from the first
                // component. For a nozzle the pipeline or segment may be null here.
                var discipline = componentList[0].Discipline;
                ChangeDiscipline(discipline);

                SetActivePipeline(componentList[0].NetworkSystem);
                SetActiveSegment(componentList[0].NetworkSegment);
                
                // Reference components and cache entries from an earlier placement are cleared so
                // they cannot affect this fit.
                _fastenerPlacementUtil.ClearRefComponents();
                _fastenerPlacementUtil.Cache.Clear();

                //By default fastener is placed following the "pivot mode", if it is set to 1, do not apply the pivot node logic 
                string disablePivotForAutoFit = BMECInstanceManager.FindConfigVariableName("OPM_AUTOFIT_DISABLE_PIVOT_SWAP");
                
                // Pivot logic stays on unless the variable is "1" or "true" in any case. For
                // example, "0", "yes" or an unset variable keep it on.
                if((String.IsNullOrEmpty(disablePivotForAutoFit)) || (!disablePivotForAutoFit.Equals("1") && !(String.Compare(disablePivotForAutoFit, "true", StringComparison.CurrentCultureIgnoreCase) == 0)))
                {
                    // With pivot logic on, a pipe followed by a non-pipe makes the second
                    // component the reference. In every other case the first one is used.
                    if (BMdElementType.Pipe == componentList[0].ElementType && 
                        BMdElementType.Pipe != componentList[1].ElementType)
                    {
                        _fastenerPlacementUtil.AddRefComponent(componentList[1]);
                    }
                    else
                    {
                        _fastenerPlacementUtil.AddRefComponent(componentList[0]);
                    }                
                }
                else 
                {
                    _fastenerPlacementUtil.AddRefComponent(componentList[0]);
                }                

                // Set on every call, after the reference component is chosen.
                _fastenerPlacementUtil.WaferedAdjustment = true; 
                
                AutoFittingManager fittingManager = _fittingManager;
                // CreateFitting's integer status is turned into a bool: 0 gives true and any other
                // value gives false.
                return 0 == fittingManager.CreateFitting(componentList, location);
            }
            return false;
        }
        #endregion

        #region Ports
        /// <summary>
        /// Calls the two-argument overload with false.
        /// </summary>
        public void ConnectPorts(BMECObject @object)
        {
            ConnectPorts(@object, false);
        }

        /// <summary>
        /// Joins two ports unless each already names the other in ConnectedTo. False is returned
        /// both for a null port and for an existing connection, so false does not always mean
        /// failure.
        /// </summary>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool ConnectPorts(Port source, Port target)
        {
            if (null != source && null != target)
            {
                string guid1 = source.ConnectedTo;
                string guid2 = target.ConnectedTo;

                // No change needed, already connected.
                if (guid1 == target.Instance.InstanceId &&
                    guid2 == source.Instance.InstanceId)
                {
                    return false;
                }

                return ConnectPortInstances(source.Instance, target.Instance);
            }
            return false;
        }
        /// <summary>
        /// Replaces any joints on the two ports with one new JOINT whose TYPE comes from the pair's
        /// END_PREPARATION values. Returns true only after that joint and its two port
        /// relationships are committed.
        /// </summary>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool ConnectPortInstances(IECInstance source, IECInstance target)
        {
            string targetClassName = null;
            Hashtable hashGasket = null;

            if (null != source && null != target)
            {
                // A port cannot be joined to itself, so this returns before any joint is deleted.
                if (source.InstanceId == target.InstanceId)
                {
                    return false;
                }

                //get rid of exsisting joints
                DeleteJoint(source);
                DeleteJoint(target);

                // From here on, both ports have already lost their joints, so any later false
                // return leaves them unjoined.
                IECPropertyValue connectorA = source.GetPropertyValue("END_PREPARATION");
                IECPropertyValue connectorB = target.GetPropertyValue("END_PREPARATION");
                if (null != connectorA && null != connectorB)
                {
                    hashGasket = new Hashtable();
                    targetClassName = "";
                    // A false result is tolerated when targetClassName was still set. Only an
                    // empty class name rejects the pair.
                    if (false == JointValidation.GetJointClassName(connectorA.StringValue, connectorB.StringValue, ref hashGasket, ref targetClassName, true))
                    {
                        if ("" == targetClassName) // invalid connection
                        {
                            return false;
                        }
                    }

                    // The joint's TYPE holds the class name chosen by JointValidation.
                    IECInstance joint = BMECInstanceManager.Instance.CreateECInstance("JOINT");
                    joint["TYPE"].StringValue = targetClassName;

                    joint.InstanceId = "mechanical";

                    using (ChangeSet changeSet = new ChangeSet())
                    {
                        // Port GUIDs are copied only when the joint class has PORT1_GUID;
                        // PORT2_GUID is then assumed to exist as well.
                        IECPropertyValue value = joint.FindPropertyValue("PORT1_GUID", true, false, false);
                        if (null != value)
                        {
                            value.StringValue = source["GUID"].StringValue;
                            value = joint.FindPropertyValue("PORT2_GUID", true, false, false);
                            value.StringValue = target["GUID"].StringValue;
                        }

                        // The joint and both port relationships share one change set, so they are
                        // committed together.
                        changeSet.Add(joint, ChangeSetElementState.New);

                        // Portions from createPortIsConnectedToJointRelationship
                        Module1.createPortIsConnectedToJointRelationship(changeSet, source, joint);
                        Module1.createPortIsConnectedToJointRelationship(changeSet, target, joint);

                        BMPersistenceService.CommitChangeSet(Connection, changeSet);
                    } // changeSet

                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Uses object1's SPECIFICATION and passes the caller's dialog flag to the five-argument
        /// overload.
        /// </summary>
        public void CreateJointForCompatiblePorts(IECInstance object1, IECInstance object2, DPoint3d point, [MarshalAs(UnmanagedType.U1)] bool bShowSpecDialog)
        {
            string specification = ((IECValueContainer)object1)["SPECIFICATION"].StringValue;
            CreateJointForCompatiblePorts(object1, object2, point, specification, bShowSpecDialog);
        }
        /// <summary>
        /// Same as the previous overload but never shows the specification dialog.
        /// </summary>
        public void CreateJointForCompatiblePorts(IECInstance object1, IECInstance object2, DPoint3d point)
        {
            string specification = ((IECValueContainer)object1)["SPECIFICATION"].StringValue;
            CreateJointForCompatiblePorts(object1, object2, point, specification, false);
        }

       
        /// <summary>
        /// Returns the first port connected to one of the takeoff's own ports whose
        /// PORT_SEQUENCE_NUMBER is above 2, or null.
        /// </summary>
        public IECInstance FindConnectedBranchPort(IECInstance takeOffInstance)
        {
            IECInstance portInstance;
            IECInstance foundPortInstance = null;

            // The component-to-port relationship name comes from the takeoff's network system
            // information, not a fixed class name.
            NetworkSystemInfo info = new NetworkSystemInfo(takeOffInstance);
            string branchPortClass = "PORT";

            var takeOffRelArgs = new RelatedInstanceArgs(takeOffInstance, branchPortClass, 
                                            info.ComponentToPortRelation, RelatedInstanceDirection.Forward);

            List<IECInstance> takeOffBranchPorts = FindRelatedInstances(takeOffRelArgs);

            foreach (IECInstance ecInstance in takeOffBranchPorts)
            {
                portInstance = FindConnectedPort(ecInstance);
                if (null != portInstance)
                {
                    IECPropertyValue sequenceNumber = portInstance.GetPropertyValue("PORT_SEQUENCE_NUMBER");
                    // Ports numbered 1 and 2 are skipped. With connected ports numbered 1, 2 and
                    // 3, the one numbered 3 is returned, and a port with no sequence number is
                    // ignored.
                    if (null != sequenceNumber && sequenceNumber.IntValue > 2)
                    {
                        foundPortInstance = portInstance;
                    }
                }

                //break out if we have found one
                if (null != foundPortInstance)
                {
                    break;
                }
            }
            takeOffBranchPorts.Clear();

            return foundPortInstance;
        }
        /// <summary>
        /// Finds the port on the other side of a joint: port to joint forward over PORT_HAS_JOINT,
        /// then joint back to its ports. The first port whose id differs from the input is
        /// returned; null input or no joint gives null.
        /// </summary>
        public IECInstance FindConnectedPort(IECInstance instance)
        {
            IECInstance connectedPort = null;

            if (null == instance)
            {
                return null;
            }

            // Get Joint relationship  from a port.
            var jointRel = new RelatedInstanceArgs(instance, "JOINT", "PORT_HAS_JOINT", RelatedInstanceDirection.Forward);
            List<IECInstance> jointList = FindRelatedInstances(jointRel);
            foreach (IECInstance ecInstance in jointList)
            {
                // The same relationship is followed backward to reach every port on this joint,
                // including the input port, which is skipped by id.
                var portRel = new RelatedInstanceArgs(ecInstance, "PORT", "PORT_HAS_JOINT", RelatedInstanceDirection.Backward);
                foreach (IECInstance portInstance in FindRelatedInstances(portRel))
                {
                    if (portInstance.InstanceId != instance.InstanceId)
                    {
                        connectedPort = portInstance;
                        break;
                    }
                }
                if (null != connectedPort)
                {
                    break;
                }
            }
            return connectedPort;
        }
        /// <summary>
        /// Finds the other port through GetAllRelatedInstance, in two steps. No class names are
        /// checked, so every related instance other than the port counts as a possible joint.
        /// </summary>
        public IECInstance GetConnectedPortInstance(IECInstance portInstance)
        {
            // Look for the joint connected two ports
            var allInstances = GetAllRelatedInstance(portInstance);
            foreach (IECInstance jointInstance in allInstances)
            {
                if (jointInstance.InstanceId != portInstance.InstanceId)
                {
                    // Look for the other port connected by the joint
                    var otherPorts = GetAllRelatedInstance(jointInstance, false);
                    // The first instance that is neither the joint nor the starting port is
                    // returned at once.
                    foreach (IECInstance otherPort in otherPorts)
                    {
                        if (otherPort.InstanceId != jointInstance.InstanceId &&
                            otherPort.InstanceId != portInstance.InstanceId)
                        {
                            return otherPort;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Delegates using the port's instance; a null port is not handled here.
        /// </summary>
        public IECInstance GetConnectedPortInstance(Port port)
        {
            return GetConnectedPortInstance(port.Instance);
        }
        /// <summary>
        /// Builds Port objects for an instance by resolving its element and model references and
        /// wrapping them in a BMECObject. A null instance gives an empty list.
        /// </summary>
        unsafe public List<Port> GetPorts(IECInstance instance)
        {
            List<Port> ports = new List<Port>();
            IElementRef *inElementRef;
            DgnModelRef *inModelRef;
            string ModelRefName = null;

            inElementRef = (IElementRef*)(IntPtr.Zero);
            inModelRef = (DgnModelRef*)(IntPtr.Zero);

            if (null == instance)
            {
                return ports;
            }

            // Fills the element and model pointers that locate the instance's element, replacing
            // the zero values set above.
            Instance.GetElementRefInfo(out inModelRef, out inElementRef, out ModelRefName, instance);

            var elem = new EditElemHandle(inElementRef, inModelRef);
            BMECObject bmeObject = new BMECObject(&elem);
            // Ports are taken by index, so the list keeps the BMECObject's port order.
            for (int i = 0; i < bmeObject.Ports.Count; ++i)
            {
                Port port = bmeObject.GetNthPort(i);
                ports.Add(port);
            }

            return ports;
               
        }

        #endregion

    }
}
