/*
 * Runs queries for engineering-component instances through BMPersistenceService, and limits each
 * query to the "Bentley.DGNECPlugin" provider through extended parameters. It walks native element
 * and model references to link ports, components and referenced models. It keeps the active
 * pipeline and segment in m_pipeLine and m_segment. SetActivePipeline fills both fields, creating
 * and committing a segment when none exists, and GetActivePipeline and GetActiveSegment read them
 * back. RebuildGuidCache empties the instance manager's GUID cache and refills it from the active
 * model. Depending on configuration variables, it may give new GUIDs to instances whose GUID is
 * missing or duplicated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem;
using Bentley.Ustn;
using Bentley.Building.Mechanical.Components;
using Bentley.Collections;
using Bentley.Plant.Utilities;
using Bentley.OPMS.Common;
using Bentley.OPMS.Client.Common;
using Bentley.ECObjects.XML;
using Bentley.ECSystem.Repository;
using Bentley.OPMS.Client.MSHelpers;
using Bentley.DGNECPlugin.Export;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Static pointer wrappers, each forwarding to the Mdl call of the same name, so the API
    /// methods below reach these native functions through one unsafe class.
    /// </summary>
    internal static unsafe class ModelRefNativeMethods
    {
        // ustation.dll's functions, forwarded to the host stand-in
        internal static DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();

        /// <summary>
        /// FindPortInstanceAtPoint uses the result as the divisor of its tolerance, so it is
        /// expected to be nonzero for the active model.
        /// </summary>
        internal static double mdlModelRef_getUorPerSub(DgnModelRef* modelRef) => Mdl.mdlModelRef_getUorPerSub(modelRef);

        /// <summary>
        /// Returns an int that callers treat as a flag: IsInstanceFromReferencedModel counts any
        /// nonzero value as "is a reference".
        /// </summary>
        internal static int mdlModelRef_isReference(DgnModelRef* modelRef) => Mdl.mdlModelRef_isReference(modelRef);

        /// <summary>
        /// Returns the parent of an element reference; GetComponentInstance calls it in a loop
        /// until it returns null.
        /// </summary>
        internal static IElementRef* elementRef_getParent(IElementRef* elementRef) => Mdl.elementRef_getParent(elementRef);
    }

    public partial class BMECApi
    {
        /// <summary>
        /// Finds the instances of a class whose property has the given value
        /// </summary>
        /// <param name="connection">Connection to query, the default connection is used when null</param>
        /// <param name="classType">Name of the class to search</param>
        /// <param name="propertyName">Name of the property to compare</param>
        /// <param name="propertyValue">Value the property must have</param>
        /// <param name="isPolyMorphic">True to include derived classes</param>
        /// <returns>List of the matching instances</returns>
        public ECInstanceList FindInstances(RepositoryConnection connection, string classType, string propertyName, string propertyValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isPolyMorphic)
        {
            // An unknown class or property gives an empty list, not null, and no query runs;
            // callers can iterate the result without a null check.
            ECInstanceList foundInstances = new ECInstanceList();
            IECClass ecClass = BMECInstanceManager.Instance.Schema.GetClass(classType);
            if (null == ecClass)
                return foundInstances;

            // The property must be defined on the class itself as seen through its indexer; an
            // unknown property name ends the search before the query is built.
            IECProperty ecProperty = ecClass[propertyName];
            if (null == ecProperty)
                return foundInstances;

            // Equality test of the named property against the caller's string value; this is the
            // only where-clause condition.
            Expression whereExpression = new Expression(RelationalOperator.EQ, propertyName, propertyValue);
            ECQuery query;
            // The polymorphic branch registers the class through AddSearchClass so derived classes
            // match too; the other branch builds the query from the single class only.
            if (isPolyMorphic)
            {
                query = new ECQuery();
                query.AddSearchClass(ecClass, isPolyMorphic);
            }
            else
            {
                query = new ECQuery(new IECClass[] { ecClass });
            }
            query.WhereClause.Add(whereExpression);

            // The select clause names just the compared property instead of all properties.
            List<IECProperty> selectedProperties = new List<IECProperty>();
            selectedProperties.Add(ecProperty);
            query.SelectClause.SelectedProperties = selectedProperties;

            // The provider filter restricts the query to the "Bentley.DGNECPlugin" provider;
            // GetClassInstances, GetClassInstancesByGuid and FindRelatedInstances build the same
            // filter.
            IExtendedParameters extendedParameters = Bentley.Collections.ExtendedParameters.Create();
            List<string> providers = new List<string>();
            providers.Add("Bentley.DGNECPlugin");
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, new ProviderFilter(true, providers));

            // A null connection falls back to the Connection property of this API.
            RepositoryConnection queryConnection = (null != connection) ? connection : Connection;
            // The results object is disposed when the using block ends, so each element is copied
            // into the list first.
            using (QueryResults results = BMPersistenceService.ExecuteQuery(queryConnection, query, -1, extendedParameters))
            {
                for (int index = 0; index < results.Count; index++)
                {
                    foundInstances.Add(results.GetElement(index));
                }
            }
            return foundInstances;
        }

        /// <summary>
        /// Convenience overload that searches only the exact class, never derived ones.
        /// </summary>
        public ECInstanceList FindInstances(RepositoryConnection connection, string classType, string propertyName, string propertyValue)
        {
            return FindInstances(connection, classType, propertyName, propertyValue, false);
        }

        /// <summary>
        /// Convenience overload that uses the default connection and an exact-class search.
        /// </summary>
        public ECInstanceList FindInstances(string classType, string propertyName, string propertyValue)
        {
            return FindInstances(null, classType, propertyName, propertyValue);
        }

        /// <summary>
        /// Returns all instances of a class keyed by their instance id
        /// </summary>
        /// <param name="className">Name of the class</param>
        /// <returns>Table of instance id to instance</returns>
        public Hashtable GetClassInstances(string className)
        {
            // Keyed by InstanceId through Hashtable.Add, which throws ArgumentException if two
            // results share an instance id.
            Hashtable classInstances = new Hashtable();
            // Looks the class up through the schema indexer; an unknown name returns the empty
            // table without querying.
            IECClass ecClass = BMECInstanceManager.Instance.Schema[className];
            if (null == ecClass)
                return classInstances;

            ECQuery query = new ECQuery(new IECClass[] { ecClass });
            // Unlike FindInstances, all properties are requested so the stored instances carry
            // their full data.
            query.SelectClause.SelectAllProperties = true;

            IExtendedParameters extendedParameters = Bentley.Collections.ExtendedParameters.Create();
            List<string> providers = new List<string>();
            providers.Add("Bentley.DGNECPlugin");
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, new ProviderFilter(true, providers));

            using (QueryResults results = BMPersistenceService.ExecuteQuery(Connection, query, -1, extendedParameters))
            {
                // The related-instance selection of the container query is cleared before any
                // element is read from the results.
                results.ContainerQuery.SelectClause.SelectedRelatedInstances.Clear();
                for (int index = 0; index < results.Count; index++)
                {
                    IECInstance ecInstance = results.GetElement(index);
                    // Null elements are skipped rather than stored under a key.
                    if (null != ecInstance)
                        classInstances.Add(ecInstance.InstanceId, ecInstance);
                }
            }
            return classInstances;
        }

        /// <summary>
        /// Returns the instances of a class keyed by their GUID
        /// </summary>
        /// <param name="className">Name of the class</param>
        /// <param name="isPolymorphic">True to include derived classes</param>
        /// <returns>Table of GUID to instance</returns>
        public Hashtable GetClassInstancesByGuid(string className, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isPolymorphic)
        {
            // Keyed by the GUID property's string value instead of the instance id.
            Hashtable guidInstances = new Hashtable();
            IECClass ecClass = BMECInstanceManager.Instance.Schema[className];
            if (null == ecClass)
                return guidInstances;

            ECQuery query = new ECQuery();
            // The caller's flag decides whether derived classes are searched.
            query.AddSearchClass(ecClass, isPolymorphic);
            query.SelectClause.SelectAllProperties = true;

            IExtendedParameters extendedParameters = Bentley.Collections.ExtendedParameters.Create();
            List<string> providers = new List<string>();
            providers.Add("Bentley.DGNECPlugin");
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, new ProviderFilter(true, providers));

            using (QueryResults results = BMPersistenceService.ExecuteQuery(Connection, query, -1, extendedParameters))
            {
                // Same clearing of related-instance selection as in GetClassInstances, done before
                // elements are read.
                results.ContainerQuery.SelectClause.SelectedRelatedInstances.Clear();
                for (int index = 0; index < results.Count; index++)
                {
                    IECInstance ecInstance = results.GetElement(index);
                    if (null == ecInstance)
                        continue;

                    // Instances without a GUID property, or with a null value, are left out. For a
                    // repeated GUID only the first instance is kept: if two instances both hold
                    // "A", the first is stored and the second is skipped without error.
                    IECPropertyValue guidValue = ecInstance.GetPropertyValue("GUID");
                    if (null != guidValue && !guidValue.IsNull && !guidInstances.ContainsKey(guidValue.StringValue))
                        guidInstances.Add(guidValue.StringValue, ecInstance);
                }
            }
            return guidInstances;
        }

        /// <summary>
        /// Finds the port of a component at a point, using one sub unit of the active model as tolerance
        /// </summary>
        /// <param name="componentInstance">Component holding the ports</param>
        /// <param name="pPoint">Point to test</param>
        /// <returns>Instance of the port or NULL</returns>
        public unsafe IECInstance FindPortInstanceAtPoint(IECInstance componentInstance, _dPoint3d* pPoint)
        {
            // Tolerance is the reciprocal of the active model's UORs per sub unit; with 1000 per
            // sub unit the tolerance passed on is 0.001. The three-argument overload does the
            // actual search.
            double tolerance = 1.0 / ModelRefNativeMethods.mdlModelRef_getUorPerSub(ModelRefNativeMethods.mdlModelRef_getActive());
            return FindPortInstanceAtPoint(componentInstance, pPoint, tolerance);
        }

        /// <summary>
        /// Returns the component that owns a port
        /// </summary>
        /// <param name="portInstance">Instance of the port</param>
        /// <returns>Instance of the owning component or NULL</returns>
        public unsafe IECInstance GetComponentInstance(IECInstance portInstance)
        {
            // Uses the shared Instance rather than this object for the element lookups.
            BMECApi api = Instance;
            if (null == portInstance)
                return null;

            DgnModelRef* modelRef;
            IElementRef* elementRef;
            string instanceKey = null;
            // Without element reference info for the port, the owning component can't be found, so
            // null is returned.
            if (!api.GetElementRefInfo(out modelRef, out elementRef, out instanceKey, portInstance))
                return null;

            // Climbs to the top of the parent chain. A port element P whose parent is C, where C
            // has no parent, leaves elementRef at C. An element with no parent stays itself.
            IElementRef* parentRef = ModelRefNativeMethods.elementRef_getParent(elementRef);
            while (null != parentRef)
            {
                elementRef = parentRef;
                parentRef = ModelRefNativeMethods.elementRef_getParent(parentRef);
            }

            // Covers the case where GetElementRefInfo succeeded but gave a null element reference.
            if (null == elementRef)
                return null;

            // The instance is looked up on the top element within the model reference found for
            // the port.
            return api.FindQueriedInstance(elementRef, modelRef);
        }

        /// <summary>
        /// Returns the instances related to an instance through a relationship
        /// </summary>
        /// <param name="args">Class, instance, relationship and direction to follow</param>
        /// <returns>List of related instances, NULL when no arguments are given</returns>
        public List<IECInstance> FindRelatedInstances(RelatedInstanceArgs args)
        {
            // Null arguments give null, while valid arguments that match nothing give an empty
            // list.
            if (null == args)
                return null;

            List<IECInstance> relatedInstances = new List<IECInstance>();
            BMECInstanceManager instanceManager = BMECInstanceManager.Instance;

            // The query starts from the caller's class; all its properties are selected so the
            // related instances come back with it.
            ECQuery query = new ECQuery(new IECClass[] { args.ClassDefinition });
            query.SelectClause.SelectAllProperties = true;
            // An empty InstanceId adds no id filter, so every instance of the class matches, but
            // only the first result is read below.
            if (args.InstanceId.Length > 0)
            {
                ECInstanceIdExpression idExpression = new ECInstanceIdExpression(new string[] { args.InstanceId });
                query.WhereClause.Add(idExpression);
            }

            // The specifier follows the named relationship in the given direction to the given
            // class; IsRelatedPolyMorphic lets derived related classes match as well.
            QueryRelatedClassSpecifier relatedClassSpecifier = new QueryRelatedClassSpecifier(instanceManager.Schema, null, args.RelationshipName, args.Direction, args.ClassName);
            relatedClassSpecifier.IsRelatedPolyMorphic = true;
            query.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(relatedClassSpecifier, true));

            IExtendedParameters extendedParameters = Bentley.Collections.ExtendedParameters.Create();
            List<string> providers = new List<string>();
            providers.Add("Bentley.DGNECPlugin");
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, new ProviderFilter(true, providers));

            // Here the result may be null, so it is checked before the using block disposes it.
            QueryResults results = BMPersistenceService.ExecuteQuery(Connection, query, -1, extendedParameters);
            if (null != results)
            {
                using (results)
                {
                    if (results.Count > 0)
                    {
                        // Only the first returned instance is used; the related instances are
                        // taken from its relationship instances.
                        foreach (IECRelationshipInstance relationship in results.GetElement(0).GetRelationshipInstances())
                        {
                            // A forward direction collects the target of each relationship, any
                            // other direction collects the source.
                            if (RelatedInstanceDirection.Forward == args.Direction)
                                relatedInstances.Add(relationship.Target);
                            else
                                relatedInstances.Add(relationship.Source);
                        }
                    }
                }
            }
            return relatedInstances;
        }

        /// <summary>
        /// Flags if the instance lives in a referenced model
        /// </summary>
        /// <param name="ecInst">Instance to test</param>
        /// <returns>True if the instance comes from a reference attachment</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool IsInstanceFromReferencedModel(IECInstance ecInst)
        {
            DgnModelRef* modelRef;
            IElementRef* elementRef;
            string instanceKey = null;
            bool isReferenced = false;
            // True only when every check passes, in this order. The reference info must be found,
            // and both pointers must be non-null before they go to the native call. The model must
            // differ from the active one, and the native reference flag must be nonzero.
            if (GetElementRefInfo(out modelRef, out elementRef, out instanceKey, ecInst) &&
                null != elementRef &&
                null != modelRef &&
                modelRef != ModelRefNativeMethods.mdlModelRef_getActive() &&
                0 != ModelRefNativeMethods.mdlModelRef_isReference(modelRef))
            {
                isReferenced = true;
            }
            return isReferenced;
        }

        /// <summary>
        /// Looks up a duct coupling in the spec
        /// </summary>
        /// <param name="specName">Name of the spec</param>
        /// <param name="width">Diameter for round ducts, width otherwise</param>
        /// <param name="depth">Height for oval ducts</param>
        /// <param name="shape">Shape of the duct end</param>
        /// <param name="joinType">Join type, ignored when empty</param>
        /// <returns>First coupling found or NULL</returns>
        public IECInstance GetCouplingInstance(string specName, double width, double depth, BMdEndShape shape, string joinType)
        {
            Hashtable propertyValues = new Hashtable();
            BMECInstanceManager instanceManager = BMECInstanceManager.Instance;
            IECClass couplingClass;
            // A round end searches HVAC_ROUND_COUPLING by MAIN_DIAMETER. Any other shape takes the
            // oval branch and searches HVAC_OVAL_COUPLING with width and depth as MAIN_WIDTH and
            // MAIN_HEIGHT.
            if (BMdEndShape.Round == shape)
            {
                propertyValues.Add("MAIN_DIAMETER", width);
                propertyValues.Add("COMPONENT_SHAPE", "ROUND");
                couplingClass = instanceManager.Schema["HVAC_ROUND_COUPLING"];
            }
            else
            {
                propertyValues.Add("MAIN_WIDTH", width);
                propertyValues.Add("MAIN_HEIGHT", depth);
                propertyValues.Add("COMPONENT_SHAPE", "OVAL");
                couplingClass = instanceManager.Schema["HVAC_OVAL_COUPLING"];
            }

            // JOINTYPE becomes a search criterion only when joinType differs from the empty
            // string.
            if ("" != joinType)
                propertyValues.Add("JOINTYPE", joinType);

            // The spec query gets the coupling class, the property criteria and the spec name, and
            // only the first match is returned.
            ECInstanceList specResults = RunSpecQuery(couplingClass, propertyValues, specName, false, "");
            if (null != specResults && 0 != specResults.Count)
                return specResults[0];

            return null;
        }

        #region Pipe and Segment Support

        /// <summary>
        /// Sets the pipeline and segment to be used when placing components.
        /// This function handles creating segment for it if none exists.
        /// </summary>
        /// <param name="pipeline">PIPING_NETWORK_SYSTEM, TRAY_NETWORK_SYSTEM or HVAC_NETWORK_SYSTEM instance</param>
        public void SetActivePipeline(IECInstance pipeline)
        {
            // Null clears both the active pipeline and the active segment.
            if (null == pipeline)
            {
                m_pipeLine = null;
                m_segment = null;
                return;
            }

            unsafe
            {
                IElementRef* eRef = GetElementRef(pipeline);
                DgnUtilities dgnUtils = DgnUtilities.GetInstance();
                // A pipeline with no element reference, or one referenced out, returns at once and
                // leaves the current pipeline and segment untouched.
                if (0 == (int)eRef || dgnUtils.IsECInstanceReferencedOut(pipeline))
                {
                    return;
                }

                NetworkSystemInfo sysInfo = null;
                // The class name picks the network type; a class other than the three listed
                // returns below without changing the active state.
                if ("PIPING_NETWORK_SYSTEM" == pipeline.ClassDefinition.Name)
                {
                    sysInfo = new NetworkSystemInfo((ushort)NetworkSystemType.Pipe);
                }
                else if ("TRAY_NETWORK_SYSTEM" == pipeline.ClassDefinition.Name)
                {
                    sysInfo = new NetworkSystemInfo((ushort)NetworkSystemType.Tray);
                }
                else if ("HVAC_NETWORK_SYSTEM" == pipeline.ClassDefinition.Name)
                {
                    sysInfo = new NetworkSystemInfo((ushort)NetworkSystemType.HVAC);
                }

                if (null == sysInfo)
                {
                    return;
                }

                // The active pipeline is replaced by its fully loaded instance, and the segment is
                // reset so it comes only from the search or creation below.
                m_pipeLine = FindAllInformationOnInstance(pipeline);
                m_segment = null;
                IECRelationshipInstanceCollection relationships = m_pipeLine.GetRelationshipInstances();
                if (null != relationships)
                {
                    foreach (IECRelationshipInstance relationship in relationships)
                    {
                        // The first relationship whose source is the loaded pipeline object and
                        // whose target class matches the network's segment class supplies the
                        // segment. That segment is then fully loaded as well.
                        if ((m_pipeLine == relationship.Source) &&
                            relationship.Target.ClassDefinition.Name.Equals(sysInfo.NetworkSegment))
                        {
                            m_segment = relationship.Target;
                            m_segment = FindAllInformationOnInstance(m_segment);
                            break;
                        }
                    }
                }

                ChangeSet cs;
                IECRelationshipInstance relInst;

                // A segment is created only when none was found and no Mcs operation is in
                // progress; otherwise m_segment may remain null.
                if (null == m_segment && false == IsMcsOperationInProgress)
                {
                    m_segment = BMECInstanceManager.Instance.CreateECInstance(sysInfo.NetworkSegment);
                    m_segment.InstanceId = "mechanical";
                    IECPropertyValue pValue = m_segment.GetPropertyValue("NAME");
                    if (null != pValue && !pValue.IsReadOnly)
                    {
                        // The name is the pipeline's display name plus "-seg-1"; a pipeline shown
                        // as "L100" yields "L100-seg-1". The name is only set when the property
                        // exists and is writable.
                        pValue.StringValue = SchemaUtilities.GetDisplayNameForECInstance(pipeline) + "-seg-1";
                    }
                    string designState = null;
                    pValue = pipeline.GetPropertyValue("DESIGN_STATE");
                    // DESIGN_STATE is copied only when the pipeline has a non-empty value and the
                    // new segment class defines the property.
                    if (null != pValue && pValue.TryGetStringValue(out designState) && !string.IsNullOrEmpty(designState))
                    {
                        pValue = m_segment.GetPropertyValue("DESIGN_STATE");
                        if (null != pValue)
                        {
                            m_segment["DESIGN_STATE"].StringValue = designState;
                        }
                    }
                    // The relationship links the pipeline as source to the new segment as target,
                    // using the network's system-to-segment relationship class.
                    relInst = (IECRelationshipInstance)BMECInstanceManager.Instance.CreateECInstance(sysInfo.NetworkSystemToNetworkSegmentRelation);
                    relInst.Source = m_pipeLine;
                    relInst.Target = m_segment;
                    cs = new ChangeSet();

                    // One change set marks the pipeline modified and the segment and relationship
                    // new, so all three are committed together. The segment is then reloaded to
                    // pick up the persisted data.
                    using (cs)
                    {
                        cs.Add(m_pipeLine, ChangeSetElementState.Modified);
                        cs.Add(m_segment, ChangeSetElementState.New);
                        cs.Add(relInst, ChangeSetElementState.New);
                        BMPersistenceService.CommitChangeSet(Connection, cs);
                        m_segment = FindAllInformationOnInstance(m_segment);
                    }
                }
                // sysInfo is disposed only if it implements IDisposable.
                IDisposable disposableSysInfo = sysInfo as IDisposable;
                if (null != disposableSysInfo)
                {
                    disposableSysInfo.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the instance of the pipeline or NULL if none exists
        /// </summary>
        /// <returns>Instance of pipeline</returns>
        public IECInstance GetActivePipeline()
        {
            return m_pipeLine;
        }

        /// <summary>
        /// Returns the instance of the segment or NULL if none exists
        /// </summary>
        /// <returns>Instance of segment</returns>
        public IECInstance GetActiveSegment()
        {
            return m_segment;
        }

        /// <summary>
        /// Sets the segment to be used when placing new elements
        /// </summary>
        /// <param name="segment">Instance of NETWORK_SEGMENT</param>
        public void SetActiveSegment(IECInstance segment)
        {
            // Stores the given instance as is, with no class check and no persistence; a later
            // SetActivePipeline call replaces it.
            m_segment = (segment);
        }

        #endregion

        /// <summary>
        /// Useful to get a pipeline Instance based on the name of the pipeline
        /// </summary>
        public IECInstance GetPipelineInstance(string pipelineName) {
            // The preferences assembly is loaded by name at runtime and reached only through
            // reflection. Its static GetInstance is called with no arguments to get the dialog
            // object.
            Assembly useAssembly = Assembly.Load("Bentley.Plant.StandardPreferences");

            object dlgStandardPreferenceInstance = 
                        useAssembly.GetType("Bentley.Plant.StandardPreferences.DlgStandardPreference").
                        GetMethod("GetInstance").Invoke(null, null);

            // GetInstanceFromTable receives the network system value from NetworkSysInfo and the
            // pipeline name, in that order; its result is cast to IECInstance.
            object [] parmsFromTable = new Object[2];
            parmsFromTable[0] = NetworkSysInfo.NetworkSystem;
            parmsFromTable[1] = pipelineName;
            
            return (IECInstance)(useAssembly.GetType("Bentley.Plant.StandardPreferences.DlgStandardPreference").
                        GetMethod("GetInstanceFromTable").Invoke(dlgStandardPreferenceInstance, parmsFromTable));
        }
        /// <summary>
        /// Call to display the MicroStation message center - the one that shows on the alert menu
        /// </summary>
        /// <param name="message">Message to show to the user</param>
        /// <param name="detailedMessage">More details if needed</param>
        public void ShowInfoMessage(string message, string detailedMessage)
        {
            // Sends the text to the message center at information level.
            SendToMessageCenter(MessageCenterAction.Message_Info, message, detailedMessage);
        }

        /// <summary>
        /// Call to get the object connected to another object
        /// </summary>
        /// <param name="bmEcObject"> Pointer to BMECObject that has a Port at a location, typically the BMECObject that is wrapping the ActiveElement.</param>
        /// <param name="pPoint">Pointer to a buildable location, i.e. the flange of a pipe, on the BMECObject that has a Port at it.</param>
        /// <returns>Pointer to the BMECObject that is bulidably connected to the other BMECObject</returns>
        public unsafe BMECObject GetConnectedObjectAtPoint(BMECObject bmEcObject, _dPoint3d* pPoint)
        {
            // Chain: the port at the point, then the port connected to it, then the component
            // owning that port, then a new BMECObject wrapping it. A null at any step ends with
            // null.
            BMECApi api = BMECApi.Instance;
            Port eCPort = bmEcObject.GetPortAtPoint(pPoint);
            if (null == eCPort)
                return null;

            IECInstance connectedPort = api.FindConnectedPort(eCPort.Instance);
            IECInstance outputEcObject = null;
            if (null != connectedPort)
                outputEcObject = api.GetComponentInstance(connectedPort);

            BMECObject outputBmecObject = null;
            if (null != outputEcObject)
            {
                // The BMECObject is built before the component instance is disposed; disposal
                // happens only when the instance implements IDisposable.
                outputBmecObject = new BMECObject(outputEcObject);
                IDisposable disposableComponent = outputEcObject as IDisposable;
                if (null != disposableComponent)
                    disposableComponent.Dispose();
            }

            // The connected port is disposed after use, again only when it implements IDisposable.
            if (null != connectedPort)
            {
                IDisposable disposablePort = connectedPort as IDisposable;
                if (null != disposablePort)
                    disposablePort.Dispose();
            }

            return (outputBmecObject);
        }

        /// <summary>
        /// Flags if the instance is from a PSDS file
        /// </summary>
        /// <param name="ecInstance">Instance to test</param>
        /// <returns>True if the instance was created from a PSDS file</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsPSDSComponent(IECInstance ecInstance)
        {
            // The test is a case-sensitive match of the class's schema name against "ams"; no
            // property is read.
            if (string.Compare(ecInstance.ClassDefinition.Schema.Name, "ams", false) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flags if the instance is from a PDS file
        /// </summary>
        /// <param name="ecInstance">Instance to test</param>
        /// <returns>True if the instance was created from a PDX file</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsPDSComponent(IECInstance ecInstance)
        {
            // An instance without a PDX_STATE property counts as PDS only if it is a PORT. It also
            // needs a DEVICE_HAS_PORT relationship whose source device is itself a PDS component,
            // checked by recursion.
            IECPropertyValue pValue = ecInstance.GetPropertyValue("PDX_STATE");
            if (null == pValue)
            {
                if (false != InstanceDefinedAsClass(ecInstance, "PORT", true))
                {
                    IECInstance tmpReferencedInstance = FindAllInformationOnInstance(ecInstance);

                    foreach (IECRelationshipInstance instance in tmpReferencedInstance.GetRelationshipInstances())
                    {
                        IECInstance sourceInstance = instance.Source;
                        if (false != InstanceDefinedAsClass(instance, "DEVICE_HAS_PORT", true) && false != IsPDSComponent(sourceInstance))
                            return true;
                    }
                }
                return false;
            }

            string pValueString = null;
            // With the property present, the value must be exactly one of the three PDX states; an
            // empty or unreadable value returns false.
            if (true == pValue.TryGetStringValue(out pValueString) && 0 != pValueString.Length)
            {
                string[] pdsValues = new string[3] { "PDX_ORIGINAL", "PDX_UPGRADE_ERROR", "PDX_UPGRADED" };

                for (int xx = 0; xx < pdsValues.Length; xx++)
                {
                    if (pdsValues[xx] == pValueString)
                        return true;
                }
            }

            return (false);
        }

        public unsafe void RebuildGuidCache()
        {
            // The cache is emptied first, so if the loop throws it is left holding only the GUIDs
            // added before the failure.
            BMECInstanceManager.Instance.GuidCache.Clear();
            List<string> selectProperties = new List<string>();
            selectProperties.Add("GUID");
            selectProperties.Add("PDX_STATE");
            BMECInstanceManager bmInstance = BMECInstanceManager.Instance;
            // With OPM_AUTOFIX_GUID set to "1", the filter keeps only instances with a GUID that
            // are modifiable. Otherwise it selects just the GUID and PDX_STATE properties.
            string autoFixGuidValue = BMECInstanceManager.FindConfigVariableName("OPM_AUTOFIX_GUID");
            McsEcFilter ecFilter;
            if (("1" == autoFixGuidValue))
            {
                ecFilter = new McsEcFilter(BMECInstanceManager.Instance.Schema, McsEcFilterOptions.OnlyInstancesWithGUID | McsEcFilterOptions.OnlyModifiableInstances);
            }
            else
            {
                ecFilter = new McsEcFilter(BMECInstanceManager.Instance.Schema, selectProperties);
            }
            DgnECInstanceIterator instanceIterator = null;

            try
            {
                // The iterator walks the instances of the active model through the DGN connection
                // and the filter chosen above.
                IntPtr activeModelRef = ElementGraphics.ActiveModelPtr;
                BMECInstanceManager instance = BMECInstanceManager.Instance;
                instanceIterator = new DgnECInstanceIterator(DgnUtilities.GetInstance().GetDGNConnection(),
                    instance.Schema, activeModelRef, false, ecFilter, Bentley.Collections.ExtendedParameters.Create());
                foreach (IECInstance ecInstance in instanceIterator)
                {
                    IECPropertyValue guidValue = ecInstance.GetPropertyValue("GUID");
                    // A GUID counts as present only if it is non-null and not blank after
                    // trimming; a value of spaces takes the missing-GUID branch.
                    if (null != guidValue && false == guidValue.IsNull && guidValue.StringValue.Trim() != string.Empty)
                    {
                        string tmpGuid = guidValue.StringValue;
                        try
                        {
                            bmInstance = BMECInstanceManager.Instance;
                            // The cache maps GUID to InstanceId; the catch below treats an
                            // ArgumentException from Add as a duplicate GUID.
                            bmInstance.GuidCache.Add(tmpGuid, ecInstance.InstanceId);
                        }
                        catch (ArgumentException)
                        {
                            bmInstance = BMECInstanceManager.Instance;
                            string autoFixGuid = BMECInstanceManager.FindConfigVariableName("OPM_AUTOFIX_GUID");
                            // With autofix on and a modifiable, writable instance, the duplicate
                            // GUID is replaced. The new value is a fresh upper-case GUID string,
                            // which is cached and written back to the element through
                            // ReplaceInstance.
                            if (("1" == autoFixGuid) && false == ecInstance.IsReadOnly && IsInstanceModifiable(ecInstance))
                            {
                                ecInstance.RemoveValue(guidValue);
                                Guid newGuid = System.Guid.NewGuid();
                                ecInstance["GUID"].StringValue = newGuid.ToString().ToUpper();
                                bmInstance = BMECInstanceManager.Instance;
                                bmInstance.GuidCache.Add(ecInstance["GUID"].StringValue, ecInstance.InstanceId);
                                IElementRef* eRef = GetElementRef(ecInstance);
                                ReplaceInstance(eRef, ecInstance);
                            }
                            else if (false == IsPSDSComponent(ecInstance) && false == IsPDSComponent(ecInstance))
                            {
                                bmInstance = BMECInstanceManager.Instance;
                                string ignoreGuidIssues = BMECInstanceManager.FindConfigVariableName("OPM_IGNORE_GUID_ISSUES");
                                if ("1" == ignoreGuidIssues) SendToMessageCenter(MessageCenterAction.Message_Error, string.Format("Duplicate GUID found - '{0}' with value - '{1}'", ecInstance.ToString(), tmpGuid));
                                else throw new ArgumentException(string.Format("Duplicate GUID found - '{0}' with value - '{1}'", ecInstance.ToString(), tmpGuid));
                            }
                        }
                    }
                    else
                    {
                        // Missing-GUID branch: it follows the same configuration rules as the
                        // duplicate branch, but reports a component with no GUID.
                        bmInstance = BMECInstanceManager.Instance;
                        string autoFix = BMECInstanceManager.FindConfigVariableName("OPM_AUTOFIX_GUID");
                        if ("1" == autoFix && false == ecInstance.IsReadOnly && IsInstanceModifiable(ecInstance))
                        {
                            // Any existing blank value is removed first, then the GUID property
                            // value is fetched again and given a fresh upper-case GUID.
                            if (null != guidValue)
                                ecInstance.RemoveValue(guidValue);
                            IECPropertyValue propValue = ecInstance.FindPropertyValue("GUID", true, false, false);
                            Guid newGuid = System.Guid.NewGuid();
                            propValue.StringValue = newGuid.ToString().ToUpper();
                            bmInstance = BMECInstanceManager.Instance;
                            bmInstance.GuidCache.Add(propValue.StringValue, ecInstance.InstanceId);
                            IElementRef* eRef = GetElementRef(ecInstance);
                            ReplaceInstance(eRef, ecInstance);
                        }
                        else if (false == IsPSDSComponent(ecInstance) && false == IsPDSComponent(ecInstance))
                        {
                            bmInstance = BMECInstanceManager.Instance;
                            string ignoreGuidIssues = BMECInstanceManager.FindConfigVariableName("OPM_IGNORE_GUID_ISSUES");
                            // With OPM_IGNORE_GUID_ISSUES set to "1" the scan reports and
                            // continues; otherwise the exception stops the scan.
                            if ("1" == ignoreGuidIssues) SendToMessageCenter(MessageCenterAction.Message_Error, string.Format("Component found with no GUID - '{0}'", ecInstance.ToString()));
                            else throw new ArgumentException(string.Format("Component found with no GUID - '{0}'", ecInstance.ToString()));
                        }
                    }
                }
            }
            finally
            {
                // The iterator is disposed on both normal completion and when a duplicate or
                // missing GUID throws.
                if (null != instanceIterator)
                    instanceIterator.Dispose();
            }
        }
    }
}
