/*
 * Manages relationships between component instances stored in a repository. It attaches fasteners,
 * seals and operators to joints and valves, removes joints and relationships, links components to
 * a pipeline through a new segment, and associates components with ISO sheets. It also refreshes,
 * replaces and selects the elements that draw the components, and resolves end preparation scripts
 * for ports. Most writes follow one pattern: build a ChangeSet, add instances marked New, Modified
 * or Deleted, commit it through BMPersistenceService on Connection, and dispose it. Methods that
 * walk an instance's relationships first reload it with FindAllInformationOnInstance so its
 * relationship instances are present. Placement tools live in the shared _placementTools map,
 * which RegisterTool fills and GetTool reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence;
using Bentley.Plant.Utilities;
using BM = Bentley.Building.Mechanical.Api;
using BMC = Bentley.Building.Mechanical.Components;
using EC = Bentley.ECObjects;
using IO = System.IO;
using Reflection = System.Reflection;
using Bentley.ECObjects.Schema;
using System.Collections.Generic;
using System.Reflection;
using System.IO;


namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Result of GetComponentStatus; Ok means none of the reference, referenced-out or read-only
    /// checks matched.
    /// </summary>
    public enum ComponentStatus
    {
        Ok=0,
        ReadOnly=1,
        ReferencedOut=2,
        InReferenceFile=3
    }
    /// <summary>
    /// Application API class
    /// </summary>
    public partial class BMECApi : IDisposable
    {
        #region Own Stuff


        /// <summary>
        /// Adds the given <paramref name="fastener"/> to the given <paramref name="joint"/>.
        /// </summary>
        /// <param name="jointInstance">The joint instace.</param>
        /// <param name="fastenerInstance">The fastener instance.</param>
        public bool AddFastenerToJoint(IECInstance jointInstance, IECInstance fastenerInstance)
        {
            // The Module1 helper adds a JOINT_HAS_FASTENER relationship to this change set. The
            // set is committed only when the helper reports success and is disposed either way,
            // and the same flag is returned to the caller.
            ChangeSet changeSet = new ChangeSet();
            // add new instance of fastener to joint.
            bool success = Module1.createJointHasGivenTargetRelationship(changeSet, jointInstance, fastenerInstance, "JOINT_HAS_FASTENER");
            // A failed relationship creation leaves the repository untouched; nothing is
            // committed.
            if (success)
            {
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
            if (changeSet != null)
                changeSet.Dispose();
            return success;
        }
        /// <summary>
        /// Adds the given <paramref name="seal"/> to the given <paramref name="joint"/>.
        /// </summary>
        /// <param name="jointInstance">The joint instace.</param>
        /// <param name="sealInstance">The seal instance.</param>
        public bool AddSealToJoint(IECInstance jointInstance, IECInstance sealInstance)
        {
            // Same steps as AddFastenerToJoint, but the relationship created is JOINT_HAS_SEAL.
            ChangeSet changeSet = new ChangeSet();
            // add new instance of seal to joint
            bool success = Module1.createJointHasGivenTargetRelationship(changeSet, jointInstance, sealInstance, "JOINT_HAS_SEAL");
            if (success)
            {
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
            if (changeSet != null)
                changeSet.Dispose();
            return success;
        }

        /// <summary>
        /// Adds the given <paramref name="operator"/> to the given <paramref name="valve"/>.
        /// </summary>
        /// <param name="valveInstance">The valve instance.</param>
        /// <param name="operatorInstance">The operator instance.</param>
        public bool AddOperatorToValve(IECInstance valveInstance, IECInstance operatorInstance)
        {
            // Uses the valve-operator helper rather than the joint helper, with the
            // VALVE_HAS_VALVE_OPERATING_DEVICE relationship, and commits only on success.
            ChangeSet changeSet = new ChangeSet();
            // add new instance of operator to valve...
            bool success = Module1.createValveOperatorRelationship(changeSet, valveInstance, operatorInstance, "VALVE_HAS_VALVE_OPERATING_DEVICE");
            if (success)
            {
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
            if (changeSet != null)
                changeSet.Dispose();
            return success;
        }

        /// <summary>
        /// Gets the components status.
        /// </summary>
        public unsafe ComponentStatus GetComponentStatus(BMECObject @object)
        {
            // The checks run in a fixed order and the first match wins. For example, a read-only
            // object that sits in a reference file reports InReferenceFile, not ReadOnly. Any
            // nonzero result from mdlModelRef_isReference counts as a reference.
            if (Mdl.mdlModelRef_isReference((Bentley.Ustn.DgnModelRef*)@object.ModelRef) != 0)
            {
                return ComponentStatus.InReferenceFile;
            }

            // Checked only for objects in the active model; a referenced-out instance that is also
            // read-only reports ReferencedOut.
            if (DgnUtilities.GetInstance().IsECInstanceReferencedOut(@object.Instance))
            {
                return ComponentStatus.ReferencedOut;
            }
            if (@object.IsReadOnly)
            {
                return ComponentStatus.ReadOnly;
            }
            return ComponentStatus.Ok;

        }

        /// <summary>
        /// Returns the end prep type information of the given port.
        /// </summary>
        /// <param name="port">The port to get the relationship of.</param>
        public BMC.EndPrepTypeInfo GetEndPrepTypeInfo(BMC.Port port)
        {
            // info stays null on every early exit: a null port, a port without END_PREPARATION, no
            // script assembly info for the end prep type, or CreateECInstance returning null.
            BMC.EndPrepTypeInfo info = null;

            if (null == port)
                return info;

            BMC.IEndPrepScript endPrepScript;

            try
            {
                IECPropertyValue value = port.Instance.GetPropertyValue("END_PREPARATION");

                if (null == value)
                    return info;

                // A null END_PREPARATION is overwritten with an empty string on the port's own
                // property value, so the schema lookups below always receive a string.
                if (value.IsNull)
                    value.StringValue = "";


                string endPrepType = value.StringValue;

                // The one end prep type string drives three schema lookups. They give the class of
                // the type instance to create, a map from type-instance property names to port
                // property names, and the assembly info for the script.
                string className = SchemaUtilities.GetEndPrepTypeClassName(endPrepType);

                Hashtable map = SchemaUtilities.GetEndPrepTypePropertyMap(endPrepType);

                Hashtable scriptInfoArgs = SchemaUtilities.GetEndPrepScriptAssemblyInfo(endPrepType);

                endPrepScript = null;


                if (null == scriptInfoArgs)
                    return info;

                // The script class is located by the three keys in this table. Its full name joins
                // NAMESPACE and CLASS_NAME with a dot, so a namespace "A.B" and a class "C" give
                // "A.B.C".
                string assemblyName = (string)scriptInfoArgs["ASSEMBLY_NAME"];
                string nameSpace = (string)scriptInfoArgs["NAMESPACE"];
                string fullClassName = (string)scriptInfoArgs["CLASS_NAME"];


                // Assembly.Load throws when the assembly cannot be found; the exception reaches
                // the catch below, which logs it and rethrows it.
                Reflection.Assembly assembly = Reflection.Assembly.Load(assemblyName);
                if (null != assembly)
                {
                    endPrepScript = (BMC.IEndPrepScript)assembly.CreateInstance(nameSpace + "." + fullClassName);
                }

                BMECApi api = BMECApi.Instance;

                IECInstance etInstance = BMECInstanceManager.Instance.CreateECInstance(className);

                if (null != etInstance)
                {
                    // synchronize values....
                    foreach (string endTypeName in map.Keys)
                    {
                        string portName = (string)map[endTypeName];
                        // For each mapped pair, the type instance's property is first initialized,
                        // then given the port's native value when the port has that property.
                        // Properties with no port value therefore keep their initialized value.
                        IECPropertyValue endTypeValue = etInstance.FindPropertyValue(endTypeName,true,false,false);

                        api.InstanceManager.InitializePropertyValue(endTypeValue);

                        // Get Existing Value...
                        if (null != port.Instance.GetPropertyValue(portName))
                            endTypeValue.NativeValue = port.Instance.GetPropertyValue(portName).NativeValue;

                    }

                    // The result carries both the synchronized type instance and the script.
                    info = new BMC.EndPrepTypeInfo();
                    info.Instance = etInstance;

                    // SourcePort and TypeInstance are assigned before Setup, so Setup can read
                    // both.
                    endPrepScript.SourcePort = port;
                    endPrepScript.TypeInstance = etInstance;
                    endPrepScript.Setup();

                    // Help out the EndPrepScripts
                    info.EndPrepScript = endPrepScript;

                }

            }
            catch (Exception e)
            {
                // Logs the message and the stack trace as info to the message center, then
                // rethrows with a bare throw, which keeps the original stack trace.
                SendToMessageCenter(BM.MessageCenterAction.Message_Info, e.Message);
                SendToMessageCenter(BM.MessageCenterAction.Message_Info, e.StackTrace);
                throw;
            }

            return info;


        }

        /// <summary>
        /// Resolves the string id to an element reference through GetElementRefInfo and hands it to
        /// the pointer overload of ReplaceInstance; only the element reference is passed on. A null
        /// id or a null instance returns without doing anything.
        /// </summary>
        public unsafe void ReplaceInstance(String dgnID, IECInstance iecInstance)
        {
            if ((null == dgnID))
                return;

            if (null == iecInstance)
            {
                return;
            }


            IElementRef* elementRefPtr = null;
            Bentley.Ustn.DgnModelRef* currentModelRef;

            string parentHandle = null;
            this.GetElementRefInfo(out currentModelRef, out elementRefPtr, out parentHandle, dgnID);

            ReplaceInstance(elementRefPtr, iecInstance);
            return;

        }

        /// <summary>
        /// Find an asset instance with the given attached element and model.
        /// </summary>
        /// <param name="elementRef">The internal MicroStation element identifier.</param>
        /// <param name="modelRef">The model reference in which the element resides.</param>
        /// <returns>Null if one wasn't found</returns>
        public unsafe IECInstance FindInstance(IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
            // Searches this API's own Connection.
            return FindInstance(elementRef, modelRef, this.Connection);
        }

        /// <summary>
        /// Find an asset instance with the given attached dgn element.
        /// If it is not a queried object, null is returned.
        /// </summary>
        /// <param name="elementRef">The dgn element attached to the returned instance.</param>
        /// <returns>The instance or null.</returns>
        public unsafe IECInstance FindQueriedInstance(IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
            // Null pointers return null before any lookup is made; otherwise the result of
            // FindInstance is returned as is, null when nothing is found.
            if (null == elementRef || null == modelRef)
            {
                return null;
            }

            IECInstance foundInstance = FindInstance(elementRef, modelRef);
            if (null == foundInstance)
            {
                return null;
            }

            return foundInstance;
        }

        /// <summary>
        /// Gets the connected component instance using the port along the given relationship.
        /// </summary>
        public IECInstance GetConnectedComponentInstance(IECInstance portInstance, string relationshipName, bool bPolymorphicRelationship)
        {
            // Goes from the port to the port it is connected to, then follows relationshipName
            // from that mating port and returns the first related instance. Any missing step
            // returns null. The polymorphic flag is passed straight through to
            // GetRelatedInstances.
            if (null == portInstance)
            {
                return null;
            }

            IECInstance connectingPortInstance = GetConnectedPortInstance(portInstance);

            if (null == connectingPortInstance)
            {
                return null;
            }

            ECInstanceList retVal = GetRelatedInstances(connectingPortInstance, relationshipName, false,bPolymorphicRelationship);

            if (0 == retVal.Count)
                return null;

            return retVal[0];

        }

        /// <summary>
        /// Gets the connected component instance using the port along the given relationship.
        /// </summary>
        public IECInstance GetConnectedComponentInstance(IECInstance portInstance, string relationshipName)
        {
            // Same path as the overload above, but calls the three-argument GetRelatedInstances
            // with no polymorphic flag.
            if (null == portInstance)
            {
                return null;
            }


            IECInstance connectingPortInstance = GetConnectedPortInstance(portInstance);

            if (null == connectingPortInstance)
            {
                return null;
            }

            ECInstanceList retVal = GetRelatedInstances(connectingPortInstance, relationshipName, false);

            if (0 == retVal.Count)
                return null;

            return retVal[0];

        }

        /// <summary>
        /// Gets a "BM_TOOL" object with the given name.
        /// </summary>
        public IPlacementTool GetTool(string name)
        {
            // A null name returns null here, because a keyed lookup with a null key would throw.
            if (null == name)
                return null;

            // Unregistered names return null rather than throwing.
            if (!_placementTools.ContainsKey(name))
                return null;

            return ((IPlacementTool)_placementTools[name]);

        }


        /// <summary>
        /// Deletes the given related instance from the repository.
        /// </summary>
        /// <param name="instance">The primary instance.</param>
        /// <param name="relatedInstance">Name of the related instance class.</param>
        /// <param name="direction">Forward | backward</param>
        /// <returns>0  - instance deleted.  != 0 error</returns>
        public int DeleteRelatedInstance(IECInstance instance, string relatedInstance, RelatedInstanceDirection direction)
        {
            // Returns 0x8000 for a null instance or an empty relationship name. Every other path
            // returns 0, including when nothing related is found.
            if ((null == instance) || (String.IsNullOrEmpty(relatedInstance)))
            {
                return 0x8000;
            }

            ChangeSet changeSet;

            // relatedInstance is used as the name of a relationship class in the instance's own
            // schema, not as a class of related items.
            Bentley.ECObjects.Schema.IECRelationshipClass relationship = instance.ClassDefinition.Schema[relatedInstance] as Bentley.ECObjects.Schema.IECRelationshipClass;

            Bentley.ECObjects.Schema.IECRelationshipConstraintClass[] classes;
            // Forward takes the relationship's target constraint classes and any other direction
            // takes its source classes. Only the first constraint class names the class searched
            // for.
            if (RelatedInstanceDirection.Forward == direction)
            {
                classes = relationship.Target.GetClasses();
            }
            else
            {
                classes = relationship.Source.GetClasses();
            }

            RelatedInstanceArgs info = new RelatedInstanceArgs(instance, classes[0].Class.Name, relatedInstance, direction);
            List<IECInstance> list = FindRelatedInstances(info);

            // The change set is created lazily on the first found instance, so an empty result
            // list commits nothing.
            changeSet = null;
            foreach (IECInstance instance2 in list)
            {

                if (null == changeSet)
                {
                    changeSet = new ChangeSet();
                }
                changeSet.Add(instance2, ChangeSetElementState.Deleted);
            }

            if (null != changeSet)
            {
                try
                {
                    // Commit errors are logged and rethrown; the finally block disposes the change
                    // set on both paths.
                    BMPersistenceService.CommitChangeSet(Connection, changeSet);
                }
                catch (System.Exception exception)
                {
                    SendToMessageCenter(MessageCenterAction.Message_Info, exception.Message);
                    SendToMessageCenter(MessageCenterAction.Message_Info, exception.StackTrace);
                    throw;
                }
                finally
                {
                    if (changeSet != null)
                        changeSet.Dispose();
                }


            }
            return 0;
        }

        /// <summary>
        /// Connects the given <paramref name="components"/> to the provided pipe line. Connecting is done
        /// via a NetworkSystemToNetworkSegmentRelation and NetworkSegmentToComponentRelation.
        /// </summary>
        public void ConnectComponentsToPipeLine(ECInstanceList components, IECInstance pipeLine)
        {
            // An empty component list or a null pipeline exits before anything is created.
            if (0 == components.Count || (null == pipeLine))
                return;

            // A new segment is created for each call and named from the pipeline's current
            // relationship count. A pipeline with 3 relationship instances gives "Seg-3".
            IECInstance segment = BMECInstanceManager.Instance.CreateECInstance(this.NetworkSysInfo.NetworkSegment);
            IECPropertyValue pValue = segment.GetPropertyValue("NAME");
            int count = this.FindAllInformationOnInstance(pipeLine).GetRelationshipInstances().Count;
            pValue.StringValue = "Seg-" + count;
            segment.InstanceId = "mechanical";
            // The system-to-segment relationship has the pipeline as source and the new segment as
            // target.
            IECRelationshipInstance relSysToSeg = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance(this.NetworkSysInfo.NetworkSystemToNetworkSegmentRelation);

            relSysToSeg.Source = pipeLine;
            relSysToSeg.Target = segment;


            // The pipeline is marked Modified, and the segment and its relationship New. Every
            // segment-to-component relationship joins this same set, so all of them are committed
            // together at the end.
            ChangeSet changeSet = new ChangeSet();
            changeSet.Add(pipeLine, ChangeSetElementState.Modified);
            changeSet.Add(segment, ChangeSetElementState.New);
            changeSet.Add(relSysToSeg, ChangeSetElementState.New);

            foreach (IECInstance instance in components)
            {

                IECPropertyValue value2;

                // Each component is reloaded with its relationships, and every relationship that
                // has it as target is deleted in a separate commit. This happens before the new
                // segment relationship is added.
                IECInstance loaded = this.FindAllInformationOnInstance(instance);

                this.DeleteExistingBackRelationships(loaded);

                IECPropertyValue pipelineName = pipeLine.GetPropertyValue("NAME");
                // Discipline 0 writes the pipeline name into HVAC_IDENTIFICATION_CODE; any other
                // discipline writes it into LINENUMBER.
                if (0 == this.NetworkSysInfo.Discipline)
                {
                    value2 = loaded.GetPropertyValue("HVAC_IDENTIFICATION_CODE");
                }
                else
                {
                    value2 = loaded.GetPropertyValue("LINENUMBER");

                }
                // The target property keeps its value when the pipeline has no NAME property.
                if (null != pipelineName)
                {
                    value2.StringValue = pipelineName.StringValue;
                }

                // The segment-to-component relationship has the new segment as source and the
                // component as target.
                IECRelationshipInstance relSegToComp = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance(this.NetworkSysInfo.NetworkSegmentToComponentRelation);
                relSegToComp.Source = segment;
                relSegToComp.Target = loaded;
                changeSet.Add(relSegToComp, ChangeSetElementState.New);

            }

            this.BMPersistenceService.CommitChangeSet(this.Connection, changeSet);

            if (changeSet != null)
                changeSet.Dispose();

        }

        /// <summary>
        /// forwardOnly true deletes only relationships the instance is the source of; false deletes
        /// only those it is the target of, never both. The instance is reloaded first so its
        /// relationships are present.
        /// </summary>
        public void DeleteAllRelationships(IECInstance instance, bool forwardOnly)
        {
            if (null == instance)
                return;

            ChangeSet changeSet = new ChangeSet();
            IECInstance loadedInstance = FindAllInformationOnInstance(instance);
            foreach (IECRelationshipInstance relInstance in loadedInstance.GetRelationshipInstances())
            {
                if (forwardOnly)    // only forward
                {
                    if (relInstance.Source.InstanceId == loadedInstance.InstanceId)
                        changeSet.Add(relInstance, ChangeSetElementState.Deleted);
                }
                else    // only backward
                {
                    if (relInstance.Target.InstanceId == loadedInstance.InstanceId)
                        changeSet.Add(relInstance, ChangeSetElementState.Deleted);
                }
            }

            // Commits only when at least one relationship matched.
            if (changeSet.Count > 0)
            {
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
            if (changeSet != null)
                changeSet.Dispose();
        }

        /// <summary>
        /// Delete Existing Back Relationships
        /// </summary>
        public void DeleteExistingBackRelationships(IECInstance instance)
        {
            // Works on the instance exactly as passed, without reloading it. The caller must
            // therefore pass an instance that already carries its relationships, as
            // ConnectComponentsToPipeLine does. Every relationship whose target is this instance
            // is deleted.
            if (null == instance)
                return;

            ChangeSet changeSet = new ChangeSet();
            foreach (IECRelationshipInstance relInstance in instance.GetRelationshipInstances())
            {
                if (relInstance.Target.InstanceId == instance.InstanceId)
                {
                    changeSet.Add(relInstance, ChangeSetElementState.Deleted);
                }

            }

            if (changeSet.Count > 0)
            {
                BMPersistenceService.CommitChangeSet(Connection, changeSet);
            }
            if (changeSet != null)
                changeSet.Dispose();
        }

        /// <summary>
        /// Deletes only PIPING_COMPONENT_HAS_TAP_CONNECTION relationships that run from the tapped
        /// component to the tap connection, matching both ends by InstanceId. The tap connection is
        /// reloaded first so its relationships can be enumerated.
        /// </summary>
        public void DisassociateTapConnection(IECInstance tappedCompInstance, IECInstance tapConnInstance)
        {
            BMECApi api = BMECApi.Instance;
            ChangeSet changeSet = new ChangeSet();

            IECInstance loadedTapConnInstance = FindAllInformationOnInstance(tapConnInstance);

            if (null != loadedTapConnInstance)
            {

                IECRelationshipInstanceCollection collection = loadedTapConnInstance.GetRelationshipInstances();

                int cnt = 1;
                foreach (IECRelationshipInstance instance in collection)
                {
                    // The InstanceId test below is the body of this class-name test, so both must
                    // hold before a relationship is deleted.
                    if (instance.ClassDefinition.Name.Equals("PIPING_COMPONENT_HAS_TAP_CONNECTION"))

                        if (instance.Target.InstanceId == loadedTapConnInstance.InstanceId && instance.Source.InstanceId == tappedCompInstance.InstanceId)
                        {
                            changeSet.Add(instance, ChangeSetElementState.Deleted);
                            cnt++;
                        }


                }
                if (changeSet.Count > 0)
                {
                    // After the commit, the change set is cleared.
                    if (changeSet.HasChanges)
                    {
                        BMPersistenceService.CommitChangeSet(Connection, changeSet);
                        changeSet.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the joints for a provided BMECObject.
        /// </summary>
        /// <param name="object">The object to delete from.</param>
        public void DeleteJoints(BMECObject @object)
        {
            // DeleteJoint(Port) is called for every port in the object's port list, and it skips
            // ports that are not connected.
            if (null == @object)
                return;

            foreach (BMC.Port port in @object.CreatePortList())
            {
                DeleteJoint(port);
            }

        }


        /// <summary>
        /// Deletes the joint(s) for the given port instance.
        /// Delete Port has_joint.  Delete related instances (through 
        /// joint has composition charachteristic).
        /// </summary>
        public void DeleteJoint(IECInstance portInstance)
        {
            // Runs in two phases on one change set that is cleared after each commit. First, the
            // mating port's outgoing PORT_HAS_JOINT relationships are deleted. Then each
            // PORT_HAS_JOINT leaving this port is deleted, and after that its joint and the
            // instances related to the joint.
            if (null == portInstance)
            {
                return;
            }

            ChangeSet changeSet = new ChangeSet();

            IECInstance connectedPort = GetConnectedPortInstance(portInstance);
            // The mating port may be null here; the null check is applied to the reloaded result.
            IECInstance connectedPortLoaded = FindAllInformationOnInstance(connectedPort);
            if (null != connectedPortLoaded)
            {
                foreach (IECRelationshipInstance joint in connectedPortLoaded.GetRelationshipInstances())
                {

                    if (joint.ClassDefinition.Name.Equals("PORT_HAS_JOINT"))
                    {
                        // Only relationships the mating port is the source of are removed.
                        if (joint.Source.InstanceId == connectedPortLoaded.InstanceId)
                        {
                            changeSet.Add(joint, ChangeSetElementState.Deleted);
                        }

                    }
                }

                if (changeSet.Count > 0)
                {
                    if (changeSet.HasChanges)
                    {
                        BMPersistenceService.CommitChangeSet(Connection, changeSet);
                        changeSet.Clear();
                    }
                }
            }

            IECInstance loadedInstance = FindAllInformationOnInstance(portInstance);
            if (null != loadedInstance)
            {
                foreach (IECRelationshipInstance joint in loadedInstance.GetRelationshipInstances())
                {

                    if (joint.ClassDefinition.Name.Equals("PORT_HAS_JOINT"))
                    {
                        if (joint.Source.InstanceId == loadedInstance.InstanceId)
                        {
                            changeSet.Add(joint, ChangeSetElementState.Deleted);

                            // The relationship is committed before the joint itself is deleted, so
                            // the joint is no longer linked from the port when it is removed.
                            BMPersistenceService.CommitChangeSet(Connection, changeSet);
                            changeSet.Clear();

                            // start deleting related stuff

                            changeSet.Add(joint.Target, ChangeSetElementState.Deleted);

                            ECInstanceList additionalInstances;
                            // The instances related to the joint are fetched with no relationship
                            // name and deleted in the same commit as the joint.
                            additionalInstances = GetRelatedInstances(joint.Target, null, true);
                            foreach (IECInstance instance in additionalInstances)
                            {
                                changeSet.Add(instance, ChangeSetElementState.Deleted);
                            }

                            if (changeSet.Count > 0)
                            {
                                if (changeSet.HasChanges)
                                {
                                    BMPersistenceService.CommitChangeSet(Connection, changeSet);
                                    changeSet.Clear();
                                }
                            }

                        }


                    }
                }
            }
            if (changeSet != null)
                changeSet.Dispose();

        }

        /// <summary>
        /// Deletes the joint(s) for the given port instance.
        /// Delete Port has_joint.  Delete related instances (through 
        /// joint has composition charachteristic).
        /// </summary>
        public void DeleteJoint(BMC.Port port)
        {
            // Unconnected ports return early, so only ports that are connected reach the instance
            // overload.
            if ((null == port) || (port.IsConnected == false))
            {
                return;
            }

            DeleteJoint(port.Instance);
        }

        /// <summary>
        /// Updates the joint for source.
        /// </summary>
        /// <remarks>
        /// Used for AutoConnect capability, where if a target is already connected to a source, 
        /// we are adjusting the new source's joint to align with this pre-established relationship.
        /// </remarks>
        public unsafe void UpdateJoint(BMC.Port source, BMC.Port target, transform* newTransform)
        {
            // Leaves everything unchanged unless the source has a joint and its connected port is
            // the given target, compared by InstanceId. When both hold, every joint object gets
            // the new transform and is recreated.
            if (null == source || null == target || null == newTransform)
            {
                return;
            }

            IECInstance jointInstance = GetJointInstance(source);
            if (null == jointInstance)
            {
                return;
            }

            if (GetConnectedPortInstance(source).InstanceId != target.Instance.InstanceId)
                return;

            List<BMECObject> objects = GetJointObjects(jointInstance);
            if (null == objects)
            {
                return;
            }
            foreach (BMECObject object1 in objects)
            {
                object1.SetTransform(newTransform);
                object1.Create();
            }
        }

        /// <summary>
        /// Refreshes the component in-place. This is necessary for when behind-the-scenes stuff changes, such as an iso number or end prep data, and
        /// we need to update the corresponding drawing in-place.
        /// </summary>
        public void RefreshComponent(IECInstance component, IECInstance Segment)
        {
            // The segment is assigned before Create, so the recreated object is built with that
            // segment.
            BMECObject newObject = this.CreateBMECObjectForInstance(component);
            newObject.NetworkSegment = Segment;
            newObject.Create();
        }
        public void RefreshComponent(IECInstance component)
        {
            DgnUtilities PlantDgnUt = DgnUtilities.GetInstance();
            // Fills the component's associated items from the DGN connection, so the recreated
            // object is built from the filled instance rather than the one passed in.
            IECInstance filledInstance = PlantDgnUt.FillAssociatedItemsFromDgn(component, PlantDgnUt.GetDGNConnection());
            foreach (IECPropertyValue value in filledInstance)
            {
                if (value.IsNull)
                {
                    continue;
                }
                string str = value.StringValue;
            }
            BMECObject bmecObject = this.CreateBMECObjectForInstance(filledInstance);
            bmecObject.Create();
        }

        /// <summary>
        /// Registers the specified placement tool based on the provided name for construction/OOTB purposes.
        /// </summary>
        public void RegisterTool(string name, IPlacementTool placementTool)
        {
            // Duplicate names are ignored, so the first tool registered under a name stays.
            if (!_placementTools.ContainsKey(name))
                _placementTools.Add(name, placementTool);
        }

        /// <summary>
        /// Selects the given instance.
        /// </summary>
        public unsafe void SelectComponent(IECInstance component, bool select)
        {
            IElementRef* elementRef;
            Bentley.Ustn.DgnModelRef* modelRef;

            string parentHandle = null;

            // true adds the component's element to the selection set, and does nothing if the
            // element or model cannot be resolved. false clears the whole selection, not only this
            // component.
            if (select)
            {
                Instance.GetElementRefInfo(out modelRef, out elementRef, out parentHandle, component);
                if (null == elementRef || null == modelRef)
                    return;

                Mdl.mdlSelect_addElementByRef(elementRef, modelRef, 0, (int)SelectionSetAction.Add, 0);
            }
            else
            {
                Mdl.mdlSelect_freeAll();
            }
        }


        /// <summary>
        /// Wraps the new instance in an object and builds an element handle for the old component's
        /// element in the active model. Both are passed to ReplaceComponentEx. Returns the
        /// replacement's instance, or null when either argument is null or nothing was produced.
        /// </summary>
        public unsafe IECInstance ReplaceComponent(IECInstance newComponent, IECInstance oldComponent, int pivotPt, bool showWarning)
        {
            if (null == oldComponent || null == newComponent)
            {
                return null;
            }

            BMECObject newObject = new BMECObject(newComponent);

            IElementRef* elementRef = this.GetElementRef(oldComponent);
            // The handle is placed in memory allocated by Module1.@new and must be released: by
            // delete if construction fails, or by EditElemHandleDestroy afterwards.
            Bentley.Ustn.Element.EditElemHandle* eeh = (Bentley.Ustn.Element.EditElemHandle*)Module1.@new(24u);

            Bentley.Ustn.Element.EditElemHandle* seed = null;
            bool constructed = false;
            try
            {
                if (null != eeh)
                    seed = Module1.EditElemHandleConstruct(eeh, elementRef, Mdl.mdlModelRef_getActive());
                // constructed becomes true only after the constructor call returns, so the finally
                // block frees the memory only when construction threw.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete((void*)eeh);
            }

            BMECObject oldObject = new BMECObject(seed);

            BMECObject results = ReplaceComponentEx(newObject, oldObject, pivotPt, showWarning);

            // The seed handle is destroyed after ReplaceComponentEx has finished using it.
            if (null != seed)
            {
                Module1.EditElemHandleDestroy(seed, 1u);
            }

            if (null == results)
                return null;

            return results.Instance;
        }

        /// <summary>
        /// Collects the PORT_HAS_JOINT related instances of every port of the component. Ports are
        /// found through the component-to-port relationship named by a NetworkSystemInfo built for
        /// the instance. A null instance yields an empty list, never null.
        /// </summary>
        public ECInstanceList GetAllJointInstances(IECInstance instance)
        {
            ECInstanceList retVal, results;

            results = new ECInstanceList();

            if (null == instance)
                return results;

            // The using block disposes the NetworkSystemInfo once all ports have been walked.
            using (NetworkSystemInfo NtwkSystemInfo = new NetworkSystemInfo(instance))
            {
                foreach (IECInstance portInstance in GetRelatedInstances(instance, NtwkSystemInfo.ComponentToPortRelation, true))
                {
                    retVal = GetRelatedInstances(portInstance, "PORT_HAS_JOINT", true);
                    if ((null != retVal) && (retVal.Count > 0))
                    {
                        results.AddRange(retVal);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Associates the given component with the ISOSheet/ISOStock to support placement via navigation.
        /// </summary>
        public void AssociateComponentWithISOSheet(IECInstance component, IECInstance isoSheet)
        {
            // Null arguments return early. So does the configuration variable
            // DISABLE_AUTO_FIX_FOR_ISO set to "1", which leaves the component's ISO associations
            // unchanged.
            if (component == null || isoSheet == null)
            {
                return;
            }

            _ = BMECInstanceManager.Instance;
            string value = BMECInstanceManager.FindConfigVariableName("DISABLE_AUTO_FIX_FOR_ISO");
            if (!string.IsNullOrEmpty(value) && value == "1")
            {
                return;
            }

            using (ChangeSet changeSet = new ChangeSet())
            {
                try
                {
                    // component is replaced by its reloaded form, so the new relationship and
                    // UpdateComponentJointsForISO both use the instance that carries its
                    // relationships.
                    component = FindAllInformationOnInstance(component);
                    foreach (IECRelationshipInstance relationshipInstance in component.GetRelationshipInstances())
                    {
                        // Every existing ISO_SHEET_HAS_DEVICE relationship is deleted and
                        // committed first, so the component ends up associated with this one sheet
                        // only.
                        if (InstanceDefinedAsClass(relationshipInstance, "ISO_SHEET_HAS_DEVICE", true))
                        {
                            changeSet.Add(relationshipInstance, ChangeSetElementState.Deleted);
                        }
                    }
                    if (changeSet.Count > 0)
                    {
                        BMPersistenceService.CommitChangeSet(Connection, changeSet);
                        changeSet.Clear();
                    }
                    BMECInstanceManager instance = BMECInstanceManager.Instance;
                    // The new relationship is created from the ISO_SHEET_HAS_DEVICE class of the
                    // instance manager's schema, with the sheet as source and the component as
                    // target.
                    IECRelationshipInstance iECInstance = (IECRelationshipInstance)((IECClass)(IECRelationshipClass)instance.Schema.GetClass("ISO_SHEET_HAS_DEVICE")).CreateInstance();
                    iECInstance.Source = isoSheet;
                    iECInstance.Target = component;
                    changeSet.Add(iECInstance, ChangeSetElementState.New);
                    BMPersistenceService.CommitChangeSet(Connection, changeSet);
                    // Runs only after the new association is committed, so the joints are updated
                    // against the new sheet.
                    UpdateComponentJointsForISO(component, true);
                }
                catch (Exception ex2)
                {
                    // Failures are reported as errors to the message center and then thrown again.
                    SendToMessageCenter(MessageCenterAction.Message_Error, ex2.Message);
                    throw ex2;
                }
            }
        }
        #endregion
    }
}
