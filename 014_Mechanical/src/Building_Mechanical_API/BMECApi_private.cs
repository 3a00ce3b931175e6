/*
 * Internal helpers for the mechanical API's element, port and relationship handling, all static
 * members of one internal partial class. UpdateECInstanceFromSpec builds a spec query from a
 * nozzle's LENGTH, PROJECTION, SPECIFICATION, NOMINAL_DIAMETER and NUMBER values, then merges the
 * nozzle into the first hit. The relationship builders only add new or modified instances to a
 * ChangeSet the caller passes in, and leave the commit to the caller; deleteRelationship commits
 * each deletion itself. Two unsafe port-scan callbacks keep their progress in the port argument
 * structure passed on each call, so its index and found flag carry over from one call to the next.
 * The remaining members are geometry, unit, property-copy and handle-teardown utilities that use
 * shared singletons such as BMECApi.Instance and the active model.
 */
using System;
using static Mdl;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using Bentley.Building.Mechanical.Components;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Units;
using Bentley.Geometry;
using Bentley.Units;
using Bentley.Ustn;
using Bentley.Ustn.Element;

using OPMCommon;

namespace Bentley.Building.Mechanical.Api
{
    internal static partial class Module1
    {
        /// <summary>
        /// Returns the first spec-catalog NOZZLE instance that matches the nozzle, with the
        /// nozzle's own properties merged in. It returns null when the nozzle is null, when
        /// SPECIFICATION, NOMINAL_DIAMETER or NUMBER is missing, when neither LENGTH nor PROJECTION
        /// reaches 0.01, or when the query finds nothing. If LENGTH or PROJECTION fails to parse,
        /// the error is logged to the message center and rethrown to the caller.
        /// </summary>
        internal static Bentley.ECObjects.Instance.IECInstance UpdateECInstanceFromSpec(Bentley.ECObjects.Instance.IECInstance nozzle)
        {
            BMECApi bmecApi = BMECApi.Instance;
            BMECInstanceManager bmecManager = BMECInstanceManager.Instance;

            var specSch = BMECInstanceManager.GetApplicationSchema();
            Bentley.ECObjects.Instance.ECInstanceList specList = new Bentley.ECObjects.Instance.ECInstanceList();
            if (nozzle == null) return null;

            var countProp = nozzle.GetPropertyValue("LENGTH");
            var specProp = nozzle.GetPropertyValue("SPECIFICATION");
            var OD = nozzle.GetPropertyValue("NOMINAL_DIAMETER");
            var countVal = nozzle.GetPropertyValue("NUMBER");

            IECPropertyValue properLen = nozzle.GetPropertyValue("LENGTH");
            IECPropertyValue proper = nozzle.GetPropertyValue("PROJECTION");
            double val1 = 0.0;
            double val2 = 0.0;
            // An empty string counts as a missing property and leaves the value at 0. Otherwise
            // the absolute value is taken, so a LENGTH of "-25" counts as 25 in the 0.01 threshold
            // below.
            if (properLen != null && properLen.StringValue != "")
            {
                var pval = properLen.StringValue;

                try
                {
                    val1 = Math.Abs(Convert.ToDouble(pval));
                }
                catch (Exception e)
                {
                    bmecApi.SendToMessageCenter(MessageCenterAction.Message_Error, e.Message);
                    bmecApi.SendToMessageCenter(MessageCenterAction.Message_Error, e.StackTrace);
                    // Rethrowing keeps the original exception and stack trace after the message
                    // and the trace have both been sent to the message center as errors.
                    throw;
                }
            }
            if (proper != null && proper.StringValue != "")
            {
                var pval = proper.StringValue;

                try
                {
                    val2 = Math.Abs(Convert.ToDouble(pval));
                }
                catch (Exception e)
                {
                    bmecApi.SendToMessageCenter(MessageCenterAction.Message_Error, e.Message);
                    bmecApi.SendToMessageCenter(MessageCenterAction.Message_Error, e.StackTrace);
                    throw;
                }
            }

            // These three are checked only after parsing, so a bad LENGTH throws before a missing
            // NUMBER is noticed. They are required even on the lugs path below, which ignores
            // NOMINAL_DIAMETER and SPECIFICATION.
            if (specProp == null || OD == null || countVal == null)
            {
                return null;
            }

            // At least one of LENGTH or PROJECTION must be 0.01 or more in magnitude. For example,
            // LENGTH 0 with PROJECTION 0.005 returns null, while LENGTH 0 with PROJECTION 0.02
            // continues.
            if (val1 >= 0.01 || val2 >= 0.01)
            {

            }
            else
                return null;

            double od;
            string prodName;

            var typeForDatumVal = nozzle.GetPropertyValue("TYPE_FOR_DATUM");
            // A TYPE_FOR_DATUM of exactly "Lugs" (case-sensitive) replaces the query inputs with a
            // fixed diameter of 10 and the product name "Ductile" instead of the nozzle's own
            // values.
            if (typeForDatumVal != null && typeForDatumVal.StringValue == "Lugs")
            {
                od = 10;
                prodName = "Ductile";
            }
            else
            {
                od = Convert.ToDouble(OD.StringValue);
                prodName = specProp.StringValue;
            }
            var countStr = countVal.StringValue;
            // The instance name passed to the query is the NOZZLE class display label, a space and
            // the NUMBER string; for example, a label "Nozzle" and NUMBER "3" give "Nozzle 3".
            string instanceName = specSch["NOZZLE"].DisplayLabel + " " + countStr;
            specList = bmecApi.RunSpecQuery(specSch["NOZZLE"], od, prodName, true, false, instanceName, null);

            // A null result returns null silently, while an empty list also posts a localized
            // warning before returning null.
            if (specList == null)
            {
                return null;
            }

            if (specList.Count == 0)
            {
                bmecApi.SendToMessageCenter(MessageCenterAction.Message_Warning, bmecApi.GetLocalizedString("No_item_found_with_the_current_values"));
                return null;
            }

            // The nozzle's values are merged into the catalog instance, and that catalog instance
            // is returned, not the nozzle passed in. Any hits after the first are ignored.
            MergeNozzleProperties(specList[0], nozzle);

            return specList[0];
        }

        /// <summary>
        /// Per-instance gathering callback. It sets the instance's id from the argument's Prefix
        /// and an "ECXA::" local key built from the XAttribute iterator, then appends the instance
        /// to the argument's InstanceList. When userObj is not an
        /// ECInstanceGatheringCallbackArgument the instance is ignored. Every call returns false,
        /// marshalled as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool ECInstanceGatheringCallback(IECInstance instance, IntPtr xAttrHandle, object userObj)
        {
            var callbackArgument = userObj as ECInstanceGatheringCallbackArgument;
            if (callbackArgument != null)
            {
                // xAttrHandle must point at a live ElemHandle.XAttributeIter, because the handle
                // is reinterpreted directly as that pointer type.
                ElemHandle.XAttributeIter* xAttributeIter = (ElemHandle.XAttributeIter*)xAttrHandle.ToPointer();
                string localKey = "ECXA::" + Convert.ToString(ux(xAttributeIter));
                instance.InstanceId = DGNECPluginUtils.AppendLocalKey(callbackArgument.Prefix, localKey);
                callbackArgument.InstanceList.Add(instance);
            }

            return false;
        }

        /// <summary>
        /// Overwrites the target's properties from the source but keeps the target's own InstanceId
        /// and GUID, so the target still identifies the same object afterwards. The target's GUID
        /// is read through the indexer before the copy, so the target class is expected to define a
        /// GUID property.
        /// </summary>
        internal static void copyInstanceData(IECInstance targetInst, IECInstance srcInst)
        {
            // The property accessors obtained for the target class are passed to CopyInstanceData
            // as its exclusion argument.
            var excludePropAccessors = ECInstanceHelper.GetAsPropertyAccessors(targetInst.ClassDefinition);
            var existingInstId = targetInst.InstanceId;
            var existingGuid = targetInst["GUID"].StringValue;
            ECInstanceHelper.CopyInstanceData(srcInst, targetInst, excludePropAccessors);
            // Both values are reapplied after the copy, so whatever CopyInstanceData wrote, the
            // target ends up with its original id and GUID.
            targetInst.InstanceId = existingInstId;
            targetInst["GUID"].StringValue = existingGuid;
        }

        /// <summary>
        /// Element scan callback that acts only on elements of type 22. For each one it looks up
        /// the queried instance and counts elements in portArgs-&gt;portIndex until a port is
        /// found. It returns the abort code 2 when the instance's PORT_SEQUENCE_NUMBER equals
        /// portArgs-&gt;portNumber, and 0 otherwise.
        /// </summary>
        internal static unsafe int FindPortBySequenceNumber(msElementUnion* pElement, portargs* portArgs, DgnModelRef* modelRef, msElementDescr* pEd, msElementDescr** ppNewEd)
        {
            const int callbackAborted = 2;
            const int success = 0;
            int returnValue = success;
            if (22 == pElement->hdr.dhdr.type)
            {
                var instance = BMECApi.Instance.FindQueriedInstance(pEd->h.elementRef, modelRef);

                // The index is bumped before the match test, so it includes the matching element:
                // if the third type-22 element matches, portIndex rises by 3 over the scan. Once
                // foundPort is 1, later elements no longer change it.
                if (0 == portArgs->foundPort)
                {
                    portArgs->portIndex++;
                }

                if (null != instance)
                {
                    var portSeqProp = instance.GetPropertyValue("PORT_SEQUENCE_NUMBER");
                    // An instance without a PORT_SEQUENCE_NUMBER property never matches. The
                    // comparison uses the property's IntValue.
                    if (null != portSeqProp && portArgs->portNumber == portSeqProp.IntValue)
                    {
                        returnValue = callbackAborted;
                    }
                    else
                        returnValue = success;

                    if (callbackAborted == returnValue)
                    {
                        portArgs->foundPort = 1;
                    }

                    IDisposable disposable;

                    // The looked-up instance is disposed whether or not it matched, so only the
                    // foundPort flag and the index outlast this callback.
                    disposable = instance as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes every relationship in the given direction whose class name equals name exactly.
        /// Each deletion is committed in its own ChangeSet through the persistence service and
        /// connection. Returns true if at least one relationship was deleted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool deleteRelationship(IECInstance instance, string name, RelatedInstanceDirection direction)
        {
            var api = BMECApi.Instance;
            var relInstances = api.FindRelationshipInstancesFor(instance, name, direction);

            bool retVal = false;
            if (relInstances != null)
            {
                foreach (var item in relInstances)
                {
                    // Results are filtered again by class name, so relationships of other classes
                    // returned by FindRelationshipInstancesFor are left in place.
                    if (name == item.ClassDefinition.Name)
                    {
                        var deleteChangeSet = new ChangeSet();
                        deleteChangeSet.Add(item, ChangeSetElementState.Deleted);
                        api.BMPersistenceService.CommitChangeSet(api.Connection, deleteChangeSet);
                        deleteChangeSet.Dispose();
                        retVal = true;
                    }
                }
                // The list is cleared, and disposed if it implements IDisposable, whether or not
                // anything matched. A null list simply returns false.
                relInstances.Clear();
                IDisposable disposable;
                disposable = relInstances as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            return retVal;

        }

        /// <summary>
        /// Queues a new PORT_HAS_JOINT relationship in the caller's ChangeSet, with the port as
        /// source and the joint as target, without committing it. Returns false when any argument
        /// is null, when the instance manager has no schema, or when no relationship class has that
        /// exact name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool createPortIsConnectedToJointRelationship(ChangeSet changeSet, IECInstance port, IECInstance joint)
        {
            if (changeSet != null && port != null && joint != null)
            {
                var api = BMECApi.Instance;

                // Create a port <-> joint relationship...
                IECRelationshipInstance relationshipInstance = null;
                IECSchema schema = BMECInstanceManager.Instance.Schema;
                if (schema == null)
                    return false;
                // This is a linear scan over all relationship classes; the first class named
                // exactly PORT_HAS_JOINT (case-sensitive) is used.
                foreach (IECRelationshipClass relationshipClass in schema.GetRelationshipClasses())
                    if (relationshipClass.Name.Equals("PORT_HAS_JOINT"))
                    {
                        relationshipInstance = relationshipClass.CreateInstance() as IECRelationshipInstance;
                        break;
                    }
                if (relationshipInstance != null)
                {
                    relationshipInstance.Target = joint;
                    relationshipInstance.Source = port;

                    // Add puts the relationship into the set and MarkNew flags it as new. Nothing
                    // is persisted until the caller commits the set.
                    changeSet.Add(relationshipInstance);
                    changeSet.MarkNew(relationshipInstance);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Works like the port-to-joint builder, but the relationship class is chosen by
        /// relationshipName through a case-sensitive scan of the schema's relationship classes.
        /// Source and target are taken from the arguments in that order.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool createSourcetHasTargetRelationship(ChangeSet changeSet, IECInstance source, IECInstance target, string relationshipName)
        {
            if (changeSet != null && source != null && target != null)
            {
                var api = BMECApi.Instance;

                IECRelationshipInstance relationshipInstance = null;
                IECSchema schema = BMECInstanceManager.Instance.Schema;
                if (schema == null)
                    return false;
                foreach (IECRelationshipClass relationshipClass in schema.GetRelationshipClasses())
                    if (relationshipClass.Name.Equals(relationshipName))
                    {
                        relationshipInstance = relationshipClass.CreateInstance() as IECRelationshipInstance;
                        break;
                    }
                if (relationshipInstance != null)
                {
                    relationshipInstance.Target = target;
                    relationshipInstance.Source = source;

                    changeSet.Add(relationshipInstance);
                    changeSet.MarkNew(relationshipInstance);
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Queues a new relationship from a joint to a target in the caller's ChangeSet, and adds
        /// both endpoints as modified instances. Both endpoints are first reloaded with
        /// FindAllInformationOnInstance, and the reloaded objects, not the caller's, are the ones
        /// linked and queued.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool createJointHasGivenTargetRelationship(ChangeSet changeSet, IECInstance jointInstance, IECInstance targetInstance, string relationshipName)
        {
            if (changeSet != null && targetInstance != null &&  jointInstance != null)
            {
                var api = BMECApi.Instance;
                IECSchema schema = BMECInstanceManager.Instance.Schema;

                if (schema == null)
                    return false;

                // relationshipName must resolve through GetClass to a relationship class, because
                // the cast result is dereferenced directly. The null check that follows only
                // covers CreateInstance returning something that is not a relationship instance.
                var relationshipInstance = (schema.GetClass(relationshipName) as IECRelationshipClass).CreateInstance() as IECRelationshipInstance;

                if (relationshipInstance != null)
                {
                    targetInstance = api.FindAllInformationOnInstance(targetInstance);
                    jointInstance = api.FindAllInformationOnInstance(jointInstance, 2);
                    relationshipInstance.Target = targetInstance;
                    relationshipInstance.Source = jointInstance;

                    // The relationship is also added to each endpoint's own relationship
                    // collection, so it can be reached from both in memory before any commit.
                    targetInstance.GetRelationshipInstances().Add(relationshipInstance);
                    jointInstance.GetRelationshipInstances().Add(relationshipInstance);

                    // After the new link is attached, every calculated property of the target is
                    // flagged Dirty and set to null, so no previously computed value stays on the
                    // modified target.
                    foreach (IECPropertyValue value in targetInstance)
                    {
                        if (null != value)
                        {
                            IECCalculatedPropertyValue calcPropertyValue = value as IECCalculatedPropertyValue;
                            if (null != calcPropertyValue)
                            {
                                calcPropertyValue.State = CalculatedPropertyState.Dirty;
                                value.SetToNull();

                                string newVal = "";
                                if (!value.IsNull)
                                {
                                    newVal = value.StringValue;
                                }
                            }
                        }
                    }


                    changeSet.Add(relationshipInstance);
                    changeSet.MarkNew(relationshipInstance);
                    // The reloaded target and joint go in as modified alongside the new
                    // relationship, so one commit of the set covers all three.
                    changeSet.Add(targetInstance);
                    changeSet.MarkModified(targetInstance);
                    changeSet.Add(jointInstance);
                    changeSet.MarkModified(jointInstance);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Queues a new relationship with the valve as source and the operator as target. Unlike
        /// the joint builder, it neither reloads nor queues the endpoints. relationshipName must
        /// resolve to a relationship class, because the cast result is dereferenced directly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool createValveOperatorRelationship(ChangeSet changeSet, IECInstance valveInstance, IECInstance operatorInstance, string relationshipName)
        {
            if (changeSet != null && operatorInstance != null &&  valveInstance != null)
            {
                var api = BMECApi.Instance;
                IECSchema schema = BMECInstanceManager.Instance.Schema;

                if (schema == null)
                    return false;

                var relationshipInstance = (schema.GetClass(relationshipName) as IECRelationshipClass).CreateInstance() as IECRelationshipInstance;

                if (relationshipInstance != null)
                {

                    relationshipInstance.Target = operatorInstance;
                    relationshipInstance.Source = valveInstance;
                    changeSet.Add(relationshipInstance);
                    changeSet.MarkNew(relationshipInstance);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Compares sizes only between ports of the same kind, testing fluid, round gas, tray and
        /// then non-round gas. The first kind that port1 belongs to decides the answer. Diameters,
        /// or width and height, must match exactly as doubles, so 100.0 and 100.0000001 differ.
        /// Nulls, mismatched kinds and ports of any other kind give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsPortSizeEqual(Bentley.Building.Mechanical.Components.Port port1, Bentley.Building.Mechanical.Components.Port port2)
        {
            if (null != port1 && null != port2)
            {
                {
                    FluidPort fluidPort1 = port1 as FluidPort;
                    if (null != fluidPort1)
                    {
                        FluidPort fluidPort2 = port2 as FluidPort;
                        if (null != fluidPort2 && fluidPort1.Diameter == fluidPort2.Diameter)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                {
                    RoundGasPort roundPort1 = port1 as RoundGasPort;
                    if (null != roundPort1)
                    {
                        RoundGasPort roundPort2 = port2 as RoundGasPort;
                        if (null != roundPort2 && roundPort1.Diameter == roundPort2.Diameter)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                {
                    TrayPort trayPort1 = port1 as TrayPort;
                    if (null != trayPort1)
                    {
                        TrayPort trayPort2 = port2 as TrayPort;
                        if (null != trayPort2 && trayPort1.Width == trayPort2.Width && trayPort1.Height == trayPort2.Height)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                {
                    NonRoundGasPort nonRoundPort1 = port1 as NonRoundGasPort;
                    if (null != nonRoundPort1)
                    {
                        NonRoundGasPort nonRoundPort2 = port2 as NonRoundGasPort;
                        if (null != nonRoundPort2 && nonRoundPort1.Width == nonRoundPort2.Width && nonRoundPort1.Height == nonRoundPort2.Height)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null-tolerant comparer that orders ports by ID and returns only -1, 0 or 1. Two nulls
        /// give 0, a null first port gives -1 and a null second port gives 1. Otherwise IDs 4 and 7
        /// give -1, 7 and 4 give 1, and equal IDs give 0.
        /// </summary>
        internal static int ComparePortsById(Bentley.Building.Mechanical.Components.Port port1, Bentley.Building.Mechanical.Components.Port port2)
        {
            if (null == port1)
            {
                int result2 = 0;
                if (null != port2)
                {
                    // The bitwise complement of 0 is -1, which sorts a null first port before a
                    // non-null second one.
                    result2 = ~result2;
                }
                return result2;
            }
            if (null == port2)
            {
                return (1);
            }
            if (port1.ID == port2.ID)
                return 0;
            int result = -1;

            // Equal IDs have already returned, so >= here acts as strictly greater and flips -1 to
            // 1.
            if (port1.ID >= port2.ID)
                result = -result;

            return result;
        }
        /// <summary>
        /// Returns true only when the discipline is HVAC, piping, cable tray or instrument and
        /// InstanceDefinedAsClass, called with true, accepts the instance as
        /// networkSystemInfo.Component. Any other discipline returns false without checking the
        /// instance.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNetworkComponent(IECInstance instance, NetworkSystemInfo networkSystemInfo)
        {
            var api = BMECApi.Instance;

            bool retVal = false;

            if (BMdDiscipline.SsDisciplineHVAC == networkSystemInfo.DisciplineEnum
                || BMdDiscipline.SsDisciplinePiping == networkSystemInfo.DisciplineEnum
                || BMdDiscipline.SsDisciplineCableTray == networkSystemInfo.DisciplineEnum
                || BMdDiscipline.SsDisciplineInstrument == networkSystemInfo.DisciplineEnum)
            {

                if (api.InstanceDefinedAsClass(instance, networkSystemInfo.Component, true))
                    retVal = true;

            }

            return retVal;
        }
        /// <summary>
        /// Maps one of six exact, case-sensitive class names to a new empty port object. A null,
        /// empty or unrecognized name returns null.
        /// </summary>
        internal static Port CreatePortFromClassName(string className)
        {
            if ((null != className) && 0 != className.Length)
            {
                Port port = null;
                if (@"FLUID_PORT" == className)
                {
                    port = new FluidPort();
                }
                else if (@"TRAY_PORT" == className)
                {
                    port = new TrayPort();
                }
                else if (@"TAP_PORT" == className)
                {
                    port = new TapPort();
                }
                else if (@"ROUND_GAS_PORT" == className)
                {
                    port = new RoundGasPort();
                }
                else if (@"RECTANGULAR_GAS_PORT" == className)
                {
                    port = new RectangularGasPort();
                }
                else if (@"OVAL_GAS_PORT" == className)
                {
                    port = new OvalGasPort();
                }

                return port;
            }

            return null;
        }
        /// <summary>
        /// Maps 1 to "MAIN_PORT", 2 to "RUN_PORT" and 3 to "BRANCH_PORT". Every other id, including
        /// 0 and negatives, yields an empty string.
        /// </summary>
        internal static string GetPortTypeName(int id)
        {
            string result = "";
            switch (id)
            {
                case 1:
                    {
                        result = "MAIN_PORT";
                        break;
                    }
                case 2:
                    {
                        result = "RUN_PORT";
                        break;
                    }
                default:
                    // The third name is reached through the default branch, so any id other than 3
                    // leaves the result empty.
                    if (id != 3)
                    {
                        break;
                    }
                    result = "BRANCH_PORT";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Extension setter that silently does nothing when the instance is null or has no property
        /// of that name, so callers get no signal that the write was skipped.
        /// </summary>
        internal static void SetDoubleValue(this IECInstance instance, string propName, double val)
        {
            IECPropertyValue propVal;
            if (null != instance)
                propVal = instance.GetPropertyValue(propName);
            else
                propVal = null;
            if (null != propVal)
                propVal.DoubleValue = val;
        }
        /// <summary>
        /// Extension getter that returns 0.0 for a null instance, a missing property or a null
        /// value, so 0.0 alone cannot tell a stored zero from an absent value.
        /// </summary>
        internal static double GetDoubleValue(this IECInstance instance, string propName)
        {
            IECPropertyValue propVal;
            if (null != instance)
                propVal = instance.GetPropertyValue(propName);
            else
                propVal = null;
            return null != propVal && !propVal.IsNull ? propVal.DoubleValue : 0.0;
        }

        /// <summary>
        /// Copies one property from oldInstance to newInstance as a string, or sets the target to
        /// null when the source is null. The source property must exist, because its value is used
        /// without a null check, and newInstance must have a property of the same name. Double
        /// values are re-parsed with the current culture and written with the invariant culture, so
        /// a source string "2,5" parsed under a comma-decimal culture is stored as "2.5".
        /// </summary>
        internal static void CopyPropertyValue(Bentley.ECObjects.Instance.IECInstance newInstance, Bentley.ECObjects.Instance.IECInstance oldInstance, string propertyName)
        {
            Bentley.ECObjects.Instance.IECPropertyValue prVal = oldInstance.FindPropertyValue(propertyName, true, false, false);
            if (prVal.IsNull)
            {
                newInstance[propertyName].SetToNull();
            }
            else
            {
                String val = prVal.StringValue;
                if (prVal.IsPrimitive)
                {
                    if (typeof(System.Double) == (prVal.Type as IECPrimitiveType).NativeCLRType)
                    {
                        val = Double.Parse(prVal.StringValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                newInstance[propertyName].StringValue = val;

            }

        }

        /// <summary>
        /// Scan callback that records the descriptor of the portNumber-th type-22 descriptor,
        /// counting on from the value already in portIndex. For example, with portIndex 0 and
        /// portNumber 2, the descriptors at indexes 0 and 1 are skipped and the third is stored. It
        /// always returns 0, and its type test reads pEd.
        /// </summary>
        internal static unsafe int FindPortByIndex(msElementUnion* pElement, findportinfo* pFindPortInfo, int operation, uint offset, msElementDescr* pEd)
        {
            if (22 == pEd->el.hdr.dhdr.type)
            {
                uint portIndex = pFindPortInfo->portIndex;
                bool foundPort = pFindPortInfo->foundPort;

                if (portIndex == pFindPortInfo->portNumber && foundPort == false)
                {
                    pFindPortInfo->portMsDescr = pEd;
                    pFindPortInfo->foundPort = true;
                    return 0;
                }

                // The matching element returns before this line, so it does not advance portIndex.
                // Later elements keep advancing it, and foundPort prevents a second match.
                pFindPortInfo->portIndex = portIndex + 1;

            }
            return 0;
        }

        /// <summary>
        /// Releases the handle's element descriptor. When the pointer is non-null, the descriptor
        /// is freed with mdlElmdscr_freeAll only if m_isScanCritical is set, and the pointer is
        /// always nulled so the handle no longer refers to it.
        /// </summary>
        internal static unsafe void ClearElementDescr(Bentley.Ustn.Element.ElemHandle* d)
        {
            ElemHandle.ElementDescrPtr ed = d->m_elementDescr;
            if (ed.m_p != null)
            {
                if (d->m_isScanCritical)
                {
                    mdlElmdscr_freeAll((msElementDescr**)&d->m_elementDescr);
                    d->m_isScanCritical = false;
                }
                d->m_elementDescr.m_p = null;
            }
        }

        /// <summary>
        /// Tears down an element handle in a fixed order: the descriptor is cleared first, vx runs
        /// only when an element reference is present, and nx runs last in every case.
        /// </summary>
        internal static unsafe void DestroyElemHandle(Bentley.Ustn.Element.ElemHandle* d)
        {
            ClearElementDescr(d);
            if (d->m_elemRef.m_p != null)
            {
                vx(d);
            }
            nx(d);
        }

        /// <summary>
        /// Treats the edit handle pointer as a plain element handle pointer, so an edit handle gets
        /// exactly the same teardown. This relies on the edit handle beginning with the ElemHandle
        /// layout.
        /// </summary>
        internal static unsafe void DestroyEditElemHandle(Bentley.Ustn.Element.EditElemHandle* d)
        {
            DestroyElemHandle((ElemHandle*)d);
        }
        /// <summary>
        /// Case-insensitive check for a fixed lowercase substring in the spec name; a null or empty
        /// name gives false. ToLower uses the current culture.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool isLindabSpec(string specName)
        {
            if (null != specName && "" != specName)
            {
                return specName.ToLower().Contains("lindab");
            }
            return false;
        }

        /// <summary>
        /// Changes the vector in place: each component is replaced by its absolute value and the
        /// result is normalized, so (-3, 4, 0) becomes (0.6, 0.8, 0).
        /// </summary>
        internal static unsafe void vector_fabs(_dPoint3d* pVec)
        {
            pVec->x = Math.Abs(pVec->x);
            pVec->y = Math.Abs(pVec->y);
            pVec->z = Math.Abs(pVec->z);
            mdlVec_normalize2(pVec);
        }
        /// <summary>
        /// Writes managedPoint into the native point through ComponentHelper. When inUORs is set,
        /// it then multiplies all three coordinates by the mdlModelRef_getUorPerSub value of the
        /// active model; with a factor of 1000, (1, 2, 0) becomes (1000, 2000, 0).
        /// </summary>
        internal static unsafe void ConvertToNativePoint(_dPoint3d* nativePoint, DPoint3d managedPoint, [MarshalAs(UnmanagedType.U1)] bool inUORs)
        {
            double uorPerStorage;

            IntPtr nativePointer = new IntPtr(nativePoint);
            ComponentHelper.Instance.ConvertToNativePoint3d(nativePointer, managedPoint);

            if (inUORs)
            {
                uorPerStorage = mdlModelRef_getUorPerSub(mdlModelRef_getActive());
                nativePoint->x *= uorPerStorage;
                nativePoint->y *= uorPerStorage;
                nativePoint->z *= uorPerStorage;
            }
        }
        /// <summary>
        /// Case-insensitive lookup from eight discipline names to the enum. An unrecognized name
        /// returns default(BMdDiscipline), the enum's zero value, and a null name throws at
        /// ToLower.
        /// </summary>
        internal static BMdDiscipline GetDisciplineFromName(string discipline)
        {
            BMdDiscipline disciplineEnum = default(BMdDiscipline);

            string disciplineLower = discipline.ToLower();

            if ("hvac" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplineHVAC;
            }
            else if ("plumbing" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplinePlumbing;
            }
            else if ("electrical" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplineElectrical;
            }
            else if ("piping" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplinePiping;
            }
            else if ("support" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsSupport;
            }
            else if ("equipment" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplineEquipment;
            }
            else if ("cabletray" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplineCableTray;
            }
            else if ("instrument" == disciplineLower)
            {
                disciplineEnum = BMdDiscipline.SsDisciplineInstrument;
            }
            return disciplineEnum;
        }

        /// <summary>
        /// A null reference returns null instead of being passed to
        /// mdlTFElementRef_GetOutermostParent.
        /// </summary>
        internal static unsafe IElementRef* GetOutermostParent(IElementRef* childRef)
        {
            if (null == childRef)
            {
                return null;
            }
            return mdlTFElementRef_GetOutermostParent(childRef);
        }

        /// <summary>
        /// Computes mainRadius minus sqrt(|mainRadius² − branchRadius²|). Radii 5 and 3 give 5 − 4
        /// = 1, and equal radii give the full main radius. The absolute value keeps a branch radius
        /// larger than the main radius from producing NaN.
        /// </summary>
        internal static double GetIntersectionDepth(double mainRadius, double branchRadius)
        {
            return mainRadius - Math.Sqrt(System.Math.Abs(pow(mainRadius, 2) - pow(branchRadius, 2)));
        }
        /// <summary>
        /// Computes the branch offset from the OUTSIDE_DIAMETER values of each object's first port,
        /// so both objects must have at least one port. At exactly 90 degrees the offset is the
        /// intersection depth of the two outer radii. At any other angle it is half the branch
        /// diameter divided by the tangent of the angle, after the angle is multiplied by the value
        /// at fc_piover180P.
        /// </summary>
        internal static unsafe double GetBranchOffset(BMECObject mainObject, BMECObject branchObject, double angle, string branchCode)
        {
            var api = BMECApi.Instance;
            double offSetVal;

            double branchOD = BMECApi.GetDoubleProperty(branchObject.Ports[0].Instance, ("OUTSIDE_DIAMETER"));
            double mainOD = BMECApi.GetDoubleProperty(mainObject.Ports[0].Instance, ("OUTSIDE_DIAMETER"));

            // The 90-degree test is an exact floating-point comparison, so 89.9999 takes the
            // tangent branch.
            if (angle == 90.0)
            {
                double branchRadius;
                branchRadius = branchOD * 0.5;
                offSetVal = GetIntersectionDepth(mainOD * 0.5, branchRadius);
                // When the branch code contains STUB_IN and the main's INSIDE_DIAMETER is
                // positive, that diameter replaces the main's outside diameter. For example, main
                // OD 10, main ID 8 and branch OD 6 give 4 − sqrt(7) ≈ 1.35 instead of 1.
                if (branchCode.Contains(@"STUB_IN"))
                {
                    double mainIDOrODradius = BMECApi.GetDoubleProperty(mainObject.Ports[0].Instance, @"INSIDE_DIAMETER");
                    if (mainIDOrODradius > 0.0)
                    {
                        offSetVal = GetIntersectionDepth(mainIDOrODradius * 0.5, branchRadius);
                    }
                }
            }
            else
            {
                offSetVal = branchOD * 0.5 / System.Math.Tan(*fc_piover180P * angle);
            }
            return offSetVal;
        }
        /// <summary>
        /// Returns the absolute value of the radius divided by the sine of the angle, after the
        /// angle is multiplied by the value at fc_piover180P. An angle whose sine is zero divides
        /// by zero.
        /// </summary>
        internal static unsafe double GetTapOffset(double tappedPipeRadius, double angle)
        {
            return abs(tappedPipeRadius / Math.Sin(angle * *fc_piover180P));
        }
        /// <summary>
        /// Copies one property as a string. Returns 0 on success, or 32768 when the name is null or
        /// empty, either property is missing, the destination is read-only, or the source value is
        /// null. source and dest themselves must not be null.
        /// </summary>
        internal static int CopyStringProperty(IECInstance dest, IECInstance source, string propName)
        {
            if (!((null == propName) || (@"" == propName)))
            {
                IECPropertyValue instPropValSource = source.FindPropertyValue(propName, true, false, false);
                IECPropertyValue instPropValDest = dest.FindPropertyValue(propName, true, false, false);
                if (null != instPropValSource && null != instPropValDest && false == instPropValDest.IsReadOnly && false == instPropValSource.IsNull)
                {
                    instPropValDest.StringValue = instPropValSource.StringValue;
                    return 0;
                }
                return 32768;
            }

            return 32768;
        }

        /// <summary>
        /// Follows the same rules and return codes as CopyStringProperty, but copies through
        /// DoubleValue, so no string formatting or culture is involved.
        /// </summary>
        internal static int CopyDoubleProperty(IECInstance dest, IECInstance source, string propName)
        {
            if (!((null == propName) || (@"" == propName)))
            {
                IECPropertyValue instPropValSource = source.FindPropertyValue(propName, true, false, false);
                IECPropertyValue instPropValDest = dest.FindPropertyValue(propName, true, false, false);
                if (null != instPropValSource && null != instPropValDest && false == instPropValDest.IsReadOnly && false == instPropValSource.IsNull)
                {
                    instPropValDest.DoubleValue = instPropValSource.DoubleValue;
                    return 0;
                }
                return 32768;
            }

            return 32768;
        }
    }

}
